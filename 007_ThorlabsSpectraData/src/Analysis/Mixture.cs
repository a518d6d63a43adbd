using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Text;
using Thorlabs.SpectraData.Binary;
using Thorlabs.SpectraData.Exchange;
using Thorlabs.SpectraData.Management;
using System.Xml.Serialization;

namespace Thorlabs.SpectraData.Analysis
{
    /// <summary>
    /// Analysis results for Mixture data structure
    /// </summary>
    public class Mixture : IValidatableObject, ITexturalRepresentation, IBinaryRepresentation
    {
        /// <summary>
        /// Default format tag for new instances; the setter accepts any value without checking.
        /// </summary>
        private string _formatVersion = "TRS1";

        /// <summary>
        /// Mixture format version
        /// </summary>
        public string FormatVersion { get => _formatVersion; set => _formatVersion = value; }

        /// <summary>
        /// Identifier
        /// </summary>
        public Guid GUID { get; set; }

        private int _typeSpectralRange;
        private int[] _wavenumbers;
        private double[] _fingerprint;
        private double[] _baseline;
        private Dictionary<Guid, double> _compositionByGuid;
        private Acquisition _acquisition;

        /// <summary>
        /// Spectral Range type - connected with used spectrometer configuration. Wavenumber values hold distinction depending on this setting.
        /// Enum TypeSpectralRange
        /// </summary>
        public int TypeSpectralRange { get => _typeSpectralRange;
                                        set { _typeSpectralRange = ToolValidation.ValidateEnum(value,
                                            typeof(TypeSpectralRange), nameof(TypeSpectralRange)); } }

        /// <summary>
        /// Longevity of the total measurement process - overall time flow in seconds and amount of measurements - the generated result can be interpreted as total acquisition time.
        /// Data type: double
        /// </summary>
        public double OverallAcquisition { get; set; }

        /// <summary>
        /// Values describing the wavenumber distinctions 
        /// Data type: int [] 
        /// </summary>
        public int[] Wavenumbers { get => _wavenumbers; set { 
                _wavenumbers = ToolValidation.ValidateArrayInt(value, nameof(Wavenumbers)); } }

        /// <summary>
        /// Clean 'mixture' spectrum data
        /// Data type: double[]
        /// </summary>
        public double[] Fingerprint { get => _fingerprint; set { 
                _fingerprint = ToolValidation.ValidateArray(value, nameof(Fingerprint));} }

        /// <summary>
        /// 'Mixture' spectrum data with curve beam background
        /// Data type: double[]
        /// </summary>
        public double[] WithBaseline { get => _baseline; set { 
                _baseline = ToolValidation.ValidateArray(value, nameof(WithBaseline)); } }

        /// <summary>
        /// Describes average result of analysis on 'mixture' spectrum recorded by spectrometer
        /// Data type: Acquisition
        /// </summary>
        public Acquisition AveragedAcquisition { get => _acquisition; set => _acquisition = ToolValidation.ValidateAcquisition(value, nameof(AveragedAcquisition)); }

        /// <summary>
        /// GUID of the library which is connceted with mixture spectrum data holding similar substances
        /// </summary>
        public Guid LibraryGUID { get; set; }

        /// <summary>
        /// Defines summary of single substance detected during acquisition
        /// </summary>
        public Identification Identification {get; set; }

        /// <summary>
        /// Defines similarity between 'mixture' spectrum data and reconstructed substance - as a part in decomposition procedure
        /// Data type: non-negative double [0-1]
        /// </summary>
        public double Similarity { get; set; }

        /// <summary>
        /// Defines normalization coefficient of sum of all solution coefficients
        /// Data type: double
        /// </summary>
        public double SolutionNormCoefficient { get; set; }

        /// <summary>
        /// Starts as a single point, so a fresh object never has a null Compound.
        /// </summary>
        private double[] _compound = new double[1];

        /// <summary>
        /// Reconstructed 'mixture' spectrum data
        /// Data type: double[]
        /// </summary>
        public double[] Compound { get => _compound; set {
                _compound = ToolValidation.ValidateArray(value, nameof(Compound)); } }

