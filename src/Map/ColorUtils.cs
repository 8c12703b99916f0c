/*
 * Maps an integer scale onto a 1024-entry color table built on first use, giving blue for low
 * values and red for high ones.
 */
using System.Collections.Generic;
using System.Drawing;

namespace FluxRevision.Map
{
    class ColorUtils
    {
        static Color[] RedToBlueColors;

        /// <summary>
        /// Four bands of 256 steps each move one channel at a time, red to yellow to green to cyan
        /// to blue, so index 0 is red and index 1023 is blue.
        /// </summary>
        static void BuildRedToBlueColors()
        {
            List<Color> colors = new List<Color>();

            for (int i = 0; i < 256; i++)
                colors.Add(Color.FromArgb(255, i, 0));

            for (int i = 0; i < 256; i++)
                colors.Add(Color.FromArgb(255 - i, 255, 0));

            for (int i = 0; i < 256; i++)
                colors.Add(Color.FromArgb(0, 255, i));

            for (int i = 0; i < 256; i++)
                colors.Add(Color.FromArgb(0, 255 - i, 255));

            RedToBlueColors = colors.ToArray();
        }

        public static Color GetColorFromBlueToRed(int scale)
        {
            // scale tra 1023 e 0
            if (RedToBlueColors == null)
                BuildRedToBlueColors();

            // Values outside 0..1023 are clamped to the ends. Example: scale 100 reads index 923,
            // the fourth band with i = 155, which is RGB (0, 100, 255).
            if (scale < 0)
                return RedToBlueColors[1023];
            else if (scale > 1023)
                return RedToBlueColors[0];
            else return RedToBlueColors[1023 - scale];
        }
    }
}
