using System;
using RalleLin;
using RalleLin.Data;

namespace FTSGUIController
{
    /// <summary>
    /// What the main view controller asks of the controller that keeps the traces in step with
    /// the display settings.
    /// </summary>
    public interface ITraceCollectionController
    {
        event EventHandler<TraceUpdateEventArgs> OnActiveTraceChanged;

        void RegisterTraces(ITraceCollection traces);

        void OnXAxisUnitChange(Unit newUnit);

        void OnPrimaryYAxisUnitChange(Unit newUnit);

        void OnSecondaryYAxisUnitChange(Unit newUnit);

        void OnUserChangeYAxisScaling(AxisScaling newScaling);

        void OnUserChangePowerMode(AxisPowerMode newPowerMode);

        void OnUserChangeElectricCurrentMode(ElectricCurrentMode newElectricCurrentMode);

        void RunInitialSetupAfterDeviceConnected(string serial, ushort chIndex, string chIdentifier, string wavelengthRange);

        void SetActiveTrace_NextTrace();

        void SetActiveTrace_PreviousTrace();

        void MakeSureActiveTraceHasValidUnits(IDisplay display);
    }
}
