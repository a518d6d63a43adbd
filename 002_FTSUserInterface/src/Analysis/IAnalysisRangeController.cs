using RalleLin;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Provides a common interface for the controller in the model view controller context.
    /// The view can either be stand-alone or displayed in a component sharing place.
    /// </summary>
    public interface IAnalysisRangeController : System.ComponentModel.INotifyPropertyChanged, IDisplayAwareController
    {

        /// <summary>
        /// Triggered when the user changes the unit of the min/max range.
        /// For WPF client only.
        /// </summary>
        event System.EventHandler RunAutoSetup;


        /// <summary>
        /// Holds a ValueRange which defines the Min and Max of the the analysis range. 
        /// </summary>
        ValueRange Range { get; set; }

        /// <summary>
        /// Holds the XAxisRange for the range.
        /// By default this is the maximum of the spectrum.
        /// </summary>
        XAxisRange AllowedRange { get; set; }

        /// <summary>
        /// Gets the selected Unit for range. Either nanometers or cm^-1 is possible.
        /// </summary>
        /// <returns>The currently selected range unit.</returns>
        Unit GetRangeUnit();


        /// <summary>
        /// Sets the selected Unit for range. Either nanometers or cm^-1 is possible.
        /// </summary>
        /// <param name="value">Most possibly converted to the desired unit</param>
        /// <param name="excitationWavelength">Excitation wave length is possibly needed for the converison to the desired unit, normally it is 0 for WL or the last used for CM</param>
        void SetRangeUnit(Unit value, double excitationWavelength);

        /// <summary>
        /// Updates the Options set in the View
        /// </summary>
        /// <param name="excitationWavelength"></param>
        void UpdateOptions(double excitationWavelength);

        /// <summary>
        /// Used to create a string to display in the GUI. Used by WPF and win forms at the moment.
        /// </summary>
        string RangeTitleAndValue { get; }
    }
}
