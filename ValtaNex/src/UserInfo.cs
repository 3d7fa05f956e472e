using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace ValtaNex
{
    /// <summary>
    /// The signed-in user as GET /User returns it. SankedItem and Badge are also SQLite tables,
    /// named after the classes.
    /// </summary>
    public class UserInfo
    {
        public int UserId { get; set; }

        public UserInfoData Data { get; set; }

        public class UserInfoData
        {
            public string Name { get; set; }

            public string Email { get; set; }

            /// <summary>
            /// A URL; null, "" and "false" mean no image.
            /// </summary>
            public string Avatar { get; set; }

            public List<Models.Bookmark> Bookmarks { get; set; }

            public List<SankedItem> SankedItems { get; set; }

            public List<Badge> Badges { get; set; }

            public class SankedItem
            {
                [PrimaryKey]
                public int SankId { get; set; }

                public int IngredientID { get; set; }

                /// <summary>
                /// Unix time in seconds.
                /// </summary>
                public int Timestamp { get; set; }

                public string Image { get; set; }

                public string Note { get; set; }

                /// <summary>
                /// SQLite cannot store an object, so the table keeps it as JSON in LocationJson.
                /// </summary>
                [Ignore]
                public SankedItemLocation Location { get; set; }

                /// <summary>
                /// The table column for Location; it is left out of the API JSON.
                /// </summary>
                [JsonIgnore]
                public string LocationJson
                {
                    get { return Location == null ? null : JsonConvert.SerializeObject(Location); }
                    set { Location = string.IsNullOrEmpty(value) ? null : JsonConvert.DeserializeObject<SankedItemLocation>(value); }
                }

                public class SankedItemLocation
                {
                    public double Latitude { get; set; }

                    public double Longitude { get; set; }
                }
            }

            public class Badge
            {
                [PrimaryKey]
                public int ID { get; set; }

                public string Name { get; set; }

                public string Description { get; set; }

                public bool UserHasBadge { get; set; }

                /// <summary>
                /// Unix time in seconds; a badge not yet earned may have none, which reads as 0.
                /// </summary>
                [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
                public int Timestamp { get; set; }
            }
        }
    }
}
