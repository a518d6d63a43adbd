using System;

namespace SelteTia
{
    class OSA20XCommunicator
    {
        private UInt16 m_deviceIndex;
        /// <summary>
        /// The index is stored once and passed to every native parameter write as a short.
        /// </summary>
        public OSA20XCommunicator(UInt16 deviceIndex)
        {
            m_deviceIndex = deviceIndex;
        }
        public void WriteParameter_Unsigned(UInt16 parameterIndex, UInt16 value)
        {
            int returnValue = Module1.FTS_SetInstrumentParameter_Unsigned_std((short)m_deviceIndex, parameterIndex, value);

            // Any non-zero native status is a failure. The message reports the parameter index but
            // not the returned code.
            if (0 != returnValue)
            {
                throw new System.Exception(string.Format("Failed to set the value of parameter {0:D} in OSA.", parameterIndex));
            }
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
