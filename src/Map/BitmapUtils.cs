/*
 * Turns a grid of interpolated points into a colour map image and frames it for display. It also
 * draws contour segments and point markers in the same data-to-pixel frame. CreateBitmap colours
 * one pixel per grid node by scaling its z into a 0–1023 index. AddLegendAndMargins then adds a
 * white left strip, a colour legend on the right, a white top strip and an x-axis strip below,
 * joining the pieces with the two concatenation helpers. CalculateBitmapDimension picks a map size
 * whose longer side is 400 pixels, and Calibrate is the shared linear mapping used for both pixels
 * and colour indices.
 */
using System;
using System.Drawing;

namespace FluxRevision.Map
{
    class BitmapUtils
    {
        /// <summary>
        /// Pixel count given to the longer side of the map by CalculateBitmapDimension; the shorter
        /// side is scaled in proportion.
        /// </summary>
        private static int NUM_PIXEL_LATO_LUNGO_BITMAP = 400;
        /// <summary>
        /// Width of the white strip added left of the map; the x-axis ticks start at this column so
        /// they sit under the map's first pixel column.
        /// </summary>
        private static int LEFT_MARGIN = 50;
        /// <summary>
        /// Width of the legend strip added right of the map; the x-axis subtracts it to find where
        /// the map ends.
        /// </summary>
        private static int RIGHT_MARGIN = 130;

        /// <summary>
        /// Node [i, j] becomes pixel (i, j), so the bitmap is GetLength(0) wide and GetLength(1)
        /// tall; minZ and maxZ fix the colour scale, and z outside that range gives indices outside
        /// 0–1023.
        /// </summary>
        public static Bitmap CreateBitmap(Vec[,] matrix, double minZ, double maxZ)
        {
            Bitmap bmp = new Bitmap(matrix.GetLength(0), matrix.GetLength(1));
            for (int i = 0; i < matrix.GetLength(0); i++)
                for (int j = 0; j < matrix.GetLength(1); j++)
                {
                    Color c = ColorUtils.GetColorFromBlueToRed(ScaleZValue(minZ, maxZ, matrix[i, j].z));
                    bmp.SetPixel(i, j, c);
                }

            return bmp;
        }

        /// <summary>
        /// Maps value so minZ becomes 0 and maxZ becomes 1023, then rounds: a fraction above 0.5
        /// rounds up, exactly 0.5 rounds down. Example: minZ 0, maxZ 10, value 5 gives 511.5,
        /// returned as 511; value 5.01 gives 512.52, returned as 513.
        /// </summary>
        private static int ScaleZValue(double minZ, double maxZ, double value)
        {
            double output = Calibrate(value, 0, 1023, minZ, maxZ);
            if (output % 1 > 0.5)
                return (int)(output + 1);
            else return (int)output;
        }

        /// <summary>
        /// Builds the picture in four joins (left strip, legend, top strip, axis), in that order,
        /// because each later piece sizes itself from the result before it. For a 400×200 map the
        /// result is 580×285: width 50+400+130, height max(200,225)+20+40.
        /// </summary>
        public static Bitmap AddLegendAndMargins(Bitmap splineBitmap, double minX, double maxX, double minY, double maxY, double minZ, double maxZ)
        {

            // Filled pixel by pixel because a new Bitmap starts out transparent, not white.
            Bitmap bmpLeft = new Bitmap(LEFT_MARGIN, splineBitmap.Height);
            for (int i = 0; i < bmpLeft.Width; i++)
                for (int j = 0; j < bmpLeft.Height; j++)
                    bmpLeft.SetPixel(i, j, Color.White);
            splineBitmap = BitmapUtils.ConcatHorizontallyBitmaps(bmpLeft, splineBitmap);

            // The legend can be taller than the map (at least 225 rows); the horizontal join pads
            // below the map with white.
            Bitmap bmpLegend = CreateLegendBitmap(splineBitmap.Height, minZ, maxZ);
            splineBitmap = BitmapUtils.ConcatHorizontallyBitmaps(splineBitmap, bmpLegend);


            // bmpLeft is reused for a 20-row white strip as wide as everything joined so far.
            bmpLeft = new Bitmap(splineBitmap.Width, 20);
            for (int i = 0; i < bmpLeft.Width; i++)
                for (int j = 0; j < bmpLeft.Height; j++)
                    bmpLeft.SetPixel(i, j, Color.White);
            splineBitmap = BitmapUtils.ConcatVerticallyBitmaps(bmpLeft, splineBitmap);

            // Built last so its width includes both margins, which CreateLongitudeBitmap subtracts
            // to recover the map width.
            Bitmap bmpLongitude = CreateLongitudeBitmap(splineBitmap.Width, minX, maxX);
            splineBitmap = BitmapUtils.ConcatVerticallyBitmaps(splineBitmap, bmpLongitude);

            return splineBitmap;
        }

