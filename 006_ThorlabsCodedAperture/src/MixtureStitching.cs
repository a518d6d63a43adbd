#region using MixtureStitching

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.ComponentModel.DataAnnotations;
using System.Collections.Concurrent;

using Thorlabs.SharedUtils.TraceLog;
using Thorlabs.SpectraData;
using Thorlabs.SpectraData.Exchange;
using Thorlabs.SpectraData.Analysis;
using Thorlabs.CodedAperture.Helpers.Solver;
using Thorlabs.CodedAperture.Runner;
using Mixture = Thorlabs.SpectraData.Analysis.Mixture;

#endregion

namespace Thorlabs.CodedAperture
{
    /// <summary>
    /// <c>MixtureStitching</c> class is the main link between Application, <c>MixtureAnalysis</c>,
    /// which implements workflow for mixture quantification analysis by given measured Raman spectrum
    /// and reference target <c>Substance</c>-objects in a <c>Library</c>, 
    /// and <c>RamanSpectra</c>-object, where resuts are stored.
    /// </summary>
    public class MixtureStitching
    {
        #region Fields
        private CancellationToken _cancellationToken;
        private ILogger _logger;

        private MixtureAnalysis _mixtureAnalysis;
        
        private Guid _libraryGUID;
        private Identification _identification;

        private string _spectrumStorage;

        private Dictionary<Guid, double> _compositionStithed = new Dictionary<Guid, double>();

        private Boolean _initFP;
        private Boolean _initHF;
        private RamanSpectra _spectrum;
        private Mixture _workingFP;
        private Mixture _workingHF;
        private Mixture _outputFP;
        private Mixture _outputHF;
        #endregion

        #region Properties

        private Boolean _isUploadedLibrary;
        private Boolean _isInitializedLibrary;

        /// <summary>
        /// returns true if MixtureStitching class instance has been initialized,
        /// i.e. it has connected <c>Library</c>-object, and <c>RamanSpectra</c>-object.
        /// </summary>
        public Boolean IsInitialized
        {
            get
            {
                // True after a library upload and initialization of at least one spectral range
                // that the library covers.
                return _isUploadedLibrary && (_initFP || _initHF);
            }
        }

        /// <summary>
        /// MixtureAnalysis engine
        /// </summary>
        public MixtureAnalysis MixtureAnalysisEngine
        {
            get
            {
                return _mixtureAnalysis;
            }
        }

        /// <summary>
        /// RamanSpectra with Mixture Components.
        /// Applicable only after successful run of Workflows:
        ///       WorkflowMixtureAnalysis_WithSave or WorkflowMixtureAnalysis_NoSave 
        /// </summary>
        public RamanSpectra Spectrum
        {
            get
            {
                return _spectrum;
            }
            private set
            {
                // Write-once: the first spectrum stays, and later assignments are ignored.
                if (_spectrum == null)
                { _spectrum = value; }
            }
        }

        /// <summary>
        /// Mixture analysis made on Fingerprint spectral range. 
        /// Applicable only after successful run of Workflows:
        ///       WorkflowMixtureAnalysis_WithSave or WorkflowMixtureAnalysis_NoSave 
        /// </summary>
        public Mixture MixtureFP
        {
            get
            {
                return _outputFP;
            }
        }

        /// <summary>
        /// Mixture analysis made on High-Frequency spectral range. 
        /// Applicable only after successful run of Workflows:
        ///       WorkflowMixtureAnalysis_WithSave or WorkflowMixtureAnalysis_NoSave 
        /// </summary>
        public Mixture MixtureHF
        {
            get
            {
                return _outputHF;
            }
        }

