/*
 * Builds a table locally without calling the native library. ReadTable returns an empty array when
 * withAttenuationFilter is false, and {0, 1, 2} when it is true.
 */
using System;

namespace SelteTia
{
    internal class OSA30XCommunicator
    {
        private UInt16 m_deviceIndex;
        public OSA30XCommunicator(UInt16 deviceIndex)
        {
            m_deviceIndex = deviceIndex;
        }
        public UInt16[] ReadTable(UInt16 channelIndex, bool withAttenuationFilter)
        {
            UInt32 tableLength = 0;

            if (false == withAttenuationFilter)
            {
                tableLength = 0;
            }

            else
            {
                tableLength = 3;
            }

            UInt16[] table = new UInt16[tableLength];
            for (UInt16 index = 0; index < tableLength; index++)
            {
                // Each entry holds its own index.
                table[index] = index;
            }
            return table;
        }
    }
}
