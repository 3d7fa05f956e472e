/*
 * Screen with outdoor access rules in the main navigation stack. Creating its view records an
 * analytics event, and its button pushes a web view fragment with a fixed page through the hosting
 * activity.
 */
using Android.Support.V4.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;

namespace ValtaNex.Droid
{
    public class RulesFragment : BaseNavigationFragment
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

            // Tracked in OnCreateView, so the event fires each time this fragment's view is
            // created, not once per fragment.
            MixPanelClient.Instance.Track(MixPanelClient.OPENED_SANK_RULES);
            View view = inflater.Inflate(Resource.Layout.fragment_rules, container, false);

            view.FindViewById<Button>(Resource.Id.terms_continue).Click += (object sender, System.EventArgs e) =>
            {
                mCallback.AddFragmentToStack(new WebViewFragment("http://naturstyrelsen.dk/publikationer/2009/mar/naturen-maa-gerne-betraedes/"));
            };


            return view;

        }


        public override string GetFragmentTitle(Context c)
        {
            return c.GetString(Resource.String.Rules);
        }
    }
}