        /// <summary>
        /// Rejects a null list or any null entry, so code reading Components can dereference items
        /// by index.
        /// </summary>
        private static List<Substance> ValidateComponents(List<Substance> val, string propertyName)
        {
            if (val != null && val.All(x => x != null))
            {
                return val;
            }
            throw new InvalidOperationException("Could not set " + propertyName + " - null Substances provided.");
        }

        private List<Substance> _components = new List<Substance>();

        /// <summary>
        /// List of substance information components - as a part in decomposition procedure
        /// </summary>
        public List<Substance> Components { get => _components; set { _components = ValidateComponents(value, nameof(Components));; } }

        private List<double> _componentsAmount = new List<double>();

        /// <summary>
        /// List of substance amount (coefficients) - as a part in decomposition procedure
        /// Data type: double [list]
        /// </summary>
        public List<double> ComponentsAmount { get => _componentsAmount; set { _componentsAmount = ToolValidation.ValidateList(value, nameof(ComponentsAmount)); } }

        private int[] _compundWavenumbers = new int[] { 0 };

        /// <summary>
        /// Wavenumber distinction data for 'mixture' spectrum data reconstructed in analysis procedure
        /// Data type: int []
        /// </summary>
        public int[] CompoundWavenumbers { get => _compundWavenumbers; set { _compundWavenumbers = ToolValidation.ValidateArrayInt(value, nameof(CompoundWavenumbers));; } }

        private List<double[]> _compoundComponents = new List<double[]>();

        /// <summary>
        /// Rejects a null list or null spectra; an empty list is accepted.
        /// </summary>
        private static List<double[]> ValidateCompoundComponents(List<double[]> val, string propertyName)
        {
            if (val != null && val.All(x => x != null))
            {
                return val;
            }
            throw new InvalidOperationException("Could not set " + propertyName + " - empty list provided.");
        }

        /// <summary>
        /// Reconstructed 'mixture' spectrum data - calculated for each substance in decomposition procedure
        /// </summary>
        public List<double[]> CompoundComponents { get => _compoundComponents; set { _compoundComponents = ValidateCompoundComponents(value, nameof(CompoundComponents)); } }

        /// <summary>
        /// State of empty Mixture object
        /// </summary>
        public Mixture()
        {
        }

        /// <summary>
        /// State of Mixture object wich helps to transfer complete or partial information from 
        /// one object to another. Object's properties are set up between different data structures
        /// with additional validity tests where needed.
        /// </summary>
        /// <param name="source">Source data instance of <see cref="Mixture"/> </param>
        public Mixture(Mixture source)
        {
            // Only identity, measured spectra and identification are copied; the analysis results
            // keep their defaults. The arrays are shared with the source, not cloned.
            GUID = source.GUID;
            TypeSpectralRange = source.TypeSpectralRange;
            Wavenumbers = source.Wavenumbers;
            Fingerprint = source.Fingerprint;
            WithBaseline = source.WithBaseline;
            LibraryGUID = source.LibraryGUID;
            Identification = source .Identification != null ? source.Identification.CloneIdentification() : null;

            // The guard keeps the AveragedAcquisition validator from being called with null.
            if (source.AveragedAcquisition != null)
            {
                AveragedAcquisition = source.AveragedAcquisition;
            }
        }

        /// <summary>
        /// Overridden method of <see cref="object.ToString()"/> for <see cref="Mixture"/> class
        /// </summary>
        /// <returns>
        /// A per <see cref="Mixture"/> property formatted <see cref="String"/> representation
        /// </returns>
        public override string ToString()
        {
            if (Components != null && Components.Count > 0)
                return string.Join(", ", Components.Select(x => x.Name));
            return "Unknown";
        }

