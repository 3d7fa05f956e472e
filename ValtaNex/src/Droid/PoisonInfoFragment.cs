/*
 * Poison information screen in the main navigation stack. Phone numbers in its message text become
 * tappable links, and its button pushes a web view fragment with a fixed page through the hosting
 * activity.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Text.Util;

namespace ValtaNex.Droid
{
    public class PoisonInfoFragment : BaseNavigationFragment
    {
        MainCallback mCallback;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The cast throws InvalidCastException if the host activity does not implement
            // MainCallback.
            mCallback = (MainCallback)Activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            View view = inflater.Inflate(Resource.Layout.fragment_poisoninfo, container, false);

            var CallButton = view.FindViewById<Button>(Resource.Id.terms_continue);
            var textView = view.FindViewById<TextView>(Resource.Id.dialog_message);
            // Linkify scans the text the layout already set, so it must run after inflation.
            Linkify.AddLinks(textView, MatchOptions.PhoneNumbers);

            CallButton.Click += (object sender, System.EventArgs e) =>
            {
                // A new fragment is built on every click, so repeated taps push repeated pages.
                mCallback.AddFragmentToStack(new WebViewFragment("https://www.bispebjerghospital.dk/giftlinjen/Sider/default.aspx"));
            };

            return view;

        }


        public override string GetFragmentTitle(Context c)
        {
            return c.GetString(Resource.String.PoisonResHeader);
        }

    }
}
