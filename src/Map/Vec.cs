/*
 * Mutable three-component vector of doubles used for grid nodes and control points. incr, decr,
 * perug and divug change this instance and return it for chaining. plus, meno, per, div and
 * leftmolt apply the same operations to a copy.
 */
using System;

namespace FluxRevision.Map
{
    public class Vec
    {
        public Vec()
        {
            this.x = this.y = this.z = 0;
        }

        public Vec( double x, double y, double z )
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vec( Vec a )
        {
            this.x = a.x; this.y = a.y; this.z = a.z;
        }

        /// <summary>
        /// Planar distance that ignores z, rounded to float precision.
        /// </summary>
        public double dist( Vec src )
        {
            return (float)System.Math.Sqrt( System.Math.Pow( x - src.x, 2 ) + System.Math.Pow( y - src.y, 2 ) );
        }

        /// <summary>
        /// Squared length with no square root, which is enough for comparisons such as equals.
        /// </summary>
        public double norm()
        {
            return x * x + y * y + z * z;
        }

        /// <summary>
        /// Square root of norm, rounded to float, so differences below single precision are lost.
        /// </summary>
        public double len()
        {
            return (float)System.Math.Sqrt( this.norm() );
        }

        public Vec incr( Vec src )
        {
            this.x += src.x;
            this.y += src.y;
            this.z += src.z;

            return this;
        }

        public Vec plus( Vec src )
        {
            Vec tmp = new Vec( this );

            return tmp.incr( src );
        }

        public Vec decr( Vec src )
        {
            this.x -= src.x;
            this.y -= src.y;
            this.z -= src.z;

            return this;
        }

        public Vec meno( Vec src )
        {
            Vec tmp = new Vec( this );

            return tmp.decr( src );
        }

        public Vec neg()
        {
            return new Vec( -x, -y, -z );
        }

        public Vec perug( float src )
        {
            this.x *= src;
            this.y *= src;
            this.z *= src;

            return this;
        }

        public Vec per( float src )
        {
            Vec tmp = new Vec( this );

            return tmp.perug( src );
        }

        public Vec divug( float src )
        {
            this.x /= src;
            this.y /= src;
            this.z /= src;

            return this;
        }

        public Vec div( float src )
        {
            Vec tmp = new Vec( this );
            return tmp.divug( src );
        }

        /// <summary>
        /// Compares squared distance against 1e-5, so points closer than about 0.0032, z included,
        /// count as equal.
        /// </summary>
        public bool equals( Vec b )
        {
            return meno( b ).norm() < .00001f;
        }

        /* statici */

        public static Vec leftmolt( float src, Vec v )
        {
            Vec tmp = new Vec( v );

            return tmp.perug( src );
        }

        public static double dot( Vec a, Vec b )
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        public static Vec cross( Vec a, Vec b )
        {
            // For (1, 0, 0) and (0, 1, 0) this gives (0, 0, 1).
            return new Vec( a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x );
        }

        /* public data */
        public double x, y, z;
    }


}
