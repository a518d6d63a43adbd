/*
 * Wraps native FTSLib routines for the forward and inverse FFT and for per-element complex
 * magnitude and phase. Each call turns managed memory into pinned pointers and turns native return
 * codes into exceptions. Real float or double samples are widened into complex_f arrays with a
 * zero imaginary part, then passed to the complex DirectFFT overload. Each public transform first
 * runs CheckInputDataset and allocates a result array of the same length. It then pins source and
 * target for one native call and maps code 0x102 to ArgumentException and any other nonzero code
 * to InvalidOperationException.
 */
namespace RalleLin.Plugins.CCT
{
  using System;
  using System.Buffers;
  using System.Runtime.InteropServices;
  using Thorlabs.OSA.Interop;

  internal static class DirectAccessFFT
  {
    /// <summary>
    /// Status placeholder set before each native call; it is nonzero, so it would fail the success
    /// check if the native call never replaced it.
    /// </summary>
    private const int FTS_NOT_RUN = 0x43;

    [DllImport("FTSLib.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FTS_FFT_Real")]
    private static extern int FTS_FFT_Real(IntPtr inputData, IntPtr dft, uint fftLen);

    /// <summary>
    /// Each native entry point takes raw pointers plus an element count, so both buffers must stay
    /// pinned and hold at least that many elements while the call runs.
    /// </summary>
    [DllImport("FTSLib.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FTS_FFT")]
    private static extern int FTS_FFT(IntPtr inputData, IntPtr dft, uint fftLen);

    [DllImport("FTSLib.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FTS_IFFT")]
    private static extern int FTS_IFFT(IntPtr inputData, IntPtr dft, uint fftLen);

    [DllImport("FTSLib.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FTS_Complex_Abs")]
    private static extern int FTS_Complex_Abs(IntPtr compData, IntPtr abs, uint length);

    [DllImport("FTSLib.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FTS_Complex_Phase")]
    private static extern int FTS_Complex_Phase(IntPtr compData, IntPtr abs, uint length);

    /// <summary>
    /// Each sample becomes a complex value with zero imaginary part, e.g. [1, 2] becomes [(1,0),
    /// (2,0)]; the length check and error mapping then come from the complex overload.
    /// </summary>
    public static complex_f[] DirectFFT(ReadOnlyMemory<float> source)
    {
      int length = CheckInputDataset(source);

      // input as complex
      complex_f[] fftInput = new complex_f[length];
      var spanSource = source.Span;
      for (int i = 0; i < length; i++)
      {
        fftInput[i] = new complex_f(spanSource[i], 0);
      }
      return DirectFFT(fftInput);
    }

    public static complex_f[] DirectFFT(ReadOnlyMemory<double> source)
    {
      int length = CheckInputDataset(source);

      // input as complex
      complex_f[] fftInput = new complex_f[length];
      var spanSource = source.Span;
      for (int i = 0; i < length; i++)
      {
        // complex_f holds single precision, so each double is narrowed before the transform and
        // digits beyond float precision are lost.
        fftInput[i] = new complex_f( (float) spanSource[i], 0);
      }

      return DirectFFT(fftInput);
    }


    /// <summary>
    /// The output has the same length as the input; which lengths the transform accepts is decided
    /// by the native library, and it reports a rejected length with 0x102.
    /// </summary>
    public static complex_f[] DirectFFT(ReadOnlyMemory<complex_f> source)
    {
      int length = CheckInputDataset(source);

      int returnCode = FTS_NOT_RUN;

      complex_f[] dft = new complex_f[length];
      // Wrapping the result array as Memory lets it be pinned through the same MemoryHandle
      // pattern as the source.
      Memory<complex_f> target = dft.AsMemory(0, length);

      unsafe
      {
        // Operation (FFT) will only be executed inside using-body
        using (MemoryHandle pinSource = source.Pin())
        using (MemoryHandle pinTarget = target.Pin())
        {
          // The pointers are valid only inside the using blocks; once the handles are disposed,
          // the garbage collector may move either array.
          returnCode = FTS_FFT((IntPtr)pinSource.Pointer,(IntPtr)pinTarget.Pointer,(uint)length);
        }
      }

      // 0x102 is mapped to an argument error about the length; any other nonzero code becomes
      // InvalidOperationException carrying the function name and the raw code.
      if (returnCode == 0x102)
      {
        throw new ArgumentException("source", String.Format("Source length of {0} is invalid for FFT calculation", length));
      }
      else if (returnCode != 0)
      {
        throw new InvalidOperationException(String.Format("{0} returned an error: {1}", "FTS_FFT", returnCode));
      }

      return dft;
    }

