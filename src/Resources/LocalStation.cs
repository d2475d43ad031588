/*
 * Maps a station-name table for LINQ to SQL; the database generates ID and copies it back on
 * insert.
 */
using System.Data.Linq.Mapping;

namespace MyBus.Resources
{
    [Table]
    public class LocalStation
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int ID { get; set; }

        [Column]
        public string StationName { get; set; }

    }
}
