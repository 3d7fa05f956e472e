/*
 * Child login screen that loads a login web page in a WebView and checks every page start. When a
 * URL signals success, the web view is hidden and the credentials parsed from that URL go to the
 * data layer. On success a two-second confirmation shows and the intro opens in child mode.
 * Cookies are cleared on every pause, and the toolbar's close icon finishes the screen.
 */
using System;
using Android.App;
using Android.Webkit;
using Android.Widget;
using Android.Support.V7.Widget;
using AndroidHUD;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.OS;
using Android.Graphics;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace ValtaNex.Droid
{
    [Activity(Label= "@string/app_name", WindowSoftInputMode = SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait)]
	public class UniLoginActivity : BaseActivity
	{

		Toolbar mToolbar;
		/// <summary>
		/// The nested WebViewClient hides it through its activity.
		/// </summary>
		WebView mWebView;
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			this.SetContentView (Resource.Layout.activity_unilogin);

			mToolbar = FindViewById<Toolbar> (Resource.Id.toolbar);
			SetSupportActionBar (mToolbar);
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            // The close icon stands in for the up arrow and is handled in OnOptionsItemSelected.
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.close);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			mWebView = FindViewById<WebView> (Resource.Id.webView);
			var client = new MyWebViewClient ();
			// The client needs this activity to start the login and to hide the web view, so it is
			// linked before any page loads.
			client.mActivity = this;
			mWebView.SetWebViewClient (client);
			mWebView.SetWebChromeClient(new WebChromeClient());
			// JavaScript is enabled for the login page, while the WebView stores neither form data
			// nor passwords.
			mWebView.Settings.JavaScriptEnabled = true;
			mWebView.Settings.SaveFormData = false;
			mWebView.Settings.SavePassword = false;
			mWebView.LoadUrl (UniLoginHelper.GetUniUrl ());

		}

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            if (id == Android.Resource.Id.Home)
            {
                this.Finish();
            }
            // False is returned even after finishing, so the item is not reported as consumed.
            return false;
        }
		private async void UniLogin (System.Tuple<int, string> credentials){
			try{
				AndHUD.Shared.Show (this, Resources.GetString (Resource.String.LoggingIn), -1, MaskType.Clear);
				await Datalayer.Instance.LoggedInWithUniLogin (credentials.Item1, credentials.Item2);
				AndHUD.Shared.ShowSuccess (this, Resources.GetString  (Resource.String.SuccesfullLogin), MaskType.Clear, TimeSpan.FromSeconds (2));
				await System.Threading.Tasks.Task.Delay (2000);



				var intent = new Intent(this,typeof(IntroActivity));
				intent.PutExtra (IntroActivity.MODE_ACTION,IntroActivity.CHILD_MODE);
				StartActivity(intent);

			}catch(Datalayer.DatalayerException e){
				// Both catch branches call DismissDialogs before showing their error.
				Utils.DismissDialogs (this);
				Utils.handleInUi (e, this);
			}catch(System.Exception){

				Utils.DismissDialogs (this);
				CustomAlertDialog warning = new CustomAlertDialog (this, this.Resources.GetString (Resource.String.GeneralErrorTitle), this.Resources.GetString (Resource.String.GeneralErrorInfo), this.Resources.GetString (Resource.String.Ok), CustomAlertDialog.CustomAlertDialogTextAlign.Centered);

				warning.Show ();
			}
		}

		protected override void OnPause ()
		{
		    // Every pause clears all cookies, so a web login session is not kept once the user
		    // leaves the screen.
		    CookieManager.Instance.RemoveAllCookie();
            base.OnPause ();
		}

		private class MyWebViewClient : WebViewClient
		{
			public UniLoginActivity mActivity;
			public override void OnPageStarted (WebView view, string url, Bitmap favicon)
			{
				// On the success URL the base handler is skipped. UniLogin is async void, so it
				// runs without being awaited and this method returns at once.
				if (UniLoginHelper.CheckForUniLoginSucces (url)) {
					mActivity.UniLogin(UniLoginHelper.ExtractUserInfoFromUrl(url));
					// Hiding the view keeps the success page out of sight while the login request
					// runs.
					mActivity.mWebView.Visibility = ViewStates.Invisible;
					return;
				}

				base.OnPageStarted (view, url, favicon);
			}
		}
	}
}
