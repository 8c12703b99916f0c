/*
 * Solves a square linear system in two stages: LU_Decompose factors the matrix in place with
 * partial row pivoting, recording the row order in piv, and LUrisoluzione then applies that order
 * to a one-column right-hand side and runs forward and back substitution. The caller must allocate
 * piv with one entry per row and pass the same array to both calls. The factored matrix holds a
 * unit lower triangle below the diagonal and the upper triangle on and above it.
 */
using System;

namespace FluxRevision.Map
{
    class LUSolve
    {
        /// <summary>
        /// Works column by column on the array passed in, which is modified and returned.
        /// </summary>
        public static double[,] LU_Decompose( double[,] a, ref int[] piv )
        {
            int m = a.GetLength( 0 );
            int n = a.GetLength( 1 );

            int d = 0;

            for ( int i = 0; i < m; i++ )
                piv[i] = i;

            d = 1;

            for ( int i = 0; i < n; i++ )
            {
                double[,] a_i = new double[m, 1];

                for ( int j = 0; j < m; j++ )
                    a_i[j, 0] = a[j, i];

                // Each row subtracts the dot product of its finished L entries with the column's U
                // entries, min(k, i) terms. For k <= i this yields U[k, i]; for k > i it yields
                // L[k, i] times the pivot, which the division further down removes.
                for ( int k = 0; k < m; k++ )
                {
                    int min = k <= i ? k : i;
                    double sum = 0;

                    int ii = 0;
                    int kk = 0;

                    while ( min-- > 0 )
                        sum += a[k, ii++] * a[kk++, i];

                    a[k, i] -= sum;
                }

                // The row with the largest absolute value in column i, from row i down, is swapped
                // up whole, including its L entries from earlier columns, and piv follows the
                // swap.
                int i_max = i;
                double max_norm = Math.Abs( a[i_max, i] );

                for ( int j = i + 1; j < m; j++ )
                {
                    if ( Math.Abs( a[j, i] ) > max_norm )
                    {
                        i_max = j;
                        max_norm = Math.Abs( a[i_max, i] );
                    }
                }

                if ( i_max != i )
                {
                    for ( int j = 0; j < m; j++ )
                    {
                        double tmp = a[i_max, j];
                        a[i_max, j] = a[i, j];
                        a[i, j] = tmp;
                    }

                    int tmp2 = piv[i_max];
                    piv[i_max] = piv[i];
                    piv[i] = tmp2;

                    d = -d;
                }

                // A zero pivot skips the scaling and leaves the column as it is; LUrisoluzione
                // reports this case by returning 1.
                if ( i < m && a[i, i] != 0 )
                {
                    for ( int j = i + 1; j < m; j++ )
                        a[j, i] /= a[i, i];
                }
            }

            return a;
        }

        /// <summary>
        /// Returns 2 when a and b have different row counts, 1 when the diagonal holds a zero, and
        /// 0 on success, with the solution written into column 0 of b.
        /// </summary>
        public static int LUrisoluzione( ref double[,] a, ref double[,] b, ref int[] piv )
        {
            int m = a.GetLength( 0 );
            int n = a.GetLength( 1 );

            if ( a.GetLength( 0 ) != b.GetLength( 0 ) )
                return 2;

            for ( int i = 0; i < n; i++ )
            {
                if ( a[i, i] == 0 )
                    return 1;
            }

            // Reorders b to match the pivoted rows, following piv's cycles in place and rewriting
            // piv as it goes, so piv is consumed. Example: piv = [2, 0, 1] turns [b0, b1, b2] into
            // [b2, b0, b1] and leaves piv = [2, 2, 2].
            for ( int i = 0; i < m; i++ )
            {
                if ( piv[i] != i )
                {
                    double tmp = b[i, 0];
                    double tmp2 = b[piv[i], 0];

                    b[piv[i], 0] = tmp;
                    b[i, 0] = tmp2;

                    for ( int j = i; j < m; j++ )
                    {
                        if ( piv[j] == i )
                        {
                            piv[j] = piv[i];
                            break;
                        }
                    }
                }
            }

            // Forward substitution with the unit lower triangle, so no division is needed here.
            for ( int i = 0; i < n; i++ )
            {
                double ai = b[i, 0];

                for ( int j = i + 1; j < n; j++ )
                {
                    double aij = a[j, i];
                    b[j, 0] -= ai * aij;
                }
            }

            // Back substitution: each entry is divided by its U diagonal, then its contribution is
            // removed from the rows above.
            for ( int i = n - 1; i >= 0; i-- )
            {
                for ( int k = 0; k < b.GetLength( 1 ); k++ )
                    b[i, 0] *= 1.0 / a[i, i];

                double bi = b[i, 0];

                for ( int j = 0; j < i; j++ )
                {
                    double a_ji = a[j, i];
                    b[j, 0] -= bi * a_ji;
                }
            }

            return 0;
        }
    }
}
