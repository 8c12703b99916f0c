/*
 * MDI main window of the flux review tool. On load it asks for a data folder, remembered through
 * XmlHandler. ScanFolder parses each file with FluxManagerParser into Measure objects, reconciles
 * their accumulation chamber type and fills missing pressure and temperature, either by estimating
 * pressure from elevation or through AckForm. It then builds a FluxCurve for each sensor with
 * samples and opens a ListForm child. Graph windows made by CreateGraph are kept in graphlist and
 * tiled beside the list by ArrangeWindows, which also runs on every resize. The progress methods
 * accept calls from any thread: off the UI thread they post themselves back with BeginInvoke and
 * return at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using FluxRevision.Map;

namespace FluxRevision
{

    public class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        
        // progress dialog reference
        private ProgressForm pform;

        /// <summary>
        /// Delegate types matching the progress methods below, used to post each call back onto the
        /// UI thread.
        /// </summary>
        public delegate void CloseProgressFormDelegate();
        public delegate void SetProgressFormDescDelegate(string desc);
        public delegate void SetProgressMaxDelegate(int max);
        public delegate void ShowFormDelegate(int max);
        public delegate void UpdateProgressDelegate(int val);
        
        // list dialog
        ListForm listDlg;

        // Graphs
        public List<FluxCurveGraph> graphlist;
        private bool krigingStop = false;
        
        // waiting dialog flag
        WaitingForm wform;

        public MainForm()
        {
            // Required for Windows Form Designer support
            InitializeComponent();
        }
                        
        /// <summary>
        /// Closes the progress dialog and then calls listDlg.spline.ShowBitmap(). It needs ShowForm
        /// to have created pform and ScanFolder to have created listDlg, or it throws
        /// NullReferenceException.
        /// </summary>
        public void CloseProgressForm()
        {
            if (!this.InvokeRequired)
            {
                pform.Close();
                listDlg.spline.ShowBitmap();
            }
            else
            {
                // BeginInvoke queues the call and returns without waiting. Calls queued from one
                // thread run on the UI thread in the order queued, so a close posted after
                // progress updates runs after them.
                CloseProgressFormDelegate d = new CloseProgressFormDelegate(this.CloseProgressForm);
                this.BeginInvoke(d);
            }
       }

       public void SetProgressFormDesc(String desc)
       {
           if (!this.InvokeRequired)
            {
                pform.labelStep.Text = desc;
                
                return;
            }
            else
            {
                SetProgressFormDescDelegate d = new SetProgressFormDescDelegate(this.SetProgressFormDesc);
                this.BeginInvoke(d, new object[] { desc });
            }
            
       }

       /// <summary>
       /// Clears Notify.krigingStop before each new run and opens a fresh modeless ProgressForm
       /// owned by this window, with its bar at 0 out of max. Each call replaces pform, so an
       /// earlier dialog is no longer referenced here.
       /// </summary>
       public void ShowForm(int max)
       {
          if (!this.InvokeRequired)
            {
                Notify.krigingStop = false;
                pform = new ProgressForm();
                pform.progressBar.Minimum = 0;
                pform.progressBar.Maximum = max;
                pform.progressBar.Value = 0;
                pform.Show(this);
            }
            else
            {
                ShowFormDelegate d = new ShowFormDelegate(this.ShowForm);
                this.BeginInvoke(d, new object[] { max });
            }
       }

       /// <summary>
       /// Changes the bar range for a new phase and restarts the bar from 0.
       /// </summary>
       public void SetProgressMax(int max)
       {
           if (!this.InvokeRequired)
           {
               pform.progressBar.Maximum = max;
               pform.progressBar.Value = 0;
           }
           else
           {
               SetProgressMaxDelegate d = new SetProgressMaxDelegate(this.SetProgressMax);
               this.BeginInvoke(d, new object[] { max });
           }
       }

       /// <summary>
       /// Hands the value to ProgressForm.UpdateProgress on the UI thread.
       /// </summary>
       public void UpdateProgress(int val)
       {
           if (!this.InvokeRequired)
           {
               pform.UpdateProgress(val);
           }
           else
           {
               UpdateProgressDelegate d = new UpdateProgressDelegate(this.UpdateProgress);
               this.BeginInvoke(d, new object[] { val });
           }
       }
       
        /// <summary>
        /// Load handler: stores this form in Notify.main, then alternates between folder choice and
        /// ScanFolder until a folder is accepted or the user cancels, which closes the main window.
        /// </summary>
        private void OnLoad(object sender, System.EventArgs e)
        {
            Notify.main = this;

            graphlist = new List<FluxCurveGraph>();

            // browse for folder
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.Reset();
            // Reading the settings first lets the dialog open at the last folder used.
            XmlHandler.ParseXML();
            if (XmlHandler.path != null && XmlHandler.path.Length > 0)
                fbd.SelectedPath = XmlHandler.path;

            DialogResult result = fbd.ShowDialog();
            // Cancelling the first dialog closes the window before any setting is written.
            if (result != DialogResult.OK)
            {
                Close();
                return;
            }

            // Jpeg default size
            if (XmlHandler.jpegH <= 0) XmlHandler.jpegH = 600;
            if (XmlHandler.jpegW <= 0) XmlHandler.jpegW = 800;
            // The chosen path is saved before the scan, so the next dialog opens there even if
            // this folder is rejected.
            XmlHandler.path = fbd.SelectedPath;
            XmlHandler.BuildXML();

            wform = new WaitingForm();


            // scan folder
            while (!ScanFolder())
            {
                // ScanFolder returned false (folder missing, folder empty, no parsable file, or
                // AckForm cancelled): reload the settings and ask again.
                XmlHandler.ParseXML();
                if (XmlHandler.path != null && XmlHandler.path.Length > 0)
                    fbd.SelectedPath = XmlHandler.path;
                result = fbd.ShowDialog();
                if (result != DialogResult.OK)
                {
                    // ScanFolder may have shown and hidden wform, so it is closed before the
                    // window.
                    if (wform != null)
                        wform.Close();
                    Close();
                    return;
                }
                XmlHandler.path = fbd.SelectedPath;
                XmlHandler.BuildXML();
            }


        }

        /// <summary>
        /// Places the list at the left at full height and tiles the graphs over the rest of the
        /// client area. It returns at once until ScanFolder has created listDlg, which matters
        /// because Resize can fire before then.
        /// </summary>
        public void ArrangeWindows()
        {
            int graphWidth = 0;
            int graphHeight = 0;

            if (listDlg == null)
                return;

            listDlg.Left = 0;
            listDlg.Top = 0;
            listDlg.Height = this.ClientRectangle.Height - SystemInformation.FrameBorderSize.Height;

            graphWidth = this.ClientRectangle.Right - listDlg.Right - SystemInformation.FrameBorderSize.Width;
            graphHeight = this.ClientRectangle.Height - SystemInformation.FrameBorderSize.Height;

            //remove graphs without text
            List<FluxCurveGraph> RemoveGraphList = new List<FluxCurveGraph>();
            // Graphs with an empty caption are dropped from graphlist (not closed) before
            // counting, so they take no slot.
            for ( int i = 0; i < graphlist.Count; i++)
                if( graphlist[i].Text == "") 
                    RemoveGraphList.Add(graphlist[i]);
            foreach(FluxCurveGraph fcg in RemoveGraphList)
                graphlist.Remove(fcg);
            int num_of_graphs = graphlist.Count;

            // graph locations
            for (int i = 0; i < num_of_graphs; i++)
            {
                FluxCurveGraph fcg = graphlist[i];
                // A single graph takes the top half. Two to four are stacked with equal heights;
                // three graphs, for example, get height graphHeight/3 at tops 0, h and 2h.
                if (num_of_graphs < 5)
                {
                    //1,2,3,4 graph
                    int graphheight = graphHeight / num_of_graphs;
                    if (num_of_graphs == 1)
                        graphheight = graphHeight / 2;
                    fcg.Top = i * graphheight;
                    fcg.Left = listDlg.Right;
                    fcg.Width = graphWidth;
                    fcg.Height = graphheight;
                }
                else if (num_of_graphs < 9)
                {
                    //5-8 graphs
                    int graphRows = num_of_graphs / 2;
                    // Rows are n/2 rounded up: for 5 graphs, 5/2 is 2 and 2.5 ≥ 2.5 adds a row,
                    // giving 3 rows. Graph i goes to row i/2 and column i%2, so graph 4 sits alone
                    // at the left of the third row.
                    if (num_of_graphs / 2d >= graphRows + 0.5)
                        graphRows++;
                    int graphheight = graphHeight / graphRows;
                    fcg.Top = graphheight * (i / 2);
                    fcg.Left = listDlg.Right + graphWidth / 2 * (i % 2);
                    fcg.Width = graphWidth / 2;
                    fcg.Height = graphheight;
                }
                else
                {
                    //more than 8 graphs
                    fcg.Top = 0;
                    // Nine or more graphs all get the same full-width, half-height box at the top,
                    // one over the other.
                    fcg.Left = listDlg.Right;
                    fcg.Width = graphWidth;
                    fcg.Height = graphHeight / 2;
                }
            }
        }

        /// <summary>
        /// Reads every file of the chosen folder and returns true only after ListForm is open;
        /// false sends OnLoad back to the folder dialog. A missing folder returns false without a
        /// message.
        /// </summary>
        private bool ScanFolder()
        {
            if (!Directory.Exists(XmlHandler.path))
                return false;

            string[] files = Directory.GetFiles(XmlHandler.path);

            if (files.Length == 0)
            {
                MessageBox.Show("Empty folder", "Flux Revision");
                return false;
            }
            
            // parse each file
            this.Refresh();
            wform.Show();
            wform.Update();
            // prevAC takes the chamber type of the first file that parses and keeps that value; it
            // also seeds the AckForm selection below.
            AC_TYPE prevAC = AC_TYPE.A;
            bool inconsistentAC = false;
            int index = 0;
            List<Measure> measures = new List<Measure>();
            bool pressure_from_elevation = false;
            // all_have_temperature and all_have_pressure stay true while data is present. They
            // become false once any file lacks the value, and a false value triggers AckForm.
            bool all_have_temperature = true;
            bool all_have_pressure = true;
            foreach (string file in files)
            {
                // CSI file (Fluxmanager)
                FM_Measure fmes = FluxManagerParser.ParseFile(file);

                // A null result means the file is not a measurement file; it is skipped without
                // being counted.
                if (fmes != null)
                {
                    Measure m = new Measure(fmes);
                    
                    // Accumulation chamber type change
                    // First file given by user as main
                    if (index == 0)
                    {
                        prevAC = m.accumulationChamber;
                    }
                    else
                    {
                        // A later file of custom type inherits the first file's type; any other
                        // difference sets inconsistentAC, which forces AckForm.
                        if (m.accumulationChamber != prevAC)
                        {
                            if (m.accumulationChamber == AC_TYPE.custom)
                            {
                                m.accumulationChamber = prevAC;
                            }
                            else
                            {
                                inconsistentAC = true;
                            }
                        }
                    }

                    // index counts parsed measures only, so index 0 always marks the first valid
                    // file.
                    index++;

                    // check for invalid pressure
					if (m.pressure == 0 || m.pressure == FM_Measure.INVALID_VALUE)
						all_have_pressure = false;

					// Check for temperature
					if (m.temperature == FM_Measure.INVALID_VALUE)
						all_have_temperature = false;

					// ACK probe measurement missing pressure but with elevation: pressure can be estimated
                    if ((m.pressure == 0 || m.temperature == FM_Measure.INVALID_VALUE || m.pressure == FM_Measure.INVALID_VALUE) && m.ack == 1)
                    {
                        // pressure_from_elevation is set when an ACK measurement lacks pressure but
                        // has an elevation, which means pressure can be estimated.
                        if ( m.pressure == FM_Measure.INVALID_VALUE && m.elevation != FM_Measure.INVALID_VALUE) 
                            pressure_from_elevation = true;
                    }

                    measures.Add(m);
                }
            }

            // The wait form is hidden rather than closed, so it can still be closed later by
            // ScanFolder or OnLoad.
            wform.Hide();

            if (measures.Count == 0)
            {
				MessageBox.Show("No valid files found", "Flux revision");
				return false;
			}

            // do I need to estimate baromtetric pressure?
            if (pressure_from_elevation)
            {
                // Asked only when an ACK measurement has an elevation but an invalid pressure. On
                // Yes, every measure with an elevation and a pressure of 0 or invalid gets an
                // estimate, ACK or not.
                DialogResult Result = MessageBox.Show("One or more measures are missing barometric pressure data. Do you want to estimate it from elevation?", "ACK calculation", MessageBoxButtons.YesNo);
                if (Result == DialogResult.Yes)
                {
                    foreach (Measure m in measures)
                    {
                        if( m.elevation != FM_Measure.INVALID_VALUE && (m.pressure == 0 || m.pressure == FM_Measure.INVALID_VALUE) )
                            m.pressure = GetPressureFromQuote(m.elevation);
                        if ((m.temperature == FM_Measure.INVALID_VALUE || m.pressure == FM_Measure.INVALID_VALUE) && m.ack == 1)
                        {
                            if (m.pressure == FM_Measure.INVALID_VALUE && m.elevation != FM_Measure.INVALID_VALUE)
                                pressure_from_elevation = true;
                        }

                    }
                }
            }
            
            // all_have_pressure and all_have_temperature are not recalculated after the elevation
            // estimate, so AckForm still opens when any file lacked them; its missing-data branch
            // then fills only values that are still missing.
            if (inconsistentAC || !all_have_pressure || !all_have_temperature)
            {
                AckForm ack = new AckForm();
                // Preselects the chamber of the first file; custom has no case here, so the list
                // keeps its default selection.
                switch (prevAC)
                {
                    case AC_TYPE.A: ack.cb_acktype.SelectedIndex = 0; break;
                    case AC_TYPE.B: ack.cb_acktype.SelectedIndex = 1; break;
                    case AC_TYPE.SCOUT: ack.cb_acktype.SelectedIndex = 2; break;
                    case AC_TYPE.C: ack.cb_acktype.SelectedIndex = 3; break;
                    case AC_TYPE.T: ack.cb_acktype.SelectedIndex = 4; break;
                    case AC_TYPE.C_coll: ack.cb_acktype.SelectedIndex = 5; break;
                    case AC_TYPE.A_float: ack.cb_acktype.SelectedIndex = 6; break;
                    case AC_TYPE.B_float: ack.cb_acktype.SelectedIndex = 7; break;
                    case AC_TYPE.C_float: ack.cb_acktype.SelectedIndex = 8; break;
                }

                if (inconsistentAC)
                {
                    ack.SignalIncoherentChamberType();
                }

                // Cancel discards everything read and returns false, so the folder dialog opens
                // again.
                if (ack.ShowDialog() == DialogResult.Cancel)
                    return false;

                // Use chosen accumulation chamber?
                if (ack.replaceChamber)
                {
                    foreach (Measure m in measures)
                    {
                        // acktype 0 to 9 maps to the chamber types in list order, 9 being custom;
                        // any other value leaves the chamber unchanged.
                        switch (ack.acktype)
                        {
                            case 0: m.accumulationChamber = AC_TYPE.A; break;
                            case 1: m.accumulationChamber = AC_TYPE.B; break;
                            case 2: m.accumulationChamber = AC_TYPE.SCOUT; break;
                            case 3: m.accumulationChamber = AC_TYPE.C; break;
                            case 4: m.accumulationChamber = AC_TYPE.T; break;
                            case 5: m.accumulationChamber = AC_TYPE.C_coll; break;
                            case 6: m.accumulationChamber = AC_TYPE.A_float; break;
                            case 7: m.accumulationChamber = AC_TYPE.B_float; break;
                            case 8: m.accumulationChamber = AC_TYPE.C_float; break;
                            case 9: m.accumulationChamber = AC_TYPE.custom; break;
                        }
                    }
                }

                // Apply temp/pres to all?
                if (ack.applyAll)
                {
                    // applyAll overwrites temperature and pressure on every measure, valid ones
                    // included.
                    foreach (Measure m in measures)
                    {
                        m.temperature = ack.temp;
                        m.pressure = ack.pres;
                    }
                }
                else
                {
                    // Apply missing data
                    foreach (Measure m in measures)
                    {
						// Otherwise only invalid temperatures, and pressures that are 0 or
						// invalid, get the entered values.
						if (m.temperature == FM_Measure.INVALID_VALUE)
							m.temperature = ack.temp;
						if (m.pressure == 0 || m.pressure == FM_Measure.INVALID_VALUE)
							m.pressure = ack.pres;
                    }
                }
            }
            
            foreach (Measure fmeas in measures)
            {
                foreach (FM_Sensor s in fmeas.sensors)
                {
                    // Sensors whose samples are null get no FluxCurve; each curve is built from
                    // its measure and sensor.
                    if (s.samples != null)
                    {
                        // compute linear regression
                        FluxCurve fc = new FluxCurve(fmeas, s);
                    }
                }
            }
            

            // The list window is an MDI child holding the measures as an array; ArrangeWindows
            // positions it before it is shown.
            listDlg = new ListForm();
            listDlg.measureList = measures.ToArray();
            listDlg.MdiParent = this;
            listDlg.main = this;
            listDlg.path = XmlHandler.path;
            ArrangeWindows();
            listDlg.Show();
            wform.Close();
            return true;
        }

        /// <summary>
        /// Barometric estimate p = 1013·e^(−0.000112·elevation), in the units of the 1013 sea-level
        /// value: an elevation of 1000 gives about 905.7, and 0 gives 1013.
        /// </summary>
        private double GetPressureFromQuote( double quote)
        {
            double pstd = 1013; //pressão ao nivel do mar
            return pstd * Math.Exp(quote * -0.000112);
        }


        /// <summary>
        /// Builds a graph window sized from the saved image width, height and background color and
        /// adds it to graphlist; it stays hidden until ShowAllGraphs.
        /// </summary>
        public void CreateGraph(FluxCurve fc)
        {
            FluxCurveGraph fcg = new FluxCurveGraph(listDlg, fc, XmlHandler.jpegW, XmlHandler.jpegH, XmlHandler.backgroundColor);
            fcg.main = this;
            fcg.MdiParent = this;
            graphlist.Add(fcg);
        }
               
        /// <summary>
        /// A maximized list window is restored first so the tiling in ArrangeWindows takes effect.
        /// </summary>
        public void ShowAllGraphs()
        {
            if (listDlg.WindowState == FormWindowState.Maximized)
                listDlg.WindowState = FormWindowState.Normal;
            ArrangeWindows();
            for (int i = 0; i < graphlist.Count; i++)
            {
                graphlist[i].Show();
            }
        }

        /// <summary>
        /// Does nothing before the folder scan; otherwise closes each graph window and empties
        /// graphlist.
        /// </summary>
        public void CloseGraphs()
        {
            if (listDlg == null)
                return;
            foreach (FluxCurveGraph fcg in graphlist)
                fcg.Close();
            graphlist.Clear();
        }

        /// <summary>
        /// Re-tiles on every resize; before listDlg exists, ArrangeWindows returns at once.
        /// </summary>
        private void MainForm_Resize(object sender, EventArgs e)
        {
            ArrangeWindows();
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1170, 818);
            this.IsMdiContainer = true;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Contoso Instruments Flux Revision " + TelneLix.VERSION;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.OnLoad);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.ResumeLayout(false);

        }
        #endregion

		
	}

  
}
