/*
 * Exports and imports spectra as two-column CSV text or as serialized SpectrumXY XML, reporting
 * problems through an out message. The writers pass their output to ToolValidation for file
 * handling, and both readers return only the intensity values as a double array, or null on
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;
using Thorlabs.SpectraData;

namespace Thorlabs.ManagedClient.CompactSpectrograph.Data
{
    public static class TextualIO
    {
        #region Static Methods

        /// <summary>
        /// Writes a header row and one "x,y" row per point; the arrays must be non-null, non-empty
        /// and of equal length, otherwise false is returned before ToolValidation is called.
        /// </summary>
        public static bool SerializeCsv(string outputUri, ManagedDevice.CompactSpectrographDriver.Dataset.ISpectrumXY dataset, out string message)
        {
            const char SEPARATOR = ',';
            var headerLine = string.Join(SEPARATOR.ToString(), new[] { "Wavenumbers", "Intensity" });
            var builder = new StringBuilder();
            var wavelength = dataset?.Wavelength;
            var intensity = dataset?.Intensity;
            if (wavelength == null || intensity == null || wavelength.Length == 0 || wavelength.Length != intensity.Length)
            {
                message = "Inconsistent X-Y data, cannot serialize to CSV.";
                return false;
            }

            builder.AppendLine(headerLine);
            for (var element = 0; element < wavelength.Length; element++)
            {
                // The invariant culture is used when the GNUM result is formatted, so a numeric
                // result gets a dot decimal mark whatever the user's locale.
                var line = String.Format(CultureInfo.InvariantCulture, "{0}", ToolValidation.GNUM(wavelength[element]));
                line += String.Format(CultureInfo.InvariantCulture, "{0}{1}", SEPARATOR, ToolValidation.GNUM(intensity[element]));
                builder.AppendLine(line);
            }

            if (builder == null || builder.Length == 0)
            {
                message = "Cannot gather data for textual export";
                return false;
            }

            return ToolValidation.SerializeIntoFile(ToolValidation.SerializationType.Textual, builder, outputUri, out message, true);

        }

        /// <summary>
        /// Skips the first line as a header and returns the second field of every line that splits
        /// into exactly two comma-separated fields; lines with another field count are ignored, but
        /// one unparsable second field makes the whole read return null. Example: a header,
        /// "500,1.5", "501,2e-3" and "note" give [1.5, 0.002]; changing "1.5" to "abc" gives null.
        /// </summary>
        public static double[] DeserializeCsv(string fileDataUri, out string message)
        {
            // message starts as the path, or "empty", so the error texts below can append it.
            message = String.IsNullOrEmpty(fileDataUri) ? "empty" : fileDataUri;
            try
            {
                if (!ToolValidation.CheckInvalidCharsInStringForPath(fileDataUri) || !File.Exists(fileDataUri))
                {
                    message = "Given File does not exist at path: " + message;
                    return null;
                }

                var extension = Path.GetExtension(fileDataUri);
                var textual = File.ReadAllLines(fileDataUri);
                if (textual == null)
                {
                    message = "Cannot open File for reading from given path: " + message;
                    return null;
                }

                if (textual.Length < 2)
                {
                    message = "File does not contain XY data - must be two-column CSV with separator comma, double values in G17 format:\n https://learn.microsoft.com/en-us/dotnet/standard/base-types/standard-numeric-format-strings#GFormatString";
                    return null;
                }

                var totalIn = 0;
                var elements = new List<double>();
                foreach (var line in textual.Skip(1))
                {
                    var columns = line.Split(',');
                    if (columns != null && columns.Length == 2)
                    {
                        totalIn++;
                        // NumberStyles.Number with AllowExponent accepts forms such as "-1.5e3"
                        // with surrounding whitespace; the first column is never parsed.
                        if (double.TryParse(columns[1], NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out var value))
                        {
                            elements.Add(value);
                        }
                    }
                }

                // totalIn counts the two-field lines, so the counts match only when every such
                // line parsed; on success message is set to empty.
                if (elements.Count == totalIn)
                {
                    message = string.Empty;
                    return elements.ToArray();
                }
                else
                {
                    message = "Cannot deserialize dataset from given path: " + message;
                }
            }
            catch (InvalidOperationException ex)
            {
                message = message + Environment.NewLine + (ex.Message ?? "No Message")
                          + Environment.NewLine + string.Join(Environment.NewLine, new[] { (ex.InnerException == null ? "No inner Exception" : (ex.InnerException.Message ?? "No inner details")), ex.ToString() });
            }
            catch (Exception ex)
            {
                message = message + Environment.NewLine + string.Join(Environment.NewLine, new[] { ex.Message ?? "No Message", ex.ToString() });
            }

            return null;
        }

        /// <summary>
        /// Writes the whole dataset through ToolValidation.WriteSerializableObject, using
        /// SpectrumXY as the serialized type.
        /// </summary>
        public static bool SerializeXml(string outputUri, SpectrumXY dataset, out string message)
        {
            return ToolValidation.WriteSerializableObject(dataset, typeof(SpectrumXY), outputUri, out message, false, null);
        }

        /// <summary>
        /// Returns only the Intensity array of a loaded SpectrumXY, dropping the wavelengths; a
        /// load that succeeds with another type sets a type error message, and a failed load keeps
        /// the loader's message.
        /// </summary>
        public static double[] DeserializeXml(string sourceUri, out string message)
        {
            var result = ToolValidation.LoadSerializedObjectWithValidation(sourceUri, typeof(SpectrumXY), out var isLoaded, out message);
            if (isLoaded)
            {
                if(result is SpectrumXY dataset)
                {
                    return dataset?.Intensity;
                }

                message = "The given file does not contain valid dataset of type SpectrumXY";
            }

            return null;
        }

        #endregion
    }
}