        /// <summary>
        /// Result of Stitching of mixtures between two spectral ranges: Fingerprint and High-Frequency. 
        /// Applicable only after successful run of Workflows:
        ///       WorkflowMixtureAnalysis_WithSave or WorkflowMixtureAnalysis_NoSave
        /// </summary>
        public Dictionary<Guid, double> CompositionStithed
        {
            get
            {
                return _compositionStithed;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// простой контруктор по умолчанию:
        /// создает mixtureAnalysis без логгера, с cancellation token по умолчанию
        /// </summary>
        public MixtureStitching() : this ( default(CancellationToken), (Logger)null ) { ; }

        /// <summary>
        /// constructor with a given analysis engine,
        /// no logger and default cancellation token
        /// </summary>
        /// <param name="mixtureAnalysis"> analysis engine; may be null</param>
        public MixtureStitching(MixtureAnalysis mixtureAnalysis) : this (mixtureAnalysis, default(CancellationToken), ((ILogger)null)) { ; }

        /// <summary>
        /// tо add cancellation token to cancel within internal methods
        /// </summary>
        /// <param name="cancellationToken"> thread embryo; may be empty/default </param>
        public MixtureStitching(CancellationToken cancellationToken) : this ( cancellationToken, (Logger)null ) { ; }

        /// <summary>
        /// to add logger for log events, as well as Cancellation Token to cancel;
        /// создается и mixtureAnalysis с этим логгером
        /// </summary>
        public MixtureStitching(CancellationToken cancellationToken, Logger logger) : 
                        this (new MixtureAnalysis((ILogger)logger), cancellationToken, (ILogger)logger) { ; }
        
        /// <summary>
        /// конструктор с 3-мя параметрами - просто сохранил их
        /// </summary>
        /// <param name="mixtureAnalysis"> engine; not null is accepted </param>
        /// <param name="cancellationToken"> thread embryo; no verification for empty is done at this step </param>
        /// <param name="logger"> logger </param>
        public MixtureStitching(MixtureAnalysis mixtureAnalysis, CancellationToken cancellationToken, ILogger logger)
        {
            _cancellationToken = cancellationToken;
            _logger = logger;
            _mixtureAnalysis = mixtureAnalysis;
        }
        #endregion

        #region Method Initialize
        /// <summary>
        /// run Initialize(...) routines to connect to Library, and to load Raman Spectra dataset,
        /// where all internal data substractions, mixture estimation results, and stitching results
        /// are to be stored
        /// </summary>
        /// <param name="sourceLibrary"> file path to Library xml;
        ///                              use GetDefaultLibraryPath help method to create a directory </param>
        /// <param name="xmlFolder"> directory with Raman spectra measurement component files
        ///                          (it can store Library xml-files as well) </param>
        /// <param name="measurementGUID"> Guid of Measurement to start mixture analysis: 
        ///                                SignalSubtracted, ProcessedBG, or Raw[0] will be used first - 
        ///                                if non-null value is present </param>
        /// <param name="projectGUID"> Guid of the Project to store analysis results; default value is Empty Guid </param>
        /// <param name="library"> deserialized library; may be null if not successfull </param>
        /// <param name="message"> error msg; no errors - data in unallocated string </param>
        /// <returns> true if completed successfully, false if not, set, about reason, msg-string </returns>
        public bool Initialize(String sourceLibrary, String xmlFolder, Guid measurementGUID, Guid projectGUID,
                out RamanLibrary library, out String message)
        {
            library = InitializeLibrary(sourceLibrary);
            if (_isUploadedLibrary)
            {
                _spectrumStorage = xmlFolder;
                return InitializeDataset(measurementGUID, projectGUID, out message);
            }
            else
            {
                message = "Unable Upload Raman Library from " + sourceLibrary;
                return false;
            }
        }

        /// <summary>
        /// run Initialize(...) routines to connect to Library, and load of Raman Spectra dataset
        /// </summary>
        /// <param name="sourceLibrary"> file path to Library xml </param>
        /// <param name="xmlFolder"> directory with Raman spectra measurement files </param>
        /// <param name="spectrum"> spectrum to apply mixture stitching analysis and record results;
        ///                         should comply with validation rules during internal call </param>
        /// <param name="library"> library initialized inside after loading </param>
        /// <param name="message"> msg out </param>
        /// <returns> true if success, false if fails; msg out string is set </returns>
        public bool Initialize(String sourceLibrary, String xmlFolder, RamanSpectra spectrum,
                out RamanLibrary library, out String message)
        {
            library = InitializeLibrary(sourceLibrary);
            if (_isUploadedLibrary)
            {
                _spectrumStorage = xmlFolder;
                return InitializeDataset(spectrum, out message, false);
            }
            else
            {
                message = "Unable Upload Raman Library from " + sourceLibrary;
                return false;
            }
        }

        /// <summary>
        /// run Initialize(...) routines to connect to Library, and load of Raman Spectra dataset
        /// </summary>
        /// <param name="sourceLibrary"> file path to Library xml </param>
        /// <param name="xmlFolder"> directory with Raman spectra measurement </param>
        /// <param name="spectrum"> spectrum-object to handle with
        ///                         (It is up to executor to ensure correct instantiation
        ///                         of spectrum dataset to be verified) </param>
        /// <returns> true if success, throws otherwise; no library object is passed </returns>
        public bool Initialize(String sourceLibrary, String xmlFolder, RamanSpectra spectrum)
        {
            InitializeLibrary(sourceLibrary);
            if (_isUploadedLibrary)
            {
                _spectrumStorage = xmlFolder;
                if (InitializeDataset(spectrum, out String message, false))
                {
                    return true;
                }
                throw new CodedApertureException(_logger, CodeCodedApertureException.H256, message);
            }
            throw new CodedApertureException(_logger, CodeCodedApertureException.H256,
                    "Unable Upload Raman Library from " + sourceLibrary);
        }

        /// <summary>
        /// Схема интициализации спектра с измерениями.
        /// Метод предполагает, что сначала задана библиотека <c>Library</c>.
        /// У полученного <c>RamanSpectra</c>-объекта проверяется корректность 
        /// набора данных (если проверка не пропущена), в случае ошибки проверки
        /// выбрасывается исключение, описывающее причину.
        /// Затем для каждого непустого спектрального диапазона подключаются
        /// идентификация библиотеки и рабочий <c>Mixture</c>-объект.
        /// </summary>
        /// <param name="spectrum"> спектр с измерениями </param>
        /// <param name="message"> resultant message out-string </param>
        /// <param name="skipValidation"> true - не проверять набор данных </param>
        /// <returns></returns>
        private bool InitializeDataset(RamanSpectra spectrum, out String message, bool skipValidation)
        {
            // Initialization is one-time; a second call returns false and keeps the first dataset.
            if (_initFP || _initHF)
            {
                message = "Mixture Stitching engine already Initialized";
                return false;
            }

            bool result = false; // result final
            // The validation step runs only when skipValidation is false; the Guid path passes
            // true after loading the dataset itself.
            if (skipValidation || ToolValidation.CheckValidatableDataset(spectrum, typeof(RamanSpectra), out message))
            {
                _spectrum = spectrum;

                // At least one spectral range must be present; with neither, the method returns
                // false without throwing.
                if (_spectrum.MixtureFngrPrntR == null && _spectrum.MixtureHighFreqR == null)
                {
                    message = "Empty Spectra Data are given for stitching.";
                }
                else
                {
                    message = string.Empty;
                    if (_spectrum.MixtureFngrPrntR != null)
                    {
                        // Item1 of IsInitialized tells whether the library holds Fingerprint-range
                        // records; Item2 plays the same role for High-Frequency.
                        _initFP = _isInitializedLibrary && _mixtureAnalysis.IsInitialized.Item1;
                        if (_initFP)
                        {
                            // Each range records which library and identification were used, so
                            // stored results can be tied back to them.
                            _spectrum.MixtureFngrPrntR.LibraryGUID = _libraryGUID;
                            _spectrum.MixtureFngrPrntR.Identification = _identification;
                            _workingFP = new Mixture(_spectrum.MixtureFngrPrntR);
                        }
                        else { message += "Library does not have records in matching Fingerprint spectral range. "; }
                        // Set true even when the library lacks this range, so the caller learns
                        // why only from message.
                        result = true;
                    }

                    if (_spectrum.MixtureHighFreqR != null)
                    {
                        _initHF = _isInitializedLibrary && _mixtureAnalysis.IsInitialized.Item2;
                        if (_initHF)
                        {
                            _spectrum.MixtureHighFreqR.LibraryGUID = _libraryGUID;
                            _spectrum.MixtureHighFreqR.Identification = _identification;
                            _workingHF = new Mixture(_spectrum.MixtureHighFreqR);
                        }
                        else { message += "Library does not have records in matching High-Frequency spectral range"; }
                        result = true;
                    }
                }
            }
            else 
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.H256,
                        "Cannot start Mixture Analysis: " + Environment.NewLine
                        + "InitializeDataset from RamanSpectra - " + message);
            }
            
            return result;
        }

