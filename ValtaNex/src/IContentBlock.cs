/*
 * Implemented by content items that report their ContentBlockType, which is also their list view
 * type.
 */
namespace ValtaNex
{
    public interface IContentBlock
    {
        ContentBlockType GetContentBlockType();
    }
}
