using Thorlabs.SpectraData.Binary;

namespace Thorlabs.SpectraData.Exchange
{
    /// <summary>
	/// Converts object into binary (byte-array) representation.
	/// </summary>
	public interface IBinaryRepresentation
    {
        /// <summary>
        /// Get x-axis for corresponding particular scale
        /// </summary>
        /// <param name="xScale">Type of data results on X axis</param>
        /// <returns>Array of wavenumber or wavelengths</returns>
        double[] GetXScaleArray(TypeReconstructionScale xScale);


        /// <summary>
        /// Get x-axis for corresponding particular scale
        /// </summary>
        /// <param name="scale">Type of dataseries</param>
        /// <returns>Array of wavenumber or wavelengths</returns>
        double[] GetXScaleArray(ContentTypeCalibration scale);


        /// <summary>
        /// Get y-axis for corresponding particular level
        /// </summary>
        /// <param name="yScale">Type of data results on Y axis</param>
        /// <returns>Array of level data</returns>
        double[] GetYScaleArray(TypeReconstructionLevel yScale);


        /// <summary>
        /// Get y-axis for corresponding particular scale
        /// </summary>
        /// <param name="scale">Type of dataseries</param>
        /// <returns>Array of level data</returns>
        double[] GetYScaleArray(ContentTypeCalibration scale);


        /// <summary>
        /// Encodes the object into an SPF2 binary format and writes to provided container of specified size or creates a new one.
        /// </summary>
        /// <param name="withHeader">Whether header labels should be included</param>
        /// <param name="columns">Number times written to the container</param>
        /// <returns>
        /// Container with data
        /// </returns>
        byte[] GetBinaryRepresentation_SPF2(bool withHeader, ref uint columns);


        /// <summary>
        /// Get spectral data in a representation of 2-D array of double-precision numbers
        /// by storing them column-wise: first all wavenumbers in first element, intensities in second etc.
        /// </summary>
        /// <returns>New 2-D array of doubles</returns>
        double[][] GetBinaryRepresentation_Array();
	}
}
