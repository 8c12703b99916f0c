using System;
using System.Collections.Generic;

namespace FluxRevision {
    // Ogni sample è una lettura del sensore in un ben preciso istante.
    public class FM_Sample {
        public double time;
        public double value;
        public FM_Sample() {
        }
    }

    public class FM_Sensor {
        public string device;

        // sensor information
        public int id, conf;               // the sensor id and configuration number
        public TRACK_TYPE track;
        public bool filter;
        public SENSOR_TYPE type;
        public string name, unit;                   // the name and unit of the sensor
        public int status;
        public double fs;

        public double leftLimit;           // optimal limit for left fit
        public double rightLimit;          // optimal limit for right fit

        // computed optimal flux value
        public double flux; 			// the flux equivalent
        public double slope;               // the slope of the fitted line
        public double slope_err;           // the error of the slope
        public double errq;                // the R^2 value of the fitted line
        public double average;
        public double standardDeviation;

        // the data
        public double minValue, maxValue;      // minimum and maximum values of the data
        public double mediana, media;       // median and mean of the data
        public FM_Sample[] samples;       // the samples that composed the sensor data

        public FM_Sensor() {
            type = SENSOR_TYPE.DIGITAL;
        }

        /// <summary>
        /// Resets the statistics first. With null or empty samples, media and mediana stay NaN,
        /// minValue stays Double.MaxValue and maxValue stays Double.MinValue.
        /// </summary>
        public void CalcMediaMedianaMinimoMassimo() {
            media = Double.NaN;
            mediana = Double.NaN;
            minValue = Double.MaxValue;
            maxValue = Double.MinValue;
            double somma = 0;
            // An autosample sensor without a column in the records has no samples.
            if (samples == null)
                return;
            // The values go into a separate list so that sorting for the median leaves samples in
            // their original order.
            List<double> mediane = new List<double>();
            foreach (FM_Sample s in samples) {
                mediane.Add(s.value);
                if (s.value < minValue)
                    minValue = s.value;
                if (s.value > maxValue)
                    maxValue = s.value;
                somma += s.value;
            }
            mediane.Sort();
            int size = mediane.Count;
            if (size > 0) {
                // For an even count the median is the mean of the two middle values: size 4 gives
                // pos 2 and averages sorted [1] and [2]. For size 5 it is sorted [2].
                int pos = size / 2;
                if (size % 2 == 0) {
                    mediana = (mediane[pos] + mediane[pos - 1]) / 2;
                }
                else {
                    mediana = mediane[pos];
                }
                media = somma / size;
            }
        }

        /// <summary>
        /// Each sample is copied into a new FM_Sample, so the clone's samples can change without
        /// touching this sensor. samples must not be null, because its Length is read
        /// unconditionally.
        /// </summary>
        public FM_Sensor Clone() {
            FM_Sensor s = new FM_Sensor();
            s.device = this.device;
            s.id = this.id;
            s.conf = this.conf;
            s.track = this.track;
            s.filter = this.filter;
            s.type = this.type;
            s.name = this.name;
            s.unit = this.unit;
            s.status = this.status;
            s.fs = this.fs;
            s.leftLimit = this.leftLimit;
            s.rightLimit = this.rightLimit;
            s.flux = this.flux;
            s.slope = this.slope;
            s.slope_err = this.slope_err;
            s.errq = this.errq;
            s.average = this.average;
            s.standardDeviation = this.standardDeviation;
            s.minValue = this.minValue;
            s.maxValue = this.maxValue;
            s.media = this.media;
            s.mediana = this.mediana;
            s.samples = new FM_Sample[this.samples.Length];
            for (int i = 0; i < this.samples.Length; i++) {
                s.samples[i] = new FM_Sample();
                s.samples[i].time = this.samples[i].time;
                s.samples[i].value = this.samples[i].value;
            }
            return s;
        }
    }
}
