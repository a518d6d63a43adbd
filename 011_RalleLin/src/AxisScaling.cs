/*
 * Axis scaling choices: Linear as 0 and Log as 1.
 */
namespace RalleLin
{
    public enum AxisScaling
    {
        Linear = 0,
        Log = 1
    }
}
