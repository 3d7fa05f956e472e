/*
 * SQLite row for a user account with an auto-incremented ID and name, email and password text
 * columns.
 */
using SQLite;

namespace ValtaNex.Models
{
    public class User
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
