using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Content;

namespace ValtaNex.Droid
{
    /// <summary>
    /// Despite its name this is a fragment; its button opens the main screen as a new task.
    /// </summary>
    public class ChildReadyActivity : Fragment
	{
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate (Resource.Layout.fragment_childready, container, false);

			Button mDoneButton = (Button) view.FindViewById (Resource.Id.childready_doneButton);
			mDoneButton.Click += (object sender, System.EventArgs e) => {
				var intent = new Intent(Context, typeof(MainActivity));
				// Clears the existing task so back cannot return to login or intro.
				intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
				StartActivity(intent);
			};

			return view;

		}
	}
}
