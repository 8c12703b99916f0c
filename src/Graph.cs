/*
 * Plots one sensor's samples as crosses on a gridded time/value chart that the user can zoom,
 * probe and trim with two draggable limit lines. It also offers regression modes and file exports
 * from a right-click menu. Every redraw goes through Paint: calculateMinMaxGraphValue fixes the
 * pixel frame and the visible ranges, then drawAll builds a fresh bitmap in layers and it becomes
 * the Image. The pixel/value conversions read the fields that pass sets, so it must run before any
 * of them. The mouse handlers branch on the current Cursor: Cross means zoom-rectangle selection,
 * otherwise a left drag moves the nearer limit. Releasing a limit snaps it to a sample time and
 * recomputes a FIXED regression, which refreshes the tree labels, the result text boxes and the
 * image.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using System.Drawing;
using System.IO;

namespace FluxRevision
{
    /// <summary>
    /// The limit times live in the sensor object (s.leftLimit, s.rightLimit), so dragging a limit
    /// edits the sensor's data directly rather than a copy held by this control.
    /// </summary>
    class Graph : PictureBox
    {
        private const string carattereGrafico="Times New Roman";
        private const float dimCarattereGrafico=7.5f;
        /// <summary>
        /// Set true by every regression recompute and cleared only by a successful saveFluxCurve.
        /// </summary>
        public bool need_to_save = false;
        /// <summary>
        /// Pixel size used by SaveAsJpeg, which also resizes the control itself to these values
        /// before rendering.
        /// </summary>
        public int jpegWidth = 800;
        public int jpegHeight = 600;

        //Aspetto del grafico
        private int margineVerticale =30;
        /// <summary>
        /// Both margins are recomputed from the control size on every geometry pass (width/11 and
        /// height/14), so the initial values matter only until the first pass.
        /// </summary>
        private int margineOrizzontale = 60;
        /// <summary>
        /// Grid divisions; getLabels produces numRow+1 labels, one per horizontal line including
        /// both edges.
        /// </summary>
        private int numCol = 10;
        private int numRow = 10;
        
        //Valori massimi e minimi mostrabili
        private double maxT;
        /// <summary>
        /// Visible time range, written by calculateMinMaxGraphValue; limit dragging is clamped to
        /// it.
        /// </summary>
        private double minT;
        /// <summary>
        /// One hundredth of the visible time range; it is the minimum gap kept between the two
        /// limits while dragging.
        /// </summary>
        private double delta;
        private string unit;
        /// <summary>
        /// Sensor full scale; read only by zoom mode 0 to choose the rounding step for the value
        /// axis.
        /// </summary>
        private double fullScaleV;
        private double maxV;
        private double minV;
        private double lowScaleV;
        private float fattoreCorrezioneV=0;
        /// <summary>
        /// Extremes of all sample values, found once in the constructor; zoom modes 0 and 1 start
        /// from them.
        /// </summary>
        private double minimumValue;
        private double maximumValue;

        //aspetto del grafico una volta disegnato
        private int x0;
        /// <summary>
        /// Screen Y grows downward, so y0 is the bottom edge and y1 the top edge (y0 &gt; y1),
        /// while x0 is left and x1 right.
        /// </summary>
        private int x1;
        private int y0;
        private int y1;
        private int incrX;
        private int incrY;
        private int graphWidth;
        private int graphHeight;

        //colori di stampa
        private Pen pointPen;
        private Pen selectedPointPen;
        private Pen regressionPen ;
        private Pen axisPen;
        private Pen rectanglePen;
        private SolidBrush solidBrush;
               
        //Zoom
        private double customScaleMin_X;
        /// <summary>
        /// Custom ranges used only when zoomMode is 2; they come from a zoom rectangle or
        /// UpdateMaxMin.
        /// </summary>
        private double customScaleMax_X;
        private double customScaleMin_Y;
        private double customScaleMax_Y;
        /// <summary>
        /// A value of -1 marks the rectangle corners as not set; drawRectangle draws only when all
        /// four are set.
        /// </summary>
        private int startZoomRectangle_Y = -1;
        private int endZoomRectangle_Y = -1;
        private int startZoomRectangle_X = -1;
        private int endZoomRectangle_X = -1;
        /// <summary>
        /// 0 means rounded data extremes, 1 means raw data extremes, 2 means the custom ranges; any
        /// other value behaves like 1.
        /// </summary>
        private int zoomMode;
        
        //Posizione limiti del tracciato
        private int llPixel = -1;
        private int rlPixel = -1;
        /// <summary>
        /// The limit being dragged, or null when no drag is in progress; OnPaint and OnMouseMove
        /// test it.
        /// </summary>
        private Limit limiteDaSpostare = null;


        private FM_Sample[] arrayPunti;
        private FluxCurve flux;
        public ToolTip tooltip;
        private TreeView tree;
        private TextBox[] textboxes;
        private Measure m;
        private FM_Sensor s;
        private double regressionPerc = 60.0;
        private ListForm listForm;
        private FluxCurveGraph graphForm;

        /// <summary>
        /// Color 0 gives the dark scheme that matches the constructor defaults; any other value
        /// gives a white background with two-pixel pens. The background changes at once, the pens
        /// only at the next Paint.
        /// </summary>
        public void SetColor(int color)
        {
             if(color==0)
             {
                this.BackColor=System.Drawing.Color.Black;
                pointPen = new Pen(Color.FromArgb(0, 255, 0), 1);
                selectedPointPen = new Pen(Color.Red, 1);
                regressionPen = new Pen(Color.Gold, 1);
                axisPen = new Pen(Color.Gray, 1);
                solidBrush = new SolidBrush(Color.Gray);
                rectanglePen = new Pen(Color.White, 2);
             } else
             {
                this.BackColor=System.Drawing.Color.White;
                pointPen = new Pen(Color.FromArgb(0, 255, 0), 2);
                selectedPointPen = new Pen(Color.Red, 2);
                regressionPen = new Pen(Color.Red, 2);
                axisPen = new Pen(Color.Gray, 1);
                solidBrush = new SolidBrush(Color.Black);
                rectanglePen = new Pen(Color.Blue, 2);
             }
        }
    
        /// <summary>
        /// The sensor must have at least one sample, since the first and last elements are read
        /// unconditionally. textboxes is assigned before createTree because createTree fills them
        /// through UpdateFluxText. The geometry computed here uses whatever size the control has at
        /// construction; each later Paint recomputes it.
        /// </summary>
        public Graph(FluxCurveGraph gForm, ListForm form, TreeView tree, FluxCurve flcv, TextBox[] textboxes, Measure measure, FM_Sensor sensor) : base()
        {
            graphForm = gForm;

            this.Dock = System.Windows.Forms.DockStyle.Fill;
            m = measure;
            s = sensor;
            listForm = form;
            //lettura dalla struttura fluxCurve
            this.textboxes = textboxes;
            this.BackColor = System.Drawing.Color.Black;
            
            pointPen = new Pen(Color.FromArgb(0, 255, 0), 1);
            selectedPointPen = new Pen(Color.Red, 1);
            regressionPen = new Pen(Color.Gold, 1);
            axisPen = new Pen(Color.Gray, 1);
            solidBrush = new SolidBrush(Color.Gray);
            rectanglePen = new Pen(Color.White, 2);

            startZoomRectangle_Y = -1;
            endZoomRectangle_Y = -1;
            startZoomRectangle_X = -1;
            endZoomRectangle_X = -1;
            need_to_save = false;
            this.Cursor = Cursors.Default;

            flux = flcv;
            unit = sensor.unit;
            zoomMode = 1;
            limiteDaSpostare = null;
            fattoreCorrezioneV = 0;

            
            
            arrayPunti = sensor.samples;
            minimumValue = double.MaxValue;
            maximumValue = double.MinValue;
            for (int i = 0; i < arrayPunti.Length; i++)
            {
                // One pass finds both extremes; for values {2, 5, 1} minimumValue ends at 1 and
                // maximumValue at 5.
                if (arrayPunti[i].value <= minimumValue)
                    minimumValue = arrayPunti[i].value;
                
                if (arrayPunti[i].value > maximumValue)
                    maximumValue = arrayPunti[i].value;
            }
            // A value range set before any zoom rectangle keeps the whole time range.
            customScaleMin_X = arrayPunti[0].time;
            customScaleMax_X = arrayPunti[arrayPunti.Length - 1].time;
            fullScaleV = sensor.fs;
            lowScaleV = 0;
           
            calculateMinMaxGraphValue(this.Width,this. Height);
           

            //settaggio tree e menu di contesto
            this.tree = tree;
           
            // The tree nodes keyed "ll" and "rl" added here are the ones updateTree looks up after
            // each regression, so the tree must be built before any regression runs.
            TreeNode[] nodi = createTree();
            foreach (TreeNode n in nodi)
            {
                n.Expand();
                this.tree.Nodes.Add(n);
            }
            
            this.tree.BackColor = Color.Beige;
            createContextMenu();
        }

        /// <summary>
        /// The menu is rebuilt on every right click so its regression items follow the current
        /// interpolation mode.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
 	        base.OnClick(e);
            MouseEventArgs args = (MouseEventArgs)e;
            
            if (args.Button ==  MouseButtons.Right )
            {
                createContextMenu();
                this.ContextMenuStrip.Show(this, args.Location);
            }            
        }

        /// <summary>
        /// Each case keys on the Name given when the item was built. The regression cases show a
        /// wait cursor that calculateNewRegression sets back to Default when it finishes.
        /// </summary>
        private void ToolStripMenuItem_Clicked(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;

            switch (item.Name)
            {
                case "bestreg":
                    this.Cursor = Cursors.WaitCursor;
                    calculateNewRegression(COMPUTE_MODE.BESTPRODUCT);
                    break;

                case "bestflux":
                    this.Cursor = Cursors.WaitCursor;
                    calculateNewRegression(COMPUTE_MODE.MAXSLOPE);
                    break;
                case "bestdev":
                    this.Cursor = Cursors.WaitCursor;
                    calculateNewRegression(COMPUTE_MODE.LOWESTDEVIATION);
                    break;
                case "besterr":
                    this.Cursor = Cursors.WaitCursor;
                    calculateNewRegression(COMPUTE_MODE.MAXEERQ);
                    break;
                case "SaveFlux":
                    // The item is disabled before saving so the same save cannot be started twice
                    // from it.
                    item.Enabled = false;
                    saveFluxCurve();
                    break;
                case "export":
                    ExportCurve();
                    break;
                case "jpeg":
                    SaveAsJpeg();
                    break;
                case "textf":
                    SaveAsText();
                    break;
                case "csvf":
                    SaveAsCSV();
                    break;

            }
        }

        /// <summary>
        /// Writes every sample, not just the visible or selected ones. Each row holds the time with
        /// one decimal and the value in the current culture's default format, separated and
        /// terminated by semicolons.
        /// </summary>
        private void SaveAsCSV()
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.InitialDirectory = @"C:\";
            saveFileDialog1.AddExtension = true;
            saveFileDialog1.DefaultExt = "txt";
            saveFileDialog1.CheckPathExists = true;
            saveFileDialog1.Filter = "Comma Separated Files (*.csv)|*.csv";
            // The suggested name is derived from the window title, with the first character
            // dropped, so the title must not be empty. Example: " Site A: 1/2" becomes
            // "_Site_A:_1.2", then "_Site_A._1.2", and finally "Site_A._1.2.csv".
            saveFileDialog1.FileName = graphForm.Text.Replace(' ', '_').Replace('\\', '.').Replace('/', '.').Replace("____", "_").Replace(":", ".").Substring(1) + ".csv";

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                Cursor cursor = this.Cursor;
                
                TextWriter writer = File.CreateText(saveFileDialog1.FileName);
                writer.WriteLine("time (s);" + flux.sensor.name + " " + flux.sensor.unit + ";");
                for (int i = 0; i < arrayPunti.Length; i++)
                {
                    writer.WriteLine(arrayPunti[i].time.ToString("0.0") + ";" + arrayPunti[i].value.ToString() + ";");
                }
                writer.Close();
                graphForm.Cursor = cursor;
            }
        }

        /// <summary>
        /// Same content and file-name rule as the CSV export, but tab-separated with no trailing
        /// separator.
        /// </summary>
        private void SaveAsText()
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.InitialDirectory = @"C:\";
            saveFileDialog1.AddExtension = true;
            saveFileDialog1.DefaultExt = "txt";
            saveFileDialog1.CheckPathExists = true;
            saveFileDialog1.Filter = "Text Files (*.txt)|*.txt";
            saveFileDialog1.FileName = graphForm.Text.Replace(' ', '_').Replace('\\', '.').Replace('/', '.').Replace("____", "_").Replace(":", ".").Substring(1) + ".txt";

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                Cursor cursor = this.Cursor;
                
                TextWriter writer = File.CreateText(saveFileDialog1.FileName);
                writer.WriteLine("time (s)\t" + flux.sensor.name + " " + flux.sensor.unit);
                for (int i = 0; i < arrayPunti.Length; i++)
                {
                    writer.WriteLine(arrayPunti[i].time.ToString("0.0") + "\t" + arrayPunti[i].value.ToString());
                }
                writer.Close();
                graphForm.Cursor = cursor;
            }
        }
        /// <summary>
        /// Renders off-screen at jpegWidth x jpegHeight using the same layers as drawAll, except
        /// that the regression line is drawn whatever the interpolation mode. The control keeps the
        /// new size afterwards.
        /// </summary>
        private void SaveAsJpeg()
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.InitialDirectory = @"C:\";
            saveFileDialog1.AddExtension = true;
            saveFileDialog1.DefaultExt = "jpg";
            saveFileDialog1.CheckPathExists = true;
            saveFileDialog1.Filter = "Jpeg Files (*.jpg)|*.jpg";
            saveFileDialog1.FileName = graphForm.Text.Replace(' ', '_').Replace('\\', '.').Replace('/', '.').Replace("____", "_").Replace(":", ".").Substring(1) + ".jpg";
            
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                Cursor cursor = this.Cursor;
                graphForm.Cursor = Cursors.WaitCursor;

                // The control is resized and the geometry recomputed first, because every draw
                // method reads x0, x1, y0, y1 and the ranges set by that pass.
                this.Width = jpegWidth;
                this.Height = jpegHeight;
                calculateMinMaxGraphValue(jpegWidth, jpegHeight);

                Bitmap bmp = new Bitmap(jpegWidth, jpegHeight);
                // The bitmap is filled with BackColor pixel by pixel because, unlike the on-screen
                // image, the saved file has no control background behind it.
                for (int i = 0; i < jpegWidth; i++)
                {
                    for (int j = 0; j < jpegHeight; j++)
                        bmp.SetPixel(i, j, this.BackColor);
                }
                bmp = drawGrid(bmp);
                bmp = drawLimit(bmp);
                bmp = drawCurve(bmp);
                bmp = drawRegressionLine(bmp);
                bmp = drawRectangle(bmp);
                bmp.Save(saveFileDialog1.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                graphForm.Cursor = cursor;
            }
        }


        /// <summary>
        /// Double-click returns to zoom mode 0: full time range and value bounds rounded outward to
        /// a step based on full scale.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            zoomMode = 0;
            Paint();
        }



        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // A Cross cursor means zoom selection. Both corners start at the press point and
            // OnMouseMove moves only the end corner.
            if (this.Cursor == Cursors.Cross)
            {
                startZoomRectangle_X = e.X;
                endZoomRectangle_X = e.X;

                startZoomRectangle_Y = e.Y;
                endZoomRectangle_Y = e.Y;
                Paint();
                this.Refresh();
                
            }else if (e.Button==MouseButtons.Left){
                // A left press picks whichever limit is nearer and shows a resize cursor.
                // OnMouseMove then moves that limit, and OnMouseUp snaps it.
                Point point = new Point(e.X, e.Y);
                limiteDaSpostare = GetMostCloseCursor(point);
                this.Cursor = Cursors.SizeWE;
                Paint();
            }
            else if (e.Button == MouseButtons.Middle)
            {
                //qui c'è da disegnare un tool tip
                Point p = e.Location;
                // A middle press shows the time and value under the pointer for two seconds.
                PointF val = convertFromScreenToCartesianCoordinates(p);

                if (tooltip == null) tooltip = new ToolTip();
                tooltip.RemoveAll();
                tooltip.Show(getLabel(val.X) + " sec\n" + getLabel(val.Y) + " "+unit, this, p.X, p.Y, 2000);
            }

        }

        /// <summary>
        /// Finds the left and right Limit children, which drawLimit keeps at exactly one of each,
        /// then chooses by pixel column. Outside the pair the nearer side wins; between them the
        /// midpoint splits. Example: with llPixel 100 and rlPixel 300, x = 199 picks the left limit
        /// and x = 200 the right. Before any draw there are no children and the result is null.
        /// </summary>
        private Limit GetMostCloseCursor(Point point)
        {
            Limit leftLimit = null;
            Limit rightLimit = null;

            foreach (Control c in this.Controls)
            {
                if (c is Limit)
                {
                    Limit temp = (Limit)c;
                    if (temp.Kind == KindLimit.LL)
                        leftLimit = temp;
                    else if (temp.Kind == KindLimit.RL)
                        rightLimit = temp;
                }
            }
            if (point.X <= llPixel)
                return leftLimit;
            else if (point.X >= rlPixel)
                return rightLimit;
            else if (point.X < llPixel + (rlPixel - llPixel) / 2)
                return leftLimit;
            else
                return rightLimit;
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (this.Cursor == Cursors.Cross)
            {
                if (startZoomRectangle_X != -1)
                {
                    // The end corner is clamped to the plot frame so the rectangle never extends
                    // past the axes.
                    if (e.X < x0)
                        endZoomRectangle_X = x0;
                    else if (e.X > x1)
                        endZoomRectangle_X = x1;
                    else
                        endZoomRectangle_X = e.X;

                    if (e.Y > y0)
                        endZoomRectangle_Y = y0;
                    else if (e.Y < y1)
                        endZoomRectangle_Y = y1;
                    else
                        endZoomRectangle_Y = e.Y;
                    
                    Paint();
                    this.Refresh();
                }
            }else if (limiteDaSpostare != null)
            {
                // The new time is clamped to the visible range and kept at least delta from the
                // other limit. Example: minT 0, maxT 200 (delta 2), right limit at 100; dragging
                // the left limit to 99.5 leaves a gap of 0.5, so it is set to 98.
                PointF newPosition = convertFromScreenToCartesianCoordinates(new Point(e.X, e.Y));
                if (limiteDaSpostare.Kind == KindLimit.LL)
                {
                    if (newPosition.X < minT)
                        s.leftLimit = minT;
                    else if (s.rightLimit - newPosition.X < delta)
                        s.leftLimit = s.rightLimit - delta;
                    else
                        s.leftLimit = newPosition.X;
                }else{
                    if (newPosition.X > maxT)
                        s.rightLimit = maxT;
                    else if (newPosition.X - s.leftLimit < delta)
                        s.rightLimit = s.leftLimit + delta;
                    else
                        s.rightLimit = newPosition.X;
                }
                // Refresh triggers OnPaint, which rebuilds the image because a drag is in
                // progress.
                this.Refresh();

            }
        }
    
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (this.Cursor == Cursors.Cross)
            {
                // A rectangle with no height or no width is ignored: that axis's corners are reset
                // and the Cross cursor stays, so the next press starts a new selection.
                if (startZoomRectangle_Y == endZoomRectangle_Y)
                {
                    startZoomRectangle_Y = -1;
                    endZoomRectangle_Y = -1;
                }else if (startZoomRectangle_X == endZoomRectangle_X)
                {
                    startZoomRectangle_X = -1;
                    endZoomRectangle_X = -1;
                }else
                {
                    // Screen Y grows downward, so the smaller pixel row gives the upper value and
                    // the larger row the lower value.
                    customScaleMax_Y = YToValue(Math.Min(startZoomRectangle_Y, endZoomRectangle_Y));
                    customScaleMin_Y = YToValue(Math.Max(startZoomRectangle_Y, endZoomRectangle_Y));

                    customScaleMin_X= XToTime(Math.Min(startZoomRectangle_X, endZoomRectangle_X));
                    customScaleMax_X= XToTime(Math.Max(startZoomRectangle_X, endZoomRectangle_X));


                    // The new ranges are clamped to the currently visible ones, so a rectangle can
                    // only narrow the view.
                    if (customScaleMax_X > maxT)
                        customScaleMax_X = maxT;
                    if (customScaleMin_X < minT)
                        customScaleMin_X = minT;

                    if (customScaleMax_Y > maxV)
                        customScaleMax_Y = maxV;
                    if (customScaleMin_Y < minV)
                        customScaleMin_Y = minV;

                    zoomMode = 2;
                    graphForm.Cursor = System.Windows.Forms.Cursors.Default;
                    this.Cursor = System.Windows.Forms.Cursors.Default;
                    startZoomRectangle_Y = -1;
                    endZoomRectangle_Y = -1;
                    startZoomRectangle_X = -1;
                    endZoomRectangle_X = -1;
                    Paint();
                    this.Refresh();
                }
            }
            else{
                if (limiteDaSpostare != null)
                {
                    double t1=-1;
                    double t2=-1;
                    // Snaps the released limit to the first sample time after it or to the sample
                    // before. It moves to the later sample only if the limit is within 0.5 s of
                    // it. Example: samples at 0, 1, 2, 3 s and left limit 1.4: the first later
                    // sample is 2, and 1.5 > 1.4, so the limit becomes 1; at 1.6 it becomes 2. A
                    // limit past the last sample is left unchanged.
                    for (int i = 0; i < arrayPunti.Length; i++){
                        if (limiteDaSpostare.Kind == KindLimit.LL)
                        {
                            if (s.leftLimit < arrayPunti[i].time)
                            {
                                if (i > 0)
                                    t1 = arrayPunti[i - 1].time;
                                else
                                    t1 = arrayPunti[0].time;
                                t2 = arrayPunti[i].time;
                                if((t2 - 0.5) > s.leftLimit)
                                {
                                    s.leftLimit = t1;
                                }
                                else {
                                    s.leftLimit = t2;
                                }
                                break;
                            }
                        }else{
                            if (s.rightLimit < arrayPunti[i].time)
                            {
                                t1 = arrayPunti[i - 1].time;
                                t2 = arrayPunti[i].time;
                                if ((t2-0.5) > s.rightLimit)
                                {
                                    s.rightLimit = t1;
                                }
                                else{
                                    s.rightLimit = t2;
                                }
                                break;
                            }
                        }
                    }
                    // FIXED recomputes the regression for the user's limits as they now stand, so
                    // it must come after the snap.
                    calculateNewRegression(COMPUTE_MODE.FIXED);
                }
                Paint();
                this.Cursor = Cursors.Default;
                limiteDaSpostare = null;
            
            }

        }

        /// <summary>
        /// During a limit drag the image is discarded and rebuilt on each paint so the limit line
        /// follows the pointer.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            if (limiteDaSpostare!=null)
            {
                if (this.Image != null)
                    this.Image.Dispose();
                this.Image = null;
                Paint();

            }
        }

        private Point convertFromCartesianCoordinatesToScreen(PointF punto)
        {
            Point result = new Point();
            result.X = TimeToX(punto.X);
            result.Y = ValueToY(punto.Y);

            return result;
        }

        private PointF convertFromScreenToCartesianCoordinates(Point punto)
        {
            PointF result = new PointF();
            result.X = (float)XToTime(punto.X);
            result.Y = (float)YToValue(punto.Y);

            return result;
        }

        /// <summary>
        /// Fixes the pixel frame from the given size and then the visible ranges from zoomMode.
        /// Example, 800 x 600: margins 72 and 42; x0 72, x1 776, y0 558, y1 14. The steps are incrX
        /// 704/10+1 = 71 and incrY 544/10+1 = 55. This gives x1 782, y0 564, and a plot of 710 x
        /// 550.
        /// </summary>
        private void calculateMinMaxGraphValue(int w, int h)
        {
            //aspetto del grafico da disegnare
            margineOrizzontale = w / 11;
            margineVerticale = h / 14;
            
            //oridinate corrette del grafico da disegnare
            x0 = margineOrizzontale;
            x1 = w - margineOrizzontale/3;
            y0 = h - margineVerticale;
            y1 = margineVerticale/3;

            //incremento tra le linee della griglia
            incrX = (x1 - x0) / (numCol) +1;
            incrY = (y0 - y1) / (numRow) +1;

            //riaggiustamento delle ordinate corrette del grafico da disegnare
            x1 = x0 + incrX * numCol;
            y0 = y1 + incrY * numRow;

            //determinazione delle dimensioni del grafico
            graphWidth = x1 - x0;
            graphHeight = y0 - y1;
            
            //dati e tracciato
            double primoTempo = arrayPunti[0].time;
            double ultimoTempo = arrayPunti[arrayPunti.Length - 1].time;
            double min = minimumValue;
            double max = maximumValue;

            if (zoomMode == 2)
            {
                max = customScaleMax_Y;
                min = customScaleMin_Y;
                primoTempo = customScaleMin_X;
                ultimoTempo = customScaleMax_X;
            }else if (zoomMode == 1)
            {
            
                max = maximumValue;
                min = minimumValue;
            }else if (zoomMode == 0){
                // The step is chosen from one thousandth of the full-scale span. Example: full
                // scale 1000 with lowScaleV 0 gives d 10, TrovaScalino(1, 0) returns 1, and data
                // from 3.4 to 7.2 is shown from 3 to 8.
                double d = Math.Abs(fullScaleV - lowScaleV) / 100.0;
                double dd = TrovaScalino(d / 10, 0);
                double roundMin = RoundDown(min, dd);
                double roundMax = RoundUp(max, dd);
                    min = roundMin;
                    max = roundMax;

            }
            fattoreCorrezioneV = (float)min;
            minT = primoTempo;
            maxT = ultimoTempo;
            maxV = max;
            minV = min;
            // The time range is used only for the minimum limit gap, one hundredth of it.
            delta = (maxT - minT) / 100;
            
        }

        /// <summary>
        /// Rounds down to a multiple of scalino, going one step below zero for negatives. Examples
        /// with step 2: 7.3 gives 6 and 6 gives 6. A positive value below the step gives 0. With
        /// step 1, -0.5 gives -1 and -3.3 gives 0.3 - 3.3 - 1 = -4.
        /// </summary>
        public double RoundDown(double value, double scalino)
        {
            double sign = 1;
            if (value < 0)
            {
                value = -value;
                sign = -1;
            }
            if (value < scalino)
            {
                if (sign > 0)
                    return 0;
                else
                    return scalino * sign;
            }
            else
            {
                double resto = value % scalino;
                if (sign > 0)
                    return (value - resto);
                else
                    return (resto - value - scalino);
            }
        }
        /// <summary>
        /// Rounds up to a multiple of scalino and always adds a step for positives. Examples with
        /// step 2: 7.3 gives 7.3 - 1.3 + 2 = 8, and 6 gives 8. A positive value below the step,
        /// including 0, gives the step itself. With step 1, -3.3 gives 0.3 - 3.3 = -3, and a value
        /// between -1 and 0 gives 0.
        /// </summary>
        public double RoundUp(double value, double scalino)
        {
            double sign = 1;
            if (value < 0)
            {
                value = -value;
                sign = -1;
            }
            if (value < scalino)
            {
                if (sign < 0)
                    return 0;
                else
                    return scalino * sign;
            }
            else
            {
                double resto = value % scalino;
                if (sign > 0)
                    return (value - resto + scalino);
                else
                    return (resto - value);
            }
        }
        /// <summary>
        /// Scales num by tens into [0.1, 1) while counting the exponent in mult, then picks 1, 2.5,
        /// 5, 7.5 or 10 times 10^(mult-1). Example: 0.03 becomes 0.3 with mult -1, and 0.3 &lt;
        /// 0.375 gives 0.025. Zero returns 100. The caller passes a non-negative value; a negative
        /// one would stay below 0.1 however often it is scaled.
        /// </summary>
        public double TrovaScalino(double num, int mult)
        {

            if (num == 0)
                return 100;
            else if (num < 0.1)
            {
                num = num * 10;
                mult--;
                return TrovaScalino(num, mult);
            }
            else if (num >= 1)
            {
                num /= 10;
                mult++;
                return TrovaScalino(num, mult);
            }
            else
            {
                if (num <= 0.125)
                    return Math.Pow(10, mult - 1);
                else if (num < 0.375)
                    return (2.5) * Math.Pow(10, mult - 1);
                else if (num < 0.625)
                    return 5 * Math.Pow(10, mult - 1);
                else if (num < 0.875)
                    return (7.5) * Math.Pow(10, mult - 1);
                else
                    return Math.Pow(10, mult);
            }


        }
        /// <summary>
        /// Axis-label formatter. The format string only sets the decimal count for the "N" format
        /// in en-US, so labels get comma grouping and a dot decimal; "0.0" turns 1234.56 into
        /// "1,234.6". The scientific case instead uses "E3" in the current culture. Unknown formats
        /// get no decimals.
        /// </summary>
        private string getLabel(string fs, double val)
        {
            NumberFormatInfo fi = new CultureInfo("en-US", false).NumberFormat;
            int virgole=0;
            switch (fs)
            {
                case "0.0":
                    virgole = 1;
                    break;
                case "0.00":
                    virgole = 2;
                    break;
                case "0.000":
                    virgole = 3;
                    break;
                case "0.000E+00":
                    virgole = 3;
                    string s0 = "E" + virgole;
                    return val.ToString(s0);
                default:
                    virgole = 0;
                    break;
            }
            fi.NumberDecimalDigits = virgole;
            return val.ToString("N", fi);
        }
        /// <summary>
        /// Tooltip formatter using the current culture. Very small or very large magnitudes switch
        /// to one-digit scientific notation. Examples: 0.005 gives "0.005", 0.05 gives "0.05",
        /// 12.34 gives "12.3", and 0.0005 gives "5E-004".
        /// </summary>
        private string getLabel(double val)
        {
            if (val == 0) return "0";
            else if (Math.Abs(val) < 0.001 || Math.Abs(val) > 999999) return val.ToString("E0");
            else if (Math.Abs(val) < 0.01) return val.ToString("0.000");
            else if (Math.Abs(val) < 0.1) return val.ToString("0.00");
            else return val.ToString("0.#");
        }

        /// <summary>
        /// Every path marks the curve as changed, refreshes the tree labels and text boxes,
        /// repaints and restores the default cursor. FIXED keeps the user's limits, and the other
        /// modes let the flux object choose a regression.
        /// </summary>
        private void calculateNewRegression(COMPUTE_MODE mode)
        {
            need_to_save = true;
            if (mode == COMPUTE_MODE.FIXED)
                flux.CalculateUserRegression();
            else
            {
                //coeefficiente di regressione in funzione della larghezza del tracciato
                int l1=0, l2=0;
                // l1 and l2 end as the last sample indexes at or before each limit. Example: 100
                // samples with l1 10 and l2 70 give an integer regressionPerc of 60.
                for(int i=0; i<arrayPunti.Length; i++)
                {
                    if (arrayPunti[i].time <= s.leftLimit) l1 = i;
                    if (arrayPunti[i].time <= s.rightLimit) l2 = i;
                }
                int tot = l2 - l1;
                regressionPerc = (tot * 100 / arrayPunti.Length);
                flux.CalculateBestRegression(mode);
            }
            updateTree();
            UpdateFluxText();
            Paint();
            this.Cursor = Cursors.Default;
           
        }

        /// <summary>
        /// The same timestamp is written to the list row and the file revision, so the two agree.
        /// A file that could not be revised leaves the row and the changed limits as they are.
        /// </summary>
        public void saveFluxCurve()
        {
            DateTime now = DateTime.Now;
            if (!m.ReviseFile(now, s.device, s.id))
                return;
            listForm.UpdateRow(m, now);
            // The flag clears only after the file revision succeeds, so a failed save still counts
            // as unsaved.
            need_to_save = false;
        }

        


        /// <summary>
        /// Builds a new bitmap at the control size, or returns null when either dimension is zero,
        /// and Paint then clears the image. Layer order matters: drawLimit sets the limit pixels
        /// that drawCurve uses to colour points. An exception during drawing is swallowed, and the
        /// bitmap is returned with the layers drawn so far.
        /// </summary>
        private Bitmap drawAll()
        {
            if (Height == 0 || Width == 0)
                return null;
            Bitmap bmp = new Bitmap(this.Width, this.Height);

            try
            {
                bmp = drawGrid(bmp);
                bmp = drawLimit(bmp);
                bmp = drawCurve(bmp);
                if (XmlHandler.interpolation_mode == MODE.flux){
                    bmp = drawRegressionLine(bmp);
                }else if (XmlHandler.interpolation_mode == MODE.average){
                    bmp = drawAverageLine(bmp);
                }

                bmp = drawRectangle(bmp);
            }
            catch (Exception)
            {
            }
            return bmp;
        }


        /// <summary>
        /// The rectangle is drawn only during a zoom selection, with all four corners set and the
        /// Cross cursor showing, normalised so that either drag direction works.
        /// </summary>
        private Bitmap drawRectangle(Bitmap bmp)
        {
            if (startZoomRectangle_X!=-1 && endZoomRectangle_X!=-1 && startZoomRectangle_Y!=-1 && endZoomRectangle_Y!=-1 &&  this.Cursor==Cursors.Cross)
            {
                Graphics g = Graphics.FromImage(bmp);
                g.DrawRectangle(rectanglePen, Math.Min(startZoomRectangle_X, endZoomRectangle_X), Math.Min(startZoomRectangle_Y, endZoomRectangle_Y), Math.Abs(startZoomRectangle_X - endZoomRectangle_X), Math.Abs(startZoomRectangle_Y - endZoomRectangle_Y));
            }
            return bmp;
        }
        /// <summary>
        /// Draws numCol+1 vertical lines, incrX apart, with time labels centred under them.
        /// Example: time 0 to 200 gives labels 0.0, 20.0 up to 200.0. It then draws numRow+1
        /// horizontal lines from the top down, with value labels centred in the left margin.
        /// </summary>
        private Bitmap drawGrid(Bitmap bmp)
        {
            //disegno assi
            Graphics g = Graphics.FromImage(bmp);
            Font font = new Font(carattereGrafico, dimCarattereGrafico);

            //disegno del grafico dell'asse X
            int xx = x0;
            double incrT = (maxT - minT) / (numCol);
            for (int i = 0; i < numCol + 1; i++)
            {
                
                double tempo = (incrT * i)+minT;
                
                string s= getLabel("0.0", tempo);
                SizeF sf = g.MeasureString(s, font);
                g.DrawString(s, font, solidBrush, new PointF(xx-sf.Width/2, y0 + margineVerticale / 2-sf.Height/2));
                
                g.DrawLine(axisPen, new PointF(xx, y0), new PointF(xx, y1));
                xx = xx + incrX;
            }

            //disegno del grafico dell'asse Y
            int yy = y1;
            // labels[0] belongs to the top line (maxV) and the last label to the bottom line
            // (minV).
            string[] labels = getLabels();
            
            for (int i = 0; i < numRow + 1; i++)
            {
                g.DrawLine(axisPen, new PointF(x0, yy), new PointF(x1, yy));
                SizeF sf = g.MeasureString(labels[i], font);
                g.DrawString(labels[i], font, solidBrush, new PointF((x0 - sf.Width) / 2, yy - sf.Height / 2));
                yy = yy + incrY;
            }

            return bmp;
        }

        /// <summary>
        /// Builds the value labels from top to bottom, adding decimals until neighbouring labels
        /// differ. It goes from "0.0" to "0.000", then to "0.000E+00", and stops after the
        /// scientific format even if duplicates remain. Example: 0 to 0.1 gives duplicates at "0.0"
        /// and distinct labels at "0.00". A flat range sets only the bottom label.
        /// </summary>
        private string[] getLabels()
        {
            bool trovato = false;
            
            double increment = (maxV - minV) / numRow;
            string[] results = new string[numRow + 1];
            string stringFormat="0.0";
            if (increment == 0)
            {
                results[numRow] = String.Format("{0:" + stringFormat + "}", minV);
                return results;
            }
            while (!trovato)
            {
                for (int i = 0; i < numRow + 1; i++)
                {
                    results[i] = String.Format("{0:" + stringFormat + "}", (minV + increment * (numRow - i)));
                }

                //qui verifico che non ci siano stringhe uguali, in quel caso modifico il formato o esco
                if (increment == 0)
                    return results;
                
                bool uguali = false;
                for (int i = 1; i < numRow + 1; i++)
                {
                    if (results[i] == results[i - 1])
                    {
                        uguali = true;
                        break;
                    }
                }
                if (uguali)
                {
                    if (!stringFormat.Contains("E") && stringFormat.Length < 5)
                    {
                        if (!stringFormat.Contains("."))
                            stringFormat = stringFormat + ".0";
                        else
                            stringFormat = stringFormat + "0";
                    }
                    else if (!stringFormat.Contains("E") && stringFormat.Length >= 5)
                    {
                        stringFormat = "0.000E+00";
                    }
                    else
                        trovato = true;
                }else
                    trovato=true;

           }

           return results;
        }

        /// <summary>
        /// Draws a cross with 3-pixel arms. Points outside the plot frame are skipped, and points
        /// between the two limit columns use the selected pen.
        /// </summary>
        private Bitmap drawSinglePoint(PointF punto, Bitmap bmp)
        {
            int razziCroce = 3;
            Graphics g = Graphics.FromImage(bmp);
            Point pt = convertFromCartesianCoordinatesToScreen(punto);
            if (pt.X < x0) return bmp;
            if (pt.X > x1) return bmp;
            if (pt.Y > y0) return bmp;
            if ( pt.Y < y1) return bmp;
                                    
            if (pt.X >= llPixel && pt.X <= rlPixel)
            {
                g.DrawLine(selectedPointPen, new Point(pt.X - razziCroce, pt.Y - razziCroce), new Point(pt.X + razziCroce, pt.Y + razziCroce));
                g.DrawLine(selectedPointPen, new Point(pt.X + razziCroce, pt.Y - razziCroce), new Point(pt.X - razziCroce, pt.Y + razziCroce));
            }
            else
            {
                g.DrawLine(pointPen, new Point(pt.X - razziCroce, pt.Y - razziCroce), new Point(pt.X + razziCroce, pt.Y + razziCroce));
                g.DrawLine(pointPen, new Point(pt.X + razziCroce, pt.Y - razziCroce), new Point(pt.X - razziCroce, pt.Y + razziCroce));
            }
            return bmp;


        }

        /// <summary>
        /// Every sample is passed through, and drawSinglePoint discards those outside the current
        /// zoom.
        /// </summary>
        private Bitmap drawCurve(Bitmap bmp)
        {

            for (int i = 0; i < arrayPunti.Length; i++)
            {
                PointF pt = new PointF((float)arrayPunti[i].time, (float)arrayPunti[i].value);
                bmp = drawSinglePoint(pt, bmp);
            }

            return bmp;
        }

        private Bitmap drawLimit(Bitmap bmp)
        {
            Color left = Color.Cyan;
            Color right = Color.Coral;

            // Old Limit controls are removed and disposed before the new pair is added, so Controls
            // only ever holds the two limits from the latest draw.
            while (this.Controls.Count > 0)
                this.Controls[0].Dispose();

            // Each limit is drawn from the bottom edge to the top, with a small triangle under its
            // foot. The Limit objects are added as children only so that GetMostCloseCursor can
            // find them by Kind.
            llPixel = TimeToX(s.leftLimit);
            Point startLeft = new Point(llPixel, y0);
            Point endLeft = new Point(llPixel, y1);
            Limit llimit = new Limit(bmp, startLeft, endLeft, KindLimit.LL);

            llimit.Paint();
            this.Controls.Add(llimit);
            
            rlPixel = TimeToX(s.rightLimit);
            Point startRight = new Point(rlPixel, y0);
            Point endRight = new Point(rlPixel, y1);
            Limit rLimit = new Limit(bmp, startRight, endRight, KindLimit.RL);
            rLimit.Paint();
            this.Controls.Add(rLimit);

            return bmp;
        }

        /// <summary>
        /// A horizontal line across the whole plot at the sensor's average value.
        /// </summary>
        private Bitmap drawAverageLine(Bitmap bmp)
        {
            Graphics g = Graphics.FromImage(bmp);
            Point p1 = new Point(x0, ValueToY(s.average));
            Point p2 = new Point(x1, ValueToY(s.average));

            g.DrawLine(regressionPen, p1, p2);
            return bmp;
        }
        /// <summary>
        /// The line runs from time 0 at the offset to maxT at slope times maxT plus the offset. The
        /// clip to the plot rectangle cuts any part that falls outside the zoomed view, including
        /// the part left of the axis when minT is above 0.
        /// </summary>
        private Bitmap drawRegressionLine(Bitmap bmp)
        {
            Graphics g = Graphics.FromImage(bmp);
            Point p1 = convertFromCartesianCoordinatesToScreen(new PointF(0, (float)flux.offset));
            float valueAtMaxT = (float)(s.slope * maxT + flux.offset);
            Point p2 = convertFromCartesianCoordinatesToScreen(new PointF((float)maxT, valueAtMaxT));

            g.Clip = new Region(new Rectangle(x0, y1, graphWidth, graphHeight));

            g.DrawLine(regressionPen, p1, p2);
            return bmp;
        }

        /// <summary>
        /// Exports all samples with times in default format and values to at most four decimals.
        /// The suggested name is the upper-cased sensor name with "FLUX" removed and trimmed, plus
        /// the measurement date and time parts, unpadded. Example: a sensor named "co2 flux" gives
        /// a name starting with "CO2_".
        /// </summary>
        private void ExportCurve()
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
            saveDialog.FilterIndex = 0;
            saveDialog.OverwritePrompt = true;
            saveDialog.FileName = s.name.ToUpper().Replace("FLUX", "").Trim() + "_" + m.date.Year + "-" + m.date.Month + "-" + m.date.Day + "_" + m.date.Hour + "." + m.date.Minute + "." + m.date.Second + ".txt";
            saveDialog.InitialDirectory = System.Environment.CurrentDirectory;
            

            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                string fileName = saveDialog.FileName;
                System.IO.StreamWriter writer = System.IO.File.CreateText(fileName);
                
                writer.WriteLine("sec" + "\t" + s.name.ToUpper().Replace("FLUX", "").Trim() + " " + unit);

                foreach (FM_Sample sample in arrayPunti)
                {
                    string line = sample.time + "\t" + String.Format("{0:0.####}", sample.value);
                    writer.WriteLine(line);
                }
                writer.Close();
            }
        }

        /// <summary>
        /// Public entry for every redraw. It recomputes the geometry for the current size, renders
        /// a new bitmap and disposes the old image before replacing it.
        /// </summary>
        public void Paint()
        {
            calculateMinMaxGraphValue(this.Width, this.Height);
            Bitmap bmp=drawAll();
            if (Image != null)
                Image.Dispose();
            Image = bmp;
        }

        private TreeNode[] createTree()
        {
            // The result text boxes are filled here so they are populated when the tree first
            // appears.
            UpdateFluxText();
            List<TreeNode> nodi = new List<TreeNode>();
            
            //nodo info misura
            TreeNode siteNode = new TreeNode("Site: " + m.site);
            siteNode.Nodes.Add("File: " + Path.GetFileName(m.path));
            siteNode.Nodes.Add("Point: " + m.point);
            siteNode.Nodes.Add("Date: " + m.date.ToString());
            // Readings equal to FM_Measure.INVALID_VALUE are shown as "n.a." rather than as a
            // number.
            if (m.pressure == FM_Measure.INVALID_VALUE) siteNode.Nodes.Add("Barometric Pressure: n.a.");
            else siteNode.Nodes.Add("Barometric Pressure: " + m.pressure.ToString("0.#") + " mBar");
            if (m.temperature == FM_Measure.INVALID_VALUE) siteNode.Nodes.Add("Air Temperature: n.a.");
            else siteNode.Nodes.Add("Air Temperature: " + m.temperature.ToString("0.#") + " °C");
            if (m.air_rh == FM_Measure.INVALID_VALUE) siteNode.Nodes.Add("Air RH: n.a.");
            else siteNode.Nodes.Add("Air RH: " + m.air_rh.ToString("0.#") + " %");
            if (m.soilt == FM_Measure.INVALID_VALUE) siteNode.Nodes.Add("Soil Temperature: n.a.");
            else siteNode.Nodes.Add("Soil Temperature: " + m.soilt.ToString("0.#") + " °C");
            if(m.soilrh==FM_Measure.INVALID_VALUE)siteNode.Nodes.Add("Soil RH: n.a.");
            else siteNode.Nodes.Add("Soil RH: " + m.soilrh.ToString("0.#") + " %");
            siteNode.Nodes.Add("AC Type: " + m.accumulationChamber.ToString());
            siteNode.Nodes.Add("Note: " + m.note);

            
            // The position node appears only with a valid latitude. Signs become hemisphere
            // letters on absolute values, so -12.5 latitude shows as "12.5 S".
            if (m.latitude != FM_Measure.INVALID_VALUE)
            {
                TreeNode pos_node = new TreeNode("Position");
                string tempstr = " N";
                if (m.latitude < 0) tempstr = " S";
                pos_node.Nodes.Add("Latitude: " + Math.Abs(m.latitude) + tempstr);
                tempstr = " E";
                if (m.longitude < 0) tempstr = " W";
                pos_node.Nodes.Add("Longitude: " + Math.Abs(m.longitude) + tempstr);
                pos_node.Nodes.Add("Elevation: " + m.elevation + " m");
                pos_node.Expand();
                siteNode.Nodes.Add(pos_node);
            }

            nodi.Add(siteNode);
            

            //nodo info traccia
            TreeNode trackNode = new TreeNode("Track");
            trackNode.Nodes.Add("Type: " + s.name);
            trackNode.Nodes.Add("Full Scale: " + s.fs + " " + s.unit);
            trackNode.Nodes.Add("Length: " + m.recordLength.ToString("0.00") + " sec");
            trackNode.Nodes.Add("ACK: " + m.ack.ToString("0.000"));
            // The keys "ll" and "rl" are what updateTree searches for, so they must stay in step
            // with it.
            trackNode.Nodes.Add("ll", "Left Limit: " + s.leftLimit.ToString("0.00")+" s");
            trackNode.Nodes.Add("rl", "Right Limit: " + s.rightLimit.ToString("0.00") + " s");
            
            nodi.Add(trackNode);
            

            return nodi.ToArray();
        }

        /// <summary>
        /// Mean and sample standard deviation from running sums, with variance = (sum of squares -
        /// sum²/n)/(n-1). Example: 2, 4, 6 give sum 12 and squares 56, then 56 - 48 = 8, variance
        /// 8/2 = 4 and deviation 2. A non-positive variance from equal values or rounding gives a
        /// deviation of 0.
        /// </summary>
        void CalcAverage(FluxCurve fluxCurve, out double average, out double deviation)
        {
            double sum = 0, sq = 0;
            foreach (FM_Sample sample in fluxCurve.arrayPunti)
            {
                sum += sample.value;
                sq += sample.value * sample.value;
            }

            average = sum / fluxCurve.arrayPunti.Length;
            double avg_sqr = sum * sum;
            double avg_sqr_divn = (avg_sqr / fluxCurve.arrayPunti.Length);
            double sum_sqr_minus_sqr_of_means = sq - avg_sqr_divn;
            double var = (sum_sqr_minus_sqr_of_means / (fluxCurve.arrayPunti.Length - 1));
            if (var <= 0)
            {
                deviation = 0;
            }
            else
                deviation = Math.Sqrt(var);
        }

        /// <summary>
        /// Searches the whole tree and takes the first match, so the keyed nodes from createTree
        /// must exist.
        /// </summary>
        private void updateTree()
        {
            TreeNode leftLimitNode = tree.Nodes.Find("ll", true)[0];
            leftLimitNode.Text = "Left Limit: " + s.leftLimit.ToString("0.00") + " s";
            TreeNode rightLimitNode = tree.Nodes.Find("rl", true)[0];
            rightLimitNode.Text = "Right Limit: " + s.rightLimit.ToString("0.00") + " s";

        }

        /// <summary>
        /// The text box layout depends on the mode. In average mode, box 0 holds the average and
        /// box 1 the standard deviation. In flux mode, box 0 holds the slope, box 1 the flux, box 2
        /// errq and box 3 the relative slope error. Zero shows as "0", magnitudes below 0.1 in
        /// scientific notation, and others with three decimals, so 0.05 shows as "5.000E-02".
        /// </summary>
        public void UpdateFluxText()
        {
            if (XmlHandler.interpolation_mode == MODE.average)
            {
                string stringFormat;
                if (s.average == 0)
                    stringFormat = "0";
                else if (Math.Abs(s.average) < 0.1)
                    stringFormat = "0.000E+00";
                else
                    stringFormat = "0.000";
                textboxes[0].Text = s.average.ToString(stringFormat);

                if (s.standardDeviation == 0)
                    stringFormat = "0";
                else if (Math.Abs(s.standardDeviation) < 0.1)
                    stringFormat = "0.000E+00";
                else
                    stringFormat = "0.000";
                textboxes[1].Text = s.standardDeviation.ToString(stringFormat);
            }else if (XmlHandler.interpolation_mode == MODE.flux)
            {
                string stringFormat;
                if (s.flux == 0)
                    stringFormat = "0";
                else if (Math.Abs(s.flux) < 0.1)
                    stringFormat = "0.000E+00";
                else
                    stringFormat = "0.000";

                string slopeFormat;
                if (s.slope == 0)
                    slopeFormat = "0";
                else if (Math.Abs(s.slope) < 0.1)
                    slopeFormat = "0.000E+00";
                else
                    slopeFormat = "0.000";

                // When both slope and flux are zero the two boxes are blanked rather than showing
                // "0".
                if (s.slope == 0 && s.flux == 0)
                {
                    textboxes[0].Text = "";
                    textboxes[1].Text = "";
                }else{
                    textboxes[1].Text = s.flux.ToString(stringFormat);
                    textboxes[0].Text = s.slope.ToString(slopeFormat);
                }

                if (s.errq == 0)
                {
                    textboxes[2].Text = "";
                }
                else
                {
                    textboxes[2].Text = s.errq.ToString("0.000");
                }
                // Relative slope error in percent. Zero over zero gives NaN and a blank box; below
                // 0.95 it shows one decimal, otherwise none. Example: slope 2 with error 0.01
                // gives "±0.5%", and with error 0.1 gives "±5%".
                double perc = Math.Abs((s.slope_err / s.slope) * 100);
                if (double.IsNaN(perc))
                {
                    textboxes[3].Text = "";
                }
                else if (perc < 0.95)
                    textboxes[3].Text = "±" + perc.ToString("0.0") + "%";
                else
                    textboxes[3].Text = "±" + perc.ToString("0") + "%";
            }
        
        }

        /// <summary>
        /// Replaces the menu on each call. The regression items depend on the interpolation mode,
        /// and the three export items are always present.
        /// </summary>
        private void createContextMenu()
        {
            //creo il menu di contesto
            this.ContextMenuStrip = new ContextMenuStrip();
            this.ContextMenuStrip.ShowImageMargin = false;
            this.ContextMenuStrip.ShowCheckMargin = true;

            if (XmlHandler.interpolation_mode == MODE.average)
            {
                ToolStripMenuItem item0 = new ToolStripMenuItem("Auto Best Std Deviation", null, ToolStripMenuItem_Clicked, "bestdev");
                this.ContextMenuStrip.Items.Add(item0);
            }
            else if (XmlHandler.interpolation_mode == MODE.flux)
            {
                ToolStripMenuItem item0b = new ToolStripMenuItem("Auto Best Slope", null, ToolStripMenuItem_Clicked, "bestflux");
                this.ContextMenuStrip.Items.Add(item0b);

                ToolStripMenuItem item3 = new ToolStripMenuItem("Auto Best ErrQ", null, ToolStripMenuItem_Clicked, "besterr");
                this.ContextMenuStrip.Items.Add(item3);

                ToolStripMenuItem item1 = new ToolStripMenuItem("Auto Best Product", null, ToolStripMenuItem_Clicked, "bestreg");

                this.ContextMenuStrip.Items.Add(item1);
            }
            this.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            ToolStripMenuItem item90 = new ToolStripMenuItem("Save as JPEG", null, ToolStripMenuItem_Clicked, "jpeg");
            this.ContextMenuStrip.Items.Add(item90);
            ToolStripMenuItem item91 = new ToolStripMenuItem("Save as TXT", null, ToolStripMenuItem_Clicked, "textf");
            this.ContextMenuStrip.Items.Add(item91);
            ToolStripMenuItem item92 = new ToolStripMenuItem("Save as CSV", null, ToolStripMenuItem_Clicked, "csvf");
            this.ContextMenuStrip.Items.Add(item92);
        }

        /// <summary>
        /// Linear map from time to pixel column, truncated toward zero. Example: minT 0, maxT 200,
        /// x0 72, x1 782; time 100 gives 710 x 100/200 = 355, so column 427.
        /// </summary>
        private int TimeToX(double time)
        {
            double xRatio = (maxT - minT);
            int gW = x1 - x0;
            int xx = (int)(gW * (time - minT) / xRatio);
            return x0 + xx;
               
        }
        /// <summary>
        /// Inverse of TimeToX. Column 427 gives 355 x 200/710 + 0 = 100 s.
        /// </summary>
        private double XToTime(int x)
        {
            double xRatio = (maxT - minT);
            int gW = x1 - x0;
            return ((x - x0) * xRatio / gW) + minT;
            
        }

        /// <summary>
        /// Maps a value to a pixel row measured up from y0, and returns the bottom edge for a flat
        /// range. Example: range 0 to 10, y0 564, y1 14; value 5 gives 275, so row 289.
        /// </summary>
        private int ValueToY(double value)
        {
            double yRatio = (maxV - minV);
            if (yRatio == 0)
                return y0;
            int gH = y0 - y1;
            int yy = (int)(gH * (value-minV) / yRatio);
                    
            return y0-yy;
        }
        /// <summary>
        /// Inverse of ValueToY measured down from the top; a flat range returns minV. Row 289 gives
        /// 10 - 10 x 275/550 = 5.
        /// </summary>
        private double YToValue(int y)
        {
            double yRatio = (maxV - minV);
            if (yRatio == 0)
                return minV;
            int gH = y0 - y1;
            return maxV - yRatio * (y - y1) / gH;

        }

        /// <summary>
        /// Sets only the value range. The time range keeps whatever custom values it already holds,
        /// from the constructor or the last zoom rectangle.
        /// </summary>
        public void UpdateMaxMin(double newMax, double newMin)
        {
            customScaleMin_Y=newMin;
            customScaleMax_Y=newMax;
            
            zoomMode = 2;
            Paint();
            
        }

        /// <summary>
        /// Accepts 0, 1 or 2 as described for zoomMode and redraws at once.
        /// </summary>
        public void SetZoomMode(int mode)
        {
            zoomMode = mode;
            
            Paint();
        }

       
        #region CLASSES
        /// <summary>
        /// A marker control that draws a vertical limit line, with a triangle at its start point,
        /// into a bitmap it is given rather than onto itself. The owning Graph keeps only its Kind
        /// for hit-testing.
        /// </summary>
        class Limit : Control
        {
            PointF startScr;
            PointF endScr;
            Bitmap parent;
            KindLimit kind;


            Pen pen = new Pen(Color.Red);

            public Limit(Bitmap parent, PointF start, PointF end, KindLimit kind)
            {
                this.parent = parent;
                startScr = start;
                endScr = end;
                this.kind = kind;

            }
            public PointF StartScreen
            {
                set { startScr = value; }
            }
            public PointF EndScreen
            {
                set { endScr = value; }
            }
            public KindLimit Kind
            {
                get { return kind; }
            }
            /// <summary>
            /// If this control is painted, it redraws only the triangle, and into the shared bitmap
            /// rather than the control surface.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                Graphics g = Graphics.FromImage(parent);
                g.DrawLine(pen, startScr, new PointF(startScr.X+5,startScr.Y+10));
                g.DrawLine(pen, startScr, new PointF(startScr.X - 5, startScr.Y + 10));
                g.DrawLine(pen, new PointF(startScr.X + 5, startScr.Y + 10), new PointF(startScr.X - 5, startScr.Y + 10));
            }
           
            public void Paint()
            {
                Graphics g = Graphics.FromImage(parent);
                g.DrawLine(pen, startScr, endScr);
                g.DrawLine(pen, startScr, new PointF(startScr.X + 5, startScr.Y + 10));
                g.DrawLine(pen, startScr, new PointF(startScr.X - 5, startScr.Y + 10));
                g.DrawLine(pen, new PointF(startScr.X + 5, startScr.Y + 10), new PointF(startScr.X - 5, startScr.Y + 10));
            }
            
            /// <summary>
            /// Moves both ends to the same column, so the line stays vertical.
            /// </summary>
            public void moveTo(float xx)
            {
                startScr.X = xx;
                endScr.X = xx;
            }
            /// <summary>
            /// True when the point is in the square around the start triangle or in the thin strip
            /// along the line.
            /// </summary>
            public bool isCloseToPoint(PointF pnt)
            {

                RectangleF[] rect = boundingBox();
                if (rect[0].Contains(pnt))
                {
                    return true;
                }
                else 
                {
                    if (rect[1].Contains(pnt))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            /// <summary>
            /// The first box is 10 pixels square and spans from the start point down over the
            /// triangle. The second is 6 pixels wide and runs from the end point for the line's
            /// full height, which assumes the end lies above the start, as drawLimit sets it.
            /// </summary>
            private RectangleF[] boundingBox()
            {
                RectangleF[] result=new RectangleF[2];
                result[0] = new RectangleF(new PointF(startScr.X-5,startScr.Y), new SizeF(10, 10));
                result[1] = new RectangleF(new PointF(endScr.X-3, endScr.Y), new SizeF(6, Math.Abs(startScr.Y - endScr.Y)));

                return result;
            }
        }

        /// <summary>
        /// LL marks the left limit and RL the right one; GetMostCloseCursor and the drag code
        /// branch on it.
        /// </summary>
        enum KindLimit
        { LL, RL };
        #endregion
    }
}
