using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ValtaNex.Helpers;
using ValtaNex.Models;
using Xunit;
using static ValtaNex.Datalayer;

namespace ValtaNex.Tests
{
    // The jobs' server calls, through Datalayer and Database as the app joins them.
    public class ServerJobsTests
    {
        static readonly string Jpeg = Convert.ToBase64String(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });

        // A new account on synced content.
        static async Task<string> SignUp()
        {
            var db = await TestEnv.Db();
            await Datalayer.Instance.LogOut();
            await db.Truncate<ResponseHash>();
            await db.DatabaseHelper.CheckForNewData();
            var email = $"u{Guid.NewGuid():N}@x.dk";
            await Datalayer.Instance.CreateUser("Ida", email, "hemmelig", true);
            return email;
        }

        [Fact]
        public async Task SyncStoresEveryFeedAndSkipsUnchangedOnes()
        {
            var db = await TestEnv.Db();
            await Datalayer.Instance.LogOut();
            await db.Truncate<ResponseHash>();

            await db.DatabaseHelper.CheckForNewData();

            Assert.Equal(4, (await db.GetBiotopes()).Count);
            Assert.Equal(6, (await db.GetIngredients()).Count);
            Assert.Equal(3, (await db.GetRecipes()).Count);
            Assert.Equal(4, (await db.GetLeksikons()).Count);
            Assert.Equal(7, (await db.GetFeaturedContent()).Count);
            Assert.NotNull(await db.GetNews(1));
            Assert.True((await db.GetEvent(2)).Price > 0);
            Assert.NotEmpty(await db.GetRenvezaPlaceByBiotopId(1));
            Assert.NotEmpty(await db.GetContentByIngredientIdAndTab(1, "kitchen"));
            Assert.Contains(await db.GetIngredientSeasons(), s => s.SeasonId == 12);

            await db.Truncate<Ingredient>();
            await Datalayer.Instance.GetIngredients();
            Assert.Empty(await db.GetIngredients());
            await db.Truncate<ResponseHash>();
            await Datalayer.Instance.GetIngredients();
            Assert.Equal(6, (await db.GetIngredients()).Count);
        }

        [Fact]
        public async Task SignUpLogsInAndRefusesATakenEmail()
        {
            var email = await SignUp();

            Assert.True(Settings.DidLogIn);
            Assert.Equal("Ida", (await Database.Instance.GetUser()).Data.Name);
            var taken = await Assert.ThrowsAsync<ErrorMessageException>(() => Datalayer.Instance.CreateUser("Bo", email, "x", false));
            Assert.False(string.IsNullOrWhiteSpace(taken.ErrorMessage));
        }

        [Fact]
        public async Task LogInChecksThePassword()
        {
            var email = await SignUp();
            await Datalayer.Instance.LogOut();

            await Assert.ThrowsAsync<ErrorMessageException>(() => Datalayer.Instance.LoginUser(email, "forkert"));
            Assert.False(Settings.DidLogIn);
            await Datalayer.Instance.LoginUser(email, "hemmelig");
            Assert.True(Settings.DidLogIn);
            Assert.Equal(email, (await Database.Instance.GetUser()).Data.Email);
        }

        [Fact]
        public async Task ForgotPasswordKnowsOnlyRegisteredEmails()
        {
            var email = await SignUp();

            await Datalayer.Instance.ForgotPassword(email);
            var unknown = await Assert.ThrowsAsync<ErrorMessageException>(() => Datalayer.Instance.ForgotPassword("ingen@x.dk"));
            Assert.False(string.IsNullOrWhiteSpace(unknown.ErrorMessage));
        }

        [Fact]
        public async Task BookmarkIsCreatedAndDeletedOnServerAndLocally()
        {
            await SignUp();
            var recipe = new Recipe { ID = 2 };

            await Datalayer.Instance.CreateBookmark(recipe);
            Assert.True(await Datalayer.Instance.IsBookmarked(recipe));
            var user = await Datalayer.Instance.GetUser();
            Assert.Equal(2, user.Data.Bookmarks.Single(b => b.Type == "Recipe").EntityID);

            await Datalayer.Instance.DeleteBookmark(recipe);
            Assert.False(await Datalayer.Instance.IsBookmarked(recipe));
            Assert.Empty((await Datalayer.Instance.GetUser()).Data.Bookmarks);
        }

        [Fact]
        public async Task FindIsStoredWithPhotoNoteAndLocationThenDeleted()
        {
            await SignUp();

            await Datalayer.Instance.SankIngredient(3, "Ved åen", new[] { Jpeg },
                new UserInfo.UserInfoData.SankedItem.SankedItemLocation { Latitude = 55.7, Longitude = 12.6 });

            var find = (await Database.Instance.GetSankedItems()).Single();
            Assert.Equal((3, "Ved åen", 55.7), (find.IngredientID, find.Note, find.Location.Latitude));
            Assert.StartsWith("http", find.Image);
            Assert.Contains((await Database.Instance.GetBadges()), b => b.UserHasBadge);

            await Datalayer.Instance.DeleteSankedItem(find);
            Assert.Empty(await Database.Instance.GetSankedItems());
            Assert.Empty((await Datalayer.Instance.GetUser()).Data.SankedItems);
        }

        [Fact]
        public async Task ProfileUpdateChangesNameEmailPasswordAndAvatar()
        {
            await SignUp();
            var email = $"n{Guid.NewGuid():N}@x.dk";

            await Datalayer.Instance.UpdateUser("Ny", email, "nyt", Jpeg);

            Assert.Equal(email, Settings.Email);
            var user = await Datalayer.Instance.GetUser();
            Assert.Equal("Ny", user.Data.Name);
            Assert.StartsWith("http", user.Data.Avatar);
            await Datalayer.Instance.LogOut();
            await Datalayer.Instance.LoginUser(email, "nyt");
            Assert.True(Settings.DidLogIn);
        }

        [Fact]
        public async Task UnauthorizedAnswerLogsOut()
        {
            await SignUp();
            await Datalayer.Instance.CreateBookmark(new Recipe { ID = 1 });
            Settings.UserToken = "forkert";

            await Assert.ThrowsAsync<UnauthorizedException>(() => Datalayer.Instance.GetUser());

            Assert.False(Settings.DidLogIn);
            Assert.Equal(-1, Settings.UserID);
            Assert.Empty(await Database.Instance.GetBookmarks());
        }
    }
}
