/*
 * Content block holding one warning text; through IContentBlock it reports its kind as
 * ContentBlockType.Warning.
 */
namespace ValtaNex
{
    public class WarningContentBlock : IContentBlock
    {
        public string Warning { get; set; }

        public WarningContentBlock(string warning)
        {
            Warning = warning;
        }

        public ContentBlockType GetContentBlockType()
        {
            return ContentBlockType.Warning;
        }
    }
}
