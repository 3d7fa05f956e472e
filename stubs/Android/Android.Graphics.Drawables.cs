// Stand-in of Android.Graphics.Drawables for the ValtaNex app on the plain device (not the real SDK).
using System;
using System.IO;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Graphics.Drawables
{
    [Register("android/graphics/drawable/Drawable", DoNotGenerateAcw = true)]
    public abstract class Drawable : Java.Lang.Object
    {
        int level;

        // Where the drawable came from (resource name, file path, colour), for the screen.
        internal string Source { get; set; }

        public int Alpha { get; set; } = 255;

        public int Level => level;

        public virtual Drawable Mutate() => this;

        public virtual void SetAlpha(int alpha)
        {
            Alpha = alpha;
        }

        public bool SetLevel(int level)
        {
            if (this.level == level)
            {
                return false;
            }
            this.level = level;
            return true;
        }

        public static Drawable CreateFromPath(string pathName)
        {
            var bitmap = BitmapFactory.DecodeFile(pathName);
            return bitmap == null ? null : new BitmapDrawable(null, bitmap) { Source = pathName };
        }

        public override string ToString() => Source ?? GetType().Name;
    }

    [Register("android/graphics/drawable/BitmapDrawable", DoNotGenerateAcw = true)]
    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap)
        {
            // The resources argument is ignored in this stub, whereas Android uses it to set the
            // bitmap's target density.
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }

    [Register("android/graphics/drawable/ColorDrawable", DoNotGenerateAcw = true)]
    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }

        public override string ToString() => Source ?? Color.ToString();
    }

    [Register("android/graphics/drawable/ClipDrawable", DoNotGenerateAcw = true)]
    public class ClipDrawable : Drawable
    {
        public ClipDrawable(Drawable drawable, int gravity, int orientation)
        {
            // Gravity and orientation are ignored in this stub, unlike Android, which uses them to
            // clip by level.
            Drawable = drawable;
        }

        public Drawable Drawable { get; }
    }
}
