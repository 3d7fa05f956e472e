/*
 * Holds one recipe row whose ID is not auto-incremented, with cooking time and persons kept as
 * text; Contents loads its content through Database.Instance.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ValtaNex.Helpers;
using SQLite;

namespace ValtaNex.Models
{
    public class Recipe : IGroupItem, IBookmarkable
    {
        [PrimaryKey]
        public int ID { get; set; }

        public string Title { get; set; }

        public string Availability { get; set; }

        public string TeaserImage { get; set; }

        public string CookingTime { get; set; }

        public string Persons { get; set; }

        public async Task<List<Content>> Contents()
        {
           return await Database.Instance.GetContentByRecipe(ID);
        }

        /// <summary>
        /// Must stay "Recipe" to match Bookmark.GetBookmarkType.
        /// </summary>
        public string BookmarkType() {
            return "Recipe";
        }

        public int BookmarkId() {
            return ID;
        }
    }
}