        /// <summary>
        /// Sets up the <see cref="Mixture"/> class properties from <see cref="Library"/> analysis output
        /// </summary>
        /// <param name="mixtureAnalysisOutput">Mixture instance of analysis</param>
        public void TransferMixtureAnalysisResults(Mixture mixtureAnalysisOutput)
        {
            // The library GUID is taken from the analysis output's own GUID. Arrays and lists are
            // cloned so that the two objects do not share buffers, but the Substance instances are
            // shared; only the list holding them is new.
            LibraryGUID = mixtureAnalysisOutput.GUID;
            Identification = mixtureAnalysisOutput.Identification != null ? mixtureAnalysisOutput.Identification.CloneIdentification() : null;
            // The composition dictionary itself is shared by reference with the source object.
            _compositionByGuid = mixtureAnalysisOutput._compositionByGuid;
            Wavenumbers = mixtureAnalysisOutput.Wavenumbers.Clone() as int[];
            Fingerprint = mixtureAnalysisOutput.Fingerprint.Clone() as double[];
            WithBaseline = mixtureAnalysisOutput.WithBaseline.Clone() as double[];
            Similarity = mixtureAnalysisOutput.Similarity;
            SolutionNormCoefficient = mixtureAnalysisOutput.SolutionNormCoefficient;
            Compound = mixtureAnalysisOutput.Compound.Clone() as double[];
            Components = (mixtureAnalysisOutput.Components.ToArray().Clone() as Substance[]).ToList();
            ComponentsAmount = (mixtureAnalysisOutput.ComponentsAmount.ToArray().Clone() as double[]).ToList();
            CompoundWavenumbers = mixtureAnalysisOutput.CompoundWavenumbers.Clone() as int[];
            CompoundComponents = new List<double[]>();
            if (mixtureAnalysisOutput.CompoundComponents != null && mixtureAnalysisOutput.CompoundComponents.Count > 0)
            {
                foreach (var compSpec in mixtureAnalysisOutput.CompoundComponents)
                {
                    // Null per-component spectra are dropped, which can leave CompoundComponents
                    // shorter than Components.
                    if (compSpec != null)
                    {
                        CompoundComponents.Add(compSpec.Clone() as double[]);
                    }
                }
            }
        }

        /// <summary>
        /// Nullifies all values definitizng Mixture analysis as complete
        /// </summary>
        public void DropMixtureAnalysisResults()
        {
            // An empty dictionary, not null, keeps CompositionByGuid from rebuilding itself from
            // the now cleared components.
            _compositionByGuid = new Dictionary<Guid, double>();
            Similarity = 0;
            SolutionNormCoefficient = 0;
            // Compound is reset to zeros with the same length as CompoundWavenumbers, which keeps
            // the length check in Validate consistent after the drop.
            _compound = _compundWavenumbers != null ? _compundWavenumbers.Select(x => (double)x * 0).ToArray() : null;
            Components = new List<Substance>();
            ComponentsAmount = new List<double>();
            CompoundComponents = new List<double[]>();
        }

        /// <summary>
        /// Provides the component amounts normalized by <see cref="SolutionNormCoefficient"/>
        /// </summary>
        /// <returns>
        /// List of <see cref="double"/> coefficients in order of <see cref="Components"/>
        /// </returns>
        public List<double> GetSolutionCoefficients()
        {
            if (ComponentsAmount != null && ComponentsAmount.Count > 0)
            {
                // A zero norm coefficient returns the stored list itself, not a copy, so callers
                // can change ComponentsAmount through it.
                if (SolutionNormCoefficient != 0)
                {
                    return ComponentsAmount.Select(x => x / SolutionNormCoefficient).ToList();
                }
                return ComponentsAmount;
            }
            return new List<double>();
        }

