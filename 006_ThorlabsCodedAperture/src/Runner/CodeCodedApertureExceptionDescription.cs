/*
 * Builds, once per type initialization, a table from each value of the CodeCodedApertureException
 * enum to a readable description, and wraps it in the shared ReferenceSpectrometerException
 * exposed as Reference. GetDescription supplies each entry's text, and GetHResult passes a code to
 * ReferenceSpectrometerException's HResult mapping. Both methods work on the enum value narrowed
 * to UInt16.
 */
using System;
using System.Collections.Generic;
using Thorlabs.SpectraData.Exchange;


namespace Thorlabs.CodedAperture.Runner
{
    /// <summary>
    /// Reference implementation to map custom spectral exceptions to meaningful descriptions
    /// </summary>
    public static class CodeCodedApertureExceptionDescription
    {
        
        /// <summary>
        /// Initialized with the class's static state, so PopulateCustomIssues runs a single time
        /// and every caller shares this one instance.
        /// </summary>
        public static readonly ReferenceSpectrometerException Reference = new ReferenceSpectrometerException(PopulateCustomIssues()); 

        private static IDictionary<UInt16, string> PopulateCustomIssues()
        {
            var issues = new Dictionary<UInt16, string>();
            
            // Enum.GetValues returns an untyped Array, so it is cast to the enum's array type to
            // get typed items.
            foreach (var item in (CodeCodedApertureException[]) Enum.GetValues(typeof(CodeCodedApertureException)))
            {
                // Add throws if two members end up with the same UInt16 key, which would fail type
                // initialization. In an unchecked context, a member valued 65536 becomes key 0 and
                // would collide with a member valued 0.
                issues.Add( (UInt16)item, GetDescription(item));
            }

            return issues;
        }

        // Never copy the code from here, define your own implementation of diagnostic strings 
        //    and return the most meaningful HResult possible that points to your custom error code
        // The return value serves as a return value for the HResult field of the standard Exception class
        public static int GetHResult( CodeCodedApertureException code)
        {
            // The code is narrowed to UInt16 to match the keys stored in the Reference table.
            return ReferenceSpectrometerException.GetHResult(( UInt16 ) code);
        }

        // Never copy the code from here, define your own implementation of diagnostic strings 
        public static string GetDescription(CodeCodedApertureException code)
        {
            switch (code)
            {
                case CodeCodedApertureException.Default:
                    // Default does not get its own literal here; its text comes from the general
                    // spectrometer description for CodeSpectrometerException.Default.
                    return CodeSpectrometerExceptionDescription.GetDescription(CodeSpectrometerException.Default);
                case CodeCodedApertureException.Reconstruction:
                    return "Reconstruction Spectrum from Image";
                case CodeCodedApertureException.BaselineCorrection:
                    return "Baseline detection";
                case CodeCodedApertureException.MixtureAnalysis:
                    return "Chemical Identification";
                case CodeCodedApertureException.MixtureStitching:
                    return "Stitching spectra between spectral ranges";
                case CodeCodedApertureException.ExcitationWavelength:
                    return "Excitation Wavelength assessment";
                case CodeCodedApertureException.ExcitationWavelengthValidation:
                    return "Validation Raman standard for Excitation Wavelength assessment";
                case CodeCodedApertureException.SpectralLamp:
                    return "Calibration by Spectral Lamp";
                case CodeCodedApertureException.SpectralLampNeon:
                    return "Calibration by Neon Lamp";
                case CodeCodedApertureException.AlignAdjust:
                    return "Alignment assessment";
                case CodeCodedApertureException.CalibrationData:
                    return "Calibration dataset";
                case CodeCodedApertureException.CalibrationDataCSV:
                    return "Calibration dataset stored in CSV";
                case CodeCodedApertureException.CalibrationDataXML:
                    return "Calibration dataset stored in XML";
                case CodeCodedApertureException.CalibrationDataBinary:
                    return "Calibration dataset binary encoded";
                case CodeCodedApertureException.ImageData:
                    return "Image dataset";
                case CodeCodedApertureException.MatrixMath:
                    return "Matrix math";
                case CodeCodedApertureException.Solver:
                    return "Linear system solver";
                case CodeCodedApertureException.NumericalAnalysis:
                    return "Numerical Analysis";
                default:
                    // Falls back to the enum's own ToString, which gives the member name, or the
                    // bare number (for example "999") for a value with no defined name.
                    return code.ToString();
            }
        }

    }
}
