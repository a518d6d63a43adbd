using System;
using System.Globalization;
using System.Xml.Linq;
using SelteTia;
using RalleLin.Data;

namespace RalleLin.Spectroscopy
{
    /// <summary>
    /// A reference for the cross section in a spectroscopy application.
    /// </summary>
    public class CrossSection : ReferenceSpectrum
    {
        /// <summary>
        /// The partial pressure of this cross section used to calculate the pressure dependant cross section
        /// </summary>
        private double _partialPressureInHectoPascals;

        /// <summary>
        /// Construct a new instance.
        /// </summary>
        public CrossSection()
            : base()
        {
            // Every constructor sets the type tag and zero partial pressure, overriding whatever
            // the copied source held.
            spectralData.type = (int)SpectrumType.CrossSection;
            _partialPressureInHectoPascals = 0;
        }

        /// <summary>
        /// Construct a new instance.
        /// </summary>
        /// <param name="length">The buffer length in pixels (floats)</param>
        public CrossSection(uint length)
            : base(length)
        {
            spectralData.type = (int)SpectrumType.CrossSection;
            _partialPressureInHectoPascals = 0;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="contents"></param>
        public CrossSection(SpectrumBase contents)
            : base(contents)
        {
            spectralData.type = (int)SpectrumType.CrossSection;
            _partialPressureInHectoPascals = 0;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="contents"></param>
        public CrossSection(SpectrumStruct contents)
            : base(contents)
        {
            spectralData.type = (int)SpectrumType.CrossSection;
            _partialPressureInHectoPascals = 0;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public CrossSection(double[] x, double[] y)
            : base(x, y)
        {
            spectralData.type = (int)SpectrumType.CrossSection;
            _partialPressureInHectoPascals = 0;
        }

        /// <summary>
        /// Returns a deep copy of this instance.
        /// </summary> 
        public override RalleLin.ISpectrum Clone()
        {
            CrossSection clone = new CrossSection(this);
            // The copy constructor resets the partial pressure to zero, so it is copied here.
            clone._partialPressureInHectoPascals = this._partialPressureInHectoPascals;

            return clone;
        }

        /// <summary>
        /// The partial pressure for the pressure dependant Beer-Lambert law
        /// </summary>
        public virtual double PartialPressure_hPa
        {
            get { return _partialPressureInHectoPascals; }
            set { _partialPressureInHectoPascals = value; }
        }

        /// <summary>
        /// The spectrum/reference type described by a string.
        /// </summary>
        public override string ReferenceTypeName
        {
            get { return "Cross Section"; }
        }

        private static readonly string s_PartialPressure = "PartialPressure";


        /// <summary>
        /// Element based meta data description for the spectrum.
        /// </summary>
        public override XElement MetaDescription
        {
            get
            {
                XElement output = base.MetaDescription;
                // The pressure is written with the XElement's invariant-culture formatting, which
                // matches the invariant parsing in the setter.
                output.Add(new XElement(s_PartialPressure, PartialPressure_hPa));
                return output;
            }
            set
            {
                base.MetaDescription = value;

                var numberInfo = CultureInfo.InvariantCulture.NumberFormat;
                var numberStyle = NumberStyles.Float;
                // A missing PartialPressure element keeps the current value; one that is present
                // but unparsable throws ArgumentException.
                XElement entry = value.Element(s_PartialPressure);
                if (entry != null)
                {
                    double number;
                    if (!double.TryParse(entry.Value, numberStyle, numberInfo, out number))
                    {
                        throw new ArgumentException("Could not parse partial pressure value in XML provided to CrossSection");
                    }
                    else
                    {
                        this.PartialPressure_hPa = number;
                    }
                }
            }
        }
    }
}
