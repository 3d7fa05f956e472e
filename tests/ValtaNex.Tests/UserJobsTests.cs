/*
 * Drives signed-up users through the app on the device and checks each result in up to three
 * places: the screen dump returned by Do, the server's copy of the user fetched over HTTP, and the
 * local database tables. Each test starts with SignUpAndStart, which makes a new user with a
 * unique email, and ends with Leave, so the next test begins from the logged-out splash after its
 * sync has ended. Database and HTTP calls go through Query, so they run off the device's UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using ValtaNex.Helpers;
using ValtaNex.Models;
using Xunit;
using static ValtaNex.UserInfo.UserInfoData;

namespace ValtaNex.Tests
{
    // A user's jobs on the device: bookmarks, finds, the profile with favourites, finds and badges, and its settings.
    public class UserJobsTests : DeviceTest
    {
        /// <summary>
        /// One client shared by every test, both for reading the server's user and for the direct
        /// name update.
        /// </summary>
        static readonly HttpClient Http = new();


        // A fresh user on synced content, on the main screen.
        static void SignUpAndStart()
        {
            // Leave first, so no open screen hears the database changes that creating the user
            // makes off the device's thread.
            Leave();
            // A new GUID in each address keeps every signup distinct on the server, which lives
            // for the whole run.
            var email = $"ida{Guid.NewGuid():N}@example.dk";
            // Logging out drops any earlier user. After CreateUser the next start lands on
            // MainActivity, so the new user is logged in.
            Query(async () => { await Datalayer.Instance.LogOut(); await Datalayer.Instance.CreateUser("Ida", email, "hemmelig", false); return 0; });
            // With terms already agreed, the start skips the intro and disclaimer.
            Settings.TermsAgreed = true;
            Start();
            Assert.StartsWith("MainActivity\n", Do("screen"));
        }

        // The user as the server holds it.
        static JToken ServerUser() => JObject.Parse(Query(() => Http.GetStringAsync(
            $"{TestEnv.BaseUrl}/api/User?access_token=t&user_id={Settings.UserID}&user_token={Settings.UserToken}")))["Data"];

        // A find with a small JPEG when photo is set.
        static void Find(int ingredient, string note, double coordinate, bool photo)
        {
            // An 8x8 blank bitmap encoded as JPEG at quality 90, then base64, gives a tiny valid
            // photo. Without a photo an empty array is sent.
            var images = photo ? new[] { Convert.ToBase64String(new SkiaSharp.SKBitmap(8, 8).Encode(SkiaSharp.SKEncodedImageFormat.Jpeg, 90).ToArray()) } : new string[0];
            // Latitude and longitude both take the single coordinate value.
            Query(async () => { await Datalayer.Instance.SankIngredient(ingredient, note, images, new SankedItem.SankedItemLocation { Latitude = coordinate, Longitude = coordinate }); return 0; });
        }

        [Fact]
        public void BookmarkDialogTogglesFromAnIngredientARecipeAndARowAndAsksToLogInWhenLoggedOut()
        {
            SignUpAndStart();
            Do("tap footerIngredients");
            Do("tap \"Ramsløg\"");
            // The first tap saves the bookmark, and the button's drawable switches to save_h.
            var saved = Do("tap bookmark_button");
            Assert.Contains("bookmark_success_text TextView \"Råvaren er gemt på din profil.\"", saved);
            Assert.Contains("bookmark_button Button \"Gem\" @drawable/save_h", saved);
            // The server now holds exactly one bookmark, of type Ingredient.
            Assert.Equal("Ingredient", (string)ServerUser()["Bookmarks"].Single()["Type"]);
            Do("tap done");
            // A second tap on the same button removes the bookmark from both the server and the
            // local Bookmark table.
            var removed = Do("tap bookmark_button");
            Assert.Contains("bookmark_success_text TextView \"Råvaren er fjernet fra dine gemte.\"", removed);
            Assert.Contains("bookmark_button Button \"Gem\" @drawable/save *", removed);
            Assert.Empty(ServerUser()["Bookmarks"]);
            Assert.Empty(Query(() => Database.Instance.Connection.Table<Bookmark>().ToListAsync()));

            Do("tap done");
            Do("tap footerRecipes");
            Do("tap \"Ramsløgspesto\"");
            // On the recipe page, bookmark button 0 belongs to the recipe itself and button 1 to
            // the ingredient row below it.
            Assert.Contains("\"Opskriften er gemt på din profil.\"", Do("tap button_bookmark 0"));
            Do("tap done");
            var row = Do("tap button_bookmark 1");
            Assert.Contains("\"Råvaren er gemt på din profil.\"", row);
            Assert.Contains("textview_content_image_headline TextView \"Ramsløg\"\n          button_bookmark Button \"Gem\" @drawable/save_h", row);
            // Both the server and the local table must hold one bookmark of each type. They are
            // sorted first because their order is not fixed.
            Assert.Equal(new[] { "Ingredient", "Recipe" }, ServerUser()["Bookmarks"].Select(b => (string)b["Type"]).OrderBy(t => t));
            Assert.Equal(new[] { "Ingredient", "Recipe" }, Query(() => Database.Instance.Connection.Table<Bookmark>().ToListAsync()).Select(b => b.Type).OrderBy(t => t));

            Query(async () => { await Datalayer.Instance.LogOut(); return 0; });
            Settings.TermsAgreed = true;
            Start();
            Do("screen");
            Do("tap footerIngredients");
            Do("tap \"Ramsløg\"");
            // When logged out, the bookmark button opens the user dialog instead of saving.
            Assert.Contains("dialog UserDialog", Do("tap bookmark_button"));
            Leave();
        }

        [Fact]
        public void AFindWithPhotoNoteAndPositionReachesTheServerAndBringsABadge()
        {
            SignUpAndStart();
            // The GPS fix is set before the find. Its latitude is checked on the server's copy
            // below.
            Do("gps 55.6761 12.5683");
            Do("tap footerIngredients");
            Do("tap \"Ramsløg\"");
            Do("tap sank_button");
            var photo = Do("tap sank_photo");
            // The photo button fires the camera intent and, once a picture comes back, shows a
            // green check.
            Assert.Contains("> android.media.action.IMAGE_CAPTURE", photo);
            Assert.Contains("sank_photo Button \"Tag billede\" @drawable/green_check", photo);
            Do("tap sank_note");
            Do("type note Stor plet ved bækken");
            Assert.Contains("sank_note Button \"Skriv note\" @drawable/green_check", Do("tap save"));
            // The first save closes the note; this second one submits the whole find.
            var done = Do("tap save");
            Assert.Contains("photo_done Button \"Færdig\"", done);
            Assert.Contains("sank_button Button \"Sank\" @drawable/single_h", done);

            var find = ServerUser()["SankedItems"].Single();
            Assert.Equal("Stor plet ved bækken", (string)find["Note"]);
            Assert.Equal(55.6761, (double)find["Location"]["Latitude"]);
            // The server stores the photo and returns its URL. The fetched bytes must begin with
            // FF D8, the JPEG start-of-image marker.
            var jpeg = Query(() => Http.GetByteArrayAsync((string)find["Image"]));
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2));
            Assert.Equal("Stor plet ved bækken", Query(() => Database.Instance.GetSankedItems()).Single().Note);
            // The first find is expected to earn badge 1, and the local badge table must reflect
            // it.
            Assert.True(Query(() => Database.Instance.GetBadges()).Single(b => b.ID == 1).UserHasBadge);
            Leave();
        }

        [Fact]
        public void ProfileListsFavouritesOnceEachOpensThemAndRemovesOneAfterAsking()
        {
            SignUpAndStart();
            // One ingredient and one recipe are bookmarked straight through the data layer, not
            // through the UI.
            Query(async () => { await Datalayer.Instance.CreateBookmark(await Database.Instance.GetIngredient(1)); await Datalayer.Instance.CreateBookmark(await Database.Instance.GetRecipe(1)); return 0; });
            var profile = Do("menu toolbar_item_main");
            Assert.Contains("textViewName TextView \"Ida\"", profile);
            Assert.Contains("tabs: [Gemte] | Fund | Badges", profile);
            // Two bookmarks give exactly two rows, so neither is listed twice.
            Assert.Contains("(2 rows)", profile);
            Assert.Contains("name TextView \"Ramsløgspesto\"\n            type TextView \"Opskrift\"", profile);
            // With no avatar set, tapping the profile image opens no dialog; after an avatar is
            // set it opens ImageDialog.
            Assert.DoesNotContain("dialog", Do("tap imageViewProfileImage"));
            Assert.Contains("ingredient_title TextView \"Ramsløg\"", Do("tap \"Ramsløg\""));
            Do("back");
            Assert.Contains("textview_content_image_headline TextView \"Ramsløgspesto\"", Do("tap \"Ramsløgspesto\""));
            Do("tap footerMore");
            // Reaching the profile from the More tab shows the same two rows.
            Assert.Contains("(2 rows)", Do("tap more_profile"));
            Assert.Contains("\"Vil du fjerne den fra dine gemte?\"", Do("tap unbookmark 0"));
            // Dismissing the question keeps both bookmarks.
            Assert.Contains("(2 rows)", Do("tap dismiss_button"));
            Do("tap unbookmark 0");
            // After confirming, the recipe is gone from the list, the server and the local table;
            // only the ingredient bookmark remains.
            var left = Do("tap confirm_button");
            Assert.Contains("(1 rows)", left);
            Assert.Contains("name TextView \"Ramsløg\"", left);
            Assert.Equal("Ingredient", (string)ServerUser()["Bookmarks"].Single()["Type"]);
            Assert.Single(Query(() => Database.Instance.GetBookmarks()));
            Leave();
        }

        [Fact]
        public void MyFindsListNewestFirstOpenTheirDetailsAndOneIsDeletedAfterAsking()
        {
            SignUpAndStart();
            // The plain find for ingredient 5 is made first. The one with a note, position and
            // photo follows, so it is the newest.
            Find(5, null, 0, false);
            Find(1, "Ved bækken", 55.5, true);
            Do("menu toolbar_item_main");
            var finds = Do("tab TabLayoutContent 1");
            // The date comes from the server's second find, the newer one, formatted the way the
            // app formats it.
            var date = TimeHelper.TimestampToDate((int)ServerUser()["SankedItems"][1]["Timestamp"]);
            // Row #0 must be the newest find, with its photo shown under a 32-hex-digit .jpg name,
            // its ingredient name and its date.
            Assert.Matches("#0 LinearLayout\n.*\n +image ImageView [0-9a-f]{32}\\.jpg\n +name TextView \"Ramsløg\"\n +date TextView \"" + date + "\"", finds);
            Assert.Contains("name TextView \"Hyben\"", finds);
            var details = Do("tap \"Ramsløg\"");
            Assert.Contains("sank_date TextView \"Sanket " + date + "\"", details);
            Assert.Contains("note TextView \"Ved bækken\"", details);
            // A find with a position opens its details with one map marker.
            Assert.Contains("MapView (1 markers)", details);
            Do("back");
            // The find with no note and no photo opens the ingredient page instead, with no map.
            var plain = Do("tap \"Hyben\"");
            Assert.Contains("ingredient_title TextView \"Hyben\"", plain);
            Assert.DoesNotContain("MapView", plain);
            Do("back");
            // remove_button 0 targets the first row, the newest find, and asks before deleting.
            Assert.Contains("\"Vil du slette dette fund?\"", Do("tap remove_button 0"));
            var left = Do("tap confirm_button");
            Assert.Contains("(1 rows)", left);
            Assert.DoesNotContain("\"Ramsløg\"", left);
            // Only the ingredient 5 find is left, both on the server and locally.
            Assert.Equal(5, (int)ServerUser()["SankedItems"].Single()["IngredientID"]);
            Assert.Equal(5, Query(() => Database.Instance.GetSankedItems()).Single().IngredientID);
            Leave();
        }

        [Fact]
        public void BadgesTabShowsEveryBadgeAndTheDateOfTheOwnedOne()
        {
            SignUpAndStart();
            // A single find earns the first badge, with its own timestamp on the server.
            Find(5, null, 0, false);
            Do("menu toolbar_item_main");
            var badges = Do("tab TabLayoutContent 2");
            var date = TimeHelper.TimestampToDate((int)ServerUser()["Badges"][0]["Timestamp"]);
            // The dump lists all three badges. The owned one is in colour, with its date and a
            // check. The unowned one is grey with no date, so the dump runs straight on to row #2.
            Assert.Contains("(3 rows)", badges);
            Assert.Contains("badge ImageView @drawable/badge_color\n          name TextView \"Første fund\"\n          description TextView \"Registrér dit første fund.\"\n          date TextView \"" + date + "\"\n          check ImageView @drawable/check", badges);
            Assert.Contains("badge ImageView @drawable/badge_gray\n          name TextView \"Flittig sanker\"\n          description TextView \"Registrér 5 fund.\"\n        #2", badges);
            Leave();
        }

        [Fact]
        public void ProfileSettingsSaveNameEmailAndPasswordAndTakeTheAvatarFromCameraAndGallery()
        {
            SignUpAndStart();
            // A new unique address, so changing the email cannot collide with another user on the
            // server.
            var email = $"bo{Guid.NewGuid():N}@example.dk";
            Do("menu toolbar_item_main");
            Assert.Contains("profile_name TextView \"Ida\"", Do("menu action_edit_profile"));
            // The name changes on the server meanwhile; back in the app, the user data is fetched again.
            Query(() => Http.PostAsync($"{TestEnv.BaseUrl}/api/User/Update", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["access_token"] = "t", ["user_id"] = Settings.UserID.ToString(), ["user_token"] = Settings.UserToken,
                ["name"] = "Ida Berg", ["email"] = Settings.UserInfo.Data.Email,
            })));
            // Leaving the profile settings and coming back makes the app fetch the user again, so
            // the server-side name change shows.
            Do("tap footerMore");
            Assert.Contains("profile_name TextView \"Ida Berg\"", Do("back"));
            Do("type profile_name_field Bo Hansen");
            Do("type profile_email_field " + email);
            Do("type profile_password_field nyhemmelig");
            var saved = Do("menu profile_save");
            Assert.Contains("HUD \"Gemt\"", saved);
            Assert.Contains("profile_name_field EditText \"Bo Hansen\"\n    profile_email_field EditText \"" + email + "\"", saved);
            // The server holds the new email right after saving.
            Assert.Equal(email, (string)ServerUser()["Email"]);
            Leave();
            // Logging in with the new email and password shows that the password was saved too;
            // the name is then read from the server.
            Query(async () => { await Datalayer.Instance.LoginUser(email, "nyhemmelig"); return 0; });
            Assert.Equal("Bo Hansen", (string)ServerUser()["Name"]);
            Start();
            Do("screen");
            Do("menu toolbar_item_main");
            Do("menu action_edit_profile");
            Do("tap change_profile_image");
            // The left dialog button takes the camera path. The camera's picture is shown as a
            // 1080x810 bitmap and uploaded as the avatar.
            var camera = Do("tap photodialog_button_left");
            Assert.Contains("> android.media.action.IMAGE_CAPTURE", camera);
            Assert.Contains("ingredient_image ImageView bitmap 1080x810", camera);
            var first = (string)ServerUser()["Avatar"];
            // The avatar URL points at the test server, so the upload reached it.
            Assert.StartsWith(TestEnv.BaseUrl, first);
            // The profile image is shown from a 32-hex-digit .jpg file name.
            Assert.Matches("imageViewProfileImage ImageView [0-9a-f]{32}\\.jpg", Do("back"));
            Assert.Contains("dialog ImageDialog", Do("tap imageViewProfileImage"));
            Do("back");

            // The gallery hands out a JPEG without an EXIF orientation, as screenshots and saved pictures are.
            var picked = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), $"{Guid.NewGuid():N}.jpg");
            // A 64x48 JPEG with no EXIF orientation is written to the personal folder as the
            // gallery's picture.
            File.WriteAllBytes(picked, new SkiaSharp.SKBitmap(64, 48).Encode(SkiaSharp.SKEncodedImageFormat.Jpeg, 90).ToArray());
            // Hands this file to the device as the picture the next gallery pick returns.
            Do("photo \"" + picked + "\"");
            Do("menu action_edit_profile");
            Do("tap change_profile_image");
            Assert.Contains("> android.intent.action.PICK", Do("tap dialog_button"));
            // The gallery upload replaces the camera avatar on the server.
            Assert.NotEqual(first, (string)ServerUser()["Avatar"]);
            // Returning from the settings must leave no line starting with "! " in the dump.
            Assert.DoesNotContain("\n! ", Do("back"));
            Leave();
        }
    }
}
