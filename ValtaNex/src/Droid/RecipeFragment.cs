/*
 * Shows one recipe. The header (title, cooking time, servings, bookmark button and teaser image)
 * is filled from the Recipe set through newInstance. The body is a ContentFragment placed in the
 * recipeFragmentParentView container. DataUpdated builds the body from the recipe's contents
 * followed by one IngredientContentBlock per ingredient, then replaces whatever is in that
 * container with a fade. It runs on every resume and whenever the database reports a Recipe
 * change; the subscription made in OnCreate is removed in OnDestroy.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using ValtaNex.Models;
using ValtaNex.Droid;
using System;
using System.Collections.Generic;
using System.Text;
using Android.Content;

namespace ValtaNex.Droid
{
    public class RecipeFragment : BaseNavigationFragment
    {
        /// <summary>
        /// Must be set before OnCreateView, which dereferences it with no check; newInstance is
        /// where it gets set.
        /// </summary>
        public Recipe mRecipe;

        private ImageView mImage;
        private Button mBookmarkButton;

        /// <summary>
        /// Database events carry the set of changed types, and only a change to Recipe triggers a
        /// reload. DataUpdated ignores both of its arguments, so nulls are passed.
        /// </summary>
        void Instance_UpdatedWithTypes(Database db, Database.DatabaseUpdatedEventArgs e)
        {
            if (e.WasTypeUpdated<Recipe>())
            {
                DataUpdated(null, null);
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Database.Instance.UpdatedWithTypes += Instance_UpdatedWithTypes;

            MixPanelClient.Instance.Track(MixPanelClient.OPENED_RECIPE);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            Database.Instance.UpdatedWithTypes -= Instance_UpdatedWithTypes;
        }

        /// <summary>
        /// The recipe is set as a field, not in arguments; MainActivity lets Android recreate no
        /// fragment.
        /// </summary>
        public static RecipeFragment newInstance(Recipe recipe)
        {
            return new RecipeFragment { mRecipe = recipe };
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View root = inflater.Inflate(Resource.Layout.fragment_recipe, container, false);

            TextView title = root.FindViewById<TextView>(Resource.Id.textview_content_image_headline);
            Button cookingButton = root.FindViewById<Button>(Resource.Id.recipe_headline_button_cooking);
            Button personsButton = root.FindViewById<Button>(Resource.Id.recipe_headline_button_persons);
            // Example: a CookingTime of 30 becomes "30 " followed by the preparation-time string
            // in upper case; servings are formatted the same way.
            cookingButton.Text = mRecipe.CookingTime + " " + Resources.GetString(Resource.String.recipe_preparation_time).ToUpper();
            personsButton.Text = mRecipe.Persons + " " + Resources.GetString(Resource.String.recipe_serving_size).ToUpper();

            mImage = root.FindViewById<ImageView>(Resource.Id.image);
            title.Text = mRecipe.Title;

            mBookmarkButton = root.FindViewById<Button>(Resource.Id.button_bookmark);
            // Without a login, OpenBookmarkDialog shows the user dialog instead, and the icon
            // refresh passed here is not handed on.
            mBookmarkButton.Click += delegate
            {
                Utils.OpenBookmarkDialog(Activity.FragmentManager, mRecipe, async () =>
                {
                    await mBookmarkButton.UpdateBookmarkButtonView(mRecipe);
                });
            };

            // Enables OnCreateOptionsMenu for this fragment.
            HasOptionsMenu = true;
            
            return root;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Clearing first keeps items added by the activity or by other fragments out of this
            // screen's menu.
            menu.Clear();
            inflater.Inflate(Resource.Menu.navigation_menu_recipe, menu);
        }


        public override void OnResume()
        {
            base.OnResume();
            // Reloading on every resume shows bookmark state and contents that changed while
            // another screen was in front.
            DataUpdated(null, null);
        }

        /// <summary>
        /// Async void: exceptions are not observed by callers, so after the awaits it stops when
        /// the fragment is no longer added, having been left meanwhile.
        /// </summary>
        public async void DataUpdated(Database db, EventArgs e)
        {
            await mBookmarkButton.UpdateBookmarkButtonView(mRecipe);
            // The first await can finish after the user has left. Stopping here keeps the code
            // below from using the Context of a fragment that is no longer added.
            if (!IsAdded)
            {
                return;
            }

            await mImage.LoadRemoteImageUrl(Context, mRecipe.TeaserImage);

            List<Content> recipeContent = await mRecipe.Contents();
            // The recipe's own content blocks come first, and ingredient rows are appended after
            // them in the order the database returns them.
            List<IContentBlock> content = Content.ToContentBlocks(recipeContent);

            List<Ingredient> ingredients = await Database.Instance.GetIngredientsByRecipe(mRecipe);
            foreach (Ingredient ing in ingredients)
            {
                IngredientContentBlock block = new IngredientContentBlock(ing, false);
                content.Add(block);
            }
            if (!IsAdded)
            {
                return;
            }

            // The ContentFragment gets a null title. Replace removes the body shown before, so
            // repeated updates do not stack fragments in the container.
            FragmentManager.BeginTransaction().SetTransition(FragmentTransaction.TransitFragmentFade).Replace(Resource.Id.recipeFragmentParentView, new ContentFragment(content, null)).Commit();
        }

        public override string GetFragmentTitle(Context c)
        {
            return c.GetString(Resource.String.more_recipes);
        }
    }
}
