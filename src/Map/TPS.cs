/*
 * Interpolates scattered (x, y, z) points onto a grid using a radial basis r² ln r plus an affine
 * term a + b·x + c·y. calc_tps builds an (n+3)-square linear system, solves it with LUSolve, and
 * on success writes the fitted value into the z of each grid node in place. Distances use x and y
 * only. prod and trans are general matrix helpers that calc_tps does not call.
 */
using System;

namespace FluxRevision.Map
{
    class TPS
    {
        static double regularization = .001;

        /// <summary>
        /// r² ln r tends to 0 as r does, so r = 0 returns 0 rather than 0 times negative infinity,
        /// which would be NaN. Example: r = e gives e² ≈ 7.39.
        /// </summary>
        static double tps_base_func( double r )
        {
            if ( r == 0 )
                return 0.0;
            else
            {
                double t1 = r * r;
                double t2 = System.Math.Log( r, Math.E );

                return t1 * t2;
            }
        }

        public static Vec[,] calc_tps( Vec[] control_points, Vec[,] matrix )
        {
            // Fewer than three points cannot fix the three affine coefficients, so the grid is
            // returned untouched.
            if ( control_points.Length < 3 )
                return matrix;

            int n = control_points.Length;

            // L is laid out as [[K, P], [Pᵀ, 0]]. K holds the basis values between points and P
            // the rows (1, x, y). Y holds the z values followed by three zeros.
            double[,] L = new double[n + 3, n + 3];
            double[,] Y = new double[n + 3, 1];
            double[,] K = new double[n, n];
            double meanDistance = 0;

            for ( int i = 0; i < n; i++ )
            {
                for ( int j = i + 1; j < n; j++ )
                {
                    Vec PL_i = new Vec( control_points[i] );
                    Vec PL_j = new Vec( control_points[j] );
                    // z is zeroed on copies, so distances are planar and the input points stay
                    // unchanged.
                    PL_i.z = PL_j.z = 0;
                    double r = PL_i.meno( PL_j ).len();

                    K[j, i] = K[i, j] = L[i, j] = L[j, i] = tps_base_func( r );
                    meanDistance += r * 2;
                }
            }

            // Each unordered pair was added twice, so this is the mean over all n² ordered pairs,
            // including the zero diagonal. Example: three points at distances 3, 4, 5 give 24 / 9
            // ≈ 2.67, and a diagonal of 0.001 · 2.67² ≈ 0.0071.
            meanDistance /= (n * n);

            for ( int i = 0; i < n; i++ )
            {
                K[i, i] = L[i, i] = regularization * (meanDistance * meanDistance);
                L[i, n] = 1;
                L[i, n + 1] = control_points[i].x;
                L[i, n + 2] = control_points[i].y;
                L[n, i] = 1;
                L[n + 1, i] = control_points[i].x;
                L[n + 2, i] = control_points[i].y;
            }

            for ( int i = n; i < n + 3; i++ )
                for ( int j = n; j < n + 3; j++ )
                    L[i, j] = 0;

            for ( int i = 0; i < n; i++ )
                Y[i, 0] = control_points[i].z;

            Y[n, 0] = Y[n + 1, 0] = Y[n + 2, 0] = 0;

            int[] piv = new int[Y.GetLength( 0 )];

            L = LUSolve.LU_Decompose( L, ref piv );

            // On success, Y holds the n weights followed by the affine coefficients. A nonzero
            // code prints a message and returns the grid unchanged.
            int m = LUSolve.LUrisoluzione( ref L, ref Y, ref piv );
            if ( m != 0 )
            {
                Console.WriteLine( "errore risoluzione sistema" );
                return matrix;
            }

            for ( int i = 0; i < matrix.GetLength( 0 ); i++ )
            {
                for ( int j = 0; j < matrix.GetLength( 1 ); j++ )
                {
                    // The affine part comes first, then each point's weight times the basis value
                    // of its planar distance to the node.
                    double nv = (Y[n, 0]) + (Y[n + 1, 0] * (matrix[i, j].x)) + (Y[n + 2, 0] * matrix[i, j].y);
                    Vec pi = new Vec( matrix[i, j].x, matrix[i, j].y, 0 );

                    for ( int k = 0; k < n; k++ )
                    {
                        Vec pk = new Vec( control_points[k] );
                        pk.z = 0;

                        nv += (Y[k, 0] * tps_base_func( pk.meno( pi ).len() ));
                    }

                    matrix[i, j].z = nv;
                }
            }

            return matrix;
        }

        /// <summary>
        /// Plain triple-loop product that assumes a's column count equals b's row count.
        /// </summary>
        public static double[,] prod( double[,] a, double[,] b )
        {
            int mrows = a.GetLength( 0 );
            int ncols = b.GetLength( 1 );

            double[,] ret = new double[mrows,ncols];
            for ( int i = 0; i < mrows; i++ )
            {
                for ( int j = 0; j < ncols; j++ )
                {
                    for ( int k = 0; k < a.GetLength( 1 ); k++ )
                        ret[i, j] += a[i, k] * b[k, j];
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns a new transposed array and leaves the input as it is.
        /// </summary>
        public static double[,] trans( double[,] a )
        {
            double[,] r = new double[a.GetLength( 1 ), a.GetLength( 0 )];

            for ( int i = 0; i < a.GetLength( 0 ); i++ )
                for ( int j = 0; j < a.GetLength( 1 ); j++ )
                    r[j, i] = a[i, j];

            return r;
        }
    }
}
