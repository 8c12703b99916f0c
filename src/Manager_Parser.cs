/*
 * Reads a text measurement file from a gas-flux instrument into an FM_Measure, or returns null
 * when the file cannot be used. ParseFile first picks the file version from the exact first line.
 * It then passes the header lines, each sensor block and the sample records to private line
 * parsers. Each parser handles one line and returns false when its block ends, and the line that
 * ended the block is left for the next stage. The static count field is shared by the three block
 * parsers and is reset by ParseFile before each block, so no block can run past 100 lines. Errors
 * inside one line are swallowed and that line is skipped, while an unreadable file, an unknown
 * header, most unexpected ends of file and fewer than three samples make ParseFile return null.
 */
using System;
using System.IO;
using System.Globalization;
using System.Text;
using System.Collections.Generic;

namespace FluxRevision
{
    /// <summary>
    ///Classe di parsing dei files generati da Flux Manager
    /// formati testuali ASCII
    /// </summary>
    internal static class FluxManagerParser
    {
        /// <summary>
        /// Marker for a value that is not available; a FULL_SCALE line whose value contains it
        /// leaves the sensor's fs untouched.
        /// </summary>
        private static string NA = "n.a.";

        /// <summary>
        /// Parsing del file di testo generato da Flux Manager
        /// </summary>
        /// <param name="path">Percorso del file</param>
        /// <returns>La struttura dati con le informazioni estratte</returns>
        public static FM_Measure ParseFile(string path)
        {
            // This outer try turns any exception below into a null result, including the
            // NullReferenceException raised when ReadLine returns null at end of file and the next
            // line is trimmed or tested.
            try
            {
                string line_read;
                // The constructor presets coordinates, temperature, pressure and the derived soil
                // and air values to INVALID_VALUE, so fields with no matching line in the file
                // keep that marker.
                FM_Measure measure = new FM_Measure();
                StreamReader fr;
                try
                {
                     // A file that cannot be opened gives null before any parsing starts.
                     fr = new StreamReader(path, Encoding.ASCII);
                }
                catch (Exception /*e*/)
                {
                    return null;
                }

                // The trimmed first line must equal one of the header strings exactly; on an empty
                // file ReadLine returns null, Trim throws and the outer catch returns null.
                line_read = fr.ReadLine().Trim();
                                                                  
                if (line_read.CompareTo(FluxManagerParser.header2) == 0)
                {
                    measure.fileVersion = FILE_VERSION.VERSIONE_2;           
                }
                else if (line_read.CompareTo(FluxManagerParser.header3) == 0)
                {
                    measure.fileVersion = FILE_VERSION.VERSIONE_3;
                }
                else if (line_read.CompareTo(FluxManagerParser.header4) == 0 ||
                        line_read.CompareTo(FluxManagerParser.header4b) == 0 )
                {
                    // Two different header texts are both treated as version 4, so they go through
                    // the same parsing path.
                    measure.fileVersion = FILE_VERSION.VERSIONE_4;
                }                
                else if (line_read.CompareTo(FluxManagerParser.header5) == 0)
                {
                    measure.fileVersion = FILE_VERSION.VERSIONE_5;
                }
                else
                {
                    // An unrecognised header closes the reader and rejects the file.
                    fr.Close();
                    return null;
                }

                // The path is recorded only after the header has been accepted.
                measure.path = path;
                // The first metadata line is read here so that the loop below can start by parsing
                // it.
                line_read = fr.ReadLine();

                // The counter is shared with the line parsers and caps this header block at 100
                // lines; it has to be reset here because a previous block or call may have left it
                // high.
                FluxManagerParser.count = 0;
                char[] temp = new char[1024];
                // The loop stops when ParseMeasureLine meets the block terminator (a line starting
                // with three asterisks in version 2, or "SENSOR#1" in later versions) or hits the
                // cap. That terminator stays in line_read and is tested by the sensor loops below.
                while (FluxManagerParser.ParseMeasureLine(line_read, measure))
                {
                    line_read = fr.ReadLine();
                    if (line_read.StartsWith("TEMP"))
                    {
                        temp = line_read.ToCharArray();
                    }
                    
                }

                List<FM_Sensor> sensors = new List<FM_Sensor>();

                // Version 2 stores each sensor as its own block, followed directly by its records.
                // Later versions list all sensor blocks first and then one shared table of
                // records.
                if (measure.fileVersion == FILE_VERSION.VERSIONE_2)
                {

                    // Each version 2 sensor block opens with a line starting with asterisks and
                    // "SENSOR"; the loop ends at end of file or at any line that does not have
                    // that prefix.
                    while (line_read != null && line_read.StartsWith("*********SENSOR"))
                    {
                        FM_Sensor sensor = new FM_Sensor();
                        line_read = fr.ReadLine();
                        // The line cap is restarted for each sensor block.
                        FluxManagerParser.count = 0;
                        // ParseSensorLineV2 stops on an empty line, on a line starting with "0"
                        // (the first record) or on the next asterisk line. At end of file a null
                        // line throws inside it and is swallowed, so there only the 100-line cap
                        // ends this loop.
                        while (FluxManagerParser.ParseSensorLineV2(line_read, sensor))
                            line_read = fr.ReadLine();

                        // Only sensors with TRACK=ON carry records. Those records fill the array
                        // that was sized from the sensor's SAMPLES= line.
                        if (sensor.track == TRACK_TYPE.ON)
                        {
                            // A tracked sensor whose block did not end on a record line is not
                            // added. The outer loop then tests the same line as a possible next
                            // sensor header.
                            if (line_read.StartsWith("0"))
                            {
                                // The records are read until a short line or the next asterisk
                                // line; ParseRecordV2 places each one by the index in its first
                                // column.
                                while (FluxManagerParser.ParseRecordV2(line_read, sensor.samples))
                                    line_read = fr.ReadLine();
                                sensors.Add(sensor);
                                // Every tracked sensor overwrites numSamples, so the last tracked
                                // sensor's SAMPLES= size is the one checked against the minimum of
                                // three.
                                measure.numSamples = sensor.samples.Length;
                            }
                        }
                        else
                        {
                            // Untracked and autosample sensors are kept with whatever samples
                            // array their SAMPLES= line produced, or none.
                            sensors.Add(sensor);
                        }
                    }

                    measure.sensors = sensors.ToArray();
                }
                else
                {
                    // In later versions every block that starts with "SENSOR#" becomes a sensor,
                    // whatever its track setting. ParseSensorLine ends a block at the next
                    // "SENSOR#" line or at the line announcing the record tracks.
                    while (line_read != null && line_read.StartsWith("SENSOR#"))
                    {
                        FM_Sensor sensor = new FM_Sensor();
                        line_read = fr.ReadLine();
                        FluxManagerParser.count = 0;
                        while (FluxManagerParser.ParseSensorLine(line_read, sensor))
                            line_read = fr.ReadLine();
                        sensors.Add(sensor);
                    }
                    measure.sensors = sensors.ToArray();

                    // A record line may hold one value column for every sensor or only for the
                    // sensors that are not autosample; both counts are needed for ParseRecord to
                    // accept either layout.
                    int num_column_noautosample = 0;
                    int col = 0;
                    foreach (FM_Sensor s in measure.sensors)
                    {
                        // col ends equal to the number of sensors and sizes the per-column sample
                        // lists.
                        col++;
                        if (s.track != TRACK_TYPE.AUTOSAMPLE)
                        {
                            num_column_noautosample++;
                        }
                    }

                    // line_read still holds the line that ended the sensor blocks. These two reads
                    // throw that line and the next one away, so the first record is the second
                    // line after it.
                    line_read = fr.ReadLine();
                    line_read = fr.ReadLine();

                    // There is one list per sensor column. ParseRecord creates each list only when
                    // a value arrives for that column, so columns that never receive data stay
                    // null.
                    List<FM_Sample>[] sample_temp = new List<FM_Sample>[col];

                    // Reading stops at end of file, at a line shorter than two characters or at
                    // the first line whose tab count fits neither column layout.
                    while (FluxManagerParser.ParseRecord(measure.fileVersion, line_read, col, num_column_noautosample, sample_temp))
                        line_read = fr.ReadLine();

                    // t walks through the filled lists in order when the fallback below hands them
                    // only to the non-autosample sensors.
                    int t = 0;
                    // If the records carried only non-autosample columns, the trailing lists are
                    // null and ToArray throws. For example, with three sensors and two value
                    // columns, index 2 fails and the catch maps the lists again.
                    try
                    {
                        for (int i = 0; i < measure.sensors.Length; i++)
                        {

                            FM_Sample[] samples = sample_temp[i].ToArray();
                            // The sensor shares this array, so the smoothing below changes the
                            // sensor's samples in place.
                            measure.sensors[i].samples = samples;

                            // When leonardo is set, each interior sample is replaced by the median
                            // of itself and its two neighbours. Each window is taken from the raw
                            // values, so values 1, 9, 2, 8 become 1, 2, 8, 8. The first and last
                            // samples stay as they were, and only series longer than 3 are smoothed.
                            if (leonardo)
                            {
                                if (samples.Length > 3)
                                {
                                    // previous keeps the raw value of the element that is about to
                                    // be replaced. It is read before the write on the next line,
                                    // so the next window starts from the unsmoothed value.
                                    double previous = samples[0].value;
                                    for (int j = 2; j < samples.Length; j++)
                                    {
                                        double[] arr = new double[3]
                                        {
                                            previous,
                                            samples[j - 1].value,
                                            samples[j].value
                                        };
                                        previous = samples[j - 1].value;
                                        measure.sensors[i].samples[j - 1].value = FluxManagerParser.CalcMediana(arr);
                                    }
                                }
                            }


                        }
                    }
                    catch (Exception /*e*/)
                    {
                        // This fallback gives the filled lists, in column order, only to sensors
                        // that are not autosample, and it does no smoothing of its own. If no
                        // record was read at all, sample_temp[0] is null, ToArray throws here too
                        // and the outer catch returns null.
                        for (int i = 0; i < measure.sensors.Length; i++)
                        {
                            if (measure.sensors[i].track != TRACK_TYPE.AUTOSAMPLE)
                            {
                                measure.sensors[i].samples
                                        = sample_temp[t++].ToArray();
                            }
                        }
                    }
                }

                // The reader is closed only on this path and on the unknown-header path; every
                // other exit goes through the catch blocks.
                fr.Close();

                // numSamples comes from the SAMPLES# header line, or for version 2 from the SAMPLES=
                // line of the tracked sensors.
                if (measure.numSamples < 3) //sicuramente un file corrotto
                    return null;

                // Statistics are computed for every sensor before the loop below, which reads the
                // average field of autosample sensors.
                for (int i = 0; i < measure.sensors.Length; i++)
                {
                    measure.sensors[i].CalcMediaMedianaMinimoMassimo();
                }

                // The soil and air values come from sensors whose conf exactly equals one of fixed
                // bit combinations; a sensor with more or fewer bits set does not match. When
                // several sensors match the same field, the last one in the array wins.
                for (int i = 0; i < measure.sensors.Length; i++)
                {
                    // These two combinations are 0xDA and 0x82, the values that a TYPE line of
                    // "DA" or "82" would give.
                    if (measure.sensors[i].conf == (0x80 | 0x40 | 0x10 | 0x8 | 0x2) || measure.sensors[i].conf == (0x80 | 0x2))
                    {
                        // Autosample sensors have no usable series, so their average is taken;
                        // every other sensor gets the plain mean of its sample values.
                        if (measure.sensors[i].track == TRACK_TYPE.AUTOSAMPLE)
                        {
                            measure.air_rh = measure.sensors[i].average;
                        }
                        else
                        {
                            double sum=0;   
                            int count =0;
                            for (int j = 0; j < measure.sensors[i].samples.Length; j++)
                            {
                                sum += measure.sensors[i].samples[j].value;
                                count++;
                            }
                            // A sensor with an empty sample array gives INVALID_VALUE instead of a
                            // division by zero.
                            if (count == 0)                            
                                measure.air_rh = FM_Measure.INVALID_VALUE;
                            else
                                measure.air_rh = sum / count;
                        }
                    }
                    // This combination is 0xB0. Both this test and the 0x22 test below write
                    // soilt.
                    if (measure.sensors[i].conf == (0x80 | 0x20 | 0x10))
                    {
                        if (measure.sensors[i].track == TRACK_TYPE.AUTOSAMPLE)
                        {
                            measure.soilt = measure.sensors[i].average;   
                        }
                        else
                        {
                            double sum = 0;
                            int count = 0;
                            for (int j = 0; j < measure.sensors[i].samples.Length; j++)
                            {
                                sum += measure.sensors[i].samples[j].value;
                                count++;
                            }
                            if (count == 0)
                                measure.soilt = FM_Measure.INVALID_VALUE;
                            else
                                measure.soilt = sum / count;
                        }
                    }
                    // This combination is 0x22 and is the second conf value that feeds soilt.
                    if (measure.sensors[i].conf == (0x20 | 0x2))
                    {
                        if (measure.sensors[i].track == TRACK_TYPE.AUTOSAMPLE)
                        {
                            measure.soilt = measure.sensors[i].average;
                        }
                        else
                        {
                            double sum = 0;
                            int count = 0;
                            for (int j = 0; j < measure.sensors[i].samples.Length; j++)
                            {
                                sum += measure.sensors[i].samples[j].value;
                                count++;
                            }
                            if (count == 0)
                                measure.soilt = FM_Measure.INVALID_VALUE;
                            else
                                measure.soilt = sum / count;
                        }
                    }
                    // This combination is 0xA0 and is the only one that feeds soilrh.
                    if (measure.sensors[i].conf == (0x80 | 0x20))
                    {
                        if (measure.sensors[i].track == TRACK_TYPE.AUTOSAMPLE)
                        {
                            measure.soilrh = measure.sensors[i].average;
                        }
                        else
                        {
                            double sum = 0;
                            int count = 0;
                            for (int j = 0; j < measure.sensors[i].samples.Length; j++)
                            {
                                sum += measure.sensors[i].samples[j].value;
                                count++;
                            }
                            if (count == 0)
                                measure.soilrh = FM_Measure.INVALID_VALUE;
                            else
                                measure.soilrh = sum / count;
                        }
                    }
                }

                // Reaching here means the header was known, at least three samples were counted
                // and nothing threw outside the per-line catches.
                return measure;
            }
            catch (Exception /*er*/)
            {
                return null;
            }
        }

