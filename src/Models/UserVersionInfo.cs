/*
 * Holds the user's registration and trial status, the server version, the download address, an
 * update message, a station version and a vector of online stations, and converts them to and from
 * bytes. serialize writes the eight scalar fields as ints and UTF strings, then the station vector
 * behind a length prefix. deserialize reads them in the same order, so adding a field means
 * changing both methods at the same position. The getters and setters only read and assign fields.
 */
using MyBus.Common;
using System;

namespace MyBus.Models
{
    public class UserVersionInfo : ISendContent
    {
        /*To reflect user information. 0 for not registered user, 1 for registered but unpaid user, 2 for registered and 
         * paid user, 3 for registered but paid expired user.*/
        private int _UserValidationFlag = 0;         

        private string _UserName = "";

        //0 for not trial, 1 for customer in trial
        private int _TrialFlag = 0;    

        //To reflect software version. 0 for not latest version, 1 for latest version.
        private int _VersionValidationFlag = 0;       

        //To display the version presently.
        private string _ServerVersion = "";        
        
        //To access Software Download site.
        private string _DownLoadAddress = "";

        //This is for update_message
        private string _updateMessage = "";

        //This is for StationVersion
        private string _stationVersion = "";

        /// <summary>
        /// Starts as an empty vector, so serialize has a station block to write when no stations
        /// were set.
        /// </summary>
        private OnlineStationVector _stations = new OnlineStationVector();
        
        /// <summary>
        /// Fills six fields; the update message and station version stay empty, and the station
        /// vector stays empty.
        /// </summary>
        public UserVersionInfo(int UserValidationFlag,
                                string UserName,
                                int TrialFlag,
                                int VersionValidationFlag,
                                string ServerVersion,
                                string DownLoadAddress)
        {
            _UserValidationFlag=UserValidationFlag;             
            _UserName = UserName;                              
            _TrialFlag = TrialFlag;                            
            _VersionValidationFlag = VersionValidationFlag;      
            _ServerVersion = ServerVersion;                       
            _DownLoadAddress = DownLoadAddress;               

        }

        /// <summary>
        /// Used by deserialize, which then assigns fields directly; each field keeps its
        /// initializer until it is read.
        /// </summary>
        public UserVersionInfo()
        {
        }
        public byte[] serialize()
        {
            BinaryStream resultBytes = new BinaryStream();

           
            try
            {
                resultBytes.writeInt(_UserValidationFlag);
                resultBytes.writeUTF(_UserName);
                resultBytes.writeInt(_TrialFlag);
                resultBytes.writeInt(_VersionValidationFlag);
                resultBytes.writeUTF(_ServerVersion);
                resultBytes.writeUTF(_DownLoadAddress);
                resultBytes.writeUTF(_updateMessage);
                resultBytes.writeUTF(_stationVersion);
                // The station bytes are prefixed by their length so deserialize knows where the
                // block ends; the vector is serialized once for each of these two writes.
                resultBytes.writeInt(_stations.serialize().Length);
                resultBytes.writeBytes(_stations.serialize());
                resultBytes.close();
            }
            catch (Exception e)
            {

            }

            return resultBytes.toBytes();
        }

        static public UserVersionInfo deserialize(Byte[] data)
        { 

            UserVersionInfo resultMessage = new UserVersionInfo();
            BinaryStream inputContent = new BinaryStream(data);
            try
            {
                resultMessage._UserValidationFlag = inputContent.readInt();
                resultMessage._UserName = inputContent.readUTF();
                resultMessage._TrialFlag = inputContent.readInt();
                resultMessage._VersionValidationFlag = inputContent.readInt();
                resultMessage._ServerVersion = inputContent.readUTF();
                resultMessage._DownLoadAddress = inputContent.readUTF();
                resultMessage._updateMessage = inputContent.readUTF();
                resultMessage._stationVersion = inputContent.readUTF();

                // A prefix outside 0 to the full input length throws before allocation; the
                // exception is swallowed below, so _stations keeps its empty initial vector.
                int length=inputContent.readInt();
                if (length < 0 || length > data.Length)
                {
                    throw new ArgumentOutOfRangeException("length");
                }
                byte[] stationdata=new byte[length];
                stationdata=inputContent.readBytes(length);
                resultMessage._stations = OnlineStationVector.deserialize(stationdata);

                inputContent.close();
            }

            catch (Exception e)
            {

            }
        // On a read failure, the fields read so far keep their values and later ones keep their
        // defaults; for example, input that ends after the user name gives that name with flags of
        // 0 and empty strings.
        return resultMessage;
        }

        public int get_UserValidationFlag()
        {
            return _UserValidationFlag;
        }

        public string get_UserName()
        {
            return _UserName;
        }

        public int get_TrialFlag()
        {
            return _TrialFlag;
        }

        public int get_VersionValidationFlag()
        {
            return _VersionValidationFlag;
        }

        public string get_ServerVersion()
        {
            return _ServerVersion;
        }

        public string get_DownLoadAddress()
        {
            return _DownLoadAddress; 
        }

        /// <summary>
        /// Setters store values without checks, so flags outside the documented ranges are
        /// serialized as given.
        /// </summary>
        public void set_UserValidationFlag(int UserValidationFlag)
        {
            _UserValidationFlag = UserValidationFlag;
        }

        public void set_UserName(string UserName)
        {
            _UserName = UserName;
        }

        public void set_TrialFlag(int TrialFlag)
        {
            _TrialFlag = TrialFlag;
        }

        public void set_VersionValidationFlag(int VersionValidationFlag)
        {
            _VersionValidationFlag = VersionValidationFlag;
        }

        public void set_ServerVersion(string ServerVersion)
        {
            _ServerVersion = ServerVersion;
        }

        public void set_DownLoadAddress(string DownLoadAddress)
        {
            _DownLoadAddress = DownLoadAddress;
        }

        public string get_UpdateMessage()
        {
            return _updateMessage;
        }

        /// <summary>
        /// The update message and station version have no constructor parameter, so they are set
        /// only by these setters or by deserialize.
        /// </summary>
        public void set_UpdateMessage(string _updateMessage)
        {
            this._updateMessage = _updateMessage;
        }

        public string getStationVersion()
        {
            return _stationVersion;
        }

        public void setStationVersion(string _stationVersion)
        {
            this._stationVersion = _stationVersion;
        }

        public OnlineStationVector getStations()
        {
            return _stations;
        }

        public void setStations(OnlineStationVector _stations)
        {
            this._stations = _stations;
        }
    }
}
