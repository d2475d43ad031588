/*
 * Supplies map tiles by formatting each tile's address from a server index, x, y and zoom level.
 */
using System;
using Microsoft.Phone.Controls.Maps;

namespace MyBus.Common
{
    public class MapAbcTileSource : TileSource
    { 
        public MapAbcTileSource()
            : base("http://mt{0}.google.cn/vt/lyrs=m@169000000&hl=zh-cn&x={1}&y={2}&z={3}&s=Gali")
        {
            //base() constructor work like Java's super()
        }

        public override Uri GetUri(int x, int y, int zoomLevel)
        {
            // The low bits of x and y pick a server from 0 to 3; for example x=3, y=4 gives 2.
            int serverNumber = (x & 1) << 1 | y & 1;

            return new Uri(string.Format(base.UriFormat, serverNumber, x, y, zoomLevel));
        }
    }
}
