using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Content;
using Android.Webkit;
using Android.Net;

namespace ValtaNex.Droid
{


    /// <summary>
    /// Shows a page in an embedded WebView with an option to open it in the external browser.
    /// </summary>
    public class WebViewFragment : BaseNavigationFragment
    {
        /// <summary>
        /// Each WebViewFragment keeps its own URL, activity and callback.
        /// </summary>
        private MainCallback mCallback;
        private Context mContext;
        private WebView mWebView;
        private string mURL;

        /// <summary>
        /// MainActivity lets the platform restore no fragment, so every instance passes through
        /// here.
        /// </summary>
        public WebViewFragment(string url)
        {
            mURL = url;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Clearing first keeps the host activity's items from showing next to this fragment's
            // menu.
            menu.Clear();
            inflater.Inflate(Resource.Menu.webview, menu);

        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {

            int id = item.ItemId;
            if (id == Resource.Id.oppen_in_browser)
            {
                var intent = new Intent(Intent.ActionView, Uri.Parse(mURL));
                this.StartActivity(intent);
            }
            // Returning false lets the activity also see the item, including ones not handled
            // here.
            return false;
        }


        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            mCallback = (MainCallback)Activity;
        }


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
            mContext = Activity;
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_webview, container, false);
            mWebView = view.FindViewById<WebView>(Resource.Id.webView);
            mWebView.SetWebViewClient(new WebViewClient());
            mWebView.SetWebChromeClient(new WebChromeClient());
            mWebView.Settings.JavaScriptEnabled = true;
            mWebView.LoadUrl(mURL);
            return view;
        }


        /// <summary>
        /// A URL that cannot be parsed gives an empty title; any other failure yields null instead
        /// of throwing out of title lookup.
        /// </summary>
        public override string GetFragmentTitle(Context activity)
        {
            try
            {
                return Utils.ExtractHostName(mURL);
            }
            catch
            {
                return null;
            }
        }

    }
}
