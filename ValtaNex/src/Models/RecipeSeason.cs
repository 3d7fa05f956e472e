/*
 * Join row tying a recipe to a SeasonId; RecipeId is indexed, SeasonId is not.
 */
using SQLite;

namespace ValtaNex.Models
{
    public class RecipeSeason
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        [Indexed]
        public int RecipeId { get; set; }


        public int SeasonId { get; set; }
    }
}
