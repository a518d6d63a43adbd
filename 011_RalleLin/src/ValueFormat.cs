/*
 * Value formats; None is 2, so a default value means MinMax.
 */
namespace RalleLin
{
    public enum ValueFormat
    {
        MinMax = 0,
        Array = 1,
        None = 2
    }
}
