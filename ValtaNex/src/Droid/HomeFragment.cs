/*
 * Shows the home screen's featured content list and opens the matching detail screen when an item
 * is tapped. The list is rebuilt from the local database on resume and whenever a database update
 * includes featured content. Pull-to-refresh first clears the stored items and fetches them again
 * through Datalayer. A tap looks up the item's type and id in the database and pushes the
 * resulting fragment through the hosting activity's MainCallback.
 */
using System;
using System.Collections.Generic;

using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using ValtaNex.Models;
using ValtaNex.Helpers;
using Android.Content;
using Android.App;
using Java.Lang;
using Android.Support.V4.App;
using System.Security.Cryptography;
using static Android.App.ActivityManager;
using static Android.Support.V7.Widget.RecyclerView;
using static Android.Graphics.Typeface;

namespace ValtaNex.Droid
{
	public class HomeFragment : BaseNavigationFragment, RecyclerViewOnItemClickedListener<FeaturedContent>
	{
		private MainCallback mCallback;
		private Android.Support.V4.Widget.SwipeRefreshLayout mSwipeLayout;
		private Android.Support.V7.Widget.RecyclerView mRecyclerView;
		private Android.Support.V7.Widget.RecyclerView.LayoutManager mLayoutManager;
		private FeaturedContentAdapter mFeaturedContentAdapter;

		private List<FeaturedContent> mFeaturedContent;

		/// <summary>
		/// Runs for every database update, but only an update that includes featured content
		/// reloads the list.
		/// </summary>
		void Instance_UpdatedWithTypes(Database db, Database.DatabaseUpdatedEventArgs e)
		{
			if (e.WasTypeUpdated<Models.FeaturedContent>())
			{
				DataUpdated(null, null);
			}
		}


		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Subscribed here and removed in OnDestroy, so the shared Database instance stops
			// calling into this fragment once it is destroyed.
			Database.Instance.UpdatedWithTypes += Instance_UpdatedWithTypes;

			MixPanelClient.Instance.Track(MixPanelClient.OPENED_HOME);
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			Database.Instance.UpdatedWithTypes -= Instance_UpdatedWithTypes;
		}

		public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container,
			 Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.fragment_home, container, false);

			mSwipeLayout = view.FindViewById<Android.Support.V4.Widget.SwipeRefreshLayout>(Resource.Id.refresh_layout);
			mRecyclerView = view.FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.recycler_view);
			mLayoutManager = new Android.Support.V7.Widget.LinearLayoutManager(Context);
			mRecyclerView.SetLayoutManager(mLayoutManager);

			mSwipeLayout.Refresh += (sender, e) =>
			{
				Refresh();
			};


			return view;

		}

		public override void OnAttach(Context context)
		{
			base.OnAttach(context);

			// The hosting activity must implement MainCallback, or this cast throws when the
			// fragment attaches.
			mCallback = (MainCallback)Activity;
		}

		public override void OnResume()
		{
			base.OnResume();

			DataUpdated(null, null);
		}

		/// <summary>
		/// Each call loads the items and sets a new adapter rather than updating the old one. Both
		/// parameters are unused, so callers pass nulls.
		/// </summary>
		public async void DataUpdated(Database db, System.EventArgs e)
		{
			mFeaturedContent = await Database.Instance.GetFeaturedContent();
			mFeaturedContentAdapter = new FeaturedContentAdapter(mFeaturedContent, Context, this);
			mRecyclerView.SetAdapter(mFeaturedContentAdapter);
		}

		/// <summary>
		/// An unknown type does nothing. A lookup that finds nothing also leaves the screen
		/// unchanged, except for leksikon, which falls back to the leksikon index.
		/// </summary>
		public async void OnItemClicked(FeaturedContent item, ViewHolder holder)
		{
			switch (item.Type)
			{
				case "event":
					var eventEntry = await Database.Instance.GetEvent(item.TypeId);
					if (eventEntry != null)
					{
						mCallback.AddFragmentToStack(EventFragment.NewInstance(eventEntry));
					}
					break;
				case "ingredient":
					var ingredient = await Database.Instance.GetIngredient(item.TypeId);
					if (ingredient != null)
					{
						mCallback.AddFragmentToStack(IngredientFragment.newInstance(ingredient));
					}
					break;
				case "news":
					var news = await Database.Instance.GetNews(item.TypeId);
					if (news != null)
					{
						// A news item opens as generic content blocks built from its contents,
						// titled with the news title.
						var contents = await news.Contents();
						mCallback.AddFragmentToStack(new ContentFragment(Content.ToContentBlocks(contents), news.Title));
					}
					break;
				case "recipe":
					var recipe = await Database.Instance.GetRecipe(item.TypeId);
					if (recipe != null)
					{
						mCallback.AddFragmentToStack(RecipeFragment.newInstance(recipe));
					}
					break;
				case "leksikon":
					var leksikon = await Database.Instance.GetLeksikon(item.TypeId);
					if (leksikon != null)
					{
						var leksikonContents = await leksikon.Contents();
						mCallback.AddFragmentToStack(new ContentFragment(Content.ToContentBlocks(leksikonContents), leksikon.Title));
					}
					else
					{
						mCallback.AddFragmentToStack(IndexViewFragment.newInstance(IndexViewFragment.Type.LEKSIKON));
					}
					break;
			}
		}

		/// <summary>
		/// Steps run in order: the stored items are cleared, new ones are fetched through
		/// Datalayer, and only then is the list reloaded and the spinner stopped.
		/// </summary>
		private async void Refresh()
		{
			await Database.Instance.TruncateFeaturedContent();
			await Datalayer.Instance.GetFeaturedContent();
			mFeaturedContent = await Database.Instance.GetFeaturedContent();
			DataUpdated(null, null);
			mSwipeLayout.Refreshing = false;
		}

		public override string GetFragmentTitle(Context c)
		{
			return c.GetString(Resource.String.home);
		}

	}
}
