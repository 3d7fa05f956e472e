/*
 * Creates an account from a name, email, password and newsletter checkbox, or lets the user skip
 * to MainActivity. CreateUser checks the three text fields and calls
 * Datalayer.Instance.CreateUser. On success it shows a confirmation for two seconds, then replaces
 * the whole task with MainActivity. The terms link opens TermsActivity on top of this screen, so
 * Back returns here.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using AndroidHUD;

namespace ValtaNex.Droid
{
    [Activity(Label = "@string/app_name",  ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustPan)]
    public class SignupActivity : BaseActivity
    {
        EditText mName;
        EditText mEmail;
        EditText mPassword;
        Button mSignUpButton;
        TextView mSkip;
        CheckBox mNewsletter;
        TextView mReadTerms;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.View_SignupActivity);

            mSignUpButton = FindViewById<Button>(Resource.Id.signupbutton);
            mName = (EditText)FindViewById(Resource.Id.name);
            mEmail = (EditText)FindViewById(Resource.Id.email);
            mPassword = (EditText)FindViewById(Resource.Id.password);
            mSkip = FindViewById<TextView>(Resource.Id.skip);
            mNewsletter = FindViewById<CheckBox>(Resource.Id.checkbox);
            mReadTerms = FindViewById<TextView>(Resource.Id.readterms);
            mSignUpButton.Click += async (b, c) =>
               {
                   // The handler awaits CreateUser, and CreateUser's own try/catch handles
                   // failures from the data layer.
                   await CreateUser();
               };
            mReadTerms.Click += (b, c) =>
            {
                // This screen is not finished, so the entered fields are still there after reading
                // the terms.
                StartActivity(new Intent(this, typeof(TermsActivity)));
            };
            mSkip.Click += (b, c) =>
            {

                Intent intent = new Intent(this, typeof(MainActivity));
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent);
            };
        }

        async Task CreateUser()
        {
            // If any text field is blank or whitespace only, the attempt stops silently with no
            // message to the user.
            if (string.IsNullOrWhiteSpace(mName.Text) || string.IsNullOrWhiteSpace(mEmail.Text) || string.IsNullOrWhiteSpace(mPassword.Text))
            {
                return;
            }
            try
            {
                AndHUD.Shared.Show(this, Resources.GetString(Resource.String.creating_user), -1, MaskType.Clear);
                // The checkbox state is passed as the user's newsletter choice.
                await Datalayer.Instance.CreateUser(mName.Text, mEmail.Text, mPassword.Text, mNewsletter.Checked);

                AndHUD.Shared.ShowSuccess(this, Resources.GetString(Resource.String.creating_user_success), MaskType.Clear, TimeSpan.FromSeconds(2));
                // Matches the two-second success HUD before navigating. NewTask with ClearTask
                // leaves MainActivity alone in the task.
                await Task.Delay(2000);
                Intent intent = new Intent(this, typeof(MainActivity));
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent);
            }
            catch (Datalayer.DatalayerException err)
            {
                Utils.DismissDialogs(this);
                Utils.handleInUi(err, this);
            }

            catch (Exception)
            {
                // Unexpected errors dismiss only the AndHUD overlay and then show a generic
                // centred alert. Data-layer errors instead go through Utils.DismissDialogs and
                // Utils.handleInUi.
                AndHUD.Shared.Dismiss(null);
                new CustomAlertDialog(this, Resources.GetString(Resource.String.generic_error), Resources.GetString(Resource.String.unknown_error_description), Resources.GetString(Resource.String.ok), CustomAlertDialog.CustomAlertDialogTextAlign.Centered).Show();
            }
        }
    }

}
