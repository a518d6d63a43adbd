/*
 * Numeric codes selecting how a spectrum is represented, plus a second set of names that alias
 * some of those codes.
 */
namespace Thorlabs.ManagedClient.CompactSpectrograph.Config
{
    public enum TypeSpectrumRepresentation
    {
        Raw = 0,
        ResampleFft = 129,
        ResampleFftWindow = 131,
        ResampleSmartInterp = 133,
        ResampleSmartInterpSliding = 149,
        DeconvolutionWiener = 137,
        DeconvolutionWienerWindow = 139,
        DeconvolutionSmartInterp = 157,
        ResampleInterpOnly = 132,
        ResampleInterpOnlySliding = 148,
        ResamplePolynomInterp = 161,
        ResampleZeroInterp = 193,

        // Names under which the settings panel reads the same representations
        SI_RAW_16 = Raw,
        /// <summary>
        /// Each alias has the same value as the member it names, so SI_INTERPOLATION_ONLY_32 equals
        /// ResampleFft (129), and ToString on such a value may return either name.
        /// </summary>
        SI_INTERPOLATION_ONLY_32 = ResampleFft,
        SI_FFT_INTERPOLATION_32 = ResampleSmartInterpSliding,
        SI_RAW_THEN_INTERPOLATION = ResampleInterpOnly,
        SI_FFT_INTERP_EDGE_WINDOW = ResampleFftWindow,
        SI_RAW_AND_INTERP_EDGE_WIN = ResampleInterpOnlySliding,
    }
}
