using System;

using Thorlabs.OSA.Interop;

namespace Thorlabs.FTSLib.Statics;

/// <summary>
/// Exports the <see cref="FFTW.NET"/> project to other assemblies.<br/>
/// Interface is managed by the Statics Project. Do not reference the <see cref="FFTW.NET"/> Project directly.
/// </summary>
public interface IExportFFT
{
    /// <summary>
    /// Uses FFT (implemented by FFTW) to convert an input signal either from 
    /// time domain (t) to frequency domain (s<sup>-1</sup> ) or vice versa.<br/>
    /// Calls <see cref="DispatchHandler.Instance"/> to ensure, that a Dispatch Thread is available.
    /// </summary>
    /// <param name="source">
    /// Source buffer to read from.
    /// </param>
    /// <returns>
    /// With FFT Inverse, a array of the time domain will be returned. With FFT direct, a array of the frequency domain will be returned.
    /// </returns>
    /// <exception cref="ArgumentNullException"/>
    /// <exception cref="ObjectDisposedException"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    complex_f[] DirectFFT(ReadOnlyMemory<complex_f> source);
    /// <summary>
    /// Uses FFT (implemented by FFTW) to convert an input signal either from 
    /// time domain (t) to frequency domain (s<sup>-1</sup> ) or vice versa.<br/>
    /// Calls <see cref="DispatchHandler.Instance"/> to ensure, that a Dispatch Thread is available.
    /// </summary>
    /// <param name="source">
    /// Source buffer to read from.
    /// </param>
    /// <returns>
    /// With FFT Inverse, a array of the time domain will be returned. With FFT direct, a array of the frequency domain will be returned.
    /// </returns>
    /// <exception cref="ArgumentNullException"/>
    /// <exception cref="ObjectDisposedException"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    complex_f[] DirectFFT(ReadOnlyMemory<float> source);
    /// <summary>
    /// Uses FFT (implemented by FFTW) to convert an input signal either from 
    /// time domain (t) to frequency domain (s<sup>-1</sup> ) or vice versa.<br/>
    /// Calls <see cref="DispatchHandler.Instance"/> to ensure, that a Dispatch Thread is available.
    /// </summary>
    /// <param name="source">
    /// Source buffer to read from.
    /// </param>
    /// <returns>
    /// With FFT Inverse, a array of the time domain will be returned. With FFT direct, a array of the frequency domain will be returned.
    /// </returns>
    /// <exception cref="ArgumentNullException"/>
    /// <exception cref="ObjectDisposedException"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    complex_f[] DirectFFT(ReadOnlyMemory<double> source);
    /// <summary>
    /// Uses FFT (implemented by FFTW) to convert an input signal either from 
    /// time domain (t) to frequency domain (s<sup>-1</sup> ) or vice versa.<br/>
    /// Calls <see cref="DispatchHandler.Instance"/> to ensure, that a Dispatch Thread is available.
    /// </summary>
    /// <param name="source">
    /// Source buffer to read from.
    /// </param>
    /// <returns>
    /// With FFT Inverse, a array of the time domain will be returned. With FFT direct, a array of the frequency domain will be returned.
    /// </returns>
    /// <exception cref="ArgumentNullException"/>
    /// <exception cref="ObjectDisposedException"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    complex_f[] InverseFFT(ReadOnlyMemory<complex_f> source);
    /// <summary>
    /// From the FFT calculation, calculates the absolute value of the imaginary part.<br/>
    /// Calls <see cref="DispatchHandler.Instance"/> to ensure, that a Dispatch Thread is available.
    /// </summary>
    /// <param name="source">
    /// Source buffer to read from.
    /// </param>
    /// <returns>
    /// With FFT Inverse, a array of the time domain will be returned. With FFT direct, a array of the frequency domain will be returned.
    /// </returns>
    /// <exception cref="ArgumentNullException"/>
    /// <exception cref="ObjectDisposedException"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    /// <exception cref="ArgumentException"></exception>
    float[] ComplexAbs(ReadOnlyMemory<complex_f> source);
    /// <summary>
    /// From the FFT calculation, calculates the phase of the imaginary part.<br/>
    /// Calls <see cref="DispatchHandler.Instance"/> to ensure, that a Dispatch Thread is available.
    /// </summary>
    /// <param name="source">
    /// Source buffer to read from.
    /// </param>
    /// <returns>
    /// With FFT Inverse, a array of the time domain will be returned. With FFT direct, a array of the frequency domain will be returned.
    /// </returns>
    /// <exception cref="ArgumentNullException"/>
    /// <exception cref="ObjectDisposedException"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    /// <exception cref="ArgumentException"></exception>
    float[] ComplexPhase(ReadOnlyMemory<complex_f> source);
}
