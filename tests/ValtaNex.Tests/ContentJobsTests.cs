/*
 * Walks the app's reading screens against the seeded content using the DeviceTest helpers. Home
 * resets the app to a logged-out, freshly synced state and returns the home feed's text, and each
 * test taps, switches tabs and goes back from there, checking the rendered text. Some tests reach
 * past the screens. They truncate tables, replay update notifications or rewrite a request URL
 * through Flurl's BeforeCall hook, then check what the database kept. Expected dates are built
 * with TimeHelper, so they follow the same formatting the app uses.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flurl.Http;
using ValtaNex.Helpers;
using ValtaNex.Models;
using Xunit;

namespace ValtaNex.Tests
{
    // Reading the content on the device: home, news, events, ingredients, recipes, lexicon, more, rules, poison info, web view.
    public class ContentJobsTests : DeviceTest
    {
        // Logged out, intro done, content synced: the app starts on the home feed.
        static string Home()
        {
            Leave();
            // The reset and sync run after Leave and before Start, so the app renders the fresh
            // data. With the terms agreed, the start lands on Main.
            Query(async () => { await LoggedOutAndSynced(); return 0; });
            Settings.TermsAgreed = true;
            Start();
            return Do("screen");
        }


        /// <summary>
        /// Truncating the hashes makes CheckForNewData treat every feed as changed and import all
        /// of them again.
        /// </summary>
        static async Task LoggedOutAndSynced()
        {
            await Datalayer.Instance.LogOut();
            await Database.Instance.Truncate<Models.ResponseHash>();
            await Database.Instance.DatabaseHelper.CheckForNewData();
        }

        /// <summary>
        /// Fails when any line of the screen text begins with "! ".
        /// </summary>
        static void NoCrash(string screen) => Assert.DoesNotContain("\n! ", screen);

        [Fact]
        public void HomeShowsFeaturedRowsReloadsOnPullAndOpensEachType()
        {
            var home = Home();
            // A logged-out adult sees seven rows, including the in-season ingredient with its
            // subtitle, and no child-only row. Images appear as 32 hex digits followed by .jpg.
            Assert.Contains("recycler_view RecyclerView (7 rows)", home);
            Assert.Contains("title TextView \"Ramsløg\"\n            subtitle TextView \"Sæson nu\"", home);
            Assert.Matches("image ImageView [0-9a-f]{32}\\.jpg", home);
            Assert.Contains("title TextView \"Madlavning med vilde urter\"", home);
            Assert.DoesNotContain("Smag på brændenælden", home);

            // Emptying the featured table and pulling to refresh must refill it with the same
            // seven rows.
            Query(async () => { await Database.Instance.TruncateFeaturedContent(); return 0; });
            Assert.Contains("(7 rows)", Do("refresh refresh_layout"));
            Assert.Equal(7, Query(() => Database.Instance.GetFeaturedContent()).Count);

            // "tap title N" taps the N-th row's title. Row 0 opens an event, 1 an ingredient, 3 a
            // recipe and 4 a text page.
            Assert.Contains("toolbarTextViewId TextView \"Arrangement\"", Do("tap title 0"));
            Do("back");
            Assert.Contains("ingredient_title TextView \"Ramsløg\"", Do("tap title 1"));
            Do("back");
            Assert.Contains("textview_content_image_headline TextView \"Ramsløgspesto\"", Do("tap title 3"));
            Do("back");
            Assert.Contains("text TextView \"Du må sanke til eget forbrug.\"", Do("tap title 4"));
            Do("back");
            // The mushroom row opens a two-tab index with the category tab selected.
            var index = Do("tap \"Svampe A-Å\"");
            Assert.Contains("tabs: [Efter kategori] | Alfabetisk", index);
            NoCrash(index);
        }

        [Fact]
        public void NewsRowShowsItsBlocksUnderTheNewsTitle()
        {
            Home();
            var news = Do("tap \"Ramsløgsæsonen er i gang\"");
            Assert.Contains("toolbarTextViewId TextView \"Ramsløgsæsonen er i gang\"", news);
            // The news page lists its blocks in order: a headline text, a body text and an image.
            Assert.Contains("#0 text TextView \"Nu er den her\"\n      #1 text TextView \"Skovbunden er grøn af ramsløg.\"\n      #2 image ImageView", news);
        }

        [Fact]
        public void EventShowsDatesFreeAndImageAndItsButtonOpensTheLink()
        {
            Home();
            // The server answers the events request with an error: the stored events and their hash are kept.
            var hash = Query(() => Database.Instance.GetResponseHash("Events")).Hash;
            // The rewrite puts contentrequested=none ahead of the existing events query, so only
            // the events request is changed and other URLs pass through untouched.
            FlurlHttp.GlobalSettings.BeforeCall = call => call.FlurlRequest.Url = new Flurl.Url(call.FlurlRequest.Url.ToString().Replace("/Events?", "/Events?contentrequested=none&"));
            try
            {
                Query(() => Datalayer.Instance.GetEvents());
            }
            finally
            {
                FlurlHttp.GlobalSettings.BeforeCall = null;
            }
            // Both seeded events and the old hash survive, so a failed fetch neither clears the
            // table nor records a new hash.
            Assert.Equal(2, Query(() => Database.Instance.Connection.Table<Event>().CountAsync()));
            Assert.Equal(hash, Query(() => Database.Instance.GetResponseHash("Events")).Hash);

            var ev = Do("tap \"Sanketur i Bøgeskoven\"");
            // The expected texts come from the event's Unix timestamp through TimeHelper, so they
            // match whatever date formatting the app applies.
            var time = TimeHelper.UnixTimestampToDateTime(1781431200);
            Assert.Contains($"date TextView \"{TimeHelper.DateTimeToFormattedDate(time)}\"", ev);
            Assert.Contains("teaser TextView \"Gratis tur med naturvejleder.\"", ev);
            Assert.Contains($"eventDetails TextView \"{TimeHelper.DateTimeToFormattedLongDate(time)} · Gratis\"", ev);
            Assert.Matches("image ImageView [0-9a-f]{32}\\.jpg", ev);

            // The event's button opens its link in the in-app web view, whose title is the link's
            // host.
            var web = Do("tap button");
            Assert.Contains("toolbarTextViewId TextView \"example.org\"", web);
            Assert.Contains("webView WebView https://example.org/sanketur", web);

            Do("tap footerHome");
            // The second event has a price, so its details show the price in place of the free
            // label.
            var paid = TimeHelper.UnixTimestampToDateTime(1787418000);
            Assert.Contains($"eventDetails TextView \"{TimeHelper.DateTimeToFormattedLongDate(paid)} · pris 160 ,-\"", Do("tap \"Madlavning med vilde urter\""));
        }

        [Fact]
        public void IngredientsIndexGroupsByMonthFromNowAndAlphabetically()
        {
            Home();
            var bySeason = Do("tap footerIngredients");
            // Every month but February has ingredients in the seed.
            var first = DateTime.Now.Month == 2 ? 3 : DateTime.Now.Month;
            Assert.Contains($"#0 tv_title TextView \"{TimeHelper.ConvertIntToMonthName(first)}\"", bySeason);
            Assert.DoesNotContain("\"Februar\"", bySeason);

            // On the alphabetical tab, each letter header sits directly before its ingredients.
            var az = Do("tab tabs 1");
            Assert.Contains("#0 tv_title TextView \"B\"\n        #1 tv_title TextView \"Brændenælde\" *\n        #2 tv_title TextView \"H\"", az);
            Assert.Contains("ingredient_title TextView \"Hyben\"", Do("tap \"Hyben\""));
        }

        [Fact]
        public void IngredientShowsSlideshowTabsWarningImageDialogAndStoredMarks()
        {
            Leave();
            // A logged-in user who has bookmarked and sanked ingredient 1 makes the detail page
            // show both buttons in their marked drawables.
            Query(async () =>
            {
                await LoggedOutAndSynced();
                await Datalayer.Instance.CreateUser("Ida", $"u{Guid.NewGuid():N}@x.dk", "hemmelig", false);
                var ramsloeg = await Database.Instance.GetIngredient(1);
                await Datalayer.Instance.CreateBookmark(ramsloeg);
                await Datalayer.Instance.SankIngredient(1, "skoven", new string[0]);
                return 0;
            });
            Start();
            Do("screen");
            var nature = Do("tap \"Ramsløg\"");
            // The slideshow opens on image 1 with only a next arrow. After tapping next, image 2
            // shows with only a prev arrow.
            Assert.Contains("slideshow_tablayout TabLayout tabs: [1] | 2\n    next ImageView *", nature);
            Assert.Contains("sank_button Button \"Sank\" @drawable/single_h", nature);
            Assert.Contains("bookmark_button Button \"Gem\" @drawable/save_h", nature);
            Assert.Contains("headline TextView \"Bladet\"", nature);
            Assert.Contains("warningText TextView \"Forveksl ikke ramsløg med den giftige liljekonval.\"", nature);

            Assert.Contains("tabs: 1 | [2]\n    prev ImageView *", Do("tap next"));
            // The warning text appears on the first and third tabs but not on the second.
            var senses = Do("tab ingredient_tabs 1");
            Assert.Contains("#1 text TextView \"Mildere efter blomstring.\"", senses);
            Assert.DoesNotContain("warningText", senses);
            var kitchen = Do("tab ingredient_tabs 2");
            Assert.Contains("right TextView \"smør\"", kitchen);
            Assert.Contains("text TextView \"Rør den i smørret.\"", kitchen);
            Assert.Contains("#3 warningText TextView", kitchen);
            Assert.Contains("dialog ImageDialog", Do("tap detail_image 1"));
            // Logging out here keeps later tests from starting as this user.
            Query(async () => { await Datalayer.Instance.LogOut(); return 0; });
        }

        [Fact]
        public void RecipesIndexOpensARecipeWithBlocksAndIngredientRows()
        {
            Home();
            Do("tap footerRecipes");
            Assert.Contains("#0 tv_title TextView \"H\"\n        #1 tv_title TextView \"Hyldeblomstsaft\" *", Do("tab tabs 1"));
            var recipe = Do("tap \"Nældesuppe\"");
            Assert.Contains("recipe_headline_button_cooking Button \"30 MIN\"", recipe);
            Assert.Contains("recipe_headline_button_persons Button \"4 PERSONER\"", recipe);
            Assert.Contains("text TextView \"Skold nælderne.\"", recipe);
            Assert.Contains("#2 LinearLayout\n          image ImageView", recipe);
            Assert.Contains("textview_content_image_headline TextView \"Brændenælde\"", recipe);
            // Whether the ingredient row carries the in-season mark depends on today's date, so
            // the expected value is read from the model's InSeason instead of being fixed.
            Assert.Equal(Query(async () => await (await Database.Instance.GetIngredient(3)).InSeason()), recipe.Contains("textview_in_season"));
            Assert.Contains("ingredient_title TextView \"Brændenælde\"", Do("tap image 1"));

            // A sync updates the ingredients, then the recipes, just as each page is left while it reloads.
            Database.Instance.NotifyTypesUpdated(new HashSet<Type> { typeof(Ingredient) });
            // Each back leaves a page while its type is reloading. The text of both steps is
            // joined so NoCrash checks them together.
            var left = Do("back");
            Assert.Contains("textview_content_image_headline TextView \"Nældesuppe\"", left);
            Database.Instance.NotifyTypesUpdated(new HashSet<Type> { typeof(Recipe) });
            left += Do("back");
            Assert.Contains("toolbarTextViewId TextView \"Opskrifter\"", left);
            NoCrash(left);
        }

        [Fact]
        public void LexiconListsByCategoryWithUnknownAndAlphabetically()
        {
            Home();
            Do("tap footerMore");
            var byCategory = Do("tap more_lexikon");
            // Entries with no category get their own heading after the named categories.
            Assert.Contains("#5 tv_title TextView \"Ukendt kategori\"\n        #6 tv_title TextView \"Mycelium\" *", byCategory);
            Assert.Contains("#0 tv_title TextView \"A\"\n        #1 tv_title TextView \"Allemandsret\" *", Do("tab tabs 1"));
            var entry = Do("tap \"Allemandsret\"");
            Assert.Contains("toolbarTextViewId TextView \"Allemandsret\"", entry);
            Assert.Contains("text TextView \"Færdsel på stier er tilladt.\"", entry);
        }

        [Fact]
        public void MoreOpensTheUserChoiceWhenLoggedOutAndGoesBack()
        {
            Home();
            Do("tap footerMore");
            // Logged out, the profile entry under More opens the user choice. Back returns to
            // More, and More's own back button returns to the home tab.
            Assert.StartsWith("UserChoiceActivity\n", Do("tap more_profile"));
            Assert.StartsWith("MoreActivity\n", Do("back"));
            var back = Do("tap moreBackBtn");
            Assert.StartsWith("MainActivity\n", back);
            Assert.Contains("toolbarTextViewId TextView \"Hjem\"", back);
        }

        [Fact]
        public void RulesShowTheirTextAndOpenTheirPageInTheWebView()
        {
            Home();
            Do("tap footerMore");
            var rules = Do("tap more_rules");
            Assert.Contains("toolbarTextViewId TextView \"Regler for sankning\"", rules);
            Assert.Contains("TextView \"Du må sanke bær, svampe, nødder og urter til eget forbrug", rules);
            // terms_continue opens the rules' page in the web view, titled with its host.
            var web = Do("tap terms_continue");
            Assert.Contains("toolbarTextViewId TextView \"naturstyrelsen.dk\"", web);
            Assert.Contains("webView WebView http://naturstyrelsen.dk/", web);
        }

        [Fact]
        public void PoisonInfoShowsItsTextAndOpensItsPage()
        {
            Home();
            Do("tap footerMore");
            Assert.Contains("dialog_message TextView \"Ring til Giftlinjen på 82 12 12 12", Do("tap more_lose_poison"));
            // The poison dialog reuses terms_continue to open its hospital page in the web view.
            Assert.Contains("toolbarTextViewId TextView \"www.bispebjerghospital.dk\"", Do("tap terms_continue"));
        }

        [Fact]
        public void LinkButtonOpensTheWebViewAndItsMenuSendsAViewIntent()
        {
            Home();
            Do("tap \"Ramsløg\"");
            Do("tab ingredient_tabs 2");
            var web = Do("tap \"Læs mere om ramsløg\"");
            // The web view's toolbar holds a back arrow and an open-in-browser item. Choosing that
            // item sends a VIEW intent with the percent-encoded URL.
            Assert.Contains("toolBar Toolbar [←] [Åbn i browser]\n    toolbarTextViewId TextView \"da.wikipedia.org\"", web);
            Assert.Contains("> android.intent.action.VIEW https://da.wikipedia.org/wiki/Rams%C3%B8g", Do("menu oppen_in_browser"));
        }
    }
}
