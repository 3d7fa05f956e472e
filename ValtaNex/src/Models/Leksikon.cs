/*
 * Holds one Leksikon row with a Title, a Category and an ID that is not auto-incremented; Contents
 * loads its content rows through Database.Instance.
 */
using System;
using System.Collections.Generic;
using ValtaNex.Helpers;
using SQLite;

namespace ValtaNex.Models
{
    public class Leksikon : IGroupItem
    {
        [PrimaryKey]
        public int ID { get; set; }

        public string Title { get; set; }

        public string Category { get; set; }

        public async System.Threading.Tasks.Task<List<Content>> Contents() {
            return await Database.Instance.GetContentByLeksikon (ID);
        }
    }
}
