/*
 * Password reset screen whose email field is prefilled from the EMAIL extra. The submit button or
 * the keyboard's Done action sends the reset request. On success a confirmation shows for two
 * seconds, then the email is returned to the caller as an OK result and the screen closes. Skip
 * instead starts the main screen in a fresh task, and data-layer errors go to the shared handler
 * while any other error shows a general alert.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views.InputMethods;
using Android.Views;
using Android.Widget;
using AndroidHUD;

namespace ValtaNex.Droid
{
    [Activity(Label = "@string/app_name", WindowSoftInputMode = SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait)]
	public class ForgotPasswordActivity : BaseActivity
	{
		private EditText mEmail;
		private Button mSubmitButton;
		private TextView mSkip;



		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			this.SetContentView (Resource.Layout.activity_forgotpassword);

			mEmail = FindViewById<EditText> (Resource.Id.forgotpassword_email);
			mSubmitButton = FindViewById<Button> (Resource.Id.button_forgotpassword);
			mSkip = FindViewById<TextView> (Resource.Id.textview_forgotpassword_skip);
			// The ?? keeps the field empty rather than null when the caller passed no email.
			mEmail.Text = Intent.GetStringExtra ("EMAIL") ?? "";

			mSubmitButton.Click += (object sender, System.EventArgs e) => {
				SendForgotPasswordRequest ();

			};

			mSkip.Click += (object sender, System.EventArgs e) => {

				var intent = new Intent (this, typeof(MainActivity));
				intent.SetFlags (ActivityFlags.ClearTask | ActivityFlags.NewTask);
				StartActivity (intent);
			};




			mEmail.EditorAction += HandleEditorAction;

		}

		private void HandleEditorAction (object sender, TextView.EditorActionEventArgs e)
		{
			//handled indicates whether or not YOU have handled the event
			e.Handled = false;

			// Other editor actions stay unhandled, so the keyboard keeps its default behavior for
			// them.
			if (e.ActionId == ImeAction.Done) {
				SendForgotPasswordRequest ();
				e.Handled = true;
			}
		}

		private async void SendForgotPasswordRequest ()
		{
			try {
				// Blank or whitespace-only input sends nothing and gives no feedback.
				if (string.IsNullOrWhiteSpace (mEmail.Text)) {
					return;
				}


			
				AndHUD.Shared.Show (this, this.Resources.GetString (Resource.String.ResetingYourPassword), -1, MaskType.Clear);
				await Datalayer.Instance.ForgotPassword (mEmail.Text);
			
				AndHUD.Shared.ShowSuccess (this, this.Resources.GetString (Resource.String.CheckForgotYourEmail), MaskType.Clear, TimeSpan.FromSeconds (2));
				// The wait matches the two-second success display, so the message stays visible
				// before the screen closes.
				await System.Threading.Tasks.Task.Delay (2000);
				var intent = new Intent (this, typeof(LoginActivity));
				// Only the EMAIL extra matters to the caller here; the intent is a result payload
				// and its target class starts nothing.
				intent.PutExtra ("EMAIL", mEmail.Text);
				this.SetResult (Result.Ok, intent);
				Finish ();


			} catch (Datalayer.DatalayerException e) {
				// Both catch branches call DismissDialogs before showing their error.
				Utils.DismissDialogs (this);
				Utils.handleInUi (e, this);
			} catch (System.Exception) {
				Utils.DismissDialogs (this);
				CustomAlertDialog warning = new CustomAlertDialog (this, this.Resources.GetString (Resource.String.GeneralErrorTitle), this.Resources.GetString (Resource.String.GeneralErrorInfo), this.Resources.GetString (Resource.String.Ok), CustomAlertDialog.CustomAlertDialogTextAlign.Centered);

				warning.Show ();
			}
		}
	}
}
