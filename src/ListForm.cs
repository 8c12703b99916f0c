/*
 * Shows a list of measures (the `measureList` array, set together with `path` and `main` before
 * the form loads) and lets the user filter, sort and step through them, drawing the selected
 * measure's curves in the main form. On load, `InitialiseData` sorts the array by date and
 * collects sensor types and tracked species. Selecting index 0 in the species combo runs
 * `OnChangeCurve`, which copies that species' values into each measure and calls `FillList` to
 * rebuild the rows. `FillList` links each measure to its row by setting `measure.id` to the row
 * index, or -1 when the measure is filtered out. Auto regression runs a `RegressionThread` on a
 * background thread; the public update methods re-post themselves to the UI thread with
 * `BeginInvoke` when called from elsewhere. The rest writes a tab-separated report, builds a CO2
 * spline, or exports KML.
 */
using System;
using System.Drawing;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

using System.IO;

namespace FluxRevision {
	/// <summary>
	/// Summary description for ListForm.
	/// </summary>
	public class ListForm : System.Windows.Forms.Form {
		/// <summary>
		/// Folder shown in `tb_folder` on load; `GenerateKmlFile` takes the KML folder name from
		/// that text box.
		/// </summary>
		public string path;
		/// <summary>
		/// Shared array that every sort reorders in place. `FillList` adds rows in the array's
		/// current order, so any sort, including the one done by the report or KML export, changes
		/// the order of the list the next time it is filled.
		/// </summary>
		public Measure[] measureList;
		/// <summary>
		/// Owner window that hosts the graphs; used for `CloseGraphs`, `CreateGraph`, `graphlist`,
		/// `ShowAllGraphs`, `ArrangeWindows` and the title text.
		/// </summary>
		public MainForm main;

		#region Form Components
		private System.Windows.Forms.TextBox tb_scorrimento;
		private System.Windows.Forms.Button bt_stop;
		private System.Windows.Forms.Button bt_last;
		private System.Windows.Forms.CheckBox cb_revised;
		/// <summary>
		/// Public, and its row indexes double as measure ids: `FillList` sets `measure.id` to the
		/// index of the measure's row.
		/// </summary>
		public System.Windows.Forms.ListView list;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.Button bt_next;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tb_errq;
		private System.Windows.Forms.Label lb_errq;
		private System.Windows.Forms.Label lb_flux;
		private System.Windows.Forms.Button bt_errq;
		private System.Windows.Forms.TextBox tb_flux;
		private System.Windows.Forms.Button bt_flux;
		private System.Windows.Forms.Button bt_prev;
		private System.Windows.Forms.TextBox tb_count;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button bt_first;
		private System.Windows.Forms.Button bt_refresh;
		private System.Windows.Forms.Button bt_autoregression;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tb_folder;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Button bt_report;
		/// <summary>
		/// Items are built from `specieList` in the same order, so `SelectedIndex` also indexes
		/// `specieList`, `unitList` and `speciesHidden`.
		/// </summary>
		public System.Windows.Forms.ComboBox cb_channels;
		private System.Windows.Forms.RadioButton rb_regmodemixed;
		private System.Windows.Forms.RadioButton rb_regmodeerrq;
		private System.Windows.Forms.RadioButton rb_regmodeslope;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.RadioButton rb_regmodefixed;
		private System.Windows.Forms.RadioButton rb_regmodelowestdeviation;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox tb_minnumberpoints;
		private System.Windows.Forms.Button bt_hide;

		#endregion

		/// <summary>
		/// Written for every missing value in the reports; being empty, a missing value becomes an
		/// empty field between two tabs.
		/// </summary>
		private string NA = "";
		private string SEPARATOR = "\t";

		/// <summary>
		/// Direction used by the next click on each column; each sort toggles its flag, so repeated
		/// clicks alternate. With a flag true the sort puts larger values first.
		/// </summary>
		private bool sortid = true;
		private bool sortdate = false;
		private bool sortflux = true;
		private bool sorterrq = true;
		private bool sortrev = true;

		/// <summary>
		/// Cleared by `InitialiseData` as soon as one point fails `int.TryParse`. When it is
		/// cleared, point sorting falls back to string comparison for every measure.
		/// </summary>
		private bool allPointsAreNumber = true;

		/// <summary>
		/// Distinct sensors by id, device and name, tracked or not; each adds three meteo columns
		/// (avg, min, max) to the report.
		/// </summary>
		private SensorType[] sensortypeList;
		/// <summary>
		/// Distinct tracked species as "id:name", compared case-insensitively; `unitList` holds the
		/// unit of the first sensor seen for each species, at the same index.
		/// </summary>
		private string[] specieList;
		private string[] unitList;
		/// <summary>
		/// Parallel to `specieList`. A hidden species gets no graph when a record is selected, but
		/// its values still fill the list.
		/// </summary>
		private bool[] speciesHidden;

		/// <summary>
		/// Built by `button1_Click` from CO2 values at UTM coordinates.
		/// </summary>
		public FluxRevision.Map.Spline spline;

		/// <summary>
		/// Kept after start so the Stop button can set its `stop` flag.
		/// </summary>
		private RegressionThread regThread;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public ListForm() {
			// Only builds controls and wires handlers; `measureList`, `main` and `path` must be
			// assigned before the form loads, because `OnLoad` reads them.
			InitializeComponent();
		}

		/// <summary>
		/// Event for form load
		/// </summary>
		private void OnLoad(object sender, System.EventArgs e) {
			// Average mode reuses the ErrQ/Flux columns and filters for StdDev/Avg, and offers
			// only the Fixed and Least Standard Deviation radio buttons, moving Fixed 50 pixels
			// left to close the gap.
			if (XmlHandler.interpolation_mode == MODE.average) {
				list.Columns[3].Text = "Avg";
				list.Columns[4].Text = "StdDev";

				rb_regmodeerrq.Visible = false;
				rb_regmodemixed.Visible = false;
				rb_regmodeslope.Visible = false;
				rb_regmodelowestdeviation.Visible = true;
				rb_regmodefixed.Left -= 50;

				lb_errq.Text = "Dev";
				lb_flux.Text = "Avg";
			}
			tb_minnumberpoints.Text = XmlHandler.minimum_number_of_points.ToString();
			tb_folder.Text = path;
			// The boolean result is not checked here; when no species exist, the combo stays empty
			// and the list is never filled.
			InitialiseData();
		}

		/// <summary>
		/// Event for autoregression button clicked
		/// </summary>
		private void OnAutoRegression(object sender, System.EventArgs e) {

			// Confirmation before the worker rewrites limits and results in every file; choosing
			// No leaves everything untouched.
			if (System.Windows.Forms.MessageBox.Show("This will update left and right limit, slope, flux, errq of all the files in the folder.\n" +
					"We strongly recommend to mantain a copy of the original FluxManager files.\rThis operation is not reversible, do you want to continue?",
					"Warning", System.Windows.Forms.MessageBoxButtons.YesNo) == DialogResult.No) return;
			
			// Maps the checked radio button to a mode; when none of the four tested buttons is
			// checked, including the designer default "Best Product", `BESTPRODUCT` is used.
			COMPUTE_MODE regressionMode;
			if (rb_regmodeerrq.Checked) {
				regressionMode = COMPUTE_MODE.MAXEERQ;
			} else if (rb_regmodeslope.Checked) {
				regressionMode = COMPUTE_MODE.MAXSLOPE;
			} else if (rb_regmodefixed.Checked) {
				regressionMode = COMPUTE_MODE.FIXED;
			} else if (rb_regmodelowestdeviation.Checked) {
				regressionMode = COMPUTE_MODE.LOWESTDEVIATION;
			} else regressionMode = COMPUTE_MODE.BESTPRODUCT;

			// Start stays disabled and Stop enabled until `InformThreadHasFinished` runs on the UI
			// thread.
			bt_autoregression.Enabled = false;
			bt_stop.Enabled = true;

			// The worker gets a back-reference to this form so it can call the thread-safe update
			// methods below.
			regThread = new RegressionThread();
			regThread.form = this;
			regThread.regressionMode = regressionMode;
			Thread thread = new Thread(new ThreadStart(regThread.AutoRegression));

			// The worker's culture is the Italian one but with "." as the decimal separator, so
			// any number formatting or parsing it does with the current culture uses a dot, e.g.
			// 1.5 rather than 1,5.
			System.Globalization.CultureInfo myCIintl = new System.Globalization.CultureInfo("it-IT", true);
			myCIintl.NumberFormat.NumberDecimalSeparator = ".";
			thread.CurrentCulture = myCIintl;

			thread.Start();
		}

		/// <summary>
		/// Event for pressed enter in filter textbox
		/// </summary>
		private void OnKeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			// Enter in either filter box reapplies the filters; typing alone does not refresh the
			// list.
			if (e.KeyCode == System.Windows.Forms.Keys.Return) FillList();
		}

		/// <summary>
		/// Event for click on first button
		/// </summary>
		private void OnFirst(object sender, System.EventArgs e) {
			if (list.Items.Count == 0) return;
			// With `MultiSelect` off, selecting a row replaces the old selection, and the change
			// fires `OnChangeSelectedRecord`, which loads that record's graphs; `Select` returns
			// focus to the list.
			list.Items[0].Selected = true;
			list.Select();
		}