        /// <summary>
        /// Parses one header line into the measure and returns false only at the header terminator
        /// or once the shared counter passes 100. Values are read by skipping the key and one
        /// further character, so the value has to start right after a single separator.
        /// </summary>
        private static bool ParseMeasureLine(string str,FM_Measure measure)
        {
            // The counter is shared, so its reset in ParseFile decides where the 100-line cap
            // starts counting.
            count++;
            if (count > 100)
                return false;

            // Any exception from Substring, IndexOf or Parse is swallowed and the line counts as
            // handled. A null line also throws here, so at end of file this method keeps returning
            // true.
            try
            {
                // Version 2 keys end with '=' while later versions use ':' and longer labels, so
                // the two branches test different prefixes.
                if (measure.fileVersion == FILE_VERSION.VERSIONE_2)
                {
                    if (str.StartsWith("TIME="))
                    {
                        // Substring(6) skips the key and one separator. The rest is cut at each
                        // delimiter in turn, in the form DD-MM-YYYY_HHhMMmSSs, with day first and
                        // then month, year, hour, minute and second.
                        str = str.Substring(6);

                        int day = int.Parse(str.Substring(0, str.IndexOf('-')));
                        str = str.Substring(str.IndexOf('-') + 1);

                        int month = int.Parse(str.Substring(0, str.IndexOf('-')));
                        str = str.Substring(str.IndexOf('-') + 1);

                        int year = int.Parse(str.Substring(0,str.IndexOf('_')));
                        str = str.Substring(str.IndexOf('_') + 1);

                        int hour = int.Parse(str.Substring(0, str.IndexOf('h')));
                        str = str.Substring(str.IndexOf('h') + 1);

                        int minute = int.Parse(str.Substring(0, str.IndexOf('m')));
                        str = str.Substring(str.IndexOf('m') + 1);

                        int second = int.Parse(str.Substring(0, str.IndexOf('s')));

                        // The DateTime constructor throws on out-of-range parts; the catch then
                        // leaves date at its default value.
                        measure.date = new DateTime(year, month, day, hour, minute, second);
                    }
                    else if (str.StartsWith("REVISION="))
                    {
                        // The revision date uses the same layout as TIME. revised is set only
                        // after the date has been built, so a revision line that fails to parse
                        // leaves revised false.
                        str = str.Substring("REVISION=".Length + 1);  

                        int day = int.Parse(str.Substring(0, str.IndexOf('-')));
                        str = str.Substring(str.IndexOf('-') + 1);

                        int month = int.Parse(str.Substring(0, str.IndexOf('-')));
                        str = str.Substring(str.IndexOf('-') + 1);

                        int year = int.Parse(str.Substring(0, str.IndexOf('_')));
                        str = str.Substring(str.IndexOf('_') + 1);

                        int hour = int.Parse(str.Substring(0, str.IndexOf('h')));
                        str = str.Substring(str.IndexOf('h') + 1);

                        int minute = int.Parse(str.Substring(0, str.IndexOf('m')));
                        str = str.Substring(str.IndexOf('m') + 1);

                        int second = int.Parse(str.Substring(0, str.IndexOf('s')));
                        measure.revisionDate = new DateTime(year, month, day, hour, minute, second);
                        measure.revised = true;
                    }
                    else if (str.StartsWith("SITE="))
                    {
                        // The site is everything after the key and one separator, with surrounding
                        // spaces trimmed.
                        str = str.Substring("SITE=".Length + 1);                        
                        measure.site = str.Trim();
                    }
                    else if (str.StartsWith("POINT="))
                    {
                        str = str.Substring("POINT=".Length + 1);
                        measure.point = str.Trim();
                    }
                    else if (str.StartsWith("LONGITUDE="))
                    {
                        str= str.Substring("LONGITUDE=".Length + 1);
                        str.Trim();
                        // A value of exactly "0" is read as no position, and longitude keeps
                        // INVALID_VALUE.
                        if (str.CompareTo("0") != 0)
                        {
                            // A trailing E keeps the number as it is, a W makes it negative and no
                            // letter parses the whole text. For example, "12.5W" gives -12.5.
                            if (str.Contains("E"))
                                measure.longitude = double.Parse(str.Substring(0, str.IndexOf("E")), CultureInfo.InvariantCulture);
                            else if (str.Contains("W"))
                                measure.longitude = Math.Abs(double.Parse((str.Substring(0, str.IndexOf("W"))), CultureInfo.InvariantCulture)) * -1;
                            else
                                measure.longitude = double.Parse(str, CultureInfo.InvariantCulture);
                        }
                    }
                    else if (str.StartsWith("LATITUDE="))
                    {
                        str = str.Substring("LATITUDE=".Length + 1);
                        str.Trim();
                        if (str.CompareTo("0") != 0)
                        {
                            // Latitude follows the same rule with N for positive and S for
                            // negative, so "41.9S" gives -41.9.
                            if (str.Contains("N"))
                                measure.latitude = double.Parse(str.Substring(0, str.IndexOf("N")), CultureInfo.InvariantCulture);
                            else if (str.Contains("S"))
                                measure.latitude = Math.Abs(double.Parse((str.Substring(0, str.IndexOf("S"))), CultureInfo.InvariantCulture)) * -1;
                            else
                                measure.latitude = double.Parse(str, CultureInfo.InvariantCulture);
                        }
                    }
                    else if (str.StartsWith("ELEVATION="))
                    {
                        str = str.Substring("ELEVATION=".Length + 1);
                        str.Trim();
                        measure.elevation = double.Parse(str, CultureInfo.InvariantCulture);
                    }                                       
                    else if (str.StartsWith("TEMPERATURE="))
                    {
                        str = str.Substring("TEMPERATURE=".Length + 1);
                        str.Trim();
                        measure.temperature = double.Parse(str, CultureInfo.InvariantCulture);
                    }
                    else if (str.StartsWith("PRESSURE="))
                    {
                        str = str.Substring("PRESSURE=".Length + 1);
                        str.Trim();
                        measure.pressure = double.Parse(str, CultureInfo.InvariantCulture);
                    }
                    else if (str.StartsWith("NOTE="))
                    {
                        str = str.Substring("NOTE=".Length + 1);
                        str.Trim();
                        measure.note = str;
                    }
                    else if (str.StartsWith("SENSORS#="))
                    {
                        // numSensors only records the declared count; the sensors array is built
                        // from the blocks actually found.
                        str = str.Substring("SENSORS#=".Length + 1);
                        str.Trim();
                        measure.numSensors = int.Parse(str);
                    }
                    else if (str.StartsWith("ACK="))
                    {
                        str = str.Substring("ACK=".Length + 1);
                        // Only the text before the first '(' is parsed. A line with no '(' makes
                        // IndexOf return -1, Substring throws and ack keeps its default of 1.
                        str = str.Substring(0, str.IndexOf('(')).Trim();
                        measure.ack = double.Parse(str, CultureInfo.InvariantCulture);
                    }
                    else if (str.StartsWith("TRACKS#="))
                    {
                        str = str.Substring("TRACKS#=".Length + 1);
                        str.Trim();
                        measure.numTracks = int.Parse(str);
                    }
                    else if (str.StartsWith("***"))
                    {
                        // A line starting with asterisks ends the version 2 header and is left for
                        // the sensor loop.
                        return false;
                    }
                }
                else
                {
                    if (str.StartsWith("TIME:"))
                    {
                        // Later versions write the time as DD-MM-YYYY HH:MM:SS, split at '-', ' '
                        // and ':'; the seconds are the remainder after the last colon.
                        str = str.Substring(6);

                        int day = int.Parse(str.Substring(0, str.IndexOf('-')));
                        str = str.Substring(str.IndexOf('-') + 1);

                        int month = int.Parse(str.Substring(0, str.IndexOf('-')));
                        str = str.Substring(str.IndexOf('-') + 1);

                        int year = int.Parse(str.Substring(0, str.IndexOf(' ')));
                        str = str.Substring(str.IndexOf(' ') + 1);

                        int hour = int.Parse(str.Substring(0, str.IndexOf(':')));
                        str = str.Substring(str.IndexOf(':') + 1);

                        int minute = int.Parse(str.Substring(0, str.IndexOf(':')));
                        str = str.Substring(str.IndexOf(':') + 1);

                        int second = int.Parse(str);

                        measure.date = new DateTime(year, month, day, hour, minute, second);
                    }
                    else if (str.StartsWith("REVISION:"))
                    {
                        // The revision date has the same layout as TIME and sets revised only when
                        // the whole date parses.
                        str = str.Substring("REVISION:".Length + 1);

                        int day = int.Parse(str.Substring(0, str.IndexOf('-')));
                        str = str.Substring(str.IndexOf('-') + 1);

                        int month = int.Parse(str.Substring(0, str.IndexOf('-')));
                        str = str.Substring(str.IndexOf('-') + 1);

                        int year = int.Parse(str.Substring(0, str.IndexOf(' ')));
                        str = str.Substring(str.IndexOf(' ') + 1);

                        int hour = int.Parse(str.Substring(0, str.IndexOf(':')));
                        str = str.Substring(str.IndexOf(':') + 1);

                        int minute = int.Parse(str.Substring(0, str.IndexOf(':')));
                        str = str.Substring(str.IndexOf(':') + 1);

                        int second = int.Parse(str);

                        measure.revisionDate = new DateTime(year, month, day, hour, minute, second);
                        measure.revised = true;
                    }
                    else if (str.StartsWith("INSTRUMENT S/N:"))
                    {
                        // The instrument serial is read only from later versions; version 2 files
                        // leave it null.
                        str = str.Substring("INSTRUMENT S/N:".Length + 1);
                        measure.instrument = str.Trim();
                    }
                    else if (str.StartsWith("SITE:"))
                    {
                        str = str.Substring("SITE:".Length + 1);
                        measure.site = str.Trim();
                    }
                    else if (str.StartsWith("POINT:"))
                    {
                        str = str.Substring("POINT:".Length + 1);
                        measure.point = str.Trim();
                    }
                    else if (str.StartsWith("LONGITUDE:"))
                    {
                        str = str.Substring("LONGITUDE:".Length + 1);
                        str.Trim();

                        // Longitude uses the same hemisphere-letter rule as version 2, but here a
                        // value of "0" is parsed and stored as 0.
                        if (str.Contains("E"))
                            measure.longitude = double.Parse(str.Substring(0, str.IndexOf("E")), CultureInfo.InvariantCulture);
                        else if (str.Contains("W"))
                            measure.longitude = Math.Abs(double.Parse((str.Substring(0, str.IndexOf("W"))), CultureInfo.InvariantCulture)) * -1;
                        else
                            measure.longitude = double.Parse(str, CultureInfo.InvariantCulture);
                    }
                    else if (str.StartsWith("LATITUDE:"))
                    {
                        str = str.Substring("LATITUDE:".Length + 1);
                        str.Trim();

                        if (str.Contains("N"))
                            measure.latitude = double.Parse(str.Substring(0, str.IndexOf("N")), CultureInfo.InvariantCulture);
                        else if (str.Contains("S"))
                            measure.latitude = Math.Abs(double.Parse((str.Substring(0, str.IndexOf("S"))), CultureInfo.InvariantCulture)) * -1;
                        else
                            measure.latitude = double.Parse(str, CultureInfo.InvariantCulture);
                    }
                    else if (str.StartsWith("POSITION_ERROR (m):"))
                    {
                        // The two GPS error fields exist only in later versions; files without
                        // them keep INVALID_VALUE.
                        str = str.Substring("POSITION_ERROR (m):".Length + 1);
                        str.Trim();

                        measure.positionError = double.Parse(str, CultureInfo.InvariantCulture);
                    }
                    else if (str.StartsWith("ELEVATION_ERROR (m):"))
                    {
                        str = str.Substring("ELEVATION_ERROR (m):".Length + 1);
                        str.Trim();

                        measure.elevationError = double.Parse(str, CultureInfo.InvariantCulture);
                    }                    
                    else if (str.StartsWith("ELEVATION (m):"))
                    {
                        // Two different elevation labels occur, and both write the same field.
                        str = str.Substring("ELEVATION (m):".Length + 1);
                        str.Trim();
                        measure.elevation = double.Parse(str, CultureInfo.InvariantCulture);
                    }
                    else if (str.StartsWith("ELEVATION (meters):"))
                    {
                        str = str.Substring("ELEVATION (meters):".Length + 1);
                        str.Trim();
                        measure.elevation = double.Parse(str, CultureInfo.InvariantCulture);
                    }
                    else if (str.StartsWith("TEMPERATURE"))
                    {
                        // Only the prefix is tested, so the value is taken after the key plus
                        // seven more characters; any label of a different length makes Parse fail
                        // and temperature stays INVALID_VALUE.
                        str = str.Substring("TEMPERATURE".Length + 7);
                        str.Trim();                        
                        measure.temperature= double.Parse(str, CultureInfo.InvariantCulture);
                    }
                    else if (str.StartsWith("PRESSURE (HPa):"))
                    {
                        str = str.Substring("PRESSURE (HPa):".Length + 1);
                        str.Trim();
                        measure.pressure = double.Parse(str, CultureInfo.InvariantCulture);
                    }                    
                    else if (str.StartsWith("ACCUMULATION CHAMBER:"))
                    {
                        // Chamber names are matched exactly after trimming, so "C" and "C-coll"
                        // are different types, and any text not listed becomes custom.
                        str = str.Substring("ACCUMULATION CHAMBER:".Length + 1);
                        str = str.Trim();

                        if (str.CompareTo("C-coll") == 0)
                            measure.accumulationChamber = AC_TYPE.C_coll;
                        else if (str.CompareTo("A-float")== 0)
                            measure.accumulationChamber = AC_TYPE.A_float;
                        else if (str.CompareTo("B-float") == 0)
                            measure.accumulationChamber = AC_TYPE.B_float;
                        else if (str.CompareTo("C-float") == 0)
                            measure.accumulationChamber = AC_TYPE.C_float;
                        else if (str.CompareTo("C") == 0)
                            measure.accumulationChamber = AC_TYPE.C;
                        else if (str.CompareTo("T") == 0)
                            measure.accumulationChamber = AC_TYPE.T;
                        else if (str.CompareTo("SCOUT") == 0)
                            measure.accumulationChamber = AC_TYPE.SCOUT;
                        else if (str.CompareTo("B") == 0)
                            measure.accumulationChamber = AC_TYPE.B;
                        else if (str.CompareTo("A") == 0)
                            measure.accumulationChamber = AC_TYPE.A;
                        else
                            measure.accumulationChamber = AC_TYPE.custom;                        
                    }          
                    else if (str.StartsWith("NOTE:"))
                    {
                        // The note is the rest of the line after the key and one separator.
                        str = str.Substring("NOTE:".Length + 1);
                        str.Trim();
                        measure.note = str;
                    }                    
                    else if (str.StartsWith("SENSORS#:"))
                    {
                        str = str.Substring("SENSORS#:".Length + 1);
                        str.Trim();
                        measure.numSensors = int.Parse(str);
                    }
                    else if (str.StartsWith("ACK (mol/m^2/d)/(ppm/s):"))
                    {
                        str = str.Substring("ACK (mol/m^2/d)/(ppm/s):".Length + 1);
                        str.Trim();
                        measure.ack = double.Parse(str, CultureInfo.InvariantCulture);
                    }
                    else if (str.StartsWith("ACK (mol/sm/s)/(ppm/s):"))
                    {
                        str = str.Substring("ACK (mol/sm/s)/(ppm/s):".Length + 1);
                        str.Trim();
                        measure.ack = double.Parse(str, CultureInfo.InvariantCulture);
                    }
                    else if (str.StartsWith("RECORD_LENGTH (sec):"))
                    {
                        str = str.Substring("RECORD_LENGTH (sec):".Length + 1);
                        str.Trim();
                        measure.recordLength = double.Parse(str, CultureInfo.InvariantCulture);
                    }
                    else if (str.StartsWith("TRACKS#:"))
                    {
                        str = str.Substring("TRACKS#:".Length + 1);
                        str.Trim();
                        measure.numTracks = int.Parse(str);
                    }
                    else if (str.StartsWith("SAMPLES#:"))
                    {
                        str = str.Substring("SAMPLES#:".Length + 1);
                        str.Trim();
                        measure.numSamples = int.Parse(str);
                    }
                    else if (str.StartsWith("SENSOR#1"))
                    {
                        return false;
                    }
                }
            }
            catch (Exception /*e*/)
            {
            }

            // Unrecognised lines also return true, so unknown keys are skipped silently.
            return true;
        }

