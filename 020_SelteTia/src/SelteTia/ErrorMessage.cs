/*
 * Carries one acquisition error or message with its spectrometer and channel indexes, text,
 * severity and device-message flag. ToString returns only the text, and op_Equality compares
 * instances by their field values.
 */
using System;

namespace SelteTia
{
    public class ErrorMessage
    {
        public ushort spectrometerIndex;

        public ushort channelIndex;

        public string errorString;

        public AcquisitionErrorSeverityFlag errorSeverity;

        public bool isDeviceMessage;

        public override string ToString()
        {
            return errorString;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool op_Equality(ErrorMessage rhs)
        {
            if (object.ReferenceEquals(this, null) && object.ReferenceEquals(rhs, null))
            {
                GC.KeepAlive(this);
                return true;
            }
            if (!object.ReferenceEquals(this, null) && !object.ReferenceEquals(rhs, null))
            {
                // Compares channel index, severity, device flag and the text with an ordinal
                // string comparison, where two null texts match; spectrometerIndex is not
                // compared, so messages differing only there are equal.
                int result = (channelIndex == rhs.channelIndex && errorSeverity == rhs.errorSeverity && isDeviceMessage == rhs.isDeviceMessage && string.Equals(errorString, rhs.errorString) ? 1 : 0);
                GC.KeepAlive(this);
                return (byte)result != 0;
            }
            GC.KeepAlive(this);
            return false;
        }
    }
}
