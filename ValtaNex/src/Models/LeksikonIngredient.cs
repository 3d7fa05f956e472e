/*
 * Join row linking a Leksikon entry to an ingredient; LeksikonId is indexed, IngredientId is not.
 */
using SQLite;

namespace ValtaNex.Models
{
    public class LeksikonIngredient
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        [Indexed]
        public int LeksikonId { get; set; }


        public int IngredientId { get; set; }
    }
}
