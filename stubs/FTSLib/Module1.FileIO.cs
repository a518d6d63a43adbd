// Replacement of the native FTS library (FTSLib), which is not part of this source tree: spectrum
// files. CSV (format 1) and TXT (format 3) are text: per spectrum a block of "# key = value"
// header lines followed by one line per point with x, y and, when present, the phase. All other
// formats (.spc, .spf2, .mat, zipped text, JCAMP, HITRAN, .spf2x, .xml) are written in this
// library's own binary container, not in the instrument maker's formats:
//   "FTSLIBC1" (8 bytes), int32 number of spectra, then per spectrum the spectrum_t header
//   (sizeof(spectrum_t) bytes, array pointers zeroed), uint32 length, byte flags (1 = x array,
//   2 = phase array), float32 values, x and phase arrays, int32 log length and the log bytes.
// All numbers are little-endian. Reading recognises the container by its first eight bytes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

internal static unsafe partial class Module1
{
    private static readonly byte[] ContainerMagic = Encoding.ASCII.GetBytes("FTSLIBC1");

    internal const int FILE_FORMAT_CSV = 1, FILE_FORMAT_TXT = 3, FILE_FORMAT_NUM = 11;

    /// <summary>
    /// Column separator and line end of text files (LibSettings).
    /// </summary>
    internal static string TextFileColumnSeparator = ",";

    internal static string TextFileNewLine = "\r\n";

    private static bool IsContainer(string path)
    {
        using (FileStream stream = File.OpenRead(path))
        {
            byte[] head = new byte[ContainerMagic.Length];
            return stream.Read(head, 0, head.Length) == head.Length && head.SequenceEqual(ContainerMagic);
        }
    }

    /// <summary>
    /// Writes the spectra to path in the format (FTSSpectrumFileFormat code).
    /// </summary>
    internal static int WriteSpectra(IList<IntPtr> spectra, string path, int fileFormat)
    {
        if (null == spectra || 0 == spectra.Count || string.IsNullOrEmpty(path))
        {
            return ParameterError;
        }
        if (fileFormat < 0 || fileFormat >= FILE_FORMAT_NUM)
        {
            return FileError;
        }
        try
        {
            if (FILE_FORMAT_CSV == fileFormat || FILE_FORMAT_TXT == fileFormat)
            {
                WriteText(spectra, path, TextFileColumnSeparator);
            }
            else
            {
                WriteContainer(spectra, path);
            }
            return SUCCESS;
        }
        catch (IOException)
        {
            return FileIOError;
        }
        catch (UnauthorizedAccessException)
        {
            return FileIOError;
        }
    }

    private static void WriteText(IList<IntPtr> spectra, string path, string separator)
    {
        StringBuilder text = new StringBuilder();
        for (int s = 0; s < spectra.Count; s++)
        {
            spectrum_t* spec = (spectrum_t*)spectra[s];
            Action<string, object> header = (key, value) => text.Append("# ").Append(key).Append(" = ").Append(Convert.ToString(value, CultureInfo.InvariantCulture)).Append(TextFileNewLine);
            header("Spectrum", s);
            header("Name", SelteTia.SpectrumStruct.GetText(spec->name, 32));
            header("Comment", SelteTia.SpectrumStruct.GetText(spec->commentLong, 4096).Replace("\r", " ").Replace("\n", " "));
            header("Type", spec->type);
            header("XAxisUnit", spec->xAxisUnit);
            header("YAxisUnit", spec->yAxisUnit);
            header("Date", spec->date);
            header("Time", spec->time);
            header("AverageNum", spec->averageNum);
            header("Resolution", spec->resolution.ToString("R", CultureInfo.InvariantCulture));
            header("ExcitationWavelength_nm", spec->excitationWavelength_nm.ToString("R", CultureInfo.InvariantCulture));
            header("SamplingDistance_cm_vac", spec->samplingDistance_cm_vac.ToString("R", CultureInfo.InvariantCulture));
            header("PhiFormat", HasPhi(spec) ? spec->phiValueFormat : 0);
            double[] x = GetX(spec);
            for (uint i = 0; i < spec->length; i++)
            {
                text.Append(((float)x[i]).ToString("R", CultureInfo.InvariantCulture)).Append(separator).Append(spec->I[i].ToString("R", CultureInfo.InvariantCulture));
                if (HasPhi(spec))
                {
                    text.Append(separator).Append(spec->phi[i].ToString("R", CultureInfo.InvariantCulture));
                }
                text.Append(TextFileNewLine);
            }
        }
        File.WriteAllText(path, text.ToString(), new UTF8Encoding(false));
    }

