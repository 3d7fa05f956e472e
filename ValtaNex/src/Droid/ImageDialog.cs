/*
 * A dialog that shows one remote image at full width, with a spinner until Glide has the image
 * ready, and closes when the image is tapped.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4;
using Com.Bumptech.Glide;
using Android.Graphics;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Request.Target;
using Java.Lang;

namespace ValtaNex.Droid
{
	public class ImageDialog : Dialog, IRequestListener
	{
		ProgressBar mProgress;
		ImageView mImage;
		Context mContext;
		public ImageDialog(Context context, string imageURL) : base(context)
		{
			SetContentView(Resource.Layout.ImageDialogLayout);
			mProgress = base.FindViewById<ProgressBar>(Resource.Id.progress);
			mImage = base.FindViewById<ImageView>(Resource.Id.detail_image);
			mContext = context;

			Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

			mImage.Click += delegate
			{
				Dismiss();
			};

			// Loading starts as soon as the dialog is built: the file is fetched first and then
			// handed to Glide.
			LoadImage(imageURL);
		}

		public async void LoadImage(string url)
		{
			var stream = await RemoteContentHelper.GetFileFromUrl(url);

			Glide.With(base.Context).Load(stream).Listener(this).DontAnimate().Into(mImage);
		}

		public bool OnException(Java.Lang.Exception p0, Java.Lang.Object p1, ITarget p2, bool p3)
		{
			// Returning false leaves failure handling to Glide, and the spinner stays shown.
			return false;
		}
		public bool OnResourceReady(Java.Lang.Object p0, Java.Lang.Object p1, ITarget p2, bool p3, bool p4)
		{
			mProgress.Visibility = ViewStates.Gone;
			mImage.StartAnimation(Android.Views.Animations.AnimationUtils.LoadAnimation(mContext, Resource.Animation.image_fade_in));
			// Returning false lets Glide still put the image into the view, after the spinner is
			// hidden and a fade-in has started.
			return false;
		}
	}
}