        /// <summary>
        /// Draws five ticks with labels for minX, the three quarter points and maxX under the map.
        /// Example: w 580 gives plotWidth 400 and ticks at x 50, 150, 250, 350, 450; minX 10 and
        /// maxX 14 label them 10 to 14. The step plotWidth / 4 is integer division, so a width of
        /// 401 still steps by 100.
        /// </summary>
        private static Bitmap CreateLongitudeBitmap(int w, double minX, double maxX)
        {
            Pen p1 = new Pen(Color.Black);
            Font font = new Font("", 8);

            Bitmap bmp = new Bitmap(w, 40);
            int plotWidth = w - LEFT_MARGIN - RIGHT_MARGIN;
            Graphics g = Graphics.FromImage(bmp);
            g.FillRectangle(Brushes.White, 0, 0, bmp.Width, bmp.Height);

            int xsize = LEFT_MARGIN;
            double val = minX;
            for (int i = 0; i < 5; i++)
            {
                // Up to five decimals with trailing zeros dropped; the label is centred on its
                // tick by subtracting half its measured width.
                string inum = string.Format("{0:0.#####}", val);
                SizeF sizeInum = g.MeasureString(inum, font);
                g.DrawLine(p1, xsize, 0, xsize, 5);
                g.DrawString(inum, font, Brushes.Black, xsize - (int)sizeInum.Width / 2, 7);

                xsize += plotWidth / 4;
                // Uses the absolute span, so the labels never decrease from minX even when maxX is
                // the smaller value.
                val += System.Math.Abs(maxX - minX) / 4;
            }
            // Baseline from the first tick to the last map column, w - RIGHT_MARGIN - 1.
            g.DrawLine(p1, LEFT_MARGIN, 0, w - RIGHT_MARGIN - 1, 0);
            g.Dispose();
            font.Dispose();
            p1.Dispose();

            return bmp;
        }

        private static Bitmap CreateLatitudeBitmap(int h, double minY, double maxY)
        {
            Pen p1 = new Pen(Color.Black);
            Font font = new Font("", 8);

            Bitmap bmp = new Bitmap(LEFT_MARGIN, h);
            Graphics g = Graphics.FromImage(bmp);

            return bmp;
        }

