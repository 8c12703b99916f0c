/*
 * Exercises the measure list of a running session: the flux, errq and revised filters, column
 * sorting, the navigation and Hide buttons, and the report and KML exports. Where a test needs a
 * special case, it first edits its copy of a fixture folder. It then drives ListForm controls from
 * Ui.Session steps and asserts on the values captured there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace FluxRevision.Tests
{
    /// <summary>
    /// The filters, sorts and buttons of the measure list, and the exports it writes.
    /// </summary>
    [Collection("program")]
    public class ListTests
    {
        /// <summary>
        /// Returns the list's shown-out-of-total text, for example 5 / 9.
        /// </summary>
        static string Count()
        {
            return Ui.Get<TextBox>(Ui.List, "tb_count").Text;
        }

        [Fact]
        public void Filters_KeepTheMeasuresOnTheChosenSideAndHideRevisedOnes()
        {
            string folder = Data.Copy("flux");
            string file = Path.Combine(folder, "m03.txt");
            // Giving m03 a revision date makes point 3 the only revised measure, which cb_revised
            // should hide.
            File.WriteAllText(file, File.ReadAllText(file).Replace("REVISION:\tnever", "REVISION:\t01-12-2026 08:00:00"));
            List<string> counts = new List<string>();
            int errqAbove = 0, fluxAbove = 0;
            List<string> unrevised = null;
            Ui.Session(folder, MODE.flux, Ui.Listed, delegate
            {
                ListForm f = Ui.List;
                List<double> flux = new List<double>(), errq = new List<double>();
                foreach (Measure m in f.measureList)
                {
                    flux.Add(m.mflux);
                    errq.Add(m.merrq);
                }
                // Both lists are sorted ascending, so flux[3] is the fourth smallest and, with
                // nine distinct values, six lie at or above it, as the test also asserts.
                flux.Sort();
                errq.Sort();
                // The thresholds use the R format so the boundary value survives the round trip
                // and stays in the list.
                Ui.Get<TextBox>(f, "tb_flux").Text = flux[3].ToString("R");
                Ui.Get<Button>(f, "bt_flux").PerformClick();
                Ui.Get<Button>(f, "bt_refresh").PerformClick();
                counts.Add(Count());
                fluxAbove = flux.FindAll(v => v >= flux[3]).Count;

                // Each box is emptied before the next filter is set, so each count tests one
                // filter at a time.
                Ui.Get<TextBox>(f, "tb_flux").Text = "";
                Ui.Get<TextBox>(f, "tb_errq").Text = errq[4].ToString("R");
                Ui.Get<Button>(f, "bt_errq").PerformClick();
                Ui.Get<Button>(f, "bt_refresh").PerformClick();
                counts.Add(Count());
                errqAbove = errq.FindAll(v => v >= errq[4]).Count;

                Ui.Get<TextBox>(f, "tb_errq").Text = "";
                // Clicking cb_revised hides point 3, which leaves 8 of 9.
                Ui.Call(Ui.Get<CheckBox>(f, "cb_revised"), "OnClick", EventArgs.Empty);
                counts.Add(Count());
                unrevised = Ui.Column(0);
                return true;
            });
            Assert.Equal(new[] { fluxAbove + " / 9", errqAbove + " / 9", "8 / 9" }, counts);
            Assert.Equal(6, fluxAbove);
            Assert.DoesNotContain("3", unrevised);
        }

        [Fact]
        public void Sorts_OrderByTheClickedColumnAndFlipOnTheNextClick()
        {
            List<List<string>> orders = new List<List<string>>();
            List<double> errq = new List<double>();
            Ui.Session(Data.Copy("flux"), MODE.flux, Ui.Listed, delegate
            {
                ListForm f = Ui.List;
                // Clicks column 0 twice, then column 3, then column 1, and records the point order
                // after each click.
                foreach (int column in new[] { 0, 0, 3, 1 })
                {
                    Ui.Call(f.list, "OnColumnClick", new ColumnClickEventArgs(column));
                    orders.Add(Ui.Column(0));
                    if (column == 3)
                        foreach (Measure m in f.measureList)
                            errq.Add(m.merrq);
                }
                return true;
            });
            // The first click on the point column sorts from 9 down to 1, and the second click
            // flips that order.
            Assert.Equal(new[] { "9", "8", "7", "6", "5", "4", "3", "2", "1" }, orders[0]);
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9" }, orders[1]);
            // After the column 3 click, merrq never rises further down the list.
            for (int i = 1; i < errq.Count; i++)
                Assert.True(errq[i] <= errq[i - 1]);
            // Sorting by column 1 must give the same point order as the ascending point sort.
            Assert.Equal(orders[1], orders[3]);
        }

        [Fact]
        public void Buttons_MoveThroughTheListAndHideASpeciesFromTheGraphs()
        {
            List<int> selected = new List<int>();
            List<int> graphs = new List<int>();
            string hideButton = null;
            // Records the selected row and the number of graph windows after each button.
            Func<bool> record = delegate
            {
                selected.Add(Ui.List.list.SelectedItems[0].Index);
                graphs.Add(Ui.Open<MainForm>().graphlist.Count);
                return true;
            };
            Ui.Session(Data.Copy("flux"), MODE.flux, Ui.Listed,
                () => Ui.Click("Next >"), record,
                () => Ui.Click("Last >>"), record,
                () => Ui.Click("< Previous"), record,
                delegate
                {
                    Ui.List.cb_channels.SelectedIndex = 1;
                    return Ui.Click("Hide");
                },
                delegate
                {
                    hideButton = Ui.Get<Button>(Ui.List, "bt_hide").Text;
                    return Ui.Click("<< First");
                }, record);
            // Next > picks row 0, Last >> row 8, < Previous row 7 and << First row 0 again; hiding
            // the second species leaves one graph and relabels bt_hide as Show.
            Assert.Equal(new[] { 0, 8, 7, 0 }, selected);
            Assert.Equal(new[] { 2, 2, 2, 1 }, graphs);
            Assert.Equal("Show", hideButton);
        }

        [Fact]
        public void Report_ListsEveryLayoutAndLeavesASensorWithoutSamplesEmpty()
        {
            string report = Path.Combine(Data.Empty(), "formats.txt");
            Ui.Session(Data.Copy("formats"), MODE.flux, Ui.Listed,
                () => Ui.Click("Create report"),
                () => Ui.SaveAs(report),
                () => File.Exists(report));
            string[] lines = File.ReadAllLines(report);
            List<string> header = new List<string>(lines[0].Split('\t'));
            Dictionary<string, string[]> rows = new Dictionary<string, string[]>();
            // Each row is keyed by the file name in its last tab-separated field, so the four
            // layouts can be looked up by name.
            for (int i = 1; i < lines.Length; i++)
                rows[Path.GetFileName(lines[i].Substring(lines[i].LastIndexOf('\t') + 1))] = lines[i].Split('\t');
            Assert.Equal(new[] { "autosample.txt", "v2.txt", "v3.txt", "v5.txt" }, new SortedSet<string>(rows.Keys));
            string[] autosample = rows["autosample.txt"];
            // The autosample row has as many fields as the header, 55.5 humidity and empty 0:3 RH
            // columns, while v2 has a CO2 flux.
            Assert.Equal(header.Count, autosample.Length);
            Assert.Equal("55.5", autosample[header.IndexOf("AIR RELATIVE HUMIDITY (%)")]);
            Assert.Equal("", autosample[header.IndexOf("0:3 RH avg")]);
            Assert.Equal("", autosample[header.IndexOf("0:3 RH max")]);
            Assert.NotEqual("", rows["v2.txt"][header.IndexOf("1:CO2_FLUX [mol/mq/day]")]);
        }

        [Fact]
        public void Kml_WithoutCoordinatesSaysSo()
        {
            string folder = Data.Copy("formats");
            foreach (string file in Directory.GetFiles(folder))
            {
                List<string> lines = new List<string>(File.ReadAllLines(file));
                // Dropping every LATITUDE and LONGITUDE line leaves no file with a position.
                lines.RemoveAll(l => l.StartsWith("LATITUDE") || l.StartsWith("LONGITUDE"));
                File.WriteAllLines(file, lines);
            }
            // told is set before the OK click, so it records whether the message appeared.
            bool told = false;
            Ui.Session(folder, MODE.flux, Ui.Listed,
                () => Ui.Click("Create KML"),
                () => (told = Ui.Message("The files don't contain GPS data")) && Ui.Click("OK"));
            Assert.True(told);
        }
    }
}
