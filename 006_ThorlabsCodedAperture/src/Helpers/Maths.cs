/*
 * Computes sqrt(a^2 + b^2) by scaling with the larger magnitude.
 */
using System;

namespace Thorlabs.CodedAperture.Helpers
{
    internal class Maths
    {
        public static double Hypot(double a, double b) // sqrt(a^2 + b^2) without under/overflow
        {
            double r;
            // Dividing by the larger magnitude keeps r*r at most 1. For a=3 and b=4, r=0.75 and
            // the result is 4*sqrt(1.5625)=5.
            if (Math.Abs(a) > Math.Abs(b))
            {
                r = b / a;
                r = Math.Abs(a) * Math.Sqrt(1 + r * r);
            }
            else if (b != 0)
            {
                r = a / b;
                r = Math.Abs(b) * Math.Sqrt(1 + r * r);
            }
            else
            {
                r = 0.0;
            }

            return r;
        }
    }
}
