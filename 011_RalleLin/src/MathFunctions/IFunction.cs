using DortaTo;

namespace RalleLin.MathFunctions
{
    /// <summary>
    /// Bundles a DortaTo function with its units, x range, excitation wavelength and resolution in
    /// wavenumbers.
    /// </summary>
    public interface IFunction
    {
        DortaTo.MathFunction function { get; set; }

        Unit InputUnit { get; set; }
        Unit OutputUnit { get; set; }
        double ExcitationWavelength { get; set; }
        double XMin { get; set; }
        double XMax { get; set; }
        double ResolutionInWavenumbers { get; set; }

        IFunction Clone();
        string ToString();
    }
}