        /// <summary>
        /// Mixture composition dictionary containing all substances described by unique Guid and percentage value
        /// </summary>
        [XmlIgnore]
        public Dictionary<Guid, double> CompositionByGuid
        {
            get
            {
                // The composition is built lazily and cached, only when the amounts can be paired
                // one-to-one with Components and the norm coefficient is non-zero; otherwise the
                // getter returns the stored value, which may be null. Example: amounts 20 and 30
                // with a norm of 50 give 0.4 and 0.6.
                if (_compositionByGuid == null && SolutionNormCoefficient != 0 && Components != null && ComponentsAmount != null && Components.Count > 0 && Components.Count == ComponentsAmount.Count)
                {
                    var res = new Dictionary<Guid, double>();
                    for (int i = 0; i < ComponentsAmount.Count; i++)
                    {
                        // A GUID that appears twice in Components makes Add throw.
                        res.Add(Components[i].GUID, ComponentsAmount[i] / SolutionNormCoefficient);
                    }
                    _compositionByGuid = res;
                }
                return _compositionByGuid;
            }
            set
            {
                if (value == null)
                {
                    _compositionByGuid = null;
                    return;
                }
                // The setter stores a copy, so later changes to the caller's dictionary do not
                // reach this object.
                var copy = value.ToArray().Clone() as KeyValuePair<Guid, double>[];
                _compositionByGuid = copy.ToDictionary(x => x.Key, x => x.Value);
            }
        }

        /// <summary>
        /// <see cref="Mixture"/> class object data validation method
        /// </summary>
        /// <param name="validationContext"><see cref="ValidationContext"/> description</param>
        /// <returns><see cref="IEnumerable{ValidationResult}"/> from <see cref="Mixture"/> values validation</returns>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            var results = new List<ValidationResult>();

            // When any of these is null, the later checks would dereference null, so the method
            // reports this one result and stops.
            if (Fingerprint == null || Wavenumbers == null || WithBaseline == null || ComponentsAmount == null || CompoundComponents == null)
            {
                results.Add(new ValidationResult("Empty data"));
                return results;
            }

            if (Fingerprint.Length != Wavenumbers.Length || Fingerprint.Length != WithBaseline.Length)
            {
                results.Add(new ValidationResult("Inconsistent spectra data"));
            }

            if (Compound != null && CompoundComponents != null && CompoundComponents.Count > 0 && CompoundComponents.Any(x => x.Length != Compound.Length))
            {
                results.Add(new ValidationResult("Inconsistent compound spectra data"));
            }

            if (Compound != null && CompoundWavenumbers != null && CompoundWavenumbers.Length != Compound.Length)
            {
                results.Add(new ValidationResult("Inconsistent compound spectra range"));
            }

            if ((Compound != null && Components != null && ComponentsAmount != null && CompoundComponents != null
                && ((CompoundComponents.Count > 0 || ComponentsAmount.Count > 0) && Components.Count != ComponentsAmount.Count))
                || Components.Count != CompoundComponents.Count)
            {
                results.Add(new ValidationResult("No complete information about substances detected"));
            }

            // Amounts are expected to be percentages, so only a total above 100 is reported; a
            // total below 100 passes.
            if (ComponentsAmount.Sum() > 100)
            {
                results.Add(new ValidationResult("Mixture composition is not weighted to 100%"));
            }

            return results;
        }

