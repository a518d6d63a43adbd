/*
 * Moves a single channel's power calibration, a power offset plus a table of wavelength and
 * coefficient pairs, between tab-separated text files, the instrument's tables and parameters, and
 * in-memory WorkSet objects. File and device reads both build a one-entry list whose WorksetFull
 * is derived from the same Calibration. Before a WorkSet is written to the device,
 * AdjustWorkSetValues rescales the offset and coefficients so each fits a 16-bit field, keeping
 * their product unchanged. UpdateWorkSet scales the offset by a factor and applies the same
 * adjustment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using RalleLin.Devices.OSA20X;

namespace FTSCalibrationAssistant
{
    public class OSA200PowerCalibrationService : IPowerCalibrationService
    {
        /// <summary>
        /// Only the first list entry is written. isCalibration picks the stored calibration or one
        /// converted from the edited work set.
        /// </summary>
        public override void WritePowerCalibration(string fileName, List<ChannelCalibrationAndWorkset> channelCalibrations, bool isCalibration)
        {
            Calibration calibration;
            int index;
            var sW = System.IO.File.CreateText(fileName);

            if (isCalibration)
            {
                calibration = channelCalibrations[0].PowerCalibrationFull;
            }
            else
            {
                calibration = channelCalibrations[0].WorksetFull.ConvertToCalibration();
            }

            UInt32 powerOffset = calibration.powerOffset;
            // A zero offset writes no header line, and ReadPowerCalibration then leaves the offset
            // at 0.
            if (powerOffset > 0)
            {
                string format = "Power offset:\t{0:F0}";
                sW.WriteLine(string.Format(CultureInfo.InvariantCulture.NumberFormat, format, powerOffset));
            }

            for (index = 0; index < calibration.numberOfCoefficients; index++)
            {
                var coeff = calibration.coefficients[index];
                var wavS = calibration.wavelengths[index];

                // Invariant culture and tab separators match the parsing in ReadPowerCalibration.
                // A wavelength of 1550.4 is written as 1550, and a coefficient as three decimals.
                String s = "{0:F0}\t{1:F3}";
                sW.WriteLine(string.Format(CultureInfo.InvariantCulture.NumberFormat, s, wavS, coeff));
            }

            sW.Close();
        }

        /// <summary>
        /// Builds one channel with identifier "1". The detector wavelength bounds are set to -1
        /// because a file carries no detector range.
        /// </summary>
        public override List<ChannelCalibrationAndWorkset> ReadPowerCalibration(string fileName)
        {
            var databaseEntry = new Calibration();
            var channelData = new ChannelCalibrationAndWorkset();

            channelData.PowerCalibrationFull = databaseEntry;

            // The arrays hold at most 30 pairs, and numberOfCoefficients counts how many are
            // filled.
            databaseEntry.coefficients = new float[30]; // Reserve space.
            databaseEntry.wavelengths = new float[30];
            databaseEntry.numberOfCoefficients = 0;
            databaseEntry.powerOffset = 0;


            var sR = new System.IO.StreamReader(fileName);

            try
            {
                string calLine;
                UInt16 lnCnt = 0;
                calLine = sR.ReadLine();

                while (calLine != null)
                {
                    lnCnt += 1;
                    string[] words = calLine.Split('\t');

                    // Only the first line may hold the offset. Any other line is parsed as a
                    // wavelength and coefficient pair.
                    if (lnCnt == 1 && calLine.StartsWith("Power offset:"))
                    {
                        string offsetS = words[1];
                        databaseEntry.powerOffset = UInt32.Parse(offsetS, CultureInfo.InvariantCulture.NumberFormat);
                    }
                    else
                    {
                        var wav = float.Parse(words[0], CultureInfo.InvariantCulture.NumberFormat);
                        var cali = float.Parse(words[1], CultureInfo.InvariantCulture.NumberFormat);
                        // Pairs with a zero or negative wavelength are skipped, so they take no
                        // slot.
                        if (wav > 0)
                        {
                            databaseEntry.wavelengths[databaseEntry.numberOfCoefficients] = wav;
                            databaseEntry.coefficients[databaseEntry.numberOfCoefficients] = cali;
                            databaseEntry.numberOfCoefficients += 1;
                        }
                    }
                    
                    calLine = sR.ReadLine();
                }
            }
            finally
            {
                sR.Close();
            }

            // The work set is built only after the whole file is read, so it sees every collected
            // pair.
            channelData.WorksetFull = new WorkSet(databaseEntry);
            channelData.Identifier = "1";
            channelData.DetectorMinWavelength = -1;
            channelData.DetectorMaxWavelength = -1;
            var databaseRead = new List<ChannelCalibrationAndWorkset>();
            databaseRead.Add(channelData);
            return databaseRead;
        }

        public override void WritePowerCalibrationToDevice(OSACommunicator osaproxy, List<ChannelCalibrationAndWorkset> database)
        {
            // Checks run in order: an empty set throws, fewer than 10 points asks the user (No
            // cancels without writing), then the offset, then each point is checked for a positive
            // wavelength, ascending order and a positive coefficient.
            WorkSet workSet = database[0].WorksetFull;

            if (workSet == null || workSet.PointNum == 0)
            {
                throw new ArgumentException("No Calibration to save");
            }

            if (workSet.PointNum < 10)
            {
                if (System.Windows.Forms.DialogResult.No == System.Windows.Forms.MessageBox.Show("Fewer than 10 coefficients specified. Write anyway?", "Few calibration coefficients", MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation))
                {
                    return;
                }
            }

            if (workSet.powerOffset <= 0)
            {
                throw new Exception(String.Format("Modified data set contains a power offset lower than or equal to {0}. Cannot write data to instrument.", 0f));
            }

            for (var i = 0; i < workSet.PointNum; i++)
            {
                if (workSet[i].X <= 0) throw new Exception("Modified data set contains negative (or zero) wavelengths. Cannot write data to instrument.");
                if (i >= 1 && workSet[i].X < workSet[i - 1].X) throw new Exception("Modified is not monotonically increasing in wavelength. Cannot write data to instrument.");
                if (workSet[i].Y <= 0) throw new Exception(String.Format("Modified data set contains calibration coefficients with values lower than or equal to {0}. Cannot write data to instrument.", 0f));
            }

            // AdjustWorkSetValues may rewrite workSet's offset and coefficients in place, so the
            // caller's work set changes too.
            if (!AdjustWorkSetValues(workSet))
            {
                throw new Exception(String.Format("Modified data set contains a combination of calibration coefficients and power offset with a product higher than 65.535 * 65535. Cannot write data to instrument."));
            }

            var wavelengths = new UInt16[workSet.PointNum];
            var coefficients = new UInt16[workSet.PointNum];

            int index = 0;
            foreach (var row in workSet.m_data)
            {
                // The device stores 16-bit values. Wavelengths are truncated to whole numbers, and
                // coefficients go in thousandths, so 1.2345 becomes 1234.
                wavelengths[index] = (ushort)((UInt32)row.X & 0xFFFFu);
                coefficients[index] = (ushort)((UInt32)(row.Y * 1000) & 0xFFFFu);
                index += 1;
            }

            osaproxy.WriteTable(OSA20XInternalDefinitions.TableIndex_PowerCalibrationWavelengths, wavelengths);
            osaproxy.WriteTable(OSA20XInternalDefinitions.TableIndex_PowerCalibrationCoefficients, coefficients);
            // After the adjustment the offset is at most 65535, so the 16-bit cast keeps its
            // value.
            osaproxy.WriteParameter_Unsigned(OSA20XInternalDefinitions.Parameter_PowerCalibrationOffset, (UInt16)workSet.powerOffset);
        }

        public override List<ChannelCalibrationAndWorkset> ReadPowerCalibrationFromDevice(OSACommunicator osaproxy)
        {
            // If the two tables differ in length, only the shorter length is used.
            var wavelengths = osaproxy.ReadTable(OSA20XInternalDefinitions.TableIndex_PowerCalibrationWavelengths);
            var coefficients = osaproxy.ReadTable(OSA20XInternalDefinitions.TableIndex_PowerCalibrationCoefficients);
            int count = Math.Min(wavelengths.Length, coefficients.Length);

            Calibration databaseEntry = new Calibration();
            databaseEntry.wavelengths = new float[count];
            databaseEntry.coefficients = new float[count];

            for (int i = 0; i < count; i++)
            {
                databaseEntry.wavelengths[i] = wavelengths[i];
                // The stored thousandths are turned back into coefficients, so 1234 becomes 1.234.
                databaseEntry.coefficients[i] = (float)(coefficients[i] / 1000.0);
            }

            // Counting stops at the first zero wavelength, so only the leading run of positive
            // wavelengths counts as coefficients.
            databaseEntry.numberOfCoefficients = 0;
            foreach (var wavelength in databaseEntry.wavelengths)
            {
                if (wavelength > 0)
                {
                    ++databaseEntry.numberOfCoefficients;
                }
                else
                    break;
            }

            databaseEntry.powerOffset = osaproxy.ReadParameter_Unsigned(OSA20XInternalDefinitions.Parameter_PowerCalibrationOffset);
            // These two parameter values become the channel's detector wavelength bounds.
            var detectorMinWavelength = osaproxy.ReadParameter_Unsigned(11);
            var detectorMaxWavelength = osaproxy.ReadParameter_Unsigned(12);

            var channelData = new ChannelCalibrationAndWorkset();
            channelData.PowerCalibrationFull = databaseEntry;
            channelData.WorksetFull = new WorkSet(databaseEntry);
            channelData.Identifier = "1";
            channelData.DetectorMinWavelength = detectorMinWavelength;
            channelData.DetectorMaxWavelength = detectorMaxWavelength;
            var database = new List<ChannelCalibrationAndWorkset>();
            database.Add(channelData);

            return database;
        }

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool UpdateWorkSet(float newFactor, WorkSet workSet)
        {
            // The old offset is saved so it can be restored if the adjustment fails.
            var powOfs = workSet.powerOffset;
            var powOfsSafe = powOfs;
            // Rejects a scaled offset whose product with 65.535 would pass the largest value both
            // 16-bit fields can hold.
            if (newFactor * powOfsSafe > 65535f * 65.535f)
            {
                return false;
            }

            workSet.powerOffset = (UInt32)(newFactor * powOfs);

            if (!AdjustWorkSetValues(workSet))
            {
                workSet.powerOffset = powOfsSafe;
                return false;
            }

            return true;
        }

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool AdjustWorkSetValues(WorkSet workSet)
        {
            float pOffF = workSet.powerOffset;
            float maxCoeff = (float)workSet.HighestCoefficient();
            if ((float)workSet.LowestCoefficient() <= 0 || workSet.powerOffset == 0) return false;

            // Do we need adjusting?
            if (pOffF <= 65535f && maxCoeff <= 65.535f) return true;

            float factor = 1.0f;
            if ((double)maxCoeff * pOffF > 65535f * 65.535f)
            {
                return false;
            }

            // An offset too large for 16 bits is clamped, and coefficients are scaled up to match.
            // An offset of 100000 with largest coefficient 2 gives factor ≈1.526, offset 65535,
            // coefficient ≈3.052, and the product stays about 200000.
            if (pOffF > 65535f)
            {
                factor = (pOffF / 65535f);
                pOffF = 65535f;
            }
            else if (maxCoeff >= 65.535f)
            {
                factor = (float)(65.535f / (double)maxCoeff);
                pOffF = (pOffF / factor);
            }

            // Flooring and rechecking guards against float rounding pushing the offset past 16
            // bits.
            var pOff = (UInt32)Math.Floor(pOffF);
            if (pOff > 65535)
            {
                return false;
            }

            workSet.powerOffset = pOff;

            for (var i = 0; i < workSet.m_data.Count; ++i)
            {
                // Every coefficient is scaled by the same factor, and the clamp keeps rounding
                // from exceeding 65.535, which is 65535 after the ×1000 encoding.
                var newY = Math.Min(workSet.m_data[i].Y * factor, 65.535f);
                workSet.m_data[i].Y = newY;
            }

            return true;
        }
    }
}
