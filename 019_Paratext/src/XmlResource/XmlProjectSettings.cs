using System.IO;
using System;
using System.Xml.Serialization;
using PtxUtils;

namespace Paratext.XmlResource 
{
    public class XmlProjectSettings
    {
        private const string fileName = "XmlProjectSettings.xml";
        protected XmlProjectSettingsData data;

        /**
             * isData is used to avoid a duplicate filename for the login of the Live Text plugin that has the same path as
             * the standard project data. This Login class would then read a Live Text credential file as though it were a standard project setting file.
             * Setting isData to false will enable reading from this file path instead.
             */
        public XmlProjectSettings(string file, bool isData = true)
        {
            // When isData is true the argument is the XML text itself; otherwise it is a folder
            // holding XmlProjectSettings.xml.
            if (isData)
            {
                LoadData(file);
            }
            else
            {
                Load(file);
            }
        }

        public XmlProjectSettingsData Data => data;
        public static string FileName => fileName;

        private void Load(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                // An empty path leaves Data null, unlike a failed read.
                return;
            }
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(XmlProjectSettingsData));

                using (StreamReader reader = new StreamReader(filePath + @"\" + XmlProjectSettings.FileName))
                {
                    this.data = (XmlProjectSettingsData)serializer.Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError("Error loading XmlProjectSettings file: " + e.Message);
            }
            // A missing or unreadable file leaves default settings instead of null.
            if (this.data == null)
            {
                this.data = new XmlProjectSettingsData();
            }
        }

        private void LoadData(string settingsData)
        {
            // Empty text leaves Data null. Malformed XML is not caught here, so the exception
            // reaches the caller.
            if (string.IsNullOrWhiteSpace(settingsData))
            {
                return;
            }

            XmlSerializer serializer = new XmlSerializer(typeof(XmlProjectSettingsData));
            using (StringReader stringReader = new StringReader(settingsData))
            {
                this.data = (XmlProjectSettingsData)serializer.Deserialize(stringReader);
            }
        }
    }
}
