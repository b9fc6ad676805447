/*
 * Holds window position, window size and two user values, and saves or loads them as XML in the
 * app data folder. The constructor fills in defaults through Init. Load replaces
 * App.Current.Config with a newly deserialized object rather than filling in this one, while Save
 * writes this instance.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace ExcelComp.Models
{
    public class Config
    {
        /// <summary>
        /// A readonly field, so XmlSerializer skips it; the stored value reaches the file through
        /// Version.
        /// </summary>
        public readonly string LatestVersion = "1.0";

        public Config()
        {
            Init();
        }

        public bool ValueBool { get; set; }
        public string ValueString { get; set; }
        public int MainWindowLeft { get; set; }
        public int MainWindowTop { get; set; }
        public int MainWindowWidth { get; set; }
        public int MainWindowHeight { get; set; }

        /// <summary>
        /// Folder and Path have getters only, so they are not written to the XML.
        /// </summary>
        public string Folder
        {
            get
            {
                return App.Current.AppDataFolder;
            }
        }

        public string Path
        {
            get
            {
                return string.Format("{0}\\Config.xml", Folder);
            }
        }

        public string Version { get; set; }

        public void Init()
        {
            Version = LatestVersion;

            MainWindowLeft = 100;
            MainWindowTop = 100;
            MainWindowWidth = 500;
            MainWindowHeight = 500;
            ValueBool = true;
        }

        public void Load()
        {
            // A missing file makes File.OpenRead throw, and a zero-length file throws
            // ConfigFileEmptyException instead of a serializer error. The serializer builds its
            // Config through the constructor, so any element absent from the file keeps its Init
            // default.
            using (FileStream stream = File.OpenRead(Path))
            {
                if (stream.Length == 0)
                {
                    throw new ConfigFileEmptyException();
                }

                XmlSerializer serializer = new XmlSerializer(typeof(Config));

                App.Current.Config = (Config)serializer.Deserialize(stream);
            }
        }

        public void Save()
        {
            Version = LatestVersion;

            // Creates the folder if needed so the first save succeeds; FileMode.Create then
            // replaces any earlier file.
            Directory.CreateDirectory(Folder);

            XmlSerializer serializer = new XmlSerializer(typeof(Config));
            using (FileStream stream = new FileStream(Path, FileMode.Create))
            {
                serializer.Serialize(stream, this);
            }
        }
    }

    public class ConfigFileEmptyException : Exception
    {
        public ConfigFileEmptyException()
            : base()
        {
        }
    }
}
