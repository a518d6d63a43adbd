using System;

namespace RalleLin
{
    /// <summary>
    /// Piezo alignment. Each coordinate pair is an X and Y voltage.
    /// </summary>
    public interface IDeviceWithPiezoAlignment: ISpectrumDevice, IMultipleChannelInterferogramAcquiringDevice
    {
        // Alignment operations SendDeviceCommand of the device manager interface
        void ResetPiezoAlignmentToCenter();
        void ResetPiezoAlignmentToVoltageXY(int xVoltage, int yVoltage);
        void RedoPiezoAlignment();
        void RedoPiezoAlignment(ushort channelIndex);

        // Read Only Operations
        Tuple<int,int> GetPiezoAlignmentCoordinates(); // Current voltages
        /// <summary>
        /// Comparing this pair with the current coordinates shows whether the alignment has moved
        /// since the last automatic run.
        /// </summary>
        Tuple<int, int> GetLastAutomaticPiezoAlignmentCoordinates(); // Alignment voltages valid at completion of last automatic piezo alignment
    }
}