        /// <summary>
        /// метод ичитывает файлы на диске, заполняет объект <c>RamanSpectra</c>
        /// </summary>
        /// <param name="measurementGUID"> Guid of the measurement to start mixture analysis </param>
        /// <param name="projectGUID"> Guid of the project to group the analysis results; may be default(Guid) </param>
        /// <param name="message"> out, typically null for nitial error </param>
        /// <returns> true, if success; false, otherwise - msd string is set </returns>
        private bool InitializeDataset(Guid measurementGUID, Guid projectGUID, out String message)
        {
            if (_initFP || _initHF)
            {
                message = "Already Initialized";
                return false;
            }

            if (ToolValidation.UploadMeasurementDataset(_spectrumStorage,
                    measurementGUID, projectGUID, out RamanSpectra ramanSpectra, out message))
            {
                // Validation is skipped here because the dataset comes from
                // UploadMeasurementDataset, which has already checked it.
                return InitializeDataset(ramanSpectra, out message, true);
            }
            throw new CodedApertureException(_logger, CodeCodedApertureException.H256,
                    "Cannot start Mixture Analysis: " + Environment.NewLine
                    + "InitializeDataset from Guid - " + message);
        }

        /// <summary>
        /// Returns null if no engine exists, the library cannot be connected, or it has no
        /// Identification; _isUploadedLibrary is then left unchanged.
        /// </summary>
        private RamanLibrary InitializeLibrary(String sourceLibrary)
        {
            if (_mixtureAnalysis == null) { return null; }

            // Connects only when the engine has no library yet, so a library connected earlier is
            // reused and sourceLibrary is ignored.
            if (_mixtureAnalysis.IsInitialized == null || _mixtureAnalysis.Library == null)
            {
                _mixtureAnalysis.ConnectLibrary(sourceLibrary);
            }

            if (_mixtureAnalysis.Library != null && _mixtureAnalysis.IsInitialized != null)
            {
                // Success - остался проверить наличие идентификаций и записей - Substance
                RamanLibrary ramanLibrary = _mixtureAnalysis.Library;
                _libraryGUID = ramanLibrary.GUID;
                // обратно клонирование объекта идентификаций - для безопасности Identification объекта бибилитеки
                if (ramanLibrary.Identification != null)
                {
                    // A cloned Identification is stored, so edits made through the spectrum do not
                    // reach the library's own Identification.
                    _identification = ramanLibrary.Identification.CloneIdentification();
                    _isUploadedLibrary = true; // true = Успех
                    // The library counts as initialized if it covers at least one of the two
                    // spectral ranges.
                    _isInitializedLibrary = _mixtureAnalysis.IsInitialized.Item1 || _mixtureAnalysis.IsInitialized.Item2;
                    return ramanLibrary;
                }
            }
            return null;
        }
        #endregion

