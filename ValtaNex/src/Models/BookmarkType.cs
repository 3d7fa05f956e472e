/*
 * Kinds of bookmark target, with Unknown as the zero default.
 */
namespace ValtaNex.Models
{
    public enum BookmarkType
    {
        Unknown = 0,
        Ingredient = 1,
        Recipe = 2
    }
}
