using UnityEngine;

namespace valriren
{
    public static class UtilMath
    {
        /// <summary>
        /// The foot of the perpendicular from point to the line through a and b. t gives where it
        /// lies: 0 at a, 1 at b, below 0 before a and above 1 beyond b. When a and b are the same
        /// point, that point, with t 0.
        /// </summary>
        public static Vector3 point2Line(Vector3 point, Vector3 a, Vector3 b, out float t)
        {
            Vector3 ab = b - a;
            float lengthSqr = ab.sqrMagnitude;
            if (lengthSqr == 0f)
            {
                t = 0f;
                return a;
            }
            t = Vector3.Dot(point - a, ab) / lengthSqr;
            return a + ab * t;
        }

        /// <summary>
        /// The hypotenuse of a right triangle with legs a and b.
        /// </summary>
        public static float Pythagorean(float a, float b)
        {
            return Mathf.Sqrt(a * a + b * b);
        }
    }
}
