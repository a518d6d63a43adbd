/*
 * Contract for analyses of spectra: each method takes one SpectrumStruct, or a list of them, plus
 * range or threshold arguments, and returns its own result type.
 */
using System.Collections.Generic;

namespace SelteTia
{
    public interface IAnalysisInterface
    {
        ColorAnalysisResult GetColor(SpectrumStruct spectrum, double threshold);
        PowerAnalysisResult OpticalPower(SpectrumStruct spec, float xMin, float xMax);
        OSNRAnalysisResult OSNR(SpectrumStruct spec, IEnumerable<double> positions, double Br);
        ORRAnalysisResult ORR(SpectrumStruct spec, float startdistance, float[] distances);
        /// <summary>
        /// Bounds are signed int here, while WavelengthMeter and CoherenceLength take uint, so only
        /// the two track methods can receive negative indices.
        /// </summary>
        PeakTrackAnalysisResult PeakTrack(SpectrumStruct spec, double threshold, double minPeakHeight, int startIndex, int stopIndex, int maxPeakNum);
        ValleyTrackAnalysisResult ValleyTrack(SpectrumStruct spec, double threshold, double minPeakHeight, int startIndex, int stopIndex, int maxValleyNum);
        WavelengthMeterAnalysisResult WavelengthMeter(SpectrumStruct spec, uint startIdx, uint stopIdx);
        /// <summary>
        /// Returns one result for the whole list, of the same type as the single-spectrum call.
        /// </summary>
        WavelengthMeterAnalysisResult WavelengthMeterOnMultipleSpectrums(List<SpectrumStruct> specs, uint startIdx, uint stopIdx);
        CoherenceLengthAnalysisResult CoherenceLength(SpectrumStruct spec, uint startIdx, uint stopIdx);
        CoherenceLengthAnalysisResult CoherenceLengthOnMultipleSpectrums(List<SpectrumStruct> specs, uint startIdx, uint stopIdx);
    }
}