        /// <summary>
        /// Parses one version 2 sensor line into the sensor. It shares the 100-line cap and the
        /// rule of skipping the key plus one separator with the header parser.
        /// </summary>
        private static bool ParseSensorLineV2(string str, FM_Sensor sensor)
        {
             count++;
            if (count > 100)
                return false;

            try
            {
                if (str.StartsWith("SENSOR="))
                {
                    str = str.Substring("SENSOR=".Length + 1);
                    str = str.Trim();

                    // Unknown interface names leave sensor.type at its default.
                    if (str.CompareTo("DIGITAL") == 0)
                    {                        
                        sensor.type = SENSOR_TYPE.DIGITAL;
                    }
                    else if (str.CompareTo("ANALOG(i=4mA-20mA)") == 0)
                    {
                        sensor.type = SENSOR_TYPE.ANALOG_4_20mA;
                    }
                    else if (str.CompareTo("ANALOG(v=0V-5V)") == 0)
                    {
                        sensor.type = SENSOR_TYPE.ANALOG_0_5V;
                    }
                }
                else if (str.StartsWith("TYPE="))
                {
                    str = str.Substring("TYPE=".Length + 1);
                    str.Trim();
                    // TYPE holds hexadecimal, so "DA" becomes 218, which is one of the conf values
                    // ParseFile looks for.
                    sensor.conf = int.Parse(str, NumberStyles.AllowHexSpecifier);
                }
                else if (str.StartsWith("DATA_TYPE="))
                {
                    str = str.Substring("DATA_TYPE=".Length + 1);
                    str.Trim();
                    sensor.name = str;
                }
                else if (str.StartsWith("SENSOR_ID="))
                {
                    str = str.Substring("SENSOR_ID=".Length + 1);
                    str.Trim();
                    // Version 2 sensor ids are hexadecimal and carry no device part, so device is
                    // always "0" here.
                    sensor.id = int.Parse(str, NumberStyles.AllowHexSpecifier);
                    sensor.device = "0";
                }
                else if (str.StartsWith("TRACK="))
                {
                    str = str.Substring("TRACK=".Length + 1);
                    str = str.Trim();
                    // Any value other than ON or OFF marks the sensor as autosample.
                    if (str.CompareTo("ON") == 0)
                        sensor.track = TRACK_TYPE.ON;
                    else if (str.CompareTo("OFF") == 0)
                        sensor.track = TRACK_TYPE.OFF;
                    else
                        sensor.track = TRACK_TYPE.AUTOSAMPLE;
                }
                else if (str.StartsWith("FILTER="))
                {
                    str = str.Substring("FILTER=".Length + 1);
                    str = str.Trim();
                    if (str.CompareTo("ON") == 0)
                        sensor.filter = true;
                    else
                        sensor.filter = false;
                }
                else if (str.StartsWith("SAMPLES="))
                {
                    str = str.Substring("SAMPLES=".Length + 1);
                    str.Trim();
                    // The array is sized from the declared count, and ParseRecordV2 later fills it
                    // by record index. Slots that no record reaches stay at their default.
                    sensor.samples = new FM_Sample[int.Parse(str)];
                }
                else if (str.StartsWith("FULL_SCALE="))
                {
                    str = str.Substring("FULL_SCALE=".Length + 1);
                    sensor.fs = double.Parse(str, CultureInfo.InvariantCulture);
                }
                else if (str.StartsWith("LEFT_LIMIT(sec)="))
                {
                    str = str.Substring("LEFT_LIMIT(sec)=".Length + 1);
                    str.Trim();
                    sensor.leftLimit = double.Parse(str, CultureInfo.InvariantCulture);
                }
                else if (str.StartsWith("RIGHT_LIMIT(sec)="))
                {
                    str = str.Substring("RIGHT_LIMIT(sec)=".Length + 1);
                    str.Trim();
                    sensor.rightLimit = double.Parse(str, CultureInfo.InvariantCulture);
                }
                else if (str.StartsWith("FLUX="))
                {
                    str = str.Substring("FLUX=".Length + 1);
                    str.Trim();
                    // The version 2 flux value goes into slope and SR goes into errq; later
                    // versions take these from other lines.
                    sensor.slope = double.Parse(str, CultureInfo.InvariantCulture);
                }
                else if (str.StartsWith("SR="))
                {
                    str = str.Substring("SR=".Length + 1);
                    str.Trim();
                    sensor.errq = double.Parse(str, CultureInfo.InvariantCulture);
                }
                else if (str == null || str.Length == 0 || str.StartsWith("0") || str.StartsWith("***"))
                {                    
                     return false;
                }
                
            }
            catch (Exception /*e*/)
            {                
            }        

            return true;
        }

