/*
 * Carries one news entry, an integer id plus six strings, and turns it into bytes and back through
 * BinaryStream. serialize writes id first, then type, title, content, imgdata, clickurl and
 * imgtype, and deserialize reads them in that exact order, so adding or moving a field means
 * changing both methods together. The last three strings start as empty or "0", while type, title
 * and content start as null.
 */
using System;
using MyBus.Common;

namespace MyBus.Models
{
    /// <summary>
    /// 新闻信息
    /// </summary>
    public class NewsItem : ISendContent
    {
        private int id;
        private String type;
        private String title;
        private String content;
        private string imgdata = "";
        private string clickurl = "";
        private string imgtype = "0";

        /// <summary>
        /// Errors during writing are discarded, and whatever the stream holds is returned.
        /// </summary>
        public byte[] serialize()
        {
            BinaryStream dataOutput = new BinaryStream();
            try
            {
                dataOutput.writeInt(id);
                dataOutput.writeUTF(type);
                dataOutput.writeUTF(title);
                dataOutput.writeUTF(content);
                dataOutput.writeUTF(imgdata);
                dataOutput.writeUTF(clickurl);
                dataOutput.writeUTF(imgtype);
                dataOutput.close();
            }
            catch (Exception e)
            {
            }
            return dataOutput.toBytes();
        }

        /// <summary>
        /// A failure partway through leaves the later fields at their defaults; for example, if the
        /// data ends after title, content stays null and imgtype stays "0".
        /// </summary>
        public static NewsItem deserialize(byte[] data)
        {
            NewsItem lineQueryParam = new NewsItem();
            BinaryStream dataInput = new BinaryStream(data);
            try
            {
                lineQueryParam.setId(dataInput.readInt());
                lineQueryParam.setType(dataInput.readUTF());
                lineQueryParam.setTitle(dataInput.readUTF());
                lineQueryParam.setContent(dataInput.readUTF());
                lineQueryParam.setImgdata(dataInput.readUTF());
                lineQueryParam.setClickurl(dataInput.readUTF());
                lineQueryParam.setImgtype(dataInput.readUTF());
                dataInput.close();
            }
            catch (Exception e)
            {
            }
            return lineQueryParam;
        }

        public String getImgdata()
        {
            return imgdata;
        }

        public void setImgdata(String imgdata)
        {
            this.imgdata = imgdata;
        }

        public String getClickurl()
        {
            return clickurl;
        }

        public void setClickurl(String clickurl)
        {
            this.clickurl = clickurl;
        }

        public String getImgtype()
        {
            return imgtype;
        }

        public void setImgtype(String imgtype)
        {
            this.imgtype = imgtype;
        }

        public String getContent()
        {
            return content;
        }

        public void setContent(String content)
        {
            this.content = content;
        }
        public int getId()
        {
            return id;
        }

        public void setId(int id)
        {
            this.id = id;
        }
        public String getType()
        {
            return type;
        }

        public void setType(String type)
        {
            this.type = type;
        }

        public String getTitle()
        {
            return title;
        }

        public void setTitle(String title)
        {
            this.title = title;
        }
    }
}
