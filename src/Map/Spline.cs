/*
 * Collects measurement points, builds a regular grid over their padded bounding box, interpolates
 * one measured quantity onto it, and renders the result as a colored bitmap in a SplineForm.
 * CreateBitmap must run before ShowBitmap, because it creates the grid that ShowBitmap reads. With
 * the current constants, flux is interpolated by kriging on a separate thread started from
 * CreateBitmap. The TPS.calc_tps branch runs synchronously instead and replaces the grid with its
 * result.
 */
using System;
using System.Drawing;
using System.Threading;

namespace FluxRevision.Map
{
    public class Spline
    {
        /// <summary>
        /// One measurement point. AddPoint sets only x, y and flux, so slope and r2 keep the
        /// constructor's 0.
        /// </summary>
        public class Misurazione
        {
            public Misurazione()
            {
                this.x = 0;
                this.y = 0;
                this.slope = 0;
                this.flux = 0;
                this.r2 = 0;
            }

            public Misurazione(double x, double y)
            {
                this.x = x;
                this.y = y;
                this.slope = 0;
                this.flux = 0;
                this.r2 = 0;
            }

            public double x, y;
            public double slope;
            public double flux;
            public double r2;
        }

        Vec[,] matrix;
        System.Collections.ArrayList controlPoints;
        double minX;
        double maxX;
        double minY;
        double maxY;

        KrigingThread kriThread;

