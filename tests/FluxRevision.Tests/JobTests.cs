/*
 * Drives the installed program and its forms end to end, one test per job: starting, opening a
 * folder, listing, graphing, saving revisions, auto-regression, reports, KML, average mode, the
 * flux map and the update check. Most tests copy a fixture folder with Data.Copy and hand
 * Ui.Session that folder, a MODE and a chain of step delegates that each return a bool. The steps
 * capture values into locals, and the asserts check those values once the session returns.
 * Settings live in static XmlHandler fields, so a test that checks persistence clears a field and
 * calls ParseXML to read the stored value back. The Collection attribute keeps this class from
 * running in parallel with the other classes in the same collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using FluxRevision.Map;
using Xunit;

namespace FluxRevision.Tests
{
    /// <summary>
    /// One test for each job of the program, run as the user runs it.
    /// </summary>
    [Collection("program")]
    public class JobTests
    {
        [Fact]
        public void Start_RunsAWorkingCopyThatIsRemovedWhenTheProgramCloses()
        {
            // Desktop.Install returns the program path, and the working copy is expected beside it
            // under a name that starts with a tilde.
            string exe = Desktop.Install();
            string copy = Path.Combine(Path.GetDirectoryName(exe), "~FluxRevision.exe");
            try
            {
                // The launched process itself must exit within 30 seconds, while the copy it
                // leaves stays on disk and shows the main window titled with TelneLix.VERSION.
                Assert.True(Desktop.Start(exe, "http://127.0.0.1:9").WaitForExit(30000));
                Assert.True(File.Exists(copy));
                Assert.NotNull(Desktop.Window("Contoso Instruments Flux Revision " + TelneLix.VERSION, 30));
                Assert.True(Desktop.Click("Cancel"));
                // Cancelling closes the program, and the copy must vanish from disk within 30
                // seconds.
                Assert.True(Data.WaitFor(() => !File.Exists(copy), 30));
            }
            finally
            {
                // Runs even when an assertion above fails, so the program is stopped in every
                // case.
                Desktop.Stop(exe);
            }
        }

        [Fact]
        public void OpenFolder_ListsEveryMeasureAndKeepsTheFolderInTheSettings()
        {
            string folder = Data.Copy("flux");
            List<string> points = null;
            // Ui.Listed is the first step and the second reads the point column, which for the
            // fixture folder must run from 1 to 9 in order.
            Ui.Session(folder, MODE.flux, Ui.Listed, delegate
            {
                points = Ui.Column(0);
                return true;
            });
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9" }, points);
            // Clearing the static path before ParseXML shows that the folder was written to the
            // stored settings and not just kept in memory.
            XmlHandler.path = null;
            XmlHandler.ParseXML();
            Assert.Equal(folder, XmlHandler.path);
        }

        [Fact]
        public void MissingTemperatureAndPressure_AreEstimatedFromElevationAndAsked()
        {
            // Beside the measure without them, one that has them keeps its own.
            string folder = Data.Copy("missing");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "flux", "m01.txt"), Path.Combine(folder, "m01.txt"));
            Measure m = null, measured = null;
            // The steps answer in order: the offer to estimate from elevation, an AckForm given a
            // non-numeric temperature, the Invalid value message, the same form given 25, and
            // finally the filled list.
            Ui.Session(folder, MODE.flux,
                () => Ui.Message("estimate it from elevation") && Ui.Click("Yes"),
                delegate
                {
                    AckForm ack = Ui.Open<AckForm>();
                    // The step reports not done while the AckForm is not open.
                    if (ack == null)
                        return false;
                    Ui.Get<TextBox>(ack, "tb_temp").Text = "warm";
                    return Ui.Click("OK");
                },
                () => Ui.Message("Invalid value") && Ui.Click("OK"),
                delegate
                {
                    Ui.Get<TextBox>(Ui.Open<AckForm>(), "tb_temp").Text = "25";
                    return Ui.Click("OK");
                },
                delegate
                {
                    if (!Ui.Listed())
                        return false;
                    m = Array.Find(Ui.List.measureList, x => x.point == "26");
                    measured = Array.Find(Ui.List.measureList, x => x.point == "1");
                    return true;
                });
            // The expected pressure is 1013 times exp(-0.114912), about 903.03, checked to 6
            // decimal places, so point 26 gets the estimate and the typed 25 while point 1 keeps
            // 1013 and 20.
            Assert.Equal(1013 * Math.Exp(-1026 * 0.000112), m.pressure, 6);
            Assert.Equal(25, m.temperature);
            Assert.Equal(1013, measured.pressure);
            Assert.Equal(20, measured.temperature);
        }

        [Fact]
        public void List_ShowsTheChosenSpeciesSortedByFluxAndFiltered()
        {
            List<double> flux = new List<double>();
            List<string> cells = null;
            string count = null;
            Ui.Session(Data.Copy("flux"), MODE.flux, Ui.Listed, delegate
            {
                ListForm f = Ui.List;
                // Index 1 chooses the second species, and each row's mflux must then equal
                // sensors[1].flux.
                f.cb_channels.SelectedIndex = 1;
                // A click on column 4 sorts by flux, and the loop below reads measureList in the
                // order shown, so flux is collected largest first.
                Ui.Call(f.list, "OnColumnClick", new ColumnClickEventArgs(4));
                foreach (Measure m in f.measureList)
                {
                    Assert.Equal(m.sensors[1].flux, m.mflux);
                    flux.Add(m.mflux);
                }
                cells = Ui.Column(4);
                TextBox limit = Ui.Get<TextBox>(f, "tb_flux");
                // The R format lets the fifth largest flux round-trip exactly, so the filter keeps
                // the five values at or above it: with nine distinct fluxes the count reads 5 / 9.
                limit.Text = flux[4].ToString("R");
                Ui.Call(limit, "OnKeyDown", new KeyEventArgs(Keys.Return));
                count = Ui.Get<TextBox>(f, "tb_count").Text;
                return true;
            });
            for (int i = 0; i < 9; i++)
            {
                // Cells use the 0.00E00 format, so 0.00123 would show as 1.23E-03, and each value
                // must not exceed the one before it.
                Assert.Equal(flux[i].ToString("0.00E00"), cells[i]);
                if (i > 0)
                    Assert.True(flux[i] <= flux[i - 1]);
            }
            Assert.Equal("5 / 9", count);
        }

        [Fact]
        public void Graph_OpensAWindowPerSpeciesRightOfTheList()
        {
            List<string> titles = new List<string>();
            List<bool> rightOfList = new List<bool>();
            string fluxBox = null;
            Measure m = null;
            Ui.Session(Data.Copy("flux"), MODE.flux, Ui.Listed, delegate
            {
                // The next step expects the graph windows for this selected first row.
                Ui.List.list.Items[0].Selected = true;
                return true;
            }, delegate
            {
                m = Ui.List.measureList[0];
                foreach (FluxCurveGraph g in Ui.Open<MainForm>().graphlist)
                {
                    titles.Add(g.Text);
                    // A window counts only if it is visible and its left edge is at or past the
                    // list form's right edge.
                    rightOfList.Add(g.Visible && g.Left >= Ui.List.Right);
                }
                fluxBox = Ui.Get<TextBox>(Ui.Open<MainForm>().graphlist[0], "tb_result1").Text;
                return true;
            });
            // One window per species, CO2 first and then CH4, each titled with the measure date.
            Assert.Equal(new[] { " CO2    " + m.date, " CH4    " + m.date }, titles);
            Assert.Equal(new[] { true, true }, rightOfList);
            // The CO2 window's tb_result1 shows the first sensor's flux to three decimals.
            Assert.Equal(m.sensors[0].flux.ToString("0.000"), fluxBox);
        }

        [Fact]
        public void SaveCurve_WritesTheRevisionIntoTheFileAndTheRow()
        {
            string folder = Data.Copy("flux");
            FM_Sensor co2 = null;
            string revisionCell = null, failedCell = null, gone = null;
            Ui.Session(folder, MODE.flux, Ui.Listed, delegate
            {
                Ui.List.list.Items[0].Selected = true;
                return true;
            }, delegate
            {
                FluxCurveGraph window = Ui.Open<MainForm>().graphlist[0];
                // The bestreg menu entry moves the CO2 window to its best regression before
                // bt_save writes it.
                Ui.Find<Graph>(window).ContextMenuStrip.Items["bestreg"].PerformClick();
                Ui.Get<Button>(window, "bt_save").PerformClick();
                // The sensor is kept so its limits and flux can be compared with what is read back
                // from the file.
                co2 = window.flux.sensor;
                // Column 2 of the first row must show the revision date.
                revisionCell = Ui.Row(0)[2];
                // a file that is gone cannot be revised, and its row says so
                gone = Ui.List.measureList[1].path;
                File.Delete(gone);
                Ui.List.list.Items[1].Selected = true;
                return true;
            }, delegate
            {
                Button save = Ui.Get<Button>(Ui.Open<MainForm>().graphlist[0], "bt_save");
                // The click goes through Ui.Post, and the step after it waits for a message naming
                // the deleted file and answers OK.
                Ui.Post(save.PerformClick);
                return true;
            },
                () => Ui.Message(Path.GetFileName(gone)) && Ui.Click("OK"),
                delegate
                {
                    failedCell = Ui.Row(1)[2];
                    return true;
                });
            // The failed save leaves the second row's revision cell empty.
            Assert.Equal("", failedCell);
            FM_Measure saved = Data.Parse(folder, "m01.txt");
            Assert.True(saved.revised);
            Assert.Equal(saved.revisionDate.ToString(), revisionCell);
            // The fixture's left limit is 10.0, so a different value shows that the best
            // regression moved the window, and the saved limits must match the window's.
            Assert.NotEqual(10, co2.leftLimit);
            Assert.Equal(co2.leftLimit, saved.sensors[0].leftLimit);
            Assert.Equal(co2.rightLimit, saved.sensors[0].rightLimit);
            // The saved flux must match to three decimals, and the file must still hold 120
            // samples.
            Assert.Equal(co2.flux, saved.sensors[0].flux, 3);
            Assert.Equal(120, saved.sensors[0].samples.Length);
        }

        [Fact]
        public void AutoRegression_RevisesEveryListedMeasureWithItsBestWindow()
        {
            string folder = Data.Copy("flux");
            string progress = null;
            // After Start calculation and the confirmation, the last step reads the progress box
            // and is done once bt_autoregression is enabled again and the ninth row shows a
            // revision.
            Ui.Session(folder, MODE.flux, Ui.Listed,
                () => Ui.Click("Start calculation"),
                () => Ui.Message("This will update") && Ui.Click("Yes"),
                delegate
                {
                    progress = Ui.Get<TextBox>(Ui.List, "tb_scorrimento").Text;
                    return Ui.Get<Button>(Ui.List, "bt_autoregression").Enabled && Ui.Row(8)[2] != "";
                });
            // tb_scorrimento must end at 9 / 9.
            Assert.Equal("9 / 9", progress);
            foreach (string file in Directory.GetFiles(folder))
            {
                // Each file is compared with its fixture sample after CalculateBestRegression in
                // BESTPRODUCT mode, and only the first sensor's limits are compared.
                Measure original = Data.Sample("flux", Path.GetFileName(file));
                FluxCurve best = new FluxCurve(original, original.sensors[0]);
                best.CalculateBestRegression(COMPUTE_MODE.BESTPRODUCT);
                FM_Measure revised = FluxManagerParser.ParseFile(file);
                Assert.True(revised.revised);
                Assert.Equal(original.sensors[0].leftLimit, revised.sensors[0].leftLimit);
                Assert.Equal(original.sensors[0].rightLimit, revised.sensors[0].rightLimit);
            }
        }

        [Fact]
        public void AutoRegression_FixedGivesTheListedMeasuresTheLimitsOfTheFirstListedOne()
        {
            // Sorted by point, 9 comes first; the flux filter leaves it out, so 8 gives the limits.
            string folder = Data.Copy("flux");
            string eighth = Path.Combine(folder, "m08.txt");
            bool ninthShownRevised = true;
            // Only the first LEFT_LIMIT in m08 becomes 20.0, because the replace count is 1.
            File.WriteAllText(eighth, new Regex("LEFT_LIMIT \\(sec\\):\t10.0").Replace(File.ReadAllText(eighth), "LEFT_LIMIT (sec):\t20.0", 1));
            // Row 7 in the third step is the last of the eight rows the filter leaves.
            Ui.Session(folder, MODE.flux, Ui.Listed, delegate
            {
                ListForm f = Ui.List;
                // One click on column 0 sorts by point from 9 down, as in the sort test.
                Ui.Call(f.list, "OnColumnClick", new ColumnClickEventArgs(0));
                // In that order measureList[1] is point 8, and its exact flux becomes the
                // threshold that bt_refresh applies.
                Ui.Get<TextBox>(f, "tb_flux").Text = f.measureList[1].mflux.ToString("R");
                Ui.Get<Button>(f, "bt_refresh").PerformClick();
                // Fixed mode is chosen before the calculation starts.
                Ui.Get<RadioButton>(f, "rb_regmodefixed").Checked = true;
                return Ui.Click("Start calculation");
            },
                () => Ui.Message("This will update") && Ui.Click("Yes"),
                () => Ui.Get<Button>(Ui.List, "bt_autoregression").Enabled && Ui.Row(7)[2] != "",
                delegate
                {
                    ninthShownRevised = Array.Find(Ui.List.measureList, m => m.point == "9").revised;
                    return true;
                });
            // Point 9 must stay unrevised both in its file and in the list.
            Assert.False(Data.Parse(folder, "m09.txt").revised);
            Assert.False(ninthShownRevised);
            // Every sensor of files 1 to 8 must carry 20 and 60, even though only one left limit
            // in m08 was edited.
            for (int point = 1; point <= 8; point++)
                foreach (FM_Sensor s in Data.Parse(folder, "m0" + point + ".txt").sensors)
                {
                    Assert.Equal(20, s.leftLimit);
                    Assert.Equal(60, s.rightLimit);
                }
        }

        [Fact]
        public void MinimumNumberOfPoints_IsSavedWhenLeavingItsBox()
        {
            Ui.Session(Data.Copy("flux"), MODE.flux, Ui.Listed, delegate
            {
                TextBox box = Ui.Get<TextBox>(Ui.List, "tb_minnumberpoints");
                // A valid 45 is stored on leaving the box, and leaving it again with non-numeric
                // text must not overwrite it.
                box.Text = "45";
                Ui.Call(box, "OnLeave", EventArgs.Empty);
                box.Text = "many";
                Ui.Call(box, "OnLeave", EventArgs.Empty);
                return true;
            });
            // Zeroing the static value first means that ParseXML alone must restore 45.
            XmlHandler.minimum_number_of_points = 0;
            XmlHandler.ParseXML();
            Assert.Equal(45, XmlHandler.minimum_number_of_points);
        }

        [Fact]
        public void Report_WritesARowPerMeasureWithItsUtmPosition()
        {
            string report = Path.Combine(Data.Empty(), "report.txt");
            Ui.Session(Data.Copy("flux"), MODE.flux, Ui.Listed,
                () => Ui.Click("Create report"),
                () => Ui.SaveAs(report),
                () => File.Exists(report));
            string[] lines = File.ReadAllLines(report);
            // A header line plus one row for each of the nine measures.
            Assert.Equal(10, lines.Length);
            List<string> header = new List<string>(lines[0].Split('\t'));
            string[] first = lines[1].Split('\t');
            Assert.Equal(header.Count, first.Length);
            Assert.Equal("1", first[header.IndexOf("POINT")]);
            // m01 lies at 15.000000E, the central meridian of UTM zone 33, so its easting is
            // 500000 m.
            Assert.Equal("33", first[header.IndexOf("UTM ZONE")]);
            Assert.Equal("500000.000000", first[header.IndexOf("UTM LONGITUDE")]);
        }

        [Fact]
        public void Kml_WritesAPlacemarkPerMeasure()
        {
            string kml = Path.Combine(Data.Empty(), "points.kml");
            string folder = Data.Copy("flux"), first = Path.Combine(folder, "m01.txt");
            // The note gets characters that XML must escape: LoadXml below throws if they were
            // written raw, and InnerText turns them back into the plain note.
            File.WriteAllText(first, File.ReadAllText(first).Replace("NOTE:\tnone", "NOTE:\tvent & <fumarole>"));
            Ui.Session(folder, MODE.flux, Ui.Listed,
                () => Ui.Click("Create KML"),
                () => Ui.SaveAs(kml),
                () => File.Exists(kml));
            string text = File.ReadAllText(kml);
            // Counts the opening Placemark tags, one for each measure.
            Assert.Equal(9, Regex.Matches(text, "<Placemark>").Count);
            Assert.Contains("15.0005, 37.7504", text);
            XmlDocument document = new XmlDocument();
            document.LoadXml(text);
            Assert.Contains("Note: vent & <fumarole>", document.DocumentElement.InnerText);
        }

        [Fact]
        public void AverageMode_ListsDrawsAndReportsAverages()
        {
            string report = Path.Combine(Data.Empty(), "report.txt");
            string[] row = null;
            string[] columns = null;
            string averageBox = null;
            List<string> menu = new List<string>();
            Measure m = null;
            Ui.Session(Data.Copy("flux"), MODE.average, Ui.Listed, delegate
            {
                ListForm f = Ui.List;
                // In average mode columns 3 and 4 are headed Avg and StdDev, and the first row's
                // cells show the first sensor's average and deviation in 0.00E00 form.
                columns = new[] { f.list.Columns[3].Text, f.list.Columns[4].Text };
                row = Ui.Row(0);
                m = f.measureList[0];
                f.list.Items[0].Selected = true;
                return true;
            }, delegate
            {
                FluxCurveGraph window = Ui.Open<MainForm>().graphlist[0];
                averageBox = Ui.Get<TextBox>(window, "tb_result0").Text;
                foreach (ToolStripItem item in Ui.Find<Graph>(window).ContextMenuStrip.Items)
                    menu.Add(item.Name);
                return true;
            },
                () => Ui.Click("Create report"),
                () => Ui.SaveAs(report),
                () => File.Exists(report));
            // The static mode is put back to flux, because XmlHandler fields are shared by every
            // test in the process.
            XmlHandler.interpolation_mode = MODE.flux;
            Assert.Equal(new[] { "Avg", "StdDev" }, columns);
            Assert.Equal(m.sensors[0].average.ToString("0.00E00"), row[3]);
            Assert.Equal(m.sensors[0].standardDeviation.ToString("0.00E00"), row[4]);
            Assert.Equal(m.sensors[0].average.ToString("0.000"), averageBox);
            // The graph menu must start with bestdev and hold no bestreg entry.
            Assert.Equal("bestdev", menu[0]);
            Assert.DoesNotContain("bestreg", menu);
            Assert.Contains("1:CO2_AVERAGE", File.ReadAllLines(report)[0]);
        }

        [Fact]
        public void FluxMap_KrigsTheCo2FluxesIntoAMapWindow()
        {
            // The points spread twice as far east as north, so the map is lower than its legend.
            string folder = Data.Copy("flux");
            // 0400 is replaced before 0800 so that no latitude moves twice: 37.750400 becomes
            // 37.750200 and 37.750800 becomes 37.750400, which halves both offsets.
            foreach (string file in Directory.GetFiles(folder))
                File.WriteAllText(file, File.ReadAllText(file).Replace("37.750400N", "37.750200N").Replace("37.750800N", "37.750400N"));
            Bitmap map = null;
            Ui.FluxMap(folder, delegate
            {
                SplineForm window = Ui.Open<SplineForm>();
                if (window == null)
                    return false;
                // The image is copied while the window is still open.
                map = new Bitmap(window.pictureBox.Image);
                return true;
            });
            HashSet<Color> colours = new HashSet<Color>();
            // Thirty-four pixels along the middle row, x from 60 to 390, must show more than ten
            // colours.
            for (int x = 60; x < 400; x += 10)
                colours.Add(map.GetPixel(x, map.Height / 2));
            Assert.True(colours.Count > 10);
            HashSet<Color> legend = new HashSet<Color>();
            // The column 95 pixels from the right edge is scanned top to bottom for the legend's
            // colours.
            for (int y = 0; y < map.Height; y++)
                legend.Add(map.GetPixel(map.Width - 95, y));
            // the red end of the bar is there too
            Assert.Contains(legend, c => c.R == 255 && c.G < 10 && c.B == 0);
        }

        [Fact]
        public void UpdateCheck_OffersOnlyANewerVersionAndDownloadsIt()
        {
            string stub = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the base directory until a folder holds stubs; trimming the trailing
            // slash makes GetDirectoryName go up a level instead of only dropping the slash.
            while (!Directory.Exists(Path.Combine(stub, "stubs")))
                stub = Path.GetDirectoryName(stub.TrimEnd('/'));
            stub = Path.Combine(stub, "stubs", "update-server");
            string served = Data.Empty();
            Directory.CreateDirectory(Path.Combine(served, "downloads"));
            // The served program is plain text, so a finished download shows up when the installed
            // file's text is compared with it.
            File.WriteAllText(Path.Combine(served, "downloads", "FluxRevision.exe"), "the new version");
            // Binding port 0 lets the system pick a free port, which is released again for the
            // server script to use.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            foreach (string version in new[] { "4.11", "4.12" })
            {
                // Each start of the stand-in makes its own authority; the program trusts it only
                // from a home that holds it.
                string authority = Path.Combine(served, "ca.pem"), home = Data.Empty();
                // Deleting ca.pem makes the wait below see only the certificate written by this
                // start of the server.
                File.Delete(authority);
                string xml = File.ReadAllText(Path.Combine(stub, "downloads", "version.xml"));
                // version.xml is served with only its version element replaced.
                File.WriteAllText(Path.Combine(served, "downloads", "version.xml"), Regex.Replace(xml, "<version>.*</version>", "<version>" + version + "</version>"));
                ProcessStartInfo info = new ProcessStartInfo("python3", "\"" + Path.Combine(stub, "server.py") + "\" " + port + " \"" + served + "\"");
                info.UseShellExecute = false;
                info.RedirectStandardError = true;
                Process server = Process.Start(info);
                StringBuilder log = new StringBuilder();
                // Standard error arrives on another thread, so the log is locked both here and
                // where it is read.
                server.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
                server.BeginErrorReadLine();
                string exe = Desktop.Install();
                try
                {
                    Assert.True(Data.WaitFor(() => File.Exists(authority) && File.ReadAllText(authority).Contains("END CERTIFICATE"), 30));
                    ProcessStartInfo trust = new ProcessStartInfo("cert-sync", "--user \"" + authority + "\"");
                    trust.UseShellExecute = false;
                    trust.RedirectStandardOutput = true;
                    // cert-sync adds the certificate for the user whose HOME is the fresh folder,
                    // and the program is started with that same home.
                    trust.EnvironmentVariables["HOME"] = home;
                    Process sync = Process.Start(trust);
                    // Exactly one new root must be reported.
                    Assert.Contains("1 new root certificates", sync.StandardOutput.ReadToEnd());
                    Desktop.Start(exe, "http://127.0.0.1:" + port, home);
                    // The server log must show the program fetching version.xml before the Upgrade
                    // window is checked.
                    Assert.True(Data.WaitFor(() => { lock (log) return log.ToString().Contains("\"GET /downloads/version.xml"); }, 30));
                    // A served version equal to TelneLix.VERSION must bring no Upgrade window
                    // within three seconds; any other must offer one, replace the installed file
                    // on Yes, and show an Upgrade window again.
                    if (version == TelneLix.VERSION)
                        Assert.Null(Desktop.Window("Upgrade", 3));
                    else
                    {
                        Assert.NotNull(Desktop.Window("Upgrade", 10));
                        Assert.True(Desktop.Click("Yes"));
                        Assert.True(Data.WaitFor(() => File.ReadAllText(exe) == "the new version", 20));
                        Assert.NotNull(Desktop.Window("Upgrade", 10));
                    }
                }
                finally
                {
                    // Each version gets its own program and server, and both are stopped here even
                    // when an assertion fails.
                    Desktop.Stop(exe);
                    server.Kill();
                }
            }
        }
    }
}
