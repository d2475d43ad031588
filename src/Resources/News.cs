/*
 * Maps a locally cached news item to a LINQ to SQL table. NewsPage fills this table from the
 * server reply and lists its rows.
 */
using System.Data.Linq.Mapping;

namespace MyBus.Resources
{
    [Table]
    public class News
    {
        /// <summary>
        /// ID is an identity column generated by the database and read back into the object on
        /// insert. It is separate from id_, which NewsPage fills from the server item's id.
        /// </summary>
        [Column(
        IsPrimaryKey = true
        , IsDbGenerated = true
        , DbType = "INT NOT NULL Identity"
        , CanBeNull = false
        , AutoSync = AutoSync.OnInsert
        )]
        public int ID { get; set; }
        [Column]
        public int id_ { get; set; }
        [Column]
        public string type { get; set; }
        [Column]
        public string title { get; set; }
        [Column]
        public string content { get; set; }
        [Column]
        public string imgdata { get; set; }
        [Column]
        public string clickurl { get; set; }
        [Column]
        public string imgtype{ get; set; }
    }
}
