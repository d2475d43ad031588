/*
 * Maps a saved pair of begin and end station names to a LINQ to SQL table row.
 */
using System.Data.Linq.Mapping;

namespace MyBus.Resources
{
    [Table]
    public class ZZSearchCollection
    {
        /// <summary>
        /// The database generates the key and copies it back into ID when the row is inserted.
        /// </summary>
        [Column( 
            IsPrimaryKey = true
            , IsDbGenerated = true
            , DbType = "INT NOT NULL Identity"
            , CanBeNull = false
            , AutoSync = AutoSync.OnInsert
            )]
        public int ID { get; set; }//序号

        [Column]
        public string BeginStation { get; set; }//起始站

        [Column]
        public string EndStation { get; set; }//终点站
    }
}
