/*
 * Device health levels, from NotSet at 0 to ErrorCanContinue at 4.
 */
namespace RalleLin
{
    public enum DeviceHealthLevel
    {
        NotSet = 0,
        Good = 1,
        Warning = 2,
        Error = 3, 
        ErrorCanContinue = 4
    }
}