        /// <summary>
        /// Parses one sensor line from a later version file, with the same counter cap and
        /// swallow-on-error behaviour as the other line parsers.
        /// </summary>
        private static bool ParseSensorLine(string str, FM_Sensor sensor)
        {
            count++;
            if (count > 100)
                return false;

            try
            {
                if (str.StartsWith("SENSOR:"))
                {
                    str = str.Substring("SENSOR:".Length + 1);
                    str = str.Trim();

                    // Short labels map to sensor interface kinds; the TIME, LAT, LONG and QUOTE
                    // kinds hold position or time data and not gas readings, and an unknown label
                    // leaves type unchanged.
                    if (str.CompareTo("DIG") == 0)
                    {
                        sensor.type = SENSOR_TYPE.DIGITAL;
                    }
                    else if (str.CompareTo("0-1000mV") == 0)
                    {
                        sensor.type = SENSOR_TYPE.ANALOG_0_1V;
                    }
                    else if (str.CompareTo("0-5_Volts") == 0)
                    {
                        sensor.type = SENSOR_TYPE.ANALOG_0_5V;
                    }
                    else if (str.CompareTo("4-20mA") == 0)
                    {
                        sensor.type = SENSOR_TYPE.ANALOG_4_20mA;
                    }
                    else if (str.CompareTo("TIME") == 0)
                    {
                        sensor.type = SENSOR_TYPE.TIME;
                    }
                    else if (str.CompareTo("LAT") == 0)
                    {
                        sensor.type = SENSOR_TYPE.LAT;
                    }
                    else if (str.CompareTo("LONG") == 0)
                    {
                        sensor.type = SENSOR_TYPE.LONG;
                    }
                    else if (str.CompareTo("QUOTE") == 0)
                    {
                        sensor.type = SENSOR_TYPE.QUOTE;
                    }
                }
                else if (str.StartsWith("TYPE:"))
                {
                    str = str.Substring("TYPE:".Length + 1);
                    str = str.Trim();
                    // Text longer than two characters is read as decimal and anything shorter as
                    // hexadecimal. So "218" and "DA" both give 218, while "82" gives 0x82, which
                    // is 130.
                    if (str.Length > 2)
                    {
                        sensor.conf = int.Parse(str);
                    }
                    else
                        sensor.conf = int.Parse(str, NumberStyles.AllowHexSpecifier);
                }
                else if (str.StartsWith("SENSOR_TYPE:"))
                {
                    str = str.Substring("SENSOR_TYPE:".Length + 1);
                    str = str.Trim();
                    sensor.name = str;
                }
                else if (str.StartsWith("SENSOR_ID:"))
                {
                    str = str.Substring("SENSOR_ID:".Length + 1);
                    str = str.Trim();
                    // An id written as device:number is split at the colon, so "3:12" gives device
                    // "3" and id 12. Plain numbers get device "0".
                    if (str.Contains(":"))
                    {
                        string[] temp = str.Split(new char[] { ':' });
                        sensor.device = temp[0];
                        sensor.id = int.Parse(temp[1]);
                    }
                    else
                    {
                        sensor.device = "0";
                        sensor.id = int.Parse(str);
                    }
                }
                else if (str.StartsWith("TRACK:"))
                {
                    str = str.Substring("TRACK:".Length + 1);
                    str = str.Trim();
                    if (str.CompareTo("ON") == 0)
                        sensor.track = TRACK_TYPE.ON;
                    else if (str.CompareTo("OFF") == 0)
                        sensor.track = TRACK_TYPE.OFF;
                    else
                        sensor.track = TRACK_TYPE.AUTOSAMPLE;
                }
                else if (str.StartsWith("FILTER:"))
                {
                    str = str.Substring("FILTER:".Length + 1);
                    str = str.Trim();
                    if (str.CompareTo("ON") == 0)
                        sensor.filter = true;
                    else
                        sensor.filter = false;
                }
                else if (str.StartsWith("STATUS:"))
                {
                    str = str.Substring("STATUS:".Length + 1);
                    str.Trim();
                    // Only the integer before the first '/' is kept.
                    sensor.status = int.Parse(str.Substring(0,str.IndexOf('/')));
                }
                else if (str.StartsWith("FULL_SCALE"))
                {
                    // The unit is the text inside the first pair of brackets and the value starts
                    // two characters after the first colon. For example, "FULL_SCALE (ppm): 2000"
                    // gives unit "ppm" and fs 2000.
                    string temp = str.Substring(str.IndexOf('(') + 1);
                    sensor.unit = temp.Substring(0, temp.IndexOf(')'));
                    str = str.Substring(str.IndexOf(":") + 2);
                    str = str.Trim();
                    if (!str.Contains(NA))
                        sensor.fs = double.Parse(str, CultureInfo.InvariantCulture);
                }
                else if (str.StartsWith("LEFT_LIMIT (sec):"))
                {
                    str = str.Substring("LEFT_LIMIT (sec):".Length + 1);
                    str.Trim();
                    sensor.leftLimit = double.Parse(str, CultureInfo.InvariantCulture);
                }
                else if (str.StartsWith("RIGHT_LIMIT (sec):"))
                {
                    str = str.Substring("RIGHT_LIMIT (sec):".Length + 1);
                    str.Trim();
                    sensor.rightLimit = double.Parse(str, CultureInfo.InvariantCulture);
                }
                else if (str.StartsWith("FLUX ("))
                {
                    // "millimoles" has to be tested before "moles" because it contains that word.
                    // Millimole values are divided by 1000, so 25 becomes 0.025. Lines with
                    // neither word store their value in slope and not in flux.
                    if (str.Contains("millimoles"))
                    {
                        // The value follows the last colon and one space, because the unit label
                        // before it can itself contain colons.
                        int lastcolon = str.LastIndexOf(':');
                        str = str.Substring(lastcolon + 2);
                        str.Trim();
                        sensor.flux = double.Parse(str, CultureInfo.InvariantCulture)/1000;
                    }
                    else if (str.Contains("moles")) 
                    {                    
                        int lastcolon = str.LastIndexOf(':');
                        str = str.Substring(lastcolon + 2);
                        str.Trim();
                        sensor.flux = double.Parse(str, CultureInfo.InvariantCulture);
                    }
                    else
                    {                                            
                        int lastcolon = str.LastIndexOf(':');
                        str = str.Substring(lastcolon + 2);
                        str.Trim();
                        sensor.slope = double.Parse(str, CultureInfo.InvariantCulture);
                    }
                }
                else if (str.StartsWith("R^2:"))
                {
                    str = str.Substring("R^2:".Length + 1);
                    str.Trim();
                    // The R squared value is stored in errq, the same field that SR fills in
                    // version 2.
                    sensor.errq = double.Parse(str, CultureInfo.InvariantCulture);
                }
                else if (str.StartsWith("AVERAGE"))
                {
                    str = str.Substring(str.IndexOf(":") + 2);
                    str.Trim();
                    sensor.average = double.Parse(str, CultureInfo.InvariantCulture);
                }
                else if (str.StartsWith("DEV.STD:"))
                {
                    str = str.Substring(str.IndexOf(":") + 2);
                    str.Trim();
                    sensor.standardDeviation = double.Parse(str, CultureInfo.InvariantCulture);
                }
                else if (str.StartsWith("MIN"))
                {
                    str = str.Substring(str.IndexOf(":") + 2);
                    str.Trim();
                    sensor.minValue = double.Parse(str, CultureInfo.InvariantCulture);
                }
                else if (str.StartsWith("MAX"))
                {
                    str = str.Substring(str.IndexOf(":") + 2);
                    str.Trim();
                    sensor.maxValue = double.Parse(str, CultureInfo.InvariantCulture);
                }
                else if (str.StartsWith("SENSOR#") || str.Contains("RECORD TRACKS"))
                {                    
                    return false;
                }
                
            }
            catch (Exception /*e*/)
            {
            }              

            return true;
        }

