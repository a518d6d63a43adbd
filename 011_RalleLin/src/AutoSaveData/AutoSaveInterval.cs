/*
 * Kinds of automatic save interval: none, by elapsed time, or by number of updates.
 */
namespace RalleLin.AutoSaveData
{
    public enum AutoSaveInterval
    {
        None = 0,
        Time = 1,
        Updates = 2,
    }
}
