/*
 * Lists automatic gain states with explicit values, from 0 (Unknown) to 4 (Decreasing).
 */
namespace RalleLin
{
    public enum AutomaticGainStatus {
        Unknown = 0x0,
        Settled = 0x1,
        NotSettled = 0x2,
        Increasing = 0x3,
        Decreasing = 0x4
    }
}