        /// <summary>
        /// Reads one version 2 record of the form index, tab, time, tab, value and stores it at
        /// that index. For example, "3\t1.5\t402.7" sets samples[3] to time 1.5 and value 402.7.
        /// </summary>
        private static bool ParseRecordV2(string str, FM_Sample[] samples)
        { 
            // These are the only cases that end the record block; a line that fails to parse is
            // skipped and reading goes on.
            if (str == null || str.Length < 2 || str.StartsWith("***"))
                return false;
            
            try
            {
                int num_sensor = int.Parse(str.Substring(0, str.IndexOf('\t')));
                str = str.Substring(str.IndexOf('\t') + 1);
                double time = double.Parse(str.Substring(0, str.IndexOf('\t')), CultureInfo.InvariantCulture);
                
                // The first column is used directly as the array index, so an index outside the
                // SAMPLES= size throws and that record is dropped by the catch.
                samples[num_sensor] = new FM_Sample();
                samples[num_sensor].time = time;                
                str = str.Substring(str.IndexOf('\t') + 1).Trim();
                samples[num_sensor].value = double.Parse(str, CultureInfo.InvariantCulture);
            }
            catch (Exception /*e*/)
            {

            }   

            return true;
        }

        /// <summary>
        /// Reads one record line from a later version file and adds one sample per value column to
        /// the matching list. It returns false to end the table when the line is missing, too short
        /// or has a column count that fits neither sensor layout.
        /// </summary>
        private static bool ParseRecord(FILE_VERSION ver, string str, int colonne, int colonne_noautosample, List<FM_Sample>[] samples)
        {
            if (str == null || str.Length < 2)
                return false;

            int col = 0;

                // Tabs are counted to find the layout. In versions 4 and 5 each value is followed
                // by one tab, so n values give n + 2 tabs including those after the index and the
                // time.
                foreach (char s in str)
                {
                    if ( s == '\t')
                        col++;
                }

                // Version 3 follows each value with two characters, so n values give 2n + 2 tabs.
                // The arithmetic maps this back to n + 2; for example, 8 tabs become (8 - 2) / 2 +
                // 2 = 5, which is three values.
                if (ver == FILE_VERSION.VERSIONE_3)
                {
                    col -= 2;
                    col /= 2;
                    col += 2;
                }

                // With three sensors of which one is autosample, lines with 5 or 4 counted columns
                // are accepted and any other count ends the table.
                if (col != colonne + 2 && col != colonne_noautosample + 2)
                    return false;

            try
            {
                int num_sensor = int.Parse(str.Substring(0, str.IndexOf('\t')));
                str = str.Substring(str.IndexOf('\t') + 1);
                double time = double.Parse(str.Substring(0, str.IndexOf('\t')), CultureInfo.InvariantCulture);
                str = str.Substring(str.IndexOf('\t') + 1);

                // Value i goes to list i whatever the sensor layout, so a line without autosample
                // columns fills only the leading lists; ParseFile's fallback then maps them to
                // sensors.
                for (int i = 0; i < col - 2;i++)
                {
                    FM_Sample temp = new FM_Sample();
                    temp.time = time;
                    // Each value is cut at the next tab, so every value, the last included, has to
                    // be followed by a tab. If parsing fails partway, the values already added
                    // from this line stay in their lists.
                    temp.value = double.Parse(str.Substring(0, str.IndexOf('\t')), CultureInfo.InvariantCulture);
                    
                    if (samples[i] == null)
                        samples[i] = new List<FM_Sample>();

                    samples[i].Add(temp);

                    // In version 3 the extra character after each tab is skipped along with it,
                    // which keeps the next value aligned.
                    if (ver == FILE_VERSION.VERSIONE_3)
                        str = str.Substring(str.IndexOf('\t') + 2);
                    else
                        str = str.Substring(str.IndexOf('\t') + 1);
                }                
            }
            catch (Exception /*e*/)
            {

            }

            return true;
        }

