using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Content;

namespace ValtaNex.Droid
{
    /// <summary>
    /// Despite its name this is a fragment; its button opens the children's quiz as a new task.
    /// </summary>
    public class ChildReadyActivity : Fragment
	{
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate (Resource.Layout.fragment_childready, container, false);

			Button mDoneButton = (Button) view.FindViewById (Resource.Id.childready_doneButton);
			mDoneButton.Click += (object sender, System.EventArgs e) => {
				var intent = new Intent(Context, typeof(QuizActivity));
				// Clears the existing task so back cannot return to login or intro; the quiz then
				// opens the main screen.
				intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
				StartActivity(intent);
			};

			return view;

		}
	}
}
