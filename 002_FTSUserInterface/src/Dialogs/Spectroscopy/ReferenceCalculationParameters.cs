/*
 * Holds the inputs for computing a spectrum from a HITRAN reference: pressures, temperature, x
 * range, resolution, path length and output type. It also builds the isotopologue choices shown in
 * a combo box, led by an "All" entry.
 */
using System;
using System.Collections.Generic;
using RalleLin;
using RalleLin.Spectroscopy;

namespace FTSUserInterface.Dialogs.Spectroscopy
{
    //Wrapper class for specific reference queries, such as HITRAN query.
    public class ReferenceCalculationParameters
    {
        public ReferenceCalculationParameters(HITRANReferenceSpectrum reference)
        {
            // Defaults: 1 atm total pressure, 0.5 atm partial pressure, temperature 298, and a
            // 1000 to 5600 nm vacuum range.
            Pressure = new PhysicalValue(1.00, new AtmospherePressure());
            PartialPressure = new PhysicalValue(0.50, new AtmospherePressure());
            Temperature = 298;
            Range = new XAxisRange(1e3, 5.6e3, new NanometersVacuum());
            WavenumberResolution = 0.25;
            OpticalPathLength = 100;
            OutputSpectrumType = SpectrumType.AbsorbanceSpectrum;
            Reference = reference;
            // uint.MaxValue is the value of the "All" entry in IsotopologueList, so the default
            // selects every isotopologue.
            SelectedIsotopologue = uint.MaxValue;
        }

        public PhysicalValue Pressure
        {
            get;
            set;
        }

        public PhysicalValue PartialPressure
        {
            get;
            set;
        }

        public double Temperature
        {
            get;
            set;
        }

        public XAxisRange Range
        {
            get;
            set;
        }

        public double WavenumberResolution
        {
            get;
            set;
        }

        public double OpticalPathLength
        {
            get;
            set;
        }

        public SpectrumType OutputSpectrumType
        {
            get;
            set;
        }

        public HITRANReferenceSpectrum Reference
        {
            get;
            set;
        }

        public static SpectrumType[] PossibleOutputSpectrumTypes
        {
            get
            {
                // Builds a fresh array on each read.
                return new SpectrumType[] {SpectrumType.AbsorbanceSpectrum, SpectrumType.TransmissionSpectrum, SpectrumType.CrossSection};
            }
        }

        public uint SelectedIsotopologue
        {
            get;
            set;
        }

        /// <summary>
        /// The array holds one slot more than the reference's isotopologue set, for "All". The rest
        /// follow the HashSet's enumeration order.
        /// </summary>
        public IEnumerable<ComboBoxValueItem<uint>> IsotopologueList
        {
            get
            {
                HashSet<uint> isotopologues = Reference.HITRANIsotopologues;

                ComboBoxValueItem<uint>[] isotopologueList = new ComboBoxValueItem<uint>[1 + isotopologues.Count];

                uint idx = 0;

                isotopologueList[idx++] = new ComboBoxValueItem<uint>(uint.MaxValue, "All");

                foreach(uint isotopologueNumber in isotopologues)
                {
                    IsotopologueInfo info = Reference.GetInfoOnIsotopologue(isotopologueNumber);
                    // Converts the fractional abundance to percent, for example 0.5 becomes a 50
                    // percent PhysicalValue before it is formatted.
                    string naturalAbundance = new PhysicalValue(info.NaturalAbundance * 100, new Percent()).ToString();
                    string afglIndex = info.AFGLIndex.ToString();
                    string name = "#" + isotopologueNumber + "  (AFGL: " + afglIndex + "), natural abundance: " + naturalAbundance;

                    isotopologueList[idx++] = new ComboBoxValueItem<uint>(isotopologueNumber, name);
                }

                return isotopologueList;
            }
        }
    }

}