        #region Method Change GUIDs and Erase previous Mixture Stitching results

        /// <summary>
        /// Change Raman Spectrum GUID to a new one and drop Mixture Estimation results
        /// while preserving library connection in the processing dataset.
        /// 
        /// It is under users responsibility to number datasets as he prefers.
        /// </summary>
        /// <param name="newGuid"> new measurement ID </param>
        /// <returns> ID of measurement of the spectrum after the change </returns>
        public Guid ChangeDatasetID_CleanMixtures(Guid newGuid)
        {
            // set new ID
            _spectrum.GUID = newGuid;

            // destroy Mixture containers, since they stay in sync with Fingerprint and/or 
            // High-Frequency spectral ranges
            if (_spectrum.MixtureFngrPrntR != null)
            { _spectrum.MixtureFngrPrntR.DropMixtureAnalysisResults(); }
            if (_spectrum.MixtureHighFreqR != null)
            { _spectrum.MixtureHighFreqR.DropMixtureAnalysisResults(); }
            if (_spectrum.MixtureStitched != null)
            { _spectrum.MixtureStitched.DropMixtureAnalysisResults(); }

            return _spectrum.GUID;
        }
        #endregion

        #region Public Method Workflow with Serialize of Spectra to file
        /// <summary>
        /// main worflow in this class - it starts mixture analysis engine on measured Raman Spectrum
        /// for two spectral ranges - Fingerprint and High-Frequency separately;
        /// stitching mixture results for each, if both, i.e. Fingerprint and High-Frequency, 
        /// are above detection limit (forced to zero);
        /// if stitching is performed - both Raman Spectra Datasets (Fingerprint, High-Frequency)
        /// are stored with component analysis in RamanSpectra-<c>Mixture</c>-object contsainers.
        /// Stitching results are stored in Mixture-object as well;
        /// a new serialize of Raman Spectra Dataset is performed to put radan additional data to folder.
        /// </summary>
        /// <returns> true if success; throws if serialization fails </returns>
        public bool WorkflowMixtureAnalysis_WithSave()
        {
            // Serialization runs even when the analysis failed, and the analysis result is passed
            // through unchanged.
            return StageSave(WorkflowMixtureAnalysis_NoSave());
        }

        public bool WorkflowMixtureAnalysis_NoSave()
        {
            // Results are transferred to the spectrum only when analysis and stitching succeed,
            // because the && stops evaluation early.
            return WorkflowMixtureAnalysis_Internal() && StageApproveMixtureStitching();
        }

        private bool WorkflowMixtureAnalysis_Internal()
        {
            if (_isInitializedLibrary
                && StageMixtureAnalysis()
                && StageMixturePostProcessing())
            {
                // Stitching needs both ranges initialized and both compositions present; otherwise
                // a single-range result is used where available.
                if (_initFP && _initHF
                        && MixtureFP != null && MixtureFP.CompositionByGuid != null
                        && MixtureHF != null && MixtureHF.CompositionByGuid != null)
                { return StageStitching(); }
                else
                {
                    if (_initFP && !_initHF
                            && MixtureFP != null && MixtureFP.CompositionByGuid != null
                            && MixtureFP.CompositionByGuid.Count > 0)
                    {
                        // With only one range initialized, its composition is used directly as the
                        // stitched result, sharing the same dictionary instance.
                        _compositionStithed = MixtureFP.CompositionByGuid;
                        return true;
                    }
                    if (_initHF && !_initFP
                            && MixtureHF != null && MixtureHF.CompositionByGuid != null
                            && MixtureHF.CompositionByGuid.Count > 0)
                    {
                        _compositionStithed = MixtureHF.CompositionByGuid;
                        return true;
                    }                        
                }
            }
            // Also reached when both ranges are initialized but one composition is missing, or
            // when the single range found no components.
            return false;
        }

