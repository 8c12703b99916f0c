using System;
using Xunit;

namespace FluxRevision.Tests
{
    /// <summary>
    /// The chamber factor and the regression windows that FluxCurve computes a flux from.
    /// </summary>
    [Collection("program")]
    public class FluxCurveTests
    {
        /// <summary>
        /// The constructor sets m.ack, and the curve itself is thrown away.
        /// </summary>
        static double Ack(AC_TYPE chamber)
        {
            Measure m = Data.Sample("custom", "custom.txt");
            // The sample is already a custom chamber, so custom leaves it as read.
            if (chamber != AC_TYPE.custom)
                m.accumulationChamber = chamber;
            new FluxCurve(m, m.sensors[0]);
            return m.ack;
        }

        [Fact]
        public void Ack_FollowsTheChamberAndACustomChamberTakesItsAreaInSquareCentimetres()
        {
            // The chamber settings are static, and a custom chamber reads them.
            XmlHandler.chamber_area = 712;
            XmlHandler.chamber_volume = 6878;
            Assert.Equal(AC_TYPE.custom, Data.Sample("custom", "custom.txt").accumulationChamber);
            Assert.Equal(0.3411, Ack(AC_TYPE.A), 4);
            // With 712 and 6878, a custom chamber gives the same factor as type C. That only holds
            // if the area is taken in square centimetres.
            Assert.Equal(Ack(AC_TYPE.C), Ack(AC_TYPE.custom), 10);
        }

        /// <summary>
        /// 120 samples a second apart: flat with noise up to 40 s, a clean rise of 1 a second up
        /// to 80 s, then a noisy rise of 4 a second.
        /// </summary>
        static FluxCurve Curve(int minimumNumberOfPoints = 30)
        {
            FM_Sensor s = new FM_Sensor();
            s.unit = "ppm";
            s.samples = new FM_Sample[120];
            for (int t = 0; t < 120; t++)
            {
                s.samples[t] = new FM_Sample();
                s.samples[t].time = t;
                double noise = t % 2 == 0 ? -1 : 1;
                // For example, t = 60 gives 420, and t = 90 gives 480 plus or minus 3. Both rises
                // meet at 440 at t = 80.
                s.samples[t].value = t < 40 ? 400 + noise : t < 80 ? 400 + (t - 40) : 440 + 4 * (t - 80) + 3 * noise;
            }
            Measure m = new Measure();
            // With an ack of 2, every flux is twice its slope.
            m.ack = 2;
            m.sensors = new[] { s };
            // The minimum is a static setting, so each curve sets its own before it is built.
            XmlHandler.minimum_number_of_points = minimumNumberOfPoints;
            return new FluxCurve(m, s);
        }

        [Fact]
        public void CalculateBestRegression_FindsTheWindowThatEachModeAsksFor()
        {
            FluxCurve curve = Curve();
            FM_Sensor s = curve.sensor;

            curve.CalculateBestRegression(COMPUTE_MODE.LOWESTDEVIATION);
            // The flat part has noise of plus or minus 1, so its deviation stays near 1.
            Assert.True(s.leftLimit < 12 && s.rightLimit <= 42, s.leftLimit + " " + s.rightLimit);
            Assert.True(s.standardDeviation < 1.1);

            curve.CalculateBestRegression(COMPUTE_MODE.MAXEERQ);
            // Only the clean rise fits a line exactly.
            Assert.True(s.leftLimit >= 40 && s.rightLimit <= 79, s.leftLimit + " " + s.rightLimit);
            Assert.Equal(1, s.slope, 6);
            Assert.Equal(1, s.errq, 6);

            curve.CalculateBestRegression(COMPUTE_MODE.MAXSLOPE);
            // The steepest part is the noisy rise, but the window still spans at least the
            // 30-point minimum.
            Assert.True(s.leftLimit >= 79 && s.rightLimit - s.leftLimit >= 30, s.leftLimit + " " + s.rightLimit);
            Assert.Equal(2 * s.slope, s.flux, 10);

            curve.CalculateBestRegression(COMPUTE_MODE.BESTPRODUCT);
            Assert.True(s.leftLimit >= 79, s.leftLimit + " " + s.rightLimit);
        }

        [Fact]
        public void CalculateBestRegression_WithAMinimumOfAtLeastTheSampleCountFitsThemAll()
        {
            // A minimum of 120 points equals the sample count, so the only possible window is 0 to
            // 119.
            FluxCurve curve = Curve(120);
            FM_Sensor s = curve.sensor;
            curve.CalculateBestRegression(COMPUTE_MODE.MAXSLOPE);
            Assert.Equal(0, s.leftLimit);
            Assert.Equal(119, s.rightLimit);
            double slope = s.slope;
            // Refitting between the same limits must give the same slope.
            curve.CalculateUserRegression();
            Assert.Equal(slope, s.slope, 10);
        }

        [Fact]
        public void CalculateBestRegression_FixedKeepsTheLimitsAndResetsThoseBeyondTheData()
        {
            FluxCurve curve = Curve();
            FM_Sensor s = curve.sensor;
            s.leftLimit = 45;
            s.rightLimit = 70;
            curve.CalculateBestRegression(COMPUTE_MODE.FIXED);
            Assert.Equal(45, s.leftLimit);
            Assert.Equal(70, s.rightLimit);
            Assert.Equal(1, s.slope, 6);

            // The right limit lies past the last sample time, 119, so both limits reset to the
            // full range, even though 118.5 lies within it.
            s.leftLimit = 118.5;
            s.rightLimit = 500;
            curve.CalculateBestRegression(COMPUTE_MODE.FIXED);
            Assert.Equal(0, s.leftLimit);
            Assert.Equal(119, s.rightLimit);
        }
    }
}
