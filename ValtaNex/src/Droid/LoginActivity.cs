/*
 * Signs a user in with email and password, or lets them skip straight to MainActivity without an
 * account. Login runs from the login button or from the keyboard's Done action on the password
 * field, and calls Datalayer.Instance.LoginUser. On success it shows a confirmation for two
 * seconds, then replaces the whole task with MainActivity. The forgot-password screen is opened
 * for a result, carrying the typed email out and back under the "EMAIL" extra.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Threading.Tasks;
using Android.Views.InputMethods;
using AndroidHUD;

namespace ValtaNex.Droid
{
    [Activity(Label = "@string/app_name",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustPan)]
    public class LoginActivity : BaseActivity
    {
        EditText mEmail;
        EditText mPassword;
        Button mLoginButton;
        TextView mSkip;
        TextView mForgotLogin;
        /// <summary>
        /// Request code that OnActivityResult matches to recognise the return from
        /// ForgotPasswordActivity.
        /// </summary>
        readonly int FORGOT_PASS_RESULT = 100;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.View_LoginActivity);
            mLoginButton = FindViewById<Button>(Resource.Id.LoginButton);
            mEmail = FindViewById<EditText>(Resource.Id.email);
            mPassword = FindViewById<EditText>(Resource.Id.password);
            mSkip = FindViewById<TextView>(Resource.Id.skip);
            mForgotLogin = FindViewById<TextView>(Resource.Id.forgotlogin);

            mLoginButton.Click += (b, c) =>
            {
                Login();
            };
            mForgotLogin.Click += (b, c) =>
            {
                Intent intent = new Intent(this, typeof(ForgotPasswordActivity));
                intent.PutExtra("EMAIL", mEmail.Text);
                StartActivityForResult(intent, FORGOT_PASS_RESULT);
            };

            mSkip.Click += (b, c) =>
            {

                Intent intent = new Intent(this, typeof(MainActivity));
                // NewTask together with ClearTask makes MainActivity the only activity in the
                // task, so Back does not return to this screen.
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent);
            };
            mPassword.EditorAction += HandleEditorAction;
        }

        void HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Actions other than Done stay unhandled, which leaves the keyboard's default
            // behaviour in place.
            e.Handled = false;
            if (e.ActionId == ImeAction.Done)
            {
                Login();
                e.Handled = true;
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Only a successful return from this request overwrites the email field, using the
            // value sent back.
            if (resultCode == Result.Ok && requestCode == FORGOT_PASS_RESULT)
            {
                mEmail.Text = data.GetStringExtra("EMAIL");
            }
        }

        private async void Login()
        {
            // If either field is blank or whitespace only, the attempt ends silently with no
            // message.
            if (string.IsNullOrWhiteSpace(mEmail.Text) || string.IsNullOrWhiteSpace(mPassword.Text))
            {
                return;
            }
            try
            {
                AndHUD.Shared.Show(this, Resources.GetString(Resource.String.logging_in), -1, MaskType.Clear);
                await Datalayer.Instance.LoginUser(mEmail.Text, mPassword.Text);

                AndHUD.Shared.ShowSuccess(this, Resources.GetString(Resource.String.logging_in_success), MaskType.Clear, TimeSpan.FromSeconds(2));
                // Waits as long as the success HUD is shown, so navigation happens after its
                // two-second display.
                await Task.Delay(2000);
                Intent intent = new Intent(this, typeof(MainActivity));
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent);

            }
            catch (Datalayer.DatalayerException err)
            {
                Utils.DismissDialogs(this);
                // Data-layer errors are shown through Utils.handleInUi. Any other exception gets a
                // generic centred alert. Both paths first dismiss the progress HUD through
                // Utils.DismissDialogs.
                Utils.handleInUi(err, this);
            }
            catch (Exception)
            {
                Utils.DismissDialogs(this);
                new CustomAlertDialog(this, Resources.GetString(Resource.String.generic_error), Resources.GetString(Resource.String.unknown_error_description), Resources.GetString(Resource.String.ok), CustomAlertDialog.CustomAlertDialogTextAlign.Centered).Show();
            }

        }
    }
}
