/*
 * Lists the user's sanked items, each paired with its ingredient, and reloads whenever the
 * database reports a change to either type. Tapping an item pushes a details fragment through the
 * activity's MainCallback. Removing one asks for confirmation, then deletes through Datalayer
 * behind a progress HUD. The lifecycle order matters: OnAttach takes the callback, OnCreateView
 * builds the adapter and subscribes to updates, OnViewCreated does the first load, and
 * OnDestroyView unsubscribes.
 */
using System;
using System.Linq;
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
    /// Fragment for a list of sanked items. Used in the finds tab of ProfileFragment
    /// </summary>

    public class SankedItemListFragment : Fragment, GenericPagerFragment
    {

        private RecyclerView mRecyclerView;
        private RecyclerView.LayoutManager mLayoutManager;
        private SankedItemAdapter mAdapter;

        /// <summary>
        /// The host activity must implement MainCallback, because the cast in OnAttach throws
        /// otherwise.
        /// </summary>
        private MainCallback mCallback;


        public string Title { get; set; }
        
        /// <summary>
        /// Null event args are ignored. Updates to other types do not reload the list.
        /// </summary>
        private async void Instance_UpdatedWithTypes(Database db, Database.DatabaseUpdatedEventArgs e)
        {
            if (e == null)
                return;

            if (e.WasTypeUpdated<Ingredient>() || e.WasTypeUpdated<UserInfoData.SankedItem>())
               await Refresh();
        }

        // After a confirmation, remove a sanked item from remote and local storage
        private async Task RemoveSankedItem(UserInfoData.SankedItem sankedItem)
        {
            // The dialog result is awaited, so nothing is deleted when the user dismisses or
            // cancels.
            try
            {
                CustomConfirmDialog dialog = new CustomConfirmDialog(Activity, Resources.GetString(Resource.String.delete), Resources.GetString(Resource.String.delete_warning));

                if (await dialog.Confirm())
                {
                    // The HUD stays up while the delete runs. The success HUD replaces it and
                    // hides after two seconds.
                    AndHUD.Shared.Show(Activity, Resources.GetString(Resource.String.progress_deleting), -1, MaskType.Clear);

                    // The list is not edited here. It changes only when Refresh runs.
                    await Datalayer.Instance.DeleteSankedItem(sankedItem);

                    AndHUD.Shared.ShowSuccess(Activity, Resources.GetString(Resource.String.progress_deleting_done),
                        MaskType.Clear, TimeSpan.FromSeconds(2));
                }
            }
            catch (Datalayer.DatalayerException e)
            {
                // Both catch blocks dismiss the HUD so it does not stay on screen after a failure.
                Utils.handleInUi(e, Activity);
                AndHUD.Shared.Dismiss();
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("Der skete en fejl ved sletning af sanket item: {0}", e));
                AndHUD.Shared.Dismiss();
            }
        }

        // Open details fragment, if an item is clicked
        private void OpenSankedItem(UserInfoData.SankedItem sankedItem)
        {
            mCallback.AddFragmentToStack(SankDetailsFragment.NewInstance(sankedItem));
        }

        private async Task Refresh()
        {
            // The first step loads the sanked items, and the second looks up one ingredient per
            // item.
            System.Collections.Generic.List<UserInfoData.SankedItem> sankedItems = await Database.Instance.GetSankedItems();

            // The lookups run concurrently. Task.WhenAll keeps the input order, so Zip pairs each
            // item with its own ingredient. For example, three items give three lookups and three
            // tuples.
            var ingredients = await Task.WhenAll(sankedItems.Select(sankedItem => Database.Instance.GetIngredient(sankedItem.IngredientID)));
            System.Collections.Generic.IEnumerable<Tuple<UserInfoData.SankedItem, Ingredient>> zipped = sankedItems.Zip(ingredients, (sankedItem, ingredient) => Tuple.Create(sankedItem, ingredient));

            // The whole list is replaced and the RecyclerView is told to rebind everything.
            mAdapter.List = zipped.ToList();
            mAdapter.NotifyDataSetChanged();
        }

        public SankedItemListFragment(string title)
            : base()
        {
            Title = title;
        }

        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);

            mCallback = (MainCallback)Activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.ScanList, container, false);

            mRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            mLayoutManager = new LinearLayoutManager(Context);
            mRecyclerView.SetLayoutManager(mLayoutManager);

            // create the a new adapter and add it to the recyclerview with actions
            mAdapter = new SankedItemAdapter(Context,
                item => { OpenSankedItem(item); },
                async item => { await RemoveSankedItem(item); }
                );
            // Set before SetAdapter, because RecyclerView refuses to change stable-id mode once an
            // adapter has observers.
            mAdapter.HasStableIds = true;

            mRecyclerView.SetAdapter(mAdapter);

            // Subscribed for the view's lifetime and paired with the removal in OnDestroyView, so
            // events stop reaching a fragment whose view is gone.
            Database.Instance.UpdatedWithTypes += Instance_UpdatedWithTypes;

            return view;
        }

        public async override void OnViewCreated(Android.Views.View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The first load happens here, after OnCreateView has created the adapter that Refresh
            // fills.
            await Refresh();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            Database.Instance.UpdatedWithTypes -= Instance_UpdatedWithTypes;
        }
    }
}
