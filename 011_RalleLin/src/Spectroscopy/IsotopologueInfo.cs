using System;
using System.Xml.Linq;
using System.Linq;
using System.Globalization;

namespace RalleLin.Spectroscopy
{
    /// <summary>
    /// Represents static information about isotopologues of a molecule.  The data
    /// was gathered from the book entitled "HiTran Parameter Files and Input/
    /// Output Functions - 160 Parameter Format" that is included with the HITRAN
    /// installation.
    /// </summary>
    public struct IsotopologueInfo
    {
        #region Constructors

        /// <summary>
        /// Constructor for the IsotopologueInfo.
        /// </summary>
        /// <param name="afglIndex">The index of the isotopologue in the Air Force Geophysics Lab modified HITRAN database.
        ///                         Note, this is only available for H2O2, and not for any other molecules</param>
        /// <param name="abundance">Natural Abundance.  Note that this is the abundance as defined in partition
        ///                         sum tables producted from the total internal partition sum calculator.
        ///                         The values from the board are the square root.  Some of the abundances
        ///                         for the HD gases disagree with the value the board uses.</param>
        /// <param name="totalPartitionSumAt296K">The total internal partition function at 296K</param>
        /// <param name="stateDegeneracy">State dependent term for the total internal partition function.</param>
        /// <param name="molarMass">The molar mass, in grams per mol</param>
        public IsotopologueInfo(uint afglIndex, double abundance,
                            double totalPartitionSumAt296K,
                            double stateDegeneracy, double molarMass)
        {
            this.airForceGeophysicsLaboratoryIndex = afglIndex;
            this.molarWeight = molarMass;
            this.naturalAbundance = abundance;
            this.partitionSumAt296K = totalPartitionSumAt296K;
            this.degeneracy = stateDegeneracy;
        }

        /// <summary>
        /// Constructor for the IsotopologueInfo.
        /// </summary>
        /// <param name="serialization">An xml serialization of the information, as made by Serialization</param>
        public IsotopologueInfo(XElement serialization)
        {
            // Every field of a struct must be assigned before the Serialization setter can be
            // called from the constructor.
            this.airForceGeophysicsLaboratoryIndex = 0;
            this.molarWeight = 0;
            this.naturalAbundance = 0;
            this.partitionSumAt296K = 0;
            this.degeneracy = 0;
            // Throws ArgumentException on a wrong root name or a missing required element;
            // Double.Parse can also throw FormatException on bad text.
            Serialization = serialization;
        }

        #endregion

        #region Static Data

        private uint airForceGeophysicsLaboratoryIndex;
        /// <summary>
        /// The Air Force Geophysics Laboratory index of the molecule.  This is only
        /// valid for molecules in the AFGL modified HITRAN database, all molecules besides
        /// H2O2.
        /// </summary>
        public uint AFGLIndex
        {
            get 
            {
                return this.airForceGeophysicsLaboratoryIndex;
            }
            set
            {
                airForceGeophysicsLaboratoryIndex = value;
            }
        }

        private double molarWeight;
        /// <summary>
        /// Molecular weight in grams per mol.  
        /// </summary>
        public double MolecularWeightInGramsPerMol
        {
            get 
            {
                return this.molarWeight;
            }
            set
            {
                molarWeight = value;
            }
        }

        private double naturalAbundance;
        /// <summary>
        /// Natural abundance.  Note that this is the abundance as defined in partition
        ///                         sum tables producted from the total internal partition sum calculator.
        ///                         The values from the board are the square root.  Some of the abundances
        ///                         for the HD gases disagree with the value the board uses.
        /// </summary>
        public double NaturalAbundance
        {
            get 
            {
                return this.naturalAbundance;
            }
            set
            {
                naturalAbundance = value;
            }
        }

        private double partitionSumAt296K;
        /// <summary>
        /// The total internal partition function at 296K
        /// </summary>
        public double Q296K
        {
            get 
            {
                return this.partitionSumAt296K;
            }
            set
            {
                partitionSumAt296K = value;
            }
        }

        private double degeneracy;
        /// <summary>
        /// Total degeneracy factor.
        /// </summary>
        public double gj
        {
            get 
            {
                return this.degeneracy;
            }
            set
            {
                degeneracy = value;
            }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Indicates the name of the primary IsotopologueInfo element when the XElement serialization occurs.
        /// </summary>
        internal const string IsotopologueInfoName = "IsotopologueInfo";

        /// <summary>
        /// The names of the fields in the isotopologues information.
        /// </summary>
        private const string s_MolecularWeight = "MolecularWeight",
                             s_NaturalAbundance = "NaturalAbundance",
                             s_Q_296K = "Q_296K",
                             s_gj = "gj",
                             s_Index = "Index";

        /// <summary>
        /// Converts this class instance to XML format.  Can be set as the serialization to
        /// construct this class instance.  Throws an ArgumentException if you provide an invalid
        /// serialization for reconstruction.
        /// </summary>
        public XElement Serialization
        {
            get
            {
                XElement root = new XElement(IsotopologueInfoName);
                // The AFGL index is written under the element "Index"; MoleculeInfo also adds an
                // "Index" attribute holding the dictionary key, so the two share a name but hold
                // different values.
                root.Add(new XElement(s_Index, this.airForceGeophysicsLaboratoryIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                root.Add(new XElement(s_MolecularWeight, this.MolecularWeightInGramsPerMol.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                root.Add(new XElement(s_NaturalAbundance, this.NaturalAbundance.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                root.Add(new XElement(s_Q_296K, this.Q296K.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                root.Add(new XElement(s_gj, this.gj.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                return root;
            }
            set
            {
                // XName compares equal to a string, so only an exact, namespace free root name
                // passes.
                if (null == value ||
                    value.Name != IsotopologueInfoName)
                {
                    throw new ArgumentException("Invalid Serialization passed to MoleculeInfo.");
                }
                XElement molecularWeight = value.Element(s_MolecularWeight);
                XElement naturalAbundance = value.Element(s_NaturalAbundance);
                XElement q296k = value.Element(s_Q_296K);
                XElement gT = value.Element(s_gj);
                XElement index = value.Element(s_Index);

                // Index is optional; when it is absent AFGLIndex keeps the value it had before.
                if (null == molecularWeight ||
                    null == naturalAbundance ||
                    null == q296k ||
                    null == gT)
                {
                    throw new ArgumentException("Incomplete Serialization passed to MoleculeInfo.");
                }
                // Invariant culture matches the getter, so a value such as 28.0134 reads back the
                // same on a machine that uses a comma decimal separator.
                MolecularWeightInGramsPerMol = Double.Parse(molecularWeight.Value, System.Globalization.CultureInfo.InvariantCulture);
                NaturalAbundance = Double.Parse(naturalAbundance.Value, System.Globalization.CultureInfo.InvariantCulture);
                Q296K = Double.Parse(q296k.Value, System.Globalization.CultureInfo.InvariantCulture);
                gj = Double.Parse(gT.Value, System.Globalization.CultureInfo.InvariantCulture);
                if (null != index)
                {
                    AFGLIndex = uint.Parse(index.Value, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        #endregion


    }
}
