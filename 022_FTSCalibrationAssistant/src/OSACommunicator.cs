using System;

namespace FTSCalibrationAssistant
{
    /// <summary>
    /// Thin wrapper around Module1 calls for one spectrometer index. Every read converts the
    /// driver's failure sentinel into an exception.
    /// </summary>
    public partial class OSACommunicator
    {
        //Index of the actual spectrometer
        private UInt16 m_specIndex;

        //Indicates whether the spectrometer has already been opened
        private bool m_opened;

        //Array with the channels indices available for a connected device. Not in use yet because the 
        //firmware always handle 3 channels
        private UInt16[] channelsIndices;

        public OSACommunicator()
	    {
            m_opened = false;
            m_specIndex = 0;
	    }

        /// <summary>
        /// Use this for a device that is already open. The index is truncated to 16 bits, so 65537
        /// becomes 1.
        /// </summary>
        public OSACommunicator(UInt32 specIndex)

        {
            m_opened = true;
            m_specIndex = (UInt16)specIndex;
        }

        /// <summary>
        /// Method used to open the first available (attached) OSA
        /// that is not already open. Simple Initialization is used. It 
        /// might not work for some device types (i.e.: OSA205C, OSA305)
        /// </summary>
        public void Open()
        {
            //Will be updated with the index of the actual opened device
            m_specIndex = 0;

            //Initialize the number of available devices
            int numberSpectrometers = Module1.FTS_InitializeSpectrometersWithoutAlignment_std();

      
            // When no device is found, an exception is thrown and m_opened is left unchanged.
            if (numberSpectrometers > 0 && m_specIndex < numberSpectrometers)
            {
                //Open the spectrometer
                Module1.FTS_OpenSpectrometer_std(m_specIndex);
                m_opened = true;
            }
            else
            {
                throw new System.Exception("Problem with spectrometer index. Try to restart.");
            }
        }

        public float ReadDetectorMaxWavenumber(UInt16 idxChannel)
        {
            float maxWavenumber = Module1.FTS_GetInstrumentProperty_MaxWavenumber_ext_std(this.m_specIndex, idxChannel);

            // -1.0 is the driver's failure value. Any other value, including zero, is returned as
            // the wavenumber.
            if (maxWavenumber == (-1.0F))
            {
                throw new System.Exception(String.Format("Failed to read the maximum wavenumber of detector {0:D} in the OSA.", idxChannel));
            }

            return maxWavenumber;
        }

        public float ReadDetectorMinWavenumber(UInt16 idxChannel)
        {
            float minWavenumber = Module1.FTS_GetInstrumentProperty_MinWavenumber_ext_std(this.m_specIndex, idxChannel);

            // Same -1.0 failure convention as the maximum wavenumber.
            if (minWavenumber == (-1.0F))
            {
                throw new System.Exception(String.Format("Failed to read the minimum wavenumber of detector {0:D} in the OSA.", idxChannel));
            }

            return minWavenumber;
        }

        public UInt16 ReadDetectorType(UInt16 idxChannel)
        {
            // The result is cast to Int16 so that the -1 sentinel can be recognised before it is
            // returned as unsigned.
            Int16 detectorType = (Int16) Module1.FTS_GetInstrumentProperty_DetectorType_std(this.m_specIndex, idxChannel);

            if (detectorType == (-1))
            {
                throw new System.Exception(String.Format("Failed to read the detector type of detector {0:D} in the OSA.", idxChannel));
            }

            return (UInt16)detectorType;
        }

        public UInt16 WriteUnsignedChannelProperty(UInt16 idxChannel, UInt16 propertyIndex, UInt16 propertyValue)
        {
            // -1 means failure. Any other result is returned cast to UInt16.
            Int16 OutputPoints = Module1.FTS_WriteUnsignedChannelProperty_std(this.m_specIndex, idxChannel, propertyIndex, propertyValue);

            if (OutputPoints == (-1))
            {
                throw new System.Exception(String.Format("Failed to write the detector property index {0} of detector {1:D} in the OSA.", propertyIndex, idxChannel));
            }

            return (UInt16)OutputPoints;
        }

        /// <summary>
        /// Class method to write an unsigned value for a parameter in the OSA
        /// </summary>
        /// <param name="parameterIndex">Unique number that identifies the parameter to be written</param>
        /// <param name="value">Value that will be written to the instrument</param>
        public void WriteParameter_Unsigned(UInt16 parameterIndex, UInt16 value)
        {
            // The index is passed as Int16 here. Zero means success, and any other code is put
            // into the exception message.
            Int32 ret = Module1.FTS_SetInstrumentParameter_Unsigned_std((Int16) this.m_specIndex, parameterIndex, value);
        
            if (ret != 0)
            {
                throw new System.Exception(String.Format("Failed to write the value of unsigned parameter {0:D} in OSA. Return code was: {1:D}. ", parameterIndex, ret));
            }
        }

        /// <summary>
        /// Class method to write a signed value for a parameter in the OSA
        /// </summary>
        /// <param name="parameterIndex">Unique number that identifies the parameter to be written</param>
        /// <param name="value">Value that will be written to the instrument</param>
        public void WriteParameter_Signed(UInt16 parameterIndex, Int16 value)
        {
            // Same return convention as WriteParameter_Unsigned: only zero counts as success.
            Int32 ret = Module1.FTS_SetInstrumentParameter_Signed_std((Int16)this.m_specIndex, parameterIndex, value);

            if (ret != 0)
            {
                throw new System.Exception(String.Format("Failed to write the value of signed parameter {0:D} in OSA. Return code was: {1:D}. ", parameterIndex, ret));
            }
        }
    }
}
