using System;
using System.IO;

namespace SelteTia
{
    /// <summary>
    /// Initialization progress and the simulated (virtual) spectrometers of the library.
    /// </summary>
    public partial class DeviceLocator
    {
        /// <summary>
        /// Raises OnInitializationDone for FINISHED, else OnInitializationProgress.
        /// </summary>
        private unsafe void OnInitializationProgressCB(ushort identifier, ushort configVersion, uint sampleTag, ushort status, uint messageBytes, sbyte* messages)
        {
            string message = null == messages ? string.Empty : new string(messages, 0, (int)messageBytes);
            var args = new ContinuousProcessingCallbackWithMessageEventArgs(identifier, 0, sampleTag, 0, status, message);
            if ((ushort)FTSFlag.FINISHED == status)
            {
                raise_OnInitializationDone(this, args);
            }
            else
            {
                raise_OnInitializationProgress(this, args);
            }
        }

        public static uint GetInstrumentNum()
        {
            return (uint)Module1.GetInstrumentNum();
        }

        public static InstrumentSeries GetInstrumentSeries(ushort index)
        {
            return (InstrumentSeries)Module1.FTS_GetInstrumentProperty_Series(index);
        }

        /// <summary>
        /// Index of the new simulated spectrometer, or -1 when none could be created.
        /// </summary>
        public static int CreateVirtualSpectrometer(InstrumentModel model)
        {
            return Module1.CreateVirtualInstrument((ushort)model);
        }

        public static OperationResult ConfigureVirtualSpectrometer(int specIndex, VirtualSpectrometerConfiguration configuration)
        {
            if (null == configuration)
            {
                throw new ArgumentNullException("configuration");
            }
            return new OperationResult(Module1.ConfigureVirtualSource((ushort)specIndex, configuration.centerWavelength_nm, configuration.fwhm_nm, configuration.peakAmplitude, configuration.peakNum));
        }

        /// <summary>
        /// The model name recorded in the first spectrum of the file, which must hold raw
        /// interferograms; a file that does not throws InvalidOperationException, a missing file
        /// FileNotFoundException.
        /// </summary>
        public static string ValidateAndGetModelNameFromRawInterferogramsInSPF2(string fileFullPath)
        {
            if (string.IsNullOrEmpty(fileFullPath) || !File.Exists(fileFullPath))
            {
                throw new FileNotFoundException("The file was not found.", fileFullPath);
            }
            FileIOInterface fileIO = new FileIOInterface();
            int count = fileIO.CountSpectraInFile(fileFullPath);
            using (SpectrumStruct spectrum = new SpectrumStruct(1))
            {
                if (count <= 0 || fileIO.ReadSpectrum(spectrum, fileFullPath, 0).Failure || !spectrum.IsRawInterferogram())
                {
                    throw new InvalidOperationException("The file " + Path.GetFileName(fileFullPath) + " holds no raw interferograms.");
                }
                return spectrum.InstrumentModel;
            }
        }
    }
}
