/*
 * Names two power axis modes: AbsolutePower as 0 and PowerDensity as 1.
 */
namespace RalleLin
{
    public enum AxisPowerMode
    {
        AbsolutePower = 0,
        PowerDensity = 1
    }
}
