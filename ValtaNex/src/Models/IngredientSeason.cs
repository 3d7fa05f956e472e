/*
 * Join row tying an ingredient to a SeasonId, which Ingredient treats as a month number from 1 to
 * 12.
 */
using SQLite;

namespace ValtaNex.Models
{
    public class IngredientSeason
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        [Indexed]
        public int IngredientId { get; set; }


        public int SeasonId { get; set; }
    }
}
