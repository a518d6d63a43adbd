/*
 * Ten sub-commands with implicit values 0 to 9; None is the default.
 */
namespace Thorlabs.ManagedDevice.JetiBoardDriver.API {
    public enum ParameterSubCommand {
        None,
        Poly,
        IPADDR,
        GWADDR,
        SNMASK,
        MACADDR,
        OPENDELay,
        CLOSEDELay,
        DHCP,
        PWM
    }
}
