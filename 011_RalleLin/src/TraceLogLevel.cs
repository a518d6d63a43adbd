/*
 * Log severity levels, rising from Information at 0 to Error at 2.
 */
namespace RalleLin
{
    public enum TraceLogLevel
    {
        Information = 0,
        Warning = 1,
        Error = 2
    }
}
