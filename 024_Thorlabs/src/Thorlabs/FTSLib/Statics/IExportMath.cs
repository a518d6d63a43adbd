using System;

using PelviRen.Datasets.Scale;

namespace Thorlabs.FTSLib.Statics;

/// <summary>
/// Exports the Math project to other assemblies.<br/>
/// <b>Mechanism is managed by the SPEC_Project. Do not reference the Math Project directly, or use <see cref="ISpectrumCommunicator"/>.</b>
/// </summary>
public interface IExportMath
{
    /// <summary>
    /// Converts a <typeparamref name="T"/>, from a vast variety of units.
    /// </summary>
    /// <remarks>
    /// Exports the <see cref="IXAxisConverter{T}.Convert(T, XUnit, XUnit)"/> - Function from the <see cref="XAxisConverterAggregation"/> Class.
    /// </remarks>
    /// <param name="source"></param>
    /// <param name="current"></param>
    /// <param name="target"></param>
    /// <returns>
    /// Always <i><c>provided</c></i> an <paramref name="target"/> != <see cref="XUnit.Unknown"/>, a <paramref name="source"/> != <see cref="XUnit.Unknown"/>,
    /// <paramref name="current"/> != <paramref name="target"/>.<br/>
    /// Missing parameters will return a copy of the current <paramref name="source"/> with no units changed.<br/>
    /// <i>Unknown units convert to the same value.</i> 
    /// </returns>
    double[] ConvertFromTo(ReadOnlyMemory<double> source, XUnit current, XUnit target);
    /// <summary>
    /// Converts a <typeparamref name="T"/>, from a vast variety of units.
    /// </summary>
    /// <remarks>
    /// Exports the <see cref="IXAxisConverter{T}.Convert(T, XUnit, XUnit)"/> - Function from the <see cref="XAxisConverterAggregation"/> Class.
    /// </remarks>
    /// <param name="source"></param>
    /// <param name="current"></param>
    /// <param name="target"></param>
    /// <returns>
    /// Always <i><c>provided</c></i> an <paramref name="target"/> != <see cref="XUnit.Unknown"/>, a <paramref name="source"/> != <see cref="XUnit.Unknown"/>,
    /// <paramref name="current"/> != <paramref name="target"/>.<br/>
    /// Missing parameters will return a copy of the current <paramref name="source"/> with no units changed.<br/>
    /// <i>Unknown units convert to the same value.</i> 
    /// </returns>
    float[] ConvertFromTo(ReadOnlyMemory<float> source, XUnit current, XUnit target);
    /// <summary>
    /// Converts a <typeparamref name="T"/>, from a vast variety of units.
    /// </summary>
    /// <remarks>
    /// Exports the <see cref="IXAxisConverter{T}.Convert(T, XUnit, XUnit)"/> - Function from the <see cref="XAxisConverterAggregation"/> Class.
    /// </remarks>
    /// <param name="source"></param>
    /// <param name="current"></param>
    /// <param name="target"></param>
    /// <returns>
    /// Always <i><c>provided</c></i> an <paramref name="target"/> != <see cref="XUnit.Unknown"/>, a <paramref name="source"/> != <see cref="XUnit.Unknown"/>,
    /// <paramref name="current"/> != <paramref name="target"/>.<br/>
    /// Missing parameters will return a copy of the current <paramref name="source"/> with no units changed.<br/>
    /// <i>Unknown units convert to the same value.</i> 
    /// </returns>
    double ConvertFromTo(double source, XUnit current, XUnit target);
    /// <summary>
    /// Converts a <typeparamref name="T"/>, from a vast variety of units.
    /// </summary>
    /// <remarks>
    /// Exports the <see cref="IXAxisConverter{T}.Convert(T, XUnit, XUnit)"/> - Function from the <see cref="XAxisConverterAggregation"/> Class.
    /// </remarks>
    /// <param name="source"></param>
    /// <param name="current"></param>
    /// <param name="target"></param>
    /// <returns>
    /// Always <i><c>provided</c></i> an <paramref name="target"/> != <see cref="XUnit.Unknown"/>, a <paramref name="source"/> != <see cref="XUnit.Unknown"/>,
    /// <paramref name="current"/> != <paramref name="target"/>.<br/>
    /// Missing parameters will return a copy of the current <paramref name="source"/> with no units changed.<br/>
    /// <i>Unknown units convert to the same value.</i> 
    /// </returns>
    float ConvertFromTo(float source, XUnit current, XUnit target);
}
