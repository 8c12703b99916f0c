using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace FluxRevision
{
    /// <summary>
    /// A measure with a recalculation flag and its own m-prefixed result values.
    /// </summary>
    public class Measure : FM_Measure {
        public bool selected;           // whether to recalculate
        public double mflux, merrq, maverage, mstddev;
        public int id;

        public Measure() {
            mflux = 0;
            merrq = 0;
        }

        // copy constructor from FM_Measure
        public Measure(FM_Measure m) {
            fileVersion = m.fileVersion;
            path = m.path;
            date = m.date;
            revised = m.revised;
            revisionDate = m.revisionDate;
            site = m.site;
            point = m.point;
            latitude = m.latitude;
            longitude = m.longitude;
            elevation = m.elevation;
            positionError = m.positionError;
            elevationError = m.elevationError;
            temperature = m.temperature;
            pressure = m.pressure;
            air_rh = m.air_rh;
            soilt = m.soilt;
            soilrh = m.soilrh;
            accumulationChamber = m.accumulationChamber;
            note = m.note;
            numSensors = m.numSensors;
            ack = m.ack;
            numTracks = m.numTracks;
            numSamples = m.numSamples;
            recordLength = m.recordLength;
            sensors = m.sensors;
            mflux = 0;
            merrq = 0;
            maverage = 0;
            mstddev = 0;
            selected = true;
        }

        /*
         * scrittura del file text .DS -per l'aggiornamento del flusso alla fine della calibrazione (anche in automatico)
         * 
         */

        public bool ReviseFile(DateTime date, string deviceId, int sensorId) {
            try {
                //apro il file in lettura
                    StreamReader f1 = new StreamReader(path, System.Text.Encoding.UTF8);
                    List<string> prev = new List<string>();
                    List<string> post = new List<string>();
                    string s = f1.ReadLine();
                    while (s != null) {
                        prev.Add(s);
                        s = f1.ReadLine();
                    }
                    f1.Close();
                    string date_to_print = "";
                    if (fileVersion == FILE_VERSION.VERSIONE_2) {
                        // Version 2 stamps use dd-MM-yyyy_HHhmmmsss after "REVISION=". Other
                        // versions use dd-MM-yyyy HH:mm:ss after "REVISION:".
                        date_to_print = date.ToString("dd") + "-" + date.ToString("MM") + "-" + date.ToString("yyyy") + "_" + date.ToString("HH") + "h" + date.ToString("mm") + "m" + date.ToString("ss") + "s";
                        date_to_print = "REVISION=\t" + date_to_print;
                    }
                    else {
                        date_to_print = date.ToString("dd") + "-" + date.ToString("MM") + "-" + date.ToString("yyyy") + " " + date.ToString("HH") + ":" + date.ToString("mm") + ":" + date.ToString("ss");
                        date_to_print = "REVISION:\t" + date_to_print;
                    }

                    post.Add(prev[0]);		// header
                    post.Add(date_to_print);
                    FM_Sensor sensor = null;
                    // If several sensors match, the last one in the array is used.
                    foreach (FM_Sensor sensore in sensors) {
                        if (sensore.id == sensorId && sensore.device.Equals(deviceId))
                            sensor = sensore;
                    }
                    if (sensor != null) {
                        string idToWrite = "xxx";
                        string idToWrite2 = "xxx";
                        // Version 2 files store the id as two-digit upper-case hex, so id 10 is
                        // written "0A". Other versions store it in decimal. idToWrite2 is the
                        // device-qualified form.
                        if (fileVersion == FILE_VERSION.VERSIONE_2)
                            idToWrite = "SENSOR_ID=\t" + string.Format("{0:X2}", (sensor.id));
                        else
                            idToWrite = "SENSOR_ID:\t" + (sensor.id);
                        idToWrite2 = "SENSOR_ID:\t" + sensor.device + ":" + sensor.id;
                        int limitsLine = -1;


                        for (int i = 0; i < prev.Count; i++) {
                            if (prev[i].Contains("SENSOR_ID")) {
                                // Text after the first 10 characters ("SENSOR_ID:" or
                                // "SENSOR_ID=") that still holds a ':' marks the device-qualified
                                // form. The comparison is case-insensitive against the whole line.
                                if (prev[i].Substring(10).Contains(":")) {
                                    if (String.Compare(prev[i], idToWrite2, true) == 0) {
                                        // The limits block is taken to start five lines below the
                                        // matching SENSOR_ID line.
                                        limitsLine = i + 5;
                                        break;
                                    }
                                }
                                else {
                                    if (String.Compare(prev[i], idToWrite, true) == 0) {
                                        limitsLine = i + 5;
                                        break;
                                    }
                                }
                            }
                        }

                        // At least five lines must exist from limitsLine on, since version 2
                        // replaces four lines and resumes copying after them.
                        if (limitsLine == -1 || limitsLine + 4 >= prev.Count) {
                            MessageBox.Show("I couldn't update the file", "Flux Revision");
                            return false;
                        }
                        // The old block ends at the next "SENSOR#" line, or failing that at
                        // "RECORD TRACKS".
                        int nextBlockLine = -1;
                        for (int i = limitsLine + 1; i < prev.Count; i++) {
                            if (prev[i].Contains("SENSOR#")) {
                                nextBlockLine = i;
                                break;
                            }
                        }
                        if (nextBlockLine < 0) {
                            for (int i = limitsLine + 1; i < prev.Count; i++) {
                                if (prev[i].Contains("RECORD TRACKS")) {
                                    nextBlockLine = i;
                                    break;
                                }
                            }
                        }
                        // Version 2 records follow the SR= line at once.
                        if (fileVersion == FILE_VERSION.VERSIONE_2)
                            nextBlockLine = limitsLine + 4;
                        // Copies everything between the header area and the start of the old
                        // limits block unchanged.
                        for (int i = 2; i < limitsLine; i++) {
                            post.Add(prev[i]);
                        }
                        //					FILL WITH NEW VALUE OF FLUX

                        if (fileVersion == FILE_VERSION.VERSIONE_2) {
                            // Invariant culture keeps '.' as the decimal separator in every
                            // locale. The FLUX line holds the fitted slope, not the flux field.
                            post.Add("LEFT_LIMIT(sec)=\t" + sensor.leftLimit.ToString("0.000", CultureInfo.InvariantCulture));
                            post.Add("RIGHT_LIMIT(sec)=\t" + sensor.rightLimit.ToString("0.000", CultureInfo.InvariantCulture));
                            post.Add("FLUX=\t" + sensor.slope.ToString("0.000", CultureInfo.InvariantCulture) + " " + sensor.unit + "/s");
                            post.Add("SR=\t" + sensor.errq.ToString("0.000", CultureInfo.InvariantCulture));
                        }
                        else {
                            post.Add("LEFT_LIMIT (sec):\t" + sensor.leftLimit.ToString("0.0", CultureInfo.InvariantCulture));
                            post.Add("RIGHT_LIMIT (sec):\t" + sensor.rightLimit.ToString("0.0", CultureInfo.InvariantCulture));
                            // Scientific notation: a slope of 0.00123 is written "1.230E-03".
                            post.Add("FLUX (" + sensor.unit + "/sec):\t" + sensor.slope.ToString("0.000E+00", CultureInfo.InvariantCulture));
                            post.Add("FLUX (moles/m^2/day):\t" + sensor.flux.ToString("0.000E+00", CultureInfo.InvariantCulture));
                            post.Add("R^2:\t" + sensor.errq.ToString("0.000", CultureInfo.InvariantCulture));
                            // Six lines in all, ending with a blank separator line before the next
                            // block.
                            post.Add("");
                        }

                        for (int i = nextBlockLine; i < prev.Count; i++) {
                            post.Add(prev[i]);
                        }

                        StreamWriter f2 = new StreamWriter(path, false, System.Text.Encoding.UTF8);
                        for (int i = 0; i < post.Count; i++)
                            f2.WriteLine(post[i]);
                        f2.Close();
                    }
                    else
                        return false;
                
            }
            catch (Exception e) {
                MessageBox.Show(e.Message, "Flux Revision");
                return false;
            }
            return true;
        }
    }
}
