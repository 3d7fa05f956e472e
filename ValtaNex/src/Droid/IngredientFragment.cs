/*
 * Shows one ingredient: its title, description and profile image, a slideshow pager with previous
 * and next arrows, three content tabs, and sank and bookmark buttons. OnCreateView builds the view
 * once. DataUpdated loads all data, images and pager adapters, and it runs on every resume and
 * whenever the database reports an Ingredient update. The subscription made in OnCreate is removed
 * in OnDestroy. The fragment also listens to slideshow page changes to show or hide the arrows.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using ValtaNex.Models;
using Android.Graphics;
using Android.Support.Design.Widget;

namespace ValtaNex.Droid
{
	public class IngredientFragment : BaseNavigationFragment, ViewPager.IOnPageChangeListener
	{
		/// <summary>
		/// Set only through newInstance and not kept in a Bundle; MainActivity lets the system
		/// recreate no fragment.
		/// </summary>
		public Ingredient mIngredient;

		ImageView mImage;
		ImageView mPrev, mNext;
		ViewPager mViewPagerSlideshow;
		ViewPager mViewPagerContent;
		GenericFragmentPagerAdapter mAdapterSlideshow;
		GenericFragmentPagerAdapter mAdapterContent;
		CustomTabLayout mTabLayoutContent;
		Button mBookmarkButton;
		Button mSankButton;

		/// <summary>
		/// Filters the database event down to Ingredient changes; DataUpdated ignores its
		/// arguments, so nulls are passed.
		/// </summary>
		void Instance_UpdatedWithTypes(Database db, Database.DatabaseUpdatedEventArgs e)
		{
			if (e.WasTypeUpdated<Ingredient>())
				DataUpdated(null, null);
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Paired with the removal in OnDestroy so the singleton event stops calling into a
			// destroyed fragment.
			Database.Instance.UpdatedWithTypes += Instance_UpdatedWithTypes;
			MixPanelClient.Instance.Track(MixPanelClient.OPENED_INGREDIENT);
		}
		public override void OnDestroy()
		{
			base.OnDestroy();
			Database.Instance.UpdatedWithTypes -= Instance_UpdatedWithTypes;
		}

		/// <summary>
		/// The ingredient must be set here before the view is created, because OnCreateView reads
		/// it without a null check.
		/// </summary>
		public static IngredientFragment newInstance(Ingredient ingredient)
		{
			var fragment = new IngredientFragment();
			fragment.mIngredient = ingredient;
			return fragment;
		}
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View layoutView = inflater.Inflate(Resource.Layout.IngredientLayout, container, false);

			layoutView.FindViewById<TextView>(Resource.Id.ingredient_title).Text = mIngredient.Title;
			layoutView.FindViewById<TextView>(Resource.Id.ingredient_description).Text = mIngredient.Description;

			mSankButton = layoutView.FindViewById<Button>(Resource.Id.sank_button);
			mBookmarkButton = layoutView.FindViewById<Button>(Resource.Id.bookmark_button);

			// Each dialog is given a callback that redraws its button from the ingredient.
			mSankButton.Click += (b, c) => Utils.OpenSankDialog(Activity.FragmentManager, mIngredient, async () => await Utils.UpdateSankButtonView(mSankButton, mIngredient));
			mBookmarkButton.Click += (b, c) => Utils.OpenBookmarkDialog(Activity.FragmentManager, mIngredient, async () => await Utils.UpdateBookmarkButtonView(mBookmarkButton, mIngredient));

			mImage = layoutView.FindViewById<ImageView>(Resource.Id.detail_image);
			mPrev = layoutView.FindViewById<ImageView>(Resource.Id.prev);
			mNext = layoutView.FindViewById<ImageView>(Resource.Id.next);
			mViewPagerSlideshow = layoutView.FindViewById<ViewPager>(Resource.Id.slideshow_viewpager);
			var tabLayoutSlideshow = layoutView.FindViewById<TabLayout>(Resource.Id.slideshow_tablayout);
			tabLayoutSlideshow.SetupWithViewPager(mViewPagerSlideshow);
			// Page changes reach OnPageSelected, which shows or hides the arrows.
			mViewPagerSlideshow.AddOnPageChangeListener(this);

			// Each arrow steps one page with smooth scrolling, and OnPageSelected hides the arrow
			// that would leave the range.
			mPrev.Click += (b, c) =>
			{
				mViewPagerSlideshow.SetCurrentItem(mViewPagerSlideshow.CurrentItem - 1, true);
			};
			mNext.Click += (b, c) =>
			{
				mViewPagerSlideshow.SetCurrentItem(mViewPagerSlideshow.CurrentItem + 1, true);
			};
			mImage.Click += (b, c) =>
			{
				new ImageDialog(Context, mIngredient.ProfileImage).Show();
			};

			mViewPagerContent = layoutView.FindViewById<ViewPager>(Resource.Id.ingredient_viewpager);
			mTabLayoutContent = layoutView.FindViewById<CustomTabLayout>(Resource.Id.ingredient_tabs);
			mTabLayoutContent.SetupWithViewPager(mViewPagerContent);

			// This is needed for OnCreateOptionsMenu to be called for this fragment.
			HasOptionsMenu = true;

			return layoutView;
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			// Clearing first drops items already in the menu, so only this menu's items show.
			menu.Clear();
			inflater.Inflate(Resource.Menu.menu, menu);
		}

		public override void OnResume()
		{
			base.OnResume();
			// Reloading on every resume shows changes made while the fragment was away.
			DataUpdated(null, null);
		}
		/// <summary>
		/// Rebuilds every view from the database. It runs on each resume and each Ingredient
		/// update, so both pager adapters are replaced each time. As async void its exceptions are
		/// not observed by the caller, so after the awaits it stops when the fragment is no longer
		/// added, having been left meanwhile.
		/// </summary>
		public async void DataUpdated(Database db, EventArgs e)
		{
			await Utils.UpdateSankButtonView(mSankButton, mIngredient);
			await Utils.UpdateBookmarkButtonView(mBookmarkButton, mIngredient);
			// The awaits may outlast the fragment, and once it is detached its Context is null, so
			// the rest is skipped.
			if (!IsAdded)
				return;

			await Utils.LoadRemoteImageUrl(mImage, Context, mIngredient.ProfileImage);

			List<IContentBlock> natureTab = Content.ToContentBlocks(await mIngredient.NatureContent());
			List<IContentBlock> sensorikTab = Content.ToContentBlocks(await mIngredient.SensorikContent());
			List<IContentBlock> kitchenTab = Content.ToContentBlocks(await mIngredient.KitchenContent());

			// The same warning block ends the nature and kitchen tabs but not the sensorik one.
			// Because it comes last, those two lists also lose their bottom padding.
			if (!string.IsNullOrWhiteSpace(mIngredient.WarningText))
			{
				IContentBlock warningBlock = new WarningContentBlock(mIngredient.WarningText);
				natureTab.Add(warningBlock);
				kitchenTab.Add(warningBlock);
			}

			List<GenericPagerFragment> fragments_slideshow = new List<GenericPagerFragment>();
			foreach (IngredientImage image in await mIngredient.SlideshowImages())
			{
				fragments_slideshow.Add(SlideshowImageFragment.newInstance(image.Url));
			}
			// Checked again after the slideshow lookup, which is the last await, before the
			// adapters are built.
			if (!IsAdded)
				return;
			// The child fragment manager is used because these pages live inside this fragment.
			mAdapterSlideshow = new GenericFragmentPagerAdapter(ChildFragmentManager, fragments_slideshow);
			mViewPagerSlideshow.Adapter = mAdapterSlideshow;

			List<GenericPagerFragment> fragments_content = new List<GenericPagerFragment>();
			fragments_content.Add(new ContentPagerFragment(natureTab, Resources.GetString(Resource.String.ingredient_nature)));
			fragments_content.Add(new ContentPagerFragment(sensorikTab, Resources.GetString(Resource.String.ingredient_sensorik)));
			fragments_content.Add(new ContentPagerFragment(kitchenTab, Resources.GetString(Resource.String.ingredient_kitchen)));
			mAdapterContent = new GenericFragmentPagerAdapter(ChildFragmentManager, fragments_content);
			mViewPagerContent.Adapter = mAdapterContent;
			mTabLayoutContent.UpdateFont(Typeface.CreateFromAsset(Context.Assets, "Fonts/BrandonText-Bold.otf"));

			// Setting an adapter does not report a page selection, so the arrows are updated here
			// for the current page.
			OnPageSelected(mViewPagerSlideshow.CurrentItem);
		}

		public void OnPageScrollStateChanged(int state)
		{

		}
		public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
		{

		}
		public void OnPageSelected(int position)
		{
			// With 3 images, page 0 hides only prev and page 2 hides only next. A single image
			// hides both arrows, and so does an empty slideshow, which sits at position 0 with
			// count 0.
			if (position == 0)
				mPrev.Visibility = ViewStates.Gone;
			else
				mPrev.Visibility = ViewStates.Visible;

			if (position == mAdapterSlideshow.Count - 1 || mAdapterSlideshow.Count == 0)
				mNext.Visibility = ViewStates.Gone;
			else
				mNext.Visibility = ViewStates.Visible;
		}

		/// <summary>
		/// The title comes from the string resources of the given context.
		/// </summary>
		public override string GetFragmentTitle(Context c)
		{
			return c.GetString(Resource.String.ingredient_main);
		}
	}
}