        /// <summary>
        /// Returns the median of the values, or NaN for a null or empty array.
        /// </summary>
        private static double CalcMediana(double[] vals)
        {
            if (vals == null || vals.Length == 0)
                return double.NaN;

            // A copy is sorted so that the caller's window array keeps its order.
            double[] sorted = (double[])vals.Clone();
            Array.Sort(sorted);
            int count = sorted.Length; 
            int h = count / 2;

            // An odd count takes the middle element and an even count averages the two middle
            // ones; for example, {9, 1, 2} sorts to 1, 2, 9 and gives 2.
            return count % 2 != 0 ?
                sorted[h] : (sorted[h] + sorted[h - 1]) / 2;
        }

        /// <summary>
        /// Line counter shared by the three block parsers. ParseFile sets it to zero before each
        /// header or sensor block, and the parsers give up once it passes 100.
        /// </summary>
        private static int count;

        /// <summary>
        /// Turns on the three-point median smoothing in ParseFile. It is public and static, so
        /// changing it affects every later call, and it applies only to files that are not version
        /// 2.
        /// </summary>
        public static bool leonardo = true;

        /// <summary>
        /// ParseFile compares the trimmed first line of a file to these texts exactly, so any
        /// difference in spacing or wording inside the line rejects the file.
        /// </summary>
        private static string header5 = "CytaRo Flux Manager Data File Version 5.0";
        private static string header4 = "CytaRo Flux Manager Data File Version 4.0";
        private static string header4b = "CytaRo Integral Data File Version 4.0";
        private static string header3 = "CytaRo Palm Flux Data File Version 3.0";
        private static string header2 = "CytaRo Palm Flux Data File  Version 2.0  Feb 2002";
    }

