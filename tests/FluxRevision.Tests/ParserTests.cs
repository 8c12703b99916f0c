using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

namespace FluxRevision.Tests
{
    /// <summary>
    /// The file layouts that FluxManagerParser reads and that Measure.ReviseFile rewrites.
    /// </summary>
    [Collection("program")]
    public class ParserTests
    {
        [Theory]
        [InlineData("formats", "v2.txt", FILE_VERSION.VERSIONE_2, "21", "2003-04-03T11:20:05", 50, 380.60, 5.0, 40.0)]
        [InlineData("formats", "v3.txt", FILE_VERSION.VERSIONE_3, "22", "2010-05-22T10:22:00", 120, 1.991, 10.0, 60.0)]
        [InlineData("flux", "m01.txt", FILE_VERSION.VERSIONE_4, "1", "2010-05-10T10:10:00", 120, 2.005, 10.0, 60.0)]
        [InlineData("formats", "v5.txt", FILE_VERSION.VERSIONE_5, "23", "2010-05-23T10:23:00", 120, 2.001, 10.0, 60.0)]
        public void ParseFile_ReadsEveryLayout(string sample, string file, FILE_VERSION version, string point, string date, int samples, double firstOfLastSensor, double left, double right)
        {
            Measure m = Data.Sample(sample, file);
            FM_Sensor last = m.sensors[m.sensors.Length - 1];
            Assert.Equal(version, m.fileVersion);
            Assert.Equal(point, m.point);
            Assert.Equal(DateTime.Parse(date, System.Globalization.CultureInfo.InvariantCulture), m.date);
            Assert.False(m.revised);
            Assert.Equal(samples, last.samples.Length);
            Assert.Equal(firstOfLastSensor, last.samples[0].value);
            Assert.Equal(left, m.sensors[0].leftLimit);
            Assert.Equal(right, m.sensors[0].rightLimit);
            Assert.NotEqual(FM_Measure.INVALID_VALUE, m.latitude);
        }

        [Theory]
        [InlineData("")]
        [InlineData("Some Other Instrument Data File Version 4.0\nTIME:\t10-05-2010 10:10:00\n")]
        [InlineData("CytaRo Flux Manager Data File Version 4.0\nSAMPLES#:\t2\nSENSOR#1\nSENSOR_TYPE:\tCO2\nRECORD TRACKS\n#\tTIME\tCO2\t\n0\t0.0\t400\t\n1\t1.0\t401\t\n")]
        public void ParseFile_RejectsEmptyUnknownAndCorruptFiles(string text)
        {
            string file = Path.Combine(Data.Empty(), "bad.txt");
            File.WriteAllText(file, text);
            Assert.Null(FluxManagerParser.ParseFile(file));
        }

        [Fact]
        public void ParseFile_KeepsAnAutosampleSensorThatHasNoColumn()
        {
            Measure m = Data.Sample("formats", "autosample.txt");
            Assert.Equal(55.5, m.air_rh);
            Assert.Equal(2.002, m.sensors[1].samples[0].value);
            Assert.Equal(120, m.sensors[1].samples.Length);
            Assert.Null(m.sensors[2].samples);
            Assert.True(double.IsNaN(m.sensors[2].media));
        }

        [Fact]
        public void ParseFile_SmoothsEachSampleWithTheMedianOfItsRawNeighbours()
        {
            string file = Path.Combine(Data.Empty(), "spike.txt");
            // Raw values 1, 9, 2, 8 become 1, 2, 8, 8. Each inner value is the median of its raw
            // neighbours: (1, 9, 2) gives 2 and (9, 2, 8) gives 8. The ends keep their value.
            // Medians of already smoothed values would give 2 in third place.
            File.WriteAllText(file, "CytaRo Flux Manager Data File Version 4.0\nSAMPLES#:\t4\nSENSOR#1\nSENSOR_TYPE:\tCO2\nTRACK:\tON\n" +
                "RECORD TRACKS\n#\tTIME\tCO2\t\n0\t0.0\t1\t\n1\t1.0\t9\t\n2\t2.0\t2\t\n3\t3.0\t8\t\n");
            FM_Sample[] samples = FluxManagerParser.ParseFile(file).sensors[0].samples;
            Assert.Equal(new double[] { 1, 2, 8, 8 }, Array.ConvertAll(samples, s => s.value));
        }

        /// <summary>
        /// The files keep dot decimals whatever the culture, such as Italian with its decimal
        /// comma.
        /// </summary>
        [Theory]
        [InlineData("flux", "m01.txt", 0, "")]
        [InlineData("flux", "m01.txt", 1, "")]
        [InlineData("formats", "v2.txt", 0, "")]
        [InlineData("flux", "m01.txt", 0, "it-IT")]
        public void ReviseFile_RewritesTheRevisionAndTheLimitsAndKeepsEveryRecord(string sample, string file, int sensor, string culture)
        {
            CultureInfo current = Thread.CurrentThread.CurrentCulture;
            // An empty name selects the invariant culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                Revise(sample, file, sensor);
            }
            finally
            {
                // The culture is restored even on failure, since the collection's tests share this
                // thread's settings.
                Thread.CurrentThread.CurrentCulture = current;
            }
        }

        static void Revise(string sample, string file, int sensor)
        {
            string folder = Data.Copy(sample);
            string path = Path.Combine(folder, file);
            int lines = File.ReadAllLines(path).Length;
            Measure m = new Measure(Data.Parse(folder, file));
            FM_Sensor s = m.sensors[sensor];
            s.leftLimit = 20;
            s.rightLimit = 35;
            // Built before the rewrite, so the sensor's errq can be compared with the one read
            // back.
            new FluxCurve(m, s);
            DateTime when = new DateTime(2026, 12, 1, 8, 30, 15);
            Ui.Run(() => Assert.True(m.ReviseFile(when, s.device, s.id)));

            // The revision rewrites lines in place, so the line count must not change.
            Assert.Equal(lines, File.ReadAllLines(path).Length);
            FM_Measure back = Data.Parse(folder, file);
            Assert.True(back.revised);
            Assert.Equal(when, back.revisionDate);
            Assert.Equal(20, back.sensors[sensor].leftLimit);
            Assert.Equal(35, back.sensors[sensor].rightLimit);
            Assert.Equal(s.errq, back.sensors[sensor].errq, 3);
            Assert.Equal(s.samples.Length, back.sensors[sensor].samples.Length);
            Assert.Equal(s.samples[s.samples.Length - 1].value, back.sensors[sensor].samples[s.samples.Length - 1].value);
        }

        [Fact]
        public void ReviseFile_FailsWhenTheFileCannotBeReadOrHasNoSuchSensor()
        {
            Measure m = Data.Sample("flux", "m01.txt");
            FM_Sensor s = m.sensors[0];
            bool noSensor = true, told = false;
            // The file exists but has no sensor 99, so the call must return false.
            m.path = Path.Combine(Data.Copy("flux"), "m01.txt");
            Ui.Run(() => noSensor = m.ReviseFile(DateTime.Now, s.device, 99));
            // With a missing file, the call returns false and shows a message naming the file.
            m.path = Path.Combine(Data.Empty(), "gone.txt");
            bool noFile = true;
            Ui.Run(() => noFile = m.ReviseFile(DateTime.Now, s.device, s.id),
                () => (told = Ui.Message("gone.txt")) && Ui.Click("OK"));
            Assert.False(noSensor);
            Assert.False(noFile);
            Assert.True(told);
        }
    }
}
