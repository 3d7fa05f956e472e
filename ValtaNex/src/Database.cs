/*
 * Wraps an on-device SQLite file through sqlite-net's async connection and acts as the app's
 * shared data store. A lazily created instance opens the file, drops and rebuilds three tables,
 * makes sure every model table exists, then hands itself to a DatabaseHelper. Reads are mostly
 * whole-table lists, primary-key lookups that turn a missing row into null, and join queries
 * through link tables keyed by entity ID. RefreshData replaces a table's rows by truncating before
 * inserting, and changes are announced through UpdatedWithTypes with the set of changed model
 * types. User info is kept in Settings, while its bookmarks, sanked items and badges live in
 * tables: RefreshUser splits them off and GetUser joins them back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Newtonsoft.Json;
using SQLite;
using ValtaNex.Helpers;
using ValtaNex.Models;
using ValtaNex.Droid;

namespace ValtaNex {
    /// <summary>
    /// Reached through Instance rather than built directly, so all callers share one connection and
    /// one set of update listeners.
    /// </summary>
    public class Database {
        /// <summary>
        /// Guards the lazy creation in Instance, so two threads asking at once cannot each build a
        /// Database.
        /// </summary>
        private static readonly object padlock = new object();
        static Database instance = null;

        /// <summary>
        /// The constructor runs while the lock is held, and it blocks on every table call. The
        /// first caller, and any thread that arrives meanwhile, waits until all tables are ready.
        /// </summary>
        public static Database Instance {
            get {
                lock (padlock) {
                    if (instance == null) {
                        instance = new Database (FileHelper.GetLocalFilePath ("database.db3"));
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Listeners of Updated always receive null as the EventArgs, because NotifyUpdated passes
        /// no details.
        /// </summary>
        public delegate void DatabaseUpdated (Database db, EventArgs e);

        /// <summary>
        /// These are public delegate fields rather than events, so assigning with = replaces every
        /// listener already attached, while += adds one.
        /// </summary>
        public DatabaseUpdated Updated;

        /// <summary>
        /// Tells UpdatedWithTypes listeners which model types changed, so a view can ignore updates
        /// to tables it does not show.
        /// </summary>
        public class DatabaseUpdatedEventArgs {
            ISet<Type> UpdatedTypes { get; set; }

            /// <summary>
            /// A null set counts as "nothing updated", so this returns false instead of throwing.
            /// </summary>
            public bool WasTypeUpdated<T> ()
            {
                if (UpdatedTypes == null) {
                    return false;
                }
                return UpdatedTypes.Contains (typeof(T));
            }

            public DatabaseUpdatedEventArgs (ISet<Type> updatedTypes)
            {
                UpdatedTypes = updatedTypes;
            }
        }

        /// <summary>
        /// Raised by NotifyTypesUpdated, for example after DeleteAsync or RefreshUser.
        /// </summary>
        public delegate void DatabaseUpdatedWithTypes (Database db, DatabaseUpdatedEventArgs e);

        public DatabaseUpdatedWithTypes UpdatedWithTypes;

        public SQLiteAsyncConnection Connection;
        /// <summary>
        /// Built last in the constructor, after every table exists, and given this instance.
        /// </summary>
        public DatabaseHelper DatabaseHelper;

        public Database (string databasePath)
        {
            Logger.Info ($"Opening database with path: {databasePath}");

            // Each call to CreateTableAsync is waited on, so every table exists before
            // DatabaseHelper is built and before any query runs.
            // Without FullMutex, sqlite-net locks each write and transaction, so the feeds' concurrent imports cannot read each other's row IDs.
            Connection = new SQLiteAsyncConnection (databasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, true);

            // Season, Bookmark and RemoteContent are dropped each time a Database is constructed
            // and recreated further down. Rows in these three tables do not survive a new
            // instance, and the tables are rebuilt from the current model definitions.
            Connection.DropTableAsync<Season> ().Wait ();
            Connection.DropTableAsync<Bookmark> ().Wait ();
            Connection.DropTableAsync<RemoteContent> ().Wait ();

            Connection.CreateTableAsync<Bookmark> ().Wait ();

            Connection.CreateTableAsync<UserInfo.UserInfoData.SankedItem> ().Wait ();
            Connection.CreateTableAsync<UserInfo.UserInfoData.Badge> ().Wait ();


            Connection.CreateTableAsync<User> ().Wait ();

            Connection.CreateTableAsync<Biotop> ().Wait ();
            Connection.CreateTableAsync<Content> ().Wait ();
            Connection.CreateTableAsync<IngredientContent> ().Wait ();
            Connection.CreateTableAsync<Guide> ().Wait ();

            Connection.CreateTableAsync<Ingredient> ().Wait ();
            Connection.CreateTableAsync<IngredientContent> ().Wait ();
            Connection.CreateTableAsync<IngredientImage> ().Wait ();
            Connection.CreateTableAsync<IngredientSeason> ().Wait ();
            Connection.CreateTableAsync<IngredientRenvezaPlace> ().Wait ();

            Connection.CreateTableAsync<Leksikon> ().Wait ();
            Connection.CreateTableAsync<LeksikonIngredient> ().Wait ();

            Connection.CreateTableAsync<Recipe> ().Wait ();
            Connection.CreateTableAsync<RecipeSeason> ().Wait ();
            Connection.CreateTableAsync<RecipeContent> ().Wait ();
            Connection.CreateTableAsync<RecipeIngredient> ().Wait ();

            Connection.CreateTableAsync<Season> ().Wait ();

            Connection.CreateTableAsync<RenvezaPlace> ().Wait ();
            Connection.CreateTableAsync<RenvezaPlaceContent> ().Wait ();
            Connection.CreateTableAsync<RenvezaPlaceImage> ().Wait ();
            Connection.CreateTableAsync<RenvezaPlaceAudio> ().Wait ();

            Connection.CreateTableAsync<FeaturedContent> ().Wait ();

            Connection.CreateTableAsync<Bookmark> ().Wait ();
            Connection.CreateTableAsync<RemoteContent> ().Wait ();
            Connection.CreateTableAsync<LeksikonContent> ().Wait ();

            Connection.CreateTableAsync<News> ().Wait ();
            Connection.CreateTableAsync<NewsContent> ().Wait ();
            Connection.CreateTableAsync<ResponseHash> ().Wait ();
            Connection.CreateTableAsync<Event> ().Wait ();

            // Passing this before the constructor returns is safe only in the sense that
            // Connection and every table are already set up at this point.
            DatabaseHelper = new DatabaseHelper (this);
        }

        /// <summary>
        /// Deletes by the object's primary key, then reports typeof(T), the compile-time type
        /// argument, as the only changed type.
        /// </summary>
        internal async Task DeleteAsync<T> (T obj) where T : new()
        {
            await Connection.DeleteAsync (obj);
            NotifyTypesUpdated (new HashSet<Type> { typeof(T) });
        }

        /// <summary>
        /// Only listeners on UpdatedWithTypes are told. Listeners on the plain Updated delegate are
        /// not called here.
        /// </summary>
        public void NotifyTypesUpdated (HashSet<Type> updatedTypes)
        {
            if (UpdatedWithTypes != null) {
                UpdatedWithTypes (this, new DatabaseUpdatedEventArgs (updatedTypes));
            }
        }

        public void NotifyUpdated ()
        {
            if (Updated != null) {
                Updated (this, null);
            }
        }

        public async Task<List<Ingredient>> GetIngredients ()
        {
            return await Connection.Table<Ingredient> ().ToListAsync ();
        }

        public async Task<List<Season>> GetSeasons ()
        {
            return await Connection.Table<Season> ().OrderBy (z => z.Month).ToListAsync ();
        }

        /// <summary>
        /// Returns the same Season rows as GetSeasons, reordered to start at the current month.
        /// </summary>
        public async Task<List<Season>> GetSeasonsFromCurrentSeason ()
        {
            List<Season> fullseasons = await GetSeasons ();
            // In January the current month is already first in the ordered list, so no rotation is
            // needed.
            if (DateTime.Now.Month == 1) {
                return fullseasons;
            }

            // Rotates the month-ordered list so the current month comes first. In May,
            // currentMonth is 4: rows 4..11 (May to December) are followed by rows 0..3 (January
            // to April). This assumes twelve Season rows, one per month; with fewer rows than
            // currentMonth, GetRange throws.
            int currentMonth = DateTime.Now.Month - 1;
            var earlierMonths = fullseasons.GetRange (0, currentMonth);
            var rotated = fullseasons.GetRange (currentMonth, fullseasons.Count - currentMonth);
            rotated.AddRange (earlierMonths);

            return rotated;
        }

        public async Task<List<Leksikon>> GetLeksikons ()
        {
            return await Connection.Table<Leksikon> ().ToListAsync ();
        }

        public async Task<List<IngredientSeason>> GetIngredientSeasons ()
        {
            return await Connection.Table<IngredientSeason> ().ToListAsync ();
        }

        public async Task<List<IngredientSeason>> GetSeasonsForIngredient (int id)
        {
            return await Connection.QueryAsync<IngredientSeason> ("SELECT * FROM IngredientSeason WHERE IngredientSeason.IngredientId = ?", id);
        }

        /// <summary>
        /// sqlite-net's GetAsync throws InvalidOperationException when no row has that key. This
        /// method, and the lookups after it that catch it, return null instead.
        /// </summary>
        public async Task<Ingredient> GetIngredient (int id)
        {
            try {
                return await Connection.GetAsync<Ingredient> (id);
            } catch (InvalidOperationException) {
                return null;
            }
        }

        public async Task<Event> GetEvent (int id)
        {
            try {
                return await Connection.GetAsync<Event> (id);
            } catch (InvalidOperationException) {
                return null;
            }
        }

        public async Task<News> GetNews (int id)
        {
            try {
                return await Connection.GetAsync<News> (id);
            } catch (InvalidOperationException) {
                return null;
            }
        }

        public async Task<Leksikon> GetLeksikon (int id)
        {
            try {
                return await Connection.GetAsync<Leksikon> (id);
            } catch (InvalidOperationException) {
                return null;
            }
        }

        /// <summary>
        /// Unlike the neighbouring lookups, this does not catch a missing key, so an unknown id
        /// surfaces as an exception.
        /// </summary>
        public async Task<Season> GetSeason (int id)
        {
            return await Connection.GetAsync<Season> (id);
        }

        public async Task<List<Recipe>> GetRecipes ()
        {
            return await Connection.Table<Recipe> ().ToListAsync ();
        }

        public async Task<List<RecipeSeason>> GetRecipeSeasons ()
        {
            return await Connection.Table<RecipeSeason> ().ToListAsync ();
        }

        public async Task<Recipe> GetRecipe (int id)
        {
            try {
                return await Connection.GetAsync<Recipe> (id);
            } catch (InvalidOperationException) {
                return null;
            }
        }

        public async Task<List<Biotop>> GetBiotopes ()
        {
            return await Connection.Table<Biotop> ().ToListAsync ();
        }

        public async Task<List<FeaturedContent>> GetFeaturedContent ()
        {
            return await Connection.Table<FeaturedContent> ().ToListAsync ();
        }

        public async Task TruncateFeaturedContent ()
        {
            await Truncate<FeaturedContent> ();
        }

        /// <summary>
        /// Matches on the place's Biotope column, so places with no biotope value are never
        /// returned for any id.
        /// </summary>
        public async Task<List<RenvezaPlace>> GetRenvezaPlaceByBiotopId (int biotopId)
        {
            return await Connection.Table<RenvezaPlace> ().Where (v => v.Biotope == biotopId).ToListAsync ();
        }

      
        public async Task<List<IngredientImage>> GetIngredientImages (int ingredientID)
        {
            // Images come back nearest first, sorted ascending by PhotoDistance.
            return await Connection.Table<IngredientImage> ().Where (v => v.IngredientId == ingredientID).OrderBy (v => v.PhotoDistance).ToListAsync ();
        }

        public async Task<List<RenvezaPlaceImage>> GetSankPlaceImages (int sankplaceID)
        {
            return await Connection.Table<RenvezaPlaceImage> ().Where (v => v.RenvezaPlaceId == sankplaceID).ToListAsync ();
        }

        public async Task<List<RenvezaPlaceAudio>> GetSankPlaceAudio (int sankplaceID)
        {
            return await Connection.Table<RenvezaPlaceAudio> ().Where (v => v.RenvezaPlaceId == sankplaceID).ToListAsync ();
        }

        
        public async Task<List<Content>> GetContentByLeksikon (int leksikonId)
        {
            return await Connection.QueryAsync<Content> ("SELECT c.* FROM Content AS c JOIN LeksikonContent AS lc ON c.ID = lc.ContentID WHERE lc.LeksikonID = ?", leksikonId);
        }


        public async Task<List<Content>> GetContentByRenvezaPlace (int renvezaPlaceId)
        {
            return await Connection.QueryAsync<Content> ("SELECT c.* FROM Content AS c JOIN RenvezaPlaceContent AS spc ON c.ID = spc.ContentID WHERE spc.RenvezaPlaceID = ?", renvezaPlaceId);
        }


        public async Task<List<Content>> GetContentByNews (int newsId)
        {
            return await Connection.QueryAsync<Content> ("SELECT c.* FROM Content AS c JOIN NewsContent AS nc ON c.ID = nc.ContentID WHERE nc.NewsID = ?", newsId);
        }


        /// <summary>
        /// Ingredient content is split by the Tab string stored on each link row. Only links whose
        /// tab equals the given value exactly are joined.
        /// </summary>
        public async Task<List<Content>> GetContentByIngredientIdAndTab (int ingredientId, string tab)
        {
            return await Connection.QueryAsync<Content> ("SELECT c.* FROM Content AS c JOIN IngredientContent AS ic ON c.ID = ic.ContentID WHERE ic.IngredientID = ? AND ic.Tab = ?", ingredientId, tab);
        }

        /// <summary>
        /// Reads season.ID directly, so a null season throws NullReferenceException, as do the
        /// recipe and place variants below.
        /// </summary>
        public async Task<List<Ingredient>> GetIngredientsBySeason (Season season)
        {
            return await Connection.QueryAsync<Ingredient> ("SELECT ing.* FROM Ingredient AS ing JOIN IngredientSeason AS ings ON ing.ID = ings.IngredientID WHERE ings.SeasonId = ?", season.ID);
        }

     

      
        public async Task<List<Ingredient>> GetIngredientsByRecipe (Recipe recipe)
        {
            return await Connection.QueryAsync<Ingredient> ("SELECT i.* FROM Ingredient AS i JOIN RecipeIngredient AS ri ON i.ID = ri.IngredientID WHERE ri.RecipeId = ?", recipe.ID);
        }

     
        public async Task<List<Ingredient>> GetIngredientsBySankPlace (RenvezaPlace sankplace)
        {
            return await Connection.QueryAsync<Ingredient> ("SELECT ing.* FROM Ingredient AS ing JOIN IngredientRenvezaPlace AS isp ON ing.ID = isp.IngredientID WHERE isp.RenvezaPlaceID = ?", sankplace.ID);
        }


        public async Task<List<Recipe>> GetRecipesBySeason (Season season)
        {
            return await Connection.QueryAsync<Recipe> ("SELECT res.* FROM Recipe AS res JOIN RecipeSeason AS ress ON res.ID = ress.RecipeID WHERE ress.SeasonId = ?", season.ID);
        }

        public async Task<List<Content>> GetContentByRecipe (int recipeId)
        {
            return await Connection.QueryAsync<Content> ("SELECT c.* FROM Content AS c JOIN RecipeContent AS rc ON c.ID = rc.ContentID WHERE rc.RecipeID = ?", recipeId);
        }

        /// <summary>
        /// ResponseHash rows are keyed by a string rather than an int. A missing key also yields
        /// null here.
        /// </summary>
        public async Task<ResponseHash> GetResponseHash (string key)
        {
            try {
                return await Connection.GetAsync<ResponseHash> (key);
            } catch (InvalidOperationException) {
                return null;
            }

        }

        public async Task<Bookmark> GetIngredientBookmark (Ingredient ingredient)
        {
            return await Connection.Table<Bookmark> ()
                .Where (v => v.EntityID == ingredient.ID && v.Type == "Ingredient")
                .FirstOrDefaultAsync ();
        }


        /// <summary>
        /// A bookmark is identified by the pair of entity ID and type string. The same numeric ID
        /// can belong to both an ingredient and a recipe without clashing. FirstOrDefaultAsync
        /// yields null when nothing is bookmarked.
        /// </summary>
        public async Task<Bookmark> GetBookmark (IBookmarkable bookmarkable)
        {
            var id = bookmarkable.BookmarkId ();
            var type = bookmarkable.BookmarkType ();

            return await Connection.Table<Bookmark> ()
                .Where (v => v.EntityID == id && v.Type == type)
                .FirstOrDefaultAsync ();
        }

        public async Task<List<Bookmark>> GetIngredientBookmarks ()
        {
            return await Connection.Table<Bookmark> ()
                .Where (v => v.Type == "Ingredient")
                .ToListAsync ();
        }

        /// <summary>
        /// Looks up one cached row by its exact URL string, returning null if absent. The overload
        /// below returns every row.
        /// </summary>
        public async Task<RemoteContent> GetRemoteContent (string url)
        {
            return await Connection.Table<RemoteContent> ()
                .Where (v => v.URL == url)
                .FirstOrDefaultAsync ();
        }

        public async Task<List<RemoteContent>> GetRemoteContent ()
        {
            return await Connection.QueryAsync<RemoteContent> ("SELECT * FROM RemoteContent");
        }

        public async Task<List<Bookmark>> GetBookmarks ()
        {
            // Bookmarks whose entity no longer exists as an Ingredient or Recipe are left out.
            var ing_bookmarks = (await Connection.QueryAsync<Bookmark> ("SELECT b.* FROM Bookmark AS b JOIN Ingredient AS i ON b.EntityID = i.ID")).Where (b => b.Type == "Ingredient");
            var rec_bookmarks = (await Connection.QueryAsync<Bookmark> ("SELECT b.* FROM Bookmark AS b JOIN Recipe AS r ON b.EntityID = r.ID")).Where (b => b.Type == "Recipe");

            // The Type filter runs in memory after each join. For example, a "Recipe" bookmark
            // whose EntityID happens to match an ingredient's ID is dropped from the first list.
            // The merged result is sorted by bookmark ID, highest first.
            return ing_bookmarks.Concat (rec_bookmarks).OrderByDescending (o => o.ID).ToList ();
        }

        /// <summary>
        /// The join drops sanked items whose IngredientID has no Ingredient row. Results are sorted
        /// with the highest SankID first.
        /// </summary>
        public async Task<List<UserInfo.UserInfoData.SankedItem>> GetSankedItems ()
        {
            return await Connection.QueryAsync<UserInfo.UserInfoData.SankedItem> ("SELECT si.* FROM SankedItem AS si JOIN Ingredient AS i ON si.IngredientID = i.ID ORDER BY si.SankID DESC");
        }

        internal async Task<List<UserInfo.UserInfoData.Badge>> GetBadges ()
        {
            return await Connection.Table<UserInfo.UserInfoData.Badge> ().ToListAsync ();
        }

        /// <summary>
        /// Unlike GetSankedItems, this does not require the Ingredient row to exist, only a
        /// SankedItem with a matching IngredientID.
        /// </summary>
        public async Task<bool> IsSanked (Ingredient ingredient)
        {
            var sank = await Connection.Table<UserInfo.UserInfoData.SankedItem> ()
              .Where (v => v.IngredientID == ingredient.ID).FirstOrDefaultAsync ();
            return sank != null;
        }

        /// <summary>
        /// Moves the user's list data into their tables and raises a single update for the user,
        /// badge, sanked item and bookmark types.
        /// </summary>
        internal async Task RefreshUser (UserInfo userInfo)
        {
            var bookmarks = userInfo.Data.Bookmarks;
            var sankedItems = userInfo.Data.SankedItems;
            var badges = userInfo.Data.Badges;

            // The lists are detached before Settings.UserInfo is assigned, so the object given to
            // Settings holds empty lists at that moment. The rows themselves go to the tables
            // below.
            userInfo.Data.Bookmarks = new List<Models.Bookmark> ();
            userInfo.Data.SankedItems = new List<UserInfo.UserInfoData.SankedItem> ();
            userInfo.Data.Badges = new List<UserInfo.UserInfoData.Badge> ();
            try {
                Settings.UserInfo = userInfo;
                // Each RefreshData call wipes its table first, so the tables end up holding
                // exactly the lists carried by userInfo.
                await RefreshData (bookmarks);

                await RefreshData (sankedItems);

                await RefreshData (badges);

                NotifyTypesUpdated (new HashSet<Type> {
                    typeof (UserInfo),
                    typeof (UserInfo.UserInfoData.Badge),
                    typeof (UserInfo.UserInfoData.SankedItem),
                    typeof (Bookmark),
                });
            } finally {
                userInfo.Data.Bookmarks = bookmarks;
                // Sanked items are read back from the table rather than restored from the local
                // copy. The result only includes items whose ingredient exists, and the finally
                // block runs even if a refresh above threw.
                userInfo.Data.SankedItems = await GetSankedItems ();
                userInfo.Data.Badges = badges;
            }
        }

        /// <summary>
        /// The table is cleared before the insert. If InsertAllAsync fails, the exception is only
        /// logged and the table stays empty.
        /// </summary>
        public async Task RefreshData<T> (IEnumerable<T> data) where T : new()
        {
            await Truncate<T> ();
            try {
                await Connection.InsertAllAsync (data);
            } catch (Exception ex) {
                Logger.Info ($"Failed to: {ex.Message}");
            }

        }

        /// <summary>
        /// The table name is taken from the type's Name, so this targets the table whose name
        /// matches the class name.
        /// </summary>
        public async Task Truncate<T> () where T : new()
        {
            var typeName = typeof(T).Name;
            await Connection.ExecuteAsync ("DELETE FROM " + typeName);
            // Removing the table's entry from SQLITE_SEQUENCE restarts its AUTOINCREMENT counter,
            // so rows inserted afterwards get IDs from the beginning again.
            await Connection.ExecuteAsync ("DELETE FROM SQLITE_SEQUENCE WHERE name=?;", typeName);
        }

        /// <summary>
        /// Returns null when Settings has no user. Otherwise the stored object's lists are replaced
        /// with the current table contents, reversing what RefreshUser separated out.
        /// </summary>
        internal async Task<UserInfo> GetUser ()
        {
            var userInfo = Settings.UserInfo;

            if (userInfo == null) {
                return null;
            }
            userInfo.Data.Bookmarks = await GetBookmarks ();
            userInfo.Data.Badges = await GetBadges ();
            userInfo.Data.SankedItems = await GetSankedItems ();
            return userInfo;
        }
    }
}
