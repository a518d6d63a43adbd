/*
 * Reads and writes spectra files. Reads select one spectrum by index, writes take one spectrum or
 * a sequence in an int file format, and most operations have an asynchronous variant that takes a
 * callback object. CountSpectraInFile reports how many spectra a file holds, and
 * LoadInstrumentInfo loads instrument data for an index from a file.
 */
using System;
using System.Collections.Generic;

namespace SelteTia
{
    public interface IFileIO
    {
        int CountSpectraInFile(String fileNameAndPath);

        /// <summary>
        /// spectrumToRead picks the spectrum within the file, and the caller-supplied
        /// SpectrumStruct is the target.
        /// </summary>
        OperationResult ReadSpectrum(SpectrumStruct spec, String fileNameAndPath, uint spectrumToRead);

        OperationResult ReadSpectrumAsynchronously
        (
            SpectrumStruct spec, String fileNameAndPath, uint spectrumToRead,
            AsynchronousFileIOData callback
        );

        /// <summary>
        /// There are two overloads. One reports through an AsynchronousFileReadData object, while
        /// the unsafe one takes a raw uint pointer for spectraRead and a callback.
        /// </summary>
        OperationResult ReadSpectraUsingTracesAynchronously(uint specNum, string fileNameAndPath, AsynchronousFileReadData asynchronousData);

        unsafe OperationResult ReadSpectraUsingTracesAynchronously(uint specNum, String fileNameAndPath, uint* spectraRead, AsynchronousFileIOData callback);

        /// <summary>
        /// fileFormat is a plain int code, so the type does not limit it to valid formats.
        /// </summary>
        OperationResult WriteSpectrum(SpectrumStruct spec, String fileNameAndPath, int fileFormat);

        OperationResult WriteSpectrumAsynchronously
        (
            SpectrumStruct spec, String fileNameAndPath, int fileFormat,
            AsynchronousFileIOData callback
        );

        OperationResult WriteSpectra(IEnumerable<SpectrumStruct> spectra, String fileNameAndPath, int fileFormat);

        OperationResult WriteSpectraAsynchronously
        (
            IEnumerable<SpectrumStruct> spectra, String fileNameAndPath, int fileFormat,
            AsynchronousFileIOData callback
        );

        OperationResult LoadInstrumentInfo(ushort index, String fileNameAndPath);
    }
}
