/*
 * Builds a single-button dialog from the alert_dialog layout, stretched to the full window width.
 * Its title, message and button label come from the constructor's strings, and pressing the button
 * dismisses it. Callers construct it and then call Show.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.App;

namespace ValtaNex.Droid
{
    public class CustomAlertDialog : Dialog
    {
        public enum CustomAlertDialogTextAlign
        {
            Left,
            Centered
        }

        public CustomAlertDialog(Context context, string title, string message, string button, CustomAlertDialogTextAlign align) : base(context)
        {
            SetContentView(Resource.Layout.alert_dialog);

            Window.SetLayout(WindowManagerLayoutParams.MatchParent, WindowManagerLayoutParams.WrapContent);

            TextView tv_title = base.FindViewById<TextView>(Resource.Id.title);
            TextView tv_text = base.FindViewById<TextView>(Resource.Id.text);
            Button btn = base.FindViewById<Button>(Resource.Id.ok);

            tv_title.Text = title;
            tv_text.Text = message;
            btn.Text = button;

            // Centered keeps whatever gravity the layout sets; only Left changes the message to
            // start alignment.
            if (align == CustomAlertDialogTextAlign.Left)
            {
                tv_text.Gravity = GravityFlags.Start;
            }

            btn.Click += delegate
            {
                Dismiss();
            };
        }
    }
}
