// Replacement of the native FTS library (FTSLib), which is not part of this source tree: unit
// conversions of values and spectra by their physical formulas. Wavenumbers are in cm-1,
// wavelengths in nm, frequencies in THz and energies in eV.
using System;
using System.Linq;

internal static unsafe partial class Module1
{
    /// <summary>
    /// Speed of light [cm/ps]: f[THz] = c * sigma[cm-1].
    /// </summary>
    private const double SpeedOfLight_cm_per_ps = 0.0299792458;

    /// <summary>
    /// h*c/e [eV cm]: E[eV] = hc * sigma[cm-1].
    /// </summary>
    private const double PlanckTimesSpeedOfLight_eV_cm = 1.239841984e-4;

    #region Values

    public static double FTS_Convert_WaveNumber_To_nm_vac(double value)
    {
        return 1.0e7 / value;
    }

    public static double FTS_Convert_WaveNumber_To_nm_vac_std(float value)
    {
        return FTS_Convert_WaveNumber_To_nm_vac(value);
    }

    public static double FTS_Convert_nm_vac_To_WaveNumber(double value)
    {
        return 1.0e7 / value;
    }

    public static double FTS_Convert_WaveNumber_To_THz(double value)
    {
        return value * SpeedOfLight_cm_per_ps;
    }

    public static double FTS_Convert_THz_To_WaveNumber(double value)
    {
        return value / SpeedOfLight_cm_per_ps;
    }

    public static double FTS_Convert_WaveNumber_To_eV(double value)
    {
        return value * PlanckTimesSpeedOfLight_eV_cm;
    }

    public static double FTS_Convert_eV_To_WaveNumber(double value)
    {
        return value / PlanckTimesSpeedOfLight_eV_cm;
    }

    public static double FTS_Convert_nm_vac_To_THz(double value)
    {
        return FTS_Convert_WaveNumber_To_THz(FTS_Convert_nm_vac_To_WaveNumber(value));
    }

    public static double FTS_Convert_nm_vac_To_eV(double value)
    {
        return FTS_Convert_WaveNumber_To_eV(FTS_Convert_nm_vac_To_WaveNumber(value));
    }

    /// <summary>
    /// Raman shift [cm-1] of the vacuum wavelength value from the excitation wavelength [nm].
    /// </summary>
    public static double FTS_Convert_nm_vac_To_RamanWaveNumber(double value, double excitationWavelength)
    {
        return 1.0e7 / excitationWavelength - 1.0e7 / value;
    }

    public static double FTS_Convert_RamanWaveNumber_To_nm_vac(double value, double excitationWavelength)
    {
        return 1.0e7 / (1.0e7 / excitationWavelength - value);
    }

    /// <summary>
    /// Refractive index of standard dry air (15 degC, 101325 Pa, 300 ppm CO2) after Peck and
    /// Reeder (1972), for a vacuum wavelength in nm.
    /// </summary>
    public static double FTS_GetRefractiveIndexOfAir_PeckAndReeder(double wavelengthInNanometersVacuum)
    {
        double s2 = Math.Pow(1000.0 / wavelengthInNanometersVacuum, 2.0);
        return 1.0 + (8060.51 + 2480990.0 / (132.274 - s2) + 17455.7 / (39.32957 - s2)) * 1.0e-8;
    }

    /// <summary>
    /// The same index for a wavelength measured in air: solved for the vacuum wavelength
    /// n * lambda_air by fixed-point iteration.
    /// </summary>
    public static double FTS_GetRefractiveIndexOfAirAtAirWavelength_PeckAndReeder(double wavelengthInNanometersAir)
    {
        double n = 1.0;
        for (int i = 0; i < 6; i++)
        {
            n = FTS_GetRefractiveIndexOfAir_PeckAndReeder(wavelengthInNanometersAir * n);
        }
        return n;
    }

    public static double FTS_Convert_WaveNumber_To_nm_air_PeckAndReeder(double value)
    {
        double vacuum = FTS_Convert_WaveNumber_To_nm_vac(value);
        return vacuum / FTS_GetRefractiveIndexOfAir_PeckAndReeder(vacuum);
    }

    public static double FTS_Convert_nm_air_PeckAndReeder_To_WaveNumber(double value)
    {
        return FTS_Convert_nm_vac_To_WaveNumber(value * FTS_GetRefractiveIndexOfAirAtAirWavelength_PeckAndReeder(value));
    }

