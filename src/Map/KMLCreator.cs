/*
 * Writes a KML file that places each geolocated measure as a map placemark. Each description lists
 * the date, the tracked sensors' flux and ErrQ, the coordinates with hemisphere letters, the
 * elevation and the note. createKML opens and closes the file and the whole XML structure in one
 * call. toHex and toChar turn an integer into a lowercase hexadecimal string: toHex recurses on
 * the quotient and toChar picks one digit.
 */
using System;
using System.IO;
using System.Security;

namespace FluxRevision.Map
{
    public class KMLCreator
    {
        /// <summary>
        /// Writes one KML placemark per measure with valid coordinates; text fields are XML
        /// escaped.
        /// </summary>
        public static void createKML(string Filename, string nomeCampagna, Measure[] measures)
        {
            // Create the file.
            FileStream fs = File.Create(Filename);
            // StreamWriter's default encoding is UTF-8, matching the declaration written first.
            StreamWriter m_streamWriter = new StreamWriter(fs);
            m_streamWriter.WriteLine ("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            m_streamWriter.WriteLine("<kml xmlns=\"http://www.opengis.net/kml/2.2\">");
            m_streamWriter.WriteLine("<Document>");
            // The campaign name is escaped so characters such as & or < cannot break the XML.
            m_streamWriter.WriteLine("  <name>" + SecurityElement.Escape(nomeCampagna) + "</name>");
            m_streamWriter.WriteLine("  <open>1</open>");
            m_streamWriter.WriteLine("<Folder>");
            m_streamWriter.WriteLine("  <name>Flux Measure points</name>");

            for (int i = 0; i < measures.Length; i++)
            {
                // Measures whose latitude or longitude equals the sentinel are skipped, so there
                // may be fewer placemarks than measures.
                if (measures[i].latitude == FM_Measure.INVALID_VALUE || measures[i].longitude == FM_Measure.INVALID_VALUE)
                    continue; //Le misure che hanno coordinate non valide le scarto
                m_streamWriter.WriteLine("  <Placemark>");
                m_streamWriter.WriteLine("  <name>" + SecurityElement.Escape(measures[i].point) + "</name>");
                m_streamWriter.WriteLine("  <description>");
                
                // Date and time use the current culture's short formats.
                string note = "Date: " + measures[i].date.ToShortDateString() + " " + measures[i].date.ToShortTimeString();
                foreach (FM_Sensor sensor in measures[i].sensors)
                {
                    // Only sensors with track ON add flux and ErrQ lines; flux uses scientific
                    // notation, e.g. 0.000123 becomes 1.23E-04.
                    if (sensor.track == TRACK_TYPE.ON)
                    {
                        note += "\n" + sensor.name + " Flux: " + sensor.flux.ToString("0.00E00") + " moles/m²/day";
                        note += "\n" + sensor.name + " ErrQ: " + sensor.errq.ToString("0.000");
                    }
                }
                // Absolute value plus a hemisphere letter; the test is strictly greater than 0, so
                // 0 is labelled S here and W below.
                note += "\n\nLat: " + Math.Abs(measures[i].latitude);
                if (measures[i].latitude > 0)
                    note += " N";
                else note += " S";
                note += "\nLong: " + Math.Abs(measures[i].longitude);
                if (measures[i].longitude > 0)
                    note += " E";
                else note += " W";
                note += "\nQuote: " + measures[i].elevation + " m";
                // An empty note or the literal "none" is left out.
                if (measures[i].note.Length > 0 && measures[i].note != "none")
                {
                    note += "\nNote: " + measures[i].note;
                }
                note += "\n";

                // Escaping the assembled text also covers sensor names and the user note; the
                // newlines are written as they are.
                m_streamWriter.WriteLine(SecurityElement.Escape(note));
                m_streamWriter.WriteLine("  </description>");
                m_streamWriter.WriteLine("      <extrude>0</extrude>");
                m_streamWriter.WriteLine("      <altitudeMode>clampToGround </altitudeMode>");
                m_streamWriter.WriteLine("          <Point>");
                m_streamWriter.WriteLine("          <coordinates>");
                // KML expects longitude before latitude; replacing commas turns decimal-comma
                // output into the dot KML needs.
                m_streamWriter.WriteLine("            " + measures[i].longitude.ToString().Replace(',', '.') + ", " + measures[i].latitude.ToString().Replace(',', '.'));
                m_streamWriter.WriteLine("          </coordinates>");
                m_streamWriter.WriteLine("          </Point>");
                m_streamWriter.WriteLine("  </Placemark>");
            }
            m_streamWriter.WriteLine("</Folder>");
            m_streamWriter.WriteLine("</Document>");
            m_streamWriter.WriteLine("</kml>");
            m_streamWriter.Close();
            fs.Close();
        }

        /// <summary>
        /// Lowercase hex for a non-negative int, built by recursing on d / 16. Examples: 255 gives
        /// toHex(15) + "f" = "ff", 256 gives "100" and 5 gives "5"; 0 on its own gives "00", the
        /// only padded case.
        /// </summary>
        public static string toHex(int d)
        {
            if (d == 0)
                return "00";
            int r = Math.Abs(d % 16);
            string q = "";
            if ((d - r) == 0)
                q = toChar(r);
            else q = toHex((d - r) / 16) + toChar(r);
            return q;
        }

        /// <summary>
        /// n must be 0 to 15, since it indexes the 16-character digit string.
        /// </summary>
        public static string toChar(int n)
        {
            string alfanum = "0123456789abcdef";
            return alfanum[n].ToString();
        }
    }
}
