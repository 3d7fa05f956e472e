/*
 * Shows a full-width dialog from the dialog_user layout whose single button opens
 * ChooseAppActivity and then closes the dialog.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace ValtaNex.Droid
{
	// Missing doc-strings
	#pragma warning disable CS1591

	public class UserDialog : Android.App.DialogFragment
	{
		public override void OnStart()
		{
			base.OnStart();
			Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.dialog_user, container, false);

			Dialog.RequestWindowFeature(1);

			// The dialog is dismissed right after the activity starts, so it is gone when the user
			// comes back.
			var goDetailsBtn = view.FindViewById<Button>(Resource.Id.go_to_details);
			goDetailsBtn.Click += delegate (object sender, System.EventArgs e)
			{
				var intent = new Intent(Activity, typeof(ChooseAppActivity));
				StartActivity(intent);
				Dismiss();
			};

			return view;
		}
	}
}
