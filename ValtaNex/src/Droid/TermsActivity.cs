/*
 * Shows the terms text. Its continue button only closes the screen, returning to whichever
 * activity started it, and records no agreement.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace ValtaNex.Droid
{
    [Activity(Label = "@string/app_name", WindowSoftInputMode = SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait)]
	public class TermsActivity : BaseActivity
	{
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			this.SetContentView (Resource.Layout.activity_terms);

			Button button = FindViewById<Button> (Resource.Id.terms_continue);

			button.Click += (object sender, System.EventArgs e) => {
				this.Finish();
			};
		}
	}
}
