/*
 * Keeps the local SQLite cache in step with the remote content. The constructor seeds the twelve
 * month seasons, and CheckForNewData starts every Datalayer fetch in parallel, then notifies
 * listeners and preloads queued media. ShouldUpdate reads the hash stored for a request key and
 * UpdateResponseHash writes it, so an identical response can be recognised and skipped. Content
 * blocks are written through a connection supplied by the caller. Image and section blocks also
 * queue a RemoteContent row holding a URL, and PreloadRemoteContent downloads these rows over
 * Wi-Fi and deletes each one once it is preloaded.
 */
using System;
using System.Collections.Generic;
using Flurl;
using Flurl.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ValtaNex.Models;
using System.Threading.Tasks;
using Plugin.Connectivity;
using ModernHttpClient;

namespace ValtaNex.Helpers
{
	public class DatabaseHelper
	{
		/// <summary>
		/// The database wrapper passed to the constructor, used for seeding, truncation, change
		/// notification and deleting preloaded rows; the static methods cannot reach it and use
		/// ValtaNex.Database.Instance instead.
		/// </summary>
		Database Database;

		public DatabaseHelper(Database database)
		{
			Database = database;
            // Seeding is started but not awaited, so the constructor returns before the season
            // rows exist.
            createStaticData();
		}

        /// <summary>
        /// async void: the constructor cannot await the seeding, and any exception thrown here is
        /// not seen by the caller. Seeds twelve month seasons; ID is the month number 1 to 12,
        /// as the API's season numbers are, and Month is 0 to 11.
        /// </summary>
        async private void createStaticData()
        {
            List<Season> months = new List<Season>();

            for (int i = 0; i < 12; i++)
            {
                Season month = new Season();
                month.ID = i + 1;
                month.Month = i;
                month.Name = TimeHelper.ConvertIntToMonthName(i + 1);

                months.Add(month);
            }

            await Database.Connection.InsertAllAsync(months);
        }

		/// <summary>
		/// Stores the raw JSON of one block as a Content row through the caller's connection and
		/// returns content.ID read after Insert, so the returned ID relies on Insert filling in the
		/// key; any preload URL is queued before the block row itself is inserted.
		/// </summary>
		public static int HandleContentBlock(JToken block, SQLite.SQLiteConnection trans)
		{
			Content content = new Content();

			// The type comes from the block's "type" field; if the field is missing, type is null
			// and the Equals calls below throw.
			string type = (string)block["type"];
			content.Type = type;
			content.Contents = block.ToString();

			// Only image and section blocks carry a URL or icon worth preloading; every other type
			// adds no RemoteContent row.
			if (type.Equals("image"))
			{
                AddPreloadContent(((ImageContent)content.getViewModel()).GetImageURL(), trans);
			}
			else if (type.Equals("section"))
			{
                AddPreloadContent(((SectionContent)content.getViewModel()).GetIcon(), trans);
			}

			trans.Insert(content);

			return content.ID;
		}

        async public Task CheckForNewData() {
            Settings.ContentTypes lastType = Settings.LastFetchedContentType;

            if (Settings.DidLogIn)
            {
                await Datalayer.Instance.GetUser();
            }

            // When the content type setting has changed since the last completed fetch, all stored
            // hashes are deleted, so ShouldUpdate finds none and returns true for every key.
            if (lastType != Settings.ContentType)
            {
                await Database.Truncate<ResponseHash>();
            }

            // All eight fetches are started before any is awaited, so they run concurrently; if
            // one faults, WhenAll rethrows and the notification and setting update below are
            // skipped.
            var featuredContent = Datalayer.Instance.GetFeaturedContent();
            var ingredients = Datalayer.Instance.GetIngredients();
            var news = Datalayer.Instance.GetNews();
            var biotopes = Datalayer.Instance.GetBiotopes();
            var sankplaces = Datalayer.Instance.GetRenvezaPlaces();
            var recipes = Datalayer.Instance.GetRecipes();
            var leksikons = Datalayer.Instance.GetLeksikons();
            var events = Datalayer.Instance.GetEvents();

            await Task.WhenAll(featuredContent, ingredients, news, biotopes, sankplaces, recipes, leksikons, events);

            Database.NotifyUpdated();
            // Saved only after every fetch has finished, so after a failed run the next call
            // compares against the old type again.
            Settings.LastFetchedContentType = Settings.ContentType;

            // Not awaited, so CheckForNewData completes while downloads may still be running.
            PreloadRemoteContent();
        }

        /// <summary>
        /// Returns true when no hash is stored for the key or the stored hash differs under ordinal
        /// comparison, and false only on an exact match; stored "abc" against "abc" gives false,
        /// against "ABC" gives true.
        /// </summary>
        public static async Task<bool> ShouldUpdate(string key, string responseHash)
        {
            ResponseHash hash = await ValtaNex.Database.Instance.GetResponseHash(key);

            if(hash != null)
            {
                if(string.Equals(hash.Hash, responseHash, StringComparison.Ordinal))
                {
                    return false;
                }
            }
            else{
                return true;
            }

            return true;
        }

        /// <summary>
        /// Upsert by key: updates the existing row's hash, otherwise inserts a new row for the key.
        /// </summary>
        public static async Task UpdateResponseHash(string key, string responseHash)
        {
            ResponseHash hash = await ValtaNex.Database.Instance.GetResponseHash(key);

            if(hash != null)
            {
                hash.Hash = responseHash;

                await ValtaNex.Database.Instance.Connection.UpdateAsync(hash);
            } else {
                hash = new ResponseHash();
                hash.RequestKey = key;
                hash.Hash = responseHash;

                await ValtaNex.Database.Instance.Connection.InsertAsync(hash);
            }
        }

        async Task PreloadRemoteContent()
        {
            List<RemoteContent> contents = await ValtaNex.Database.Instance.GetRemoteContent();
            RemoteContentDownloadHelper downloadHelper = new RemoteContentDownloadHelper();

            foreach (RemoteContent content in contents)
            {
                // Wi-Fi is checked before each download, so losing Wi-Fi skips the remaining URLs
                // without ending the loop; rows that are skipped or fail to preload stay queued
                // for the next run.
                if (ConnectivityHelper.HasActiveWifiConnection())
                {
                    bool isPreloaded = await downloadHelper.Preload(content.URL);

                    if (isPreloaded)
                    {
                        await Database.Connection.DeleteAsync(content);
                    }
                }
            }
        }

        /// <summary>
        /// Blank or whitespace URLs are ignored, and an exception from the insert is logged and
        /// swallowed, so a failed queue row does not abort the caller's content write.
        /// </summary>
        public static void AddPreloadContent(string url, SQLite.SQLiteConnection transaction)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(url))
                {
                    RemoteContent content = new RemoteContent();
                    content.URL = url;

                    transaction.Insert(content);
                }
            }
            catch (Exception e)
            {
                Logger.Info("AddPreloadContent exception: " + e.Message);
            }
        }
    }
}