    public static double FTS_Convert_nm_air_PeckAndReeder_To_THz(double value)
    {
        return FTS_Convert_WaveNumber_To_THz(FTS_Convert_nm_air_PeckAndReeder_To_WaveNumber(value));
    }

    public static double FTS_Convert_nm_air_PeckAndReeder_To_eV(double value)
    {
        return FTS_Convert_WaveNumber_To_eV(FTS_Convert_nm_air_PeckAndReeder_To_WaveNumber(value));
    }

    /// <summary>
    /// Refractive index of moist air after Ciddor (1996), 450 ppm CO2, for a vacuum wavelength
    /// [nm], pressure [Pa], temperature [K] and relative humidity [%].
    /// </summary>
    internal static double RefractiveIndexOfAirCiddor(double wavelengthInNanometersVacuum, double pressure_Pa, double temperature_K, double relativeHumidity_percent)
    {
        double s2 = Math.Pow(1000.0 / wavelengthInNanometersVacuum, 2.0);
        double t = temperature_K - 273.15;
        const double xc = 450.0;
        double nas = (5792105.0 / (238.0185 - s2) + 167917.0 / (57.362 - s2)) * 1.0e-8;
        double naxs = nas * (1.0 + 0.534e-6 * (xc - 450.0));
        double nws = 1.022 * (295.235 + 2.6422 * s2 - 0.032380 * s2 * s2 + 0.004028 * s2 * s2 * s2) * 1.0e-8;
        double svp = Math.Exp(1.2378847e-5 * temperature_K * temperature_K - 1.9121316e-2 * temperature_K + 33.93711047 - 6.3431645e3 / temperature_K);
        double f = 1.00062 + 3.14e-8 * pressure_Pa + 5.6e-7 * t * t;
        double xw = f * relativeHumidity_percent / 100.0 * svp / pressure_Pa;
        const double R = 8.314510, Mw = 0.018015;
        double Ma = 1.0e-3 * (28.9635 + 12.011e-6 * (xc - 400.0));
        double rhoAxs = 101325.0 * Ma / (Compressibility(101325.0, 288.15, 0.0) * R * 288.15);
        double rhoWs = 1333.0 * Mw / (Compressibility(1333.0, 293.15, 1.0) * R * 293.15);
        double z = Compressibility(pressure_Pa, temperature_K, xw);
        double rhoA = pressure_Pa * Ma * (1.0 - xw) / (z * R * temperature_K);
        double rhoW = pressure_Pa * Mw * xw / (z * R * temperature_K);
        return 1.0 + rhoA / rhoAxs * naxs + rhoW / rhoWs * nws;
    }

    private static double Compressibility(double p, double T, double xw)
    {
        double t = T - 273.15;
        return 1.0 - p / T * (1.58123e-6 - 2.9331e-8 * t + 1.1043e-10 * t * t + (5.707e-6 - 2.051e-8 * t) * xw + (1.9898e-4 - 2.376e-6 * t) * xw * xw)
            + p * p / (T * T) * (1.83e-11 - 0.765e-8 * xw * xw);
    }

    /// <summary>
    /// Air wavelength [nm] of a wavenumber at pressure [hPa], temperature [degC] and humidity [%].
    /// </summary>
    public static double FTS_Convert_WaveNumber_To_nm_air(double value, double pressure, double temperature, double humidity)
    {
        double vacuum = FTS_Convert_WaveNumber_To_nm_vac(value);
        return vacuum / RefractiveIndexOfAirCiddor(vacuum, pressure * 100.0, temperature + 273.15, humidity);
    }

    public static double FTS_Convert_nm_air_To_WaveNumber(double value, double pressure, double temperature, double humidity)
    {
        double n = 1.0;
        for (int i = 0; i < 6; i++)
        {
            n = RefractiveIndexOfAirCiddor(value * n, pressure * 100.0, temperature + 273.15, humidity);
        }
        return FTS_Convert_nm_vac_To_WaveNumber(value * n);
    }

    #endregion

    #region Resolutions

    public static double FTS_ConvertResolution_WaveNumber_To_nm_vac(double resolutionInWavenumbers, double wavelengthInNanometerVac)
    {
        return wavelengthInNanometerVac * wavelengthInNanometerVac * resolutionInWavenumbers / 1.0e7;
    }

