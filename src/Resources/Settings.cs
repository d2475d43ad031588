/*
 * Maps key and value rows for LINQ to SQL with a database-generated ID; the mapping does not make
 * Key unique.
 */
using System.Data.Linq.Mapping;

namespace MyBus.Resources
{
    [Table]
    public class Settings
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int ID { get; set; }

        [Column]
        public string Key { get; set; }

        [Column]
        public string Value { get; set; }
    }
}
