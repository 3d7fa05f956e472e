/*
 * Base for activities that locks them to portrait, colors the status bar from colorPrimaryDark on
 * Lollipop and later, and wraps the context with Calligraphy. It also plays matching slide
 * animations on each start, finish and back press. A static stopwatch is shared by all activities.
 */
using Android.App;
using Android.Support.V7.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Content;
using Android.Support.V4.Content;
using Android.Graphics;
using Android.Support.V4;
using Android.Net;
using Plugin.Connectivity;
using ValtaNex.Models;
using System.Diagnostics;
using Android.Support.Design.Widget;

namespace ValtaNex.Droid
{
    [Activity(Label = "@string/app_name", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class BaseActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

			// The shared stopwatch is reset and started again only if it has been stopped; while
			// it runs, it keeps counting across activities.
			if (!watch.IsRunning) 
			{
				watch.Restart();
			}

			// SetStatusBarColor exists from Lollipop on, and the bar color is drawn only when the
			// window draws system bar backgrounds.
			if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			{
				Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
				Window.SetStatusBarColor(new Color(ContextCompat.GetColor(this, Resource.Color.colorPrimaryDark)));
			}
		}

		protected override void AttachBaseContext(Context newBase)
		{
			// Calligraphy's wrapper is what lets inflated views pick up its custom fonts.
			base.AttachBaseContext(Calligraphy.CalligraphyContextWrapper.Wrap(newBase));
		}

		public override void Finish()
		{
			base.Finish();
			// The transition call has to follow the finish or start at once to apply to that
			// change of screen.
			OverridePendingTransitionExit();
		}

		public override void StartActivity(Intent intent)
		{
			base.StartActivity(intent);
			OverridePendingTransitionEnter();
		}

		public override void StartActivityForResult(Intent intent, int requestCode)
		{
			base.StartActivityForResult(intent, requestCode);
			OverridePendingTransitionEnter();
		}

		public override void OnBackPressed()
		{
			base.OnBackPressed();
			OverridePendingTransitionExit();
		}

		// Custom animations
		protected void OverridePendingTransitionEnter()
		{
			OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
		}

		protected void OverridePendingTransitionExit()
		{
			OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
		}

		public static Stopwatch watch = Stopwatch.StartNew();
	}
}
