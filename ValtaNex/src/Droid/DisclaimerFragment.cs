/*
 * Shows the disclaimer layout, where tapping agree records the user's agreement in settings and
 * then opens UserChoiceActivity.
 */
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace ValtaNex.Droid
{
    public class DisclaimerFragment : Android.Support.V4.App.Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.splash_disclaimer, container, false);
            var agreeBtn = (Button)view.FindViewById(Resource.Id.agree);
            agreeBtn.Click += (a, b) =>
            {
                // Once TermsAgreed is true, SplashActivity sends later launches to MainActivity
                // instead of ChooseAppActivity.
                ValtaNex.Helpers.Settings.TermsAgreed = true;
                Intent intent = new Intent(Activity, typeof(UserChoiceActivity));
                StartActivity(intent);
            };
            return view;
        }


    }
}
