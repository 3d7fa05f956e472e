/*
 * Shows items of type T as a scrolling list split into titled sections. The fragment gets its
 * groups from an async loader function and builds the adapter in OnCreateView. It loads the groups
 * once the view exists and again whenever the database reports that T changed, then tells its
 * callback the list is ready. The adapter flattens the groups into one row list of section headers
 * and items and picks a row layout by row type. Item holders pass taps back through delegates to
 * the fragment's click handler.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using ValtaNex.Helpers;
using Android.Support.V7.Widget.Helper;

namespace ValtaNex.Droid
{
	public class IndexListFragment<T> : Fragment, GenericPagerFragment where T : IGroupItem {
		public string Title { 
			get { return mTitle; }
			set { mTitle = value; }
		}
		public delegate void ItemClicked(T item);
		RecyclerView.LayoutManager mLayoutManager;
		RecyclerView mRecyclerView;
		List<ItemGroup<T>> mList;
		IndexListAdapter<T> mAdapter;
		public ItemClicked clicked;
		string mTitle;
		Func<Task<List<ItemGroup<T>>>> mGroupsThunk;
		IndexListCallback mCallback;

		/// <summary>
		/// The public constructor always passes an empty list here and keeps the loader for later,
		/// so no rows show until the first load finishes.
		/// </summary>
		private IndexListFragment (List<ItemGroup<T>> groups, string title, ItemClicked clickHandler, IndexListCallback callback){
			mList = groups;
			clicked = clickHandler;
			mCallback = callback;
			mTitle = title;
		}

		public IndexListFragment(Func<Task<List<ItemGroup<T>>>> groupsThunk, string title, ItemClicked clickHandler, IndexListCallback callback) : this(new List<ItemGroup<T>>(), title, clickHandler, callback) {
			mGroupsThunk = groupsThunk;
		}

		/**
		 * Is called whenever database has been updated
		 * */
		private async void Instance_UpdatedWithTypes(Database db, Database.DatabaseUpdatedEventArgs e)
		{
			if (e == null) return;
			// Reloads only when T's data changed and the adapter exists; before OnCreateView, the
			// first load in OnViewCreated fetches the data anyway.
			if (e.WasTypeUpdated<T>() && mAdapter != null && mGroupsThunk != null) {
				mList = await mGroupsThunk();
				mAdapter.Groups = mList;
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
			
		/**
		 * Inflate the fragments view. This means that the view corresponds to our layout,
		 * and we then grab references all the views in the layout as we need them and set them up
		 */
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.fragment_indexlist, container, false);
			mRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
			mLayoutManager = new LinearLayoutManager(Context);
			mRecyclerView.SetLayoutManager(mLayoutManager);
			// The lambda reads clicked at tap time, so assigning the public clicked field later
			// still affects rows already shown.
			mAdapter = new IndexListAdapter<T>(mList, Context, (T item) => { clicked(item); });
			mRecyclerView.SetAdapter(mAdapter);
			return view;
		}

		public override async void OnViewCreated(View view, Bundle savedInstanceState) {
			base.OnViewCreated(view, savedInstanceState);
			// Runs after OnCreateView, so mAdapter exists here; ListReady is called after the
			// awaited load, or at once when there is no loader.
			if (mGroupsThunk != null) mAdapter.Groups = await mGroupsThunk();
			mCallback.ListReady();
		}
	}

	public class IndexListAdapter<T> : RecyclerView.Adapter where T : IGroupItem 
	{
		/// <summary>
		/// Marks a header row inside the flat list; only its Title is used.
		/// </summary>
		public class SectionItem : IGroupItem {
			public string Title { get; set; }
			public int ID { get; set; }
		}
		const int TYPE_SECTION = 0;
		const int TYPE_ITEM = 1;
		public delegate void ItemClicked(T item);

		/**
		 * Set the groups for this adapter
		 * */
		public List<ItemGroup<T>> Groups {
			set {
				//We just flatten the groups because we dont need this groups
				mItems = new List<IGroupItem>();
				// Example: group A with two items and group B with one item become five rows:
				// header A, item, item, header B, item. An empty group still yields its header.
				foreach (ItemGroup<T> group in value) {
					SectionItem secItem = new SectionItem();
					secItem.Title = group.Title;
					mItems.Add(secItem); //Add a section header
					for (int i = 0; i < group.Items.Count; i++) {
						mItems.Add(group.Items [i]); //Add all the items
					}
				}
				NotifyDataSetChanged(); //Make it actually show the stuff
			}
		}

		List<IGroupItem> mItems = new List<IGroupItem>();
		public ItemClicked clicked;
		public IndexListAdapter (List<ItemGroup<T>> groups, Context context, ItemClicked clickHandler)
		{
			Groups = groups;
			clicked = clickHandler;
		}

		//this function returns the position of a section i.e altitude section
		public int GetSectionPosition(string title) {
			// Compares header titles ignoring case and returns the row index of the first match. A
			// title with no header returns 0, the first row. Example: for rows header A, item,
			// header B, asking for "b" returns 2.
			int i = 0;
			title = title.ToLower();
			foreach (IGroupItem item in mItems) {
				if (mItems [i] is SectionItem && item.Title.ToLower().Equals(title))
					return i;
				i++;
			}
			return 0;
		}

		public override int ItemCount => mItems.Count;
		public override int GetItemViewType(int position) {
			if (mItems [position] is SectionItem)
				return TYPE_SECTION;
			return TYPE_ITEM;
		}


		public override void OnBindViewHolder (RecyclerView.ViewHolder holder, int position)
		{
			// The holder's type matches here because OnCreateViewHolder chose it from the same
			// GetItemViewType value.
			if(GetItemViewType(position) == TYPE_SECTION) {
				IndexListSectionViewHolder sectionViewHolder = holder as IndexListSectionViewHolder;
				sectionViewHolder.mTitle.Text = mItems[position].Title;
			}else {
				IndexListItemViewHolder<T> itemViewHolder = holder as IndexListItemViewHolder<T>;
				itemViewHolder.mTitle.Text = mItems[position].Title;
				// The cast holds because only non-header rows reach this branch, and those rows
				// came from ItemGroup<T> items.
				itemViewHolder.item = (T) mItems[position];
			}
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder (ViewGroup parent, int viewType)
		{
			if (viewType == TYPE_SECTION) {
				View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_indexlist_section, parent, false);
				return new IndexListSectionViewHolder(view);
			} else {
				View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_indexlist, parent, false);
				return new IndexListItemViewHolder<T>(view, (T item) => { clicked(item); });
			}
		}
	}

	public class IndexListItemViewHolder<T> : RecyclerView.ViewHolder where T : IGroupItem {
		public delegate void ItemClicked(T item);
		public T item;
		public ItemClicked clicked;
		public TextView mTitle { get; private set;}
		public IndexListItemViewHolder(View itemView, ItemClicked clickHandler) : base(itemView) {
			mTitle = itemView.FindViewById<TextView>(Resource.Id.tv_title);
			clicked = clickHandler;
			// Reads item when tapped, so a recycled holder reports the item bound last, not the
			// first one.
			itemView.Click += (sender, e) => clicked(item);
		}
	}

	public class IndexListSectionViewHolder : RecyclerView.ViewHolder {
		public TextView mTitle { get; private set;}
		public IndexListSectionViewHolder(View itemView) : base(itemView) {
			mTitle = itemView.FindViewById<TextView>(Resource.Id.tv_title);
		}
	}
}
