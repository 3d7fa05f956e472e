/*
 * Join row linking an ingredient to a content item under a tab name; IngredientID is indexed.
 */
using SQLite;

namespace ValtaNex.Models
{
    public class IngredientContent
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        [Indexed]
        public int IngredientID { get; set; }

        public int ContentID { get; set; }

        public string Tab { get; set; }
    }
}