        private bool StageMixtureAnalysis()
        {
            if (_initFP)
            {
                _outputFP = _mixtureAnalysis.GetMixtureAnalysis(_workingFP);
            }
            if (_initHF)
            {
                _outputHF = _mixtureAnalysis.GetMixtureAnalysis(_workingHF);
            }
            bool readFP = MixtureFP != null && MixtureFP.CompositionByGuid != null
                            && MixtureFP.CompositionByGuid.Count > 0;
            bool readHF = MixtureHF != null && MixtureHF.CompositionByGuid != null
                            && MixtureHF.CompositionByGuid.Count > 0;
            // Succeeds if either range found at least one component, so a range with an empty
            // result does not fail the whole run.
            return readFP | readHF;
        }

        /// <summary>
        /// Copies FP-detected components that have no HF features into the HF mixture; returns true
        /// if at least one was added.
        /// </summary>
        private bool StageCheckNoFeaturesHF()
        {
            bool result = false;
            if (_initFP && _initHF 
                    && _mixtureAnalysis != null && _mixtureAnalysis.IsInitialized != null 
                    && _mixtureAnalysis.IsInitialized.Item1
                    && MixtureFP != null && MixtureFP.CompositionByGuid != null
                            && MixtureFP.CompositionByGuid.Count > 0)
            {
                Dictionary<Guid, Double> composition = 
                    MixtureFP.CompositionByGuid;
                Dictionary<Guid, Double> compositionHF = new Dictionary<Guid, Double>();
                foreach (var item in composition)
                {
                    Guid guid = item.Key;
                    double percentage = item.Value;
                    // Only substances flagged NoFeaturesHF are carried over, because they cannot
                    // be detected in the High-Frequency range yet belong to the mixture.
                    if (_mixtureAnalysis.Library.TryGetSubstanceByGuid(guid, out Substance component)
                            && component.NoFeaturesHF)
                    {
                        // When HF analysis produced no mixture, an empty one is built from the HF
                        // working copy so the carried-over component has a container.
                        if (MixtureHF == null)
                        { _outputHF = new Mixture(_workingHF); }
                        else
                        {
                            if (MixtureHF.CompositionByGuid != null && MixtureHF.CompositionByGuid.Count > 0)
                            {compositionHF = MixtureHF.CompositionByGuid;}
                        }
                        
                        // A substance already present in the HF composition is left alone, so each
                        // GUID is added at most once and Add cannot throw on a duplicate key.
                        if (!compositionHF.ContainsKey(guid))
                        {
                            // Rebalance Mixture Formula
                            IEnumerable<Guid> commonGuids = composition.Keys.Intersect(compositionHF.Keys);
                            // Rebalancing needs at least one component present in both ranges;
                            // otherwise there is no common scale to convert by.
                            if (commonGuids.Count() > 0 && compositionHF.Count > 0)
                            {
                                double totalCompositionFP = 0.0d;
                                double totalCompositionHF = 0.0d;

                                foreach (var itemGuidCom in commonGuids)
                                {
                                    totalCompositionFP += composition[itemGuidCom];
                                    totalCompositionHF += compositionHF[itemGuidCom];
                                }

                                // A zero FP total over shared components would divide by zero, so
                                // the amount is kept as measured in that case.
                                if (totalCompositionFP != 0.0d)
                                {
                                    // Rescales an FP amount into HF units by the ratio of the
                                    // shared components' totals, e.g. FP 10 with shared FP total
                                    // 50 and HF total 25 gives 10 / 50 * 25 = 5; when no
                                    // components are shared it is added unscaled.
                                    percentage = percentage / totalCompositionFP * totalCompositionHF;
                                }
                            }
                            compositionHF.Add(guid, percentage);
                            // The HF mixture is recompiled after each added component, so later
                            // iterations see the updated HF composition through MixtureHF.
                            _mixtureAnalysis.CompileMixtureComposition(ref _outputHF, compositionHF);
                            _mixtureAnalysis.WriteMixtureAnalysisEvent_SingleRange(_outputHF);
                            result = true;
                        }
                    }
                }
            }
            return result;
        }