        /// <summary>
        /// Draws a 200-row colour bar between x 20 and 50, with its bottom row at h - 20, plus five
        /// ticks and labels. Each label is drawn 5 rows above its tick row so it sits roughly level
        /// with the tick.
        /// </summary>
        private static Bitmap CreateLegendBitmap(int h, double minZ, double maxZ)
        {
            Pen p1 = new Pen(Color.Black);
            Font font = new Font("", 8);

            // The bar and its top label need 225 rows, so a lower map gets a taller legend.
            h = Math.Max(h, 225);
            Bitmap bmp = new Bitmap(RIGHT_MARGIN, h);
            Graphics g = Graphics.FromImage(bmp);
            g.FillRectangle(Brushes.White, 0, 0, bmp.Width, bmp.Height);
            for (int i = 0; i < 200; i++)
            {
                // Spreads the 200 rows over the 0–1023 colour range: row 0 gets index 0, row 199
                // gets 1023, and row 100 gets 514 (100*1023/199 = 514.07, truncated).
                int val = (int)Calibrate(i, 0, 1023, 0, 199);
                Color c = ColorUtils.GetColorFromBlueToRed(val);
                Pen pen = new Pen(c);

                // Row i is drawn at y = h - 20 - i, so the bar rises from the lowest value at the
                // bottom.
                g.DrawLine(pen, 20, h - 20 - i, 50, h - 20 - i);
                pen.Dispose();

                // The bottom and top ticks cross the whole bar out to x 55. The three inner ticks
                // at rows 49, 99 and 149 are short stubs from 50 to 55, labelled with the quarter,
                // half and three-quarter values of the z range.
                if (i == 0)
                {
                    string inum = string.Format("{0:0.###}", minZ);
                    g.DrawLine(p1, 20, h - 20 - i, 55, h - 20 - i);
                    g.DrawString(inum, font, Brushes.Black, 60, h - 25 - i);
                }
                if (i == 49)
                {
                    string inum = string.Format("{0:0.###}", minZ + (maxZ - minZ) / 4);
                    g.DrawLine(p1, 50, h - 20 - i, 55, h - 20 - i);
                    g.DrawString(inum, font, Brushes.Black, 60, h - 25 - i);
                }
                if (i == 99)
                {
                    string inum = string.Format("{0:0.###}", (maxZ + minZ) / 2);
                    g.DrawLine(p1, 50, h - 20 - i, 55, h - 20 - i);
                    g.DrawString(inum, font, Brushes.Black, 60, h - 25 - i);
                }
                if (i == 149)
                {
                    string inum = string.Format("{0:0.###}", minZ + (maxZ - minZ) * 3 / 4);
                    g.DrawLine(p1, 50, h - 20 - i, 55, h - 20 - i);
                    g.DrawString(inum, font, Brushes.Black, 60, h - 25 - i);
                }
                if (i == 199)
                {
                    string inum = string.Format("{0:0.###}", maxZ);
                    g.DrawLine(p1, 20, h - 20 - i, 55, h - 20 - i);
                    g.DrawString(inum, font, Brushes.Black, 60, h - 25 - i);
                }
            }
            // Side borders of the bar, from row h - 20 up to h - 219, which is the row of i = 199.
            g.DrawLine(p1, 20, h - 20, 20, h - (200 + 19));
            g.DrawLine(p1, 50, h - 20, 50, h - (200 + 19));
            g.Dispose();
            font.Dispose();
            p1.Dispose();

            return bmp;
        }
        /// <summary>
        /// The result is as tall as the taller input; any area below the shorter one is white.
        /// </summary>
        public static Bitmap ConcatHorizontallyBitmaps(Bitmap bmp1, Bitmap bmp2)
        {
            //specify the width of the final image
            int outputImageWidth = bmp1.Width + bmp2.Width;
            //specify the height of the final image
            int outputImageHeight = Math.Max(bmp1.Height, bmp2.Height);
            //create a bitmap to hold the combined image
            Bitmap outputImage;
            outputImage = new Bitmap(outputImageWidth, outputImageHeight);

            //get a graphics object from the image so we can draw on it
            Graphics grfx = Graphics.FromImage(outputImage);

            //draw images to the output image
            grfx.Clear(Color.White);
            grfx.DrawImage(bmp1, 0, 0, bmp1.Width, bmp1.Height);
            grfx.DrawImage(bmp2, bmp1.Width, 0);
            grfx.Dispose();

            return outputImage;
        }
        /// <summary>
        /// Stacks bmp2 under bmp1. Unlike the horizontal version no Clear is done, so where the
        /// widths differ the uncovered area keeps the new bitmap's initial pixels.
        /// AddLegendAndMargins only stacks pieces of equal width.
        /// </summary>
        public static Bitmap ConcatVerticallyBitmaps(Bitmap bmp1, Bitmap bmp2)
        {
            //specify the width of the final image
            int outputImageWidth = Math.Max(bmp1.Width, bmp2.Width);
            //specify the height of the final image
            int outputImageHeight = bmp1.Height + bmp2.Height;
            //create a bitmap to hold the combined image
            Bitmap outputImage;
            outputImage = new Bitmap(outputImageWidth, outputImageHeight);

            //get a graphics object from the image so we can draw on it
            Graphics grfx = Graphics.FromImage(outputImage);

            //draw images to the output image
            grfx.DrawImage(bmp1, 0, 0, bmp1.Width, bmp1.Height);
            grfx.DrawImage(bmp2, 0, bmp1.Height);
            grfx.Dispose();

            return outputImage;
        }

