/*
 * Stores one URL per row; the URL is the primary key, so each appears once.
 */
using SQLite;

namespace ValtaNex.Models
{
    public class RemoteContent
    {
        [PrimaryKey]
        public string URL { get; set; }
    }
}
