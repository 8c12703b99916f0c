/*
 * Checks the map code directly: LL2UTM.convertToUTM in both hemispheres and on an out-of-range
 * input, Kriging.calc_krig on a five-point grid, and cancelling a flux map through its progress
 * form.
 */
using System;
using System.IO;
using FluxRevision.Map;
using Xunit;

namespace FluxRevision.Tests
{
    /// <summary>
    /// The UTM positions and the kriging interpolation of the flux map.
    /// </summary>
    [Collection("program")]
    public class MapTests
    {
        [Fact]
        public void ConvertToUtm_GivesZoneEastingAndNorthingOnBothHemispheres()
        {
            double east, north, southEast, southNorth;
            int zone, southZone;
            // The first argument is the longitude; 15 is the central meridian of zone 33, so the
            // easting is 500000 m.
            Assert.True(LL2UTM.convertToUTM(15, 37.75, out east, out north, out zone));
            Assert.Equal(33, zone);
            Assert.Equal(500000, east, 3);
            Assert.InRange(north, 4178000, 4180000);
            LL2UTM.convertToUTM(15.5, 37.75, out east, out north, out zone);
            // The same longitude south of the equator gives zone -33, the same easting, and a
            // northing that adds up with the northern one to 10,000,000 m.
            Assert.True(LL2UTM.convertToUTM(15.5, -37.75, out southEast, out southNorth, out southZone));
            Assert.Equal(-33, southZone);
            Assert.InRange(southEast, 540000, 550000);
            Assert.Equal(east, southEast, 3);
            Assert.InRange(north + southNorth, 9999999, 10000001);
            // A longitude of 200 is refused, and zone comes back as 0.
            Assert.False(LL2UTM.convertToUTM(200, 10, out east, out north, out zone));
            Assert.Equal(0, zone);
        }

        [Fact]
        public void Kriging_ReproducesItsControlPoints()
        {
            Vec[] points = { new Vec(0, 0, 5), new Vec(30, 0, 9), new Vec(0, 40, 2), new Vec(50, 50, 7), new Vec(20, 35, 4) };
            // A 1 by 6 grid: the five control positions with z set to 0, plus the free cell at
            // (15, 15).
            Vec[,] grid = new Vec[1, points.Length + 1];
            for (int i = 0; i < points.Length; i++)
                grid[0, i] = new Vec(points[i].x, points[i].y, 0);
            grid[0, points.Length] = new Vec(15, 15, 0);
            using (MainForm main = new MainForm())
            {
                // calc_krig runs with a MainForm set in Notify.main and shown with ShowForm(1),
                // and the ProgressForm left open afterwards is closed here.
                Notify.main = main;
                main.ShowForm(1);
                Kriging.calc_krig(points, grid, 40, 0, 10, 1);
                Ui.Open<ProgressForm>().Close();
            }
            // Each control value must come back to 6 decimals, and the free cell must lie between
            // the lowest and highest values, 2 and 9.
            for (int i = 0; i < points.Length; i++)
                Assert.Equal(points[i].z, grid[0, i].z, 6);
            Assert.True(grid[0, points.Length].z > 2 && grid[0, points.Length].z < 9);
        }

        [Fact]
        public void FluxMap_CancelStopsTheKrigingWithoutAnError()
        {
            string folder = Data.Copy("flux");
            string text = File.ReadAllText(Path.Combine(folder, "m01.txt"));
            // Thirty more copies of m01, named m10 to m39, get spread positions: i = 12 gives
            // 15.0012E and 37.754N, since 84 % 40 is 4.
            for (int i = 10; i < 40; i++)
                File.WriteAllText(Path.Combine(folder, "m" + i + ".txt"), text.Replace("15.000000E", "15.00" + i + "E").Replace("37.750000N", "37.75" + (i * 7 % 40) + "N"));
            bool cancelled = false;
            Ui.FluxMap(folder, delegate
            {
                ProgressForm progress = Ui.Open<ProgressForm>();
                // Cancel is clicked once the progress label reaches step 2/2.
                return progress != null && progress.labelStep.Text.EndsWith("2/2") && Ui.Click("Cancel");
            }, delegate
            {
                // Notify.GetStop must report the stop, and the map window must still open after
                // the progress form closes.
                cancelled = Notify.GetStop();
                return Ui.Open<ProgressForm>() == null && Ui.Open<SplineForm>() != null;
            });
            Assert.True(cancelled);
        }
    }
}
