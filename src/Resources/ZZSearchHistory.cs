/*
 * LINQ to SQL table of search history rows holding begin and end stations and a date kept as a
 * string, keyed by a database-generated ID.
 */
using System.Data.Linq.Mapping;

namespace MyBus.Resources
{
    [Table]
    public class ZZSearchHistory
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int ID { get; set; }

        [Column]
        public string BeginStation { get; set; }
        [Column]
        public string EndStation { get; set; }
        [Column]
        public string Date { get; set; }
    }
}