    /// <summary>
    /// Holds everything ParseFile extracts from one file: header metadata, the sensors with their
    /// samples, and the soil and air values derived from particular sensor configurations.
    /// </summary>
    public class FM_Measure
    {
        /// <summary>
        /// Velore di default della misura al omento della sua creazione
        /// </summary>
        public FM_Measure()
        {
            // Numeric fields that the file may not provide start at INVALID_VALUE so that callers
            // can tell a missing value from a parsed zero. ack starts at 1 when no ACK line is
            // found.
            revised = false;
            site = "unknown";
            ack = 1;
            temperature = INVALID_VALUE;
            pressure = INVALID_VALUE;
            latitude = INVALID_VALUE;
            longitude = INVALID_VALUE;
            elevation = INVALID_VALUE;
            positionError = INVALID_VALUE;
            elevationError = INVALID_VALUE;
            soilt =INVALID_VALUE;
            air_rh= INVALID_VALUE;
            soilrh= INVALID_VALUE;
        }

        /// <summary>
        /// Marker for a missing or unusable value. ParseFile also assigns it when a matching sensor
        /// has no samples. It is a public static field that is not read-only, so code anywhere can
        /// change it.
        /// </summary>
        public static double INVALID_VALUE = -1000000.00;

        /// <summary>
        /// Indica la versione del file da cui Flux
        /// Manager ha estratto la misura
        /// </summary>
        public FILE_VERSION fileVersion;