		/// <summary>
		/// Event for click on previous button
		/// </summary>
		private void OnPrevious(object sender, System.EventArgs e) {
			if (list.Items.Count == 0) return;
			// With no selection, Previous jumps to the last row, while Next below jumps to the
			// first.
			if (list.SelectedItems.Count == 0) {
				list.Items[list.Items.Count-1].Selected = true;
			} else {
				int index = list.SelectedItems[0].Index;
				// At the first row nothing changes, so no new selection event fires.
				if (index > 0) list.Items[index - 1].Selected = true;
			}
			list.Select();			
		}

		/// <summary>
		/// Event for click on next button
		/// </summary>
		private void OnNext(object sender, System.EventArgs e) {
			if (list.Items.Count == 0) return;
			if (list.SelectedItems.Count == 0) {
				list.Items[0].Selected = true;
			} else {
				int index = list.SelectedItems[0].Index;
				// At the last row nothing changes.
				if (index < list.Items.Count - 1) list.Items[index + 1].Selected = true;
			}
			list.Select();
		}
		
		/// <summary>
		/// Event for click on last button
		/// </summary>
		private void OnLast(object sender, System.EventArgs e) {
			if (list.Items.Count == 0) return;
			list.Items[list.Items.Count - 1].Selected = true;
			list.Select();
		}

		/// <summary>
		/// Event for change never revised checkbox
		/// </summary>
		private void OnCheckRevised(object sender, System.EventArgs e) {
			// Rebuilding the list drops the selection, so the graphs of the previously selected
			// record are closed too.
			FillList();
            main.CloseGraphs();
		}

		/// <summary>
		/// Event of change filter operator
		/// </summary>
		private void OnChangeErrqFilterDirection(object sender, System.EventArgs e) {
			// The button text itself is the filter state that `FillList` reads; the new direction
			// takes effect on the next refresh.
			if (bt_errq.Text == "<=") bt_errq.Text = ">="; else bt_errq.Text = "<=";
		}

		/// <summary>
		/// Event of change filter operator
		/// </summary>
		private void OnChangeFluxFilterDirection(object sender, System.EventArgs e) {
			if (bt_flux.Text == "<=") bt_flux.Text = ">="; else bt_flux.Text = "<=";
		}

		/// <summary>
		/// Event of column click
		/// </summary>
		private void OnSortColumn(Object sender, System.Windows.Forms.ColumnClickEventArgs e) {

			// Sorts `measureList` in place with the column's current direction, flips the
			// direction for the next click, then rebuilds the rows in the new order.
			switch (e.Column) {

				case 0:
					SortHeadersByPoint(sortid, measureList, 0, measureList.Length - 1);
					sortid = !sortid;
					break;
				case 1:
					SortHeadersByDate(sortdate, measureList, 0, measureList.Length - 1);
					sortdate = !sortdate;
					break;
				case 2:
					SortHeadersByRevision(sortrev, measureList, 0, measureList.Length - 1);
					sortrev = !sortrev;
					break;
				case 3:
					SortHeadersByErrQ(sorterrq, measureList, 0, measureList.Length - 1);
					sorterrq = !sorterrq;
					break;
				case 4:
					SortHeadersByFlux(sortflux, measureList, 0, measureList.Length - 1);
					sortflux = !sortflux;
					break;
				
			}
			FillList();
		}

		/// <summary>
		/// Event for change combo box selected specie
		/// </summary>
		private void OnChangeCurve(object sender, System.EventArgs e) {

			// `speciesHidden` is indexed like the combo items, so the button caption follows the
			// selected species.
			if (speciesHidden[cb_channels.SelectedIndex]) {
				bt_hide.Text = "Show";
			}
			else bt_hide.Text = "Hide";

            // Copies the chosen species' values into the measure's merrq/mflux/maverage/mstddev
            // fields, which drive list display, filters and sorts. Measures without a tracked
            // sensor of that species get NaN.
            foreach (Measure measure in measureList) {
				bool missing = true;
				for (int i = 0; i < measure.sensors.Length; i++) {
					FM_Sensor sensor = measure.sensors[i];
					// The 9 removed characters are the length of " [hidden]", the suffix
					// `bt_hide_Click` appends.
					string text = cb_channels.Text;
					// remove suffix [hidden]
					if (text.Contains(" [hidden]")) text = text.Substring(0, text.Length - 9);

					// Match is case-insensitive on "id:name" and only for tracked sensors; the
					// first match wins because of the break.
					if (string.Compare(text, sensor.id + ":" + sensor.name, true) == 0 && sensor.track == TRACK_TYPE.ON) {
						measure.merrq = measure.sensors[i].errq;
						measure.mflux = measure.sensors[i].flux;
						measure.maverage = measure.sensors[i].average;
						measure.mstddev = measure.sensors[i].standardDeviation;
						missing = false;
						break;
					}
				}
				if (missing) {
					measure.merrq = double.NaN;
					measure.mflux = double.NaN;
					measure.maverage = double.NaN;
					measure.mstddev = double.NaN;					
				}
			}
			FillList();
		}

		/// <summary>
		/// Event for Resize
		/// </summary>
		private void OnResize(object sender, System.EventArgs e) {
			// Re-centres the list and resizes the columns and the main windows.
			ArrangeList();
		}

		/// <summary>
		/// Event for close window
		/// </summary>
		private void OnClose(object sender, System.Windows.Forms.FormClosingEventArgs e) {
			// A close by the user is cancelled, so the window stays open; closes for other
			// reasons, such as application shutdown, go through.
			if (e.CloseReason == CloseReason.UserClosing) e.Cancel = true;
		}

		/// <summary>
		/// Event for refresh button
		/// </summary>
		private void OnRefresh(object sender, System.EventArgs e) {
			FillList();
		}

		/// <summary>
		/// Event for change selection of the list view
		/// </summary>
		private void OnChangeSelectedRecord(object sender, System.EventArgs e) {

			// `SelectedIndexChanged` also fires when the old row is deselected, leaving nothing
			// selected; that case is ignored.
			if (list.SelectedItems.Count == 0) return;
			list.Update();

			string point = list.SelectedItems[0].Text;
			string[] temp = list.SelectedItems[0].SubItems[1].Text.Split(new char[] { ' ' });
			string date = temp[0];
			string hour = temp[1];

			// Old graphs are closed before the new record's graphs are created, so only one record
			// is shown at a time.
			main.CloseGraphs();		
			main.Refresh();
            // Finds the measure whose id equals the selected row index; filtered-out measures
            // carry id -1 and never match.
            foreach(Measure measure in measureList) {
                if (list.SelectedItems[0].Index == measure.id) {
                    string filename = System.IO.Path.GetFileName(measure.path);
                    main.Text = "FluxRevision " + TelneLix.VERSION + "     [" + filename + "]";

                    for (int i = 0; i < measure.sensors.Length; i++) {
                        // Sensors with no samples produce no graph.
                        if (measure.sensors[i].samples == null) continue;
                        if (measure.sensors[i].samples.Length == 0) continue;

                        bool found = false;
                        bool hidden = false;

                        // A graph is drawn only for a sensor whose "id:name" is a known species
                        // (tracked in at least one measure) and that species is not hidden.
                        for (int j = 0; j < specieList.Length; j++) {
                            if (string.Compare(specieList[j], measure.sensors[i].id + ":" + measure.sensors[i].name, true) == 0) {
                                found = true;
                                if (speciesHidden[j]) hidden = true;
                            }
                        }
                        if (hidden) continue;
                        if (!found) continue;
                        FluxCurve curve = new FluxCurve(measure, measure.sensors[i]);
                        main.CreateGraph(curve);
                    }

                    // All navigation buttons are re-enabled, then the ones pointing past an end
                    // are disabled. With a single row, index 0 is also the last index, so only
                    // Next and Last are disabled.
                    if (!bt_next.Enabled) bt_next.Enabled = true;
                    if (!bt_prev.Enabled) bt_prev.Enabled = true;
                    if (!bt_last.Enabled) bt_last.Enabled = true;
                    if (!bt_first.Enabled) bt_first.Enabled = true;
                    if (list.SelectedItems[0].Index == list.Items.Count - 1) {
                        bt_next.Enabled = false;
                        bt_last.Enabled = false;
                    }
                    else if (list.SelectedItems[0].Index == 0) {
                        bt_prev.Enabled = false;
                        bt_first.Enabled = false;
                    }

                    main.ShowAllGraphs();
                    list.Select();
                    break;
                }
            }
		}

		/// <summary>
		/// Create report.. GUI
		/// </summary>
		private void OnCreateReport(object sender, System.EventArgs e) {
			CreateReport();
		}

		/// <summary>
		/// Stop auto regression
		/// </summary>
		private void OnStopAutoRegression(object sender, System.EventArgs e) {
			// Only sets the flag; the thread is neither interrupted nor joined here, and the
			// buttons are reset only when `InformThreadHasFinished` runs.
			if (regThread != null) regThread.stop = true;
		}

		#region Delegates AND Calling Functions

		/// <summary>
		/// Delegate types matching the methods below, used to re-post each call with the same
		/// arguments onto the UI thread.
		/// </summary>
		public delegate void InformThreadHasFinishedDelegate();
		public delegate void UpdateProgressLabelDelegate(string newText);
		public delegate void UpdateRowDelegate(Measure measure, DateTime date);
		public delegate void UpdateGraphIfOpenedDelegate(Measure measure);

