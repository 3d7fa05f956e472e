/*
 * SQLite row for a saved bookmark: Type names the kind of item and EntityID holds its id, which is
 * read from the JSON key entity_id and indexed.
 */
using System;
using SQLite;
using Newtonsoft.Json;

namespace ValtaNex.Models
{
    public class Bookmark
    {
        [PrimaryKey,AutoIncrement]
        public int ID { get; set; }

        public string Type { get; set; }

        [JsonProperty(PropertyName = "entity_id")]
        [Indexed]
        public int EntityID { get; set; }

        public string Note { get; set; }

        /// <summary>
        /// Matching is exact and case-sensitive, so any other Type string gives Unknown.
        /// </summary>
        public BookmarkType GetBookmarkType () {
            if (Type.Equals ("Ingredient")) {
                return BookmarkType.Ingredient;
            } else if (Type.Equals ("Recipe")) {
                return BookmarkType.Recipe;
            } else {
                return BookmarkType.Unknown;
            }
        }

    }
}
