/*
 * SQLite row of guide text that belongs to the ingredient given by IngredientId.
 */
using SQLite;

namespace ValtaNex.Models
{
    public class Guide
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Text { get; set; }

        public int IngredientId { get; set; }
    }
}
