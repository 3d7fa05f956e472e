/*
 * Wires three controls from its layout to navigation and keeps no other state. Sign-up and login
 * each start their own activity on top of this one, while skip opens the main screen as a fresh
 * task. All handlers are attached once in OnCreate.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using ValtaNex.Droid;
using Android.Views;

namespace ValtaNex.Droid
{
    /// <summary>
    /// Screen offering sign-up, login or skipping straight to the main screen.
    /// </summary>
    [Activity(Label = "@string/app_name",  ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustPan)]
    public class UserChoiceActivity : BaseActivity
    {
        Button mSignUp;
        TextView mLogin;
        TextView mSkip;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.View_UserChoiceActivity);
            // These ids must exist in View_UserChoiceActivity with matching widget types, or the
            // lookups fail and the Click subscriptions below throw.
            mSignUp = FindViewById<Button>(Resource.Id.signupbutton);
            mLogin = FindViewById<TextView>(Resource.Id.LoginButton);
            mSkip = FindViewById<TextView>(Resource.Id.skip);

            // Sign-up and login are pushed on top, so Back returns here; skip clears the task.
            mSignUp.Click += (b, c) =>
            {
                StartActivity(new Intent(this, typeof(SignupActivity)));
            };
            mLogin.Click += (b, c) =>
            {
                StartActivity(new Intent(this, typeof(LoginActivity)));
            };
            mSkip.Click += (b, c) =>
            {
                Intent intent = new Intent(this, typeof(MainActivity));
                // With ClearTask this screen is removed too, so pressing Back on the main screen
                // leaves the app instead of coming back here.
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent);

            };
        }
    }
}
