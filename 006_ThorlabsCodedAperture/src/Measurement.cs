/*
 * Keeps one measurement's reconstructed Raman spectra and turns them into averaged and stitched
 * results, with an SNR history and timing log entries. Callers add `Spectrum` items to `Spectra`.
 * `UpdateStackingWithSNR` then picks the spectra of one range that share the highest rounded
 * exposure and stores them in `SpectraFP` or `SpectraHF`. It sums and normalizes them, applies the
 * calibration's baseline and amplitude corrections, and interpolates onto the range's scale. The
 * result goes into the per-range `Mixture` and `SNR` dictionaries.
 * `UpdateStackingWithSNR_Stitched` joins both ranges under `UNDEFINED`, and the `Write…Event`
 * methods, `PopulateOnChart` and `StackingIntensity…` read back that shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.CodedAperture.Calibration;
using Thorlabs.CodedAperture.Helpers;
using Thorlabs.SharedUtils.TraceLog;

namespace Thorlabs.CodedAperture
{
	using System.Globalization;
	using System.IO;
	using System.Text;
	using System.Threading;
	using Runner;
	using SpectraData;
	using SpectraData.Analysis;
	using SpectraData.Exchange;
	using SpectraData.Spectrometer;

	/// <summary>
	/// Coded Aperture orchestrator class
	/// </summary>
	public class Measurement
	{
		#region private fields

		/// <summary>
		/// Calibration supplied at construction; it provides the amplitude correction factor, the
		/// baseline correction and the laser ratio used for stitching.
		/// </summary>
		private readonly ICalibration _calibration;
		
		private readonly Guid _guid;
		private readonly Guid _project;
		private readonly DateTime _timeStamp;

		/// <summary>
		/// Stacked result per spectral range; the `UNDEFINED` key holds the stitched or
		/// single-range copy built by `UpdateStackingWithSNR_Stitched`.
		/// </summary>
		private IDictionary<TypeSpectralRange, Mixture> _mixture;
		/// <summary>
		/// Latest SNR assessment per range, each carrying the previous `CurrentSNR` so the log can
		/// report the change between updates.
		/// </summary>
		private IDictionary<TypeSpectralRange, SNR> _itemSNR;

		#endregion

		#region public properties

		public Guid GUID => _guid;

		public Guid ProjectGUID => _project;

		public string Operator { get; set; }

		public DateTime DateTimeStarted { get; set; }
		/// <summary>
		/// Set once in the constructor from `DateTime.Now`, so it records when this object was
		/// created rather than when any spectrum was processed.
		/// </summary>
		public DateTime DateTimeReconstructed => _timeStamp;

		public ICalibration Calibration => _calibration;

		public List<Spectrum> Spectra { get; set; } = new List<Spectrum>();

		public List<Spectrum> SpectraFP { get; set; }

		public List<Spectrum> SpectraHF { get; set; }

		public List<Image> Images { get; set; } = new List<Image>();

		public IDictionary<TypeSpectralRange, Mixture> Mixture => _mixture;

		/// <summary>
		/// True only when `Spectra` holds at least one fingerprint spectrum and at least one
		/// high-frequency spectrum.
		/// </summary>
		public bool IsDoubleRange => Spectra.Any(x => x.TypeSpectralRange == (int) TypeSpectralRange.FINGERPRINT) && Spectra.Any(x => x.TypeSpectralRange == (int) TypeSpectralRange.HIGHFREQUENCY);

		public IDictionary<TypeSpectralRange, SNR> SNR => _itemSNR;

		public double[] AcquisitionTime { get; set; } = new double[2];

		public Logger Log { get; private set; }

		#endregion

		#region c-tors

		/// <summary>
		/// The shorter constructors chain to the full one with a new GUID, an empty project GUID
		/// and logging off unless `withLogs` is given.
		/// </summary>
		public Measurement(ICalibration calibration) : this(calibration, string.Empty, false, Guid.NewGuid()) { }

		public Measurement(ICalibration calibration, string logPath, bool withLogs) : this(calibration, logPath, withLogs, Guid.NewGuid()) { }

		public Measurement (ICalibration calibration, string logPath, bool withLogs, Guid guid) : this(calibration, logPath, withLogs, guid, Guid.Empty) { }

		public Measurement (ICalibration calibration, string logPath, bool withLogs, Guid guid, Guid projectGuid)
		{
			_calibration = calibration;
			_guid = guid;
			_project = projectGuid;
			_timeStamp = DateTime.Now;
			_mixture = new Dictionary<TypeSpectralRange, Mixture>();
			_itemSNR = new Dictionary<TypeSpectralRange, SNR>();

			// A null `logPath` is treated as empty, so logs go to a relative "Measurement" folder,
			// in a file named after the measurement ID.
			Log = new Logger (Path.Combine(logPath ?? "", "Measurement"), "Measurement_" + ToolValidation.ID(GUID), withLogs, true, 1000);
		}

		#endregion

		#region public methods

		/// <summary>
		/// Writes one info entry that walks through the reconstruction timeline: camera setup,
		/// acquisition, image processing, algorithm time and stacking time. It also records sensor
		/// use, SNR progress and the averaged spectrum sets. Any exception is logged instead of
		/// thrown, and the return value is the logger's initialized state, not whether this entry
		/// succeeded.
		/// </summary>
		public bool WriteReconstructionEvent(DateTime start, Guid guid, string snapshot, DateTime triggerCamera, DateTime imageObtained, DateTime imageProcessed, double dynamicRange, double darkLevelOffset)
		{
			try
			{
				// The stop time is taken on entry, so the stacking and overall durations end when
				// this method is called.
				DateTime stop = DateTime.Now;

				string logSummary = $"{ToolValidation.ID(GUID)} Spectrum reconstructed from image {snapshot}";
				StringBuilder logMsg = new StringBuilder();

				TimeSpan diff = triggerCamera - start;
				logMsg.AppendLine($"{start:yyyy-MM-dd HH:mm:ss.fff} Spectrum reconstruction initiated - Camera setup took {diff.TotalMilliseconds} ms.");

				diff = imageObtained - triggerCamera;
				logMsg.AppendLine($"{triggerCamera:yyyy-MM-dd HH:mm:ss.fff} Acquisition started - image received after {diff.TotalMilliseconds} ms, see exposure setting in header line above.");

				diff = imageProcessed - imageObtained;
				logMsg.AppendLine($"{imageObtained:yyyy-MM-dd HH:mm:ss.fff} Image processing started - required {diff.TotalMilliseconds} ms.");

				if (Spectra != null)
				{
					// Detailed timing lines are added only when the spectrum with `guid` is in
					// `Spectra`; otherwise the entry holds just the first three steps.
					int index = Spectra.FindIndex(x => x.GUID.Equals(guid));
					if (index >= 0)
					{
						Spectrum item = Spectra[index];

						diff = item.DateTimeReconstructed - imageProcessed;
						logMsg.AppendLine($"{imageProcessed:yyyy-MM-dd HH:mm:ss.fff} Coded Aperture algorithms applied - required {diff.TotalMilliseconds} ms.");

						diff = stop - item.DateTimeReconstructed;
						logMsg.AppendLine($"{item.DateTimeReconstructed:yyyy-MM-dd HH:mm:ss.fff} Overall measurement data stacking - required {diff.TotalMilliseconds} ms.");

						diff = stop - start;
						logMsg.AppendLine($"{stop:yyyy-MM-dd HH:mm:ss.fff} Reconstruction finished from excitation source {item.ExcitationSourceID} - overall required {diff.TotalSeconds} seconds.");

						logMsg.AppendLine($"Utilization of dynamic range of the Sensor: {dynamicRange:0.##%}, with dark level offset {darkLevelOffset:0,0.##} counts");

						if (item.AssessmentSNR.CurrentSNR > 0 && item.ExcitationSourceID > 0)
						{
							// Excitation source 1 maps to the fingerprint SNR and any other
							// positive ID to high-frequency; a zero `PreviousSNR` is treated as
							// the first in series, which also avoids dividing by zero.
							if (SNR.TryGetValue(item.ExcitationSourceID == 1 ? TypeSpectralRange.FINGERPRINT : TypeSpectralRange.HIGHFREQUENCY, out SNR itemSNR) && itemSNR.PreviousSNR != 0)
							{
								// The improvement is relative to the previous value, e.g. previous
								// 50 and current 60 gives (60 − 50) / 50 = 20.00%.
								logMsg.AppendLine($"Measured SNR {item.AssessmentSNR.CurrentSNR:0,0.##} - overall SNR improved from {itemSNR.PreviousSNR:0,0.##} to {itemSNR.CurrentSNR:0,0.##} ({((itemSNR.CurrentSNR - itemSNR.PreviousSNR) / itemSNR.PreviousSNR).ToString("P2", CultureInfo.InvariantCulture)}).");
							}
							else
							{
								logMsg.AppendLine($"Measured SNR {item.AssessmentSNR.CurrentSNR:0,0.##} - first in series.");
							}
						}

						Spectrum last = Spectra.LastOrDefault();
						if (last != null)
						{
							logMsg.AppendLine($"Latest exposure {last.Exposure:0,0.##} ms, gain {last.Gain:0,0.##} dB.");
						}

						// `SpectraFP` and `SpectraHF` are filled by the stacking step, so these
						// lines only appear after `UpdateStackingWithSNR` has run for that range.
						if (SpectraFP != null)
						{
							logMsg.AppendLine($"In Fingerprint range averaged {SpectraFP.Count:D} spectra, overall acquisition {SpectraFP.Sum(x => ToolValidation.GetAcquisitionTime(x.Exposure, x.Gain)):0,0.##} effective ms.");
						}
						if (SpectraHF != null)
						{
							logMsg.AppendLine($"In High-Frequency range averaged {SpectraHF.Count:D} spectra, overall acquisition {SpectraHF.Sum(x => ToolValidation.GetAcquisitionTime(x.Exposure, x.Gain)):0,0.##} effective ms.");
						}
					}
				}

				Log.WriteInfoLog(logSummary, logMsg.ToString());
			}
			catch (Exception ex)
			{
				Log.WriteInfoLog("Error occurred when logging reconstruction event", ex.ToString());
			}

			return Log.IsInitialized;
		}

		/// <summary>
		/// Logs the sensor use and the exposure and gain chosen after optimizing on an image;
		/// failures are logged, and the logger's initialized state is returned.
		/// </summary>
		public bool WriteAcquisitionOptimizationEvent(string snapshot, double dynamicRange, double adjExposure, double adjGain, double darkLevelOffset)
		{
			try
			{
				string logSummary = $"{ToolValidation.ID(GUID)} Acquisition parameters optimized after image {snapshot}";
				StringBuilder logMsg = new StringBuilder();

				logMsg.AppendLine($"Utilization of dynamic range of the Sensor: {dynamicRange:0.##%}, with dark level offset {darkLevelOffset:0,0.##} counts");

				// An `adjExposure` of exactly 2 is logged as a saturated image; otherwise the
				// boost base is 0.8 divided by the dynamic range, e.g. a dynamic range of 0.4
				// gives 2 times.
				if (adjExposure == 2)
				{
					logMsg.AppendLine("Image is marked as saturated.");
				}
				else
				{
					logMsg.AppendLine($"Base for boost defined: {0.8 / dynamicRange:0,0.##} times");
				}

				logMsg.AppendLine($"Optimized Acquisition parameters: exposure {adjExposure:0,0.##} ms, gain {adjGain:0,0.##} dB");

				Log.WriteInfoLog(logSummary, logMsg.ToString());
			}
			catch (Exception ex)
			{
				Log.WriteInfoLog("Error occurred when logging exposure optimization event", ex.ToString());
			}

			return Log.IsInitialized;
		}

		/// <summary>
		/// Logs how the neon lamp spectrum was scaled for display, giving the raw ratio of the
		/// Raman standard intensity to the neon intensity next to the coefficient used.
		/// </summary>
		public bool WriteNeonDisplayScalingEvent(double intensity, double transferBase, double coef)
		{
			try
			{
				string logSummary = $"Neon Lamp spectrum intensity scaled for display purposes with coefficient {coef.ToString("G6")}, from actual ratio of {(intensity/ transferBase).ToString("G6")}";
				StringBuilder logMsg = new StringBuilder();

				// The standard intensity is rounded down and the neon intensity rounded up for the
				// counts shown, e.g. 1234.7 becomes 1234 and 88.2 becomes 89.
				logMsg.AppendLine($"Intensity of Raman standard response in Fingerprint range, counts: {intensity.ToString("G6")}, rounded to {(int) Math.Floor(intensity):D} counts");
				logMsg.AppendLine($"Intensity of Neon Lamp signal, counts: {transferBase.ToString("G6")}, rounded to {(int) Math.Ceiling(transferBase):D} counts");

				Log.WriteInfoLog(logSummary, logMsg.ToString());
			}
			catch (Exception ex)
			{
				Log.WriteInfoLog("Error occurred when logging Neon Lamp scaling event", ex.ToString());
			}

			return Log.IsInitialized;
		}

		/// <summary>
		/// Links file with data snapshot from camera with spectral data
		/// </summary>
		/// <param name="guid">guid of the spectrum to make the link</param>
		/// <param name="imageUri">path to file with camera snapshot</param>
		/// <returns>Index of Spectrum in collection which was update with link</returns>
		/// <remarks>
		/// -1 ... Invalid GUID or FileName
		/// 0..n .. Updated Spectrum Index
		/// </remarks>
		public int LinkImageFileToSpectrum(Guid guid, string imageUri)
		{
			// The link is written only when this path check returns true and a spectrum with the
			// given GUID exists.
			if (ToolValidation.CheckInvalidCharsInStringForPath(imageUri))
			{
				int index = Spectra.FindIndex(x => x.GUID.Equals(guid));
				if (index>=0)
				{
					Spectra[index].SourceImage = imageUri;
					return index;
				}
			}

			return -1;
		}

		/// <summary>
		/// Returns white balance array for given Excitation source
		/// </summary>
		/// <param name="lengthControl">In case non-negative returns array bound to defined length, if not length equality is required</param>
		/// <returns>White balance array for actual exitation source</returns>
		public double[] GetAmplitudeCorrectionFactor(int lengthControl = -1)
		{
			// Only the first entry of both calibration arrays is used, and the correction array
			// must match the NIST response array in length or null is returned.
			if (Calibration != null && Calibration.AmplitudeCorrectionFactor != null && Calibration.AmplitudeCorrectionFactor[0] != null && Calibration.ResponseNIST != null && Calibration.ResponseNIST[0] != null &&
				Calibration.AmplitudeCorrectionFactor[0].Length == Calibration.ResponseNIST[0].Length)
			{
				// With the default of -1 any length is accepted; a non-negative value must equal
				// the array length exactly.
				if (lengthControl < 0 || Calibration.AmplitudeCorrectionFactor[0].Length == lengthControl)
				{
					// A copy is returned, so callers can scale it without changing the
					// calibration's array.
					return Calibration.AmplitudeCorrectionFactor[0].Clone() as double[];
				}
			}

			return null;
		}

		/// <summary>
		/// Adds chart series from the stored mixtures. When `useNeonLamp` is set and a fingerprint
		/// mixture exists, only the neon series is added. Otherwise excitation source 0 adds the
		/// fingerprint pair and 1 adds the high-frequency pair, and any other value adds nothing.
		/// Cancellation is checked before, between and after the registrations.
		/// </summary>
		public void PopulateOnChart(SimpleCollection<ISpectrumSeries> fingerprints, int excitationSource, bool useNeonLamp, bool withBaselineOnly, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			if (useNeonLamp && Mixture != null && Mixture.TryGetValue(TypeSpectralRange.FINGERPRINT, out Mixture neonLamp))
			{
				ToolValidation.RegisterSpectralDataInSimpleCollection(fingerprints, new SpectrumSeries(SpectrumSeriesCategory.RAMAN_NEON, "Neon Lamp") { SourceID = neonLamp.GUID, Wavenumbers = neonLamp.Wavenumbers.Select(x => (double) x), Intensities = neonLamp.Fingerprint }, cancellationToken);
			}
			else
			{
				if (excitationSource == 0 && Mixture != null && Mixture.TryGetValue(TypeSpectralRange.FINGERPRINT, out Mixture fingerprint))
				{
					// With `withBaselineOnly` the main series also shows the baseline data; the
					// separate baseline series below is added in either case.
					ToolValidation.RegisterSpectralDataInSimpleCollection(fingerprints, new SpectrumSeries(SpectrumSeriesCategory.FINGERPRINT) { SourceID = fingerprint.GUID, Wavenumbers = fingerprint.Wavenumbers.Select(x => (double) x), Intensities = withBaselineOnly ? fingerprint.WithBaseline : fingerprint.Fingerprint }, cancellationToken);
					ToolValidation.RegisterSpectralDataInSimpleCollection(fingerprints, new SpectrumSeries(SpectrumSeriesCategory.FINGERPRINT_BASELINE) { SourceID = fingerprint.GUID, Wavenumbers = fingerprint.Wavenumbers.Select(x => (double) x), Intensities = fingerprint.WithBaseline }, cancellationToken);
				}

				cancellationToken.ThrowIfCancellationRequested();

				if (excitationSource == 1 && Mixture != null && Mixture.TryGetValue(TypeSpectralRange.HIGHFREQUENCY, out Mixture highFrequency))
				{
					ToolValidation.RegisterSpectralDataInSimpleCollection(fingerprints, new SpectrumSeries(SpectrumSeriesCategory.HIGHFREQUENCY) { SourceID = highFrequency.GUID, Wavenumbers = highFrequency.Wavenumbers.Select(x => (double) x), Intensities = withBaselineOnly ? highFrequency.WithBaseline : highFrequency.Fingerprint }, cancellationToken);
					ToolValidation.RegisterSpectralDataInSimpleCollection(fingerprints, new SpectrumSeries(SpectrumSeriesCategory.HIGHFREQUENCY_BASELINE) { SourceID = highFrequency.GUID, Wavenumbers = highFrequency.Wavenumbers.Select(x => (double) x), Intensities = highFrequency.WithBaseline }, cancellationToken);
				}
			}

			cancellationToken.ThrowIfCancellationRequested();
		}

		/// <summary>
		/// Calculates the signal to noise ratio (SNR) of the spectrum
		/// </summary>
		/// <param name="intencities">Intencities of the spectrum on which the SNR will be calculated</param>
		/// <returns>Returns SNR ratio</returns>
		public static double GetAssessmentSNR(double[] intencities)
		{
			// Delegates to `SnrDetector` on the given intensities.
			return SnrDetector.CalculateSNR(intencities);
		}

		#endregion



		#region Static helper methods

		/// <summary>
		/// Shifts array elements in place by `waveShift` positions, keeping the length. For
		/// example, with length 10 and shift 3, elements 0..6 move to 3..9, and indices 0..2 keep
		/// their old values. A negative shift moves elements left by its magnitude, and the loop
		/// then overwrites the tail.
		/// </summary>
		public static void ShiftSpectrum (double[] spectrum, int waveShift)
		{
			if (waveShift != 0)
			{
				int len = spectrum.GetLength(0);

				if (waveShift < 0)
				{
					Array.Copy(spectrum, -waveShift, spectrum, 0, len + waveShift);
					for (int i = waveShift - 1; i < 0; i++)
					{
						spectrum[len + i] = spectrum[len + waveShift - 2];
					}
				}
				else
				{
					Array.Copy(spectrum, 0, spectrum, waveShift, len - waveShift);
				}
			}
		}

		/// <summary>
		/// Stateless version of the stacking in `UpdateStackingWithSNR`, for any list of spectra.
		/// It returns null for an empty list, a null entry, no spectra in the range or a failed
		/// stack. The returned `Mixture` gets no GUID here.
		/// </summary>
		public static Mixture GetStackingFromSpectra(List<Spectrum> spectra, TypeSpectralRange range, double[] amplitudeCorrectionFactor, bool isFingerprint, ICalibration calibration, ILogger logger)
		{
			if (spectra == null || spectra.Count == 0 || spectra.Any(x => x == null))
			{
				return null;
			}

			IEnumerable<Spectrum> spectraValid = spectra.Where(x => x.TypeSpectralRange == (int) range);
			if (spectraValid.Count() == 0)
			{
				return null;
			}

			// Only spectra whose rounded exposure equals the rounded maximum are kept, e.g.
			// exposures 99.6, 100.2 and 50 give 100, keeping the first two.
			int effectiveExposure = (int) Math.Round(spectraValid.Select(x => x.Exposure).Max());
			spectraValid = spectraValid.Where(x => (int) Math.Round(x.Exposure) == effectiveExposure);

			Tuple<ISpectrumSeries, ISpectrumSeries> stacked;
			Acquisition averagedAcquisition;
			stacked = StackingSpectraIntensity_IntegerWavenumbers_Static(spectraValid, range, amplitudeCorrectionFactor, calibration, out averagedAcquisition, logger);

			if (stacked == null || stacked.Item1 == null || stacked.Item2 == null || averagedAcquisition == null)
			{
				return null;
			}

			return new Mixture()
			{
				TypeSpectralRange = (int) range,
				Wavenumbers = stacked.Item1.Wavenumbers.Select(x => (int) x).ToArray(),
				WithBaseline = stacked.Item1.Intensities.ToArray(),
				Fingerprint = stacked.Item2.Intensities.ToArray(),
				AveragedAcquisition = averagedAcquisition
			};
		}

		/// <summary>
		/// Restacks the spectra of `range` from `Spectra`, stores the result under that range and
		/// records a fresh SNR that keeps the prior value as `PreviousSNR`. It returns silently
		/// when nothing can be stacked, leaving the previous mixture and SNR in place.
		/// </summary>
		public void UpdateStackingWithSNR(TypeSpectralRange range)
		{
			if (Spectra == null)
			{
				return;
			}

			Tuple<ISpectrumSeries, ISpectrumSeries> stacked;
			int averageAmount;
			Acquisition averagedAcquisition;
			stacked = StackingSpectraIntensity_IntegerWavenumbers(range, out averageAmount, out averagedAcquisition);

			if (stacked == null || stacked.Item1 == null || stacked.Item2 == null || averagedAcquisition == null)
			{
				return;
			}

			Mixture item = new Mixture()
			{
				TypeSpectralRange = (int) range,
				Wavenumbers = stacked.Item1.Wavenumbers.Select(x => (int) x).ToArray(),
				WithBaseline = stacked.Item1.Intensities.ToArray(),
				Fingerprint = stacked.Item2.Intensities.ToArray(),
				AveragedAcquisition = averagedAcquisition
			};

			// An existing mixture's GUID is carried over, so the range keeps one ID across
			// repeated updates.
			if (_mixture.ContainsKey(range))
			{
				item.GUID = _mixture[range].GUID;
				_mixture[range] = item;
			}
			else
			{
				item.GUID = Guid.NewGuid();
				_mixture.Add(range, item);
			}

			// The SNR is assessed on the baseline-corrected intensities, not on the data with
			// baseline.
			var itemSNR = SnrDetector.GetAssessmentSNR(item.Fingerprint, 0, 0, 9);
			if (SNR.TryGetValue(range, out SNR prevSNR))
			{
				itemSNR.PreviousSNR = prevSNR.CurrentSNR;
				_itemSNR[range] = itemSNR;
			}
			else
			{
				_itemSNR.Add(range, itemSNR);
			}
		}

		/// <summary>
		/// Builds the `UNDEFINED` mixture. When both ranges are stacked, the fingerprint arrays
		/// come first and the high-frequency arrays follow, scaled by the calibration's laser
		/// ratio, and a combined SNR is stored. Otherwise `UNDEFINED` becomes a copy of whichever
		/// single range exists. Run it after `UpdateStackingWithSNR` for the ranges so it reads
		/// their current mixtures and SNRs.
		/// </summary>
		public void UpdateStackingWithSNR_Stitched()
		{
			if (Spectra == null || _mixture == null)
			{
				return;
			}

			if (_mixture.TryGetValue(TypeSpectralRange.FINGERPRINT, out Mixture fp) && _mixture.TryGetValue(TypeSpectralRange.HIGHFREQUENCY, out Mixture hf))
			{
				// The high-frequency data start right after the last fingerprint element, e.g. 800
				// fingerprint points put the first high-frequency value at index 800.
				int cutPoint = fp.Wavenumbers.Length;
				int[] wavenumbers = new int[fp.Wavenumbers.Length + hf.Wavenumbers.Length];
				Array.Copy(fp.Wavenumbers, 0, wavenumbers, 0, fp.Wavenumbers.Length);
				Array.Copy(hf.Wavenumbers, 0, wavenumbers, cutPoint, hf.Wavenumbers.Length);

				double[] intensitiesWithBaseline = new double[fp.WithBaseline.Length + hf.WithBaseline.Length];
				Array.Copy(fp.WithBaseline, 0, intensitiesWithBaseline, 0, fp.WithBaseline.Length);
				// Scaling by `LasersRatio` brings the high-frequency intensities onto the
				// fingerprint intensity level before joining.
				Array.Copy(hf.WithBaseline.Select(x => x * Calibration.LasersRatio).ToArray(), 0, intensitiesWithBaseline, cutPoint, hf.WithBaseline.Length);

				// The stitched Fingerprint is built from the baseline corrected intensities of
				// both ranges.
				double[] intensities = new double[fp.Fingerprint.Length + hf.Fingerprint.Length];
				Array.Copy(fp.Fingerprint, 0, intensities, 0, fp.Fingerprint.Length);
				Array.Copy(hf.Fingerprint.Select(x => x * Calibration.LasersRatio).ToArray(), 0, intensities, cutPoint, hf.Fingerprint.Length);

				Mixture item = new Mixture()
				{
					TypeSpectralRange = (int) TypeSpectralRange.UNDEFINED,
					Wavenumbers = wavenumbers,
					Fingerprint = intensities,
					WithBaseline = intensitiesWithBaseline
				};

				// Without both averaged acquisitions the stitched mixture has no
				// `AveragedAcquisition`; otherwise the total times and spectrum counts are added.
				if (fp.AveragedAcquisition != null && hf.AveragedAcquisition != null)
				{
					item.AveragedAcquisition = new Acquisition(fp.AveragedAcquisition.OverallAcquisition + hf.AveragedAcquisition.OverallAcquisition, fp.AveragedAcquisition.Amount + hf.AveragedAcquisition.Amount);
				}

				if (_mixture.ContainsKey(TypeSpectralRange.UNDEFINED))
				{
					item.GUID = _mixture[TypeSpectralRange.UNDEFINED].GUID;
					_mixture[TypeSpectralRange.UNDEFINED] = item;
				}
				else
				{
					item.GUID = Guid.NewGuid();
					_mixture.Add(TypeSpectralRange.UNDEFINED, item);
				}

				if (SNR.TryGetValue(TypeSpectralRange.FINGERPRINT, out SNR fpSNR) && SNR.TryGetValue(TypeSpectralRange.HIGHFREQUENCY, out SNR hfSNR))
				{
					// The signal is the larger of the two and the noises add in quadrature, e.g.
					// signals 100 and 80 with noises 3 and 4 give noise 5 and SNR 100 / 5 = 20;
					// the window size comes from the fingerprint SNR.
					var itemSNR = new SNR()
					{
						WindowSize = fpSNR.WindowSize,
						Signal = Math.Max(fpSNR.Signal, hfSNR.Signal),
						Noise = Math.Sqrt(Math.Pow(fpSNR.Noise, 2) + Math.Pow(hfSNR.Noise, 2))
					};

					itemSNR.CurrentSNR = itemSNR.Signal / itemSNR.Noise;

					if (SNR.TryGetValue(TypeSpectralRange.UNDEFINED, out SNR prevSNR))
					{
						itemSNR.PreviousSNR = prevSNR.CurrentSNR;
						_itemSNR[TypeSpectralRange.UNDEFINED] = itemSNR;
					}
					else
					{
						_itemSNR.Add(TypeSpectralRange.UNDEFINED, itemSNR);
					}
				}
			}
			else
			{
				// At most one of the two ranges exists in this branch, so only one of these blocks
				// writes `UNDEFINED`, again keeping an existing GUID; no `UNDEFINED` SNR is
				// written here.
				if (_mixture.TryGetValue(TypeSpectralRange.FINGERPRINT, out Mixture stackingFingerprint))
				{
					Mixture item = new Mixture(stackingFingerprint);

					if (_mixture.ContainsKey(TypeSpectralRange.UNDEFINED))
					{
						item.GUID = _mixture[TypeSpectralRange.UNDEFINED].GUID;
						_mixture[TypeSpectralRange.UNDEFINED] = item;
					}
					else
					{
						item.GUID = Guid.NewGuid();
						_mixture.Add(TypeSpectralRange.UNDEFINED, item);
					}
				}

				if (_mixture.TryGetValue(TypeSpectralRange.HIGHFREQUENCY, out Mixture stackingHighFrequency))
				{
					Mixture item = new Mixture(stackingHighFrequency);

					if (_mixture.ContainsKey(TypeSpectralRange.UNDEFINED))
					{
						item.GUID = _mixture[TypeSpectralRange.UNDEFINED].GUID;
						_mixture[TypeSpectralRange.UNDEFINED] = item;
					}
					else
					{
						item.GUID = Guid.NewGuid();
						_mixture.Add(TypeSpectralRange.UNDEFINED, item);
					}
				}
			}
		}

		/// <summary>
		/// Chooses the spectra of `range` at the highest rounded exposure and stores them as
		/// `SpectraFP` or `SpectraHF`, which the logging and `StackingIntensity…` methods read
		/// later. It then stacks them with the calibration's amplitude correction factor.
		/// </summary>
		private Tuple<ISpectrumSeries, ISpectrumSeries> StackingSpectraIntensity_IntegerWavenumbers(TypeSpectralRange range, out int amountAveraged, out Acquisition acquisition)
		{
			acquisition = null;
			amountAveraged = 0;

			if (Spectra == null || Spectra.Count == 0)
			{
				return null;
			}

			IEnumerable<Spectrum> spectraValid = Spectra.Where(x => x.TypeSpectralRange == (int) range);
			if (spectraValid.Count() == 0)
			{
				return null;
			}

			int effectiveExposure = (int) Math.Round(spectraValid.Select(x => x.Exposure).Max());
			spectraValid = spectraValid.Where(x => (int) Math.Round(x.Exposure) == effectiveExposure);

			if (range == TypeSpectralRange.FINGERPRINT)
			{
				// The lists are materialized here so later reads see this selection even if
				// `Spectra` changes afterwards.
				SpectraFP = spectraValid.ToList();
				amountAveraged = spectraValid.Count();
			}
			if (range == TypeSpectralRange.HIGHFREQUENCY)
			{
				SpectraHF = spectraValid.ToList();
				amountAveraged = spectraValid.Count();
			}

			return StackingSpectraIntensity_IntegerWavenumbers_Static(spectraValid, range, GetAmplitudeCorrectionFactor(), Calibration, out acquisition, Log);
		}

		/// <summary>
		/// Sums the smoothed and corrected intensities of every spectrum whose arrays match the
		/// correction factor's length, and divides both sums by the total acquisition time. The
		/// corrected sum gets baseline correction when more than one spectrum was summed. Both are
		/// multiplied by the amplitude correction and interpolated from the first spectrum's
		/// original wavenumbers onto the range's scale. It returns the data with baseline and the
		/// corrected data as a pair, or null if no spectrum qualifies or interpolation yields the
		/// wrong length.
		/// </summary>
		private static Tuple<ISpectrumSeries, ISpectrumSeries> StackingSpectraIntensity_IntegerWavenumbers_Static(IEnumerable<Spectrum> spectraInRegion, TypeSpectralRange range, double[] amplitudeCorrectionFactor, ICalibration calibration, out Acquisition avAcquisition, ILogger logger)
		{
			avAcquisition = null;

			if (spectraInRegion == null || spectraInRegion.Count() == 0 || spectraInRegion.Any(x => x == null) || amplitudeCorrectionFactor == null)
			{
				return null;
			}

			List<double> wavenumbers = TypeSpectralRangeScale.GetScale(range).Select(x => (double) x).ToList();

			int length = amplitudeCorrectionFactor.Length;
			double[] wavenumbersOriginal = null;
			// These start as zero arrays of the correction length, and each `Zip` below adds one
			// spectrum lazily; nothing is computed until the sequence is enumerated.
			IEnumerable<double> intensitySmoothed = new double[length];
			IEnumerable<double> intensityCorrected = new double[length];

			//Adaptive exposure time - take sum of acquisition time
			double acquisition = 0;

			//Go through collection of spectra and average them one by one
			int count = 0;
			foreach (Spectrum spectrum in spectraInRegion)
			{
				// Spectra with a missing array or a length that differs from the correction factor
				// are skipped and add nothing to the sum or the acquisition time.
				if (spectrum.IntensitySmoothed != null && spectrum.IntensityCorrected != null &&
					spectrum.IntensitySmoothed.Length == length && spectrum.IntensityCorrected.Length == length &&
					spectrum.WavenumbersOrig != null && spectrum.WavenumbersOrig.Length == length)
				{
					intensitySmoothed = intensitySmoothed.Zip(spectrum.IntensitySmoothed, (x, y) => x + y);
					intensityCorrected = intensityCorrected.Zip(spectrum.IntensityCorrected, (x, y) => x + y);
					acquisition = acquisition + ToolValidation.GetAcquisitionTime(spectrum.Exposure, spectrum.Gain);
					count++;

					if (count == 1)
					{
						wavenumbersOriginal = spectrum.WavenumbersOrig.Clone() as double[];
					}
				}
			}

			if (count == 0)
			{
				return null;
			}

			// Dividing by the summed acquisition time gives intensity per effective acquisition
			// unit, e.g. two spectra of 100 each divide the summed counts by 200; with a total of
			// 0 the raw sums are kept.
			if (acquisition != 0)
			{
				intensitySmoothed = intensitySmoothed.Select(x => x / acquisition);
				intensityCorrected = intensityCorrected.Select(x => x / acquisition);
			}

			// Do correction of low amplitude over baseline
			if (count > 1 && calibration != null)
			{
				// Only the first item of the baseline correction result is used; a null or
				// mismatched result throws `CodedApertureException` through the given logger.
				var corrected = calibration.RunBaselineCorrection(intensityCorrected);
				if (corrected == null || corrected.Item1 == null || corrected.Item2 == null || corrected.Item1.Count() != intensityCorrected.Count() || corrected.Item1.Count() != corrected.Item2.Count())
				{
					throw new CodedApertureException(logger, CodeCodedApertureException.BASELINE_CORRECTION_FAILED, "Cannot make baseline correction for spectrum of length " + intensityCorrected.Count());
				}

				intensityCorrected = corrected.Item1.ToArray().Clone() as double[];
			}

			//Apply amplitude correction
			intensitySmoothed = intensitySmoothed.Zip(amplitudeCorrectionFactor, (s, c) => s * c);
			intensityCorrected = intensityCorrected.Zip(amplitudeCorrectionFactor, (s, c) => s * c);

			//wavenumber scale
			IEnumerable<double> kyWithBaselineNormalized = null, kyFingerprintNormalized = null;
			if (wavenumbersOriginal != null)
			{
				// Both series are interpolated onto the same target scale, so the two datasets
				// share the integer wavenumbers used later to build `Mixture.Wavenumbers`.
				kyWithBaselineNormalized = Interpolation.LinearInterpolation1D(wavenumbersOriginal.ToList(), intensitySmoothed.ToList(), wavenumbers);
				kyFingerprintNormalized = Interpolation.LinearInterpolation1D(wavenumbersOriginal.ToList(), intensityCorrected.ToList(), wavenumbers);
			}

			if (kyWithBaselineNormalized != null && kyFingerprintNormalized != null && kyWithBaselineNormalized.Count() == wavenumbers.Count && kyFingerprintNormalized.Count() == wavenumbers.Count)
			{
				SpectrumDataset withBaselineDataset = new SpectrumDataset(range, wavenumbers.Zip(kyWithBaselineNormalized, (w, v) => new KeyValuePair<double, double>(w, v)).ToDictionary(x => x.Key, x => x.Value));
				withBaselineDataset.Amount = acquisition;

				SpectrumDataset fingerprintDataset = new SpectrumDataset(range, wavenumbers.Zip(kyFingerprintNormalized, (w, v) => new KeyValuePair<double, double>(w, v)).ToDictionary(x => x.Key, x => x.Value)) { Amount = acquisition };

				// `Amount` counts every spectrum passed in, including any skipped by the length
				// check, while `OverallAcquisition` sums only those that were added.
				avAcquisition = new Acquisition()
				{
					Amount = spectraInRegion.Count(),
					OverallAcquisition = acquisition,
					Exposure = spectraInRegion.Select(x => x.Exposure).ToArray(),
					Gain = spectraInRegion.Select(x => x.Gain).ToArray(),
					BlackLevel = spectraInRegion.Select(x => x.BlackLevel).ToArray(),
					DarkLevelOffset = spectraInRegion.Select(x => x.DarkLevelOffset).ToArray()
				};

				return new Tuple<ISpectrumSeries, ISpectrumSeries>(withBaselineDataset, fingerprintDataset);
			}

			return null;
		}

		/// <summary>
		/// Averages the smoothed intensities of the spectra last chosen for `range` by the stacking
		/// step, on the first valid spectrum's original wavenumbers with no interpolation or
		/// correction. Only the fingerprint and high-frequency ranges have a stored set; any other
		/// range returns null.
		/// </summary>
		public ISpectrumSeries StackingIntensitySmoothed(TypeSpectralRange range, out Acquisition avAcquisition)
		{
			avAcquisition = null;

			IEnumerable<Spectrum> spectraInRegion = null;
			if (range == TypeSpectralRange.FINGERPRINT)
			{
				spectraInRegion = SpectraFP;
			}
			if (range == TypeSpectralRange.HIGHFREQUENCY)
			{
				spectraInRegion = SpectraHF;
			}

			if (spectraInRegion == null || spectraInRegion.Count() == 0 || spectraInRegion.Any(x => x == null))
			{
				return null;
			}

			double[] wavenumbers = null;

			int length = 0;
			IEnumerable<double> intensities = null;

			double acquisition = 0;

			//Go through collection of spectra and average them one by one
			int count = 0;
			foreach (Spectrum spectrum in spectraInRegion)
			{
				if (spectrum.IntensitySmoothed != null && spectrum.WavenumbersOrig != null)
				{
					// The first spectrum with both arrays sets the reference wavenumbers and
					// length; later spectra of a different length are left out.
					if (count == 0)
					{
						wavenumbers = spectrum.WavenumbersOrig.Clone() as double[];
						length = wavenumbers.Length;
						intensities = new double[length];
					}

					if (length > 0 && spectrum.IntensitySmoothed.Length == length && spectrum.WavenumbersOrig.Length == length)
					{
						intensities = intensities.Zip(spectrum.IntensitySmoothed, (x, y) => x + y);
						acquisition += ToolValidation.GetAcquisitionTime(spectrum.Exposure, spectrum.Gain);
						count++;
					}
				}
			}

			if (count == 0)
			{
				return null;
			}

			if (acquisition != 0)
			{
				intensities = intensities.Select(x => x / acquisition);
			}

			if (intensities != null && wavenumbers != null && intensities.Count() == wavenumbers.Length)
			{
				// `ToDictionary` throws if the reference wavenumbers contain a duplicate value.
				SpectrumDataset dataset = new SpectrumDataset(range, wavenumbers.Zip(intensities, (w, v) => new KeyValuePair<double, double>(w, v)).ToDictionary(x => x.Key, x => x.Value));
				dataset.Amount = acquisition;

				avAcquisition = new Acquisition()
				{
					Amount = spectraInRegion.Count(),
					OverallAcquisition = acquisition,
					Exposure = spectraInRegion.Select(x => x.Exposure).ToArray(),
					Gain = spectraInRegion.Select(x => x.Gain).ToArray(),
					BlackLevel = spectraInRegion.Select(x => x.BlackLevel).ToArray(),
					DarkLevelOffset = spectraInRegion.Select(x => x.DarkLevelOffset).ToArray()
				};

				return dataset;
			}

			return null;
		}

		/// <summary>
		/// Same averaging as `StackingIntensitySmoothed`, but over the corrected intensities,
		/// followed by the calibration's baseline correction when more than one spectrum was
		/// summed. A failed correction throws `CodedApertureException` through `logger`.
		/// </summary>
		public ISpectrumSeries StackingIntensityCorrected(TypeSpectralRange range, out Acquisition avAcquisition, ILogger logger)
		{
			avAcquisition = null;

			IEnumerable<Spectrum> spectraInRegion = null;
			if (range == TypeSpectralRange.FINGERPRINT)
			{
				spectraInRegion = SpectraFP;
			}
			if (range == TypeSpectralRange.HIGHFREQUENCY)
			{
				spectraInRegion = SpectraHF;
			}

			if (spectraInRegion == null || spectraInRegion.Count() == 0 || spectraInRegion.Any(x => x == null))
			{
				return null;
			}

			double[] wavenumbers = null;

			int length = 0;
			IEnumerable<double> intensities = null;

			double acquisition = 0;

			//Go through collection of spectra and average them one by one
			int count = 0;
			foreach (Spectrum spectrum in spectraInRegion)
			{
				if (spectrum.IntensityCorrected != null && spectrum.WavenumbersOrig != null)
				{
					if (count == 0)
					{
						wavenumbers = spectrum.WavenumbersOrig.Clone() as double[];
						length = wavenumbers.Length;
						intensities = new double[length];
					}

					if (length > 0 && spectrum.IntensityCorrected.Length == length && spectrum.WavenumbersOrig.Length == length)
					{
						intensities = intensities.Zip(spectrum.IntensityCorrected, (x, y) => x + y);
						acquisition += ToolValidation.GetAcquisitionTime(spectrum.Exposure, spectrum.Gain);
						count++;
					}
				}
			}

			if (count == 0)
			{
				return null;
			}

			if (acquisition != 0)
			{
				intensities = intensities.Select(x => x / acquisition);
			}

			// Do correction of low amplitude over baseline
			if (count > 1 && Calibration != null)
			{
				var corrected = Calibration.RunBaselineCorrection(intensities);
				if (corrected == null || corrected.Item1 == null || corrected.Item2 == null || corrected.Item1.Count() != intensities.Count() || corrected.Item1.Count() != corrected.Item2.Count())
				{
					throw new CodedApertureException(logger, CodeCodedApertureException.BASELINE_CORRECTION_FAILED, "Cannot make baseline correction for spectrum of length " + intensities.Count());
				}

				intensities = corrected.Item1.ToArray().Clone() as double[];
			}

			if (intensities != null && wavenumbers != null && intensities.Count() == wavenumbers.Length)
			{
				SpectrumDataset dataset = new SpectrumDataset(range, wavenumbers.Zip(intensities, (w, v) => new KeyValuePair<double, double>(w, v)).ToDictionary(x => x.Key, x => x.Value));
				dataset.Amount = acquisition;

				avAcquisition = new Acquisition()
				{
					Amount = spectraInRegion.Count(),
					OverallAcquisition = acquisition,
					Exposure = spectraInRegion.Select(x => x.Exposure).ToArray(),
					Gain = spectraInRegion.Select(x => x.Gain).ToArray(),
					BlackLevel = spectraInRegion.Select(x => x.BlackLevel).ToArray(),
					DarkLevelOffset = spectraInRegion.Select(x => x.DarkLevelOffset).ToArray()
				};

				return dataset;
			}

			return null;
		}
		#endregion
	}
}