    public static double FTS_ConvertResolution_WaveNumber_To_nm_air_PeckAndReeder(double resolutionInWavenumbers, double wavelengthInNanometerAir)
    {
        double n = FTS_GetRefractiveIndexOfAirAtAirWavelength_PeckAndReeder(wavelengthInNanometerAir);
        return FTS_ConvertResolution_WaveNumber_To_nm_vac(resolutionInWavenumbers, wavelengthInNanometerAir * n) / n;
    }

    /// <summary>
    /// The same for air after Ciddor, at pressure [hPa], temperature [degC] and humidity [%].
    /// </summary>
    public static double FTS_ConvertResolution_WaveNumber_To_nm_air(double resolutionInWavenumbers, double wavelengthInNanometerAir, double atmPressure_hPa, double airTemp_c, double relativeHumididty_perc)
    {
        double sigma = FTS_Convert_nm_air_To_WaveNumber(wavelengthInNanometerAir, atmPressure_hPa, airTemp_c, relativeHumididty_perc);
        double n = 1.0e7 / sigma / wavelengthInNanometerAir;
        return FTS_ConvertResolution_WaveNumber_To_nm_vac(resolutionInWavenumbers, wavelengthInNanometerAir * n) / n;
    }

    public static double FTS_ConvertResolution_WaveNumber_To_THz(double resolutionInWavenumbers)
    {
        return FTS_Convert_WaveNumber_To_THz(resolutionInWavenumbers);
    }

    public static double FTS_ConvertResolution_WaveNumber_To_eV(double resolutionInWavenumbers)
    {
        return FTS_Convert_WaveNumber_To_eV(resolutionInWavenumbers);
    }

    #endregion

    #region Spectra

    /// <summary>
    /// Wavenumber [cm-1] of x in the unit xUnit; NaN for a unit that is no spectral position.
    /// </summary>
    internal static double ToWaveNumber(double x, int xUnit, spectrum_t* spec)
    {
        switch (xUnit)
        {
            case X_UNIT_CM_1:
                return x;
            case X_UNIT_NM_VAC:
                return FTS_Convert_nm_vac_To_WaveNumber(x);
            case X_UNIT_NM_AIR:
                return FTS_Convert_nm_air_PeckAndReeder_To_WaveNumber(x);
            case X_UNIT_THZ:
                return FTS_Convert_THz_To_WaveNumber(x);
            case X_UNIT_EV:
                return FTS_Convert_eV_To_WaveNumber(x);
            case X_UNIT_RAMANSHIFT_WAVENUMBER:
                return 1.0e7 / Excitation(spec) - x;
            default:
                return double.NaN;
        }
    }

    internal static double FromWaveNumber(double sigma, int xUnit, spectrum_t* spec)
    {
        switch (xUnit)
        {
            case X_UNIT_CM_1:
                return sigma;
            case X_UNIT_NM_VAC:
                return FTS_Convert_WaveNumber_To_nm_vac(sigma);
            case X_UNIT_NM_AIR:
                return FTS_Convert_WaveNumber_To_nm_air_PeckAndReeder(sigma);
            case X_UNIT_THZ:
                return FTS_Convert_WaveNumber_To_THz(sigma);
            case X_UNIT_EV:
                return FTS_Convert_WaveNumber_To_eV(sigma);
            case X_UNIT_RAMANSHIFT_WAVENUMBER:
                return 1.0e7 / Excitation(spec) - sigma;
            default:
                return double.NaN;
        }
    }

    private static double Excitation(spectrum_t* spec)
    {
        return null != spec && spec->excitationWavelength_nm > 0.0 ? spec->excitationWavelength_nm : RamanExcitationWavelength_nm;
    }

    /// <summary>
    /// Units in which a spectrum of equal steps keeps equal steps when converted from or to
    /// wavenumbers.
    /// </summary>
    private static bool IsLinearInWaveNumber(int xUnit)
    {
        return X_UNIT_CM_1 == xUnit || X_UNIT_THZ == xUnit || X_UNIT_EV == xUnit || X_UNIT_RAMANSHIFT_WAVENUMBER == xUnit;
    }

