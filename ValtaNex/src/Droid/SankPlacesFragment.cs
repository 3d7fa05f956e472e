/*
 * Lists all biotopes and opens a SankPlaceFragment for the one tapped. The list is fetched from
 * the database on each resume, and again whenever the database reports biotope changes. Each fetch
 * builds a new adapter with this fragment as the click listener. Resume also resets the toolbar
 * and status bar colors through the host activity.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using ValtaNex.Helpers;
using ValtaNex;
using ValtaNex.Models;

namespace ValtaNex.Droid
{
	public class SankPlacesFragment : BaseNavigationFragment, RecyclerViewOnItemClickedListener<Biotop>
	{
		MainCallback mCallback;
		private RecyclerView mRecyclerView;
		private RecyclerView.LayoutManager mLayoutManager;
		private BiotopAdapter mBiotopAdapter;
		private List<Biotop> mBiotopes;

		/**
		 * Is called whenever database has been updated
		 * */
		private void Instance_UpdatedWithTypes(Database db, Database.DatabaseUpdatedEventArgs e)
		{
			if (e.WasTypeUpdated<Biotop>()){
				loadData();
			}
		}
		/**
		 * Called when the fragment is made
		 */
		public override void OnCreate(Bundle savedInstanceState){
			base.OnCreate (savedInstanceState);
			//Hook up the database environment
			Database.Instance.UpdatedWithTypes += Instance_UpdatedWithTypes;
		}
		/**
		 * Called when the fragment is unmade
		 * */
		public override void OnDestroy() {
			base.OnDestroy ();
			//Throw down the database environment
			Database.Instance.UpdatedWithTypes -= Instance_UpdatedWithTypes;
		}


		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.fragment_saank_places, container, false);
			mRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
			mLayoutManager = new LinearLayoutManager(Context);
			mRecyclerView.SetLayoutManager(mLayoutManager);
			return view;
		}

		public override void OnAttach(Context context)
		{
			base.OnAttach(context);
			// The host activity must implement MainCallback, or the cast throws.
			mCallback = (MainCallback)Activity;
		}

		public override void OnResume()
		{
			base.OnResume();
			mCallback.SetToolbarColor();
			mCallback.SetStatusBarColor();
			// Loading here instead of in OnCreateView refreshes the list each time the fragment
			// comes back to the front, for example after a biotope page is popped off the back
			// stack.
			loadData();
		}

		private async void loadData()
		{
			mBiotopes = await Database.Instance.GetBiotopes();
			// A fresh adapter replaces the old one instead of updating it; passing this routes row
			// taps to OnItemClicked.
			mBiotopAdapter = new BiotopAdapter(mBiotopes, Context, this);
			mRecyclerView.SetAdapter(mBiotopAdapter);
		}

		public void OnItemClicked(Biotop item, RecyclerView.ViewHolder holder)
		{
			mCallback.AddFragmentToStack(SankPlaceFragment.newInstance(item));
		}

		public override string GetFragmentTitle(Context c)
		{
			return c.GetString(Resource.String.s_tabs_title_3);
		}
	}
}