		/// <summary>
		/// Change state of form in GUI thread
		/// </summary>
		public void InformThreadHasFinished() {

			// When called from the worker, the call is queued with `BeginInvoke` and runs later on
			// the UI thread; the caller does not wait.
			if (!this.InvokeRequired) {
				bt_autoregression.Enabled = true;
				bt_stop.Enabled = false;
				ArrangeList();
			} else {
				InformThreadHasFinishedDelegate del = new InformThreadHasFinishedDelegate(InformThreadHasFinished);
				this.BeginInvoke(del, null);
			}
		}

		/// <summary>
		/// Update progress percentage in GUI thread
		/// </summary>
		public void UpdateProgressLabel(string newText) {
			// Same pattern: the worker posts progress text and does not block on the UI.
			if (!this.InvokeRequired) {
				tb_scorrimento.Text = newText;
			} else {
				UpdateProgressLabelDelegate del = new UpdateProgressLabelDelegate(UpdateProgressLabel);
				this.BeginInvoke(del, new Object[] { newText });
			}
		}

		/// <summary>
		/// Update list item in GUI thread
		/// </summary>
		public void UpdateRow(Measure measure, DateTime date) {
			if (!this.InvokeRequired) {
				// When the current species is missing, only merrq and mflux are cleared.
				bool missing = true;
				for (int i = 0; i < measure.sensors.Length; i++) {
					FM_Sensor sensor = measure.sensors[i];
					string text = cb_channels.Text;
					if (text.Contains(" [hidden]")) text = text.Substring(0, text.Length - 9);
					if (string.Compare(text, sensor.id + ":" + sensor.name, true) == 0 &&
							sensor.track == TRACK_TYPE.ON) {
						// The record is marked revised with the given date only when it has a
						// tracked sensor for the species in the combo.
						measure.revised = true;
						measure.revisionDate = date;
						// Only the pair of values for the current mode is refreshed from the
						// sensor.
						if (XmlHandler.interpolation_mode == MODE.average) {
							measure.maverage = measure.sensors[i].average;
							measure.mstddev = measure.sensors[i].standardDeviation;
						} else if (XmlHandler.interpolation_mode == MODE.flux) {
							measure.merrq = measure.sensors[i].errq;
							measure.mflux = measure.sensors[i].flux;
						}
						missing = false;
						break;
					}
				}
				if (missing) {
					measure.merrq = double.NaN;
					measure.mflux = double.NaN;
				}

				// `Items[i].Index` equals `i`, so this finds row `measure.id`; a measure filtered
				// out of the list has id -1 and updates no row.
				for (int i = 0; i < list.Items.Count; i++) {
					if (list.Items[i].Index == measure.id) {
						// Subitem 2 is the revision date, and subitems 3 and 4 are ErrQ/Flux or
						// Avg/StdDev, in the same layout `FillList` uses.
						list.Items[i].SubItems[2].Text = date.ToString();
						if (XmlHandler.interpolation_mode == MODE.average) {
							if (double.IsNaN(measure.maverage)) list.Items[i].SubItems[3].Text = "";
							else list.Items[i].SubItems[3].Text = measure.maverage.ToString("0.00E00");
							if (double.IsNaN(measure.mstddev)) list.Items[i].SubItems[4].Text = "";
							else list.Items[i].SubItems[4].Text = measure.mstddev.ToString("0.00E00");
						}else if (XmlHandler.interpolation_mode == MODE.flux) {
							if (double.IsNaN(measure.merrq)) list.Items[i].SubItems[3].Text = "";
							else list.Items[i].SubItems[3].Text = measure.merrq.ToString("0.00");
							if (double.IsNaN(measure.mflux)) list.Items[i].SubItems[4].Text = "";
							else list.Items[i].SubItems[4].Text = measure.mflux.ToString("0.00E00");
						}
						break;
					}
				}
			} else {
				UpdateRowDelegate del = new UpdateRowDelegate(UpdateRow);
				this.BeginInvoke(del, new Object[] { measure, date });
			}
		}

        /// <summary>
        /// Re-creates any open graphs of the given measure so they show the worker's new results;
        /// it uses the same `InvokeRequired`/`BeginInvoke` pattern as the methods above.
        /// </summary>
        public void UpdateGraphIfOpened(Measure measure) {
            if (!this.InvokeRequired) {
                List<FluxCurveGraph> temporaryList = new List<FluxCurveGraph>();
                // Graphs of this measure whose title is empty are skipped. Matching graphs are
                // closed here but removed from `graphlist` only in the second loop, since changing
                // a `List` inside its own foreach throws.
                foreach (FluxCurveGraph graph in main.graphlist)
                    if (graph.flux.measure.id == measure.id &&
                            graph.Text.Length != 0) {
                        temporaryList.Add(graph);
                        graph.Close();
                    }
                foreach (FluxCurveGraph t in temporaryList) {
                    // Each new curve is built for the same sensor the closed graph showed.
                    FluxCurve curve = new FluxCurve(measure, t.flux.sensor);
                    main.CreateGraph(curve);
                    main.graphlist.Remove(t);
                }
                if (temporaryList.Count > 0) main.ShowAllGraphs();

            } else {
                UpdateGraphIfOpenedDelegate del = new UpdateGraphIfOpenedDelegate(UpdateGraphIfOpened);
                this.BeginInvoke(del, new Object[] { measure });
            }


        }

		#endregion

		#region Sorting Functions

		/// <summary>
		/// Chooses numeric ordering only when every point parsed as an int in `InitialiseData`, so
		/// "10" sorts after "9" instead of before it.
		/// </summary>
		private void SortHeadersByPoint(bool ascending, Measure[] vet, int l, int r) {

			if (allPointsAreNumber) {
				SortHeadersByPointNumber(ascending, vet, l, r);
				return;
			}
			SortHeadersByPointString(ascending, vet, l, r);
		}

		/// <summary>
		/// Hoare-style quicksort over `vet[l..r]` with the middle element as pivot. With
		/// `ascending` true, items whose point is greater than the pivot stay on the left, so
		/// larger points come first. A point too large for int also fails `TryParse` earlier, which
		/// keeps this method from being chosen.
		/// </summary>
		private void SortHeadersByPointNumber(bool ascending, Measure[] vet, int l, int r) {
			int i = l;
			int j = r;
			Measure pivot = vet[(l + r) / 2]; // Puntiamo al centro della parte da ordinare

			do {

				if (ascending) {
					while (int.Parse(pivot.point) < int.Parse(vet[i].point)) i++;
					while (int.Parse(vet[j].point) < int.Parse(pivot.point)) j--;
				} else {
					while (int.Parse(pivot.point) > int.Parse(vet[i].point)) i++;
					while (int.Parse(vet[j].point) > int.Parse(pivot.point)) j--;
				}

				// Swap the out-of-place pair and step both indexes past it; the loop ends once
				// they cross.
				if (i <= j) {
					Measure t = vet[i];		// invertiamo i campi
					vet[i] = vet[j];
					vet[j] = t;
					i++;
					j--;
				}

			} while (i <= j);

			// Recurse only into sides with at least two elements, i.e. `j > l` or `r > i`.
			if (j - l > 0) SortHeadersByPointNumber(ascending, vet, l, j);
			if (r - i > 0) SortHeadersByPointNumber(ascending, vet, i, r);
		}

		/// <summary>
		/// Same quicksort, using `string.CompareTo`, which compares by the current culture.
		/// </summary>
		private void SortHeadersByPointString(bool ascending, Measure[] vet, int l, int r) {
			int i = l;
			int j = r;
			Measure pivot = vet[(l + r) / 2]; // Puntiamo al centro della parte da ordinare

			do {

				if (ascending) {
					while (pivot.point.CompareTo(vet[i].point) < 0) i++;
					while (vet[j].point.CompareTo(pivot.point) < 0) j--;
				} else {
					while (pivot.point.CompareTo(vet[i].point) > 0) i++;
					while (vet[j].point.CompareTo(pivot.point) > 0) j--;
				}

				if (i <= j) {
					Measure t = vet[i];		// invertiamo i campi
					vet[i] = vet[j];
					vet[j] = t;
					i++;
					j--;
				}

			} while (i <= j);

			if (j - l > 0) SortHeadersByPointString(ascending, vet, l, j);
			if (r - i > 0) SortHeadersByPointString(ascending, vet, i, r);
		}

		/// <summary>
		/// Quicksort by `mflux`. Every comparison with NaN is false, so the extra clauses rank NaN
		/// below every number: with `ascending` true (largest first) NaN rows end up last, and with
		/// false they come first.
		/// </summary>
		private void SortHeadersByFlux(bool ascending, Measure[] vet, int l, int r) {
			int i = l;
			int j = r;
			Measure pivot = vet[(l + r) / 2]; // Puntiamo al centro della parte da ordinare

			do {

				if (ascending) {
					while (pivot.mflux < vet[i].mflux ||
							(double.IsNaN(pivot.mflux) && !double.IsNaN(vet[i].mflux))) i++;
					while (vet[j].mflux < pivot.mflux ||
							(double.IsNaN(vet[j].mflux) && !double.IsNaN(pivot.mflux))) j--;
				} else {
					while (pivot.mflux > vet[i].mflux ||
							(!double.IsNaN(pivot.mflux) && double.IsNaN(vet[i].mflux))) i++;
					while (vet[j].mflux > pivot.mflux ||
							(!double.IsNaN(vet[j].mflux) && double.IsNaN(pivot.mflux))) j--;
				}

				if (i <= j) {
					Measure t = vet[i];		// invertiamo i campi
					vet[i] = vet[j];
					vet[j] = t;
					i++;
					j--;
				}

			} while (i <= j);

			if (j - l > 0) SortHeadersByFlux(ascending, vet, l, j);
			if (r - i > 0) SortHeadersByFlux(ascending, vet, i, r);
		}

