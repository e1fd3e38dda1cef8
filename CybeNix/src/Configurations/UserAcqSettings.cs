using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.IO;

using CybeNix.Diagnostic;
using CybeNix.Common;
using CybeNix.Acquisition;
using System.Windows.Forms;

namespace CybeNix.Configurations
{
    /// <summary>
    /// Данный класс предназначен для сериализации пользовательских настроек аквизиции.
    /// </summary>
    [Serializable]
    [DataContract(Name = "UserAcqSettings")]
    public class UserAcqSettings : SerializableClass<UserAcqSettings>
    {
        [NonSerialized]
        private static UserAcqSettings userAcqSettings;

        [DataMember]
        public AcqSettingsConfig acqSettingsConfig;

        [DataMember]
        public AcqProtocolsConfig acqProtocolsConfig;

        public static UserAcqSettings Instance
        {
            get
            {
                // The instance is assigned before Load because LoadAcqSettings overwrites this
                // field with the deserialized object.
                if (userAcqSettings == null)
                {
                    userAcqSettings = new UserAcqSettings();
                    // load our properties
                    userAcqSettings.Load();
                }
                return userAcqSettings;
            }
        }

        /// <summary>
        /// Written as the first four bytes of the file. Reading takes the same path for every
        /// value.
        /// </summary>
        private int version = 101;
        // do not use public constructor to create instances, use
        // the singleton property - UserAcqSettings.Instance.
        // leave the constructor as private
        private UserAcqSettings()
        {
        }

        /// <summary>
        /// It deserializes this specific object
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        protected override UserAcqSettings DeSerializeFrom(String filename)
        {
            UserAcqSettings result;

            using (FileStream fs = System.IO.File.Open(filename, FileMode.Open))
            {
                // First we read the current version
                byte[] versionBytes = new byte[sizeof(int)];
                // File layout: a 4-byte int version, in machine byte order, followed by the
                // data-contract payload.
                fs.Read(versionBytes, 0, sizeof(int));
                int version = BitConverter.ToInt32(versionBytes, 0);
                //-------------------------------------------------               
                switch (version)
                {
                    case 100:
                        break;
                    default:     // we can always do a default. If the data is corrupt, the exceptions will take care of it
                        break;
                }
                result = DCDeSerializeFrom(fs);
            }//using
            return result;
        }

        /// <summary>
        /// It serializes this specific object
        /// </summary>
        /// <param name="filename"></param>
        protected override void SerializeTo(String filename)
        {
            using (MemoryStream mms = new MemoryStream())
            {
                using (FileStream fs = System.IO.File.Open(filename, FileMode.Create))
                {                    
                    // The payload is built in memory first and written after the version header.
                    DCSerializeTo(mms);
                    //-------------------------------------------------               
                    fs.Write(BitConverter.GetBytes(version), 0, sizeof(Int32));    // store the latest version in the file
                    fs.Write(mms.ToArray(), 0, (int)mms.Length);                // call the overriden method of the derived class
                }//using
            }
        }


        private void Load()
        {
            try
            {
                LoadAcqSettings();
            }
            catch (Exception ex)
            {
                // Any failure, including a missing or unreadable file, leaves this instance with
                // null fields. AcqSettingsConfig.Saved then fills in and saves the default.
                LoadDefault();
            }
        }

     
        public void LoadDefault()
        {
        }


        /// <summary>
        /// Load settings from filesystem
        /// </summary>
        private void LoadAcqSettings()
        {
            String filename = BWApp.UserAcqSettingsFilePath;

            if (File.Exists(filename))
            {
                UserAcqSettings userAcqSettingsTmp = this.DeSerializeFrom(filename);
                userAcqSettings = userAcqSettingsTmp;
            }
            else
                throw new Exception("Config file doesn't exist.");
        }


        /// <summary>
        /// Save settings to the filesystem
        /// </summary>
        public void Save()
        {
            String filename = BWApp.UserAcqSettingsFilePath;
            try
            {
                SerializeTo(filename);
            }
            catch (Exception ex)
            {
                // Save errors go to AppMessagesManager and are never thrown to callers.
                AppMessagesManager.Instance.AddException(ex);
            }
        }
    }
}
