/*
 * Holds one RenvezaPlace row with a Biotope number, and loads its images, audio and content
 * through Database.Instance keyed by ID.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;

namespace ValtaNex.Models
{
    public class RenvezaPlace
    {
        [PrimaryKey]
        public int ID { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public int Biotope { get; set; }

        /// <summary>
        /// Leaves ID at 0 because ID is not auto-incremented, so ID must be set before saving or
        /// before the lookups below can match anything.
        /// </summary>
        public static RenvezaPlace Create(string title, string description, int biotope)
        {
            return new RenvezaPlace { Title = title, Description = description, Biotope = biotope };
        }

        public async Task<List<RenvezaPlaceImage>> Images()
        {
            return await Database.Instance.GetSankPlaceImages(ID);
        }

        public async Task<List<RenvezaPlaceAudio>> Audio()
        {
            return await Database.Instance.GetSankPlaceAudio(ID);
        }

        public async Task<List<Content>> Contents()
        {
            return await Database.Instance.GetContentByRenvezaPlace(ID);
        }
    }
}
