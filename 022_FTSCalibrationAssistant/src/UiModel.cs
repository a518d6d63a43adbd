/*
 * Declares two parameterless, void-returning delegate types used as change-notification callbacks.
 */
namespace FTSCalibrationAssistant {
    public delegate void InstrumentCalibrationChangeHandle();
    public delegate void UserChangedWorkingSet();
}
