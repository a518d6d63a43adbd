/*
 * Maps XUnit and YUnit values to axis labels and reports which x units InsersesScaleY marks true.
 * Each of the three methods is a plain switch with no shared state. Values without their own case
 * reach the default branch, which returns false or the enum's own name.
 */
using System;

using PelviRen.Datasets.Scale;
using Thorlabs.OSA.Interop;

namespace PelviRen.Datasets.Scale;

public static class UnitExtensions
{
    /// <summary>
    /// Returns true only for InverseCentimeter, Terahertz, ElectronVolt and Hertz. Every other
    /// listed unit, and any value with no case, yields false, so a new XUnit member needs a case
    /// here if it should report true.
    /// </summary>
    public static bool InsersesScaleY(this XUnit xUnit)
    {
        switch(xUnit)
        {
            case XUnit.NoUnit: return false;
            case XUnit.Centimeter: return false;
            case XUnit.InverseCentimeter: return true;
            case XUnit.Terahertz: return true;
            case XUnit.NanometerVacuum: return false;
            case XUnit.NanometerAir: return false;
            case XUnit.ElectronVolt: return true;
            case XUnit.Index: return false;
            case XUnit.Seconds: return false;
            case XUnit.Pixel: return false;
            case XUnit.Hertz: return true;
            case XUnit.RamanShift: return false;
            case XUnit.Unknown: return false;
            default: return false;
        }
    }
    /// <summary>
    /// Builds a label that names the quantity and the unit where one applies, and NoUnit gives
    /// "a.u.". An unlisted value falls back to ToString, so a new member still gets a label: its
    /// own name.
    /// </summary>
    public static string UnitToAxisName(this XUnit unit)
    {
        switch (unit)
        {
            case XUnit.NoUnit: return "a.u.";

            case XUnit.Centimeter: return "cm";
            case XUnit.InverseCentimeter: return "Wavenumber, cm-1";
            case XUnit.Terahertz: return "Frequency, THz";
            case XUnit.NanometerVacuum: return "Wavelength, nm (vac)";
            case XUnit.NanometerAir: return "Wavelength, nm (air)";
            case XUnit.ElectronVolt: return "Energy, eV";
            case XUnit.Index: return "index";
            case XUnit.Seconds: return "Time, seconds";
            case XUnit.Pixel: return "Pixel";
            case XUnit.Hertz: return "Frequency, Hz";

            case XUnit.RamanShift: return "Raman Shift, cm-1";

            case XUnit.Unknown: return "unknown";
            default: return unit.ToString();
        }
    }
    /// <summary>
    /// Follows the same pattern for y units. ArbitraryUnits and Intensity both carry "a.u.", and
    /// any value without a case falls back to the enum's ToString text.
    /// </summary>
    public static string UnitToAxisName(this YUnit unit)
    {
        switch (unit)
        {
            case YUnit.Milliwatts: return "Power, mW";
            case YUnit.Intensity: return "Intensity, a.u.";
            case YUnit.Kelvin: return "Temperature, Degrees Kelvin";
            case YUnit.Celsius: return "Temperature, Degrees Celsius";
            case YUnit.Psi: return "Pressure, Psi";
            case YUnit.Radians: return "Rad";
            case YUnit.ArbitraryUnits: return "a.u.";
            case YUnit.Decibels: return "dB";
            case YUnit.Counts: return "Counts";
            case YUnit.LogCounts: return "Counts in Logarithmic scale";


            case YUnit.Unknown: return "unknown";
            default: return unit.ToString();
        }
    }
}
