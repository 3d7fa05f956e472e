/*
 * Shows the badges from the local database in a vertical list with dividers and keeps it current.
 * OnCreateView builds the list and adapter, OnViewCreated loads the first data, and database
 * update events that name the badge type load it again. Both paths go through Refresh, which
 * replaces the whole adapter list and redraws every row.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using ValtaNex.Models;
using AndroidHUD;
using static ValtaNex.UserInfo;

namespace ValtaNex.Droid
{

    /// <summary>
    /// Fragment for a list of badges. Used in the badges tab of ProfileFragment
    /// </summary>

    public class BadgeListFragment : Fragment, GenericPagerFragment
    {

        private RecyclerView mRecyclerView;
        private BadgeAdapter mAdapter;

        public string Title { get; set; }
        
        /// <summary>
        /// Reloads only when badges change; other table updates are ignored.
        /// </summary>
        private async void Instance_UpdatedWithTypes(Database db, Database.DatabaseUpdatedEventArgs e)
        {
            // A null event carries no type information, so nothing is reloaded.
            if (e == null)
                return;

            if (e.WasTypeUpdated<UserInfoData.Badge>())
                await Refresh();
        }

        private async Task Refresh()
        {
            System.Collections.Generic.List<UserInfoData.Badge> badges = await Database.Instance.GetBadges();

            // The adapter takes the list the database returned, and NotifyDataSetChanged rebinds
            // all rows rather than diffing old and new.
            mAdapter.List = badges;
            mAdapter.NotifyDataSetChanged();
        }


        public BadgeListFragment(string title)
            : base()
        {
            Title = title;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.BadgeList, container, false);

            mRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            LinearLayoutManager layoutManager = new LinearLayoutManager(Context);
            DividerItemDecoration dividerItemDecoration = new DividerItemDecoration(mRecyclerView.Context,
                                                      layoutManager.Orientation);
            // The default divider is replaced by the divider_line drawable, drawn along the layout
            // manager's orientation, which is vertical by default.
            dividerItemDecoration.SetDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.divider_line));
            mRecyclerView.AddItemDecoration(dividerItemDecoration);
            mRecyclerView.SetLayoutManager(layoutManager);

            mAdapter = new BadgeAdapter(Context);
            // Stable IDs come from GetItemId, which returns the badge ID.
            mAdapter.HasStableIds = true;

            mRecyclerView.SetAdapter(mAdapter);

            // Added here and removed in OnDestroyView to keep the subscriptions paired.
            Database.Instance.UpdatedWithTypes += Instance_UpdatedWithTypes;

            return view;
        }

        public async override void OnViewCreated(Android.Views.View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Refresh needs mAdapter, which OnCreateView has already set by this point.
            await Refresh();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Once removed, badge updates no longer reach this fragment, so Refresh cannot run
            // against an adapter whose view is gone.
            Database.Instance.UpdatedWithTypes -= Instance_UpdatedWithTypes;
        }
    }
}
