/*
 * Join row linking an ingredient to a recipe; only IngredientId is indexed.
 */
using SQLite;

namespace ValtaNex.Models
{
    public class RecipieIngredient
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        [Indexed]
        public int IngredientId { get; set; }


        public int RecipeId { get; set; }
    }
}
