// Stand-in for A* Pathfinding's Int3: an integer position in thousandths of a world unit.
using UnityEngine;

namespace Pathfinding
{
    public struct Int3
    {
        public const int Precision = 1000;
        public const float FloatPrecision = 1000f;
        public const float PrecisionFactor = 0.001f;

        public int x;
        public int y;
        public int z;

        public Int3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Int3(Vector3 position)
        {
            x = (int)System.Math.Round(position.x * FloatPrecision);
            y = (int)System.Math.Round(position.y * FloatPrecision);
            z = (int)System.Math.Round(position.z * FloatPrecision);
        }

        public static Int3 zero
        {
            get { return new Int3(); }
        }

        public static explicit operator Int3(Vector3 position)
        {
            return new Int3(position);
        }

        public static implicit operator Vector3(Int3 position)
        {
            return new Vector3(position.x * PrecisionFactor, position.y * PrecisionFactor, position.z * PrecisionFactor);
        }

        public static Int3 operator +(Int3 a, Int3 b)
        {
            return new Int3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Int3 operator -(Int3 a, Int3 b)
        {
            return new Int3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static bool operator ==(Int3 a, Int3 b)
        {
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        public static bool operator !=(Int3 a, Int3 b)
        {
            return !(a == b);
        }

        /// <summary>Length in the integer units.</summary>
        public float magnitude
        {
            get { return (float)System.Math.Sqrt((double)x * x + (double)y * y + (double)z * z); }
        }

        /// <summary>Rounded length, the unit of path costs.</summary>
        public int costMagnitude
        {
            get { return (int)System.Math.Round(magnitude); }
        }

        public override bool Equals(object obj)
        {
            return obj is Int3 && this == (Int3)obj;
        }

        public override int GetHashCode()
        {
            return x * 73856093 ^ y * 19349663 ^ z * 83492791;
        }

        public override string ToString()
        {
            return "( " + x + ", " + y + ", " + z + ")";
        }
    }
}
