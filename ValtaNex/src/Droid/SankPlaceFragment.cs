/*
 * Shows one biotope. The cover image, the biotope picture and the theme-colored header come from
 * the Biotop given to newInstance, and a tab pager holds one page per place that the database
 * lists for that biotope. The pages are rebuilt on view creation and whenever the database reports
 * place changes. Toolbar and status bar colors are applied through the host activity on each
 * resume.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Graphics;
using ValtaNex.Models;
using Android.Support.V4.View;
using Android.Support.Design.Widget;
using Android.Support.Design;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;

namespace ValtaNex.Droid
{
	public class SankPlaceFragment : BaseNavigationFragment
	{

		MainCallback mCallback;
		/// <summary>
		/// Set by newInstance before the fragment is shown; each view method reads it without a
		/// null check.
		/// </summary>
		public Biotop mBiotop;

		ViewPager mViewPager;
		CustomTabLayout mTabLayout;
		GenericFragmentPagerAdapter mAdapter;

		/**
		 * Is called whenever database has been updated
		 * */
		private void Instance_UpdatedWithTypes(Database db, Database.DatabaseUpdatedEventArgs e)
		{
			// Any update touching RenvezaPlace data reloads the pages, even one for another
			// biotope.
			if (e.WasTypeUpdated<RenvezaPlace>())
			{
				DataUpdated(null, null);
			}
		}
		
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
            //Hook up the database environment
            Database.Instance.UpdatedWithTypes += Instance_UpdatedWithTypes;
			MixPanelClient.Instance.Track(MixPanelClient.OPENED_LANDSCAPE);
		}
		
		public override void OnDestroy()
		{
			base.OnDestroy();
            //Throw down the database environment
            Database.Instance.UpdatedWithTypes -= Instance_UpdatedWithTypes;
		}

		public static SankPlaceFragment newInstance(Biotop biotop)
		{
			SankPlaceFragment f = new SankPlaceFragment();
			f.mBiotop = biotop;
			return f;
		}

		public override void OnAttach(Context context)
		{
			base.OnAttach(context);
			// The host activity must implement MainCallback, or this cast throws.
			mCallback = (MainCallback)Activity;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{

			View view = inflater.Inflate(Resource.Layout.fragment_sank_place, container, false);

			ImageView coverImage = view.FindViewById<ImageView>(Resource.Id.cover_image);

			mViewPager = view.FindViewById<ViewPager>(Resource.Id.viewpager);
			mTabLayout = view.FindViewById<CustomTabLayout>(Resource.Id.coverBar);

			LinearLayout bottomBar = view.FindViewById<LinearLayout>(Resource.Id.header_background);

			ImageView biotopImage = view.FindViewById<ImageView>(Resource.Id.png_image);

			mTabLayout.SetupWithViewPager(mViewPager);

			// GetIdentifier returns 0 when no drawable has that name, and a missing image leaves
			// the view with its layout default.
			int drawableResourceId = this.Resources.GetIdentifier(mBiotop.CoverImage, "drawable", Context.PackageName);

			if (drawableResourceId != 0)
			{
				coverImage.SetImageDrawable(
					ContextCompat.GetDrawable(Context, drawableResourceId));
			}
			

			int biotopImageId = this.Resources.GetIdentifier(mBiotop.Image, "drawable", Context.PackageName);	

			if (biotopImageId != 0)
			{
				biotopImage.SetImageDrawable(
					ContextCompat.GetDrawable(Context, biotopImageId));
			}

			// ThemeColor must be a string that Color.ParseColor accepts, such as "#RRGGBB";
			// otherwise parsing throws.
			bottomBar.SetBackgroundColor(Color.ParseColor(mBiotop.ThemeColor));

			// Builds the pages now, while mViewPager and mTabLayout exist; the database event may
			// call this again later.
			DataUpdated(null, null);

			return view;
		}

		public override void OnResume()
		{
			base.OnResume();
			mCallback.SetToolbarColor(Color.ParseColor(mBiotop.ThemeColor));
			mCallback.SetStatusBarColor(Color.ParseColor(mBiotop.ThemeColorDark));
		}

		public async void DataUpdated(Database db, EventArgs e)
		{
			//Here we populate the list of Sank Places if we have a biotop (which we should)
			var sankPlacesList = await Database.Instance.GetRenvezaPlaceByBiotopId(mBiotop.BiotopID);
			// A page left while the query ran is no longer added, and has nothing left to fill.
			if (!IsAdded)
			{
				return;
			}
		
			// Each refresh creates new page fragments and a new adapter instead of updating the
			// old ones. The child fragment manager is used because the pages live inside this
			// fragment.
			List<GenericPagerFragment> frags = new List<GenericPagerFragment>();

			foreach (var sp in sankPlacesList) {
				frags.Add(SankPlaceViewFragment.newInstance(sp, this.mBiotop, sp.Title));
			}
								
			mAdapter = new GenericFragmentPagerAdapter(ChildFragmentManager, frags);
			mViewPager.Adapter = mAdapter;
			mTabLayout.UpdateFont(Typeface.CreateFromAsset(Context.Assets, "Fonts/BrandonText-Regular.otf"));
		}

		public override string GetFragmentTitle(Context c)
		{
			return mBiotop.Title;
		}
	}
}
