/*
 * A Glide bitmap transformation that crops an image to its centered square, draws that square as a
 * circle and adds a white ring around the edge.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Com.Bumptech.Glide.Load.Resource.Bitmap;
using Com.Bumptech.Glide.Load.Engine.Bitmap_recycle;

namespace ValtaNex.Droid
{
	public class CircleTransformHelper : BitmapTransformation
	{
		Context mContext;

		public CircleTransformHelper(Context context) : base(context)
		{
			mContext = context;
		}

		/// <summary>
		/// Glide uses this id to tell the results of this transformation apart in its cache.
		/// </summary>
		public override string Id => "CircleTransformHelper";

		protected override Bitmap Transform(IBitmapPool bitmapPool, Bitmap source, int outWidth, int outHeight)
		{
			int size = System.Math.Min(source.Width, source.Height);

			// These offsets center the crop: a 400x300 source gives size 300, x 50 and y 0.
			int x = (source.Width - size) / 2;
			int y = (source.Height - size) / 2;

			var squared = Bitmap.CreateBitmap(source, x, y, size, size);

			var bitmap = Bitmap.CreateBitmap(size, size, Bitmap.Config.Argb8888);

			var canvas = new Canvas(bitmap);
			var paint = new Paint();
			var shader = new BitmapShader(squared, Shader.TileMode.Clamp, Shader.TileMode.Clamp);

			paint.SetShader(shader);
			paint.AntiAlias = true;

			float radius = size / 2f;
			canvas.DrawCircle(radius, radius, radius, paint);

			int strokeWidth = 10;
			var strokePaint = new Paint();
			strokePaint.SetStyle(Paint.Style.Stroke);
			strokePaint.StrokeWidth = strokeWidth;
			strokePaint.Color = new Color(Android.Support.V4.Content.ContextCompat.GetColor(mContext, Resource.Color.white));
			strokePaint.AntiAlias = true;
			// A stroke is centered on its path, so the radius is shrunk by half the 10 px width,
			// which is 5. This keeps the whole ring inside the bitmap.
			canvas.DrawCircle(radius, radius, radius - (strokeWidth / 2), strokePaint);

			// CreateBitmap may return the source itself when no crop is needed. The source belongs
			// to Glide, which recycles or reuses it, so only a distinct copy is recycled here.
			if (squared != source)
			{
				squared.Recycle();
			}

			return BitmapResource.Obtain(bitmap, bitmapPool).Get();
		}
	}
}