    /// <summary>
    /// Re-maps the x axis to the unit target. Points are kept in the order of increasing x; an
    /// axis that stops being evenly spaced becomes an x array. With normalize set, densities
    /// (mW normalized, dBm normalized) are scaled by |dx_old/dx_new| so that the power stays.
    /// </summary>
    internal static int ConvertXAxis(spectrum_t* spec, int target, bool normalize)
    {
        if (null == spec)
        {
            return ParameterError;
        }
        int source = spec->xAxisUnit;
        if (source == target)
        {
            return SUCCESS;
        }
        uint n = spec->length;
        double[] x = GetX(spec);
        double[] y = GetY(spec);
        double[] phi = HasPhi(spec) ? GetArray(spec->phi, n) : null;
        double[] newX = new double[n];
        double[] sigmas = new double[n];
        for (uint i = 0; i < n; i++)
        {
            double sigma = ToWaveNumber(x[i], source, spec);
            if (double.IsNaN(sigma))
            {
                return UnitMismatch;
            }
            sigmas[i] = sigma;
            newX[i] = FromWaveNumber(sigma, target, spec);
        }
        if (normalize && (Y_UNIT_MW_NORM == spec->yAxisUnit || Y_UNIT_DBM_NORM == spec->yAxisUnit))
        {
            const double h = 1.0e-6;
            for (uint i = 0; i < n; i++)
            {
                double sigma = sigmas[i];
                double dSource = Math.Abs((FromWaveNumber(sigma * (1 + h), source, spec) - FromWaveNumber(sigma * (1 - h), source, spec)));
                double dTarget = Math.Abs((FromWaveNumber(sigma * (1 + h), target, spec) - FromWaveNumber(sigma * (1 - h), target, spec)));
                double factor = dSource / dTarget;
                y[i] = Y_UNIT_MW_NORM == spec->yAxisUnit ? y[i] * factor : y[i] + 10.0 * Math.Log10(factor);
            }
        }
        if (n > 1 && newX[0] > newX[n - 1])
        {
            newX = newX.Reverse().ToArray();
            y = y.Reverse().ToArray();
            if (null != phi)
            {
                phi = phi.Reverse().ToArray();
            }
        }
        bool stayEven = !HasXArray(spec) && IsLinearInWaveNumber(source) && IsLinearInWaveNumber(target);
        byte phiFormat = spec->phiValueFormat;
        if (stayEven)
        {
            SetData(spec, null, y, n > 0 ? newX[0] : 0.0, n > 0 ? newX[n - 1] : 0.0, phi);
        }
        else
        {
            SetData(spec, newX, y, 0.0, 0.0, phi);
        }
        spec->phiValueFormat = null != phi ? phiFormat : (byte)0;
        spec->xAxisUnit = (ushort)target;
        UpdateWaveNumberRange(spec);
        return SUCCESS;
    }

    internal static void UpdateWaveNumberRange(spectrum_t* spec)
    {
        if (0 == spec->length)
        {
            return;
        }
        double a = ToWaveNumber(GetXAtIndex(spec, 0), spec->xAxisUnit, spec);
        double b = ToWaveNumber(GetXAtIndex(spec, spec->length - 1), spec->xAxisUnit, spec);
        if (!double.IsNaN(a) && !double.IsNaN(b))
        {
            spec->x_minWnr = (float)Math.Min(a, b);
            spec->x_maxWnr = (float)Math.Max(a, b);
        }
    }

    public static int FTS_ConvertSpectrum_To_WaveNumber(spectrum_t* spectrum, bool normalize)
    {
        return ConvertXAxis(spectrum, X_UNIT_CM_1, normalize);
    }

    public static int FTS_ConvertSpectrum_To_nm_vac(spectrum_t* spectrum, bool normalize)
    {
        return ConvertXAxis(spectrum, X_UNIT_NM_VAC, normalize);
    }

    public static int FTS_ConvertSpectrum_To_nm_air(spectrum_t* spectrum, bool normalize)
    {
        return ConvertXAxis(spectrum, X_UNIT_NM_AIR, normalize);
    }

    public static int FTS_ConvertSpectrum_To_THz(spectrum_t* spectrum, bool normalize)
    {
        return ConvertXAxis(spectrum, X_UNIT_THZ, normalize);
    }

    public static int FTS_ConvertSpectrum_To_eV(spectrum_t* spectrum, bool normalize)
    {
        return ConvertXAxis(spectrum, X_UNIT_EV, normalize);
    }

    public static int FTS_ConvertSpectrum_To_Raman_WaveNumber(spectrum_t* spectrum, bool normalize)
    {
        return ConvertXAxis(spectrum, X_UNIT_RAMANSHIFT_WAVENUMBER, normalize);
    }

