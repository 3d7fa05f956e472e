/*
 * Shows a tabbed index of recipes, ingredients or leksikon entries, chosen by the Type set through
 * newInstance. OnCreateView picks a background image and builds two list pages for that type under
 * tabs: one grouped by season or category, one alphabetic. For recipes and ingredients, the
 * toolbar area starts hidden and fades in once a list page calls ListReady. Database updates for
 * the shown type rebuild the pages, and tapping an entry pushes its detail screen through
 * MainCallback.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using ValtaNex.Helpers;
using ValtaNex.Models;
using Java.Lang;
using Exception = System.Exception;
using Android.Views.Animations;
using Android.Animation;
using System.Threading.Tasks;
using Android.Content;

namespace ValtaNex.Droid
{
	public class IndexViewFragment : BaseNavigationFragment, IndexListCallback
	{



		/// <summary>
		/// Makes the hidden toolbar wrapper visible as soon as the fade-in starts, so the alpha
		/// animation from 0 can be seen. The other callbacks do nothing.
		/// </summary>
		class AnimListener : Java.Lang.Object, Android.Animation.Animator.IAnimatorListener
		{
			private CoordinatorLayout mView;

			public AnimListener(CoordinatorLayout view)
			{
				mView = view;
			}

			public void OnAnimationStart(Animator animation)
			{
				mView.Visibility = ViewStates.Visible;
			}

			public void OnAnimationCancel(Animator animation)
			{

			}

			public void OnAnimationEnd(Animator animation)
			{

			}

			public void OnAnimationRepeat(Animator animation)
			{

			}
		}


		public enum Type
		{
			INGREDIENTS,
			RECIPES,
			LEKSIKON
		}

		private MainCallback mCallback;
		private CustomTabLayout mTabLayout;
		private ViewPager mViewPager;
		private GenericFragmentPagerAdapter mAdapter;
		private Type mSelectedType;
		private CoordinatorLayout mView;
		private bool mFadedIn;


		/// <summary>
		/// At most one branch matches, since each checks the single selected type. Updates to other
		/// types are ignored.
		/// </summary>
		void Instance_UpdatedWithTypes(Database db, Database.DatabaseUpdatedEventArgs e)
		{
			if (e.WasTypeUpdated<Recipe>() && mSelectedType == Type.RECIPES)
			{
				UpdateView();
			}
			else if (e.WasTypeUpdated<Ingredient>() && mSelectedType == Type.INGREDIENTS)
			{
				UpdateView();
			}
			else if (e.WasTypeUpdated<Leksikon>() && mSelectedType == Type.LEKSIKON)
			{
				UpdateView();
			}
		}

		/// <summary>
		/// The type has to be set before OnCreate and OnCreateView run, since both branch on it. A
		/// fragment built without it keeps the enum's first value, INGREDIENTS.
		/// </summary>
		public static IndexViewFragment newInstance(Type t)
		{
			var f = new IndexViewFragment();
			f.SetType(t);
			return f;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			Database.Instance.UpdatedWithTypes += Instance_UpdatedWithTypes;

			if (mSelectedType == Type.LEKSIKON)
			{
				MixPanelClient.Instance.Track(MixPanelClient.OPENED_LEXICON);
			}
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			Database.Instance.UpdatedWithTypes -= Instance_UpdatedWithTypes;
		}

		public override void OnAttach(Context context)
		{
			base.OnAttach(context);
			mCallback = (MainCallback)Activity;
		}


		public void SetType(Type t)
		{
			mSelectedType = t;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
				Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.fragment_index_view, container, false);
			var backgroundImage = view.FindViewById<ImageView>(Resource.Id.background_image);
			mView = view.FindViewById<CoordinatorLayout>(Resource.Id.toolbar_wrapper);
			mTabLayout = view.FindViewById<CustomTabLayout>(Resource.Id.tabs);
			mViewPager = view.FindViewById<ViewPager>(Resource.Id.viewpager);

			mTabLayout.SetupWithViewPager(mViewPager);

			// Recipes and ingredients start with the toolbar area invisible and fully transparent,
			// and ListReady later fades it in. Leksikon shows it at once.
			if (mSelectedType != Type.LEKSIKON)
			{
				mView.Visibility = ViewStates.Invisible;
				mView.Alpha = 0;
			}



			if (mSelectedType == Type.RECIPES)
			{
				// The drawable id is boxed as a Java object so Glide loads it as a resource.
				// DontAnimate shows it without a crossfade.
				Glide.With(Context).Load((Java.Lang.Object)Resource.Drawable.grill).DontAnimate().Into(backgroundImage);
			}
			else if (mSelectedType == Type.INGREDIENTS)
			{
				Glide.With(Context).Load((Java.Lang.Object)Resource.Drawable.rucola).DontAnimate().Into(backgroundImage);
			}
			else if (mSelectedType == Type.LEKSIKON)
			{
				backgroundImage.Visibility = Android.Views.ViewStates.Gone;
			}
			else
			{
				// Reached only for a value outside the three named types, such as a cast integer.
				throw new System.Exception("Unknown index type");
			}

			UpdateView();

			return view;
		}

		/// <summary>
		/// Each call builds a new adapter with new pages. Passing this as the callback lets the
		/// pages call ListReady. Any exception is logged and swallowed, leaving the previous pages
		/// in place.
		/// </summary>
		public async void UpdateView()
		{
			try
			{
				var fragments = new List<GenericPagerFragment>();

				if (mSelectedType == Type.RECIPES)
				{
					fragments.Add(new IndexListFragment<Recipe>(GroupingHelper.GroupRecipesBySeason,
				Resources.GetString(Resource.String.according_to_seasons), (Recipe item) =>
				{
					RecipeClicked(item);
				}, this));
					fragments.Add(new IndexListFragment<Recipe>(GroupingHelper.GroupRecipesAlphabetic,
				Resources.GetString(Resource.String.alphabetic_according), (Recipe item) =>
				{
					RecipeClicked(item);
				}, this));
				}
				else if (mSelectedType == Type.INGREDIENTS)
				{
					fragments.Add(new IndexListFragment<Ingredient>(GroupingHelper.GroupIngredientsBySeason,
					Resources.GetString(Resource.String.according_to_seasons), (Ingredient item) =>
					{
						IngredientClicked(item);
					}, this));
					fragments.Add(new IndexListFragment<Ingredient>(GroupingHelper.GroupIngredientsAlphabetic,
					Resources.GetString(Resource.String.alphabetic_according), (Ingredient item) =>
					{
						IngredientClicked(item);
					}, this));
				}
				else if (mSelectedType == Type.LEKSIKON)
				{
					fragments.Add(new IndexListFragment<Leksikon>(GroupingHelper.GroupLeksikonsByCategory,
					Resources.GetString(Resource.String.according_to_category), (Leksikon item) =>
					{
						LeksikonClicked(item);
					}, this));
					fragments.Add(new IndexListFragment<Leksikon>(GroupingHelper.GroupLeksikonsAlphabetic,
					Resources.GetString(Resource.String.alphabetic_according), (Leksikon item) =>
					{
						LeksikonClicked(item);
					}, this));
				}

				// Each of the three types adds two pages, so the tabs stay visible for all of
				// them.
				if (fragments.Count <= 1)
				{
					mTabLayout.Visibility = Android.Views.ViewStates.Gone;
				}

				// ChildFragmentManager is used because the pages live inside this fragment.
				mAdapter = new GenericFragmentPagerAdapter(ChildFragmentManager, fragments);
				mViewPager.Adapter = mAdapter;

				mTabLayout.UpdateFont(Typeface.CreateFromAsset(this.Context.Assets, "Fonts/BrandonText-Bold.otf"));
			}
			catch (Exception e)
			{
				Logger.Error("Exception: " + e.Message);
			}
		}

		private void RecipeClicked(Recipe recipe)
		{
			mCallback.AddFragmentToStack(RecipeFragment.newInstance(recipe));
		}

		private void IngredientClicked(Ingredient ingredient)
		{
			mCallback.AddFragmentToStack(IngredientFragment.newInstance(ingredient));
		}

		private async void LeksikonClicked(Leksikon leksikon)
		{
			var contents = await leksikon.Contents();
			mCallback.AddFragmentToStack(new ContentFragment(Content.ToContentBlocks(contents), leksikon.Title));
		}

		public override string GetFragmentTitle(Context c)
		{
			if (mSelectedType == Type.RECIPES)
			{
				return c.GetString(Resource.String.recipes);
			}
			else if (mSelectedType == Type.INGREDIENTS)
			{
				return c.GetString(Resource.String.ingredients);
			}
			else if (mSelectedType == Type.LEKSIKON)
			{
				return c.GetString(Resource.String.lexikon);
			}
			// Returns null for a type outside the three.
			return null;

		}


		/// <summary>
		/// mFadedIn makes the fade run only once, even if ListReady is called more than once. The
		/// one-millisecond delay lets this call return before the animation starts. The fade then
		/// goes from 0 to full opacity over 600 ms, slowing towards the end.
		/// </summary>
		public async void ListReady()
		{
			if (mSelectedType != Type.LEKSIKON && !mFadedIn)
			{
				mFadedIn = true;
				await Task.Delay(1);
				mView.Animate().Alpha(1.0f).SetInterpolator(new DecelerateInterpolator()).SetDuration(600)
				.SetListener(new AnimListener(mView)).Start();
			}

		}
	}
}
