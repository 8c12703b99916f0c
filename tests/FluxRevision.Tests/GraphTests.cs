using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace FluxRevision.Tests
{
    /// <summary>
    /// The flux graph window: its limits, axes and exports.
    /// </summary>
    [Collection("program")]
    public class GraphTests
    {
        /// <summary>
        /// Selecting the first row opens one window per species of that measure.
        /// </summary>
        static bool SelectFirst()
        {
            Ui.List.list.Items[0].Selected = true;
            return true;
        }

        /// <summary>
        /// The first window is the CO2 one.
        /// </summary>
        static FluxCurveGraph Co2Window
        {
            get { return Ui.Open<MainForm>().graphlist[0]; }
        }

        /// <summary>
        /// Calls the graph's mouse handlers directly by name, always with the left button.
        /// </summary>
        static void Mouse(Graph g, string what, int clicks, int x, int y)
        {
            Ui.Call(g, what, new MouseEventArgs(MouseButtons.Left, clicks, x, y, 0));
        }

        /// <summary>
        /// The time and value range that the graph draws.
        /// </summary>
        static double[] Axes(Graph g)
        {
            // Reads private fields by name, so renaming minT, maxT, minV or maxV breaks this.
            return Array.ConvertAll(new[] { "minT", "maxT", "minV", "maxV" }, name => (double)typeof(Graph).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(g));
        }

        [Fact]
        public void DraggingALimit_RefitsBetweenTheLimitsAndClosingAsksToSaveIt()
        {
            string folder = Data.Copy("flux");
            FM_Sensor co2 = null;
            string slopeBox = null;
            bool asked = false;
            Control[] limits = null;
            Ui.Session(folder, MODE.flux, Ui.Listed, SelectFirst, delegate
            {
                FluxCurveGraph window = Co2Window;
                Graph g = Ui.Find<Graph>(window);
                // The two limit markers are child controls of Graph. They are copied now so their
                // disposal can be checked after the window closes.
                limits = new Control[g.Controls.Count];
                g.Controls.CopyTo(limits, 0);
                // Drags the left limit from the left edge to a quarter of the width.
                Mouse(g, "OnMouseDown", 1, 1, g.Height / 2);
                Mouse(g, "OnMouseMove", 0, g.Width / 4, g.Height / 2);
                Mouse(g, "OnMouseUp", 1, g.Width / 4, g.Height / 2);
                co2 = window.flux.sensor;
                slopeBox = Ui.Get<TextBox>(window, "tb_result0").Text;
                // Posted, so that the save prompt raised by closing is answered by the next step
                // rather than blocking this one.
                Ui.Post(window.Close);
                return true;
            },
                () => (asked = Ui.Message("have changed")) && Ui.Click("Yes"),
                () => Ui.Open<MainForm>().graphlist[0].Text == "");
            Assert.True(co2.leftLimit > 15 && co2.leftLimit < 40 && co2.leftLimit % 1 == 0, co2.leftLimit.ToString());
            // Only the left limit was dragged, so the right one keeps the file's 60.
            Assert.Equal(60, co2.rightLimit);
            // A fresh curve with the same left limit must fit the same slope, so the drag refits
            // exactly as the constructor does.
            Measure fresh = Data.Sample("flux", "m01.txt");
            fresh.sensors[0].leftLimit = co2.leftLimit;
            new FluxCurve(fresh, fresh.sensors[0]);
            Assert.Equal(fresh.sensors[0].slope, co2.slope, 10);
            // The slope box shows three decimals.
            Assert.Equal(co2.slope.ToString("0.000"), slopeBox);
            Assert.True(asked);
            Assert.Equal(co2.leftLimit, Data.Parse(folder, "m01.txt").sensors[0].leftLimit);
            Assert.Equal(2, limits.Length);
            // Closing disposes the limit markers along with the window.
            Assert.All(limits, c => Assert.True(c.IsDisposed));
        }

        [Fact]
        public void Axes_FollowMaxMinDataRangeZoomAndDoubleClick()
        {
            List<double[]> axes = new List<double[]>();
            double min = double.MaxValue, max = double.MinValue;
            List<Cursor> cursors = new List<Cursor>();
            bool invalid = false;
            Ui.Session(Data.Copy("flux"), MODE.flux, Ui.Listed, SelectFirst, delegate
            {
                FluxCurveGraph window = Co2Window;
                Graph g = Ui.Find<Graph>(window);
                foreach (FM_Sample s in window.flux.sensor.samples)
                {
                    min = Math.Min(min, s.value);
                    max = Math.Max(max, s.value);
                }
                Ui.Get<TextBox>(window, "tb_max").Text = "500";
                Ui.Get<TextBox>(window, "tb_min").Text = "350";
                Ui.Get<Button>(window, "bt_maxmin").PerformClick();
                axes.Add(Axes(g));

                Ui.Get<Button>(window, "bt_datarange").PerformClick();
                axes.Add(Axes(g));

                Ui.Get<Button>(window, "bt_zoom").PerformClick();
                cursors.Add(g.Cursor);
                Mouse(g, "OnMouseDown", 1, g.Width / 3, g.Height / 3);
                Mouse(g, "OnMouseMove", 0, g.Width / 2, g.Height / 2);
                Mouse(g, "OnMouseUp", 1, g.Width / 2, g.Height / 2);
                cursors.Add(g.Cursor);
                axes.Add(Axes(g));

                // A double click widens the value axis outward to multiples of 2.5 around all the
                // data.
                Mouse(g, "OnMouseDoubleClick", 2, 10, 10);
                axes.Add(Axes(g));

                Ui.Get<TextBox>(window, "tb_max").Text = "high";
                return Ui.Click("Set Max/Min");
            },
                () => (invalid = Ui.Message("Invalid value")) && Ui.Click("OK"));

            // The time axis keeps the full range of 0 to 119, and the value axis takes 350 and 500
            // exactly.
            Assert.Equal(new double[] { 0, 119, 350, 500 }, axes[0]);
            // Zoom shows the cross cursor until the rectangle is released.
            Assert.Equal(new[] { Cursors.Cross, Cursors.Default }, cursors);
            Assert.Equal(new double[] { 0, 119, min, max }, axes[1]);
            // A rectangle from a third to a half of the size narrows both axes inside the data.
            Assert.True(axes[2][0] > 0 && axes[2][1] < 119 && axes[2][2] > min && axes[2][3] < max);
            Assert.True(axes[3][2] <= min && axes[3][3] >= max && axes[3][2] % 2.5 == 0 && axes[3][3] % 2.5 == 0);
            Assert.True(invalid);
        }

        [Fact]
        public void AxisSteps_RoundOutwardToTheScaleOfTheFullScale()
        {
            Measure m = Data.Sample("flux", "m01.txt");
            // The JPEG size given here, 800 by 600, is the size an exported image takes.
            using (FluxCurveGraph window = new FluxCurveGraph(null, new FluxCurve(m, m.sensors[0]), 800, 600, "black"))
            {
                Graph g = Ui.Find<Graph>(window);
                // Both functions round to a multiple of the step: down gives 5 for 7.3 and -7.5
                // for -7.3.
                Assert.Equal(5, g.RoundDown(7.3, 2.5), 10);
                Assert.Equal(-7.5, g.RoundDown(-7.3, 2.5), 10);
                Assert.Equal(0, g.RoundDown(1, 2.5));
                Assert.Equal(7.5, g.RoundUp(7.3, 2.5), 10);
                Assert.Equal(-5, g.RoundUp(-7.3, 2.5), 10);
                // RoundUp always moves past its input, so an exact multiple such as 5 goes to 7.5.
                // RoundDown of 1 still gives 0.
                Assert.Equal(7.5, g.RoundUp(5, 2.5), 10);
                // Full scales of 0.3 and 1 give steps of 0.25 and 1.
                Assert.Equal(0.25, g.TrovaScalino(0.3, 0), 10);
                Assert.Equal(1, g.TrovaScalino(1, 0), 10);
                // A full scale of 0 gives a step of 100.
                Assert.Equal(100, g.TrovaScalino(0, 0));
            }
        }

        [Fact]
        public void SaveAs_WritesTheCurveAsTextCsvAndImage()
        {
            string dir = Data.Empty();
            string txt = Path.Combine(dir, "co2.txt"), csv = Path.Combine(dir, "co2.csv"), jpg = Path.Combine(dir, "co2.jpg");
            ContextMenuStrip menu = null;
            Ui.Session(Data.Copy("flux"), MODE.flux, Ui.Listed, SelectFirst, delegate
            {
                menu = Ui.Find<Graph>(Co2Window).ContextMenuStrip;
                // Posted, because the click opens a save dialog that the next step answers.
                Ui.Post(() => menu.Items["textf"].PerformClick());
                return true;
            },
                () => Ui.SaveAs(txt),
                () => File.Exists(txt),
                delegate { Ui.Post(() => menu.Items["csvf"].PerformClick()); return true; },
                () => Ui.SaveAs(csv),
                () => File.Exists(csv),
                delegate { Ui.Post(() => menu.Items["jpeg"].PerformClick()); return true; },
                () => Ui.SaveAs(jpg),
                () => File.Exists(jpg));
            string[] text = File.ReadAllLines(txt);
            // One header line plus the 120 samples.
            Assert.Equal(121, text.Length);
            Assert.Equal(new[] { "time (s)\tCO2 ppm", "0.0\t399.87" }, new[] { text[0], text[1] });
            string[] comma = File.ReadAllLines(csv);
            Assert.Equal(121, comma.Length);
            // Values are separated by semicolons, with one after the last value too. Time has one
            // decimal and value two, as in the text file.
            Assert.Equal("0.0;399.87;", comma[1]);
            // The image takes the JPEG size handed to the window, not the on-screen size of the
            // graph.
            using (Image image = Image.FromFile(jpg))
                Assert.Equal(new Size(800, 600), image.Size);
        }
    }
}
