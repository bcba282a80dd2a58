/*
 * Keeps named string settings in a list that is read from and written to userSettings.xml under
 * UIHelper.SettingsPath, as XML made by XmlSerializer. LifelongSerializer turns objects into XML
 * text and back. UserSettings uses it in Load to replace its contents with the file's entries, and
 * in Save to write the whole list out. Load must run before any lookup, or GetSetting and
 * SetSetting start from an empty list, and each change they make rewrites the file at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Lifelong.Silverlight.UI;

namespace LifelongWpf.Classes {
    /// <summary>
    /// Public fields and a parameterless constructor are what XmlSerializer needs to write and read
    /// each entry; UserSettings keeps its own parameterless constructor for the same reason.
    /// </summary>
    public class UserSetting {
        public string SettingName;
        public string SettingValue;

        public UserSetting() { }
    }

    public static class LifelongSerializer {
        /// <summary>
        /// Throws if the text is not XML for T. The string is encoded as UTF-8 before parsing.
        /// The character references that ToXml writes for control characters are read back as the
        /// characters they stand for.
        /// </summary>
        public static T ToObject<T>( this string xml ) {
            var serializer = new System.Xml.Serialization.XmlSerializer( typeof( T ) );
            using( var ms = new MemoryStream( Encoding.UTF8.GetBytes( xml ) ) ) {
                return (T) serializer.Deserialize( System.Xml.XmlReader.Create( ms, new System.Xml.XmlReaderSettings { CheckCharacters = false } ) );
            }
        }
        /// <summary>
        /// Serializes the runtime type of o, so a derived object is written with its own members,
        /// and any failure comes back as a placeholder string instead of an exception. o must not
        /// be null, since both the try and the catch call o.GetType().
        /// </summary>
        public static string ToXml( this Object o ) {
            try {
                using( var ms = new MemoryStream() ) {
                    var serializer = new System.Xml.Serialization.XmlSerializer( o.GetType() );
                    serializer.Serialize( ms, o );
                    ms.Position = 0;
                    using( var sr = new StreamReader( ms ) ) {
                        return sr.ReadToEnd();
                    }
                }
            }
            catch( Exception ) {
                return "<unserializable object " + o.GetType().Name + ">";
            }
        }
    }

    public class UserSettings : List<UserSetting> {
        public UserSettings(){ }

        /// <summary>
        /// Returns the value of the first entry with this name, so when names are duplicated the
        /// later entries are never read. A name that is not found is added with defaultValue and
        /// saved, so a lookup can write the file.
        /// </summary>
        public string GetSetting( string name, string defaultValue ) {
            foreach( var setting in this ) {
                if( setting.SettingName == name )
                    return setting.SettingValue;
            }
            var newSetting = new UserSetting();
            newSetting.SettingName = name;
            newSetting.SettingValue = defaultValue;
            Add(newSetting);
            Save();
            return defaultValue;
        }

        /// <summary>
        /// Changes the first entry with this name or appends a new one, and saves the whole list in
        /// either case.
        /// </summary>
        public void SetSetting( string name, string value ) {
            foreach( var setting in this ) {
                if( setting.SettingName == name ) {
                    setting.SettingValue = value;
                    Save();
                    return;
                }
            }
            var newSetting = new UserSetting();
            newSetting.SettingName = name;
            newSetting.SettingValue = value;
            Add(newSetting);
            Save();
        }

        /// <summary>
        /// A missing or empty file leaves the list empty. The list is cleared before parsing, so
        /// XML that ToObject rejects throws with the list already emptied.
        /// </summary>
        public void Load() {
            var settingsPath = UIHelper.SettingsPath + "userSettings.xml";
            var text = string.Empty;
            if( File.Exists( settingsPath ) ) {
                text = File.ReadAllText( settingsPath );
            }
            Clear();
            if( text.Length > 0 ) {
                var tempList = LifelongSerializer.ToObject<UserSettings>(text);
                foreach( var setting in tempList ) {
                    Add(setting);
                }
            }
        }

        public void Save() {
            var uiSerialized = this.ToXml();
            // A list that cannot be serialized gives ToXml's placeholder, which must not replace
            // the settings already in the file.
            if( uiSerialized.StartsWith( "<unserializable object " ) )
                return;
            // The file name is appended directly to SettingsPath, so the file lands inside that
            // folder only when the path ends with a separator.
            File.WriteAllText(UIHelper.SettingsPath + "userSettings.xml", uiSerialized);
        }

    }
}
