/*
 * Full-width dialog asking the user to pick a photo source. The left button reports camera and the
 * right button reports gallery to the listener given at construction, then the dialog closes. The
 * caller supplies title and message, while the button labels come from string resources.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using Android.Views;

namespace ValtaNex.Droid
{
    public class PhotoSelectDialog : Dialog
    {
        IPhotoSelectDialogListener mListener;

        public PhotoSelectDialog(Context context, string title, string message, IPhotoSelectDialogListener listener) : base(context)
        {

            SetContentView(Resource.Layout.dialog_photoselect);
            // This runs after SetContentView, so the window spans the screen width and wraps its
            // content height.
            Window.SetLayout(WindowManagerLayoutParams.MatchParent, WindowManagerLayoutParams.WrapContent);
            // FindViewByIdOrNull is used so a layout missing any of these ids fails immediately
            // here.
            var titleView = Utils.FindViewByIdOrNull<TextView>(this, Resource.Id.dialog_title);
            var messageView = Utils.FindViewByIdOrNull<TextView>(this, Resource.Id.dialog_message);
            var buttonLeft = Utils.FindViewByIdOrNull<Button>(this, Resource.Id.photodialog_button_left);
            var buttonRight = Utils.FindViewByIdOrNull<Button>(this, Resource.Id.dialog_button);
            mListener = listener;

            titleView.Text = title;
            messageView.Text = message;
            buttonLeft.Text = context.GetString(Resource.String.Photodialog_button_left);
            buttonRight.Text = context.GetString(Resource.String.Photodialog_button_right);

            // The listener runs before Dismiss, so its code executes while the dialog is still
            // showing.
            buttonLeft.Click += (object sender, System.EventArgs e) =>
            {
                mListener.OnCameraSelected();
                Dismiss();
            };
            buttonRight.Click += (object sender, System.EventArgs e) =>
            {
                mListener.OnGallerySelected();
                Dismiss();
            };
            // The message is aligned to the start edge, replacing whatever gravity the layout
            // sets.
            messageView.Gravity = GravityFlags.Start;
        }

        /// <summary>
        /// The caller implements this to receive the chosen source.
        /// </summary>
        public interface IPhotoSelectDialogListener
        {
            void OnCameraSelected();
            void OnGallerySelected();
        }

    }


}
