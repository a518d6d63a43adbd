/*
 * Reads and writes numbered parameters, and reads tables, on one instrument through the native
 * *_std functions of Module1. The device index fixed at construction goes with every call. Any
 * nonzero native return becomes a System.Exception naming the parameter or table index, so a value
 * is returned only on success. Nothing else is kept between calls.
 */
using System;

namespace SelteTia
{
    class OSA20XCommunicator
    {
        /// <summary>
        /// Cast to short on every call. In the default unchecked context an index above 32767
        /// wraps; for example, 40000 becomes -25536.
        /// </summary>
        private UInt16 m_deviceIndex;
        public OSA20XCommunicator(UInt16 deviceIndex)
        {
            m_deviceIndex = deviceIndex;
        }
        public void WriteParameter_Unsigned(UInt16 parameterIndex, UInt16 value)
        {
            int returnValue = Module1.FTS_SetInstrumentParameter_Unsigned_std((short)m_deviceIndex, parameterIndex, value);

            if (0 != returnValue)
            {
                throw new System.Exception(string.Format("Failed to set the value of parameter {0:D} in OSA.", parameterIndex));
            }
        }

        public UInt16 ReadParameter_Unsigned(UInt16 parameterIndex)
        {
            // Zero is only the starting value for the ref argument. It is never returned as a
            // result, because a failed read throws; the signed read works the same way.
            UInt16 value = 0;
            int returnValue = Module1.FTS_GetInstrumentParameter_Unsigned_std((short)m_deviceIndex, parameterIndex, ref value);

            if (0 != returnValue)
            {
                throw new System.Exception(string.Format("Failed to read the value of parameter {0:D} in OSA.", parameterIndex));
            }
            return value;
        }

        public Int16 ReadParameter_Signed(UInt16 parameterIndex)
        {
            Int16 value = 0;
            int returnValue = Module1.FTS_GetInstrumentParameter_Signed_std((short)m_deviceIndex, parameterIndex, ref value);

            if (0 != returnValue)
            {
                throw new System.Exception(string.Format("Failed to read the value of parameter {0:D} in OSA.", parameterIndex));
            }
            return value;
        }

        /// <summary>
        /// Reads one table of the instrument memory, at most 256 entries.
        /// </summary>
        public UInt16[] ReadTable(UInt16 tableIndex)
        {
            // Fixed 256-entry buffer handed to the native read. length is passed by ref and
            // carries back the count used to trim the buffer.
            UInt16[] table = new UInt16[256];
            UInt16 length = 0;
            int returnValue = Module1.FTS_ReadTable_std((short)m_deviceIndex, tableIndex, table, ref length);

            if (0 != returnValue)
            {
                throw new System.Exception(string.Format("Failed to read table {0:D} of the OSA.", tableIndex));
            }
            // Shrinks the array to the reported count; for example, 10 gives a 10-element array
            // and 0 gives an empty one.
            Array.Resize(ref table, length);
            return table;
        }

        public void WriteParameter_Signed(UInt16 parameterIndex, Int16 value)
        {
            int returnValue = Module1.FTS_SetInstrumentParameter_Signed_std((short)m_deviceIndex, parameterIndex, value);

            if (0 != returnValue)
            {
                throw new System.Exception(string.Format("Failed to set the value of parameter {0:D} in OSA.", parameterIndex));
            }
        }
    }
}
