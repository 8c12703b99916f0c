/*
 * Extracts contour-line segments from a grid of values for a list of levels. The result is a flat
 * array in which each consecutive pair of Vec is one segment, with z set to its level. contour
 * walks every grid cell and skips cells whose value range misses all levels. For each level inside
 * a cell's range, it splits the cell into four triangles around its centre and reads the segment
 * case from a sign table. The static arrays hold the current cell's five vertices and are read by
 * xsect and ysect, so those helpers only have meaning while contour is filling them.
 */
using System;
using System.Collections.Generic;

namespace FluxRevision.Map
{
    class ContourLines
    {
        /// <summary>
        /// Value minus the current level at each of the five triangle vertices: index 0 is the cell
        /// centre and 1–4 are the corners.
        /// </summary>
        private static double[] h = new double[5];
        /// <summary>
        /// Sign of h at each vertex (-1, 0 or 1); adding 1 turns it into an im4 index.
        /// </summary>
        private static int[] sh = new int[5];
        /// <summary>
        /// x coordinates of the five vertices, filled together with h; yh holds the matching y
        /// coordinates.
        /// </summary>
        private static double[] xh = new double[5];
        private static double[] yh = new double[5];

        /*
            d = z
            ilb,iub,jlb,jub = indici minimo e massimo per le coordinate x e y
            x,y = vettori delle x e delle y
            nc = numero di curve di livello
            z = valori dei livelli per le curve di livello
            vettore di punti delle curve di livello (line)
        */
        public static Vec[] contour(double[][] d , //è la matrice di valori della dimensione della matrice dei punti della kriggin 
                                 int ilb , int iub ,int jlb , int jub ,
                                 double[] x , double[] y , int nc , double[] z)
        {
            int i, j, k, m, im, mc, n;
            double l1, l2;
            double x1 = 0, x2 = 0, y1 = 0, y2 = 0;
            int ip;
            // Corner offsets in the order (i, j), (i+1, j), (i+1, j+1), (i, j+1), so corners 1 to
            // 4 go round the cell.
            int[] ish = new int[] { 0, 1, 1, 0 };
            int[] jsh = new int[] { 0, 0, 1, 1 };
            // Case table indexed by the signs of the triangle vertices im, mc and n, each plus 1.
            // Case 0 means no segment. Cases 1–3 draw along an edge whose two ends both lie on the
            // level. Cases 4–6 run from the vertex on the level to the crossing on the opposite
            // edge. Cases 7–9 join the crossings on two edges whose ends have opposite signs.
            int[,,] im4 = new int[,,] { { { 0, 0, 8 }, { 0, 2, 5 }, { 7, 6, 9 } }, { { 0, 3, 4 }, { 1, 3, 1 }, { 4, 3, 0 } }, { { 9, 6, 7 }, { 5, 2, 0 }, { 8, 0, 0 } } };


            List<Vec> lines = new List<Vec>();

            // Cell (i, j) reads rows i and i+1 and columns j and j+1, so these bounds read indices
            // up to iub - 1 and jub - 1. With ilb = jlb = 0, iub = d.Length and jub = d[0].Length,
            // every point is used. Columns are visited from high j to low.
            for (j = jub - 2; j >= jlb; --j)
            {
                for (i = ilb; i <= iub - 2; ++i)
                {
                    // l1 and l2 are the lowest and highest of the four corners; a level outside
                    // [l1, l2] cannot cross this cell.
                    double minValori = Math.Min(d[i][j], d[i][j + 1]);
                    minValori = Math.Min(minValori, d[i + 1][j]);
                    minValori = Math.Min(minValori, d[i + 1][j + 1]);
                    l1 = minValori;

                    double maxValori = Math.Max(d[i][j], d[i][j + 1]);
                    maxValori = Math.Max(maxValori, d[i + 1][j]);
                    maxValori = Math.Max(maxValori, d[i + 1][j + 1]);
                    l2 = maxValori;


                    //Se il valore massimo non è minore del livello minimo e il valore minimo non è maggiore del livello massimo
                    if (l2 >= z[0] && l1 <= z[nc - 1])
                    { 
                        // The check above treats z[0] and z[nc - 1] as the lowest and highest
                        // levels, so z must be in ascending order; each level is then tested
                        // against the range with both ends included.
                        for (m = 0; m < nc; ++m)
                        {
                            //Se il valore di livello è dentro al range
                            if (z[m] >= l1 && z[m] <= l2)
                            {
                                // Runs from 4 down to 0 because the centre value h[0] is the mean
                                // of h[1]..h[4], which must already hold this cell's values for
                                // this level.
                                for (k = 4; k >= 0; --k)
                                {
                                    if (k > 0)
                                    {
                                        // Corner k uses offset k - 1 from ish and jsh; the sign of
                                        // h tells which side of the level the corner lies on.
                                        h[k] = d[i + ish[k - 1]][j + jsh[k - 1]] - z[m];
                                        xh[k] = x[i + ish[k - 1]];
                                        yh[k] = y[j + jsh[k - 1]];
                                    }
                                    else
                                    {
                                        // The centre takes the mean of the four corners and the
                                        // midpoint coordinates, splitting the cell into four
                                        // triangles that share it.
                                        h[0] = 0.25 * (h[1] + h[2] + h[3] + h[4]);
                                        xh[0] = 0.5 * (x[i] + x[i + 1]);
                                        yh[0] = 0.5 * (y[j] + y[j + 1]);
                                    }

                                    if (h[k] > 0) {
                                        sh[k] = 1;
                                    } else if (h[k] < 0) {
                                        sh[k] = -1;
                                    } else sh[k] = 0;
                                }

                                // Triangle k joins corner k, the centre (index 0) and the next
                                // corner, wrapping from 4 back to 1.
                                for (k = 1; k <= 4; ++k)
                                {
                                    im = k;
                                    mc = 0;
                                    if (k != 4)
                                    {
                                        n = k + 1;
                                    }
                                    else {
                                        n = 1;
                                    }

                                    // Worked cell: corners 1–4 hold 1, 3, 3, 1 and the level is 2,
                                    // so h is -1, +1, +1, -1 and the centre is 0. Triangle 1 has
                                    // signs (-, 0, +), so im4[0,1,2] = 5: a segment from the
                                    // centre to the crossing on edge 1–2. Triangle 3 also gives 5,
                                    // toward edge 3–4, and triangles 2 and 4 give 0. The two
                                    // segments form one straight line through the middle.
                                    ip = im4[sh[im] + 1, sh[mc] + 1, sh[n] + 1];
                                    if (ip != 0)
                                    {
                                        switch (ip)
                                        {
                                            case 1:
                                                x1 = xh[im];
                                                y1 = yh[im];
                                                x2 = xh[mc];
                                                y2 = yh[mc];
                                                break;
                                            case 2:
                                                x1 = xh[mc];
                                                y1 = yh[mc];
                                                x2 = xh[n];
                                                y2 = yh[n];
                                                break;
                                            case 3:
                                                x1 = xh[n];
                                                y1 = yh[n];
                                                x2 = xh[im];
                                                y2 = yh[im];
                                                break;
                                            case 4:
                                                x1 = xh[im];
                                                y1 = yh[im];
                                                x2 = xsect(mc, n);
                                                y2 = ysect(mc, n);
                                                break;
                                            case 5:
                                                x1 = xh[mc];
                                                y1 = yh[mc];
                                                x2 = xsect(n, im);
                                                y2 = ysect(n, im);
                                                break;
                                            case 6:
                                                x1 = xh[n];
                                                y1 = yh[n];
                                                x2 = xsect(im, mc);
                                                y2 = ysect(im, mc);
                                                break;
                                            case 7:
                                                x1 = xsect(im, mc);
                                                y1 = ysect(im, mc);
                                                x2 = xsect(mc, n);
                                                y2 = ysect(mc, n);
                                                break;
                                            case 8:
                                                x1 = xsect(mc, n);
                                                y1 = ysect(mc, n);
                                                x2 = xsect(n, im);
                                                y2 = ysect(n, im);
                                                break;
                                            case 9:
                                                x1 = xsect(n, im);
                                                y1 = ysect(n, im);
                                                x2 = xsect(im, mc);
                                                y2 = ysect(im, mc);
                                                break;
                                            default:
                                                break;
                                        }

                                        // Each segment is stored as two consecutive Vec with z set
                                        // to the level, which is the pairing DrawContourLines
                                        // reads.
                                        Vec vec1 = new Vec(x1 , y1, z[m]);
                                        lines.Add(vec1);
                                        Vec vec2 = new Vec(x2, y2, z[m]);
                                        lines.Add(vec2);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return lines.ToArray();
        }



        /// <summary>
        /// Finds where the level crosses the edge from vertex p1 to p2 by linear interpolation of
        /// h: x = (h2*x1 - h1*x2) / (h2 - h1). Example: h of -1 at x 0 and 3 at x 4 gives 4 / 4 =
        /// 1. The case table only calls it for edges whose ends have opposite signs, so h[p2] -
        /// h[p1] is never zero.
        /// </summary>
        private static double xsect(int p1, int p2)
        {
            return (h[p2] * xh[p1] - h[p1] * xh[p2]) / (h[p2] - h[p1]);
        }
        /// <summary>
        /// Same crossing as xsect, interpolated on the y coordinates.
        /// </summary>
        private static double ysect(int p1, int p2)
        {
            return (h[p2] * yh[p1] - h[p1] * yh[p2]) / (h[p2] - h[p1]);
        }
    }
}
