/*
 * Contract for objects that can be bookmarked, identified by a type string and an integer ID.
 */
namespace ValtaNex
{
    public interface IBookmarkable
    {
        string BookmarkType();

        int BookmarkId();
    }
}
