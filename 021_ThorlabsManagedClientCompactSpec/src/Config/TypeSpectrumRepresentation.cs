namespace Thorlabs.ManagedClient.CompactSpectrograph.Config
{
    /// <summary>
    /// Values are fixed numbers, so stored or exchanged settings depend on them staying unchanged.
    /// </summary>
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
    }
}
