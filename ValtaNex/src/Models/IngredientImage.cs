/*
 * Image row for an ingredient, keyed by the indexed IngredientId, holding its Url and
 * PhotoDistance as text.
 */
using SQLite;

namespace ValtaNex.Models
{
    public class IngredientImage
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        [Indexed]
        public int IngredientId { get; set; }


        public string Url { get; set; }


        public string PhotoDistance { get; set; }
    }
}