        /// <summary>
        ///Percorso del file da cui è stata estrativa la misura
        /// </summary>
        public string path;

        /// <summary>
        /// Data di estrazione della misura
        /// </summary>
        public DateTime date;             

        /// <summary>
        /// Specifica se la misura è stata revisionata oppure no
        /// </summary>
        public bool revised;

        /// <summary>
        /// Data e ora di revisione della misura
        /// </summary>
        public DateTime revisionDate;      

        /// <summary>
        /// Indentificativo del sito di campionamento
        /// </summary>
        public string site;

        /// <summary>
        /// Indetificativo del punto di campionamento
        /// </summary>
        public string point;

        /// <summary>
        /// Numero seriale dello strumento usato per la raccolta
        /// </summary>
        public string instrument;

        /// <summary>
        /// Coordinate geografiche del punto di campionamento
        /// </summary>
        public double latitude;

        /// <summary>
        /// Coordinate geografiche del punto di campionamento
        /// </summary>
        public double longitude;

        /// <summary>
        /// Altezza sul livello del mare del punto di di campionamento
        /// </summary>
        public double elevation;

        /// <summary>
        /// Errore posizione GPS
        /// </summary>
        public double positionError;

        /// <summary>
        /// Errore elevazione GPS
        /// </summary>
        public double elevationError;

        /// <summary>
        /// Temperatura dell'aria nel momento di estrazion edella misura
        /// </summary>
        public double temperature;

        /// <summary>
        /// PRessione atmosferica nel momento di estrazione della misura
        /// </summary>
        public double pressure;

        /// <summary>
        /// These three are filled at the end of ParseFile from sensors whose conf matches fixed bit
        /// combinations, using the average for autosample sensors and the sample mean otherwise.
        /// They stay INVALID_VALUE when no sensor matches.
        /// </summary>
        public double air_rh;
        public double soilt;
        public double soilrh;

        /// <summary>
        /// Camera di misurazione
        /// </summary>
        public AC_TYPE accumulationChamber;

        /// <summary>
        /// Note dell'operatore
        /// </summary>
        public string note;

        /// <summary>
        /// Numero di sensori utilizzati
        /// </summary>
        public int numSensors;

        /// <summary>
        /// Costanti di calibrazione dell' ACK
        /// </summary>
        public double ack;

        /// <summary>
        /// Numero di canali di misura utilizzati
        /// </summary>
        public int numTracks;

        /// <summary>
        /// Numero di campioni totali della misura
        /// </summary>
        public int numSamples;

        /// <summary>
        /// Set only from the record-length line of files later than version 2; otherwise it stays
        /// zero.
        /// </summary>
        public double recordLength;

        /// <summary>
        /// Elenco dei sensori utilizzati per l'acquisizione della misura
        /// </summary>
        public FM_Sensor[] sensors;
    }

    public class SensorType
    {
        public string device;
        public int id;
        public string name;
    }
}
