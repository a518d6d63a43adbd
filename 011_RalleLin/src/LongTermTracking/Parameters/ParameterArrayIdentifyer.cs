/*
 * Holds the name of a length parameter and a maximum parameter number.
 */
namespace RalleLin.LongTermTracking.Parameters
{
    public interface ParameterArrayIdentifyer
    {
        string lengthParameterName { get; set; }
        uint MaxParamNum { get; set; }
    }
}