        private bool StageMixturePostProcessing()
        {
            // Starts true so that skipping both ranges counts as success; any failing range turns
            // the result false through &=.
            bool resultPost = true;
            if (_initFP && MixtureFP != null && MixtureFP.CompositionByGuid != null
                        && MixtureFP.CompositionByGuid.Count > 0)
            {
                // Post-processing runs only on ranges that found components; a range without them
                // does not change the combined result.
                resultPost &= _mixtureAnalysis.PostProcessMixtureComposition(ref _outputFP);
            }
            if (_initHF && MixtureHF != null && MixtureHF.CompositionByGuid != null
                        && MixtureHF.CompositionByGuid.Count > 0)
            {
                resultPost &= _mixtureAnalysis.PostProcessMixtureComposition(ref _outputHF);
            }
            return resultPost;
        }

        private bool StageStitching()
        {
            if (MixtureFP == null || MixtureHF == null)
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.H256,
                        "Cannot stitch mixtures between ranges, when one of them is Null");
            }
            if (MixtureFP.Identification == null || MixtureHF.Identification == null)
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.H256,
                        "Cannot stitch mixtures between ranges, when one of them does not have " + 
                        "Identification parameters");
            }

            // Must run before order syncing, because syncing relies on both ranges holding the
            // same list of components.
            StageCheckNoFeaturesHF();

            // after rebalancing procedure - ranges contain the same list of compounds
            // and it is possible to sync order - use _Mix_FP for toplevel component order
            if (DeviceWrapper.SyncMixtureOrderBetweenRanges(_mixtureAnalysis, ref _outputFP, ref _outputHF))
            {
                Dictionary<Guid, Double> forFP = MixtureFP.CompositionByGuid;
                Dictionary<Guid, Double> forHF = MixtureHF.CompositionByGuid;
                // Only components found in both ranges get a stitched amount; a component present
                // in one range alone is left out of the stitched composition.
                var intercect = forFP.Keys.Intersect(forHF.Keys);
                _compositionStithed = new Dictionary<Guid, double>();
                foreach (var item in intercect)
                {
                    // Components and ComponentsAmount are indexed in parallel, so the index found
                    // in Components selects the matching amount.
                    int indexFP = MixtureFP.Components.FindIndex(x => x.GUID.Equals(item));
                    int indexHF = MixtureHF.Components.FindIndex(x => x.GUID.Equals(item));
                    if (indexFP >= 0 && indexHF >= 0)
                    {
                        // The dictionary is renewed before this loop, so each GUID is added
                        // once per stitching run.
                        _compositionStithed.Add(item,
                                DeviceWrapper.StitchCompoundsAmount(
                                            _outputFP.ComponentsAmount[indexFP],
                                            _outputHF.ComponentsAmount[indexHF]));
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// assign Mixture-analysis results to processing dataset, Raman Spectra <c>_spectrum</c>
        /// </summary>
        /// <returns> true as success result </returns>
        private bool StageApproveMixtureStitching()
        {
            // fully extracted TransferMixtureAnalysisResults from both FP and HF analysis results
            if (!_initFP && !_initHF)
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.H256,
                        "cannot save results of the Mixture Analysis, which has not been performed");
            }
            if (_initFP && MixtureFP != null && MixtureFP.CompositionByGuid != null
                        && MixtureFP.CompositionByGuid.Count > 0)
            {
             _spectrum.MixtureFngrPrntR.TransferMixtureAnalysisResults(MixtureFP);
            }
            if (_initHF && MixtureHF != null && MixtureHF.CompositionByGuid != null
                        && MixtureHF.CompositionByGuid.Count > 0)
            { 
                _spectrum.MixtureHighFreqR.TransferMixtureAnalysisResults(MixtureHF); 
            }

            // to avoid duplication of an instance of the class - create a new one for spectrum
            if (_spectrum.MixtureStitched != null && CompositionStithed != null
                    && CompositionStithed.Count > 0)
            {
                _spectrum.MixtureStitched.Components = new List<Substance>();
                _spectrum.MixtureStitched.ComponentsAmount = new List<double>();
                _spectrum.MixtureStitched.CompoundComponents = new List<double[]>();
                foreach (var item in CompositionStithed)
                {
                    // A GUID missing from the library is skipped, which keeps the three lists the
                    // same length.
                    if (_mixtureAnalysis.Library.TryGetSubstanceByGuid(item.Key,out Substance component))
                    {
                        _spectrum.MixtureStitched.Components.Add(component);
                        _spectrum.MixtureStitched.ComponentsAmount.Add(item.Value);
                        // A one-element placeholder keeps CompoundComponents aligned by index with
                        // Components.
                        _spectrum.MixtureStitched.CompoundComponents.Add(new double[1]);
                    }
                }
            }
            return true;
        }

        #region StageSave
        /// <summary>
        /// serializes Raman Spectra dataset to folder with default tools;
        /// throws if serialization fails
        /// </summary>
        /// <param name="passResult"></param>
        /// <returns> forwarded value of passResult</returns>
        private bool StageSave(bool passResult)
        {
            string message;
            if (DeviceWrapper.SerializeRamanSpectra(_spectrumStorage, _spectrum, out message))
            { return passResult; }
            else
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.H256,
                        "Cannot serialize result of Mixture Analysis: " + Environment.NewLine + message);
            }
        }
        #endregion
        #endregion

        #region Extra Investigations
        /// <summary>
        /// попытка использовать  решатель по НИ к HF спектру, в котором с нуля все значения
        /// </summary>
        /// <remarks>
        /// причем HF-компоненты документируются как compound components, и таких точек нет в спектре,
        /// поэтому алгебра равносильна пересчету в ФП-спектре
        /// </remarks>
        /// <param name="composition"> существующий состав отфилтрованных </param>
        /// <param name="extra"> полный, с добавкой нулевого значения - для перерасчета всех коэфф. </param>
        public double ReRunWithComponentHF(ref Dictionary<Guid, double> composition, Guid extra, Mixture mixture)
        {
            // One reference row for each current component plus a final row for the extra
            // component, which makes the extra component's factor the last solver output.
            double[][] referenceSpectra = new double[composition.Count + 1][];
            string nameExtraCmpnt = "unknown";

            if (_mixtureAnalysis.Library.TryGetSubstanceByGuid(extra, out Substance cmpnt))
            {
                referenceSpectra[composition.Count] = cmpnt.IntensityHighFreqR.Clone() as double[];
                nameExtraCmpnt = cmpnt.ToString();
            }
            else { return 0.0d; }

            if (composition.Count > 0)
            {
                for (int ir = 0; ir < composition.Count; ir++)
                {
                    if (_mixtureAnalysis.Library.TryGetSubstanceByGuid(composition.Keys.ElementAt(ir), out Substance cmpIr))
                    {
                        referenceSpectra[ir] = cmpIr.IntensityHighFreqR.Clone() as double[];
                    }
                    else { return 0.0d; }
                }
            }

            double[] dataToFit = null, composition_HF = null;
            double Na23_center, Na23_amplitude;
            dataToFit = MixtureAnalysis.GetNormalizedTrimmedSpectrum(mixture, 
                         mixture.CompoundWavenumbers, out composition_HF, 
                        out Na23_center, out Na23_amplitude, false);
            
            // NNLS gives non-negative factors, so a positive last factor means the extra component
            // contributes.
            ILeastSquaresSolver solver = LeastSquaresSolverFactory.GetSolver(LeastSquaresSolvers.NNLS);
            solver.Solve(referenceSpectra, dataToFit.Clone() as double[], out double[] newFactors);
            
            double finalFactorForNewPeak = newFactors != null ? newFactors.LastOrDefault() : 0.0d;

            if (_logger != null && _logger.IsInitialized)
            {
                _logger.WriteInfoLog("Additional cycle of Solver to evaluate component with non-featured spectrum " +
                        "in High-Frequency range: " + nameExtraCmpnt,
                    string.Format("  Evaluated as: {0}", finalFactorForNewPeak));
            }
            // Composition is updated only for a positive factor; otherwise the current amounts
            // remain.
            if (finalFactorForNewPeak > 0)
            {
                // Keys are copied to an array first, because assigning into the dictionary while
                // enumerating its keys would throw.
                Guid[] keys = composition.Keys.ToArray().Clone() as Guid[];
                for(int ir=0; ir<keys.Length; ir++)
                {
                    // Relies on the keys keeping the order used to build referenceSpectra, so
                    // factor ir belongs to key ir.
                    composition[keys[ir]] = newFactors[ir];
                }
                composition.Add(extra, finalFactorForNewPeak);
            }

            return finalFactorForNewPeak;            
        }
        #endregion
        #region Export Mixture Results in SimpleCollection of SpectrumSeries: Public method
        /// <summary>
        /// record result of Mixture Analysis into Simple Collection in the Wavelengths ready for Displaying
        /// (viz. in Wavenumbers);
        /// Display precessing included inside
        /// </summary>
        /// <param name="fingerprints"> SpectrumSeries Collection </param>
        public void DisplayMixtureAnalysis(SimpleCollection<ISpectrumSeries> fingerprints)
        {
            if (MixtureFP != null && MixtureFP.ComponentsAmount != null
                    && MixtureFP.ComponentsAmount.Count > 0)
            {
                RecordMixtures_SingleRange(fingerprints, _cancellationToken, 
                        MixtureFP, TypeSpectralRange.ForFingerPrint);
            }
            if (MixtureHF != null && MixtureHF.ComponentsAmount != null
                    && MixtureHF.ComponentsAmount.Count > 0)
            {
                RecordMixtures_SingleRange(fingerprints, _cancellationToken, 
                        MixtureHF, TypeSpectralRange.ForHighFrequency);
            }
        }

        #region Internal processing
        /// <summary>
        /// record result of Mixture Analysis into Simple Collection in the Wavelengths ready for Displaying
        /// (viz. in Wavenumbers)
        /// </summary>
        /// <param name="fingerprints"> SpectrumSeries Collection </param>
        private static void RecordMixtures_SingleRange(SimpleCollection<ISpectrumSeries> fingerprints, 
                    CancellationToken cancellationToken, Mixture mixture, TypeSpectralRange range)
        {
            int nMix = mixture.ComponentsAmount.Count;

            // BeginUpdate and EndUpdate enclose every registration, so the collection is updated
            // once per range.
            fingerprints.BeginUpdate();

            // Adding spectra to the fingerprints collection without sorting
            // MIXTURE = Raw measurement of mixture remains Raman-shift as Wavelength;
            // pure substance compound signals, where It is possible, are Wavenumbers
            ToolValidation.RegisterSpectralDataInSimpleCollection(fingerprints,
                    new SpectrumSeries(
                                    range == TypeSpectralRange.ForFingerPrint ?
                                            SpectrumSeriesCategory.MIXTURE_FP_RAMANSHIFT :
                                            SpectrumSeriesCategory.MIXTURE_HF_RAMANSHIFT)
                    {
                        SourceID = mixture.GUID,
                        Wavenumbers = mixture.Wavenumbers.Select(x => (double)x),
                        Intensities = mixture.Fingerprint
                    }, cancellationToken);
            ToolValidation.RegisterSpectralDataInSimpleCollection(fingerprints,
                    new SpectrumSeries(
                                    range == TypeSpectralRange.ForFingerPrint ?
                                            SpectrumSeriesCategory.MIXTURE_FP_WAVENUMBER :
                                            SpectrumSeriesCategory.MIXTURE_HF_WAVENUMBER)
                    {
                        SourceID = mixture.GUID,
                        Wavenumbers = mixture.CompoundWavenumbers.Select(x => (double)x),
                        Intensities = mixture.Compound
                    }, cancellationToken);
            // add portion of the raw data corresponsing to compound spectral domain
            double[] portionRawForCompound = new double[mixture.CompoundWavenumbers.Length];
            // If the window cannot be matched, this zero-filled array is registered as it is.
            double[] portionRawSubtract_Compound = new double[mixture.CompoundWavenumbers.Length];
            // The compound window is cut from the raw spectrum only when both of its end
            // wavenumbers are found and the span length matches.
            int startIndex = mixture.Wavenumbers.ToList().FindIndex(x => x == mixture.CompoundWavenumbers[0]);
            if (startIndex >= 0 &&
                    mixture.Wavenumbers.ToList().FindIndex(x => x == mixture.CompoundWavenumbers.Last()) - startIndex + 1 ==
                    mixture.CompoundWavenumbers.Length)
            {
                Array.Copy(mixture.Fingerprint, startIndex, portionRawForCompound, 0, mixture.CompoundWavenumbers.Length);
                // Raw minus compound intensity, point by point, gives the residual shown as the
                // subtract series.
                portionRawSubtract_Compound = portionRawForCompound.Zip<double, double, double>(
                        mixture.Compound, (x, y) => x - y).ToArray();
            }
            ToolValidation.RegisterSpectralDataInSimpleCollection(fingerprints,
                    new SpectrumSeries(
                                    range == TypeSpectralRange.ForFingerPrint ?
                                            SpectrumSeriesCategory.MIXTURE_FP_COMPOUND_SUBSTRACT :
                                            SpectrumSeriesCategory.MIXTURE_HF_COMPOUND_SUBSTRACT)
                    {
                        SourceID = mixture.GUID,
                        Wavenumbers = mixture.CompoundWavenumbers.Select(x => (double)x),
                        Intensities = portionRawSubtract_Compound
                    }, cancellationToken);

            // Adding mixture components to the fingerprints 
            for (int i = 0; i < nMix; i++)
            {
                // the function is static - hence this
                ToolValidation.RegisterMixtureComponentInSimpleCollection(fingerprints, 
                                            mixture, i, cancellationToken, range);
            }

            fingerprints.EndUpdate();
        }
        #endregion
    }
    #endregion
}
