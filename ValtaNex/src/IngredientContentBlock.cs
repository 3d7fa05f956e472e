using ValtaNex.Models;

namespace ValtaNex
{
    /// <summary>
    /// A content row that shows an ingredient, optionally under its season header. It always
    /// reports the Ingredient type.
    /// </summary>
    public class IngredientContentBlock : IContentBlock
    {
        public Ingredient Ingredient { get; set; }

        public bool ShowHeader { get; set; }

        public IngredientContentBlock(Ingredient ingredient, bool showHeader)
        {
            Ingredient = ingredient;
            ShowHeader = showHeader;
        }

        public ContentBlockType GetContentBlockType()
        {
            return ContentBlockType.Ingredient;
        }
    }
}
