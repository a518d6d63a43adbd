using System;

using PelviRen.Datasets.Scale;

using Thorlabs.OSA.Interop;

namespace Thorlabs.FTSLib.Statics;

/// <summary>
/// Exports the Analysis Mechanism from the Visualize Results Project.<br/>
/// This interface is managed by the Statics Project and references the SPEC Project. Do not reference the Visualize Results Project directly.
/// </summary>
public interface IExportAnalysis
{
    /// <summary>
    /// Finds the peaks above a certain peak height.
    /// </summary>
    /// <param name="xData">x-scale values</param>
    /// <param name="yData">y-Axis values</param>
    /// <param name="yAxisUnit">
    /// <see cref="YScaleUnitDictionary.Units"/>
    /// </param>
    /// <param name="startIdx">Skip values before start offset (<paramref name="startIdx"/>) 
    /// <br/>-or-<br/>
    /// stop at an offset (<paramref name="startIdx"/> &gt; <paramref name="stopIdx"/>) 
    /// <br/>-or-<br/>Pass <seealso cref="uint.MaxValue"/> (e.g. for <c>len_t</c>) to skip NaN values at the front.</param>
    /// <param name="stopIdx">
    /// Stop before stop offset (<paramref name="stopIdx"/>)
    /// <br/>-or-<br/>
    /// stop at an offset (<paramref name="startIdx"/> &gt; <paramref name="stopIdx"/>) 
    /// <br/>-or-<br/>Pass <seealso cref="uint.MaxValue"/> (e.g. for <c>len_t</c>) to skip NaN values at the back.
    /// </param>
    /// <param name="threshold">Prominence of the peaks. Use a threshold, to punish smallest peaks rather than defining a minimum peak height.</param>
    /// <param name="minPeakHeight_dB">Minimum peak height.</param>
    /// <param name="peakBuffer">Peak buffer, with a <paramref name="maxPeaks"/>, long.</param>
    /// <param name="maxPeaks">Amount of peaks that will be writen into the <paramref name="peakBuffer"/>, at most.</param>
    /// <returns>Amount of "Peaks" (/ Maximums from the input) that have a minimum peak height, defined in <paramref name="minPeakHeight_dB"/>.</returns>
    int FindPeaksArrayXyDouble(ReadOnlyMemory<double> xData, ReadOnlyMemory<double> yData, YUnit yAxisUnit, uint startIdx, uint stopIdx, float threshold, float minPeakHeight_dB, Memory<peak_t> peakBuffer, uint maxPeaks);
    /// <summary>
    /// Finds the peaks above a certain peak height.
    /// </summary>
    /// <param name="xData">x-scale values</param>
    /// <param name="yData">y-Axis values</param>
    /// <param name="yAxisUnit">
    /// <see cref="YScaleUnitDictionary.Units"/>
    /// </param>
    /// <param name="startIdx">Skip values before start offset (<paramref name="startIdx"/>) 
    /// <br/>-or-<br/>
    /// stop at an offset (<paramref name="startIdx"/> &gt; <paramref name="stopIdx"/>) 
    /// <br/>-or-<br/>Pass <seealso cref="uint.MaxValue"/> (e.g. for <c>len_t</c>) to skip NaN values at the front.</param>
    /// <param name="stopIdx">
    /// Stop before stop offset (<paramref name="stopIdx"/>)
    /// <br/>-or-<br/>
    /// stop at an offset (<paramref name="startIdx"/> &gt; <paramref name="stopIdx"/>) 
    /// <br/>-or-<br/>Pass <seealso cref="uint.MaxValue"/> (e.g. for <c>len_t</c>) to skip NaN values at the back.
    /// </param>
    /// <param name="threshold">Prominence of the peaks. Use a threshold, to punish smallest peaks rather than defining a minimum peak height.</param>
    /// <param name="minPeakHeight_dB">Minimum peak height.</param>
    /// <param name="peakBuffer">Peak buffer, with a <paramref name="maxPeaks"/>, long.</param>
    /// <param name="maxPeaks">Amount of peaks that will be writen into the <paramref name="peakBuffer"/>, at most.</param>
    /// <returns>Amount of "Peaks" (/ Maximums from the input) that have a minimum peak height, defined in <paramref name="minPeakHeight_dB"/>.</returns>
    int FindPeaksArrayXyFloat(ReadOnlyMemory<float> xData, ReadOnlyMemory<float> yData, YUnit yAxisUnit, uint startIdx, uint stopIdx, float threshold, float minPeakHeight_dB, Memory<peak_t> peakBuffer, uint maxPeaks);
    /// <summary>
    /// Finds the valley.
    /// </summary>
    /// <param name="xData">x-scale values</param>
    /// <param name="yData">y-Axis values</param>
    /// <param name="yAxisUnit">
    /// <see cref="YScaleUnitDictionary.Units"/>
    /// </param>
    /// <param name="startIdx">Skip values before start offset (<paramref name="startIdx"/>) 
    /// <br/>-or-<br/>
    /// stop at an offset (<paramref name="startIdx"/> &gt; <paramref name="stopIdx"/>) 
    /// <br/>-or-<br/>Pass <seealso cref="uint.MaxValue"/> (e.g. for <c>len_t</c>) to skip NaN values at the front.</param>
    /// <param name="stopIdx">
    /// Stop before stop offset (<paramref name="stopIdx"/>)
    /// <br/>-or-<br/>
    /// stop at an offset (<paramref name="startIdx"/> &gt; <paramref name="stopIdx"/>) 
    /// <br/>-or-<br/>Pass <seealso cref="uint.MaxValue"/> (e.g. for <c>len_t</c>) to skip NaN values at the back.
    /// </param>
    /// <param name="threshold">Prominence of the peaks. Use a threshold, to punish smallest peaks rather than defining a minimum peak height.</param>
    /// <param name="minValleyDepth_dB">Minimum valley depth.</param>
    /// <param name="valleyBuffer">
    /// Valley buffer, with a <paramref name="maxValleys"/>, long. As well as a <paramref name="minValleyDepth_dB"/>.
    /// </param>
    /// <param name="maxValleys">
    /// Amount of valleys that will be writen into the <paramref name="valleyBuffer"/>, at most.
    /// </param>
    /// <returns>
    /// Amount of "Valleys" (/ Minimums from the input) that have a minimum valley depth, defined in <paramref name="minValleyDepth_dB"/>.
    /// </returns>
    int FindValleysArrayXyDouble(ReadOnlyMemory<double> xData, ReadOnlyMemory<double> yData, YUnit yAxisUnit,  uint startIdx, uint stopIdx, float threshold, float minValleyDepth_dB, Memory<valley_t> valleyBuffer, uint maxValleys);
    /// <summary>
    /// Finds the valley.
    /// </summary>
    /// <param name="xData">x-scale values</param>
    /// <param name="yData">y-Axis values</param>
    /// <param name="yAxisUnit">
    /// <see cref="YScaleUnitDictionary.Units"/>
    /// </param>
    /// <param name="startIdx">Skip values before start offset (<paramref name="startIdx"/>) 
    /// <br/>-or-<br/>
    /// stop at an offset (<paramref name="startIdx"/> &gt; <paramref name="stopIdx"/>) 
    /// <br/>-or-<br/>Pass <seealso cref="uint.MaxValue"/> (e.g. for <c>len_t</c>) to skip NaN values at the front.</param>
    /// <param name="stopIdx">
    /// Stop before stop offset (<paramref name="stopIdx"/>)
    /// <br/>-or-<br/>
    /// stop at an offset (<paramref name="startIdx"/> &gt; <paramref name="stopIdx"/>) 
    /// <br/>-or-<br/>Pass <seealso cref="uint.MaxValue"/> (e.g. for <c>len_t</c>) to skip NaN values at the back.
    /// </param>
    /// <param name="threshold">Prominence of the peaks. Use a threshold, to punish smallest peaks rather than defining a minimum peak height.</param>
    /// <param name="minValleyDepth_dB">Minimum valley depth.</param>
    /// <param name="valleyBuffer">
    /// Valley buffer, with a <paramref name="maxValleys"/>, long.
    /// </param>
    /// <param name="maxValleys">Amount of valleys that will be writen into the <paramref name="valleyBuffer"/>, at most.</param>
    /// <returns>
    /// Amount of "Valleys" (/ Minimums from the input) that have a minimum valley depth, defined in <paramref name="minValleyDepth_dB"/>.
    /// </returns>
    int FindValleysArrayXyFloat(ReadOnlyMemory<float> xData, ReadOnlyMemory<float> yData, YUnit yAxisUnit, uint startIdx, uint stopIdx, float threshold, float minValleyDepth_dB, Memory<valley_t> valleyBuffer, uint maxValleys);
}
