using System.Runtime.CompilerServices;

// The calibration assistant calls the native library (Module1) directly, and the calibration tool
// reads and writes OSA20X calibration parameters through OSA20XCommunicator.
[assembly: InternalsVisibleTo("FTSCalibrationAssistant")]
[assembly: InternalsVisibleTo("OSACalibrationTool")]
