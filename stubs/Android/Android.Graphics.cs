// Stand-in of Android.Graphics (colours, bitmaps on SkiaSharp, canvas, paint, typefaces) for the ValtaNex app on the plain device (not the real SDK).
using System;
using System.Globalization;
using System.IO;
using Android.Runtime;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public int ToArgb() => argb;

        public static implicit operator int(Color c) => c.argb;

        public bool Equals(Color other) => argb == other.argb;

        public override bool Equals(object obj) => obj is Color c && c.argb == argb;

        public override int GetHashCode() => argb;

        public override string ToString() => "#" + ((uint)argb).ToString("X8");

        // Android's Color.parseColor: #RRGGBB or #AARRGGBB; anything else throws IllegalArgumentException.
        public static Color ParseColor(string colorString)
        {
            if (string.IsNullOrEmpty(colorString))
            {
                throw new Java.Lang.IllegalArgumentException("Unknown color");
            }
            if (colorString[0] == '#')
            {
                var hex = colorString.Substring(1);
                if ((hex.Length == 6 || hex.Length == 8) && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
                {
                    if (hex.Length == 6)
                    {
                        value |= 0xff000000;
                    }
                    return new Color(unchecked((int)value));
                }
                throw new Java.Lang.IllegalArgumentException("Unknown color");
            }
            // A colour name such as "red" also reaches this throw, unlike Android, whose
            // parseColor accepts a fixed set of colour names.
            throw new Java.Lang.IllegalArgumentException("Unknown color");
        }

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        internal SKColor ToSK() => new SKColor(unchecked((uint)argb));
    }

    public enum Format
    {
        Unknown = 0,
        Translucent = -3,
        Transparent = -2,
        Opaque = -1,
        Rgba8888 = 1,
        Rgb565 = 4,
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3,
    }

    [Register("android/graphics/Typeface", DoNotGenerateAcw = true)]
    public class Typeface : Java.Lang.Object
    {
        Typeface(string source)
        {
            Source = source;
        }

        internal string Source { get; }

        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
        {
            if (!File.Exists(Android.App.Device.AssetPath(path)))
            {
                throw new Java.Lang.RuntimeException("Font asset not found " + path);
            }
            return new Typeface(path);
        }
    }

    [Register("android/graphics/Bitmap", DoNotGenerateAcw = true)]
    public sealed class Bitmap : Java.Lang.Object
    {
        SKBitmap bitmap;

        internal Bitmap(SKBitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        internal SKBitmap SK => bitmap ?? throw new Java.Lang.IllegalStateException("Can't call on a recycled bitmap");

        /// <summary>
        /// Width and Height of a recycled bitmap throw here, as every use of SK does, unlike
        /// Android, which only logs a warning and still returns the size.
        /// </summary>
        public int Width => SK.Width;

        public int Height => SK.Height;

        public void Recycle()
        {
            bitmap?.Dispose();
            bitmap = null;
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var image = SKImage.FromBitmap(SK))
            using (var data = image.Encode(format.Encoded, quality))
            {
                if (data == null)
                {
                    return false;
                }
                data.SaveTo(stream);
                return true;
            }
        }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            // The config argument is ignored and every bitmap is RGBA 8888 premultiplied, unlike
            // Android, where Rgb565 gives a 16-bit bitmap without alpha.
            var b = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Premul);
            b.Erase(SKColors.Transparent);
            return new Bitmap(b);
        }

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) => CreateBitmap(source, x, y, width, height, null, false);

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            // The full, untransformed area gives back the source object itself here even when it
            // was created mutable, whereas Android does so only for an immutable source and
            // otherwise returns a new copy.
            if (x == 0 && y == 0 && width == source.Width && height == source.Height && (m == null || m.IsIdentity))
            {
                return source;
            }
            var matrix = m?.SK ?? SKMatrix.Identity;
            var bounds = matrix.MapRect(new SKRect(0, 0, width, height));
            var result = new SKBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height), SKColorType.Rgba8888, SKAlphaType.Premul);
            using (var canvas = new SKCanvas(result))
            using (var paint = new SKPaint())
            {
                canvas.Clear(SKColors.Transparent);
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(in matrix);
                // The filter argument is ignored and the default paint is used, so none of the
                // bilinear filtering that Android applies when filter is true and the matrix does
                // more than translate.
                canvas.DrawBitmap(source.SK, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height), paint);
            }
            return new Bitmap(result);
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (src.Width == dstWidth && src.Height == dstHeight)
            {
                return src;
            }
            var info = new SKImageInfo(dstWidth, dstHeight, SKColorType.Rgba8888, SKAlphaType.Premul);
            var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);
            return new Bitmap(src.SK.Resize(info, sampling));
        }

        public sealed class Config : Java.Lang.Object
        {
            Config()
            {
            }

            public static Config Argb8888 { get; } = new Config();
            public static Config Rgb565 { get; } = new Config();
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            CompressFormat(SKEncodedImageFormat encoded)
            {
                Encoded = encoded;
            }

            internal SKEncodedImageFormat Encoded { get; }

            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);
            public static CompressFormat Png { get; } = new CompressFormat(SKEncodedImageFormat.Png);
            public static CompressFormat Webp { get; } = new CompressFormat(SKEncodedImageFormat.Webp);
        }
    }

    [Register("android/graphics/BitmapFactory", DoNotGenerateAcw = true)]
    public class BitmapFactory : Java.Lang.Object
    {
        // Decodes the stored pixels as they are (no EXIF rotation), like Android; null when the file is missing or not an image.
        public static Bitmap DecodeFile(string pathName)
        {
            if (!File.Exists(pathName))
            {
                return null;
            }
            using (var stream = File.OpenRead(pathName))
            {
                return DecodeStream(stream);
            }
        }

        static Bitmap DecodeStream(Stream stream)
        {
            using (var codec = SKCodec.Create(stream))
            {
                if (codec == null)
                {
                    return null;
                }
                var info = new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Rgba8888, SKAlphaType.Premul);
                var bitmap = new SKBitmap(info);
                var result = codec.GetPixels(info, bitmap.GetPixels());
                if (result != SKCodecResult.Success && result != SKCodecResult.IncompleteInput)
                {
                    bitmap.Dispose();
                    return null;
                }
                return new Bitmap(bitmap);
            }
        }
    }


    [Register("android/graphics/Matrix", DoNotGenerateAcw = true)]
    public class Matrix : Java.Lang.Object
    {
        SKMatrix matrix = SKMatrix.Identity;

        internal SKMatrix SK => matrix;

        internal bool IsIdentity => matrix.IsIdentity;

        public bool PreRotate(float degrees)
        {
            matrix = matrix.PreConcat(SKMatrix.CreateRotationDegrees(degrees));
            return true;
        }
    }

    [Register("android/graphics/Shader", DoNotGenerateAcw = true)]
    public class Shader : Java.Lang.Object
    {
        internal SKShader SK { get; set; }

        public sealed class TileMode : Java.Lang.Object
        {
            TileMode(SKShaderTileMode mode)
            {
                Mode = mode;
            }

            internal SKShaderTileMode Mode { get; }

            public static TileMode Clamp { get; } = new TileMode(SKShaderTileMode.Clamp);
            public static TileMode Repeat { get; } = new TileMode(SKShaderTileMode.Repeat);
            public static TileMode Mirror { get; } = new TileMode(SKShaderTileMode.Mirror);
        }
    }

    [Register("android/graphics/BitmapShader", DoNotGenerateAcw = true)]
    public class BitmapShader : Shader
    {
        public BitmapShader(Bitmap bitmap, TileMode tileX, TileMode tileY)
        {
            SK = SKShader.CreateBitmap(bitmap.SK, tileX.Mode, tileY.Mode);
        }
    }

    [Register("android/graphics/Paint", DoNotGenerateAcw = true)]
    public class Paint : Java.Lang.Object
    {
        readonly SKPaint paint = new SKPaint { Color = SKColors.Black };
        Shader shader;

        internal SKPaint SK => paint;

        public bool AntiAlias
        {
            get => paint.IsAntialias;
            set => paint.IsAntialias = value;
        }

        public float StrokeWidth
        {
            get => paint.StrokeWidth;
            set => paint.StrokeWidth = value;
        }

        public Color Color
        {
            get => new Color(unchecked((int)(uint)paint.Color));
            set => paint.Color = value.ToSK();
        }

        public Shader SetShader(Shader shader)
        {
            this.shader = shader;
            paint.Shader = shader?.SK;
            return shader;
        }

        public void SetStyle(Style style)
        {
            paint.Style = style.SKStyle;
        }

        public sealed class Style : Java.Lang.Object
        {
            Style(SKPaintStyle style)
            {
                SKStyle = style;
            }

            internal SKPaintStyle SKStyle { get; }

            public static Style Fill { get; } = new Style(SKPaintStyle.Fill);
            public static Style Stroke { get; } = new Style(SKPaintStyle.Stroke);
            public static Style FillAndStroke { get; } = new Style(SKPaintStyle.StrokeAndFill);
        }
    }

    [Register("android/graphics/Canvas", DoNotGenerateAcw = true)]
    public class Canvas : Java.Lang.Object
    {
        readonly SKCanvas canvas;

        public Canvas(Bitmap bitmap)
        {
            canvas = new SKCanvas(bitmap.SK);
        }

        public void DrawCircle(float cx, float cy, float radius, Paint paint)
        {
            canvas.DrawCircle(cx, cy, radius, paint.SK);
            canvas.Flush();
        }

        protected override void Dispose(bool disposing)
        {
            canvas.Dispose();
            base.Dispose(disposing);
        }
    }
}