    /// <summary>
    /// Follows the same allocate, pin, call and error-mapping steps as the complex DirectFFT, but
    /// calls FTS_IFFT.
    /// </summary>
    public static complex_f[] InverseFFT(ReadOnlyMemory<complex_f> source)
    {
      int length = CheckInputDataset(source);

      int returnCode = FTS_NOT_RUN;

      complex_f[] dft = new complex_f[length];
      Memory<complex_f> target = dft.AsMemory(0, length);

      unsafe
      {
        // Operation (FFT) will only be executed inside using-body
        using (MemoryHandle pinSource = source.Pin())
        using (MemoryHandle pinTarget = target.Pin())
        {
          returnCode = FTS_IFFT((IntPtr) pinSource.Pointer, (IntPtr) pinTarget.Pointer, (uint) length);
        }
      }

      if (returnCode == 0x102)
      {
        throw new ArgumentException("source", String.Format("Source length of {0} is invalid for iFFT calculation", length));
      }
      else if (returnCode != 0)
      {
        throw new InvalidOperationException(String.Format("{0} returned an error: {1}", "FTS_IFFT", returnCode));
      }

      return dft;
    }

    /// <summary>
    /// Produces one float per complex element, so the result length equals the input length.
    /// </summary>
    public static float[] ComplexAbs(ReadOnlyMemory<complex_f> source)
    {
      int length = CheckInputDataset(source);

      int returnCode = FTS_NOT_RUN;

      float[] result = new float[length];
      Memory<float> target = result.AsMemory(0, length);

      unsafe
      {
        // Operation (FFT) will only be executed inside using-body
        using (MemoryHandle pinSource = source.Pin())
        using (MemoryHandle pinTarget = target.Pin())
        {
          returnCode = FTS_Complex_Abs((IntPtr)pinSource.Pointer, (IntPtr)pinTarget.Pointer, (uint)length);
        }
      }

      if (returnCode == 0x102)
      {
        throw new ArgumentException("source", String.Format("Source length of {0} is invalid for complex number calculation", length));
      }
      else if (returnCode != 0)
      {
        throw new InvalidOperationException(String.Format("{0} returned an error: {1}", "FTS_Complex_Abs", returnCode));
      }

      return result;
    }

    /// <summary>
    /// Same pattern as ComplexAbs, but FTS_Complex_Phase fills the float result with one phase
    /// value per element.
    /// </summary>
    public static float[] ComplexPhase(ReadOnlyMemory<complex_f> source)
    {
      int length = CheckInputDataset(source);

      int returnCode = FTS_NOT_RUN;

      float[] result = new float[length];
      Memory<float> target = result.AsMemory(0, length);

      unsafe
      {
        // Operation (FFT) will only be executed inside using-body
        using (MemoryHandle pinSource = source.Pin())
        using (MemoryHandle pinTarget = target.Pin())
        {
          returnCode = FTS_Complex_Phase((IntPtr)pinSource.Pointer, (IntPtr)pinTarget.Pointer, (uint)length);
        }
      }

      if (returnCode == 0x102)
      {
        throw new ArgumentException("source", String.Format("Source length of {0} is invalid for complex number calculation", length));
      }
      else if (returnCode != 0)
      {
        throw new InvalidOperationException(String.Format("{0} returned an error: {1}", "FTS_Complex_Phase", returnCode));
      }

      return result;
    }


    /// <summary>
    /// Shared by every overload through the generic parameter; it rejects only length 0 and leaves
    /// every other length rule to the native code. The returned length is used to size each result
    /// array.
    /// </summary>
    private static int CheckInputDataset<T>(ReadOnlyMemory<T> source)
    {
      int length = source.Length;
      if (length < 1)
      {
        throw new ArgumentException("source", "Cannot convert empty dataset");
      }

      return length;
    }

    /// <summary>
    /// A positive power of two has exactly one set bit, which n &amp; (n - 1) clears. For example,
    /// 8 &amp; 7 = 1000b &amp; 0111b = 0 gives true, while 6 &amp; 5 = 110b &amp; 101b = 100b gives
    /// false. The n &gt; 0 test rejects 0 and all negatives, including int.MinValue, where the bit
    /// test alone would yield 0.
    /// </summary>
    public static bool IsPowerOfTwo(int n)
    {
      return (n > 0) && ((n & (n - 1)) == 0);
    }
  }
}
