/*
 * Categories under which trace info properties are grouped for display.
 */
namespace FTSUserInterface.Dialogs.Traces
{
    public enum PropertyGroupType
    {
        Instrument,
        Data,
        Validity,
        Acquisition,
        Environment,
        Properties, 
        Service,
        Other
    }
}
