using System;
using System.Text;
using System.Xml;
using System.Windows.Forms;

namespace FluxRevision
{
    /// <summary>
    /// Settings held in static fields. The defaults stand when the file is missing or a value is
    /// rejected.
    /// </summary>
    public static class XmlHandler {
        public static MODE interpolation_mode = MODE.flux;
        public static string path;
        public static int jpegW = 0;
        public static int jpegH = 0;
        public static string backgroundColor = "black";
        public static int num_discarded_points_start = 0;
        public static int num_discarded_points_end = 0;
        public static int minimum_number_of_points = 30;
        public static int chamber_area = 712;
        public static int chamber_volume = 6878;


        public static void BuildXML() {
            String settingsFile = Application.ExecutablePath;
            // The last three characters of the executable path are replaced, so "Flux.exe" becomes
            // "Flux.xml". This assumes a three-letter extension.
            settingsFile = settingsFile.Substring(0, settingsFile.Length - 3) + "xml";
            XmlTextWriter w = null;
            try {
                w = new XmlTextWriter(settingsFile, System.Text.Encoding.UTF8);
                w.Formatting = System.Xml.Formatting.Indented;
                w.Indentation = 6;
                // Write the XML declaration.
                w.Namespaces = false;
                w.WriteStartDocument();
                w.WriteStartElement("", "settings", "");
                w.WriteComment("possible values for computation_mode: flux, average");
                w.WriteStartElement("", "computation_mode", "");
                // The MODE name is written as is. ParseXML reads it back by case-insensitive
                // substring match.
                w.WriteString(interpolation_mode.ToString());
                w.WriteEndElement();
                w.WriteStartElement("", "path", "");
                w.WriteString(path);
                w.WriteEndElement();
                w.WriteStartElement("", "num_discarded_points_start", "");
                w.WriteString(num_discarded_points_start.ToString());
                w.WriteEndElement();
                w.WriteStartElement("", "num_discarded_points_end", "");
                w.WriteString(num_discarded_points_end.ToString());
                w.WriteEndElement();
                w.WriteStartElement("", "minimum_number_of_points", "");
                w.WriteString(minimum_number_of_points.ToString());
                w.WriteEndElement();
                w.WriteStartElement("", "chamber_area", "");
                w.WriteString(chamber_area.ToString());
                w.WriteEndElement();
                w.WriteStartElement("", "chamber_volume", "");
                w.WriteString(chamber_volume.ToString());
                w.WriteEndElement();
                w.WriteStartElement("", "jpeg_background_color", "");
                w.WriteString(backgroundColor);
                w.WriteEndElement();
                // width and height are nested under jpeg_resolution. The parser matches them by
                // local name at any depth.
                w.WriteStartElement("", "jpeg_resolution", "");
                w.WriteStartElement("", "width", "");
                w.WriteString(jpegW.ToString());
                w.WriteEndElement();
                w.WriteStartElement("", "height", "");
                w.WriteString(jpegH.ToString());
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
                w.Flush();
            }
            catch (Exception e) {
                MessageBox.Show(e.Message);
            }
            finally {
                if (w != null)
                    w.Close();
            }
        }

        /// <summary>
        /// Unknown elements are ignored. A missing or malformed file ends parsing silently and
        /// keeps whatever was read before the error.
        /// </summary>
        public static void ParseXML() {
            String settingsFile = Application.ExecutablePath;
            settingsFile = settingsFile.Substring(0, settingsFile.Length - 3) + "xml";
            XmlTextReader reader = null;
            try {
                // Load the reader with the settings file.
                reader = new XmlTextReader(settingsFile);
                // No DTD is processed and no external resource is resolved while reading.
                reader.DtdProcessing = DtdProcessing.Prohibit;
                reader.XmlResolver = null;
                while (reader.Read()) {
                    if (reader.NodeType == XmlNodeType.Element) {
                        if (reader.LocalName.Equals("path")) {
                            path = reader.ReadString();
                        }
                        if (reader.LocalName.Equals("computation_mode")) {
                            string mode = reader.ReadString();
                            // If both words appear, average wins because it is tested second.
                            mode = mode.ToLower().Trim();
                            if (mode.Contains("flux"))
                                interpolation_mode = MODE.flux;
                            if (mode.Contains("average"))
                                interpolation_mode = MODE.average;
                        }
                        if (reader.LocalName.Equals("jpeg_background_color")) {
                            try {
                                backgroundColor = reader.ReadString();
                            }
                            catch (Exception e) { }
                        }
                        if (reader.LocalName.Equals("num_discarded_points_start")) {
                            // An unparsable value leaves num at 0, which passes the check, so it
                            // resets the count to 0. A negative value keeps the previous one.
                            int num = 0;
                            try {
                                num = Int32.Parse(reader.ReadString());
                            }
                            catch (Exception e) { }
                            if (num >= 0)
                                num_discarded_points_start = num;

                        }
                        if (reader.LocalName.Equals("num_discarded_points_end")) {
                            int num = 0;
                            try {
                                num = Int32.Parse(reader.ReadString());
                            }
                            catch (Exception e) { }
                            if (num >= 0)
                                num_discarded_points_end = num;
                        }
                        if (reader.LocalName.Equals("minimum_number_of_points")) {
                            // Starting at -1 makes an unparsable value keep the previous minimum.
                            // 0 is accepted.
                            int num = -1;
                            try {
                                num = Int32.Parse(reader.ReadString());
                            }
                            catch (Exception e) { }
                            if (num >= 0)
                                minimum_number_of_points = num;
                        }

                        if (reader.LocalName.Equals("chamber_area")) {
                            // Area and volume must be positive. Zero, negative or unparsable input
                            // keeps the current value.
                            int num = 0;
                            try {
                                num = Int32.Parse(reader.ReadString());
                            }
                            catch (Exception e) { }
                            if (num > 0)
                                chamber_area = num;
                        }
                        if (reader.LocalName.Equals("chamber_volume")) {
                            int num = 0;
                            try {
                                num = Int32.Parse(reader.ReadString());
                            }
                            catch (Exception e) { }
                            if (num > 0)
                                chamber_volume = num;
                        }

                        // Width and height have no range check. Unparsable input keeps the
                        // previous value.
                        if (reader.LocalName.Equals("width")) {
                            try {
                                jpegW = Int32.Parse(reader.ReadString());
                            }
                            catch (Exception e) { }
                        }
                        if (reader.LocalName.Equals("height")) {
                            try {
                                jpegH = Int32.Parse(reader.ReadString());
                            }
                            catch (Exception e) { }
                        }
                    }
                }
            }
            catch (Exception e) {
                return;
            }
            finally {
                if (reader != null)
                    reader.Close();
            }
        }
    }
}
