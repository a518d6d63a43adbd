/*
 * Reads and writes the instrument's channel list, unsigned parameters, tables and per-channel
 * power calibration tables through Module1's FTS_ calls for m_specIndex. Reads fill MaxTableLength
 * buffers and are trimmed to the length the call reports. Any non-zero return code becomes a
 * System.Exception that carries the code. The channel list is kept in channelsIndices after the
 * first read.
 */
using System;

namespace FTSCalibrationAssistant
{
    public partial class OSACommunicator
    {
        /// <summary>Most entries of a table or channel list that one read returns.</summary>
        private const int MaxTableLength = 256;

        /// <summary>
        /// Indices of the channels of the spectrometer, as the instrument lists them. The list is
        /// read once and kept.
        /// </summary>
        public UInt16[] GetChannelsIndices()
        {
            // Once set, the cached list is returned without asking the instrument again.
            if (channelsIndices == null)
            {
                UInt16[] indices = new UInt16[MaxTableLength];
                int count = Module1.FTS_EnumerateChannels(m_specIndex, indices);
                channelsIndices = new UInt16[count];
                // Only the count reported by the call is kept out of the 256-entry buffer.
                Array.Copy(indices, channelsIndices, count);
            }
            return channelsIndices;
        }

        public UInt16 ReadParameter_Unsigned(UInt16 parameterIndex)
        {
            UInt16 value = 0;
            // The _std calls take the spectrometer index as Int16.
            Int32 ret = Module1.FTS_GetInstrumentParameter_Unsigned_std((Int16)m_specIndex, parameterIndex, ref value);
            if (ret != 0)
            {
                throw new System.Exception(String.Format("Failed to read the value of unsigned parameter {0:D} in OSA. Return code was: {1:D}. ", parameterIndex, ret));
            }
            return value;
        }

        public UInt16[] ReadTable(UInt16 tableIndex)
        {
            UInt16[] table = new UInt16[MaxTableLength];
            UInt16 length = 0;
            Int32 ret = Module1.FTS_ReadTable_std((Int16)m_specIndex, tableIndex, table, ref length);
            if (ret != 0)
            {
                throw new System.Exception(String.Format("Failed to read table {0:D} of the OSA. Return code was: {1:D}. ", tableIndex, ret));
            }
            // The buffer is trimmed to the reported length: a length of 10 returns 10 values.
            Array.Resize(ref table, length);
            return table;
        }

        public void WriteTable(UInt16 tableIndex, UInt16[] table)
        {
            // The length sent is the array's own length, cast to UInt16.
            Int32 ret = Module1.FTS_WriteTable_std((Int16)m_specIndex, tableIndex, table, (UInt16)table.Length);
            if (ret != 0)
            {
                throw new System.Exception(String.Format("Failed to write table {0:D} of the OSA. Return code was: {1:D}. ", tableIndex, ret));
            }
        }

        public Int32 ReadChannelProperty(UInt16 idxChannel, UInt16 propertyIndex, bool isSigned)
        {
            Int32 value = 0;
            // isSigned is passed to the native call, and the value is always returned as Int32.
            Int32 ret = Module1.FTS_ReadChannelProperty_std(m_specIndex, idxChannel, propertyIndex, isSigned, ref value);
            if (ret != 0)
            {
                throw new System.Exception(String.Format("Failed to read the detector property index {0} of detector {1:D} in the OSA. Return code was: {2:D}. ", propertyIndex, idxChannel, ret));
            }
            return value;
        }

        /// <summary>
        /// The power calibration of a channel, measured with or without its attenuation filter:
        /// row 0 holds the wavelengths and row 1 the coefficients.
        /// </summary>
        public float[][] ReadChannelWithOrWithoutAttenuationFilter(bool withAttenuationFilter, UInt16 idxChannel)
        {
            float[] wavelengths = new float[MaxTableLength];
            float[] coefficients = new float[MaxTableLength];
            UInt16 length = 0;
            // Both buffers are filled in step and trimmed to the same reported length, so the two
            // rows pair up by index.
            Int32 ret = Module1.FTS_ReadPowerCalibrationTable_std(m_specIndex, idxChannel, withAttenuationFilter, wavelengths, coefficients, ref length);
            if (ret != 0)
            {
                throw new System.Exception(String.Format("Failed to read the power calibration of detector {0:D} in the OSA. Return code was: {1:D}. ", idxChannel, ret));
            }
            Array.Resize(ref wavelengths, length);
            Array.Resize(ref coefficients, length);
            return new float[][] { wavelengths, coefficients };
        }

        public void WriteTablesInMultipleChannel(bool withAttenuationFilter, UInt16 idxChannel, float[] wavelengths, float[] coefficients)
        {
            // Writes only as many pairs as the shorter array holds: 20 wavelengths and 18
            // coefficients write 18 pairs.
            Int32 ret = Module1.FTS_WritePowerCalibrationTable_std(m_specIndex, idxChannel, withAttenuationFilter, wavelengths, coefficients, (UInt16)Math.Min(wavelengths.Length, coefficients.Length));
            if (ret != 0)
            {
                throw new System.Exception(String.Format("Failed to write the power calibration of detector {0:D} in the OSA. Return code was: {1:D}. ", idxChannel, ret));
            }
        }
    }
}
