/*
 * Holds the data of one spectrometer scan: axes and intensities at instrument points (original
 * wavelengths and wavenumbers, raw, smoothed and corrected intensity), axes and intensities at
 * display points (wavelengths, wavenumbers, processed, baseline and clean intensity), and the
 * acquisition settings and analysis flags. Validating setters store each array. The smoothed,
 * corrected, processed and clean setters also drop the matching cached dictionary, so the
 * GetXYdata_ methods rebuild it on their next call. Enum-driven getters hand out single axes, and
 * the instrument-point set can be written as four-column CSV. Clone deep-copies the arrays, Equals
 * compares every stored value except the caches, and Dispose nulls arrays and caches once.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using System.Text;
using Thorlabs.SpectraData.Exchange;
using Thorlabs.SpectraData.Binary;
using Thorlabs.SpectraData.Analysis;
using Thorlabs.SpectraData.Calibration;

namespace Thorlabs.SpectraData.Spectrometer {
#pragma warning disable CA1305

	#region Class Spectrum
	// The single scan unit of a spectrometer - An interface to hold a single measurement result of a single scan, an intensity array of spectral distribution over a wavelength array
	public class Spectrum : IDisposable, IValidatableObject, ICloneable, IEquatable<Spectrum>, ITexturalRepresentation, IBinaryRepresentation {
		/// <summary>
		/// Default format tag for a new spectrum; the setter stores any value without validation,
		/// and Clone and Equals carry and compare it.
		/// </summary>
		private string _formatVersion = "TRS1";
		private string _versionAlgorithm;
		/// <summary>
		/// Starts at -1 so that a spectrum whose source was never assigned fails Validate, which
		/// reports any negative ID as undefined.
		/// </summary>
		private int _excitationSourceID = -1;
		private double _excitationWavelength;
		private double _excitationRelativePower;
		private double _exposure;
		private double _gain;
		private uint _blackLevel;
		private double _darkLevelOffset;
		private int _hotPixelsEliminated;
		/// <summary>
		/// Instrument-point axis; Validate requires the original wavenumbers, raw and smoothed
		/// intensity to have this same length.
		/// </summary>
		private double[] _wavelengthsOrig;
		private double[] _wavenumbersOrig;
		private double[] _intensityRaw;
		private double[] _intensitySmoothed;
		private double[] _intensityAmplitudeCorrected;
		/// <summary>
		/// Display-point axis; Validate requires display wavelengths, processed, baseline and clean
		/// intensity to match its length.
		/// </summary>
		private double[] _wavenumbers;
		private double[] _wavelengths;
		private double[] _intensityProcessed;
		private double[] _intensityBaseline;
		private double[] _intensityClean;
		/// <summary>
		/// Lazily built dictionaries pairing an axis with an intensity array by index; each stays
		/// null until its GetXYdata_ or GetXXdata_ method first finds both source arrays set.
		/// </summary>
		private IDictionary<Double, Double> _datasetScale;
		private IDictionary<Double, Double> _datasetOrig;
		private IDictionary<Double, Double> _datasetCorrected;
		private IDictionary<Double, Double> _datasetAmplitudeCorrected;
		/// <summary>
		/// The processed and clean caches use integer keys, because their wavenumbers are truncated
		/// to int when the dictionary is built.
		/// </summary>
		private IDictionary<int, Double> _datasetProcessed;
		private IDictionary<int, Double> _datasetClean;
		/// <summary>
		/// Set by the first Dispose call so that later calls do nothing.
		/// </summary>
		private bool _disposedValue;
		// Format version
		public string FormatVersion { get => _formatVersion; set => _formatVersion = value; }
		// Version of Algorithm of acquisition of data - for managed transfer
		public string VersionAlgorithm { get => _versionAlgorithm; set => _versionAlgorithm = ToolValidation.ValidateString(value, nameof(VersionAlgorithm)); }
		// ID of spectral file - for managed transfer
		public System.Guid GUID { get; set; }
		// Timestamp of a reconstruction - for managed transfer
		public DateTime DateTimeReconstructed { get; set; }
		// Filename of source SRA of TRA version 1.1 - for managed transfer
		public string SourceImage { get; set; }
		// ID of excitation source. 0..Dark, 1..785 nm, 2..680 nm
		public int ExcitationSourceID { get => _excitationSourceID; set => _excitationSourceID = Excitation.ValidateLasersAmount(value, nameof(ExcitationSourceID)); }
		// Excitation wavelength - for managed transfer
		public double ExcitationWavelength { get => _excitationWavelength; set => _excitationWavelength = ToolValidation.ValidateDoubleNonZero(value, $"{nameof(ExcitationWavelength)} value"); }
		// Excitation source relative power - for managed transfer
		public double ExcitationRelativePower { get => _excitationRelativePower; set => _excitationRelativePower = ToolValidation.ValidateDoubleNonZero(value, $"{nameof(ExcitationRelativePower)} value"); }
		// Exposure in ms
		public double Exposure { get => _exposure; set => _exposure = ToolValidation.ValidateDoubleNonZero(value, $"{nameof(Exposure)} value"); }
		// Gain in dB
		public double Gain { get => _gain; set => _gain = ToolValidation.ValidateDouble(value, $"{nameof(Gain)} value"); }
		// Black level in counts
		public uint BlackLevel { get => _blackLevel; set => _blackLevel = value; }
		// Dark Level Offset in counts
		public double DarkLevelOffset { get => _darkLevelOffset; set => _darkLevelOffset = ToolValidation.ValidateDouble(value, $"{nameof(Gain)} DarkLevelOffset"); }
		// Amount of Hot Pixels eliminated during reconstruction - counts parameter 1-Scan Spectrometer
		public int HotPixelsEliminated { get => _hotPixelsEliminated; set => _hotPixelsEliminated = ToolValidation.ValidateInt(value, $"Amount of Hot Pixels eliminated"); }
		// Subtracted background image
		public bool BackgroundImageSubtracted { get; set; }
		// Laser Lane
		public LaserArea LaserTrace { get; set; }
		// SNR evaluation object
		public SNR AssessmentSNR { get; set; }
		// Fluorescent detection indiction in spectral analysis
		public bool IsFluorescent { get; set; }
		// Overlight detection indiction in spectral analysis
		public bool IsOverlight { get; set; }
		// Overlight detection indiction in spectral analysis - Missed target
		public bool IsMissedTarget { get; set; }
		// Spectral range discrimination index
		public int TypeSpectralRange { get; set; }
		// Array of measured wavelengths - for managed transfer
		public double[] WavelengthsOrig {
			get => _wavelengthsOrig;
			// This setter leaves any cached dictionary in place; only the intensity setters
			// further down reset caches.
			set => _wavelengthsOrig = ToolValidation.ValidateArray(value, $"{nameof(WavelengthsOrig)} values");
		}
		// Array of measured wavenumbers - for managed transfer
		public double[] WavenumbersOrig {
			get => _wavenumbersOrig;
			set => _wavenumbersOrig = ToolValidation.ValidateArray(value, $"{nameof(WavenumbersOrig)} values");
		}
		// Array of wavenumbers - display
		public double[] Wavenumbers {
			get => _wavenumbers;
			set => _wavenumbers = ToolValidation.ValidateArray(value, $"{nameof(Wavenumbers)} values");
		}
		// All output wavelengths, including all orders of all diffraction gratings
		public double[] Wavelengths {
			get => _wavelengths;
			set => _wavelengths = ToolValidation.ValidateArray(value, $"{nameof(Wavelengths)} values");
		}
		// Intensity Raw
		public double[] IntensityRaw {
			get => _intensityRaw;
			set => _intensityRaw = ToolValidation.ValidateArray(value, $"{nameof(IntensityRaw)} values");
		}
		// Intensity after Smoothing
		public double[] IntensitySmoothed {
			get => _intensitySmoothed;
			// Dropping the cache makes the next GetXYdata_Original_Spectrograph call pair
			// WavelengthsOrig with the new values.
			set { _intensitySmoothed = ToolValidation.ValidateArray(value, $"{nameof(IntensitySmoothed)} values"); _datasetOrig = null; }
		}
		// Intensity corrected by Amplitude/normalization to 1 ms exposure
		public double[] IntensityCorrected {
			get => _intensityAmplitudeCorrected;
			// Both the plain and the factor-scaled corrected dictionaries come from this array, so
			// both are cleared.
			set { _intensityAmplitudeCorrected = ToolValidation.ValidateArray(value, $"{nameof(IntensityCorrected)}"); _datasetCorrected = null; _datasetAmplitudeCorrected = null; }
		}
		// Array of processed intensities
		public double[] IntensityProcessed {
			get => _intensityProcessed;
			// Clearing the cache forces GetXYdata_Processed to rebuild from the new values on its
			// next call.
			set { _intensityProcessed = ToolValidation.ValidateArray(value, $"{nameof(IntensityProcessed)} values"); _datasetProcessed = null; }
		}
		// Array of processed baseline
		public double[] IntensityBaseline {
			get => _intensityBaseline;
			set => _intensityBaseline = ToolValidation.ValidateArray(value, $"{nameof(IntensityBaseline)} values");
		}
		// Array of baseline corrected intensities
		public double[] IntensityClean {
			get => _intensityClean;
			// Clearing the cache forces GetXYdata_Clean to rebuild from the new values on its next
			// call.
			set { _intensityClean = ToolValidation.ValidateArray(value, $"{nameof(IntensityClean)} values"); _datasetClean = null; }
		}

		// Constructor
		public Spectrum() {
			// A new spectrum starts with empty assessment and laser-lane objects; the setters
			// still accept null, which Clone and Equals both handle.
			AssessmentSNR = new SNR();
			LaserTrace = new LaserArea();
		}
		// Converting to a string object
		public override string ToString() {
			// Builds a label such as "785 nm: 100 ms, 6 dB - " followed by the IDcb text of the
			// GUID, for source ID 1, 100 ms exposure and 6 dB gain.
			string result = string.Empty;
			if (ExcitationSourceID == 0)
				result += "Dark: ";
			else if (ExcitationSourceID == 1)
				result += "785 nm: ";
			else if (ExcitationSourceID == 2)
				result += "680 nm: ";
			else
				result += "Spectrum: ";
			// Uses the current culture because CA1305 is suppressed here, so the decimal separator
			// in exposure and gain follows the machine settings.
			result += string.Format("{0} ms, ", Exposure);
			result += string.Format("{0} dB", Gain);
			result += string.Format(" - {0}", ToolValidation.IDcb(GUID));
			return result;
		}
		// Get Scale - IDictionary x(nm) versus y(cm-1)
		public IDictionary<Double, Double> GetXXdata_Scale() {
			// Built only once, when both axes are set; later calls return the stored dictionary as
			// is.
			if (this._datasetScale == null && this.WavelengthsOrig != null && this.WavenumbersOrig != null) {
				// Zip pairs values by index and stops at the shorter array, so extra values in the
				// longer one are dropped.
				var pairs = this.WavelengthsOrig.Zip(this.WavenumbersOrig, (x, y) => new { x, y });
				// ToDictionary throws ArgumentException if two wavelengths are equal, since each x
				// becomes a key.
				this._datasetScale = pairs.ToDictionary(pair => pair.x, pair => pair.y);
			}
			return this._datasetScale;
		}
		// Get IDictionary - Raw Spectrum - Instrumental data x(nm) versus y(arb. units)
		public IDictionary<Double, Double> GetXYdata_Original_Spectrograph() {
			// Returns null while either source array is unset; once built, the dictionary is kept
			// until IntensitySmoothed is assigned again.
			if (this._datasetOrig == null && this.WavelengthsOrig != null && this.IntensitySmoothed != null) {
				var pairs = this.WavelengthsOrig.Zip(this.IntensitySmoothed, (x, y) => new { x, y });
				this._datasetOrig = pairs.ToDictionary(pair => pair.x, pair => pair.y);
			}
			return this._datasetOrig;
		}
		// Get IDictionary - Correction Spectrum - Instrumental data x(nm) versus y(arb. units)
		public IDictionary<Double, Double> GetXYdata_Original_Corrected() {
			// Returns null while WavelengthsOrig or IntensityCorrected is unset; assigning
			// IntensityCorrected resets this cache.
			if (this._datasetCorrected == null && this.WavelengthsOrig != null && this.IntensityCorrected != null) {
				var pairs = this.WavelengthsOrig.Zip(this.IntensityCorrected, (x, y) => new { x, y });
				this._datasetCorrected = pairs.ToDictionary(pair => pair.x, pair => pair.y);
			}
			return this._datasetCorrected;
		}
		// Get IDictionary - Spectrum to Amplitude - Instrumental data x(nm) versus y(arb. units)
		public IDictionary<Double, Double> GetXYdata_Original_AmplitudeCorrected(IEnumerable<Double> factor) {
			// The factor must have exactly as many values as IntensityCorrected, or nothing is
			// built. Once a dictionary is cached, later calls return it and ignore whatever factor
			// they pass until IntensityCorrected is set again.
			if (this._datasetAmplitudeCorrected == null && this.WavelengthsOrig != null && this.IntensityCorrected != null && factor != null && factor.Count() == this.IntensityCorrected.Length) {
				// Multiplies element by element: factor [2, 0.5] with intensities [10, 40] gives
				// [20, 20], paired with the first two original wavelengths.
				var multi = factor.Zip(this.IntensityCorrected, (f, a) => f * a).ToArray().Clone() as Double[];
				var pairs = this.WavelengthsOrig.Zip(multi, (x, y) => new { x, y });
				this._datasetAmplitudeCorrected = pairs.ToDictionary(pair => pair.x, pair => pair.y);
			}
			return this._datasetAmplitudeCorrected;
		}
		// Get IDictionary - Display Spectrum - Processed x(cm-1) versus y(arb. units)
		public IDictionary<int, Double> GetXYdata_Processed() {
			// Returns null while the display wavenumbers or the processed intensity are unset.
			if (this._datasetProcessed == null && this.Wavenumbers != null && this.IntensityProcessed != null) {
				var pairs = this.Wavenumbers.Zip(this.IntensityProcessed, (x, y) => new { x, y });
				// The cast truncates toward zero, so wavenumbers 1001.2 and 1001.7 both become key
				// 1001, and ToDictionary then throws ArgumentException.
				this._datasetProcessed = pairs.ToDictionary(pair => (Int32)pair.x, pair => pair.y);
			}
			return this._datasetProcessed;
		}
		// Get IDictionary - Display Spectrum - Baseline corrected x(cm-1) versus y(arb. units)
		public IDictionary<int, Double> GetXYdata_Clean() {
			if (this._datasetClean == null && this.Wavenumbers != null && this.IntensityClean != null) {
				var pairs = this.Wavenumbers.Zip(this.IntensityClean, (x, y) => new { x, y });
				// Keys are truncated to int just as in GetXYdata_Processed, with the same
				// exception on two wavenumbers that share an integer part.
				this._datasetClean = pairs.ToDictionary(pair => (Int32)pair.x, pair => pair.y);
			}
			return this._datasetClean;
		}

		// Validation routine
		IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext) {
			// Reachable only through the IValidatableObject interface; it collects messages
			// instead of throwing.
			var result = new List<ValidationResult>();
			// Matches the -1 default of the source ID field, so a spectrum whose source was never
			// set is reported.
			if (this.ExcitationSourceID < 0) {
				result.Add(new ValidationResult("Excitation source ID is undefined.", new List<string>() { nameof(this.ExcitationSourceID) }));
			}
			// IntensityCorrected is left out of this null check because it is optional and is only
			// compared further down when present.
			if (this.WavelengthsOrig == null || this.WavenumbersOrig == null ||
				this.IntensityRaw == null || this.IntensitySmoothed == null ||
				this.Wavelengths == null || this.Wavenumbers == null ||
				this.IntensityProcessed == null || this.IntensityBaseline == null || this.IntensityClean == null) {
				result.Add(new ValidationResult("Empty data"));
				// Returns early so that the length checks below never touch a null array.
				return result;
			}
			// Instrument-point arrays must all share the length of WavelengthsOrig.
			if (this.WavelengthsOrig.Length != this.WavenumbersOrig.Length ||
				this.WavelengthsOrig.Length != this.IntensityRaw.Length || this.WavelengthsOrig.Length != this.IntensitySmoothed.Length) {
				result.Add(new ValidationResult("Inconsistent spectra data in instrument points"));
			}
			if (this.IntensityCorrected != null && this.WavelengthsOrig.Length != this.IntensityCorrected.Length) {
				result.Add(new ValidationResult("Inconsistent baseline corrected spectra data in instrument points"));
			}
			// Display-point arrays must all share the length of Wavelengths; this set is checked
			// apart from the instrument-point set, so the two may differ in length.
			if (this.Wavelengths.Length != this.Wavenumbers.Length || this.Wavelengths.Length != this.IntensityProcessed.Length ||
				this.Wavelengths.Length != this.IntensityBaseline.Length || this.Wavelengths.Length != this.IntensityClean.Length) {
				result.Add(new ValidationResult("Inconsistent spectra data in display points"));
			}
			return result;
		}
		// Get String representation of the dataset Spectrum
		public StringBuilder GetTextualRepresentation_CSV(bool withHeader, ref uint columns) {
			// columns is passed by ref: 0 asks for the default layout and is written back as 4;
			// any other value reaches the throw below.
			if (columns == 0 || columns == 4) {
				var sep = ','.ToString();
				var header = string.Join(sep, "WavelengthsOrig", "WavenumbersOrig", "IntensitySmoothed", "IntensityCorrected");
				switch (columns) {
				case 0:
					columns = 4;
					// Falls into case 4 so the default request and an explicit 4 produce the same
					// output.
					goto case 4;
				case 4:
					var result = new StringBuilder();
					if (withHeader) result.AppendLine(header);
					// Row count comes from WavelengthsOrig, so the other three arrays must be
					// non-null and at least that long.
					for (int i = 0; i < this.WavelengthsOrig.Length; i++) {
						// Formats with the invariant culture so the comma separator cannot clash
						// with a decimal comma.
						var line = string.Format(CultureInfo.InvariantCulture, "{0}", ToolValidation.GNUM(this.WavelengthsOrig[i]));
						line += string.Format(CultureInfo.InvariantCulture, "{0}{1}", sep, ToolValidation.GNUM(this.WavenumbersOrig[i]));
						line += string.Format(CultureInfo.InvariantCulture, "{0}{1}", sep, ToolValidation.GNUM(this.IntensitySmoothed[i]));
						line += string.Format(CultureInfo.InvariantCulture, "{0}{1}", sep, ToolValidation.GNUM(this.IntensityCorrected[i]));
						result.AppendLine(line);
					}
					return result;
				default: break;
				}
			}
			// Reached for every columns value other than 0 or 4.
			throw new NotImplementedException("Not supported amount of columns for CSV export of dataset Spectrum");
		}
		// Get x scale arrays
		public Double[] GetXScaleArray(TypeReconstructionScale xScale) {
			double[] x_axis;
			switch (xScale) {
			case TypeReconstructionScale.WavenumberSensor:
				// Returns the stored array itself, not a copy; writing into it changes this
				// spectrum without passing any setter or clearing any cache.
				x_axis = this.WavenumbersOrig;
				break;
			case TypeReconstructionScale.WavelengthSensor:
				x_axis = this.WavelengthsOrig;
				break;
			case TypeReconstructionScale.WavenumberChart:
				x_axis = this.Wavenumbers;
				break;
			case TypeReconstructionScale.WavelengthChart:
				x_axis = this.Wavelengths;
				break;
			default:
				// An enum value with no case here yields null, so callers must check the result.
				x_axis = null;
				break;
			}
			return x_axis;
		}
		// Get y scale arrays
		public Double[] GetYScaleArray(TypeReconstructionLevel yScale) {
			double[] y_axis;
			switch (yScale) {
			case TypeReconstructionLevel.Raw:
				y_axis = this.IntensityRaw;
				break;
			case TypeReconstructionLevel.Smooth:
				y_axis = this.IntensitySmoothed;
				break;
			case TypeReconstructionLevel.Pure:
				// The Pure level maps to the corrected-intensity array.
				y_axis = this.IntensityCorrected;
				break;
			case TypeReconstructionLevel.Process:
				y_axis = this.IntensityProcessed;
				break;
			case TypeReconstructionLevel.Baseline:
				// Returned by reference like the other levels, with no copy made.
				y_axis = this.IntensityBaseline;
				break;
			case TypeReconstructionLevel.Clean:
				y_axis = this.IntensityClean;
				break;
			default:
				y_axis = null;
				break;
			}
			return y_axis;
		}
		// Calibration dataseries are not part of a single scan
		public Double[] GetXScaleArray(ContentTypeCalibration scale) {
			// A single scan has no calibration series, so both calibration overloads always throw.
			throw new NotImplementedException("Calibration dataseries are not supported for Spectrum dataset");
		}
		public Double[] GetYScaleArray(ContentTypeCalibration scale) {
			throw new NotImplementedException("Calibration dataseries are not supported for Spectrum dataset");
		}
		public byte[] GetBinaryRepresentation_SPF2(bool withHeader, ref uint columns) {
			// Binary export in this format always throws for a single spectrum.
			throw new NotImplementedException("Export in ThorSpectra format for Spectrum dataset is not yet supported");
		}
		// Get Array[][] representation of the dataset Spectrum
		public Double[][] GetBinaryRepresentation_Array() {
			// Returns references to the display wavenumbers and the baseline intensity; either row
			// may be null if that array was never set.
			return new[] {
				this.Wavenumbers, this.IntensityBaseline
			};
		}
		// ICloneable interface implementation
		public object Clone() {
			// Assigns backing fields directly, so the validating setters do not run and the copy
			// keeps values exactly as stored. Arrays are copied with Array.Clone, and the laser
			// lane and SNR objects through their own Clone. The lazy caches are not copied and are
			// rebuilt on demand. The constructor first creates new SNR and LaserArea objects,
			// which the initializer then replaces.
			return new Spectrum {
				_formatVersion = this._formatVersion,
				_versionAlgorithm = this._versionAlgorithm,
				GUID = this.GUID,
				DateTimeReconstructed = this.DateTimeReconstructed,
				SourceImage = this.SourceImage,
				_excitationSourceID = this._excitationSourceID,
				_excitationWavelength = this._excitationWavelength,
				_excitationRelativePower = this._excitationRelativePower,
				_exposure = this._exposure,
				_gain = this._gain,
				_blackLevel = this._blackLevel,
				_darkLevelOffset = this._darkLevelOffset,
				_hotPixelsEliminated = this._hotPixelsEliminated,
				BackgroundImageSubtracted = this.BackgroundImageSubtracted,
				LaserTrace = this.LaserTrace != null ? (this.LaserTrace.Clone() as LaserArea) : null,
				AssessmentSNR = this.AssessmentSNR != null ? (this.AssessmentSNR.Clone() as SNR) : null,
				IsFluorescent = this.IsFluorescent,
				IsOverlight = this.IsOverlight,
				IsMissedTarget = this.IsMissedTarget,
				TypeSpectralRange = this.TypeSpectralRange,
				_wavelengthsOrig = this._wavelengthsOrig != null ? (this._wavelengthsOrig.Clone() as Double[]) : null,
				_wavenumbersOrig = this._wavenumbersOrig != null ? (this._wavenumbersOrig.Clone() as Double[]) : null,
				_wavenumbers = this._wavenumbers != null ? (this._wavenumbers.Clone() as Double[]) : null,
				_wavelengths = this._wavelengths != null ? (this._wavelengths.Clone() as Double[]) : null,
				_intensityRaw = this._intensityRaw != null ? (this._intensityRaw.Clone() as Double[]) : null,
				_intensitySmoothed = this._intensitySmoothed != null ? (this._intensitySmoothed.Clone() as Double[]) : null,
				_intensityAmplitudeCorrected = this._intensityAmplitudeCorrected != null ? (this._intensityAmplitudeCorrected.Clone() as Double[]) : null,
				_intensityProcessed = this._intensityProcessed != null ? (this._intensityProcessed.Clone() as Double[]) : null,
				_intensityBaseline = this._intensityBaseline != null ? (this._intensityBaseline.Clone() as Double[]) : null,
				_intensityClean = this._intensityClean != null ? (this._intensityClean.Clone() as Double[]) : null,
			};
		}
		// IEquatable<Spectrum> interface implementation
		public bool Equals(Spectrum other) {
			// Every field is then folded in with &= and no early exit, so all comparisons run even
			// after a mismatch.
			if (other == null) {
				return false;
			}
			var isEqual = true;
			// A null string on this side matches only a null on the other side; otherwise
			// string.Equals handles a null on the other side.
			if (this._formatVersion == null) {
				isEqual &= other._formatVersion == null;
			} else {
				isEqual &= this._formatVersion.Equals(other._formatVersion);
			}
			if (this._versionAlgorithm == null) {
				isEqual &= other._versionAlgorithm == null;
			} else {
				isEqual &= this._versionAlgorithm.Equals(other._versionAlgorithm);
			}
			// Compares identity and timing metadata, so two otherwise identical scans with
			// different GUIDs are unequal.
			isEqual &= this.GUID.Equals(other.GUID);
			isEqual &= this.DateTimeReconstructed.Equals(other.DateTimeReconstructed);
			isEqual &= string.Equals(this.SourceImage, other.SourceImage);
			isEqual &= this._excitationSourceID == other._excitationSourceID;
			// Doubles are compared with ==, so values that differ only by rounding make the
			// spectra unequal.
			isEqual &= this._excitationWavelength == other._excitationWavelength;
			isEqual &= this._excitationRelativePower == other._excitationRelativePower;
			isEqual &= this._exposure == other._exposure;
			isEqual &= this._gain == other._gain;
			isEqual &= this._blackLevel == other._blackLevel;
			isEqual &= this._darkLevelOffset == other._darkLevelOffset;
			isEqual &= this._hotPixelsEliminated == other._hotPixelsEliminated;
			isEqual &= this.BackgroundImageSubtracted == other.BackgroundImageSubtracted;
			// Delegates to the laser lane's own Equals, and does the same for the SNR object
			// below.
			if (this.LaserTrace == null) {
				isEqual &= other.LaserTrace == null;
			} else {
				isEqual &= this.LaserTrace.Equals(other.LaserTrace);
			}
			if (this.AssessmentSNR == null) {
				isEqual &= other.AssessmentSNR == null;
			} else {
				isEqual &= this.AssessmentSNR.Equals(other.AssessmentSNR);
			}
			isEqual &= this.IsFluorescent == other.IsFluorescent;
			isEqual &= this.IsOverlight == other.IsOverlight;
			isEqual &= this.IsMissedTarget == other.IsMissedTarget;
			isEqual &= this.TypeSpectralRange == other.TypeSpectralRange;
			// For each array, null on both sides counts as equal; otherwise elements are compared
			// in order, which includes the length.
			if (this._wavelengthsOrig == null) {
				isEqual &= other._wavelengthsOrig == null;
			} else {
				isEqual &= other._wavelengthsOrig != null && this._wavelengthsOrig.SequenceEqual(other._wavelengthsOrig);
			}
			if (this._wavenumbersOrig == null) {
				isEqual &= other._wavenumbersOrig == null;
			} else {
				isEqual &= other._wavenumbersOrig != null && this._wavenumbersOrig.SequenceEqual(other._wavenumbersOrig);
			}
			if (this._wavenumbers == null) {
				isEqual &= other._wavenumbers == null;
			} else {
				isEqual &= other._wavenumbers != null && this._wavenumbers.SequenceEqual(other._wavenumbers);
			}
			if (this._wavelengths == null) {
				isEqual &= other._wavelengths == null;
			} else {
				isEqual &= other._wavelengths != null && this._wavelengths.SequenceEqual(other._wavelengths);
			}
			if (this._intensityRaw == null) {
				isEqual &= other._intensityRaw == null;
			} else {
				isEqual &= other._intensityRaw != null && this._intensityRaw.SequenceEqual(other._intensityRaw);
			}
			if (this._intensitySmoothed == null) {
				isEqual &= other._intensitySmoothed == null;
			} else {
				isEqual &= other._intensitySmoothed != null && this._intensitySmoothed.SequenceEqual(other._intensitySmoothed);
			}
			if (this._intensityAmplitudeCorrected == null) {
				isEqual &= other._intensityAmplitudeCorrected == null;
			} else {
				isEqual &= other._intensityAmplitudeCorrected != null && this._intensityAmplitudeCorrected.SequenceEqual(other._intensityAmplitudeCorrected);
			}
			if (this._intensityProcessed == null) {
				isEqual &= other._intensityProcessed == null;
			} else {
				isEqual &= other._intensityProcessed != null && this._intensityProcessed.SequenceEqual(other._intensityProcessed);
			}
			if (this._intensityBaseline == null) {
				isEqual &= other._intensityBaseline == null;
			} else {
				isEqual &= other._intensityBaseline != null && this._intensityBaseline.SequenceEqual(other._intensityBaseline);
			}
			if (this._intensityClean == null) {
				isEqual &= other._intensityClean == null;
			} else {
				isEqual &= other._intensityClean != null && this._intensityClean.SequenceEqual(other._intensityClean);
			}
			// The cached dictionaries and the disposed flag take no part in the result.
			return isEqual;
		}

		// IDisposable interface implementation - releasing all resources in this object
		protected virtual void Dispose(bool disposing) {
			// The disposing argument is not read; the same references are released on every first
			// call.
			if (!_disposedValue) {
				this._wavelengthsOrig = null;
				this._wavenumbersOrig = null;
				this._intensityRaw = null;
				this._intensitySmoothed = null;
				this._intensityAmplitudeCorrected = null;
				this._wavenumbers = null;
				this._wavelengths = null;
				this._intensityProcessed = null;
				this._intensityBaseline = null;
				this._intensityClean = null;
				this._datasetScale = null;
				this._datasetOrig = null;
				this._datasetCorrected = null;
				this._datasetAmplitudeCorrected = null;
				this._datasetProcessed = null;
				this._datasetClean = null;
				// Once set, getters return null and the GetXYdata_ methods return null until
				// arrays are assigned again.
				_disposedValue = true;
			}
		}
		/// <summary>
		/// Runs the cleanup above and tells the garbage collector that finalization is not needed
		/// for this object.
		/// </summary>
		public void Dispose() { Dispose(disposing: true); GC.SuppressFinalize(this); }
	}
	#endregion
#pragma warning restore CA1305
}
