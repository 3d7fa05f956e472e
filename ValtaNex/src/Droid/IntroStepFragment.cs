/*
 * Displays one intro step: its headline, subheadline and description, plus an image looked up by
 * the step's drawable name.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Support.Design.Widget;
using Android.Graphics;
using Android.App;
using ValtaNex.Models;
using Android.Content;
using ValtaNex.Helpers;
using Android.Support.V4.Content;

namespace ValtaNex.Droid
{
	public class IntroStepFragment : Android.Support.V4.App.Fragment
	{
		private IntroStep mStep;

		/// <summary>
		/// The step is held only in a field and not in arguments; IntroActivity lets the system
		/// recreate no page, so it always builds its pages through here.
		/// </summary>
		public static IntroStepFragment newInstance(IntroStep step)
		{
			var f = new IntroStepFragment();
			f.mStep = step;
			return f;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.fragment_intro_step, container, false);

			var headline = (TextView)view.FindViewById(Resource.Id.headline_textview);
			var description = (TextView)view.FindViewById(Resource.Id.description_textview);
			var subHeadline = (TextView)view.FindViewById(Resource.Id.subheadline_textview);
			var imageView = (ImageView)view.FindViewById(Resource.Id.image_view);

			// mStep is set only through newInstance; a fragment created another way has no step
			// and fails here.
			headline.Text = mStep.Headline;
			description.Text = mStep.Description;
			subHeadline.Text = mStep.SubHeadline;
			// GetIdentifier returns 0 when this package has no drawable with that name. The image
			// view then stays as the layout defines it.
			var imageResource = Resources.GetIdentifier(mStep.ImagePath, "drawable", Context.PackageName);
			if (imageResource != 0)
			{
				imageView.SetImageDrawable(ContextCompat.GetDrawable(Context, imageResource));
			}

			return view;
		}
	}
}