        /// <summary>
        /// Obtains a CSV formatted representation of class Mixture by organizing instances values.
        /// On every type of acquisition <see cref="Mixture"/> can represent different values of stored information.
        /// In general the information represents Wavelength, Intensity, Blased Intensity, Mixture, Substinces.
        /// </summary>
        /// <param name="withHeader">If true - saved csv file has header rows.</param>
        /// <param name="columns"> Stores the number of all columns without new one wavenumber column in saved
        /// csv file by filtering input value.</param>
        /// <returns> Textural representation inf form <see cref="StringBuilder"/></returns>
        /// <returns>If Wavenumbers, Fingerprint, WithBaseline null - Error to save.</returns>
        public StringBuilder GetTextualRepresentation_CSV(bool withHeader, ref uint columns)
        {
            var delimiter = ','.ToString();

            // The measured axis and both measured spectra must all hold data, otherwise nothing is
            // exported.
            if (Wavenumbers == null || Wavenumbers.Length == 0 ||
                Fingerprint == null || Fingerprint.Length == 0 ||
                WithBaseline == null || WithBaseline.Length == 0)
            {
                return null;
            }

            uint supportingColumnNb = 3;
            // The extra Mixture and per-component columns are used only when the compound arrays
            // are non-empty, equal in length, matched one-to-one with Components, and overlap the
            // measured range; otherwise the export stays at three columns.
            if (Compound != null && CompoundWavenumbers != null && CompoundComponents != null)
                if (CompoundComponents.All(x => x != null) && Compound.Length != 0 && Compound.Length == CompoundWavenumbers.Length &&
                      CompoundComponents.All(x => x.Length == Compound.Length) && Components != null && Components.Count == CompoundComponents.Count)
                    if (Components.All(x => x != null) && CompoundWavenumbers[0] < Wavenumbers.Last() && Wavenumbers[0] < CompoundWavenumbers.Last())
                        supportingColumnNb += (uint)(1 + CompoundComponents.Count);

            //sets header up
            var header = string.Join(delimiter, "Wavenumbers", "Intensity", "WithBaseline", "Mixture");
            // A columns value of 0 means choose the width automatically: it is replaced by
            // supportingColumnNb through the ref parameter so the caller learns how many columns
            // were written. Values 1 to 8 ask for a fixed width, with "None" headers and zero
            // values filling slots that have no component. Any other value gives no export.
            switch (columns)
            {
                case 0:
                    header = string.Join(delimiter, "Wavenumbers", "Intensity", "WithBaseline");
                    if (supportingColumnNb > 3)
                    {
                        header = header + delimiter + "Mixture";
                        header = header + delimiter + string.Join(delimiter, Components.Select(x => x.ToStringClean()));
                    }
                    columns = supportingColumnNb;
                    break;
                case 1: header = string.Join(delimiter, "Wavenumbers"); break;
                case 2: header = string.Join(delimiter, "Wavenumbers", "Intensity"); break;
                case 3: header = string.Join(delimiter, "Wavenumbers", "Intensity", "WithBaseline"); break;
                case 4: break;
                case 5:
                    // Here supportingColumnNb is at least 5 only when compound data are present,
                    // which also ensures Components holds at least one entry.
                    if (supportingColumnNb >= columns)
                        header = header + delimiter + Components[0].ToStringClean();
                    else
                        header = header + delimiter + "None";
                    break;
                case 6:
                    for (int col = 0; col < 2; col++)
                    {
                        if (supportingColumnNb > 4 && Components != null && col < Components.Count && Components[col] != null)
                            header = header + delimiter + Components[col].ToStringClean();
                        else
                            header = header + delimiter + "None";
                    }
                    break;
                case 7:
                    for (int col = 0; col < 3; col++)
                    {
                        if (supportingColumnNb > 4 && Components != null && col < Components.Count && Components[col] != null)
                            header = header + delimiter + Components[col].ToStringClean();
                        else
                            header = header + delimiter + "None";
                    }
                    break;
                case 8:
                    for (int col = 0; col < 4; col++)
                    {
                        if (supportingColumnNb > 4 && Components != null && col < Components.Count && Components[col] != null)
                            header = header + delimiter + Components[col].ToStringClean();
                        else
                            header = header + delimiter + "None";
                    }
                    break;
                default: return null;
            }

            //sets additional spectra up
            int limitLen = Wavenumbers.Length - 1;
            if (supportingColumnNb > 3)
            {
                // The overlap is counted in measured points, whatever the step of the axes;
                // limitLen is the last index, giving limitLen + 1 rows. Example: Wavenumbers
                // 400..1800 and CompoundWavenumbers 600..2000 in steps of 1 give 1201 points, so
                // rows 0..1200. A single shared point gives no export.
                limitLen = Wavenumbers.Count(x => x >= Math.Max(Wavenumbers[0], CompoundWavenumbers[0]) && x <= Math.Min(Wavenumbers.Last(), CompoundWavenumbers.Last())) - 1;
                if (limitLen == 0)
                    return null;
            }

            //values positon alignment
            int toBegin = 0, toWrite = 0;

            // toBegin skips leading measured points and toWrite skips leading reconstructed points
            // so that both row sources start at the same wavenumber. Example: measured from 400
            // and compound from 600, both in steps of 2, gives toBegin = 100 and toWrite = 0.
            if (supportingColumnNb > 3)
            {
                if (Wavenumbers[0] > CompoundWavenumbers[0])
                    toWrite = CompoundWavenumbers.Count(x => x < Wavenumbers[0]);
                if (CompoundWavenumbers[0] > Wavenumbers[0])
                    toBegin = Wavenumbers.Count(x => x < CompoundWavenumbers[0]);
            }

            //spectra data alignment by saving format
            var sb = new StringBuilder();
            if (withHeader)
                sb.AppendLine(header);
            for (int i = 0; i <= limitLen; i++)
            {
                var line = string.Format("{0:D}", Wavenumbers[toBegin + i]);

                if (columns > 1)
                {
                    line += string.Format(CultureInfo.InvariantCulture, "{0}{1}", delimiter, ToolValidation.GNUM(Fingerprint[toBegin + i]));
                }
                if (columns > 2)
                {
                    line += string.Format(CultureInfo.InvariantCulture, "{0}{1}", delimiter, ToolValidation.GNUM(WithBaseline[toBegin + i]));
                }
                if (columns > 3)
                {
                    if (supportingColumnNb > 3)
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1}", delimiter, ToolValidation.GNUM(Compound[toWrite + i]));
                    else
                        line += string.Format("{0:D}{1}", delimiter, 0);
                }
                if (columns > 4)
                {
                    for (uint element = 0; element < columns - 4; element++)
                    {
                        if (supportingColumnNb > 4 && Components != null && element < CompoundComponents.Count && CompoundComponents[(int)element] != null)
                            line += string.Format(CultureInfo.InvariantCulture, "{0}{1}", delimiter, ToolValidation.GNUM(CompoundComponents[(int)element][toWrite + i]));
                        else
                            line += string.Format("{0:D}{1}", delimiter, 0);
                    }
                }
                sb.AppendLine(line);
            }
            return sb;
        }

        /// <summary>
        /// Provides X-scale array content depending on type of selected measurement <see cref="TypeReconstructionScale"/> 
        /// </summary>
        /// <param name="xScale"></param>
        /// <returns></returns>
        public double[] GetXScaleArray(TypeReconstructionScale xScale)
        {
            double[] ret;

            if (xScale == TypeReconstructionScale.WavenumberChart)
            {
                ret = Wavenumbers.Select(x => (double)x).ToArray();
            }
            else
            {
                ret = null;
            }

            return ret;
        }

        /// <summary>
        /// Provides y-scale content depending on type of selected measurement <see cref="TypeReconstructionLevel"/>
        /// </summary>
        /// <param name="yScale"></param>
        /// <returns></returns>
        public double[] GetYScaleArray(TypeReconstructionLevel yScale)
        {
            double[] ret;

            switch (yScale)
            {
                case TypeReconstructionLevel.Process:
                    ret = WithBaseline;
                    break;
                case TypeReconstructionLevel.Clean:
                    ret = Fingerprint;
                    break;
                default:
                    ret = null;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Additional feature for the next gen of spectra files
        /// </summary>
        /// <param name="withHeader"></param>
        /// <param name="columns"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public byte[] GetBinaryRepresentation_SPF2(bool withHeader, ref uint columns)
        {
            throw new NotImplementedException("Export in ThorSpectra format for Mixture dataset is not yet supported");
        }

        /// <summary>
        /// Provides X- and y-scale values in 2D array
        /// </summary>
        /// <returns>
        /// Data type: <see cref="double"/> [2][]{} with [0] - x-scale values, [1] - y-scale values
        /// </returns>
        public double[][] GetBinaryRepresentation_Array()
        {
            double[][] ret = new double[2][];

            if (Wavenumbers != null && Wavenumbers.Length != 0)
            {
                ret[0] = Wavenumbers.Select(x => (double)x).ToArray();
                // The y-scale is the spectrum with baseline. Both slots stay null when there is no
                // wavenumber axis.
                ret[1] = WithBaseline;
            }
            return ret;
        }

        public double[] GetXScaleArray(ContentTypeCalibration scale)
        {
            throw new NotImplementedException();
        }

        public double[] GetYScaleArray(ContentTypeCalibration scale)
        {
            throw new NotImplementedException();
        }
    }
}
