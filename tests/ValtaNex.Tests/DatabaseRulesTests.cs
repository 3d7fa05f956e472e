/*
 * Runs against the app's shared database. Each test replaces the ingredient and season-link tables
 * with hand-made rows, then checks season and alphabetic grouping, how season months are read,
 * feed-hash bookkeeping, and how a user is stored. These rows overwrite synced content, so
 * DisposeAsync clears the stored hashes and reruns the data check, letting later tests see the
 * server's seed again. The Ingredients helper goes through TestEnv.Db, which waits for the twelve
 * season rows to exist before any write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValtaNex.Helpers;
using ValtaNex.Models;
using Xunit;
using static ValtaNex.UserInfo.UserInfoData;

namespace ValtaNex.Tests
{
    /// <summary>
    /// IAsyncLifetime gives each test an awaited cleanup step after it runs; set-up needs nothing.
    /// </summary>
    public class DatabaseRulesTests : IAsyncLifetime
    {
        public Task InitializeAsync() => Task.CompletedTask;

        // The tables these tests fill by hand are imported afresh from the server afterwards, so the tests that run
        // next find the seed's content and not these rows under the feeds' stored hashes.
        public async Task DisposeAsync()
        {
            // The hashes must be cleared first, so that CheckForNewData treats every feed as
            // changed and imports all of them.
            await Database.Instance.Truncate<ResponseHash>();
            await Database.Instance.DatabaseHelper.CheckForNewData();
        }

        /// <summary>
        /// Month number offset from the current month, wrapping within 1..12. In November (11) with
        /// offset 2: (11 - 1 + 2) % 12 + 1 = 1, January.
        /// </summary>
        static int NextMonth(int offset) => (DateTime.Now.Month - 1 + offset) % 12 + 1;

        // Ingredients with their seasons (months 1..12), replacing what the tables held.
        static async Task<Database> Ingredients(params (int id, string title, int[] months)[] rows)
        {
            var db = await TestEnv.Db();
            await db.RefreshData(rows.Select(r => new Ingredient { ID = r.id, Title = r.title }));
            // Each link row pairs an ingredient ID with a month number as its SeasonId.
            await db.RefreshData(rows.SelectMany(r => r.months.Select(m => new IngredientSeason { IngredientId = r.id, SeasonId = m })));
            return db;
        }

        [Fact]
        public async Task SeasonGroupsStartWithThisMonthAndSkipEmptyMonths()
        {
            // Ingredient 2 falls in this month and in offset 2, sharing offset 2 with ingredient
            // 1. Ingredient 3 sits in the month before this one, offset 11.
            await Ingredients((1, "Ramsløg", new[] { NextMonth(2) }), (2, "Brændenælde", new[] { NextMonth(0), NextMonth(2) }), (3, "Hyben", new[] { NextMonth(11) }));

            var groups = await GroupingHelper.GroupIngredientsBySeason();

            // Groups start at the current month and wrap around the year. Months with no
            // ingredients (offsets 1 and 3 to 10) get no group at all.
            Assert.Equal(new[] { NextMonth(0), NextMonth(2), NextMonth(11) }.Select(TimeHelper.ConvertIntToMonthName), groups.Select(g => g.Title));
            // Brændenælde comes first although its ID is higher, so items in a group are not
            // ordered by ID.
            Assert.Equal(new[] { "Brændenælde", "Ramsløg" }, groups[1].Items.Select(i => i.Title));
            var seasons = await Database.Instance.GetSeasonsFromCurrentSeason();
            // All twelve seasons come back rotated, with this month first and the previous month
            // last.
            Assert.Equal(12, seasons.Count);
            Assert.Equal(NextMonth(0), seasons[0].ID);
            Assert.Equal(NextMonth(11), seasons[11].ID);
        }

        [Fact]
        public async Task AlphabeticGroupsAreByUpperCasedInitial()
        {
            // Lowercase "skvalderkål" and "Syre" both fall under "S"; with no "R"-less gap, only
            // two groups exist.
            await Ingredients((1, "skvalderkål", new int[0]), (2, "Ramsløg", new int[0]), (3, "Syre", new int[0]));

            var groups = await GroupingHelper.GroupIngredientsAlphabetic();

            Assert.Equal(new[] { "R", "S" }, groups.Select(g => g.Title));
            Assert.Equal(2, groups[1].Items.Count);
        }

        [Fact]
        public async Task IngredientSeasonsReadAsMonthsOneToTwelve()
        {
            // Ingredient 1 spans the year end, and ingredient 4 is in season whatever today's
            // month is.
            var db = await Ingredients((1, "Hyben", new[] { 12, 1 }), (2, "Hyld", new[] { 6, 7 }), (3, "Mange", new[] { 3, 6, 9, 12 }), (4, "Nu", new[] { DateTime.Today.Month }));
            var all = (await db.GetIngredients()).ToDictionary(i => i.ID);

            // Two months are expected as full uppercase names joined by a slash; four months as
            // three-letter abbreviations.
            Assert.Equal("DECEMBER/JANUAR", await all[1].SeasonsNames());
            Assert.Equal("winter_season_icon", await all[1].WhichSeason());
            Assert.Equal("summer_season_icon", await all[2].WhichSeason());
            Assert.Equal("MAR/JUN/SEP/DEC", await all[3].SeasonsNames());
            Assert.True(await all[4].InSeason());
            // The expected value is computed from today's month, so this check passes all year.
            Assert.Equal(DateTime.Today.Month == 6 || DateTime.Today.Month == 7, await all[2].InSeason());
        }

        [Fact]
        public async Task ResponseHashDecidesWhetherAFeedIsImported()
        {
            await TestEnv.Db();
            // A feed with no stored hash must be imported.
            Assert.True(await DatabaseHelper.ShouldUpdate("TestFeed", "abc"));
            await DatabaseHelper.UpdateResponseHash("TestFeed", "abc");
            // Once "abc" is stored, the same hash means nothing to import. The comparison is
            // case-sensitive, so "ABC" counts as new.
            Assert.False(await DatabaseHelper.ShouldUpdate("TestFeed", "abc"));
            Assert.True(await DatabaseHelper.ShouldUpdate("TestFeed", "ABC"));
            await DatabaseHelper.UpdateResponseHash("TestFeed", "ABC");
            Assert.False(await DatabaseHelper.ShouldUpdate("TestFeed", "ABC"));
        }

        [Fact]
        public async Task RefreshedUserKeepsListsInTablesAndLocationSurvives()
        {
            // Stored finds and bookmarks are read joined to their ingredient.
            var db = await Ingredients((3, "Ramsløg", new int[0]));
            await db.Truncate<Recipe>();
            var user = new UserInfo { UserId = 9, Data = new UserInfo.UserInfoData {
                Name = "Ida", Email = "ida@x.dk",
                Bookmarks = new List<Bookmark> { new Bookmark { EntityID = 3, Type = "Ingredient" } },
                SankedItems = new List<SankedItem> { new SankedItem { SankId = 5, IngredientID = 3, Note = "Ved søen", Timestamp = 1765630000,
                    Location = new SankedItem.SankedItemLocation { Latitude = 55.6, Longitude = 12.5 } } },
                Badges = new List<Badge> { new Badge { ID = 1, Name = "Første fund", UserHasBadge = true } } } };

            await db.RefreshUser(user);

            // After RefreshUser, the in-memory settings no longer carry the finds; the lists are
            // kept in their own tables.
            Assert.Empty(Settings.UserInfo.Data.SankedItems);
            var stored = await db.GetUser();
            Assert.Equal("Ida", stored.Data.Name);
            Assert.Equal(3, stored.Data.Bookmarks.Single().EntityID);
            Assert.Equal("Første fund", stored.Data.Badges.Single().Name);
            var find = stored.Data.SankedItems.Single();
            Assert.Equal((5, "Ved søen", 55.6, 12.5), (find.SankId, find.Note, find.Location.Latitude, find.Location.Longitude));
            // With Settings.UserInfo cleared, GetUser is expected to return null.
            Settings.UserInfo = null;
            Assert.Null(await db.GetUser());
        }
    }
}
