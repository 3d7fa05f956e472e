/*
 * SQLite row for a featured item: its display title, subtitle and teaser image, plus a Type text
 * and a numeric TypeId.
 */
using System;
using SQLite;

namespace ValtaNex.Models
{
    public class FeaturedContent
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Title { get; set; }

        public string SubTitle { get; set; }

        public string Type { get; set; }

        public string Teaser_Image { get; set; }

        public int TypeId { get; set; }
    }
}
