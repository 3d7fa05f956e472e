/*
 * Lists the user's bookmarks in a RecyclerView and lets each one be opened or removed.
 * BookmarkListFragment loads all bookmarks from Database.Instance into BookmarkAdapter, and
 * reloads them whenever the database reports a change to Bookmark rows. While binding, the adapter
 * resolves each bookmark's EntityID to an ingredient or a recipe. BookmarkViewHolder passes row
 * clicks back through two handlers that the fragment gave the adapter. Opening pushes an
 * IngredientFragment or RecipeFragment through the host's MainCallback, and removing asks for
 * confirmation first. ListPositionHelper adds extension methods that save and restore a list's
 * scroll position under a string key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using ValtaNex.Helpers;
using ValtaNex.Models;
using Android.Runtime;
using Android.Content.Res;
using AndroidHUD;

namespace ValtaNex.Droid
{
    public static class ListPositionHelper
    {
        /// <summary>
        /// Positions are kept in one static dictionary, so they are shared by every list and last
        /// as long as the process, not the view. Saving under a key twice keeps only the latest
        /// value.
        /// </summary>
        static Dictionary<string, int> positions = new Dictionary<string, int>();

        public static void SaveListPosition(this LinearLayoutManager lm, string key)
        {
            int first = lm.FindFirstVisibleItemPosition();
            // FindFirstVisibleItemPosition returns -1 when no item is shown, such as on an empty
            // list. In that case nothing is saved, and any earlier position under the key is kept.
            if (first != -1)
            {
                positions[key] = first;
            }
        }

        public static void ScrollToListPosition(this RecyclerView rv, string key)
        {
            // An unknown key is ignored, and the list stays at its current scroll position.
            if (positions.ContainsKey(key))
            {
                rv.ScrollToPosition(positions[key]);
            }
        }
    }


    /// <summary>
    /// Implements GenericPagerFragment, with the Title supplied through the constructor.
    /// </summary>
    public class BookmarkListFragment : Android.Support.V4.App.Fragment, GenericPagerFragment
    {

        RecyclerView mRecyclerView;
        RecyclerView.LayoutManager mLayoutManager;
        BookmarkAdapter mAdapter;
        MainCallback mCallback;
        public string Title { get; set; }
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The hosting activity must implement MainCallback, or this cast throws.
            mCallback = (MainCallback)Activity;
        }

        public BookmarkListFragment(string title)
        {
            Title = title;
        }

        /// <summary>
        /// Database update handler that reloads the list only when the event reports that Bookmark
        /// rows changed. Null event args are ignored.
        /// </summary>
        private async void Instance_UpdatedWithTypes(Database db, Database.DatabaseUpdatedEventArgs e)
        {
            if (e == null) return;

            if (e.WasTypeUpdated<Bookmark>())
            {
                await Refresh();
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_list, container, false);
            mRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);

            mLayoutManager = new LinearLayoutManager(this.Context);
            mRecyclerView.SetLayoutManager(mLayoutManager);

            // The two lambdas become every row's open and remove handlers. Because
            // Action<Bookmark> discards the returned task, each one runs as fire-and-forget.
            mAdapter = new BookmarkAdapter(Context,
            //Bookmark click
            async (item) =>
            {
                await OpenBookmark(item);
            },
            //Remove bookmark click
            async (item) =>
            {
                await RemoveBookmark(item);
            });

            // Stable ids come from GetItemId, which returns each bookmark's ID, so IDs must be
            // unique within the list. RecyclerView only accepts this setting before an observer is
            // registered, which is why it comes before SetAdapter.
            mAdapter.HasStableIds = true;
            mRecyclerView.SetAdapter(mAdapter);
            // The handler is added here and removed in OnDestroyView, so each created view holds
            // exactly one subscription. Without the removal, the singleton's event would keep this
            // fragment referenced and keep calling Refresh after its view is gone.
            Database.Instance.UpdatedWithTypes += Instance_UpdatedWithTypes;
            return view;
        }

        public override async void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Initial load, which runs once the adapter exists.
            await Refresh();
        }

        private async Task RemoveBookmark(Bookmark bookmark)
        {
            try
            {
                var confirmDialog = new CustomConfirmDialog(Activity, Resources.GetString(Resource.String.bookmark_delete_confirm_title), Resources.GetString(Resource.String.bookmark_delete_confirm_content));
                var confirmed = await confirmDialog.Confirm();

                // If the user cancels the confirmation, the method returns and nothing is changed.
                if (!confirmed) return;

                AndHUD.Shared.Show(Activity, Resources.GetString(Resource.String.bookmark_deleting), -1, MaskType.Clear);
                // The list is not updated here. It changes only when Refresh runs, either on view
                // creation or on a Bookmark update event from Database.
                await Datalayer.Instance.DeleteBookmark(bookmark);

                AndHUD.Shared.ShowSuccess(Activity, Resources.GetString(Resource.String.bookmark_deleting_success), MaskType.Clear, TimeSpan.FromSeconds(2));
            }
            catch (Datalayer.DatalayerException e)
            {
                // Data-layer failures are shown to the user through Utils.handleInUi. Any other
                // error is only written to the console. Both paths hide the progress HUD.
                Utils.handleInUi(e, Activity);
                AndHUD.Shared.Dismiss(null);
            }
            catch (Exception e)
            {
                System.Console.WriteLine($"Der skete en fejl ved sletning af sanket item: {e}");
                AndHUD.Shared.Dismiss(null);
            }
        }

        private async Task OpenBookmark(Bookmark bookmark)
        {
            // If the lookup returns null, nothing opens. Bookmark types other than ingredient and
            // recipe are ignored.
            if (bookmark.GetBookmarkType() == BookmarkType.Ingredient)
            {
                var ing = await Database.Instance.GetIngredient(bookmark.EntityID);
                if (ing != null)
                {
                    mCallback.AddFragmentToStack(IngredientFragment.newInstance(ing));
                }
            }
            else if (bookmark.GetBookmarkType() == BookmarkType.Recipe)
            {
                var recipe = await Database.Instance.GetRecipe(bookmark.EntityID);
                if (recipe != null)
                {
                    mCallback.AddFragmentToStack(RecipeFragment.newInstance(recipe));
                }
            }
        }

        private async Task Refresh()
        {
            // Replaces the whole list and redraws every row, rather than applying item-level
            // changes.
            var bms = await Database.Instance.GetBookmarks();
            mAdapter.List = bms.ToList();
            mAdapter.NotifyDataSetChanged();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            Database.Instance.UpdatedWithTypes -= Instance_UpdatedWithTypes;
        }
    }

    /// <summary>
    /// Binds bookmarks to content_card_saved_item rows. List starts empty and is replaced by the
    /// fragment on each refresh.
    /// </summary>
    public class BookmarkAdapter : Android.Support.V7.Widget.RecyclerView.Adapter
    {
        Action<Bookmark> mOpenClickHandler;
        Action<Bookmark> mRemoveClickHandler;
        Context mContext;

        public IList<Bookmark> List { get; set; }

        public BookmarkAdapter(Context context, Action<Bookmark> openClickHandler, Action<Bookmark> removeClickHandler)
        {
            List = new List<Bookmark>();
            mContext = context;
            mOpenClickHandler = openClickHandler;
            mRemoveClickHandler = removeClickHandler;
        }

        public override int ItemCount => List.Count();

        /// <summary>
        /// Binding is async. BookmarkItem is set before the first await, so clicks already refer to
        /// this position's bookmark while the entity lookup and image load are still running.
        /// Ingredients show their ProfileImage and recipes their TeaserImage. When the entity is
        /// missing, the name shows a not-found text for its type.
        /// </summary>
        public async override void OnBindViewHolder(Android.Support.V7.Widget.RecyclerView.ViewHolder holder, int position)
        {
            BookmarkViewHolder vh = holder as BookmarkViewHolder;
            Bookmark bookmark = List[position];
            vh.BookmarkItem = bookmark;
            if (bookmark.GetBookmarkType() == BookmarkType.Ingredient)
            {
                var ing = await Database.Instance.GetIngredient(bookmark.EntityID);
                if (ing != null)
                {
                    vh.Name.Text = ing.Title;
                    vh.Type.Text = mContext.Resources.GetString(Resource.String.ingredient);
                    await Utils.LoadRemoteImageUrl(vh.Image, mContext, ing.ProfileImage);
                }
                else
                {
                    vh.Name.Text = mContext.Resources.GetString(Resource.String.ingredient_not_found);
                }
            }
            else if (bookmark.GetBookmarkType() == BookmarkType.Recipe)
            {
                var recipe = await Database.Instance.GetRecipe(bookmark.EntityID);
                if (recipe != null)
                {
                    vh.Name.Text = recipe.Title;
                    vh.Type.Text = mContext.Resources.GetString(Resource.String.recipe);
                    await Utils.LoadRemoteImageUrl(vh.Image, mContext, recipe.TeaserImage);
                }
                else
                {
                    vh.Name.Text = mContext.Resources.GetString(Resource.String.item_not_found_description_recipe);
                }
            }
            else
            {
                // For any other bookmark type, the row's image is cleared.
                vh.Image.SetImageURI(null);
            }
        }

        public override long GetItemId(int position)
        {
            return List[position].ID;
        }

        public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new BookmarkViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.content_card_saved_item, parent, false), mOpenClickHandler, mRemoveClickHandler);
        }
    }

    /// <summary>
    /// The click handlers read BookmarkItem at click time, so a recycled holder always reports the
    /// bookmark it was last bound to.
    /// </summary>
    public class BookmarkViewHolder : Android.Support.V7.Widget.RecyclerView.ViewHolder
    {
        ImageButton mRemoveButton;
        Action<Bookmark> mRemoveClickHandler;
        Action<Bookmark> mOpenClickHandler;

        public Bookmark BookmarkItem { get; set; }
        public LinearLayout ClickLayout { get; private set; }
        public ImageView Image { get; private set; }
        public TextView Name { get; private set; }
        public TextView Type { get; private set; }

        public BookmarkViewHolder(View itemView, Action<Bookmark> openClickHandler, Action<Bookmark> removeClickHandler) : base(itemView)
        {
            ClickLayout = itemView.FindViewById<LinearLayout>(Resource.Id.clickLayout);
            Image = itemView.FindViewById<ImageView>(Resource.Id.image);
            Name = itemView.FindViewById<TextView>(Resource.Id.name);
            Type = itemView.FindViewById<TextView>(Resource.Id.type);
            mRemoveButton = itemView.FindViewById<ImageButton>(Resource.Id.unbookmark);

            //Bookmark click
            mOpenClickHandler = openClickHandler;
            //Unbookmark click
            mRemoveClickHandler = removeClickHandler;

            mRemoveButton.Click += (a, b) =>
            {
                // The null-conditional invoke means a holder built without a handler ignores the
                // click.
                mRemoveClickHandler?.Invoke(BookmarkItem);
            };
            ClickLayout.Click += (a, b) =>
            {
                mOpenClickHandler?.Invoke(BookmarkItem);
            };

        }
    }
}