        /// <summary>
        /// Keeps the data's aspect ratio with the longer side at NUM_PIXEL_LATO_LUNGO_BITMAP pixels
        /// and truncates the shorter side. Example: an x span of 2 and a y span of 1 give 400×200;
        /// spans of 3 and 7 give 171×400 (400*3/7 = 171.4).
        /// </summary>
        public static Size CalculateBitmapDimension(double minX, double maxX, double minY, double maxY)
        {
            int width, height;

            double xSize = Math.Abs(maxX - minX);
            double ySize = Math.Abs(maxY - minY);

            // Equal spans take this branch and give a square; a zero y span with a nonzero x span
            // gives height 0.
            if (xSize >= ySize)
            {
                width = NUM_PIXEL_LATO_LUNGO_BITMAP;
                height = (int)(width * ySize / xSize);
            }
            else
            {
                height = NUM_PIXEL_LATO_LUNGO_BITMAP;
                width = (int)(height * xSize / ySize);
            }
            return new Size(width, height);

        }

        /// <summary>
        /// Draws a 10-pixel X marker at (x, y) in data units. It uses the same minX..maxX and
        /// minY..maxY to pixel mapping as DrawContourLines, so on bitmaps of the same size the
        /// markers line up with the contours.
        /// </summary>
        public static void AddPointToBitmap(double x, double y, Bitmap bmp, double minX, double maxX, double minY, double maxY)
        {
            Pen pen = new Pen(Color.Black, 1);
            Graphics g = Graphics.FromImage(bmp);

            // minX maps to column 0 and maxX to column Width; likewise minY maps to row 0 at the
            // top and maxY to row Height.
            x = Calibrate(x, 0, bmp.Width, minX, maxX);
            y = Calibrate(y, 0, bmp.Height, minY, maxY);

            int w = 10;
            int h = 10;
            // The two diagonals, from (x-5, y+5) to (x+5, y-5) and from (x-5, y-5) to (x+5, y+5),
            // form the X.
            Point p1 = new Point((int)(x - w / 2), (int)(y + h / 2));
            Point p2 = new Point((int)(x + w / 2), (int)(y - h / 2));
            g.DrawLine(pen, p1, p2);
            p1 = new Point((int)(x - w / 2), (int)(y - h / 2));
            p2 = new Point((int)(x + w / 2), (int)(y + h / 2));
            g.DrawLine(pen, p1, p2);
        }

        /// <summary>
        /// Linear map that sends x1 to y1 and x2 to y2; the y and x parameter names run opposite to
        /// the usual order. Example: Calibrate(5, 0, 400, 0, 10) = 200. If x1 equals x2 the slope
        /// is infinite or NaN.
        /// </summary>
        private static double Calibrate(double value, double y1, double y2, double x1, double x2)
        {
            //linear interpolation (calibration)

            double slope = (y1 - y2) / (x1 - x2);	// calculate gradient
            double intercept = y2 - (slope * x2);	// calculate intercept

            double output = (value * slope) + intercept;	// calculate corrected value
            return output;
        }

        /// <summary>
        /// Consecutive pairs in lines are the segment endpoints produced by ContourLines.contour; a
        /// segment is drawn only when both ends share the same level and differ in both x and y.
        /// A copy is left in the temporary folder.
        /// </summary>
        public static Bitmap DrawContourLines(Vec[] lines, int w, int h, double minX, double maxX, double minY, double maxY)
        {
            Bitmap bmp = new Bitmap(w, h);
            Graphics g = Graphics.FromImage(bmp);
            Pen pen = new Pen(Color.Black);

            // Stepping by 2 reads the array as segment pairs; the Length - 1 bound skips an odd
            // final element that has no partner.
            for (int i = 0; i < lines.Length - 1; i += 2)
            {
                // Requiring different x and different y also drops segments that are exactly
                // horizontal or vertical.
                if (lines[i].x != lines[i + 1].x && lines[i].y != lines[i + 1].y && lines[i].z == lines[i + 1].z)
                {
                    Point p1 = new Point((int)Calibrate(lines[i].x, 0, bmp.Width, minX, maxX), (int)Calibrate(lines[i].y, 0, bmp.Height, minY, maxY));
                    Point p2 = new Point((int)Calibrate(lines[i + 1].x, 0, bmp.Width, minX, maxX), (int)Calibrate(lines[i + 1].y, 0, bmp.Height, minY, maxY));
                    g.DrawLine(pen, p1, p2);
                }
            }
            // Written as cont.bmp in the temp folder, replacing any earlier file; the returned
            // bitmap stays open for the caller.
            bmp.Save(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "cont.bmp"));
            return bmp;
        }
    }
}
