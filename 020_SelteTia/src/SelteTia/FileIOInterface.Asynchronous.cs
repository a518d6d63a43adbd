/*
 * Starts file reads and writes of spectra in the background through the callback object's Run, and
 * writes several spectra into one file. The asynchronous methods check their arguments and return
 * ParameterError or FileError at once. Otherwise they return 0 as soon as the work is handed over,
 * and the real outcome is the return code of the delegate given to Run. Reading into traces goes
 * through ReadIntoTracesAsynchronously and ReadIntoTraces, which fill trace buffers 0, 1, ... in
 * file order. The count read is passed to a setter chosen by the public overload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelteTia
{
    /// <summary>
    /// Asynchronous and multi-spectrum file operations.
    /// </summary>
    public partial class FileIOInterface
    {
        public virtual unsafe OperationResult ReadSpectrumAsynchronously(SpectrumStruct spec, string fileNameAndPath, uint spectrumToRead, AsynchronousFileIOData callback)
        {
            if (null == spec || null == callback || string.IsNullOrEmpty(fileNameAndPath))
            {
                return new OperationResult(FTSFlag.ParameterError);
            }
            callback.Run(data => ReadSpectrum(spec, fileNameAndPath, spectrumToRead).ReturnCode);
            // A result of 0 here only means the read was started; the read's own return code is
            // what the delegate returns.
            return new OperationResult(0);
        }

        /// <summary>
        /// Reads up to specNum spectra of the file into the trace buffers 0, 1, ...; progress is
        /// reported per spectrum and the end is reported as Reading at 100 %.
        /// </summary>
        public virtual OperationResult ReadSpectraUsingTracesAynchronously(uint specNum, string fileNameAndPath, AsynchronousFileReadData asynchronousData)
        {
            return ReadIntoTracesAsynchronously(specNum, fileNameAndPath, asynchronousData, read => asynchronousData.NumberOfTracesRead = read);
        }

        public virtual unsafe OperationResult ReadSpectraUsingTracesAynchronously(uint specNum, string fileNameAndPath, uint* spectraRead, AsynchronousFileIOData callback)
        {
            if (null == spectraRead)
            {
                return new OperationResult(FTSFlag.ParameterError);
            }
            // The pointer is written twice, with 0 at once and the final count later, so the
            // memory it points to must stay valid until the run ends.
            return ReadIntoTracesAsynchronously(specNum, fileNameAndPath, callback, read => *spectraRead = read);
        }

        /// <summary>
        /// Checks the arguments, then reads in the background; setRead gets 0 at once and the
        /// number of spectra read at the end.
        /// </summary>
        private OperationResult ReadIntoTracesAsynchronously(uint specNum, string fileNameAndPath, AsynchronousFileIOData callback, Action<uint> setRead)
        {
            // specNum must lie between 1 and the number of trace buffers; with 8 buffers, for
            // example, 9 is refused.
            if (null == callback || string.IsNullOrEmpty(fileNameAndPath) || 0 == specNum || specNum > LibraryTrace.NumberOfTraceBuffers())
            {
                return new OperationResult(FTSFlag.ParameterError);
            }
            if (!File.Exists(fileNameAndPath))
            {
                return new OperationResult(FTSFlag.FileError);
            }
            // The count is reset before the run, so a caller never sees the count of an earlier
            // read while this one is going.
            setRead(0);
            callback.Run(data =>
            {
                uint read;
                int rc = ReadIntoTraces(specNum, fileNameAndPath, data, out read);
                setRead(read);
                return rc;
            });
            return new OperationResult(0);
        }

        private unsafe int ReadIntoTraces(uint specNum, string fileNameAndPath, AsynchronousFileIOData data, out uint read)
        {
            read = 0;
            // A negative count carries an error code, which is returned with its sign flipped.
            int count = CountSpectraInFile(fileNameAndPath);
            if (count < 0)
            {
                return -count;
            }
            // A file with 5 spectra and a specNum of 3 reads 3 spectra, reporting 33.3, 66.7 and
            // 100 percent.
            uint total = Math.Min((uint)count, specNum);
            sbyte* path = Module1.GetUTF8EncodedFileName(fileNameAndPath);
            // Cancellation is checked before each spectrum; a cancelled run returns 0, with read
            // holding the number of spectra done so far.
            for (uint i = 0; i < total && !data.IsCancelled; i++)
            {
                LibraryTrace.Clear(i);
                int rc = Module1.FTS_ReadSpectrum_indexed(Module1.FTS_Trace_Get(i), path, i);
                if (0 != rc)
                {
                    // When a spectrum fails, read keeps the count of the spectra before it.
                    return rc;
                }
                read = i + 1;
                data.Report(FTSFlag.IO_IN_PROGRESS, 100.0 * read / total, null);
            }
            return 0;
        }

        public virtual OperationResult WriteSpectrumAsynchronously(SpectrumStruct spec, string fileNameAndPath, int fileFormat, AsynchronousFileIOData callback)
        {
            if (null == spec || null == callback)
            {
                return new OperationResult(FTSFlag.ParameterError);
            }
            callback.Run(data => WriteSpectrum(spec, fileNameAndPath, fileFormat).ReturnCode);
            return new OperationResult(0);
        }

        /// <summary>
        /// All spectra into one file; text formats get one block per spectrum.
        /// </summary>
        public virtual unsafe OperationResult WriteSpectra(IEnumerable<SpectrumStruct> spectra, string fileNameAndPath, int fileFormat)
        {
            // Unlike WriteSpectraAsynchronously, a null list throws here instead of returning
            // ParameterError.
            if (null == spectra)
            {
                throw new ArgumentNullException("spectra", "Cannot write a null list of spectra to disk.");
            }
            // A missing directory in the target path is created first; a bare file name has no
            // directory and skips this step.
            string directoryName = Path.GetDirectoryName(fileNameAndPath);
            if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
            List<IntPtr> blocks = spectra.Select(s => new IntPtr(s.Contents())).ToList();
            return new OperationResult(Module1.WriteSpectra(blocks, fileNameAndPath, fileFormat));
        }

        public virtual OperationResult WriteSpectraAsynchronously(IEnumerable<SpectrumStruct> spectra, string fileNameAndPath, int fileFormat, AsynchronousFileIOData callback)
        {
            if (null == spectra || null == callback)
            {
                return new OperationResult(FTSFlag.ParameterError);
            }
            // The sequence is enumerated once here, so the background write uses the spectra as
            // they were listed at the time of the call.
            List<SpectrumStruct> list = spectra.ToList();
            callback.Run(data => WriteSpectra(list, fileNameAndPath, fileFormat).ReturnCode);
            return new OperationResult(0);
        }
    }
}