        public Spline()
        {
            controlPoints = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Points with slope above 40 are dropped, negative flux is stored as 0, and errq is not
        /// stored. Example: flux -2.5 is kept as 0.
        /// </summary>
        public void AddPoint(double x, double y, double slope, double flux, double errq)
        {
            if (slope > 40)
                return;

            Misurazione m = new Misurazione(x, y);
            if (flux < 0) m.flux = 0;
            else m.flux = flux;
            controlPoints.Add(m);
        }

        public void CreateBitmap()
        {
            // MODE 1 selects the flux field as z, where 0 would select slope and 2 would select
            // r2. ALGORITMO 1 selects the kriging branch, and distanceRange is passed to the
            // kriging step.
            const int MODE = 1; // 0 = pendenza, 1 = flusso, 2 = errore
            const int ALGORITMO = 1; // 0 = TPS, 1 = Kriging.
            const double distanceRange = 15; // Il diametro del campo di Kriging
            const int SIZE = 1;
            int minXid = -1;
            int maxXid = -1;
            int minYid = -1;
            int maxYid = -1;

            // Bounds start at opposite extremes so the first point sets all four; the id variables
            // record which point set each bound.
            minX = minY = double.MaxValue;
            maxX = maxY = double.MinValue;

            /* Margini */
            for (int i = 0; i < controlPoints.Count; i++)
            {
                if (((Misurazione)controlPoints[i]).x < minX)
                {
                    minX = ((Misurazione)controlPoints[i]).x;
                    minXid = i;
                }

                if (((Misurazione)controlPoints[i]).x > maxX)
                {
                    maxX = ((Misurazione)controlPoints[i]).x;
                    maxXid = i;
                }

                if (((Misurazione)controlPoints[i]).y > maxY)
                {
                    maxY = ((Misurazione)controlPoints[i]).y;
                    maxYid = i;
                }

                if (((Misurazione)controlPoints[i]).y < minY)
                {
                    minY = ((Misurazione)controlPoints[i]).y;
                    minYid = i;
                }
            }

            /* Aggiunta margini */
            minX -= (Math.Abs(maxX - minX) / 20);
            // maxX is widened using the span already widened by the minX step. Example: x from 0
            // to 100 gives minX = -5 and maxX = 100 + 105/20 = 105.25; y is handled the same way.
            maxX += (Math.Abs(maxX - minX) / 20);

            minY -= (Math.Abs(maxY - minY) / 20);
            maxY += (Math.Abs(maxY - minY) / 20);

            Size s = BitmapUtils.CalculateBitmapDimension(minX, maxX, minY, maxY);
            // Cell size follows the pixel dimensions chosen by BitmapUtils. Node (i, j) sits at
            // minX + i*stepx, minY + j*stepy, so the last node falls one step short of maxX and
            // maxY.
            double stepy = (maxY - minY) / s.Height;
            double stepx = (maxX - minX) / s.Width;

            // The grid is indexed [x, y], with z starting at 0 until the interpolation overwrites
            // it.
            matrix = new Vec[s.Width, s.Height];
            for (int i = 0; i < matrix.GetLength(0); i++)
            {
                for (int j = 0; j < matrix.GetLength(1); j++)
                    matrix[i, j] = new Vec(minX + (i * stepx), minY + (j * stepy), 0);
            }

            Vec[] cp = new Vec[controlPoints.Count];
            if (MODE == 0)
            {
                for (int i = 0; i < controlPoints.Count; i++)
                    cp[i] = new Vec(((Misurazione)controlPoints[i]).x, ((Misurazione)controlPoints[i]).y, ((Misurazione)controlPoints[i]).slope);
            }
            else if (MODE == 1)
            {
                for (int i = 0; i < controlPoints.Count; i++)
                    cp[i] = new Vec(((Misurazione)controlPoints[i]).x, ((Misurazione)controlPoints[i]).y, ((Misurazione)controlPoints[i]).flux);
            }
            else
            {
                for (int i = 0; i < controlPoints.Count; i++)
                    cp[i] = new Vec(((Misurazione)controlPoints[i]).x, ((Misurazione)controlPoints[i]).y, ((Misurazione)controlPoints[i]).r2);
            }

            if (ALGORITMO == 0)
                matrix = TPS.calc_tps(cp, matrix);
            else
            {
                // The thread receives this same grid array. Its main is taken from Notify.main so
                // that progress calls reach the form.
                kriThread = new KrigingThread(matrix, cp, distanceRange);
                kriThread.main = Notify.main;

                Thread kth = new Thread( new ThreadStart( kriThread.Kriging ) );

                // The worker thread runs with an Italian culture whose decimal separator is a
                // comma; this affects any culture-dependent number formatting or parsing on that
                // thread.
                System.Globalization.CultureInfo customCulture = new System.Globalization.CultureInfo("it-IT", true);

                customCulture.NumberFormat.NumberDecimalSeparator = ",";

                kth.CurrentCulture = customCulture;  

                // CreateBitmap returns right after starting the thread and does not wait for it.
                kth.Start();
            }
        }

        public void ShowBitmap()
        {
            // The z range over the grid sets the bitmap's color scale from the lowest to the
            // highest value; a flat grid gives min equal to max.
            double min = double.MaxValue;
            double max = double.MinValue;
            for (int i = 0; i < matrix.GetLength(0); i++)
            {
                for ( int j = 0; j < matrix.GetLength(1); j++ )
                {
                    if (matrix[i, j].z < min)
                        min = matrix[i, j].z;
                    if (matrix[i, j].z > max)
                        max = matrix[i, j].z;
                }
            }

            Bitmap img = BitmapUtils.CreateBitmap(matrix, min, max);

            // Markers use the same padded bounds as the grid, so they line up with its cells.
            for (int i = 0; i < controlPoints.Count; i++)
            {
                BitmapUtils.AddPointToBitmap(((Misurazione)controlPoints[i]).x, ((Misurazione)controlPoints[i]).y, img, minX, maxX, minY, maxY);
            }

            // A 180° rotation followed by a horizontal mirror amounts to a vertical flip. It is
            // done before the legend and margins are added, so only the plot area is flipped.
            img.RotateFlip(RotateFlipType.Rotate180FlipX);

            img = BitmapUtils.AddLegendAndMargins(img, minX, maxX, minY, maxY, min, max);

            SplineForm form = new SplineForm();
            // The window size is the image plus multiples of the picture box offsets, which leaves
            // room around the image.
            form.Width = img.Width + form.pictureBox.Left * 3 - 4;
            form.Height = img.Height + form.pictureBox.Top * 4 + 4;
            form.pictureBox.Image = img;
            form.Show();
        }
    }
}
