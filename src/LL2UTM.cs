/*
 * Converts a geographic position in decimal degrees (longitude X, latitude Y) to UTM easting and
 * northing in metres, plus a zone number. convertToUTM checks the range and then passes the point
 * through sub_ll2utm and plane_for. plane_for turns degrees into arc seconds with west-positive
 * longitude and hands them to TO_UTM. TO_UTM picks the zone from the longitude, takes that zone's
 * central meridian and evaluates the transverse Mercator series on the 20th ellipsoid of its
 * tables. TO_UTM also writes the signed zone into the static field zone, and convertToUTM reads it
 * back once the chain returns.
 */
using System;

namespace FluxRevision
{
    class LL2UTM
    {
        /// <summary>
        /// Signed zone of the last conversion. convertToUTM sets it to 0 so TO_UTM computes it, and
        /// TO_UTM then overwrites it, negative for southern latitudes (for example -23 south of the
        /// equator in zone 23). The parameter named zone in sub_ll2utm hides this field.
        /// </summary>
        static int zone;
        /// <summary>
        /// One-based index into the semi-axis tables of TO_UTM; 20 selects semi-major axis 6378137
        /// and semi-minor axis 6356752.31414.
        /// </summary>
        static int ispher;
        static double xin;
        static double yin; //Entrada do programa	

        //Rotina principal
        public static bool convertToUTM(double X, double Y, out double XRes, out double YRes, out int z)
        {
            // Zone 0 makes TO_UTM derive the zone from the longitude; both fields are reset on
            // every call so a previous result does not feed into this one.
            zone = 0;
            ispher = 20;
            // Out-of-range input returns false with all outputs zero and never reaches the
            // projection; exactly ±90 and ±180 are accepted.
            if (Y > 90 || Y < -90 || X < -180 || X > 180) //Limites de utilização: Latitude: +-90; Longitude +-180
            {
                z = 0;
                XRes = 0;
                YRes = 0;
                return false;
            }

            xin = X;
            yin = Y;

            double xout, yout;
            // A failure from the projection chain (a point more than 0.16 rad from the central
            // meridian) also yields zeros and false.
            if (!sub_ll2utm(xin, yin, zone, ispher, out xout, out yout))
            {
                z = 0;
                XRes = 0;
                YRes = 0;
                return false;
            }
            else
            {
                // zone here is the static field just written by TO_UTM, not the 0 passed in, so
                // its sign tells the hemisphere.
                z = zone;
                XRes = xout;
                YRes = yout;
                return true;
            }
        }

        /// <summary>
        /// Forwards to plane_for with direction 0 and CONV 0, then rounds both results to single
        /// precision. Near a northing of 5,000,000 m that keeps steps of 0.5 m, and above 8,388,608
        /// m (southern northings with their 10,000,000 m offset) steps of 1 m.
        /// </summary>
        static bool sub_ll2utm(double xin, double yin, int zone, int spher, out double xout, out double yout)
        {
            int i = zone;
            int j = spher;
            int k = 0;
            double xout1, yout1, LAT = yin, LON = xin, CONV = 0;
            if (!plane_for(out xout1, out yout1, LAT, LON, CONV, i, k, j))
            {
                xout = 0;
                yout = 0;
                return false;
            }
            else
            {
                yout = (float)yout1;
                xout = (float)xout1;
                return true;
            }

        }

        /// <summary>
        /// For IDIR 0, multiplies latitude and longitude by 3600 to get arc seconds and negates the
        /// longitude, so west is positive as TO_UTM expects; 10°E becomes -36000. Any other IDIR
        /// zeroes the inputs and leaves X and Y at 0 even when TO_UTM succeeds.
        /// </summary>
        static bool plane_for(out double X, out double Y, double FLAT, double FLON, double CONV, int KKZONE, int IDIR, int ISPHER)
        {
            double A = 3600;
            int IZ = KKZONE;
            if (IDIR == 0)
            {
                FLAT = FLAT * A;
                FLON = FLON * A;
                FLON = -FLON;
                //Converte em segundos
            }
            else
            {
                FLAT = 0;
                FLON = 0;
            }
            X = 0;
            Y = 0;
            //X, Y são passadas por referência
            double LAT = X;
            double LON = Y;
            // LAT receives TO_UTM's easting and LON its northing despite their names; they are
            // copied to X and Y only for IDIR 0.
            if (!TO_UTM(out LAT, out LON, FLAT, FLON, CONV, IZ, IDIR, ISPHER))
            {
                return false;
            }
            else
            {
                if (IDIR == 0)
                {
                    X = LAT;
                    Y = LON;
                }
                return true;
            }
        }

