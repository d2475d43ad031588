/*
 * Turns an advice's source type and two strings into bytes and back. serialize writes an int and
 * then two UTF strings, and deserialize reads them in the same order, so the two methods must
 * change together.
 */
using System;
using MyBus.Common;

namespace MyBus.Models
{
    public class Advice : ISendContent
    {
        /// <summary>
        /// Defaults to 6 and keeps that value unless setFrom_type or deserialize replaces it.
        /// </summary>
        private int from_type=6;
        private string advice_type = "";
        private string content = "";
        public byte[] serialize()
        {
            BinaryStream resultBytes = new BinaryStream();
            try
            {

                resultBytes.writeInt(from_type);
                resultBytes.writeUTF(advice_type);
                resultBytes.writeUTF(content);
                resultBytes.close();

            }
            catch (System.Exception e)
            {
            }

            // Any write exception is swallowed, so the returned bytes hold only the fields written
            // before the failure.
            return resultBytes.toBytes();
        }

        public static Advice deserialize(Byte[] data)
        {
            Advice resultadv = new Advice();
            BinaryStream resultBytes = new BinaryStream(data);
            try
            {
                resultadv.setFrom_type(resultBytes.readInt());
                resultadv.setAdvice_type(resultBytes.readUTF());
                resultadv.setContent(resultBytes.readUTF());
                resultBytes.close();
            }
            catch (Exception e)
            {
            }
            // If reading fails part way, the fields already read are kept and the rest keep their
            // defaults, so malformed input yields an object rather than an error.
            return resultadv;
        }

        public string getContent()
        {
            return content;
        }

        public void setContent(string content)
        {
            this.content = content;
        }

        public int getFrom_type()
        {
            return this.from_type;
        }

        public void setFrom_type(int from_type)
        {
            this.from_type = from_type;
        }

        public string getAdvice_type()
        {
            return advice_type;
        }

        public void setAdvice_type(string advice_type)
        {
            this.advice_type = advice_type;
        }
    }
}