		/// <summary>
		/// Same NaN rule as the flux sort, applied to `merrq`.
		/// </summary>
		private void SortHeadersByErrQ(bool ascending, Measure[] vet, int l, int r) {
			int i = l;
			int j = r;
			Measure pivot = vet[(l + r) / 2]; // Puntiamo al centro della parte da ordinare

			do {

				if (ascending) {
					while (pivot.merrq < vet[i].merrq ||
							(double.IsNaN(pivot.merrq) && !double.IsNaN(vet[i].merrq))) i++;
					while (vet[j].merrq < pivot.merrq ||
							(double.IsNaN(vet[j].merrq) && !double.IsNaN(pivot.merrq))) j--;
				} else {
					while (pivot.merrq > vet[i].merrq ||
							(!double.IsNaN(pivot.merrq) && double.IsNaN(vet[i].merrq))) i++;
					while (vet[j].merrq > pivot.merrq ||
							(!double.IsNaN(vet[j].merrq) && double.IsNaN(pivot.merrq))) j--;
				}

				if (i <= j) {
					Measure t = vet[i];		// invertiamo i campi
					vet[i] = vet[j];
					vet[j] = t;
					i++;
					j--;
				}

			} while (i <= j);

			if (j - l > 0) SortHeadersByErrQ(ascending, vet, l, j);
			if (r - i > 0) SortHeadersByErrQ(ascending, vet, i, r);

		}

		/// <summary>
		/// DateTime quicksort; with `ascending` true the latest sampling date comes first.
		/// </summary>
		private void SortHeadersByDate(bool ascending, Measure[] vet, int l, int r) {
			int i = l;
			int j = r;
			Measure pivot = vet[(l + r) / 2]; // Puntiamo al centro della parte da ordinare

			do {

				if (ascending) {
					while (pivot.date < vet[i].date) i++;
					while (vet[j].date < pivot.date) j--;
				} else {
					while (pivot.date > vet[i].date) i++;
					while (vet[j].date > pivot.date) j--;
				}

				if (i <= j) {
					Measure t = vet[i];		// invertiamo i campi
					vet[i] = vet[j];
					vet[j] = t;
					i++;
					j--;
				}

			} while (i <= j);

			if (j - l > 0) SortHeadersByDate(ascending, vet, l, j);
			if (r - i > 0) SortHeadersByDate(ascending, vet, i, r);
		}

		/// <summary>
		/// Same as the date sort, but on `revisionDate`.
		/// </summary>
		private void SortHeadersByRevision(bool ascending, Measure[] vet, int l, int r) {
			int i = l;
			int j = r;
			Measure pivot = vet[(l + r) / 2]; // Puntiamo al centro della parte da ordinare

			do {

				if (ascending) {
					while (pivot.revisionDate < vet[i].revisionDate) i++;
					while (vet[j].revisionDate < pivot.revisionDate) j--;
				} else {
					while (pivot.revisionDate > vet[i].revisionDate) i++;
					while (vet[j].revisionDate > pivot.revisionDate) j--;
				}

				if (i <= j) {
					Measure t = vet[i];		// invertiamo i campi
					vet[i] = vet[j];
					vet[j] = t;
					i++;
					j--;
				}

			} while (i <= j);

			if (j - l > 0) SortHeadersByRevision(ascending, vet, l, j);
			if (r - i > 0) SortHeadersByRevision(ascending, vet, i, r);
		}
		#endregion

		/// <summary>
		/// Load measure data
		/// </summary>
		/// <returns></returns>
		public bool InitialiseData() {

			// `sortdate` starts false, so the oldest measure comes first. The flag is not toggled
			// here, so the first click on the date column repeats this order.
			SortHeadersByDate(sortdate, measureList, 0, measureList.Length - 1);


			// First pass: check how many sensortypes, species and units I have
			List<SensorType> sensortypeArray = new List<SensorType>();
			List<string> specieArray = new List<string>();
			List<string> unitArray = new List<string>();

			foreach (Measure measure in measureList) {
				int val;
				// A single non-integer point switches point sorting to strings for the whole list.
				if (!int.TryParse(measure.point, out val)) allPointsAreNumber = false;

				// Sensor types are deduplicated by id plus case-sensitive device and name, and
				// include untracked sensors.
				foreach (FM_Sensor sensor in measure.sensors) {

					bool found = false;
					foreach (SensorType cur in sensortypeArray)
						if (cur.id == sensor.id && string.Compare(cur.device, sensor.device) == 0
							&& string.Compare(cur.name, sensor.name) == 0) {
							found = true;
							break;
						}
					if (!found) {
						SensorType s = new SensorType();
						s.name = sensor.name;
						s.id = sensor.id;
						s.device = sensor.device;
						sensortypeArray.Add(s);

					}

					// Only tracked sensors become species; a species appearing in several measures
					// is added once, with the unit of its first occurrence.
					if (sensor.track != TRACK_TYPE.ON) continue;
					found = false;
					foreach (string cur in specieArray)
						if (string.Compare(cur, sensor.id + ":" + sensor.name, true) == 0) found = true;
					if (!found) {
						specieArray.Add(sensor.id + ":" + sensor.name);
						unitArray.Add(sensor.unit);
					}
				}
			}

			sensortypeList = sensortypeArray.ToArray();
			specieList = specieArray.ToArray();
			unitList = unitArray.ToArray();

			speciesHidden = new bool[specieList.Length];
			for (int i = 0; i < speciesHidden.Length; i++) speciesHidden[i] = false;
			
			// With no tracked sensor anywhere, the combo stays empty and false is returned.
			if (specieList.Length == 0) {
				MessageBox.Show("The folder doesn't contains valid curves", "FluxRevision");
				return false;
			}
			cb_channels.Items.AddRange(specieList);
			// Setting the index fires `OnChangeCurve`, which fills the per-measure values and then
			// the list; this is how the list is first populated.
			cb_channels.SelectedIndex = 0;
			return true;
		}

		/// <summary>
		/// Fill measure list view
		/// </summary>
		private void FillList() {

			// Every measure starts deselected with id -1; only those that pass the filters get a
			// row index back as their id.
			list.Items.Clear();

			int countShow = 0;
			int countTot = 0;
			foreach (Measure measure in measureList) {
				measure.selected = false;      // Disattiva tutti i campi
				measure.id = -1;
				countTot++;
				string date = "";

				// When "Never revised" is checked, revised measures are skipped.
				if (measure.revised) {
					if (cb_revised.Checked)
						continue;
					date = measure.revisionDate.ToString();
				}

				if (XmlHandler.interpolation_mode == MODE.flux) {
					double errq;
					// A filter applies only when its box parses as a double, so an empty box means
					// no filter. A NaN value fails both comparisons and always passes. Example:
					// 0.9 with ">=" drops `merrq` 0.85 and keeps 0.95.
					if (double.TryParse(tb_errq.Text, out errq)) {

						if (bt_errq.Text == ">=") {
							if (measure.merrq < errq) continue;
						} else {
							if (measure.merrq > errq) continue;
						}

					}

					double flux;
					if (double.TryParse(tb_flux.Text, out flux)) {

						if (bt_flux.Text == ">=") {
							if (measure.mflux < flux) continue;
						} else {
							if (measure.mflux > flux) continue;
						}

					}
				} else if (XmlHandler.interpolation_mode == MODE.average) {
					// In average mode the ErrQ box filters `mstddev` and the Flux box filters
					// `maverage`, matching the labels renamed in `OnLoad`.
					double errq;
					if (double.TryParse(tb_errq.Text, out errq)) {

						if (bt_errq.Text == ">=") {
							if (measure.mstddev < errq) continue;
						} else {
							if (measure.mstddev > errq) continue;
						}

					}

					double flux;
					if (double.TryParse(tb_flux.Text, out flux)) {

						if (bt_flux.Text == ">=") {
							if (measure.maverage < flux) continue;
						} else {
							if (measure.maverage > flux) continue;
						}

					}
				}

				countShow++;

				string errqstr = "";
				string fluxstr = "";
				if (XmlHandler.interpolation_mode == MODE.average) {
					if (!double.IsNaN(measure.maverage)) fluxstr = measure.maverage.ToString("0.00E00");
					if (!double.IsNaN(measure.mstddev)) errqstr = measure.mstddev.ToString("0.00E00");
				} else if (XmlHandler.interpolation_mode == MODE.flux) {
					// In flux mode `errqstr` holds the flux and `fluxstr` the errq, so column 3
					// shows errq and column 4 shows flux, as the headers and `UpdateRow` expect.
					if (!double.IsNaN(measure.mflux)) errqstr = measure.mflux.ToString("0.00E00");
					if (!double.IsNaN(measure.merrq)) fluxstr = measure.merrq.ToString("0.00");
				}

				ListViewItem item = new ListViewItem(new string[] { measure.point, measure.date.ToString(), 
						date, fluxstr, errqstr}
				);
				list.Items.Add(item);
				// The index is read after `Add`, so it is the row position;
				// `OnChangeSelectedRecord` and `UpdateRow` depend on this link.
				measure.id = item.Index;
				measure.selected = true;
				

			}

			// Shows "shown / total", e.g. "12 / 40".
			tb_count.Text = countShow + " / " + countTot;
			ArrangeList();
		}

