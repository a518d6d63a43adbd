/*
 * Loads a raw binary file of 16-bit pixel values into a shared static array, loads a calibration
 * from a CSV source, and builds a processed Image from those pixels using the calibration.
 * InitializeEnvironment must run before GetImageProcessed, because GetImageProcessed reads
 * s_pixelData and does not load anything itself. UploadCalibrationCSV blocks until its
 * asynchronous upload finishes, so its result can be passed straight to GetImageProcessed.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Thorlabs.CodedAperture.Calibration;
using Thorlabs.SpectraData.Exchange;

namespace Thorlabs.CodedAperture.Demo
{
    public static class ReconstructionService
    {
        // temp resource
        public static readonly string s_imageBin = "PixelData_10986_20220407-171131869_20000ms_150dB_40black_0001_Light_8Discovered.bin";
        /// <summary>
        /// Shared pixel buffer. Each InitializeEnvironment call replaces it with a new array, and
        /// every later GetImageProcessed call reads it.
        /// </summary>
        public static ushort[] s_pixelData;

        public static void InitializeEnvironment()
        {
            // The path is relative to the current working directory. FileMode.Open throws if the
            // file is absent, and FileShare.Read lets other readers keep the file open at the same
            // time.
            using var fs = new FileStream(Path.Combine("Reconstruction", s_imageBin), FileMode.Open, FileAccess.Read, FileShare.Read);
            using var br = new BinaryReader(fs);

            var seek = 0;
            var count = 0;
            var size = (int)br.BaseStream.Length;
            
            // One 16-bit value per two bytes of the file.
            s_pixelData = new ushort[size / 2];
            
            // Each pass consumes two bytes, so an 8-byte file yields 4 values. BinaryReader reads
            // each value in little-endian byte order.
            while (seek < size)
            {
                s_pixelData[count] = br.ReadUInt16();
                seek += 2;
                count++;
            }
        }

        /// <summary>
        /// The same sourceUri is given as both of the first two constructor arguments. A false
        /// upload result becomes a SpectrometerException, and exceptions raised inside the task
        /// surface from Wait as an AggregateException.
        /// </summary>
        public static CalibrationCSV UploadCalibrationCSV(string sourceUri, int amountLasers = 2)
        {
            var calibration = new CalibrationCSV(sourceUri, sourceUri, amountLasers);
            var task = Task.Run(async () => { return await calibration.UploadCalibrationDatasetCSVAsync();});
            task.Wait();

            if (!task.Result) throw new SpectrometerException("Cannot upload calibration from path: " + sourceUri);
            return calibration;
        }

        public static Image GetImageProcessed(ICalibration calib, int excitationSourceNumber = 0)
        {
            // This assigns to the caller's calibration object, so the new value stays visible to
            // anything else holding calib.
            calib.DiscoveredDarkPixels = 8;
            var img = new Image(s_pixelData, (ushort)calib.Height, (ushort)calib.Width)
            {
                Id = 0,
                Exposure = 20000,
                Gain = 0,
                BlackLevel = 40,
                DeviceId = string.Empty,
                CameraModel = string.Empty,
                CameraFirmware = string.Empty,
                CameraTemperature = 20,
                SensorTemperature = 20,
                TypeSource = (int)TypeSignalSource.Unknown
            };

            img.ExcitationWavelength = excitationSourceNumber > 0 ? 680.00F : 785.00F;          // temporary to conduct demo
            // LaserCut is applied only for source number 0; any other source passes 0. The
            // dark-pixel count set above is the last argument.
            img.ProcessWithSaturationCheck_MaskArea(null, calib.MaskRows, (uint)(excitationSourceNumber == 0 ? calib.LaserCut : 0), 0, calib.DiscoveredDarkPixels);
            return img;
        }
    }
}