    private static void WriteContainer(IList<IntPtr> spectra, string path)
    {
        using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
        {
            writer.Write(ContainerMagic);
            writer.Write(spectra.Count);
            foreach (IntPtr pointer in spectra)
            {
                spectrum_t* spec = (spectrum_t*)pointer;
                spectrum_t header = *spec;
                header.I = null;
                header.x = null;
                header.phi = null;
                header.logData = null;
                byte[] headerBytes = new byte[sizeof(spectrum_t)];
                Marshal.Copy(new IntPtr(&header), headerBytes, 0, headerBytes.Length);
                writer.Write(headerBytes);
                writer.Write(spec->length);
                writer.Write((byte)((HasXArray(spec) ? 1 : 0) | (HasPhi(spec) ? 2 : 0)));
                for (uint i = 0; i < spec->length; i++)
                {
                    writer.Write(spec->I[i]);
                }
                for (uint i = 0; HasXArray(spec) && i < spec->length; i++)
                {
                    writer.Write(spec->x[i]);
                }
                for (uint i = 0; HasPhi(spec) && i < spec->length; i++)
                {
                    writer.Write(spec->phi[i]);
                }
                byte[] log = GetLog(spec);
                writer.Write(log.Length);
                writer.Write(log);
            }
        }
    }

    /// <summary>
    /// Number of spectra in the file, or a negative FTSFlag code when it cannot be read.
    /// </summary>
    internal static int CountSpectra(string path)
    {
        if (!File.Exists(path))
        {
            return -FileError;
        }
        try
        {
            if (IsContainer(path))
            {
                using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
                {
                    reader.ReadBytes(ContainerMagic.Length);
                    return reader.ReadInt32();
                }
            }
            return ReadTextBlocks(path).Count;
        }
        catch (IOException)
        {
            return -FileIOError;
        }
    }

    /// <summary>
    /// Reads spectrum number index of the file into spec.
    /// </summary>
    internal static int ReadSpectrum(spectrum_t* spec, string path, uint index)
    {
        if (null == spec || string.IsNullOrEmpty(path))
        {
            return ParameterError;
        }
        if (!File.Exists(path))
        {
            return FileError;
        }
        try
        {
            return IsContainer(path) ? ReadContainer(spec, path, index) : ReadText(spec, path, index);
        }
        catch (EndOfStreamException)
        {
            return EndOfFile;
        }
        catch (FormatException)
        {
            return DataError;
        }
        catch (IOException)
        {
            return FileIOError;
        }
    }

    private static int ReadContainer(spectrum_t* spec, string path, uint index)
    {
        using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
        {
            reader.ReadBytes(ContainerMagic.Length);
            int count = reader.ReadInt32();
            if (index >= count)
            {
                return SpectrumNotFound;
            }
            for (uint s = 0; ; s++)
            {
                byte[] headerBytes = reader.ReadBytes(sizeof(spectrum_t));
                uint length = reader.ReadUInt32();
                byte flags = reader.ReadByte();
                int arrays = 1 + ((flags & 1) != 0 ? 1 : 0) + ((flags & 2) != 0 ? 1 : 0);
                if (s < index)
                {
                    reader.BaseStream.Seek((long)arrays * length * sizeof(float), SeekOrigin.Current);
                    reader.BaseStream.Seek(reader.ReadInt32(), SeekOrigin.Current);
                    continue;
                }
                if (headerBytes.Length != sizeof(spectrum_t))
                {
                    throw new EndOfStreamException();
                }
                spectrum_t header;
                Marshal.Copy(headerBytes, 0, new IntPtr(&header), headerBytes.Length);
                CopyHeader(spec, &header);
                Reallocate(spec, length, 0 != (flags & 1), 0 != (flags & 2));
                spec->phiValueFormat = 0 != (flags & 2) ? (0 != header.phiValueFormat ? header.phiValueFormat : (byte)1) : (byte)0;
                for (uint i = 0; i < length; i++)
                {
                    spec->I[i] = reader.ReadSingle();
                }
                for (uint i = 0; 0 != (flags & 1) && i < length; i++)
                {
                    spec->x[i] = reader.ReadSingle();
                }
                for (uint i = 0; 0 != (flags & 2) && i < length; i++)
                {
                    spec->phi[i] = reader.ReadSingle();
                }
                SetLog(spec, reader.ReadBytes(reader.ReadInt32()));
                return SUCCESS;
            }
        }
    }

