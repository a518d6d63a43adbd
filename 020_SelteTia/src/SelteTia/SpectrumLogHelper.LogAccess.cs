using System.Text;

namespace SelteTia;

/// <summary>
/// The log of a spectrum is text in its native log buffer: XML logs as UTF-16, the older logs
/// as single-byte text.
/// </summary>
public partial class SpectrumLogHelper
{
    public unsafe bool SpectrumHasNoLogData()
    {
        return !parentSpectrum.ContainsLogData();
    }

    public unsafe string ReadLogAsUTF16String()
    {
        byte[] log = Module1.GetLog(parentSpectrum.Contents());
        return Encoding.Unicode.GetString(log, 0, log.Length - log.Length % 2).TrimEnd('\0');
    }

    public unsafe string ReadLogAsANSIString()
    {
        byte[] log = Module1.GetLog(parentSpectrum.Contents());
        int length = System.Array.IndexOf(log, (byte)0);
        return Encoding.Default.GetString(log, 0, length < 0 ? log.Length : length);
    }

    public unsafe void SetLogData(string text)
    {
        Module1.SetLog(parentSpectrum.Contents(), Encoding.Unicode.GetBytes(text ?? string.Empty));
    }

    internal unsafe void SetLogDataAsANSI(string text)
    {
        Module1.SetLog(parentSpectrum.Contents(), Encoding.Default.GetBytes(text ?? string.Empty));
    }
}
