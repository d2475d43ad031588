/*
 * LINQ to SQL table of saved line searches: begin and end station, line, waiting station and
 * direction. Each row is keyed by an integer ID that the database generates and copies back to the
 * object on insert.
 */
using System.Data.Linq.Mapping;

namespace MyBus.Resources
{
    [Table]
    public class XLSearchCollection
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int ID { get; set; }

        [Column]
        public string BeginStation { get; set; }
        [Column]
        public string EndStation { get; set; }
        [Column]
        public string BusLine { get; set; }
        [Column]
        public string WaitStation { get; set; }
        [Column]
        public string UpperOrDown { get; set; }
    }
   
}
