using System.Xml.Linq;
using System.Collections.Generic;
using System.Globalization;

namespace RalleLin.Spectroscopy
{
    /// <summary>
    /// This structure encapsulates static data about molecules.  The
    /// data is organized into entities called isotopologues, in which
    /// the properties of the molecule change as a function of the
    /// isotopes of the atoms in the molecule.
    /// </summary>
    public struct MoleculeInfo
    {
        #region Construction

        /// <summary>
        /// Constructor for MoleculeInfo from HITRAN data.
        /// </summary>
        /// <param name="isotopologues">HITRAN information about the different isotopologues of the molecule.</param>
        public MoleculeInfo(Dictionary<uint, IsotopologueInfo> isotopologues)
        {
            this._Name = string.Empty;
            this._Formula = string.Empty;
            this._Isotopologues = isotopologues;
            this._HITRANIndex = 0;
            // Water is only a default so the field holds a value; it does not describe the
            // molecule.
            this._CASNumber = CASRegistryNumber.Water();
            this._MolecularWeight = 0;
            // Computes the abundance weighted mass from the given isotopologues; a null dictionary
            // leaves it at 0.
            CalculateMolarMass();
        }

        /// <summary>
        /// Constructor for MoleculeInfo
        /// </summary>
        /// <param name="serialization">An xml serialization of the information, as created by the Serialization property below.</param>
        public MoleculeInfo(XElement serialization)
        {
            _Name = string.Empty;
            _Formula = string.Empty;
            _Isotopologues = null;
            _HITRANIndex = 0;
            _CASNumber = CASRegistryNumber.Water();
            _MolecularWeight = 0;
            // Every field must be assigned before the Serialization setter can be called; the
            // setter reads the weight as stored and does not recompute it.
            Serialization = serialization;
        }

        #endregion

        #region Molecular Information

        private string _Name;

        /// <summary>
        /// Name of the molecule, such as "Water" or "Hydrofluoric acid".
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private string _Formula;

        /// <summary>
        /// The chemical formula of the molecule, such as "H2O" for Water or
        /// "HF" for hydrofluoric acid
        /// </summary>
        public string Formula
        {
            get { return _Formula; }
            set { _Formula = value; }
        }

        private CASRegistryNumber _CASNumber;
        /// <summary>
        /// The CAS registry number for the molecule.
        /// </summary>
        public CASRegistryNumber CASNumber
        {
            get { return _CASNumber; }
            set { _CASNumber = value; }
        }

        private uint _HITRANIndex;
        /// <summary>
        /// Molecules are identified in HITRAN with a numeric identifier.  This property
        /// returns the numeric identifier for the molecule.
        /// </summary>
        public uint HITRANIndex
        {
            get { return this._HITRANIndex; }
            set { this._HITRANIndex = value; }
        }

        private double _MolecularWeight;
        /// <summary>
        /// The avergae molar mass of the molecule over the isotopologues.
        /// </summary>
        public double MolecularWeight
        {
            get { return this._MolecularWeight; }
            set { this._MolecularWeight = value; }
        }

        private Dictionary<uint, IsotopologueInfo> _Isotopologues;
        /// <summary>
        /// Information about the isotopologues of this molecule
        /// </summary>
        public Dictionary<uint, IsotopologueInfo> Isotopologues
        {
            get { return _Isotopologues; }
        }

