/*
 * Full-width dialog showing a caller-supplied title, message and button label; the button only
 * dismisses it.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.App;

namespace ValtaNex.Droid
{
    public class WarningDialog : Dialog
	{
		public WarningDialog(Context context, string title, string message, string button):base(context)
		{
			
			SetContentView (Resource.Layout.dialog_warning);
			// This runs after SetContentView, so the window is as wide as the screen and as tall
			// as its content.
			Window.SetLayout (WindowManagerLayoutParams.MatchParent, WindowManagerLayoutParams.WrapContent);
			TextView titleView = FindViewById<TextView> (Resource.Id.dialog_title);

			TextView messageView = FindViewById<TextView> (Resource.Id.dialog_message);

			Button buttonView = FindViewById<Button> (Resource.Id.dialog_button);

			titleView.Text = title;
			messageView.Text = message;
			buttonView.Text = button;

			buttonView.Click += (object sender, System.EventArgs e) => {
				Dismiss();
			};

		}
	}
}
