/*
 * Adds floating-window state and a settable print width and height to the printable control
 * contract.
 */
namespace RalleLin
{
    // Read-Only Interface for printable analysis usercontrol
    public interface IPrintableUserControlAnalysis: IPrintableUserControl
    {
        bool AnalysisIsFloatingWindow { get; }
        double FloatingWindowPrintScreenWidth { get; set; }
        double FloatingWindowPrintScreenHeight { get; set; }
    }
}
