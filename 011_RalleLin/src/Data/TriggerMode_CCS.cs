/*
 * Two trigger modes: software at 0, which is the default value, and external at 1.
 */
namespace RalleLin.Data
{
    public enum TriggerMode_CCS
    {
        Software = 0,
        External = 1,
    }
}
