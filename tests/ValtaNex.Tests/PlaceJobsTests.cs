using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using ValtaNex.Helpers;
using ValtaNex.Models;
using Xunit;

namespace ValtaNex.Tests
{
    // Gathering places by biotope, a place's details and audio guide, and the offline preload.
    public class PlaceJobsTests : DeviceTest
    {
        // Logged out, intro done, a full import: the app starts on the home feed. The first Do lets the sync of an earlier
        // start finish (one still running when the app is started again doubles the biotope rows); the cleared hashes
        // make this start import every feed afresh.
        static string Home()
        {
            Do("screen");
            Query(async () => { await Database.Instance.Truncate<ResponseHash>(); await Datalayer.Instance.LogOut(); return 0; });
            Settings.TermsAgreed = true;
            Start();
            return Do("screen");
        }

        // The compass, a biotope and the "opdag" button of its place.
        static string Place(string biotope)
        {
            Home();
            Do("tap compass");
            Do("tap \"" + biotope + "\"");
            return Do("tap btn_opdag");
        }

        static string Md5Name(string path) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(path))).ToLowerInvariant() + Path.GetExtension(path);

        [Fact]
        public void BiotopesLeadToAPlaceWithContentAndIngredientsBySeasonFromThisMonth()
        {
            Home();
            var biotopes = Do("tap footerSank");
            Assert.Contains("recyclerView RecyclerView (4 rows)", biotopes);
            Assert.Contains("thumb ImageView @drawable/marchoutside\n        tv_title TextView \"Skoven\"", biotopes);

            var biotope = Do("tap \"Skoven\"");
            Assert.Contains("cover_image ImageView @drawable/skov_cover", biotope);
            Assert.Contains("png_image ImageView @drawable/skov", biotope);
            Assert.Contains("coverBar CustomTabLayout tabs: [Bøgeskoven]", biotope);

            var place = Do("tap btn_opdag");
            Assert.Contains("TVPageTitle TextView \"Bøgeskoven\"", place);
            Assert.Contains("TabLayoutContent CustomTabLayout tabs: [Sankested] | Råvarer", place);
            Assert.Matches("detail_image ImageView [0-9a-f]{32}\\.jpg", place);
            Assert.Contains("headline TextView \"Forår i skoven\"", place);
            Assert.Contains("duration TextView \"01:30\"", place);

            var ingredients = Do("tab TabLayoutContent 1");
            var months = Regex.Matches(ingredients, "contentSeasonTitle TextView \"(\\w+)\"").Select(m =>
                (Enumerable.Range(1, 12).Single(i => TimeHelper.ConvertIntToMonthName(i).ToUpper() == m.Groups[1].Value) - DateTime.Now.Month + 12) % 12).ToList();
            Assert.NotEmpty(months);
            Assert.Equal(months.OrderBy(m => m), months);

            var first = Regex.Match(ingredients, "textview_content_image_headline TextView (\"\\w+\")").Groups[1].Value;
            Assert.Contains("ingredient_title TextView " + first, Do("tap image 0"));

            // A sync updates the places just as the place page, then the biotope page, is left while it reloads.
            Do("back");
            Database.Instance.NotifyTypesUpdated(new HashSet<Type> { typeof(RenvezaPlace) });
            var left = Do("back");
            Assert.Contains("coverBar CustomTabLayout tabs: [Bøgeskoven]", left);
            Database.Instance.NotifyTypesUpdated(new HashSet<Type> { typeof(RenvezaPlace) });
            left += Do("back");
            Assert.Contains("recyclerView RecyclerView (4 rows)", left);
            Assert.DoesNotContain("\n! ", biotopes + biotope + place + ingredients + left);
        }

        [Fact]
        public void AudioGuidePlaysPausesSeeksShowsTheTranscriptAndStopsWhenLeft()
        {
            var place = Place("Ved vandet");
            Assert.Contains("duration TextView \"01:30\"", place);
            Assert.Contains("waveFormForeground ImageView @drawable/soundwave_foreground level 0", place);

            Do("tap button_layout");
            var playing = Do("wait \"00:01\"");
            Assert.Contains("button_play ImageView @drawable/Generic_pause", playing);
            Assert.Matches("soundwave_foreground level [1-9]", playing);

            Do("tap button_layout");
            Assert.Contains("button_play ImageView @drawable/Generic_play", Do("wait \"Generic_play\""));
            var seeked = Do("seek seekBar 500");
            Assert.Contains("position TextView \"00:45\"", seeked);
            Assert.Contains("soundwave_foreground level 5000", seeked);
            Do("tap button_layout");
            Assert.Contains("position TextView \"00:46\"", Do("wait \"00:46\""));

            var transcript = Do("tap transcript");
            Assert.Contains("text TextView \"Velkommen til strandengen. Her vokser havtorn og hyben.\"", transcript);
            Do("back");

            // Left while playing: had the service kept playing, its broadcasts would move the new screen's player.
            Do("back");
            Do("tap btn_opdag");
            System.Threading.Thread.Sleep(600);
            var again = Do("screen");
            Assert.Contains("button_play ImageView @drawable/Generic_play\n          position TextView\n", again);
            Assert.DoesNotContain("\n! ", place + playing + seeked + transcript + again);
        }

        [Fact]
        public void AudioThatCannotBeFetchedShowsFileNotAvailable()
        {
            Place("Ved vandet");
            var url = Query(async () => (await Database.Instance.GetSankPlaceAudio(1)).First().Url);
            try
            {
                Query(() => Database.Instance.Connection.ExecuteAsync("UPDATE RenvezaPlaceAudio SET Url = ? WHERE RenvezaPlaceId = ?", "http://127.0.0.1:1/media/mangler.mp3", 1));
                Do("back");
                var place = Do("tap btn_opdag");
                Assert.Contains("file_not_available TextView \"Lyden kan ikke hentes\"", place);
                Assert.DoesNotContain("player_layout", place);
            }
            finally
            {
                Query(() => Database.Instance.Connection.ExecuteAsync("UPDATE RenvezaPlaceAudio SET Url = ? WHERE RenvezaPlaceId = ?", url, 1));
            }
        }

        [Fact]
        public void PreloadOnWifiFillsTheCacheUnderMd5NamesEmptiesTheQueueAndScreensUseIt()
        {
            var folder = Path.Combine(TestEnv.Home, "Documents", "preload");
            // Drives the loop until the preload queue is empty: each entry leaves it only after its file is written.
            void WaitForPreload()
            {
                for (int i = 0; i < 50 && Query(() => Database.Instance.GetRemoteContent()).Count > 0; i++)
                {
                    Do("screen");
                }
            }

            // A sync that an earlier start began ends, then the preload it began, before the folder is emptied.
            Do("screen");
            WaitForPreload();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Home();
            WaitForPreload();

            Assert.Empty(Query(() => Database.Instance.GetRemoteContent()));
            foreach (var path in new[] { "/media/strandeng.mp3", "/media/strandeng-1.jpg", "/media/strandeng-3.jpg", "/media/ikon-skov.jpg" })
            {
                Assert.True(File.Exists(Path.Combine(folder, Md5Name(path))), path);
            }

            Do("tap compass");
            Do("tap \"Ved vandet\"");
            var place = Do("tap btn_opdag");
            Assert.Contains("detail_image ImageView " + Md5Name("/media/strandeng-1.jpg"), place);
            Assert.Contains("image ImageView " + Md5Name("/media/strandeng-3.jpg"), place);
            Assert.Contains("duration TextView \"01:30\"", place);
        }
    }
}
