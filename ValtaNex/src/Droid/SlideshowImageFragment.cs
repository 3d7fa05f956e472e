/*
 * One page of the ingredient slideshow. newInstance stores an image URL, and view creation starts
 * fetching that file. Glide then loads it into the image view, and when it is ready the listener
 * hides the spinner and fades the image in.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using ValtaNex.Models;
using Android.Graphics;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Request.Target;
using Java.Lang;

namespace ValtaNex.Droid
{
	public class SlideshowImageFragment : Android.Support.V4.App.Fragment, GenericPagerFragment, IRequestListener
	{
		private string mBitmapUrl;
		/// <summary>
		/// Title stays null unless it is set from outside.
		/// </summary>
		private string mTitle = null;

		public string Title
		{
			get { return mTitle; }
			set { mTitle = value; }
		}

		ImageView mImage;
		ProgressBar mProgress;

		public static SlideshowImageFragment newInstance(string url)
		{
			SlideshowImageFragment fragment = new SlideshowImageFragment();
			// Like the ingredient fragment, the URL lives only in a field; MainActivity lets the
			// system recreate no fragment.
			fragment.mBitmapUrl = url;
			return fragment;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.SlideshowImageLayout, container, false);
			mProgress = (ProgressBar)view.FindViewById(Resource.Id.progress);
			mImage = (ImageView)view.FindViewById(Resource.Id.detail_image);

			// The returned task is not awaited, so the view is returned at once while the fetch
			// continues.
			LoadImage();

			return view;
		}

		private async Task LoadImage()
		{
			var file = await RemoteContentHelper.GetFileFromUrl(mBitmapUrl);

			Glide.With(Context).Load(file).Listener(this).DontAnimate().Into(mImage);
		}

		public bool OnException(Java.Lang.Exception p0, Java.Lang.Object p1, ITarget p2, bool p3)
		{
			// Returning false leaves failure handling to Glide, and the spinner stays visible.
			return false;
		}
		public bool OnResourceReady(Java.Lang.Object p0, Java.Lang.Object p1, ITarget p2, bool p3, bool p4)
		{
			mProgress.Visibility = ViewStates.Gone;
			mImage.StartAnimation(Android.Views.Animations.AnimationUtils.LoadAnimation(Context, Resource.Animation.image_fade_in));
			// Returning false lets Glide still set the image after the spinner is hidden.
			return false;
		}
	}
}
