/*
 * Read-only view of one firmware reply. It gives the device and command it answers, when it was
 * made, any error and whether it was confirmed. The payload sits in whichever member matches
 * DataType: the reply text and its parsed number, word, int, float or file arrays, or a date or
 * time value.
 */
using Microsoft.Extensions.Logging;
using System;

namespace Thorlabs.ManagedDevice.JetiBoardDriver.API {
    public interface IResponseFirmware
    {
        DateTime Timestamp
        {
            get;
        }
        string DeviceId
        {
            get;
        }
        string Command
        {
            get;
        }
        Exception Error
        {
            get;
        }
        ResponseType DataType
        {
            get;
        }
        string Response
        {
            get;
        }
        float NumberFromResponse
        {
            get;
        }
        string[] TextualMeas
        {
            get;
        }
        ushort[] BinaryMeas
        {
            get;
        }
        uint[] BinaryRefer
        {
            get;
        }
        float[] BinaryCalc
        {
            get;
        }
        double[] BinaryFileAmp
        {
            get;
        }
        double ChunkFileAmp
        {
            get;
        }
        DateTime DateResponse
        {
            get;
        }
        DateTime TimeResponse
        {
            get;
        }
        bool Confirmation
        {
            get;
        }
        string TraceResponse(ILogger logger = null);
    }
}