    /// <summary>
    /// The text file as blocks of (header, data lines); lines before the first header belong
    /// to the first block.
    /// </summary>
    private static List<KeyValuePair<Dictionary<string, string>, List<string>>> ReadTextBlocks(string path)
    {
        var blocks = new List<KeyValuePair<Dictionary<string, string>, List<string>>>();
        KeyValuePair<Dictionary<string, string>, List<string>>? current = null;
        foreach (string raw in File.ReadAllLines(path))
        {
            string line = raw.Trim();
            if (0 == line.Length)
            {
                continue;
            }
            if (line.StartsWith("#"))
            {
                int equal = line.IndexOf('=');
                string key = (equal > 0 ? line.Substring(1, equal - 1) : line.Substring(1)).Trim();
                string value = equal > 0 ? line.Substring(equal + 1).Trim() : string.Empty;
                if (null == current || ("Spectrum" == key && (current.Value.Value.Count > 0 || current.Value.Key.ContainsKey("Spectrum"))))
                {
                    current = new KeyValuePair<Dictionary<string, string>, List<string>>(new Dictionary<string, string>(), new List<string>());
                    blocks.Add(current.Value);
                }
                current.Value.Key[key] = value;
                continue;
            }
            if (null == current)
            {
                current = new KeyValuePair<Dictionary<string, string>, List<string>>(new Dictionary<string, string>(), new List<string>());
                blocks.Add(current.Value);
            }
            current.Value.Value.Add(line);
        }
        return blocks;
    }

    private static int ReadText(spectrum_t* spec, string path, uint index)
    {
        var blocks = ReadTextBlocks(path);
        if (index >= blocks.Count)
        {
            return SpectrumNotFound;
        }
        Dictionary<string, string> header = blocks[(int)index].Key;
        List<string> lines = blocks[(int)index].Value;
        char[] separators = { ',', ';', '\t', ' ' };
        List<double> x = new List<double>(), y = new List<double>(), phi = new List<double>();
        foreach (string line in lines)
        {
            string[] fields = line.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length < 2)
            {
                return DataError;
            }
            x.Add(double.Parse(fields[0], CultureInfo.InvariantCulture));
            y.Add(double.Parse(fields[1], CultureInfo.InvariantCulture));
            if (fields.Length > 2)
            {
                phi.Add(double.Parse(fields[2], CultureInfo.InvariantCulture));
            }
        }
        Func<string, string, string> get = (key, fallback) => header.ContainsKey(key) ? header[key] : fallback;
        FreeSpectrumArrays(spec);
        *spec = default(spectrum_t);
        InitializeSpectrumHeader(spec);
        SetData(spec, x.ToArray(), y.ToArray(), 0, 0, phi.Count == y.Count && phi.Count > 0 ? phi.ToArray() : null);
        SelteTia.SpectrumStruct.SetText(spec->name, 32, get("Name", Path.GetFileNameWithoutExtension(path)));
        SelteTia.SpectrumStruct.SetText(spec->commentLong, 4096, get("Comment", string.Empty));
        SelteTia.SpectrumStruct.SetText(spec->comment, 128, get("Comment", string.Empty));
        spec->type = ushort.Parse(get("Type", "99"), CultureInfo.InvariantCulture);
        spec->xAxisUnit = ushort.Parse(get("XAxisUnit", X_UNIT_CM_1.ToString()), CultureInfo.InvariantCulture);
        spec->yAxisUnit = ushort.Parse(get("YAxisUnit", Y_UNIT_AU.ToString()), CultureInfo.InvariantCulture);
        spec->date = uint.Parse(get("Date", "0"), CultureInfo.InvariantCulture);
        spec->time = uint.Parse(get("Time", "0"), CultureInfo.InvariantCulture);
        spec->averageNum = uint.Parse(get("AverageNum", "1"), CultureInfo.InvariantCulture);
        spec->resolution = float.Parse(get("Resolution", "0"), CultureInfo.InvariantCulture);
        spec->excitationWavelength_nm = double.Parse(get("ExcitationWavelength_nm", "0"), CultureInfo.InvariantCulture);
        spec->samplingDistance_cm_vac = double.Parse(get("SamplingDistance_cm_vac", "0"), CultureInfo.InvariantCulture);
        if (HasPhi(spec))
        {
            spec->phiValueFormat = byte.Parse(get("PhiFormat", "1"), CultureInfo.InvariantCulture);
        }
        UpdateWaveNumberRange(spec);
        return SUCCESS;
    }

    public static int FTS_CountSpectraInFile(sbyte* utf8Path)
    {
        return CountSpectra(FromUTF8(utf8Path));
    }

    public static int FTS_ReadSpectrum_indexed(spectrum_t* spec, sbyte* utf8Path, uint spectrumToRead)
    {
        return ReadSpectrum(spec, FromUTF8(utf8Path), spectrumToRead);
    }

    public static int FTS_WriteSpectrum(spectrum_t* spec, sbyte* utf8Path, int fileFormat)
    {
        if (null == spec)
        {
            return ParameterError;
        }
        return WriteSpectra(new[] { new IntPtr(spec) }, FromUTF8(utf8Path), fileFormat);
    }

    /// <summary>
    /// Instrument information files belong to real instruments; the file must exist, its
    /// content is not used by the simulated instruments.
    /// </summary>
    public static int FTS_LoadInstrumentInfo(ushort index, sbyte* utf8Path)
    {
        if (index >= MaxInstruments)
        {
            return ParameterError;
        }
        return File.Exists(FromUTF8(utf8Path)) ? SUCCESS : FileError;
    }
}