    /// <summary>
    /// y in mW from dBm, as power per bin, or as density (mW per x unit) when normalize is set.
    /// </summary>
    public static int FTS_ConvertSpectrum_To_mW(spectrum_t* spectrum, bool normalize)
    {
        if (null == spectrum)
        {
            return ParameterError;
        }
        int unit = spectrum->yAxisUnit;
        bool density = Y_UNIT_DBM_NORM == unit || Y_UNIT_MW_NORM == unit;
        if (Y_UNIT_DBM == unit || Y_UNIT_DBM_NORM == unit)
        {
            for (uint i = 0; i < spectrum->length; i++)
            {
                spectrum->I[i] = (float)Math.Pow(10.0, spectrum->I[i] / 10.0);
            }
        }
        else if (Y_UNIT_MW != unit && Y_UNIT_MW_NORM != unit)
        {
            return UnitMismatch;
        }
        spectrum->yAxisUnit = (ushort)(density ? Y_UNIT_MW_NORM : Y_UNIT_MW);
        UpdateYLimits(spectrum);
        return ScaleDensity(spectrum, normalize);
    }

    public static int FTS_ConvertSpectrum_To_dBm(spectrum_t* spectrum, bool normalize)
    {
        if (null == spectrum)
        {
            return ParameterError;
        }
        int unit = spectrum->yAxisUnit;
        bool density = Y_UNIT_DBM_NORM == unit || Y_UNIT_MW_NORM == unit;
        if (Y_UNIT_MW == unit || Y_UNIT_MW_NORM == unit)
        {
            for (uint i = 0; i < spectrum->length; i++)
            {
                spectrum->I[i] = (float)(10.0 * Math.Log10(spectrum->I[i]));
            }
        }
        else if (Y_UNIT_DBM != unit && Y_UNIT_DBM_NORM != unit)
        {
            return UnitMismatch;
        }
        spectrum->yAxisUnit = (ushort)(density ? Y_UNIT_DBM_NORM : Y_UNIT_DBM);
        UpdateYLimits(spectrum);
        return ScaleDensity(spectrum, normalize);
    }

    /// <summary>
    /// Width of the bin around each point in the x unit (half the distance to each neighbour).
    /// </summary>
    private static double[] BinWidths(spectrum_t* spec)
    {
        double[] x = GetX(spec);
        int n = x.Length;
        double[] w = new double[n];
        for (int i = 0; i < n; i++)
        {
            double left = i > 0 ? x[i] - x[i - 1] : (n > 1 ? x[1] - x[0] : 1.0);
            double right = i < n - 1 ? x[i + 1] - x[i] : left;
            w[i] = Math.Abs(0.5 * (left + right));
        }
        return w;
    }

    /// <summary>
    /// Power per bin from a power density: y * bin width.
    /// </summary>
    public static int FTS_ConvertSpectrum_To_AbsolutePower(spectrum_t* spectrum)
    {
        return ScaleDensity(spectrum, false);
    }

    public static int FTS_ConvertSpectrum_To_PowerDensity(spectrum_t* spectrum)
    {
        return ScaleDensity(spectrum, true);
    }

    private static int ScaleDensity(spectrum_t* spectrum, bool toDensity)
    {
        if (null == spectrum)
        {
            return ParameterError;
        }
        int unit = spectrum->yAxisUnit;
        bool isDensity = Y_UNIT_MW_NORM == unit || Y_UNIT_DBM_NORM == unit;
        if (isDensity == toDensity)
        {
            return SUCCESS;
        }
        if (Y_UNIT_MW != unit && Y_UNIT_MW_NORM != unit && Y_UNIT_DBM != unit && Y_UNIT_DBM_NORM != unit)
        {
            return UnitMismatch;
        }
        double[] w = BinWidths(spectrum);
        bool log = Y_UNIT_DBM == unit || Y_UNIT_DBM_NORM == unit;
        for (uint i = 0; i < spectrum->length; i++)
        {
            double factor = toDensity ? 1.0 / w[i] : w[i];
            spectrum->I[i] = log ? (float)(spectrum->I[i] + 10.0 * Math.Log10(factor)) : (float)(spectrum->I[i] * factor);
        }
        spectrum->yAxisUnit = (ushort)(log ? (toDensity ? Y_UNIT_DBM_NORM : Y_UNIT_DBM) : (toDensity ? Y_UNIT_MW_NORM : Y_UNIT_MW));
        UpdateYLimits(spectrum);
        return SUCCESS;
    }

    #endregion
}
