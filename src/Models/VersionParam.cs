/*
 * Carries four strings, a user phone, a password and two version strings, as sendable content, and
 * converts them to and from bytes through BinaryStream. serialize writes them as UTF strings in
 * field order, and deserialize reads them back in that same order into a new instance. The other
 * members are plain accessors.
 */
using System;
using MyBus.Common;


namespace MyBus.Models
{
    public class VersionParam : ISendContent
    {
        private string userphone = "";
        private string password = "";
        private string androidVersion = "";
        private string stationVersion = "";
     

        /// <summary>
        /// The write order is userphone, password, androidVersion, stationVersion, and deserialize
        /// must read in that order. Exceptions are dropped, and toBytes still runs afterwards.
        /// </summary>
        public byte[] serialize()
        {
            BinaryStream bs = new BinaryStream();
            try
            {
                bs.writeUTF(userphone);
                bs.writeUTF(password);
                bs.writeUTF(androidVersion);
                bs.writeUTF(stationVersion);
                bs.close();

            }
            catch (System.Exception e)
            {

            }
            return bs.toBytes();
        }
        /// <summary>
        /// A read that throws is dropped. Fields reached before it keep their read values and the
        /// rest stay empty strings, so short data yields a partly filled object instead of an
        /// error.
        /// </summary>
        public static VersionParam deserialize(byte[] data)
        {
            VersionParam versionparam = new VersionParam();
            BinaryStream bs = new BinaryStream(data);
            try
            {
                versionparam.userphone = bs.readUTF();
                versionparam.password = bs.readUTF();
                versionparam.androidVersion = bs.readUTF();
                versionparam.stationVersion = bs.readUTF();
                bs.close();

            }
            catch (System.Exception e)
            {
               

            }

            return versionparam;
        }
        public string getAndroidVersion()
        {
            return androidVersion;
        }
        public void setAndroidVersion(string androidVersion)
        {
            this.androidVersion = androidVersion;
        }
       
        public string getPassword()
        {
            return password;
        }
        public void setPassword(string password)
        {
            this.password = password;
        }
        public string getUserphone()
        {
            return userphone;
        }
        public void setUserphone(string userphone)
        {
            this.userphone = userphone;
        }
        public string getStationVersion()
        {
            return stationVersion;
        }
        public void setStationVersion(string stationVersion)
        {
            this.stationVersion = stationVersion;
        }
   
      

       
    }
}
