using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Util.Concurrent;

namespace ValtaNex.Droid
{
    /// <summary>
	/// Asynch confimration dialog
	/// </summary>
    public class CustomConfirmDialog : Dialog
    {

        private Button mConfirmButton;
        private Button mDismissButton;

        public CustomConfirmDialog(Context context, string title, string message) : base(context)
        {
            SetContentView(Resource.Layout.ConfirmDialog);
            Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            TextView titleTextView = Utils.FindViewByIdOrNull<TextView>(this, Resource.Id.title);
            TextView messageTextView = Utils.FindViewByIdOrNull<TextView>(this, Resource.Id.message);
            mConfirmButton = Utils.FindViewByIdOrNull<Button>(this, Resource.Id.confirm_button);
            mDismissButton = Utils.FindViewByIdOrNull<Button>(this, Resource.Id.dismiss_button);

            titleTextView.Text = title;
            messageTextView.Text = message;
            messageTextView.Gravity = GravityFlags.Start;
        }

        /// <summary>
        /// Completes with true on confirm and false on dismiss, or when the dialog is cancelled with
        /// back or a tap outside it; the handlers are added on every call, so call it once per dialog.
        /// </summary>
        public Task<bool> Confirm()
        {
            var taskSource = new TaskCompletionSource<bool>();

            mDismissButton.Click += delegate {
                Dismiss();
                taskSource.SetResult(false);
            };

            mConfirmButton.Click += delegate {
                Dismiss();
                taskSource.SetResult(true);
            };

            CancelEvent += delegate {
                taskSource.SetResult(false);
            };

            Show();

            return taskSource.Task;
        }

    }
}
