/*
 * Numeric codes for device-related exceptions, stored as ushort.
 */
namespace Thorlabs.ManagedDevice.Trace
{
    /// <summary>
    /// Codes start at 1024. Most areas use a block of ten, where the round value names the area and
    /// +1 and +2 name its manager and device, for example SerialPort 1040, SerialPortManager 1041
    /// and SerialPortDevice 1042. Not every block follows that shape: Folder has no device entry,
    /// and SerialPort adds a driver at 1043.
    /// </summary>
    public enum CodeDeviceException : ushort
    {
        /// <summary>
        /// Values are explicit, so reordering or inserting members keeps existing codes stable;
        /// gaps such as 1028 to 1029 stay free.
        /// </summary>
        Default = 1024,
        FailureUnknown = 1025,
        DeviceNotFound = 1026,
        DeviceCommunicationException = 1027,
        Common = 1030,
        Environment = 1031,
        Workflow = 1032,
        SerialPort = 1040,
        SerialPortManager = 1041,
        SerialPortDevice = 1042,
        SerialPortDriver = 1043,
        UsbPath = 1050,
        UsbPathManager = 1051,
        UsbPathDevice = 1052,
        Folder = 1060,
        FolderManager = 1061,
        CalibrationDirectory = 1070,
        CalibrationDirectoryManager = 1071,
        CalibrationDirectoryDevice = 1072,
        SpectrometerFile = 1080,
        SpectrometerFileManager = 1081,
        SpectrometerFileDevice = 1082,
        SubstanceDetectFile = 1090,
        SubstanceDetectFileManager = 1091,
        SubstanceDetectFileDevice = 1092,
        SubstanceRepository = 1100,
        SubstanceRepositoryManager = 1101,
        SubstanceRepositoryDevice = 1102,
        LaserDriverFile = 1110,
        LaserDriverFileManager = 1111,
        LaserDriverFileDevice = 1112,
        LaserDriver = 1120,
        LaserDriverManager = 1121,
        LaserDriverDevice = 1122,
        CyUsb = 1130,
        CyUsbManager = 1131,
        CyUsbDevice = 1132,
        TsiCamera = 1140,
        TsiCameraManager = 1141,
        TsiCameraDevice = 1142,
        KiraluxCs = 1150,
        KiraluxCsManager = 1151,
        KiraluxCsDevice = 1152,
        Spectrometer = 1160,
        SpectrometerManager = 1161,
        SpectrometerDevice = 1162,
        /// <summary>
        /// The Spectrometer block runs past +2, so 1163 to 1165 follow the device code before
        /// SubstanceDetect starts at 1170.
        /// </summary>
        ManagerCCT = 1163,
        CCT = 1164,
        CodeCompactSpectrographDriverException = 1165,
        SubstanceDetect = 1170,
        SubstanceDetectManager = 1171,
        SubstanceDetectDevice = 1172,
        JetiBoard = 1180,
        JetiBoardDetectManager = 1181,
        JetiBoardDevice = 1182,
        EthernetPort = 1190,
        EthernetPortManager = 1191,
        EthernetPortDevice = 1192,
    }
}