		/// <summary>
		/// Arrange order colums of list view
		/// </summary>
		private void ArrangeList() {

			// Each column takes the wider of its header width and content width, except two.
			// Column 2 copies column 1's width, and the last column is set to the previous
			// column's width plus 10, since `largevalue` still holds that width.
			if (list.Items.Count > 0) {

				int summation = 0;
				int largevalue = 0;
				for (int i = 0; i < list.Columns.Count; i++) {
					ColumnHeader header = list.Columns[i];

					if (i == list.Columns.Count - 1) header.Width = largevalue + 10;
					else if (i == 2) {
						header.Width = list.Columns[1].Width;
					}
					else {
						header.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
						int woneline = header.Width;
						header.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
						int wmultiline = header.Width;
						header.Width = woneline > wmultiline ? woneline : wmultiline;
						if (i == 2) {
							if (woneline > wmultiline) {
								header.Width += 20;
							}
						}
					}

					largevalue = header.Width;
					summation += header.Width;
				}

				// List width is the column total plus 4; above 45 rows a vertical scroll bar width
				// is added.
				list.Width = summation + 4;

				if (list.Items.Count > 45) list.Width += SystemInformation.VerticalScrollBarWidth;

				// The form grows when the list would not fit, and the list is centred
				// horizontally, clamped at 0.
				if (this.Width < list.Width + 7) this.Width = list.Width + 7;
				list.Left = (this.Width - list.Width - 6) / 2;
				if (list.Left < 0) list.Left = 0;

				// i'm subtracting position of top + height of horizontalscrollbar * 1.4
				list.Height = this.Height - list.Top - (int)(System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight * 1.4);
			}

			// Any exception from arranging the main windows is ignored.
			try {
				main.ArrangeWindows();
			}catch(Exception)
            { }
		}