        /// <summary>
        /// Forward projection from arc seconds: SLAT is latitude, SLON west-positive longitude, and
        /// IIZONE 0 asks for automatic zone selection. ISPHER (1 to 20) picks the ellipsoid. X
        /// receives easting and Y northing in metres.
        /// </summary>
        static bool TO_UTM(out double X, out double Y, double SLAT, double SLON, double CONV, int IIZONE, int IDIR, int ISPHER)
        {
            X = 0;
            Y = 0;
            // Semi-major axes in metres, paired by index with BR; an ISPHER outside 1 to 20 makes
            // the lookup throw IndexOutOfRangeException.
            double[] AR = new double[] { 6378206.4, 
			                                 6378249.145,
			                                 6377397.155,
			                                 6378157.5,
			                                 6378388,
			                                 6378135,
			                                 6377276.3452,
			                                 6378145,
			                                 6378137,
			                                 6377563.396,
			                                 6377304.063,
			                                 6377341.89 ,
			                                 6376896,
			                                 6378155,
			                                 6378160,
			                                 6378245,
			                                 6378270,
			                                 6378166,
			                                 6378150,
			                                 6378137
			                               };
            double[] BR = new double[] { 6356583.8,
                                            6356514.86955,
		                                    6356078.96284,
		                                    6356772.2,
		                                    6356911.94613,
		                                    6356750.519915,
		                                    6356075.4133,
		                                    6356759.769356,
		                                    6356752.31414,
		                                    6356256.91,
		                                    6356103.039,
		                                    6356036.143,
		                                    6355834.8467,
		                                    6356773.3205,
		                                    6356774.719,
		                                    6356863.0188,
		                                    6356794.343479,
		                                    6356784.283666,
		                                    6356768.337303,
		                                    6356752.31414
                                    };
            double XL = 0d, YL = 0d;
            int ILON, IZN;
            double XC, EPS, AA, BB, EC, EPS2, GG, PRDIF, ZEROA;
            double HARC = 0d;
            double ARG, ARGV, SINVX, COSVX, CK, EN, FNPR, TANL2, ARCM;
            double ANW;
            // 0.9996 is the UTM scale factor on the central meridian. EPS is arc seconds per
            // radian (180·3600/π), used to turn SLAT and SLON into radians.
            XC = 0.9996;
            EPS = 206264.8062470964;
            AA = AR[ISPHER - 1];
            BB = BR[ISPHER - 1];
            // EC is the first eccentricity squared, (a²−b²)/a².
            EC = ((AA * AA) - (BB * BB)) / (AA * AA);
            IZN = IIZONE;
            if (IZN == 0)
            {
                if (IDIR != 0)
                {
                    X = 0;
                    Y = 0;
                    return false;
                }
                // 21600 arc seconds is 6 degrees, and the cast truncates toward zero. For 10°E
                // (SLON -36000), ILON is -1 and the east branch gives 31-(-1)=32. For 10°W (SLON
                // 36000), ILON is 1 and IZN is 29.
                ILON = (int)(SLON / 21600);
                IZN = 30 - ILON;
                if (SLON < 0) IZN = 31 - ILON;
                // Longitude exactly 180 W or 180 E belongs to zone 1 or 60.
                IZN = System.Math.Min(System.Math.Max(IZN, 1), 60);
            }
            // HARC becomes the zone's central meridian in west-positive arc seconds: zone 29 gives
            // (1·6+3)·3600 = 32400 (9°W), and zone 32 gives (2·6−3)·(−3600) = −32400 (9°E).
            if (System.Math.Abs(IZN) <= 30)
            {
                ZEROA = 30 - System.Math.Abs(IZN);
                HARC = (ZEROA * 6 + 3) * 3600;
            }
            else if (System.Math.Abs(IZN) > 30)
            {
                ZEROA = System.Math.Abs(IZN) - 30;
                HARC = (ZEROA * 6 - 3) * (-3600);
            }
            // Southern latitudes make the zone negative; IIZONE, and through it the static zone
            // field, take that signed value.
            if (IDIR == 0 && SLAT < 0) IZN = -System.Math.Abs(IZN);
            if (IDIR == 0 && IZN < 0) SLAT = -System.Math.Abs(SLAT);
            if (IIZONE == 0) IIZONE = IZN;
            if ((SLAT < 0) && (IIZONE > 0)) IIZONE = -IIZONE;
            zone = IIZONE;
            // ARG is latitude in radians; ARGV is the longitude offset from the central meridian
            // in radians, positive to the east because SLON is west-positive.
            ARG = SLAT / EPS;
            ARGV = -(SLON - HARC) / EPS;
            // EPS2 is the second eccentricity squared and GG the prime-vertical radius of
            // curvature. TANL2 is tan² of latitude, ANW is EPS2·cos² of latitude, and SINVX is the
            // offset times cos latitude, the variable the series below are expanded in.
            EPS2 = EC / (1 - EC);
            GG = AA / Math.Sqrt(1.0 - (EC) * Math.Sin(ARG) * Math.Sin(ARG));
            TANL2 = Math.Tan(ARG) * Math.Tan(ARG);
            ANW = EPS2 * Math.Cos(ARG) * Math.Cos(ARG);
            SINVX = ARGV * Math.Cos(ARG);
            CK = Math.Sin(2 * ARG);
            EN = Math.Sin(4 * ARG);
            FNPR = Math.Sin(6 * ARG);
            // COSVX, PRDIF, ZEROA and HARC are reused as the four coefficients of the meridian arc
            // series, so ZEROA and HARC no longer hold their zone values; ARCM is the resulting
            // arc length from the equator.
            COSVX = 1 - (EC / 4) - 3 * EC * EC / 64 - 5 * EC * EC * EC / 256;
            PRDIF = 3 * EC / 8 + 3 * EC * EC / 32 + 45 * EC * EC * EC / 1024;
            ZEROA = 15 * EC * EC / 256 + 45 * EC * EC * EC / 1024;
            HARC = 35 * EC * EC * EC / 3072;
            ARCM = AA * ((COSVX) * ARG - (PRDIF) * CK + (ZEROA) * EN - (HARC) * FNPR);
            // Easting is the series up to the fifth power of SINVX, scaled by 0.9996, plus 500000
            // m so the central meridian reads 500000.
            XL = XC * GG * (SINVX + (1 - TANL2 + ANW) * SINVX * SINVX * SINVX / 6 +
                   (5 - 18 * TANL2 + TANL2 * TANL2 + 72 * ANW - 58 * EPS2) * SINVX * SINVX * SINVX * SINVX * SINVX / 120);
            XL = XL + 500000;
            // Northing is the meridian arc plus the series up to the sixth power, then scaled by
            // the same factor.
            YL = ARCM + GG * Math.Tan(ARG) * (SINVX * SINVX / 2 + (5 - TANL2 + 9 * ANW + 4 * ANW * ANW) * SINVX * SINVX * SINVX * SINVX / 24 +
                                   (61 - 58 * TANL2 + TANL2 * TANL2 + 600 * ANW - 330 * EPS2) * SINVX * SINVX * SINVX * SINVX * SINVX * SINVX / 720);
            YL = XC * YL;
            // Southern points get the 10,000,000 m false northing so their values stay positive.
            if (IZN < 0 || SLAT < 0) YL = YL + 10000000;
            // Offsets beyond 0.16 rad (about 9.2°) from the central meridian are rejected with
            // zeros and false; the test runs after the series has been evaluated.
            if (Math.Abs(ARGV) > 0.16)
            {
                X = 0;
                Y = 0;
                return false;
            }
            // Only the forward direction writes results; otherwise X and Y stay 0.
            if (IDIR == 0)
            {
                X = XL;
                Y = YL;
            }
            CONV = SINVX * (Math.Sin(ARG) + SINVX * SINVX * 0.0000000000019587 * Math.Sin(ARG) * Math.Cos(ARG * ARG));
            CONV *= EPS;
            return true;
        }
    }

}
