/*
 * Holds a mutable vector; after Normalize has scaled two vectors to length 1 in place, Dot on them
 * returns the cosine of the angle between them.
 */
using System;

namespace AlriLio.Utils.Supermap.Common
{
    /// <summary>
    /// 三维向量，用于计算向量夹角。
    /// </summary>
    public class Vector3D
    {
        private double x;
        private double y;
        private double z;

        public Vector3D(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// 单位化：把向量长度缩放为1
        /// </summary>
        public void Normalize()
        {
            // For (0, 0, 0) the length is 0, so every component becomes NaN (0/0).
            double length = Math.Sqrt(x * x + y * y + z * z);
            x /= length;
            y /= length;
            z /= length;
        }

        /// <summary>
        /// 点积
        /// </summary>
        public double Dot(Vector3D other)
        {
            return x * other.x + y * other.y + z * other.z;
        }
    }
}
