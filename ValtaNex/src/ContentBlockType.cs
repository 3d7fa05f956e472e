namespace ValtaNex
{
    /// <summary>
    /// The content data's type strings map to these values (Content.GetContentBlockType);
    /// unrecognized ones map to Unknown. The numbers are the list's view types.
    /// </summary>
    public enum ContentBlockType
    {
        Unknown = 0,
        Image = 1,
        Section = 2,
        Headline = 3,
        Italic = 4,
        Bold = 5,
        Bullet = 6,
        Text = 7,
        RecipeMethod = 8,
        RecipeIngredients = 9,
        Ingredient = 10,
        Season = 11,
        LinkButton = 12,
        Warning = 13
    }
}
