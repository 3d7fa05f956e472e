/*
 * Shows a place within a biotop as a header with the place title and a details line, above a tab
 * pager. On each resume, and on each database update of place data, DataUpdated rebuilds the
 * pager. The first tab is always the place's content page, and the details line gains the number
 * of ingredients found. A second tab listing ingredients grouped by season is added when there are
 * any groups, with a start position at the season matching the current month. The fragment stays
 * subscribed to database updates from OnCreate to OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using ValtaNex.Helpers;
using ValtaNex.Models;
using Android.Support.V7.Widget;
using Android.Webkit;
using Android.Media;
using Android.Graphics;
using Calligraphy;
using Android.Support.V4.View;
using Android.Support.Design.Widget;

namespace ValtaNex.Droid
{
    public class SankPlaceDetailsFragment : BaseNavigationFragment
    {
        /// <summary>
        /// Both are set by newInstance and read in OnCreateView and DataUpdated without null
        /// checks, so both must be given.
        /// </summary>
        public Biotop mBiotop;
        public RenvezaPlace mSankPlace;
        List<Ingredient> mIngredients;
        TextView mDetailsText;

        ViewPager mViewPagerContent;
        GenericFragmentPagerAdapter mAdapterContent;
        CustomTabLayout mTabLayoutContent;
        
        /// <summary>
        /// Any update that includes place data rebuilds the pager, whichever place it concerns.
        /// </summary>
        void Instance_UpdatedWithTypes(Database db, Database.DatabaseUpdatedEventArgs e)
        {
            if (e.WasTypeUpdated<RenvezaPlace>())
            {
                DataUpdated(null, null);
            }
        }
        
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Subscribed for the whole fragment lifetime, so a database update can arrive while
            // the view is gone; DataUpdated then stops after its first query once the fragment is
            // no longer added.
            Database.Instance.UpdatedWithTypes += Instance_UpdatedWithTypes;
        }
        
        public override void OnDestroy()
        {
            base.OnDestroy();
            Database.Instance.UpdatedWithTypes -= Instance_UpdatedWithTypes;
        }

        /// <summary>
        /// The place and biotop are kept in fields, not in arguments; MainActivity lets the
        /// system recreate no fragment on its own.
        /// </summary>
        public static SankPlaceDetailsFragment newInstance(Biotop biotop, RenvezaPlace sankPlace)
        {
            return new SankPlaceDetailsFragment() { mSankPlace = sankPlace, mBiotop = biotop };
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
        Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.SankPlaceDetailsFragmentLayout, container, false);
            TextView mTitle = view.FindViewById<TextView>(Resource.Id.TVPageTitle);
            mDetailsText = view.FindViewById<TextView>(Resource.Id.TextViewDetails);

            mTitle.Text = mSankPlace.Title;
            // Starts as the biotop title alone, until DataUpdated adds the ingredient count.
            mDetailsText.Text = mBiotop.Title;

            mViewPagerContent = view.FindViewById<ViewPager>(Resource.Id.ViewPagerContent);
            mTabLayoutContent = view.FindViewById<CustomTabLayout>(Resource.Id.TabLayoutContent);

            // The tabs are bound before any adapter exists; DataUpdated sets the adapter, and the
            // tabs follow it.
            mTabLayoutContent.SetupWithViewPager(mViewPagerContent);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Runs on every resume, so coming back to this page builds a new adapter with new
            // child fragments.
            DataUpdated(null, null);
        }

        public async void DataUpdated(Database db, EventArgs e)
        {
            // The place's content page is added before any await, so it is always the first tab.
            var fragments_content = new List<GenericPagerFragment>();
            var sankPlaceContentFragment = SankPlaceContentFragment.newInstance(mSankPlace, Resources.GetString(Resource.String.text_sankeplace));
            fragments_content.Add(sankPlaceContentFragment);
            
            // With zero ingredients the details line shows only the biotop title.
            var ingredients = await Database.Instance.GetIngredientsBySankPlace(mSankPlace);
            // A page left while the query ran is no longer added, and has nothing left to fill.
            if (!IsAdded)
            {
                return;
            }
            // The singular label is used only for exactly one ingredient, the plural otherwise.
            // Example: biotop title T with 3 ingredients gives "T • 3 " followed by the lowercased
            // plural label.
            if (ingredients.Count > 0)
            {
                var labelId = Resource.String.text_key_ingredient_found;
                if (ingredients.Count == 1)
                {
                    labelId = Resource.String.text_key_ingredient_found_singular;
                }
                mDetailsText.Text = mBiotop.Title + " • " + ingredients.Count + " " + Resources.GetString(labelId).ToLower();
            }
            else
            {
                mDetailsText.Text = mBiotop.Title;
            }

            List<Tuple<Season, List<Ingredient>>> groupedIngredients = await GroupingHelper.GroupIngredientsBySeason(mSankPlace);
            // Checked again after the second await.
            if (!IsAdded)
            {
                return;
            }
            string current = TimeHelper.GetCurrentMonthName();
            // With no groups, only the content tab is built.
            if (groupedIngredients.Count > 0)
            {
                var content = new List<IContentBlock>();
                // Season headers and their ingredients go into one flat list, and pos counts its
                // entries so that gotoPos is the header's index. Example: two seasons with 2 and 3
                // ingredients put the second header at index 3, so gotoPos is 3 if that season
                // matches. With several matches the last one wins; with none it stays 0.
                var gotoPos = 0;
                var pos = 0;

                foreach (Tuple<Season, List<Ingredient>> group in groupedIngredients)
                {
                    var seasonBlock = new SeasonContentBlock(group.Item1);
                    content.Add(seasonBlock);
                    // The season's Month plus one is turned into a month name and compared with
                    // the current month's name.
                    if (current.Equals(TimeHelper.ConvertIntToMonthName(seasonBlock.Season.Month + 1)))
                    {
                        gotoPos = pos;
                    }
                    pos++;
                    foreach (Ingredient i in group.Item2)
                    {
                        var ingredientBlock = new IngredientContentBlock(i, false);
                        content.Add(ingredientBlock);
                        pos++;
                    }
                }

                var fragment = new ContentPagerFragment(content, Resources.GetString(Resource.String.text_key_ingredient_found), gotoPos, 0);
                fragments_content.Add(fragment);
            }

            // A new adapter replaces the old one on each rebuild, using the child fragment manager
            // so the pages belong to this fragment.
            mAdapterContent = new GenericFragmentPagerAdapter(ChildFragmentManager, fragments_content);
            mViewPagerContent.Adapter = mAdapterContent;

            // The font is applied after the adapter is set, on every rebuild.
            mTabLayoutContent.UpdateFont(Typeface.CreateFromAsset(Context.Assets, "Fonts/BrandonText-Bold.otf"));
        }

        public override string GetFragmentTitle(Context c)
        {
            return c.GetString(Resource.String.text_sankeplace);
        }

    }
}
