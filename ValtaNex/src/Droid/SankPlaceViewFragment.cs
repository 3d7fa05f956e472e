/*
 * One pager page for a single place. It shows the biotope's title and icon with the place's title
 * and description. Its button, colored in the biotope theme and labeled with the place title,
 * pushes a details fragment through the host activity. Its Title is the tab text the pager adapter
 * shows.
 */
using System;
using System.Text;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using ValtaNex.Models;
using Android.Support.V7.Widget;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;

namespace ValtaNex.Droid
{
	public class SankPlaceViewFragment : Fragment, GenericPagerFragment
	{

		MainCallback mCallback;

		RenvezaPlace mSankPlace;
		Biotop mBiotop;
		string mTitle;

		public string Title
		{
			get { return mTitle; }
			set { mTitle = value; }
		}

		public override void OnAttach(Context context)
		{
			base.OnAttach(context);
			// The host activity must implement MainCallback; the button's click handler relies on
			// it.
			mCallback = (MainCallback)Activity;
		}

		public static SankPlaceViewFragment newInstance(RenvezaPlace sankPlace, Biotop biotop, string title)
		{
			SankPlaceViewFragment f = new SankPlaceViewFragment();
			f.mSankPlace = sankPlace;
			f.mBiotop = biotop;
			f.Title = title;
			return f;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.fragment_sank_place_view, container, false);

			TextView titleView = (TextView)view.FindViewById(Resource.Id.tv_title);
			TextView place = (TextView)view.FindViewById(Resource.Id.tv_sankPlace);
			TextView description = (TextView)view.FindViewById(Resource.Id.tv_description);
			ImageView image = (ImageView)view.FindViewById(Resource.Id.thumb);
            Button btn_opdag = (Button)view.FindViewById(Resource.Id.btn_opdag);

			// A result of 0 means no drawable has that name, and the image keeps its layout
			// default.
			int drawableResourceId = this.Resources.GetIdentifier(mBiotop.IconImage, "drawable", Context.PackageName);

			if (drawableResourceId != 0)
			{
				image.SetImageDrawable(
					ContextCompat.GetDrawable(Context, drawableResourceId));
			}

			titleView.Text = mBiotop.Title;
			place.Text = mSankPlace.Title;
			description.Text = mSankPlace.Description;

            btn_opdag.SetBackgroundColor(Android.Graphics.Color.ParseColor(mBiotop.ThemeColor));
			// Example: if the string resource held "Open" and the place title were "Lake", the
			// label would read "Open Lake".
			btn_opdag.Text = Resources.GetString(Resource.String.sp_btn_opdag) + " " + mSankPlace.Title;
            btn_opdag.Click += (sender, e) =>
			{
				// Each tap adds a new details fragment to the back stack.
				mCallback.AddFragmentToStack(
					SankPlaceDetailsFragment.newInstance(mBiotop, mSankPlace));
			};

			return view;
		}

		
	}
}
