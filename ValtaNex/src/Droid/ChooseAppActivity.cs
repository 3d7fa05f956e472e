/*
 * Entry screen with an adult path and a child path. The adult path opens the user-choice screen
 * once terms are agreed, and otherwise opens the intro in adult mode. The child path always opens
 * the UniLoginActivity screen.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using ValtaNex.Helpers;

namespace ValtaNex.Droid
{
    [Activity(Label = "@string/app_name", WindowSoftInputMode = SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait)]
	public class ChooseAppActivity : BaseActivity
	{
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			this.SetContentView (Resource.Layout.activity_chooseapp);

			LinearLayout adultLayout = FindViewById<LinearLayout> (Resource.Id.adult_app_layout);
			LinearLayout childLayout = FindViewById<LinearLayout> (Resource.Id.child_app_layout);
            
			adultLayout.Click += (object sender, System.EventArgs e) => {
				Intent intent;
				// Settings.TermsAgreed is read on each click, so agreeing to the terms during the
				// intro changes where a later click leads.
				if (Settings.TermsAgreed) {
					intent = new Intent (this, typeof(UserChoiceActivity));
					StartActivity(intent);
				} else {
                    var introIntent = new Intent(this,typeof(IntroActivity));
                    introIntent.PutExtra(IntroActivity.MODE_ACTION, IntroActivity.ADULT_MODE);
                    StartActivity(introIntent);                      
				}
			};

			childLayout.Click += (object sender, System.EventArgs e) => {
                StartActivity(new Intent(this, typeof(UniLoginActivity)));
			};
		}
	}
}
