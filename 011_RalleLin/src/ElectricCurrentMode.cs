/*
 * Electric current modes: AC as 0 and DC as 1.
 */
namespace RalleLin
{
    public enum ElectricCurrentMode
    {
        AC = 0,
        DC = 1,
    }
}
