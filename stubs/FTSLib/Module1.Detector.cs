// Replacement of the native FTS library (FTSLib), which is not part of this source tree: the
// detector records of the instrument blocks (ADC bits, wavenumber range, power calibration and
// gain levels), kept per block and channel.
using System;
using System.Collections.Generic;

internal static unsafe partial class Module1
{
    /// <summary>
    /// Gain levels of the simulated detectors.
    /// </summary>
    internal static readonly double[] GainLevels = { 1.0, 10.0, 100.0, 1000.0 };

    internal class DetectorRecord
    {
        public uint AdcBits = 16;
        public float MinWaveNumber;
        public float MaxWaveNumber;
        public uint CalibrationCount;
        public readonly float[] CalibrationWaveNumber = new float[32];
        public readonly float[] CalibrationCoefficient = new float[32];
        public DateTime CalibrationDate;
        public int DetectorType;
    }

    private static readonly Dictionary<KeyValuePair<IntPtr, int>, DetectorRecord> s_detectors = new Dictionary<KeyValuePair<IntPtr, int>, DetectorRecord>();

    /// <summary>
    /// The record of a channel in an instrument block; a new one takes the range of the
    /// instrument that owns the block.
    /// </summary>
    internal static DetectorRecord Detector(fts_instrument_t* block, int channel)
    {
        lock (s_detectors)
        {
            var key = new KeyValuePair<IntPtr, int>(new IntPtr(block), channel);
            DetectorRecord record;
            if (!s_detectors.TryGetValue(key, out record))
            {
                record = new DetectorRecord();
                for (ushort i = 0; i < MaxInstruments; i++)
                {
                    if (s_instrumentBlocks[i] == new IntPtr(block) && null != Instrument(i))
                    {
                        record.MinWaveNumber = Instrument(i).MinWaveNumber;
                        record.MaxWaveNumber = Instrument(i).MaxWaveNumber;
                    }
                }
                s_detectors[key] = record;
            }
            return record;
        }
    }
}
