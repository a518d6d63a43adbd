namespace SelteTia;


/// <summary>
/// Provides helper methods for easier spectrum logging.
/// </summary>
public partial class SpectrumLogHelper
{
    /// <summary>
    /// Set only in the constructor and never reassigned in this class.
    /// </summary>
    private SpectrumStruct parentSpectrum;

    /// <summary>
    /// Initializes a new instance of the <see cref="SpectrumLogHelper"/> class.
    /// </summary>
    /// <param name="spectrum">The parent spectrum.</param>
    public SpectrumLogHelper(SpectrumStruct spectrum)
    {
        parentSpectrum = spectrum;
    }
}
