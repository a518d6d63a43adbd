/*
 * Contract for turning one double value into another.
 */
using System;

namespace GraphAxes
{
    public interface IConverter
    {
        double Converter(double convert);
    }
}
