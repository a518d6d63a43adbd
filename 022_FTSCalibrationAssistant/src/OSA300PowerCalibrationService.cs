/*
 * Moves power calibration tables between text files, in-memory channel records and the instrument.
 * A file holds blocks, each opened by a line "Detector=<id>\tAttenuator=false|true"; an attenuated
 * block is followed by an "OD=" line in thousandths, and then come tab-separated rows of a value
 * stored in the wavelengths array and a power. Reading fills a pending Calibration field row by
 * row and stores it in the channel entry when the next header or the end of the file arrives, so
 * the parse depends on block order. Device transfers enumerate the instrument's channel
 * interfaces, skip detector types 1 and 2, and read or write both the unattenuated and attenuated
 * tables per channel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Windows.Forms;

namespace FTSCalibrationAssistant
{
    /// <summary>
    /// Service class for converting power calibration table to and from OSA300 device.
    /// </summary>
    public class OSA300PowerCalibrationService : IPowerCalibrationService
    {
        /// <summary>
        /// Instrument whose channel interfaces supply channel indices, identifiers and wavelength
        /// limits.
        /// </summary>
        private RalleLin.OSA activeDevice;
        /// <summary>
        /// Pending table built while parsing a file; ResetNewChannel replaces it at each header, so
        /// it only holds the block being read.
        /// </summary>
        protected Calibration newChannelCalib;

        public OSA300PowerCalibrationService(RalleLin.OSA instrument)
        {
            activeDevice = instrument;
        }

        /// <summary>
        /// isCalibrationNotWorkset picks the source of the rows: the stored Calibration tables, or
        /// the worksets that UpdateWorkSet may have rescaled. The attenuated block is written
        /// whenever PowerCalibrationAtten is set, in either mode.
        /// </summary>
        public override void WritePowerCalibration(
            string fileName, 
            List<ChannelCalibrationAndWorkset> database, 
            bool isCalibrationNotWorkset)
        {
            var writer = System.IO.File.CreateText(fileName);
            foreach (ChannelCalibrationAndWorkset devChannel in database)
            {
                string channelLine = "Detector={0:F0}\tAttenuator=false";
                // The invariant culture fixes the decimal point, so ReadPowerCalibration, which
                // parses with the same culture, reads the file back whatever the machine's locale.
                writer.WriteLine(string.Format(CultureInfo.InvariantCulture.NumberFormat, channelLine, devChannel.Identifier));
                if (isCalibrationNotWorkset)
                    WriteCalibrationToFile(devChannel.PowerCalibrationFull, writer);
                else
                    WriteWorksetToFile(devChannel.WorksetFull, writer);

                if (devChannel.PowerCalibrationAtten != null)
                {
                    channelLine = "Detector={0:F0}\tAttenuator=true";
                    writer.WriteLine(string.Format(CultureInfo.InvariantCulture.NumberFormat, channelLine, devChannel.Identifier));
                    // OD is stored in thousandths with two decimals: 0.0125 is written as 12.50,
                    // and reading divides by 1000 again.
                    float od = devChannel.OpticalDensity * 1000;
                    string odLine = "OD={0:F2}";
                    writer.WriteLine(string.Format(CultureInfo.InvariantCulture.NumberFormat, odLine, od));

                    if (isCalibrationNotWorkset)
                        WriteCalibrationToFile(devChannel.PowerCalibrationAtten, writer);
                    else
                        WriteWorksetToFile(devChannel.WorksetAtten, writer);
                }
            }

            writer.Close();
        }

        /// <summary>
        /// Returns whatever was parsed even when parsing fails. Any exception is caught and shown
        /// in a message box, and the list built so far is returned. Such exceptions include a
        /// header line without a tab, a non-numeric row, or more than 30 rows in one block
        /// overflowing the fixed arrays.
        /// </summary>
        public override List<ChannelCalibrationAndWorkset> ReadPowerCalibration(string fileName)
        {
            int currentChannel = 0;
            List<ChannelCalibrationAndWorkset> resultDb = new List<ChannelCalibrationAndWorkset>();
            string currentDevice = "";
            List<string> existingDevice = new List<string>();
            var reader = new System.IO.StreamReader(fileName);
            try
            {
                string strLine = reader.ReadLine();
                bool isAttenuationTrue = false;
                while (strLine != null)
                {
                    var tokens = strLine.Split('\t');
                    if (strLine.StartsWith("Detector="))
                    {
                        // A header closes the previous block, storing its pending table in that
                        // detector's entry under the previous header's attenuator flag. Before the
                        // first header nothing is stored, because the starting device name is
                        // never added to the list.
                        if (existingDevice.Contains(currentDevice))
                        {
                            currentChannel = existingDevice.IndexOf(currentDevice);
                            resultDb[currentChannel].Identifier = currentDevice;
                            resultDb[currentChannel].Channel = -1;
                            if (isAttenuationTrue)
                            {
                                resultDb[currentChannel].PowerCalibrationAtten = newChannelCalib;
                                resultDb[currentChannel].WorksetAtten = new WorkSet(newChannelCalib);
                            }
                            else
                            {
                                resultDb[currentChannel].PowerCalibrationFull = newChannelCalib;
                                resultDb[currentChannel].WorksetFull = new WorkSet(newChannelCalib);
                            }
                        }
                        // A detector seen again, as with its Attenuator=true block, reuses its
                        // existing entry instead of adding a new one.
                        currentDevice = tokens[0].Split('=')[1].ToString();
                        isAttenuationTrue = tokens[1].Split('=')[1] == "true";
                        if (!existingDevice.Contains(currentDevice) && !string.IsNullOrEmpty(currentDevice))
                        {
                            existingDevice.Add(currentDevice);
                            resultDb.Add(new ChannelCalibrationAndWorkset());
                        }
                        currentChannel = existingDevice.IndexOf(currentDevice);
                        // Starts a fresh pending table, so rows after this header never mix with
                        // the previous block.
                        ResetNewChannel();
                    }
                    else if (strLine.Contains("OD="))
                    {
                        // The OD goes both into the pending table and into the channel entry,
                        // which WritePowerCalibrationToDevice later sends.
                        float od = float.Parse(tokens[0].Split('=')[1], CultureInfo.InvariantCulture.NumberFormat) / 1000;
                        newChannelCalib.opticalDensity = od;
                        resultDb[currentChannel].OpticalDensity = od;
                    }
                    else
                    {
                        var wavenumber = float.Parse(tokens[0], CultureInfo.InvariantCulture.NumberFormat);
                        var power = float.Parse(tokens[1], CultureInfo.InvariantCulture.NumberFormat);
                        // Rows whose first value is zero or negative are dropped and take no slot.
                        if (wavenumber > 0)
                        {
                            newChannelCalib.wavelengths[newChannelCalib.numberOfCoefficients] = wavenumber;
                            newChannelCalib.coefficients[newChannelCalib.numberOfCoefficients] = power;
                            ++newChannelCalib.numberOfCoefficients;
                        }
                    }
                    strLine = reader.ReadLine();
                }
                // The last block has no header after it, so it is stored here with the same steps
                // as in the loop.
                newChannelCalib.powerOffset = 0;
                currentChannel = existingDevice.IndexOf(currentDevice);
                if (existingDevice.Contains(currentDevice))
                {
                    resultDb[currentChannel].Identifier = currentDevice;
                    resultDb[currentChannel].Channel = -1;
                    if (isAttenuationTrue)
                    {
                        resultDb[currentChannel].PowerCalibrationAtten = newChannelCalib;
                        resultDb[currentChannel].WorksetAtten = new WorkSet(newChannelCalib);
                    }
                    else
                    {
                        resultDb[currentChannel].PowerCalibrationFull = newChannelCalib;
                        resultDb[currentChannel].WorksetFull = new WorkSet(newChannelCalib);
                    }
                }
                // This exception is caught below, so input with no detector headers ends in a
                // message box and an empty list.
                if (resultDb.Count < 1)
                    throw new Exception("Found none valid channels.");
                foreach (var devChannel in resultDb)
                {
                    // One message box is shown per channel that lacks an unattenuated table, but
                    // such channels stay in the returned list.
                    if (devChannel.PowerCalibrationFull == null || devChannel.WorksetFull == null)
                        MessageBox.Show("Some channels' format are invalid.", "Invalid format",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("File in the incorrect format. " + e.Message, "Invalid format",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                reader.Close();
            }
            return resultDb;
        }

        public override void WritePowerCalibrationToDevice(OSACommunicator osaproxy,
            List<ChannelCalibrationAndWorkset> database)
        {
            foreach (var devChannel in database)
            {
                // Entries read from a file carry Channel -1, so their index is looked up by
                // detector identifier; entries read from the device already hold their index.
                ushort currentChannel = (ushort)((devChannel.Channel != -1) ? devChannel.Channel :
                    MapDetetectorIdentifierToChannel(devChannel.Identifier));
                // Pass 0 writes the unattenuated table and pass 1 the attenuated one. Pass 1 is
                // skipped for a detector without an attenuated table, as a file may have none.
                for (int index = 0; index < (devChannel.WorksetAtten != null ? 2 : 1); ++index)
                {
                    bool isAttenuationTrue;
                    float[][] tempArray;
                    if (index != 0)
                    {
                        isAttenuationTrue = true;
                        tempArray = devChannel.WorksetAtten.ConverToArray();
                    }
                    else
                    {
                        isAttenuationTrue = false;
                        tempArray = devChannel.WorksetFull.ConverToArray();
                    }
                    osaproxy.WriteTablesInMultipleChannel(isAttenuationTrue, currentChannel, tempArray[0], tempArray[1]);
                }
                // Property 14 holds the OD in thousandths. Math.Round uses banker's rounding, so
                // 0.0125 becomes 12.5 and then 12. A detector without an attenuated table read no
                // OD, so the instrument keeps its own.
                if (devChannel.WorksetAtten != null)
                    osaproxy.WriteUnsignedChannelProperty(currentChannel, (ushort)TLOSA_DetectorProperties.UnsignedChannelProperty_DetectorOpticalDensity, (ushort)Math.Round(devChannel.OpticalDensity * 1000d));
            }
        }

        /// <summary>
        /// Builds the channel list from the instrument, then reads both tables for every listed
        /// channel, index 0 without the attenuation filter and index 1 with it. Each Calibration
        /// gets its list position i, not the hardware channel index.
        /// </summary>
        public override List<ChannelCalibrationAndWorkset> ReadPowerCalibrationFromDevice(OSACommunicator osaproxy)
        {
            List<ChannelCalibrationAndWorkset> resultDb = MakeCalibrationDatabase(osaproxy);
            for (int i = 0; i < resultDb.Count; ++i)
            {
                Calibration calib;
                for (int index = 0; index < 2; ++index)
                {
                    bool isAttenuationTrue = index == 1;
                    calib = new Calibration(osaproxy.ReadChannelWithOrWithoutAttenuationFilter(isAttenuationTrue, (ushort)resultDb[i].Channel), i);
                    if (isAttenuationTrue)
                    {
                        resultDb[i].PowerCalibrationAtten = calib;
                        resultDb[i].WorksetAtten = new WorkSet(calib);
                    }
                    else
                    {
                        resultDb[i].PowerCalibrationFull = calib;
                        resultDb[i].WorksetFull = new WorkSet(calib);
                    }
                }
            }
            return resultDb;
        }

        /// <summary>
        /// Multiplies every point's Y by newFactor in place, so a factor of 1.1 turns 2.0 into 2.2,
        /// and repeated calls compound. Always returns true.
        /// </summary>
        public override bool UpdateWorkSet(float newFactor, WorkSet workSet)
        {
            for (int index = 0; index < workSet.m_data.Count; ++index)
            {
                workSet.m_data[index].Y = newFactor * workSet.m_data[index].Y;
            }
            return true;
        }

        /// <summary>
        /// Writes one row per stored coefficient, leaving unused array slots out. The first column
        /// is rounded to a whole number and the power to three decimals, so 1550.4 and 0.12345
        /// become "1550\t0.123".
        /// </summary>
        protected void WriteCalibrationToFile(Calibration calib, System.IO.StreamWriter writer)
        {
            for (ushort index = (ushort)0; index < calib.numberOfCoefficients; index++)
            {
                float power = calib.coefficients[index];
                var wavelength = calib.wavelengths[index];
                string powerLine = "{0:F0}\t{1:F3}";
                writer.WriteLine(string.Format(CultureInfo.InvariantCulture.NumberFormat, powerLine, wavelength, power));
            }
        }

        /// <summary>
        /// Uses the same row format, taken from the workset points, so any rescaling done by
        /// UpdateWorkSet ends up in the file.
        /// </summary>
        protected void WriteWorksetToFile(WorkSet workset, System.IO.StreamWriter writer)
        {
            foreach (WorkSetPoint cursor in workset.m_data)
            {
                var power = cursor.Y;
                var wavelength = cursor.X;
                string powerLine = "{0:F0}\t{1:F3}";
                writer.WriteLine(string.Format(CultureInfo.InvariantCulture.NumberFormat, powerLine, wavelength, power));
            }
        }

        /// <summary>
        /// The arrays hold at most 30 rows per block; channelId is set to UInt16.MaxValue, 65535.
        /// </summary>
        protected void ResetNewChannel()
        {
            newChannelCalib = new Calibration();
            newChannelCalib.coefficients = new float[30];
            newChannelCalib.wavelengths = new float[30];
            newChannelCalib.numberOfCoefficients = 0;
            newChannelCalib.channelId = UInt16.MaxValue;
        }

        /// <summary>
        /// Detector types 1 and 2 get no entry, so list positions need not match hardware channel
        /// indices. The largest wavenumber maps to the smallest wavelength through the reciprocal
        /// conversion, so 10000 gives 1000 and 5000 gives 2000. A channel whose converted limits
        /// are not strictly increasing stops the whole enumeration with an exception.
        /// </summary>
        protected List<ChannelCalibrationAndWorkset> MakeCalibrationDatabase(OSACommunicator osaproxy)
        {
            var database = new List<ChannelCalibrationAndWorkset>();
                var interfaces = activeDevice.GetDeviceInterface()
                    .ChannelInterfaces;
                for (int i = 0; i < interfaces.Length; i++)
                {
                    SelteTia.IChannelInterface channelInterface = interfaces[i];
                    var detectorType = (ushort)channelInterface.ChannelDescription.GetDetectorType();
                    switch (detectorType)
                    {
                        case 1:
                        case 2:
                            break;
                        default:
                            var maxwavenumber = (channelInterface.ChannelDescription)
                                .MaximumWavenumber;
                            float minWavelength = ConvertWavenumberToWavelength(maxwavenumber);
                            var minwavenumber = (channelInterface.ChannelDescription)
                                .MinimumWavenumber;
                            float maxWavelength = ConvertWavenumberToWavelength(minwavenumber);
                            if (minWavelength >= maxWavelength)
                            {
                                throw new ArgumentOutOfRangeException("Detector's maxWavelength <= minWavelength.");
                            }

                            var newChannel = new ChannelCalibrationAndWorkset();
                            newChannel.Channel = ((int)channelInterface.IndexOfChannel);
                            newChannel.Identifier = (channelInterface.ChannelDescription)
                                .GetDetectorIdentifier();
                            newChannel.DetectorMinWavelength = minWavelength;
                            newChannel.DetectorMaxWavelength = maxWavelength;
                            // The device stores OD in thousandths, so a stored 12 becomes 0.012.
                            newChannel.OpticalDensity = osaproxy.ReadChannelProperty((ushort)channelInterface.IndexOfChannel, (ushort)TLOSA_DetectorProperties.UnsignedChannelProperty_DetectorOpticalDensity, false)/1000f;
                            database.Add(newChannel);
                            break;
                    }
                }
            return database;
        }

        /// <summary>
        /// Searches the channels in order and returns the first one whose identifier equals the
        /// argument; it throws when none matches.
        /// </summary>
        protected short MapDetetectorIdentifierToChannel(string detectyorType)
        {
            var interfaces = activeDevice.GetDeviceInterface()
                .ChannelInterfaces;
            string value = null;
            for (int i = 0; i < interfaces.Length; i++)
            {
                var channelInterface = interfaces[i];
                value = (channelInterface.ChannelDescription).GetDetectorIdentifier();
                if (value.Equals(detectyorType))
                {
                    return (short)channelInterface.IndexOfChannel;
                }
            }
            throw new Exception("Couldn't find the channel index for the detector: " + value);
        }

        /// <summary>
        /// Divides 1e7 by the value, so 10000 gives 1000 and 20000 gives 500.
        /// </summary>
        protected float ConvertWavenumberToWavelength(float wavenumberValue)
        {
            return (float)(10000000d/wavenumberValue);
        }
    }
}
