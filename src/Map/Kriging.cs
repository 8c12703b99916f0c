/*
 * Estimates z over a grid by ordinary kriging from scattered control points. variogramParam first
 * derives nugget, sill and range: it bins pair distances into Semivarianza groups of Coppia pairs
 * and averages each bin, then writes the bins to semiv.txt and var.bmp in the temp folder.
 * calc_krig builds the variogram system bordered by a row and column of ones, LU-decomposes it
 * once, and GetZ solves it for each grid node. Both long loops report through Notify and end early
 * when Notify.GetStop is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

namespace FluxRevision.Map
{
    /// <summary>
    /// One pair of control points with the squared difference of their z values; the constructor
    /// copies both points.
    /// </summary>
    public class Coppia
    {
        public Vec p1;
        public Vec p2;
        public double differenza;

        public Coppia()
        {
            p1 = null;
            p2 = null;
        }

        public Coppia(Vec p1, Vec p2, double diff)
        {
            this.p1 = new Vec(p1.x, p1.y, p1.z);
            this.p2 = new Vec(p2.x, p2.y, p2.z);
            this.differenza = diff;
        }
    }

    /// <summary>
    /// A distance bin of the experimental semivariogram: distanza is its lower edge, coppie holds
    /// the pairs in it and varianza their averaged semivariance. CompareTo orders bins by distanza,
    /// so List.Sort puts them in increasing distance.
    /// </summary>
    public class Semivarianza : IComparable
    {
        public double distanza;
        public double varianza;
        public System.Collections.ArrayList coppie;

        public Semivarianza(double dist)
        {
            this.coppie = new System.Collections.ArrayList();
            this.distanza = dist;
        }
        #region IComparable Members

        public int CompareTo(object obj)
        {
            if (obj is Semivarianza)
                return this.distanza.CompareTo(((Semivarianza)obj).distanza);
            else throw new ArgumentException("obj is not a Semivarianza");
        }

        #endregion
    }

    


    public class Kriging
    {



        /// <summary>
        /// Overwrites the z of every node in matrix and returns that same matrix. The system matrix
        /// is built and LU-decomposed once, then GetZ solves it for each node with a new right-hand
        /// side. Returns null when stopped; nodes already visited keep their new z.
        /// </summary>
        public static Vec[,] calc_krig(Vec[] controlPoints, Vec[,] matrix, double a, double nugget, double sill_nugget, int variogramType)
        {
            int dimension = controlPoints.Length + 1;

            double[,] d;

            d = new double[dimension, dimension];
            for (int ii = 0; ii < dimension; ii++)
                for (int i = 0; i < dimension; i++)
                {
                    // The last row and column are ones with a 0 corner, which enforces that the
                    // weights sum to 1. Example with two points 10 apart: [[γ(0), γ(10), 1],
                    // [γ(10), γ(0), 1], [1, 1, 0]].
                    if (i == dimension - 1 || ii == dimension - 1)
                    {
                        d[i, ii] = 1;
                        if (i == dimension - 1 && ii == dimension - 1)
                            d[i, ii] = 0;
                    }
                    else
                    {
                        // Variogram of the distance between control points i and ii, so the matrix
                        // is symmetric.
                        double dist = controlPoints[i].dist(controlPoints[ii]);
                        d[i, ii] = variogram(dist, a, nugget, sill_nugget, variogramType);
                    }
                }

            int[] piv = new int[dimension];

            d = LUSolve.LU_Decompose(d, ref piv);

            for (int ii = 0; ii < matrix.GetLength(0); ii++)
            {
                // Progress is reported once per first-dimension index, and the stop flag is
                // checked before that slice is computed.
                Notify.NotifyProgress(ii);
                if (Notify.GetStop()) return null;
                for (int i = 0; i < matrix.GetLength(1); i++)
                    matrix[ii, i].z = GetZ(matrix[ii, i].x, matrix[ii, i].y, controlPoints, d, ref piv, a, nugget, sill_nugget, variogramType);

            }

            return matrix;
        }

        /// <summary>
        /// The right-hand side holds the variogram from (x, y) to each control point, then 1 for
        /// the weight-sum constraint. After LUrisoluzione, b is read as the weights, and the
        /// estimate is the weighted sum of the control z values.
        /// </summary>
        public static double GetZ(double x, double y, Vec[] controlPoints, double[,] d, ref int[] piv, double aRange, double nugget, double sill_nugget, int variogramType)
        {
            double[,] b = new double[controlPoints.Length + 1, 1];
            for (int i = 0; i < b.Length - 1; i++)
            {
                double dist = controlPoints[i].dist(new Vec(x, y, 0));
                b[i, 0] = variogram(dist, aRange, nugget, sill_nugget, variogramType);
            }

            b[b.Length - 1, 0] = 1;

            // A nonzero solver return counts as failure; -1 is returned before the clamp below, so
            // it is the only negative result.
            if (LUSolve.LUrisoluzione(ref d, ref b, ref piv) != 0)
            {
                Console.WriteLine("errore risoluzione sistema");
                return -1;
            }

            double value = 0;
            for (int i = 0; i < b.Length - 1; i++)
            {
                double z = controlPoints[i].z;
                value += b[i,0] * z;
            }

            // Kriging weights can be negative, so the sum can drop below 0; such results are
            // raised to 0.
            if (value < 0)
                value = 0;
            return value;
        }

        /// <summary>
        /// Semivariance at distance h: type 0 is spherical, 1 exponential, 2 Gaussian, and any
        /// other type gives -1. nugget is the value near 0 and sill_nugget the level the curve
        /// rises to. Spherical example: nugget 1, sill_nugget 5, a 10 and h 5 give 1 + 4*(0.75 -
        /// 0.0625) = 3.75; for h &gt;= 10 it is 5.
        /// </summary>
        public static double variogram(double h, double a, double nugget, double sill_nugget, int variogramType)
        {
            switch (variogramType)
            {
                case 0:
                    if (h < a)
                        return nugget + (sill_nugget - nugget) * (3d / 2 * h / a - 0.5 * (h / a) * (h / a) * (h / a));
                    else return sill_nugget;

                case 1:
                    {
                        // The factor 3 makes the curve reach about 95% of its rise at h = a (1 -
                        // e^-3 ≈ 0.95); an h of 0 returns 0 here, not the nugget.
                        if (h > 0)
                            return nugget + (sill_nugget - nugget) * (1 - Math.Exp(-3 * h / a));
                        else return 0;
                    }
                case 2:
                    {
                        // Like the exponential model it reaches about 95% of its rise at h = a,
                        // but it starts flat near 0.
                        return nugget + (sill_nugget - nugget) * (1 - Math.Exp(-3 * h * h / (a * a)));

                    }
                default: return -1;
            }
        }
        /*-In un diagramma varianza/distanza, il "sill" e' il valore della distanza
	raggiunto il quale la varianza non presenta piu' incremento con l'aumentare della
	distanza, di conseguenza: punto in cui 'e' come se variabili si trovassero a una
	distanza superiore al raggio di correlazione e siano quindi spazialmente
	indipendenti tra di loro, punto in cui il sill 'e' uguale alla varianza sperimentale

  -Il "range" (o range di influenza) e' la distanza raggiunta la quale la varianza
	non presenta piu aumento di pendenza con l'aumentare della distanza, di conseguenza:
	punto in cui le variabili non sono piu spazialmente dipendenti e punto in cui il range
	e' uguale alla distanza di autocorrelazione */
        public static void variogramParam(ref double a, ref double nugget, ref double sill_nugget, Vec[] controlPoints, double distanceRange)
        {
            // Pair distances are binned with width distanceRange, and each bin's semivariance is
            // sum((zi - zj)^2) / (2 * count). Nugget, sill and range are then read by walking the
            // bins from the first upward. If the user stops, it returns early and the ref values
            // keep what they held on entry.
            List<Semivarianza> semivarianze = new List<Semivarianza>();

            double min_dist = double.MaxValue;
            double max_dist = double.MinValue;
            List<double> distanze = new List<double>();
            // Distances are cached in the same i < j order the pairing loop below uses, so
            // distanze[index++] stays matched to each pair.
            for (int i = 0; i < controlPoints.Length; i++)
            {
                for (int j = i + 1; j < controlPoints.Length; j++)
                {
                    double dist = controlPoints[i].dist(controlPoints[j]);
                    distanze.Add(dist);
                    if (dist > max_dist)
                        max_dist = dist;
                    if (dist < min_dist)
                        min_dist = dist;
                }
            }

            // Bins start at two thirds of distanceRange and step by distanceRange up to the
            // largest distance. Example: distanceRange 30 gives bins [20, 50), [50, 80) and so on;
            // pairs closer than 20 fall in no bin and are left out.
            for (double i = distanceRange - distanceRange / 3; i < max_dist; i += distanceRange)
            {
                Semivarianza s = new Semivarianza(i);
                semivarianze.Add(s);
            }

            int index = 0;
            for (int i = 0; i < controlPoints.Length; i++)
            {
                Notify.NotifyProgress(i);
                if (Notify.GetStop()) return;
                for (int j = i + 1; j < controlPoints.Length; j++)
                {
                    double dist = distanze[index++];
                    double diff = Math.Pow((controlPoints[i].z - controlPoints[j].z), 2);
                    for (int k = 0; k < semivarianze.Count; k++)
                    {
                        // A pair goes into the first bin whose half-open range holds its distance.
                        if (dist >= semivarianze[k].distanza && dist < semivarianze[k].distanza + distanceRange)
                        {
                            semivarianze[k].coppie.Add(new Coppia(controlPoints[i], controlPoints[j], diff));
                            break;
                        }
                    }
                }


            }

            List<Semivarianza> nuovoVettSem = new List<Semivarianza>();
            for (int i = 0; i < semivarianze.Count; i++)
            {
                int j = 0;
                for (j = 0; j < semivarianze[i].coppie.Count; j++)
                {
                    semivarianze[i].varianza += ((Coppia)semivarianze[i].coppie[j]).differenza;
                }
                // Only bins that received pairs are kept; after the loop j equals the pair count.
                if (j > 0)
                {
                    semivarianze[i].varianza = semivarianze[i].varianza / (2 * semivarianze[i].coppie.Count);
                    nuovoVettSem.Add(semivarianze[i]);
                }
            }

            semivarianze = nuovoVettSem;
            semivarianze.Sort();
            ShowVariogramBitmap(semivarianze.ToArray());

            // Bin distance, semivariance and pair count, tab separated, go to semiv.txt in the
            // temp folder, replaced on each call.
            StreamWriter sw = File.CreateText(Path.Combine(Path.GetTempPath(), "semiv.txt"));
            for (int i = 0; i < semivarianze.Count; i++)
            {
                sw.WriteLine(semivarianze[i].distanza + "\t" + semivarianze[i].varianza + "\t" + semivarianze[i].coppie.Count);
            }
            sw.Close();

            // Needs at least one non-empty bin; with none, semivarianze[0] throws
            // ArgumentOutOfRangeException.
            bool finito = false;
            nugget = semivarianze[0].varianza;
            sill_nugget = nugget;
            int k2 = 0;
            // Walks up the curve while the semivariance does not decrease; the sill is the last
            // such value and a is that bin's distance minus the first bin's. Example: bins at 20,
            // 50, 80, 110 with 2, 3, 5, 4 give nugget 2, sill_nugget 5 and a = 80 - 20 = 60.
            while (k2 < semivarianze.Count && !finito)
            {
                if (sill_nugget <= semivarianze[k2].varianza)
                {
                    sill_nugget = semivarianze[k2].varianza;
                    k2++;
                }
                else
                    finito = true;
            }

            a = semivarianze[k2 - 1].distanza - semivarianze[0].distanza;
        }

        /// <summary>
        /// Plots each bin as a white circle on a black 640×480 image saved as var.bmp in the temp
        /// folder. Distance maps to columns 20..620. The lowest semivariance maps to row 460 and
        /// the highest to row 20, so higher values sit higher in the picture despite the top and
        /// bottom names.
        /// </summary>
        private static void ShowVariogramBitmap(Semivarianza[] semivarianze)
        {
            int width = 640, height = 480, left = 20, right = width - 20, bottom = 20, top = height - 20, segnoCroce = 6;
            Bitmap bmp = new Bitmap(width, height);
            for (int i = 0; i < width; i++)
                for (int ii = 0; ii < height; ii++)
                {
                    Color c = Color.Black;
                    bmp.SetPixel(i, ii, c);
                }
            double x1 = double.MaxValue;
            double x2 = double.MinValue;
            double y1 = double.MaxValue;
            double y2 = double.MinValue;
            for (int i = 0; i < semivarianze.Length; i++)
            {
                if (semivarianze[i].distanza < x1)
                    x1 = semivarianze[i].distanza;
                if (semivarianze[i].distanza > x2)
                    x2 = semivarianze[i].distanza;
                if (semivarianze[i].varianza < y1)
                    y1 = semivarianze[i].varianza;
                if (semivarianze[i].varianza > y2)
                    y2 = semivarianze[i].varianza;
            }

            Pen p = new Pen(Color.White, 1);

            Graphics g = Graphics.FromImage(bmp);
            for (int i = 0; i < semivarianze.Length; i++)
            {
                int xX = (int)Calibrate(semivarianze[i].distanza, left, right, x1, x2);
                int yY = (int)Calibrate(semivarianze[i].varianza, top, bottom, y1, y2);
                Point p1 = new Point(xX - segnoCroce / 2, yY - segnoCroce / 2);
                g.DrawEllipse(p, p1.X, p1.Y, segnoCroce, segnoCroce);
            }
            bmp.Save(Path.Combine(Path.GetTempPath(), "var.bmp"));
            g.Dispose();
            p.Dispose();
            bmp.Dispose();
        }

        /// <summary>
        /// Same mapping as in BitmapUtils: x1 goes to y1 and x2 to y2.
        /// </summary>
        private static double Calibrate(double value, double y1, double y2, double x1, double x2)
        {
            //linear interpolation (calibration)

            double slope = (y1 - y2) / (x1 - x2);	// calculate gradient
            double intercept = y2 - (slope * x2);	// calculate intercept

            double output = (value * slope) + intercept;	// calculate corrected value
            return output;
        }
    }
}