		/// <summary>
		/// Create report in text format
		/// </summary>
		private bool CreateReport() {

			// Set to true, so the position error column is always written.
			bool positionerror = true;
			Map.ColorUtils.GetColorFromBlueToRed(33);

			//**** CHIEDE DOVE SALVARE IL FILE	
			System.Windows.Forms.SaveFileDialog d = new System.Windows.Forms.SaveFileDialog();
			d.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
			d.FilterIndex = 0;
			d.OverwritePrompt = true;

			double east = 0;
			double north = 0;
			int fuso = 0;

			d.FileName = "report.txt";
			// Returns false on cancel, and below when the file cannot be created.
			if (d.ShowDialog() != DialogResult.OK) return false;

			string filePath = d.FileName;

			StreamWriter filestream = null;
			try {
				filestream = System.IO.File.CreateText(filePath);
			}catch(Exception)
            {
                MessageBox.Show("Impossible to write selected file. Is already opened by another application?", "Flux Revision",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

			// The header lists fixed columns, then per species 2 columns in average mode or 8 in
			// flux mode, then 3 per sensor type, then FILENAME. Each row must emit the same fields
			// in the same order.
			string output = "DATE" + SEPARATOR + "TIME" + SEPARATOR + "SITE" + SEPARATOR + "POINT" + 
							SEPARATOR + "LONGITUDE" + SEPARATOR + "LATITUDE" + SEPARATOR + "UTM ZONE";
			output += SEPARATOR + "UTM LONGITUDE" + SEPARATOR + "UTM LATITUDE" + SEPARATOR + "ELEVATION";
			
			if (positionerror) output += SEPARATOR + "POSITION ERROR [m]";
			output += SEPARATOR + "NOTE" + SEPARATOR + "PRESSURE (Hpa)";
			output += SEPARATOR + "AIR TEMPERATURE (°C)" + SEPARATOR + "AIR RELATIVE HUMIDITY (%)"
                + SEPARATOR + "SOIL TEMPERATURE (°C)"+ SEPARATOR + "SOIL RELATIVE HUMIDITY (%)" +
                SEPARATOR + "ACCUMULATION CHAMBER" + SEPARATOR + "ACK";

			for (int i = 0; i < specieList.Length; i++) {
				string specie = specieList[i];
				string unit = unitList[i];

				if (XmlHandler.interpolation_mode == MODE.average) {
					output += SEPARATOR + specie + "_AVERAGE";
					output += SEPARATOR + specie + "_STDDEV";
				}
				else if (XmlHandler.interpolation_mode == MODE.flux) { 
					output += SEPARATOR + specie + "_LLIMIT [sec]";
					output += SEPARATOR + specie + "_RLIMIT [sec]";
					output += SEPARATOR + specie + "_LCONC [" + unit + "]";
					output += SEPARATOR + specie + "_RCONC [" + unit + "]";
					output += SEPARATOR + specie + "_SLOPE [" + unit + "/s]";
					output += SEPARATOR + specie + "_SLOPE_ABS_ERR [" + unit + "/s]";
					output += SEPARATOR + specie + "_FLUX [mol/mq/day]";
					output += SEPARATOR + specie + "_r^2";
				}
			}

			// Output meteo data
			for (int i = 0; i < sensortypeList.Length; i++) {
				output += SEPARATOR + sensortypeList[i].device + ":" + sensortypeList[i].id + " " + sensortypeList[i].name + " avg";
				output += SEPARATOR + sensortypeList[i].device + ":" + sensortypeList[i].id + " " + sensortypeList[i].name + " min";
				output += SEPARATOR + sensortypeList[i].device + ":" + sensortypeList[i].id + " " + sensortypeList[i].name + " max";
			}

			output += SEPARATOR + "FILENAME";

			filestream.WriteLine(output);

			// Sorts oldest first; `measureList` keeps this order afterwards, so the list follows
			// it on its next refresh.
			SortHeadersByDate(false, measureList, 0, measureList.Length - 1);
			int count = 0;
			foreach (Measure measure in measureList) {

				count++;

				// Date is written as dd/MM/yyyy and time as HH:mm:ss, independent of the culture's
				// date pattern.
				output = measure.date.ToString("dd") + "/" + measure.date.ToString("MM") + "/" + measure.date.ToString("yyyy") + SEPARATOR
							+ measure.date.ToString("HH") + ":" + measure.date.ToString("mm") + ":" + measure.date.ToString("ss") + SEPARATOR;
				output += measure.site + SEPARATOR;
				output += measure.point + SEPARATOR;

				// UTM is computed only when both coordinates are valid; otherwise five empty
				// fields keep the columns aligned.
				if (measure.latitude != FM_Measure.INVALID_VALUE && measure.longitude != FM_Measure.INVALID_VALUE) {

					LL2UTM.convertToUTM(measure.longitude, measure.latitude, out east, out north, out fuso);

					output += measure.longitude.ToString("0.000000") + SEPARATOR;
					output += measure.latitude.ToString("0.000000") + SEPARATOR;
					output += fuso + SEPARATOR;
					output += east.ToString("0.000000") + SEPARATOR;
					output += north.ToString("0.000000") + SEPARATOR;
				} else output += NA + SEPARATOR + NA + SEPARATOR + NA + SEPARATOR + NA + SEPARATOR + NA + SEPARATOR;

				if (measure.elevation != FM_Measure.INVALID_VALUE) output += measure.elevation.ToString("0.000000") + SEPARATOR;
				else output += NA + SEPARATOR;

				if (positionerror) output += measure.positionError.ToString("0.0") + SEPARATOR;
				output += measure.note + SEPARATOR;

				if (measure.pressure != FM_Measure.INVALID_VALUE) output += measure.pressure.ToString("0.0") + SEPARATOR;
				else output += NA + SEPARATOR;

				if (measure.temperature != FM_Measure.INVALID_VALUE) output += measure.temperature.ToString("0.0") + SEPARATOR;
				else output += NA + SEPARATOR;

				if (measure.air_rh != FM_Measure.INVALID_VALUE) output += measure.air_rh.ToString("0.0") + SEPARATOR;
				else output += NA + SEPARATOR;

				if (measure.soilt != FM_Measure.INVALID_VALUE) output += measure.soilt.ToString("0.0") + SEPARATOR;
				else output += NA + SEPARATOR;

				if (measure.soilrh != FM_Measure.INVALID_VALUE) output += measure.soilrh.ToString("0.0") + SEPARATOR;
				else output += NA + SEPARATOR;

                output += measure.accumulationChamber.ToString() + SEPARATOR;
                output += measure.ack.ToString("0.0000") + SEPARATOR;

				// The lookup has no break, so the last tracked sensor matching the species,
				// case-insensitively, is used.
				foreach (string specieName in specieList) {

					FM_Sensor selSpecie = null;
					foreach (FM_Sensor cur in measure.sensors) {
						if (string.Compare(cur.id + ":" + cur.name, specieName, true) == 0 &&
								cur.track == TRACK_TYPE.ON) selSpecie = cur;
					}

					if (selSpecie != null) {
						if (XmlHandler.interpolation_mode == MODE.average) {
							output += selSpecie.average.ToString("0.000E+00") + SEPARATOR;
							output += selSpecie.standardDeviation.ToString("0.000E+00") + SEPARATOR;
						}
						else if(XmlHandler.interpolation_mode == MODE.flux) { 
							double lconc = 0;
							double rconc = 0;
							// lconc and rconc take the value of the last sample at or before each
							// limit, which assumes samples are in time order. If no sample
							// precedes a limit, or the sensor has no samples, the value stays 0.
							if (selSpecie.samples != null)
								foreach (FM_Sample sample in selSpecie.samples) {
									if (sample.time <= selSpecie.leftLimit) lconc = sample.value;
									if (sample.time <= selSpecie.rightLimit) rconc = sample.value;
								}
							output += selSpecie.leftLimit.ToString("0.0") + SEPARATOR;
							output += selSpecie.rightLimit.ToString("0.0") + SEPARATOR;
							output += lconc.ToString("0.000E+00") + SEPARATOR;
							output += rconc.ToString("0.000E+00") + SEPARATOR;
							output += selSpecie.slope.ToString("0.000E+00") + SEPARATOR;
							output += selSpecie.slope_err.ToString("0.000E+00") + SEPARATOR;
							output += selSpecie.flux.ToString("0.000E+00") + SEPARATOR;
							output += selSpecie.errq.ToString("0.###") + SEPARATOR;
						}
					} else {
						if (XmlHandler.interpolation_mode == MODE.average) {
							output += NA + SEPARATOR + NA + SEPARATOR;
						}
						else if (XmlHandler.interpolation_mode == MODE.flux) {
							// Eight empty fields match the eight flux columns of the header.
							output += NA + SEPARATOR + NA + SEPARATOR + NA + SEPARATOR + NA + SEPARATOR +  NA + SEPARATOR + 
										NA + SEPARATOR + NA + SEPARATOR + NA + SEPARATOR;
						}
					}
				}

				// Each sensor type takes the first sensor with the same id, device and name.
				foreach (SensorType cur in sensortypeList) {
					FM_Sensor selSensor = null;
					foreach (FM_Sensor value in measure.sensors)
						if (cur.id == value.id && string.Compare(cur.device, value.device) == 0
								&& string.Compare(cur.name, value.name) == 0) {
							selSensor = value;
							break;
						}
					
					// A sensor that is absent, or has a NaN mean or median, yields three empty
					// fields.
					if (selSensor == null || double.IsNaN(selSensor.media) || double.IsNaN(selSensor.mediana)) {
						output += SEPARATOR + SEPARATOR + SEPARATOR;
					} else {
						output += selSensor.media.ToString("0.000") + SEPARATOR;
						output += selSensor.minValue.ToString("0.000") + SEPARATOR;
						output += selSensor.maxValue.ToString("0.000") + SEPARATOR;
					}
				}
				
				// The path is the last field and has no trailing separator.
				output += measure.path;
				filestream.WriteLine(output);
			}

			filestream.Close();

			main.Update();
			
			return true;
		}

		/// <summary>
		/// Event for spline button
		/// </summary>
		private void button1_Click(object sender, EventArgs e) {

			// Builds a spline from CO2 values and renders it; a row string is assembled per
			// measure but not written to any file.
			main.Cursor = Cursors.WaitCursor;
			
			double east = 0;
			double north = 0;
			int fuso = 0;

			spline = new FluxRevision.Map.Spline();

			string output = "DATE\tTIME\tSITE\tPOINT\tLONGITUDE\tLATITUDE\tUTM ZONE";
			output += "\tUTM LONGITUDE\tUTM LATITUDE\tELEVATION\tNOTE\tPRESSURE (Hpa)";
			output += "\tAIR TEMPERATURE (°C)\tSOIL TEMPERATURE (°C)\tSOIL RELATIVE HUMIDITY (%)\tACCUMULATION CHAMBER\tACK";
			
			for (int i = 0; i < specieList.Length; i++) {

				string currentSpecies = specieList[i];
				string currentUnit = unitList[i];

				output += "\t" + currentSpecies + "_SLOPE [" + currentUnit + "/s]";	
				output += "\t" + currentSpecies + "_FLUX [mol/mq/day]";
				output += "\t" + currentSpecies + "_r^2";			
			}
			output += "\tFILENAME";
			// Sorts oldest first, reordering `measureList` as the report does.
			SortHeadersByDate(false, measureList, 0, measureList.Length-1);
			foreach (Measure measure in measureList) {
				output = measure.date.ToString("dd") + "/" + measure.date.ToString("MM") + "/" + measure.date.ToString("yyyy") + SEPARATOR
							+ measure.date.ToString("HH") + ":" + measure.date.ToString("mm") + ":" + measure.date.ToString("ss") + SEPARATOR;
				output += measure.site + SEPARATOR;
				output += measure.point + SEPARATOR;

				if (measure.latitude != FM_Measure.INVALID_VALUE && measure.longitude != FM_Measure.INVALID_VALUE) {

					// `east` and `north` are recomputed per measure, and the CO2 point below is
					// added only under the same coordinate check, so they belong to the current
					// measure.
					LL2UTM.convertToUTM(measure.longitude, measure.latitude, out east, out north, out fuso);

					output += measure.longitude.ToString("0.000000") + SEPARATOR;
					output += measure.latitude.ToString("0.000000") + SEPARATOR;
					output += fuso + SEPARATOR;
					output += east.ToString("0.000000") + SEPARATOR;
					output += north.ToString("0.000000") + SEPARATOR;
				} else output += NA + SEPARATOR + NA + SEPARATOR + NA + SEPARATOR + NA + SEPARATOR + NA + SEPARATOR;

				if (measure.elevation != FM_Measure.INVALID_VALUE) output += measure.elevation.ToString("0.000000") + SEPARATOR;
				else output += NA + SEPARATOR;

				output += measure.note + SEPARATOR;
				if (measure.pressure != FM_Measure.INVALID_VALUE) output += measure.pressure.ToString("0.00") + SEPARATOR;
				else output += NA + SEPARATOR;

				if (measure.temperature != FM_Measure.INVALID_VALUE) output += measure.temperature.ToString("0.00") + SEPARATOR;
				else output += NA + SEPARATOR;

				if (measure.air_rh != FM_Measure.INVALID_VALUE) output += measure.air_rh.ToString("0.00") + SEPARATOR;
				else output += NA + SEPARATOR;

				if (measure.soilt != FM_Measure.INVALID_VALUE) output += measure.soilt.ToString("0.00") + SEPARATOR;
				else output += NA + SEPARATOR;

				if (measure.soilrh != FM_Measure.INVALID_VALUE) output += measure.soilrh.ToString("0.00") + SEPARATOR;
				else output += NA + SEPARATOR;

                output += measure.accumulationChamber.ToString() + SEPARATOR;
                output += measure.ack.ToString("0.0000") + SEPARATOR;

				foreach (string specieName in specieList) {
					FM_Sensor selSpecie = null;
					foreach (FM_Sensor cur in measure.sensors) {
						// Unlike the report, this match is case-sensitive.
						if (specieName.CompareTo(cur.id + ":" + cur.name) == 0 &&
								cur.track == TRACK_TYPE.ON) selSpecie = cur;
					}

					if (selSpecie != null) {
						output += selSpecie.slope.ToString("0.00000") + SEPARATOR;
						output += selSpecie.flux.ToString("0.00000") + SEPARATOR;
						output += selSpecie.errq.ToString("0.000") + SEPARATOR;
						// Only sensors named exactly "CO2" feed the spline, each with slope, flux
						// and errq at its UTM position.
						if (selSpecie.name == "CO2") {
                            if (measure.latitude != FM_Measure.INVALID_VALUE && measure.longitude != FM_Measure.INVALID_VALUE)
							    spline.AddPoint(east, north, selSpecie.slope, selSpecie.flux, selSpecie.errq);
						}
					}
					else {
						output += NA + SEPARATOR +  NA + SEPARATOR + NA + SEPARATOR;
					}
				}
				output += measure.path;
			}

			main.Update();

			spline.CreateBitmap();

			main.Cursor = Cursors.Default;
		}
		private void GenerateKmlFile() {
			// Export needs at least one measure with valid latitude, longitude and elevation.
			bool gpsAvailable = false;
			for (int i = 0; i < measureList.Length; i++) {
				if (measureList[i].latitude != FM_Measure.INVALID_VALUE &&
						measureList[i].longitude != FM_Measure.INVALID_VALUE &&
						measureList[i].elevation != FM_Measure.INVALID_VALUE) {
					gpsAvailable = true;
					break;
				}
			}
			if (!gpsAvailable) {
				MessageBox.Show("The files don't contain GPS data", "Error");
				return;
			}

			//**** CHIEDE DOVE SALVARE IL FILE	
			System.Windows.Forms.SaveFileDialog d = new System.Windows.Forms.SaveFileDialog();
			d.InitialDirectory = "C:\\";
			d.AddExtension = true;
			d.DefaultExt = "kml";
			d.CheckPathExists = true;
			d.Filter = "Kml Files (*.kml)|*.kml";
			if (d.ShowDialog() != DialogResult.OK) return;
			// Measures reach `createKML` oldest first.
			SortHeadersByDate(false, measureList, 0, measureList.Length-1);
			
			// The folder name is the last path segment of `tb_folder`, e.g. "C:\data\site1" gives
			// "site1"; without a backslash after the first character, the default name is kept.
			string folderName = "Soil Flux Campaign";
			try {
				int offset = tb_folder.Text.LastIndexOf('\\');
				if (offset > 0) {
					folderName = tb_folder.Text.Substring(offset + 1);
				}
			} catch (Exception) {

			}
            Map.KMLCreator.createKML(d.FileName, folderName, measureList);
		}

		private void list_KeyDown(object sender, KeyEventArgs e) {
            // Ctrl+G in the list is a shortcut for the Create KML button.
            if (e.Control && e.KeyCode == Keys.G) {
                GenerateKmlFile();
            }
        }

		private void button2_Click(object sender, EventArgs e) {
			GenerateKmlFile();
		}

		private void tb_minnumberpoints_Leave(object sender, EventArgs e) {
			// Text that is not an integer is ignored and the setting is unchanged; a valid value
			// is stored and `BuildXML` is called.
			int newVal = 30;
			try {
				newVal = int.Parse(tb_minnumberpoints.Text);
			}catch(Exception) {
				return;
			}
			XmlHandler.minimum_number_of_points = newVal;
			XmlHandler.BuildXML();
		}

		private void bt_hide_Click(object sender, EventArgs e) {
			// Toggles the selected species, then rebuilds the combo items with a " [hidden]"
			// suffix on hidden species.
			int selectedIndex = cb_channels.SelectedIndex;
			speciesHidden[cb_channels.SelectedIndex] = !speciesHidden[cb_channels.SelectedIndex];
			if (speciesHidden[cb_channels.SelectedIndex]) {
				bt_hide.Text = "Show";
			}
			else {
				bt_hide.Text = "Hide";
			}
			cb_channels.Items.Clear();
			for (int i = 0; i < specieList.Length; i++) {
				if (speciesHidden[i]) cb_channels.Items.Add(specieList[i] + " [hidden]");
				else cb_channels.Items.Add(specieList[i]);
			}
			// Restoring the saved index after `Clear` re-selects the same species and fires
			// `OnChangeCurve`, which updates the Hide/Show caption and refills the list.
			cb_channels.SelectedIndex = selectedIndex;
		}

        /// <summary>
        /// Disposes the component container when disposing, then lets the base form release the
        /// rest.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Creates and positions the controls and attaches the handlers, e.g. list selection to
		/// `OnChangeSelectedRecord`, combo selection to `OnChangeCurve`, and form
		/// Load/Resize/FormClosing to `OnLoad`, `OnResize` and `OnClose`.
		/// </summary>
		private void InitializeComponent() {
            this.tb_scorrimento = new System.Windows.Forms.TextBox();
            this.bt_stop = new System.Windows.Forms.Button();
            this.bt_last = new System.Windows.Forms.Button();
            this.cb_revised = new System.Windows.Forms.CheckBox();
            this.list = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.bt_next = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.tb_errq = new System.Windows.Forms.TextBox();
            this.lb_errq = new System.Windows.Forms.Label();
            this.lb_flux = new System.Windows.Forms.Label();
            this.bt_errq = new System.Windows.Forms.Button();
            this.tb_flux = new System.Windows.Forms.TextBox();
            this.bt_flux = new System.Windows.Forms.Button();
            this.bt_prev = new System.Windows.Forms.Button();
            this.tb_count = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.bt_first = new System.Windows.Forms.Button();
            this.bt_refresh = new System.Windows.Forms.Button();
            this.cb_channels = new System.Windows.Forms.ComboBox();
            this.bt_autoregression = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.tb_folder = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.tb_minnumberpoints = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.rb_regmodelowestdeviation = new System.Windows.Forms.RadioButton();
            this.rb_regmodefixed = new System.Windows.Forms.RadioButton();
            this.rb_regmodemixed = new System.Windows.Forms.RadioButton();
            this.rb_regmodeerrq = new System.Windows.Forms.RadioButton();
            this.rb_regmodeslope = new System.Windows.Forms.RadioButton();
            this.bt_report = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.bt_hide = new System.Windows.Forms.Button();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tb_scorrimento
            // 
            this.tb_scorrimento.Location = new System.Drawing.Point(118, 73);
            this.tb_scorrimento.Name = "tb_scorrimento";
            this.tb_scorrimento.ReadOnly = true;
            this.tb_scorrimento.Size = new System.Drawing.Size(68, 20);
            this.tb_scorrimento.TabIndex = 9;
            // 
            // bt_stop
            // 
            this.bt_stop.Enabled = false;
            this.bt_stop.Location = new System.Drawing.Point(192, 71);
            this.bt_stop.Name = "bt_stop";
            this.bt_stop.Size = new System.Drawing.Size(68, 22);
            this.bt_stop.TabIndex = 10;
            this.bt_stop.Text = "Stop";
            this.bt_stop.UseVisualStyleBackColor = true;
            this.bt_stop.Click += new System.EventHandler(this.OnStopAutoRegression);
            // 
            // bt_last
            // 
            this.bt_last.Location = new System.Drawing.Point(270, 351);
            this.bt_last.Name = "bt_last";
            this.bt_last.Size = new System.Drawing.Size(72, 20);
            this.bt_last.TabIndex = 12;
            this.bt_last.Text = "Last >>";
            this.bt_last.UseVisualStyleBackColor = true;
            this.bt_last.Click += new System.EventHandler(this.OnLast);
            // 
            // cb_revised
            // 
            this.cb_revised.AutoSize = true;
            this.cb_revised.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cb_revised.Location = new System.Drawing.Point(9, 21);
            this.cb_revised.Name = "cb_revised";
            this.cb_revised.Size = new System.Drawing.Size(92, 17);
            this.cb_revised.TabIndex = 1;
            this.cb_revised.Text = "Never revised";
            this.cb_revised.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.cb_revised.UseVisualStyleBackColor = true;
            this.cb_revised.Click += new System.EventHandler(this.OnCheckRevised);
            // 
            // list
            // 
            this.list.AutoArrange = false;
            this.list.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5});
            this.list.FullRowSelect = true;
            this.list.HideSelection = false;
            this.list.Location = new System.Drawing.Point(0, 377);
            this.list.MultiSelect = false;
            this.list.Name = "list";
            this.list.Size = new System.Drawing.Size(369, 219);
            this.list.TabIndex = 13;
            this.list.UseCompatibleStateImageBehavior = false;
            this.list.View = System.Windows.Forms.View.Details;
            this.list.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.OnSortColumn);
            this.list.SelectedIndexChanged += new System.EventHandler(this.OnChangeSelectedRecord);
            this.list.KeyDown += new System.Windows.Forms.KeyEventHandler(this.list_KeyDown);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Point";
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Sampling date";
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Revision date";
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "ErrQ";
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Flux";
            // 
            // bt_next
            // 
            this.bt_next.Location = new System.Drawing.Point(190, 351);
            this.bt_next.Name = "bt_next";
            this.bt_next.Size = new System.Drawing.Size(72, 20);
            this.bt_next.TabIndex = 11;
            this.bt_next.Text = "Next >";
            this.bt_next.UseVisualStyleBackColor = true;
            this.bt_next.Click += new System.EventHandler(this.OnNext);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 90);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(90, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "Selected records:";
            // 
            // tb_errq
            // 
            this.tb_errq.Location = new System.Drawing.Point(84, 49);
            this.tb_errq.Name = "tb_errq";
            this.tb_errq.Size = new System.Drawing.Size(50, 20);
            this.tb_errq.TabIndex = 4;
            this.tb_errq.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
            // 
            // lb_errq
            // 
            this.lb_errq.AutoSize = true;
            this.lb_errq.Location = new System.Drawing.Point(12, 53);
            this.lb_errq.Name = "lb_errq";
            this.lb_errq.Size = new System.Drawing.Size(28, 13);
            this.lb_errq.TabIndex = 2;
            this.lb_errq.Text = "ErrQ";
            // 
            // lb_flux
            // 
            this.lb_flux.AutoSize = true;
            this.lb_flux.Location = new System.Drawing.Point(168, 53);
            this.lb_flux.Name = "lb_flux";
            this.lb_flux.Size = new System.Drawing.Size(26, 13);
            this.lb_flux.TabIndex = 5;
            this.lb_flux.Text = "Flux";
            // 
            // bt_errq
            // 
            this.bt_errq.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.bt_errq.Location = new System.Drawing.Point(49, 49);
            this.bt_errq.Name = "bt_errq";
            this.bt_errq.Size = new System.Drawing.Size(28, 20);
            this.bt_errq.TabIndex = 3;
            this.bt_errq.Text = "<=";
            this.bt_errq.UseVisualStyleBackColor = true;
            this.bt_errq.Click += new System.EventHandler(this.OnChangeErrqFilterDirection);
            // 
            // tb_flux
            // 
            this.tb_flux.Location = new System.Drawing.Point(235, 49);
            this.tb_flux.Name = "tb_flux";
            this.tb_flux.Size = new System.Drawing.Size(50, 20);
            this.tb_flux.TabIndex = 7;
            this.tb_flux.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
            // 
            // bt_flux
            // 
            this.bt_flux.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.bt_flux.Location = new System.Drawing.Point(200, 49);
            this.bt_flux.Name = "bt_flux";
            this.bt_flux.Size = new System.Drawing.Size(28, 20);
            this.bt_flux.TabIndex = 6;
            this.bt_flux.Text = "<=";
            this.bt_flux.UseVisualStyleBackColor = true;
            this.bt_flux.Click += new System.EventHandler(this.OnChangeFluxFilterDirection);
            // 
            // bt_prev
            // 
            this.bt_prev.Location = new System.Drawing.Point(110, 351);
            this.bt_prev.Name = "bt_prev";
            this.bt_prev.Size = new System.Drawing.Size(72, 20);
            this.bt_prev.TabIndex = 10;
            this.bt_prev.Text = "< Previous";
            this.bt_prev.UseVisualStyleBackColor = true;
            this.bt_prev.Click += new System.EventHandler(this.OnPrevious);
            // 
            // tb_count
            // 
            this.tb_count.Location = new System.Drawing.Point(124, 87);
            this.tb_count.Name = "tb_count";
            this.tb_count.ReadOnly = true;
            this.tb_count.Size = new System.Drawing.Size(68, 20);
            this.tb_count.TabIndex = 9;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 84);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(35, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Curve";
            // 
            // bt_first
            // 
            this.bt_first.Location = new System.Drawing.Point(31, 351);
            this.bt_first.Name = "bt_first";
            this.bt_first.Size = new System.Drawing.Size(72, 20);
            this.bt_first.TabIndex = 9;
            this.bt_first.Text = "<< First";
            this.bt_first.UseVisualStyleBackColor = true;
            this.bt_first.Click += new System.EventHandler(this.OnFirst);
            // 
            // bt_refresh
            // 
            this.bt_refresh.Location = new System.Drawing.Point(217, 85);
            this.bt_refresh.Name = "bt_refresh";
            this.bt_refresh.Size = new System.Drawing.Size(68, 22);
            this.bt_refresh.TabIndex = 10;
            this.bt_refresh.Text = "Refresh";
            this.bt_refresh.UseVisualStyleBackColor = true;
            this.bt_refresh.Click += new System.EventHandler(this.OnRefresh);
            // 
            // cb_channels
            // 
            this.cb_channels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_channels.FormattingEnabled = true;
            this.cb_channels.Location = new System.Drawing.Point(54, 80);
            this.cb_channels.Name = "cb_channels";
            this.cb_channels.Size = new System.Drawing.Size(92, 21);
            this.cb_channels.TabIndex = 3;
            this.cb_channels.SelectedIndexChanged += new System.EventHandler(this.OnChangeCurve);
            // 
            // bt_autoregression
            // 
            this.bt_autoregression.Location = new System.Drawing.Point(15, 71);
            this.bt_autoregression.Name = "bt_autoregression";
            this.bt_autoregression.Size = new System.Drawing.Size(97, 22);
            this.bt_autoregression.TabIndex = 8;
            this.bt_autoregression.Text = "Start calculation";
            this.bt_autoregression.UseVisualStyleBackColor = true;
            this.bt_autoregression.Click += new System.EventHandler(this.OnAutoRegression);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 19);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(36, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Folder";
            // 
            // tb_folder
            // 
            this.tb_folder.Location = new System.Drawing.Point(54, 16);
            this.tb_folder.Name = "tb_folder";
            this.tb_folder.ReadOnly = true;
            this.tb_folder.Size = new System.Drawing.Size(305, 20);
            this.tb_folder.TabIndex = 1;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tb_errq);
            this.groupBox2.Controls.Add(this.cb_revised);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.lb_errq);
            this.groupBox2.Controls.Add(this.lb_flux);
            this.groupBox2.Controls.Add(this.bt_refresh);
            this.groupBox2.Controls.Add(this.bt_errq);
            this.groupBox2.Controls.Add(this.tb_count);
            this.groupBox2.Controls.Add(this.tb_flux);
            this.groupBox2.Controls.Add(this.bt_flux);
            this.groupBox2.Location = new System.Drawing.Point(12, 111);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(347, 120);
            this.groupBox2.TabIndex = 7;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Filter Records";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.tb_minnumberpoints);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.rb_regmodelowestdeviation);
            this.groupBox3.Controls.Add(this.rb_regmodefixed);
            this.groupBox3.Controls.Add(this.rb_regmodemixed);
            this.groupBox3.Controls.Add(this.rb_regmodeerrq);
            this.groupBox3.Controls.Add(this.rb_regmodeslope);
            this.groupBox3.Controls.Add(this.bt_autoregression);
            this.groupBox3.Controls.Add(this.bt_stop);
            this.groupBox3.Controls.Add(this.tb_scorrimento);
            this.groupBox3.Location = new System.Drawing.Point(12, 237);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(347, 103);
            this.groupBox3.TabIndex = 8;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Auto Regression";
            // 
            // tb_minnumberpoints
            // 
            this.tb_minnumberpoints.Location = new System.Drawing.Point(200, 42);
            this.tb_minnumberpoints.Name = "tb_minnumberpoints";
            this.tb_minnumberpoints.Size = new System.Drawing.Size(50, 20);
            this.tb_minnumberpoints.TabIndex = 7;
            this.tb_minnumberpoints.Leave += new System.EventHandler(this.tb_minnumberpoints_Leave);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 45);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(172, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Minimum number of included points";
            // 
            // rb_regmodelowestdeviation
            // 
            this.rb_regmodelowestdeviation.AutoSize = true;
            this.rb_regmodelowestdeviation.Location = new System.Drawing.Point(9, 19);
            this.rb_regmodelowestdeviation.Name = "rb_regmodelowestdeviation";
            this.rb_regmodelowestdeviation.Size = new System.Drawing.Size(145, 17);
            this.rb_regmodelowestdeviation.TabIndex = 0;
            this.rb_regmodelowestdeviation.Text = "Least Standard Deviation";
            this.rb_regmodelowestdeviation.UseVisualStyleBackColor = true;
            this.rb_regmodelowestdeviation.Visible = false;
            // 
            // rb_regmodefixed
            // 
            this.rb_regmodefixed.AutoSize = true;
            this.rb_regmodefixed.Location = new System.Drawing.Point(261, 18);
            this.rb_regmodefixed.Name = "rb_regmodefixed";
            this.rb_regmodefixed.Size = new System.Drawing.Size(50, 17);
            this.rb_regmodefixed.TabIndex = 5;
            this.rb_regmodefixed.Text = "Fixed";
            this.rb_regmodefixed.UseVisualStyleBackColor = true;
            // 
            // rb_regmodemixed
            // 
            this.rb_regmodemixed.AutoSize = true;
            this.rb_regmodemixed.Checked = true;
            this.rb_regmodemixed.Location = new System.Drawing.Point(172, 18);
            this.rb_regmodemixed.Name = "rb_regmodemixed";
            this.rb_regmodemixed.Size = new System.Drawing.Size(86, 17);
            this.rb_regmodemixed.TabIndex = 2;
            this.rb_regmodemixed.TabStop = true;
            this.rb_regmodemixed.Text = "Best Product";
            this.rb_regmodemixed.UseVisualStyleBackColor = true;
            // 
            // rb_regmodeerrq
            // 
            this.rb_regmodeerrq.AutoSize = true;
            this.rb_regmodeerrq.Location = new System.Drawing.Point(96, 18);
            this.rb_regmodeerrq.Name = "rb_regmodeerrq";
            this.rb_regmodeerrq.Size = new System.Drawing.Size(67, 17);
            this.rb_regmodeerrq.TabIndex = 1;
            this.rb_regmodeerrq.Text = "Max Errq";
            this.rb_regmodeerrq.UseVisualStyleBackColor = true;
            // 
            // rb_regmodeslope
            // 
            this.rb_regmodeslope.AutoSize = true;
            this.rb_regmodeslope.Location = new System.Drawing.Point(12, 18);
            this.rb_regmodeslope.Name = "rb_regmodeslope";
            this.rb_regmodeslope.Size = new System.Drawing.Size(75, 17);
            this.rb_regmodeslope.TabIndex = 4;
            this.rb_regmodeslope.Text = "Max Slope";
            this.rb_regmodeslope.UseVisualStyleBackColor = true;
            // 
            // bt_report
            // 
            this.bt_report.Location = new System.Drawing.Point(12, 47);
            this.bt_report.Name = "bt_report";
            this.bt_report.Size = new System.Drawing.Size(163, 22);
            this.bt_report.TabIndex = 4;
            this.bt_report.Text = "Create report";
            this.bt_report.UseVisualStyleBackColor = true;
            this.bt_report.Click += new System.EventHandler(this.OnCreateReport);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(415, 29);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(22, 22);
            this.button1.TabIndex = 49;
            this.button1.Text = "S";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(190, 47);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(167, 22);
            this.button2.TabIndex = 5;
            this.button2.Text = "Create KML";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // bt_hide
            // 
            this.bt_hide.Location = new System.Drawing.Point(158, 80);
            this.bt_hide.Name = "bt_hide";
            this.bt_hide.Size = new System.Drawing.Size(60, 22);
            this.bt_hide.TabIndex = 50;
            this.bt_hide.Text = "Hide";
            this.bt_hide.UseVisualStyleBackColor = true;
            this.bt_hide.Click += new System.EventHandler(this.bt_hide_Click);
            // 
            // ListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(373, 536);
            this.Controls.Add(this.bt_hide);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.bt_report);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.tb_folder);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.bt_last);
            this.Controls.Add(this.list);
            this.Controls.Add(this.bt_next);
            this.Controls.Add(this.bt_prev);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.bt_first);
            this.Controls.Add(this.cb_channels);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ListForm";
            this.ShowIcon = false;
            this.Text = "Measure List";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnClose);
            this.Load += new System.EventHandler(this.OnLoad);
            this.Resize += new System.EventHandler(this.OnResize);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
	}
}
