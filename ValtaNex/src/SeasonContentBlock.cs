using ValtaNex.Models;

namespace ValtaNex
{
    /// <summary>
    /// A content row that heads a month. It always reports the Season type.
    /// </summary>
    public class SeasonContentBlock : IContentBlock
    {
        public Season Season { get; set; }

        public SeasonContentBlock(Season season)
        {
            Season = season;
        }

        public ContentBlockType GetContentBlockType()
        {
            return ContentBlockType.Season;
        }
    }
}
