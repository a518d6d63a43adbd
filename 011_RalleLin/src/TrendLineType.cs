/*
 * Trend line models: polynomial, moving average, exponential, logarithmic or power.
 */
namespace RalleLin
{
    public enum TrendLineType
    {
        Polynomial = 0,
        MovingAverage = 1,
        Exponential = 2,
        Logarithmic = 3,
        Power = 4
    }
}
