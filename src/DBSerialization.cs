/*
 * Keeps a list of city entries and saves it to, or loads it from, an XML file through an
 * XmlSerializer for List<CityDBEntry>. Both methods catch any error, show it in a message box and
 * return false instead of throwing, so callers only need to check the bool.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;

namespace HTCWeatherMaster
{
    [XmlRoot("CityDatabase")]
    class DBSerialization
    {
        public List<CityDBEntry> Cities;

        public DBSerialization()
        {
            // Starts empty, so Cities is not null before the first load.
            Cities = new List<CityDBEntry>();
        }

        public bool SaveToFile(String FileName)
        {
            try
            {
                // StreamWriter creates the file or overwrites one that already exists.
                using (TextWriter writer = new StreamWriter(FileName))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<CityDBEntry>));
                    serializer.Serialize(writer, Cities );
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error trying to save " + FileName + " : " + e.ToString());
                return false;
            }

            return true;
        } // SaveToFile

        public bool LoadFromFile(String Filename)
        {
            if (!File.Exists(Filename))
            {
                MessageBox.Show(Filename + " does not exist!");
                return false;
            }

            try
            {
                using (TextReader reader = new StreamReader(Filename))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<CityDBEntry>));
                    // Cities is replaced only after Deserialize returns, so a failed load leaves
                    // the previous list in place.
                    Cities = (List<CityDBEntry>)serializer.Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error deserializing " + Filename + ": " + e.ToString());
                return false;
            }
            return true;
        }
    }
}
