/*
 * Loads a coded-aperture calibration set into the base Calibration properties. The data comes from
 * semicolon-separated CSV files under the Reconstruct and Spectra subfolders of a source
 * directory, plus an excitation record read from XML. UploadCalibrationDatasetCSVAsync drives the
 * sequence. It requires an existing source directory and checks that every Reconstruct path
 * exists. It then runs five loaders concurrently, and three more concurrently only if all of the
 * first five returned true, before calling the base reduction and initialization steps. Within
 * each group the loaders assign different properties, and most report read or parse errors by
 * throwing CodedApertureException rather than returning false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Thorlabs.CodedAperture.Runner;
using Thorlabs.SharedUtils.TraceLog;
using Thorlabs.SpectraData;

namespace Thorlabs.CodedAperture.Calibration
{
    /// <summary>
    /// CSV engine class to implement <see cref="Calibration"/> abstract class
    /// </summary>
    public class CalibrationCSV : Calibration
    {
        /// <summary>
        /// Index 0 is the folder holding every required file and the only folder checked before
        /// loading; index 1 holds the optional reference spectrum.
        /// </summary>
        private static readonly string[] s_sourceFolders = { "Reconstruct", "Spectra" };

        /// <summary>
        /// Paths are relative to _source, and each loader picks its file by position (0 ImageSize,
        /// 1 AlignAdjust, 2 BinaryMask, 3 InvertedMask, 4 MaskRows, 5 FitCoeff, 6 the NIST
        /// spectrum), so reordering this array changes which file each loader reads.
        /// </summary>
        private static readonly string[] s_sourceFiles =
        {
            Path.Combine(s_sourceFolders[0], "ImageSize.csv"),
            Path.Combine(s_sourceFolders[0], "AlignAdjust.csv"),
            Path.Combine(s_sourceFolders[0], "BinaryMask.csv"),
            Path.Combine(s_sourceFolders[0], "InvertedMask.csv"),
            Path.Combine(s_sourceFolders[0], "MaskRows.csv"),
            Path.Combine(s_sourceFolders[0], "FitCoeff.csv"),
            Path.Combine(s_sourceFolders[1], "NistSrm2241.csv")
        };

        public string Source => _source;
        public static string ReferenceCodedApertureFolder => s_sourceFolders[0];
        /// <summary>
        /// Yields the only entry under the Spectra folder, the NIST spectrum path relative to a
        /// calibration root.
        /// </summary>
        public static string ReferenceSpectrumFile => s_sourceFiles.FirstOrDefault(x => x.StartsWith(s_sourceFolders[1]));

        /// <summary>
        /// Defaults to one laser and no extra logging.
        /// </summary>
        public CalibrationCSV(string source, string logPath) : this(source, logPath, 1) { }
        public CalibrationCSV(string source, string logPath, int lasers) : this(source, logPath, lasers, false) { }
        public CalibrationCSV(string source, string logPath, int lasers, bool withLogs) : base(logPath, lasers, withLogs)
        {
            // _source becomes null when the directory is missing, and the later upload then
            // returns false without opening any file.
            _source = SetSource(source);
        }

        private string SetSource(string source)
        {
            if (Directory.Exists(source))
            {
                return source;
            }

            _logger.WriteErrorLog($"Cannot Upload Calibration from {source}");
            return null;
        }

        /// <summary>
        /// Upload CSV-based Calibration along the valid path
        /// </summary>
        /// <returns>
        /// Calibration engine setup flag
        /// </returns>
        public async Task<bool> UploadCalibrationDatasetCSVAsync()
        {
            // An empty or null _source skips both the path checks and the reads, ending in the
            // else branch with _isUploaded false.
            var success = !string.IsNullOrEmpty(_source);
            if (success)
            {
                success = await UploadCalibrationDatasetCSV_CheckPathsAsync();
            }

            if (success)
            {
                // Reduction and initialization run only when every loader succeeded; a loader that
                // throws propagates its CodedApertureException out of this method instead of
                // producing false.
                success = await UploadCalibrationDatasetCSV_ReadAsync();
                _isUploaded = success;
                if (_isUploaded)
                {
                    CalibrationDatasetReduction();
                    InitializeCodedApertureDataset();
                }
            }
            else
            {
                _isUploaded = false;
            }

            return IsUploaded;
        }

        /// <summary>
        /// Source path validator. Any invalid paths cancel the upload process.
        /// </summary>
        public async Task<bool> UploadCalibrationDatasetCSV_CheckPathsAsync()
        {
            var paths = new List<string>();
            var tasks = new List<Task<bool>>();
            // Only the Reconstruct folder and its six files are required; the Spectra folder and
            // NIST file go unchecked, matching the NIST loader, which accepts a missing file.
            foreach (var folder in s_sourceFolders.Where(x => x.StartsWith(s_sourceFolders[0])))
            {
                // source is declared inside the loop, so each lambda captures its own path rather
                // than the last one.
                var source = Path.Combine(_source, folder);
                paths.Add(source);
                tasks.Add(Task.Run(() => UploadCalibrationDatasetCSV_CheckPath(source, true)));
            }

            foreach (var file in s_sourceFiles.Where(x => x.StartsWith(s_sourceFolders[0])))
            {
                var source = Path.Combine(_source, file);
                paths.Add(source);
                tasks.Add(Task.Run(() => UploadCalibrationDatasetCSV_CheckPath(source)));
            }

            // The checks run concurrently on the thread pool, and one missing path makes the whole
            // result false.
            var results = await Task.WhenAll(tasks).ConfigureAwait(false);
            return results.All(x => x);
        }
        private static bool UploadCalibrationDatasetCSV_CheckPath(string path, bool isDirectory = false)
        {
            if (isDirectory)
            {
                return Directory.Exists(path);
            }
            return File.Exists(path);
        }

        /// <summary>
        /// The main part of reading data from CSV datasets. The second one is dependent on latter one.  
        /// </summary>
        /// <returns>
        /// Result of consequential reading sources. Initial processes may interrupt further computation.
        /// </returns>
        private async Task<bool> UploadCalibrationDatasetCSV_ReadAsync()
        {
            // The dependent group starts only after every basic loader returned true; a false
            // result, such as an unreadable ImageSize file or an XML dataset without
            // ExcitationSource, stops here.
            if ((await UploadCalibrationDatasetCSV_ReadBasicAsync()).Any(x => x == false))
            {
                return false;
            }

            return (await UploadCalibrationDatasetCSV_ReadDependentAsync()).All(x => x);
        }
        /// <summary>
        /// Task.WhenAll waits for all five tasks and, if any threw, rethrows the first exception on
        /// await.
        /// </summary>
        private async Task<bool[]> UploadCalibrationDatasetCSV_ReadBasicAsync()
        {
            return await Task.WhenAll(new List<Task<bool>>
            {
                Task.Run(() => LoadCalibrationDir_ImageSize()),
                Task.Run(() => LoadCalibrationDir_MaskBinary()),
                Task.Run(() => LoadCalibrationDir_MaskInv()),
                Task.Run(() => LoadCalibrationDir_AlignAdjust()),
                Task.Run(() => LoadCalibrationXML_Raman())
            });
        }
        private async Task<bool[]> UploadCalibrationDatasetCSV_ReadDependentAsync()
        {
            return await Task.WhenAll(new List<Task<bool>>
            {
                Task.Run(() => LoadCalibrationDir_MaskRows()),
                Task.Run(() => LoadCalibrationDir_FitCoeff()),
                Task.Run(() => LoadCalibrationDir_NistSpectra())
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Keeps only the two keys below from key;value lines, so CalibrationScriptVersion;A sets
        /// Version to A; other keys and lines with fewer than two fields are ignored. A read error
        /// is logged and returned as false instead of thrown.
        /// </summary>
        private bool LoadCalibrationDir_ImageSize()
        {
            var path = Path.Combine(_source, s_sourceFiles[0]);
            try
            {
                foreach (var line in File.ReadAllLines(path))
                {
                    var parts = line.Split(';');
                    if (parts.GetLength(0) > 1)
                    {
                        switch (parts[0])
                        {
                            case "CalibrationScriptVersion":
                                Version = parts[1];
                                continue;

                            case "CalibrationDate":
                                Date = parts[1];
                                continue;

                            default:
                                continue;
                        }
                    }
                }

                return true;
            }
            catch (Exception)
            {
                _logger.WriteErrorLog($"Cannot read calibration data from file {path}");
                return false;
            }
        }
        private bool LoadCalibrationDir_MaskBinary()
        {
            var path = Path.Combine(_source, s_sourceFiles[2]);
            try
            {
                var lines = File.ReadAllLines(path).ToList();
                lines.RemoveAt(0);
                var productionSeries = lines.First().Split(';');
                if (productionSeries.GetLength(0) > 0)
                {
                    ProductionSeries = productionSeries[0];
                }
                // Drops the series line and the line after it, so the loop starts at the file's
                // fourth line.
                lines.RemoveRange(0, 2);
                var tmpMask = new List<List<double>>();
                var totalOrder = int.MaxValue;
                foreach (var line in lines)
                {
                    var parts = line.Split(';');
                    var tmpRow = new List<double>();
                    foreach (var part in parts)
                    {
                        tmpRow.Add(double.Parse(part, System.Globalization.CultureInfo.InvariantCulture));
                    }
                    if (totalOrder > tmpRow.Count)
                    {
                        totalOrder = tmpRow.Count;
                    }
                    tmpMask.Add(tmpRow);
                    if (tmpRow.Sum() == 0)
                    {
                        Central = tmpMask.Count - 1;
                    }
                }
                var tmpBinaryMask = new float[tmpMask.Count, totalOrder];
                for (var j = 0; j < tmpMask.Count; ++j)
                {
                    for (var i = 0; i < totalOrder; ++i)
                    {
                        tmpBinaryMask[j, i] = (float)tmpMask[j][i];
                    }
                }
                Order = totalOrder;
                BinaryMask = tmpBinaryMask;
            }
            catch (Exception e)
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.CalibrationDataCSV,
                    $"Cannot read calibration data from file {path}", e);
            }

            return true;
        }
        /// <summary>
        /// Skips three header lines and copies the remaining rows, cut to the shortest row, into
        /// the jagged Operator array; rows 0.5;1;2 and 3;4 give [[0.5,1],[3,4]].
        /// </summary>
        private bool LoadCalibrationDir_MaskInv()
        {
            var path = Path.Combine(_source, s_sourceFiles[3]);
            try
            {
                var lines = File.ReadAllLines(path).ToList();
                lines.RemoveRange(0, 3);
                var tmpMask = new List<List<double>>();
                var totalOrder = int.MaxValue;
                foreach (var line in lines)
                {
                    var parts = line.Split(';');
                    var tmpRow = new List<double>();
                    foreach (var part in parts)
                    {
                        tmpRow.Add(double.Parse(part, System.Globalization.CultureInfo.InvariantCulture));
                    }
                    if (totalOrder > tmpRow.Count)
                    {
                        totalOrder = tmpRow.Count;
                    }
                    tmpMask.Add(tmpRow);
                }
                var tmpMaskInv = new float[tmpMask.Count, totalOrder];
                var tmpMask_ = new double[tmpMask.Count][];
                for (var j = 0; j < tmpMask.Count; ++j)
                {
                    tmpMask_[j] = new double[totalOrder];

                    for (var i = 0; i < totalOrder; ++i)
                    {
                        tmpMaskInv[j, i] = (float)tmpMask[j][i];
                        tmpMask_[j][i] = tmpMask[j][i];
                    }
                }

                Operator = tmpMask_;

                return true;
            }
            catch (Exception ex)
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.CalibrationDataCSV,
                    $"Cannot read calibration data from file {path}", ex);
            }
        }
        private bool LoadCalibrationDir_AlignAdjust()
        {
            var path = Path.Combine(_source, s_sourceFiles[1]);
            try
            {
                var lines = File.ReadAllLines(path).ToList();
                lines.RemoveRange(0, 2);
                var tmpXRelocations = new List<short>();
                foreach (var line in lines)
                {
                    var parts = line.Split(';');

                    if (parts.GetLength(0) > 0)
                    {
                        tmpXRelocations.Add(short.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
                MaskXAlignAdjust = tmpXRelocations.ToArray();
                return true;
            }
            catch (Exception e)
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.CalibrationDataCSV,
                    $"Cannot read calibration data from file {path}", e);
            }
        }
        /// <summary>
        /// This loader has no header skip. Every line with at least two fields must start with two
        /// unsigned 16-bit integers, while blank and single-field lines are ignored. The pairs fill
        /// an N-by-2 Binning, so 10;20 and 30;40 give [[10,20],[30,40]].
        /// </summary>
        private bool LoadCalibrationDir_MaskRows()
        {
            var path = Path.Combine(_source, s_sourceFiles[4]);
            try
            {
                var tmpMaskRows = new List<Tuple<ushort, ushort>>();
                foreach (var line in File.ReadAllLines(path))
                {
                    var parts = line.Split(';');
                    if (parts.GetLength(0) > 1)
                    {
                        tmpMaskRows.Add(new Tuple<ushort, ushort>(ushort.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture), ushort.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)));
                    }
                }
                Binning = new ushort[tmpMaskRows.Count, 2];
                for (var i = 0; i < tmpMaskRows.Count; ++i)
                {
                    Binning[i, 0] = tmpMaskRows[i].Item1;
                    Binning[i, 1] = tmpMaskRows[i].Item2;
                }

                // Binning is fully assigned before GetBinningRows is called.
                MaskRows = GetBinningRows();
                return true;
            }
            catch (Exception e)
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.CalibrationDataCSV,
                    $"Cannot read calibration data from file {path}", e);
            }
        }
        /// <summary>
        /// Skips three header lines. In each row the first field becomes a Shifts entry and the
        /// rest a coefficient row cut to the shortest row, so Shifts[j] pairs with row j. For
        /// example, 2;0.5;0.1 and -1;0.2;0.3;0.4 give Shifts [2,-1] and 2-by-2 coefficients.
        /// </summary>
        private bool LoadCalibrationDir_FitCoeff()
        {
            var path = Path.Combine(_source, s_sourceFiles[5]);
            try
            {
                var lines = File.ReadAllLines(path).ToList();
                lines.RemoveRange(0, 3);

                var shifts = new List<short>();
                List<List<double>> tmpRowFitCoefficients = new List<List<double>>();
                var totalOrder = int.MaxValue;
                foreach (var line in lines)
                {
                    var parts = line.Split(';').ToList();
                    shifts.Add(short.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture));
                    parts.RemoveAt(0);
                    var tmpRow = new List<double>();
                    foreach (var part in parts)
                    {
                        tmpRow.Add(double.Parse(part, System.Globalization.CultureInfo.InvariantCulture));
                    }
                    if (totalOrder > tmpRow.Count)
                    {
                        totalOrder = tmpRow.Count;
                    }
                    tmpRowFitCoefficients.Add(tmpRow);
                }

                var tmpRowFitCoefficients_ = new float[tmpRowFitCoefficients.Count, totalOrder];
                for (var j = 0; j < tmpRowFitCoefficients.Count; ++j)
                {
                    for (var i = 0; i < totalOrder; ++i)
                    {
                        tmpRowFitCoefficients_[j, i] = (float)tmpRowFitCoefficients[j][i];
                    }
                }
                Shifts = shifts.ToArray();
                RowFitCoefficients = tmpRowFitCoefficients_;
            }
            catch (Exception e)
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.CalibrationDataCSV,
                    $"Cannot read calibration data from file {path}", e);
            }

            return true;
        }
        private bool LoadCalibrationDir_NistSpectra()
        {
            var path = Path.Combine(_source, s_sourceFiles[6]);
            try
            {
                if (!File.Exists(path))
                {
                    return true;
                }

                var lines = File.ReadAllLines(path).ToList();
                if (lines.Count > 3)
                {
                    lines.RemoveAt(0);
                    var titles = lines[0].Split(';');
                    lines.RemoveRange(0, 2);
                    var tmpResponseNIST = new List<Tuple<double, double>>();

                    foreach (var line in lines)
                    {
                        var parts = line.Split(';');

                        // The field count is tested on the title line, not on the row. A title
                        // line with one field adds no rows, while a data row with one field under
                        // wider titles throws at parts[1].
                        if (titles.GetLength(0) > 1)
                        {
                            tmpResponseNIST.Add(new Tuple<double, double>(double.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture), double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)));
                        }
                    }
                    var tmpResponseNIST_ = new double[2][];
                    tmpResponseNIST_[0] = new double[tmpResponseNIST.Count];
                    tmpResponseNIST_[1] = new double[tmpResponseNIST.Count];
                    for (var i = 0; i < tmpResponseNIST.Count; ++i)
                    {
                        tmpResponseNIST_[0][i] = tmpResponseNIST[i].Item1;
                        tmpResponseNIST_[1][i] = tmpResponseNIST[i].Item2;
                    }
                    // The rows hold, in order: wavelengths, those wavelengths converted for
                    // excitation source 0, the same converted for source 1, and the responses,
                    // each with one entry per data row.
                    ResponseNIST = new double[][]
                    {
                        tmpResponseNIST_[0],
                        ConvertWavelenthsToWavenumbers(tmpResponseNIST_[0]).ToArray(),
                        ConvertWavelenthsToWavenumbers(tmpResponseNIST_[0], 1).ToArray(),
                        tmpResponseNIST_[1]
                    };

                    // First index whose wavelength exceeds the limit, e.g. 1 for 500, 900, 950
                    // when the limit lies between 500 and 900; FindIndex gives -1 when none does,
                    // which the uint cast turns into 4294967295 in the default unchecked context.
                    LaserCut = (uint)ResponseNIST[0].ToList().FindIndex(x => x > s_maximumAllowedLaserWavelength);
                }

                Width = ResponseNIST[0].Length;
            }
            catch (Exception e)
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.CalibrationDataCSV,
                    $"Cannot read calibration data from file {path}", e);
            }

            return true;
        }

        /// <summary>
        /// Returns false only when the dataset lacks ExcitationSource; a missing or unreadable XML
        /// file makes LoadFactoryCalibration_Raman throw, and that exception escapes the basic
        /// group.
        /// </summary>
        private bool LoadCalibrationXML_Raman()
        {
            var raman = LoadFactoryCalibration_Raman();
            if (raman != null && raman.ExcitationSource != null)
            {
                _excitation = raman.ExcitationSource.Clone() as Thorlabs.SpectraData.Calibration.Excitation;
                return true;
            }
            _logger.WriteErrorLog("The Facrtory Calibration Dataset does not contain ExcitationSource dataset.");
            return false;
        }

        /// <summary>
        /// Upload factory ExcitationSource calibration file
        /// </summary>
        /// <returns>
        /// The <see cref="Thorlabs.SpectraData.Spectrometer.Raman"/> XML data
        /// </returns>
        /// <exception cref="CodedApertureException" />
        public Thorlabs.SpectraData.Spectrometer.Raman LoadFactoryCalibration_Raman()
        {
            try
            {
                // Reads Excitation/Raman.xml under _source. The exception thrown for a null result
                // is caught by the catch below, so callers get the outer CodedApertureException
                // with the generic message, and the reader's message survives only in the inner
                // exception.
                var raman = CalibrationXML.ReadCalibrationSourceData(_source, out string message);
                if (raman == null)
                {
                    throw new CodedApertureException(
                        _logger,
                        CodeCodedApertureException.CalibrationDataXML,
                        "Upload Factory Calibration XML",
                        message
                    );
                }

                return raman;
            }
            catch (Exception e)
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.CalibrationDataXML,
                    "Cannot read calibration data from ExcitationSource XML data file.", e);
            }
        }

        #region IDisposable Support

        /// <summary>
        /// The finalizer passes false, the flag used for disposal that runs from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing) => base.Dispose(disposing);
        ~CalibrationCSV() => Dispose(false);
        #endregion
    }
}
