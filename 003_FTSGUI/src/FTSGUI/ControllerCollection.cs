/*
 * Declares the change notifications a controller set receives from the GUI. These cover new
 * spectra from a device, trace and axis changes, x and y axis unit changes, acquisition and user
 * settings changes, marker registration, dark-room toggling, active instrument switches and
 * restoring defaults. Every member returns void, so implementers react to changes and report
 * nothing back.
 */
using global::System;
using global::System.Diagnostics;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;
using global::System.Text;
using global::System.Runtime.Versioning;
using global::RalleLin;
using global::DataPlot;
using global::FTSGUI;


namespace FTSGUI
{
    public interface ControllerCollection
    {
        void OnNewSpectrumArrived(ISpectrumDevice device);

        void OnTraceChange();

        void OnPlotAxisChange();

        void RegisterLevelMarkers(LevelMarkerCollection markers);

        void RegisterLineMarkers(LineMarkerCollection markers);

        void OnXAxisUnitChange(Unit newUnit);

        void OnPrimaryYAxisUnitChange(Unit newUnit);

        void OnSecondaryYAxisUnitChange(Unit newUnit);

        void OnAcquisitionSettingsChange();

        void OnUserSettingsChange();

        /// <summary>
        /// The flag is marshalled as a one-byte value (UnmanagedType.U1).
        /// </summary>
        void DarkRoomToggle([MarshalAs(UnmanagedType.U1)] bool active);

        void OnActiveInstrumentChange(ISpectrumDevice device);

        void RestoreDefaultSettings();
    }
}