        /// <summary>
        /// Used to update the information about the isotopologues of this molecule.
        /// </summary>
        /// <param name="newInformation">New information.</param>
        public void UpdateIsotopologues(Dictionary<uint, IsotopologueInfo> newInformation)
        {
            // The dictionary is stored by reference, so later changes made through it do not
            // update MolecularWeight until this is called again.
            this._Isotopologues = newInformation;
            CalculateMolarMass();
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Name of the xml element that represents the serialization of
        /// a molecule.
        /// 
        /// To set the Serialization field you must have a valid value
        /// as the root element.
        /// </summary>
        public const string MoleculeInfoName = "MoleculeInfo";

        /// <summary>
        /// The names of the fields in the molecule information.
        /// </summary>
        private const string s_Name = "Name",
                             s_Formula = "Formula",
                             s_CASNumber = "CASRegistryNumber",
                             s_HITRANIndex = "HITRANIndex",
                             s_MolecularWeight = "MolecularWeight",
                             s_Index = "Index";

        /// <summary>
        /// Converts this class instance to XML form.  Can be used to set the properties of this class instance.
        /// Throws an exception if you set this class instance with an invalid serialization.
        /// </summary>
        public XElement Serialization
        {
            get
            {
                XElement result = new XElement(MoleculeInfoName);
                result.Add(new XElement(s_Name, this.Name));
                result.Add(new XElement(s_Formula, this.Formula));
                result.Add(new XElement(s_CASNumber, this.CASNumber.ToString()));
                result.Add(new XElement(s_HITRANIndex, this.HITRANIndex.ToString(CultureInfo.InvariantCulture)));
                result.Add(new XElement(s_MolecularWeight, MolecularWeight.ToString(CultureInfo.InvariantCulture)));
                if(null != this.Isotopologues)
                {
                    foreach(KeyValuePair<uint, IsotopologueInfo> kvp in this.Isotopologues)
                    {
                        XElement isotopologue = kvp.Value.Serialization;
                        // The dictionary key goes in an attribute because the child element named
                        // "Index" already holds the AFGL index.
                        isotopologue.Add(new XAttribute(s_Index, kvp.Key));
                        result.Add(isotopologue);
                    }
                }
                return result;
            }
            set
            {
                if(null == value ||
                    value.Name != MoleculeInfoName)
                {
                    throw new System.ArgumentException("Invalid Serialization passed to MoleculeInfo.");
                }
                XElement name = value.Element(s_Name);
                XElement formula = value.Element(s_Formula);
                XElement casNumber = value.Element(s_CASNumber);
                XElement hitranIndex = value.Element(s_HITRANIndex);
                XElement molecularWeight = value.Element(s_MolecularWeight);

                if(null == name || 
                    null == formula || 
                    null == casNumber ||
                    null == hitranIndex ||
                    null == molecularWeight)
                {
                    throw new System.ArgumentException("Incomplete Serialization passed to MoleculeInfo.");
                }
                this.Name = name.Value;
                this.Formula = formula.Value;
                this.CASNumber = new CASRegistryNumber(casNumber.Value);
                this.HITRANIndex = uint.Parse(hitranIndex.Value, System.Globalization.CultureInfo.InvariantCulture);
                // The stored weight is kept as written and not recomputed from the isotopologues
                // read below.
                this.MolecularWeight = double.Parse(molecularWeight.Value, System.Globalization.CultureInfo.InvariantCulture);
                _Isotopologues = new Dictionary<uint, IsotopologueInfo>();
                // The literal matches IsotopologueInfo.IsotopologueInfoName; the two must stay the
                // same.
                foreach(XElement complex in value.Elements("IsotopologueInfo"))
                {
                    try
                    {
                        // A missing Index attribute throws NullReferenceException here, which this
                        // catch does not handle, and a bad number throws FormatException, which it
                        // also does not handle.
                        uint index = uint.Parse(complex.Attribute(s_Index).Value, CultureInfo.InvariantCulture);
                        IsotopologueInfo isotopologue = new IsotopologueInfo(complex);
                        // A repeated index overwrites the earlier entry, so the last one wins.
                        this.Isotopologues[index] = isotopologue;
                    }
                    catch (System.ArgumentException)
                    {
                        // skip this isotopologue
                    }
                }
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// The sum is not divided by the total abundance, so if the abundances don't add up to 1
        /// the result is scaled: 0.5 at 18 plus 0.5 at 20 gives 19, but abundances of 0.9 at 18 and
        /// 0.05 at 20 give 17.2.
        /// </summary>
        private void CalculateMolarMass()
        {
            if (null != _Isotopologues)
            {
                double mass = 0;
                foreach (KeyValuePair<uint, IsotopologueInfo> kvp in _Isotopologues)
                {
                    mass += kvp.Value.NaturalAbundance * kvp.Value.MolecularWeightInGramsPerMol;
                }
                _MolecularWeight = mass;
            }
        }

        #endregion

    }

}
