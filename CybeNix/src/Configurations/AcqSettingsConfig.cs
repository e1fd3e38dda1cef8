using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using CybeNix.Acquisition;
using System.Drawing;
using CybeNix.Configurations;

namespace CybeNix.Configurations
{
    /// <summary>
    /// Класс настроек аквизиции. Сериализуемый в файл
    /// </summary>
    [Serializable]
    [DataContract]
    public class AcqSettingsConfig
    {

        /// <summary>
        /// Список настроек сигналов для разных бассейнов
        /// Первый элемент - всегда настройки по умолчанию
        /// Последующие элементы - пользовательские настройки
        /// </summary>
        [DataMember]
        private List<AcqSettings> acqSettingsList; // indexer provides access to it


        /// <summary>
        /// This and Saved property always return an instance of AcqSettingsConfig class.
        /// Modify this instance and call the Save method to persist your modifications
        /// </summary>
        private static AcqSettingsConfig Default
        {
            get
            {
                // Builds a new config on every call, holding only AcqSettings.Default. Nothing is
                // saved here.
                return new AcqSettingsConfig() { acqSettingsList = new List<AcqSettings>() { AcqSettings.Default } };
            }
        }


        /// <summary>
        /// This property always returns an instance of AcqSettingsConfig class.
        /// Modify this instance and call the Save method to persist your modifications        
        /// </summary>
        public static AcqSettingsConfig Saved
        {
            get
            {
                // A missing config or a null list is replaced by the default config and saved at
                // once, so callers always get a usable list.
                if (UserAcqSettings.Instance.acqSettingsConfig == null)
                {
                    UserAcqSettings.Instance.acqSettingsConfig = Default;
                    Save();
                }
                else if (UserAcqSettings.Instance.acqSettingsConfig.acqSettingsList == null)
                {
                    UserAcqSettings.Instance.acqSettingsConfig = Default;
                    Save();
                }
                else
                {
                    // This name check is exact and case-sensitive, while IndexOf ignores case. A
                    // missing default entry is put back at index 0, but that insertion is not
                    // saved here.
                    if (!UserAcqSettings.Instance.acqSettingsConfig.acqSettingsList.Any(es => es.Name == ConfigConstants.DEFAULT_NAME))
                        UserAcqSettings.Instance.acqSettingsConfig.acqSettingsList.Insert(0, AcqSettings.Default);
                }
                return UserAcqSettings.Instance.acqSettingsConfig;
            }
        }



        public AcqSettings this[String name]
        {
            get {
                // IndexOf returns -1 for an unknown name, so this throws
                // ArgumentOutOfRangeException.
                return acqSettingsList[IndexOf(name)];
            }
            set {
                // The value is renamed to the key first, so the stored entry's name always matches
                // the key. Replacing an entry saves here; a new name goes through Add, which also
                // saves.
                value.Name = name;
                int n = IndexOf(name);
                if (n != -1)
                {
                    acqSettingsList[n] = value;
                    Save();
                }
                else
                    this.Add(value);
            }
        }


        public AcqSettings this[int idx]
        {
            get
            {
                return acqSettingsList[idx];
            }
        }


        public int Count
        {
            get { return acqSettingsList.Count; }
        }


        public IEnumerable<String> ExistingNames
        {
            get
            {
                return acqSettingsList.Select(e => e.Name);
            }
        }


        public IEnumerable<Color> ExistingColors
        {
            get { return acqSettingsList.Select(e => e.Color); }
        }


        /// <summary>
        /// Adds the acqSettings to the acqsettings list. Throws an exception if the name already exists
        /// </summary>
        public void Add(AcqSettings acqSettings)
        {
            // Names are compared with IndexOf, which ignores case, so "Alpha" and "alpha" count as
            // duplicates.
            if (Exist(acqSettings.Name))
                throw new ArgumentException("An acquisition settings configuration with the specified name already exists.");

            acqSettingsList.Add(acqSettings);
            UserAcqSettings.Instance.Save();
        }


        /// <summary>
        /// Removes the acq settings from the list
        /// </summary>
        public void Remove(AcqSettings acqSettings)
        {
            this.Remove(acqSettings.Name);
        }


        /// <summary>
        /// Removes the acq settings from the list
        /// </summary>
        public void Remove(String name)
        {
            int foundIndex = IndexOf(name);
            // Removing an unknown name does nothing and saves nothing. The default entry can also
            // be removed; Saved puts it back at index 0 on its next read.
            if (foundIndex != -1)
            {
                acqSettingsList.RemoveAt(foundIndex);

                UserAcqSettings.Instance.Save();
            }
        }


        /// <summary>
        /// Removes the acq settings from the list
        /// </summary>
        public void RemoveAt(int index)
        {
            acqSettingsList.RemoveAt(index);
            UserAcqSettings.Instance.Save();
        }


        /// <summary>
        /// Sets the singleton current config restoring the default configuration.
        /// </summary>
        public void RestoreDefault()
        {
            // This replaces the singleton's config object. Any reference still held to the old
            // config no longer matches what Saved returns.
            UserAcqSettings.Instance.acqSettingsConfig = Default;
            UserAcqSettings.Instance.Save();
        }


        /// <summary>
        /// Forwards the method to the list find index
        /// </summary>
        public int FindIndex(Predicate<AcqSettings> match)
        {
            return acqSettingsList.FindIndex(match);
        }


        public void ChangeColor(String name, Color color)
        {
            int foundIndex = IndexOf(name);
            if (foundIndex == -1)
            {
                throw new ArgumentException("No acquisition settings configuration has the given name");
            }

            acqSettingsList[foundIndex].Color = color;
            UserAcqSettings.Instance.Save();            
        }


        public void ChangeColor(int index, Color color)
        {
            acqSettingsList[index].Color = color;
            UserAcqSettings.Instance.Save();
        }


        /// <summary>
        /// Find index by name
        /// </summary>
        /// <param name="name">name entry to find</param>
        /// <returns>-1 if not found</returns>
        public int FindIndex(string name)
        {
            return IndexOf(name);
        }


        public int IndexOf(String name)
        {
            return acqSettingsList.FindIndex(es => es.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
        }


        public int IndexOf(AcqSettings acqSettings, bool checkOnlySettings)
        {
            return acqSettingsList.FindIndex(es => es.Equals(acqSettings, checkOnlySettings));
        }


        public bool Exist(String name)
        {
            return IndexOf(name) != -1;
        }


        public bool Exist(AcqSettings acqSettings, bool checkOnlySettings)
        {
            return IndexOf(acqSettings, checkOnlySettings) != -1;
        }


        public bool Exist(Color color)
        {
            return acqSettingsList.Exists(e => e.Color == color);
        }


        /// <summary>
        /// Persists the user settings
        /// </summary>
        private static void Save()
        {
            UserAcqSettings.Instance.Save();
        }
    }
}
