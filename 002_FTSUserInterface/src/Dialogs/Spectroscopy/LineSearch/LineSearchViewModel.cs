/*
 * View model for the line-search dialog. It lists the suitable input traces and shows the selected
 * one on the graph. It keeps a wavelength range that is saved and restored as dialog
 * configuration. On search, it cuts the input and each reference spectrum to that range, resamples
 * each reference onto the input's points, scales both to 0..1 and scores them with
 * LineSearchModel. The scores are published through HitQualityIndices with a change notification,
 * so a bound view can refresh.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using FTSUserInterface.Controllers;
using FTSUserInterface.Dialogs.Components;
using SelteTia;
using RalleLin;
using RalleLin.Data;
using RalleLin.Spectroscopy;
using RalleLin.TraceMath;
using RalleLin.XML;

namespace FTSUserInterface.Dialogs.Spectroscopy.LineSearch
{
    public class LineSearchViewModel : System.ComponentModel.INotifyPropertyChanged, IConfigurableComponent
    {
        List<ComboBoxTraceItem> _inputSpectrumList;
        ITrace _selectedInputTrace;
        LineSearchResources _resources;
        const string XML_XAxisRange = "HorizontalRange";

        public LineSearchViewModel(LineSearchResources resources)
        {
            _resources = resources;
            // WavelengthRange must exist before the next call, because choosing the first input
            // trace writes WavelengthRange.SelectedTrace.
            WavelengthRange = new WavelengthRangeSelector();
            SetupPossibleInputSpectra();
            // Runs after the range selector exists, so stored configuration has a range to write
            // into.
            DialogConfiguration.Load(this);
        }

        public System.Windows.Input.ICommand SearchNow
        {
            get
            {
                // A new command object is built on each read, and CanSearch gates execution.
                return new RelayCommand(StartSearch, CanSearch);
            }
        }
        public XElement Configuration
        {
            get
            {
                var config = new RalleLin.XML.DialogConfiguration(GetType().Name);

                // An empty range is not written, so the stored configuration then has no range
                // entry.
                if (!WavelengthRange.Value.IsEmpty)
                {
                    config.Add(XML_XAxisRange, WavelengthRange.Value.Serialize());
                }

                return config;
            }

            set
            {
                // A null configuration is ignored, and a configuration without a range entry
                // leaves the current range unchanged.
                if (value == null)
                {
                    return;
                }
                var config = new RalleLin.XML.DialogConfiguration(value);

                if (config.ContainsValue(XML_XAxisRange))
                {
                    WavelengthRange.Value = config.GetValue<XAxisRange>(XML_XAxisRange);
                }
            }
        }

        public IEnumerable<ComboBoxTraceItem> ListInputSpectra
        {
            get
            {
                return _inputSpectrumList;
            }
        }

        public ITrace SelectedInputTrace
        {
            get
            {
                return _selectedInputTrace;
            }
            // Setting the same trace again does nothing. A new trace updates the range selector,
            // redraws the graph and then notifies bindings.
            set
            {
                if (_selectedInputTrace != value)
                {
                    _selectedInputTrace = value;
                    WavelengthRange.SelectedTrace = value;
                    _resources.SetInputTrace(value);
                    NotifyPropertyChanged("SelectedInputTrace");
                }
            }
        }

        public WavelengthRangeSelector WavelengthRange { get; private set; }

        /// <summary>
        /// Rescales the spectrum in place to 0..1 and returns the same object. Example: [2,4,6] has
        /// min 2 and max 6, so subtracting 2 gives [0,2,4], and multiplying by 1/4 gives [0,0.5,1].
        /// </summary>
        static SpectrumBase Normalize(SpectrumBase spectrum)
        {
            float min = 0;
            float max = 0;
            var math = new LibraryMath();

            math.CalculateMinMax(spectrum.Value, ref min, ref max);

            math.AddScalar(spectrum.ViewData(), -min);
            math.MultiplyScalar(spectrum.ViewData(), (float)(1.0 / (max - min)));
            math.CalculateMinMax(spectrum.Value, ref min, ref max);
            return spectrum;
        }

        /// <summary>
        /// Cuts the selected input trace to the chosen range and scales it to 0..1. Callers need a
        /// selected trace, which CanSearch checks.
        /// </summary>
        SpectrumBase GetInputAsAbsorbanceSpectrum()
        {
            SpectrumBase result = null;
            var traceSetting = new TraceMathSettings( null, DisplayView.Spectrum );
            var cutTrace = new CutTrace( WavelengthRange.Value );

            cutTrace.SetInput( SelectedInputTrace );

            var output = cutTrace.DoOperation( traceSetting ) as ITrace;

            result = output.Spectrum as SpectrumBase;

            return Normalize(result);
        }

        /// <summary>
        /// Returns null when the reference does not span the chosen range, and the caller skips
        /// such references. Otherwise it returns the reference cut to the range, resampled if
        /// needed and scaled to 0..1.
        /// </summary>
        SpectrumBase GetReferenceSpectrum(ReferenceSpectrum referenceSpectrum, SpectrumBase inputSpectrum)
        {
            // References are loaded lazily, on first use only.
            if (!referenceSpectrum.IsLoaded)
            {
                referenceSpectrum.Load();
            }

            if (!referenceSpectrum.GetXAxisRange().Contains(WavelengthRange.Value, referenceSpectrum.ExcitationWavelengthRaman))
            {
                return null;
            }

            // Brings the reference onto the input's x-axis unit before its range is cut.
            inputSpectrum.xAxisUnit.ConvertSpectrumTo(referenceSpectrum);

            var setting = new TraceMathSettings( null, DisplayView.Spectrum );

            var cutTrace = new CutTrace( WavelengthRange.Value );

            cutTrace.SetInput( new TraceArgument( referenceSpectrum ) );
            var output = cutTrace.DoOperation(setting) as ITrace;

            // CorrelationSearch throws on unequal lengths, so the reference is resampled onto the
            // input's points whenever the counts differ.
            if ( output.Spectrum.Length != inputSpectrum.Length )
            {
                var resampleTrace = new SpectrumResamplingUsingTemplateSpectrum( inputSpectrum );

                resampleTrace.SetInput( output );
                resampleTrace.SetOutput( output );

                output = resampleTrace.DoOperation( setting ) as ITrace;
            }

            if (output != null)
            {
                return Normalize( output.Spectrum as SpectrumBase );
            }

            return null;
        }

        public ObservableCollection<ItemProperty> HitQualityIndices { get; private set; }

        /// <summary>
        /// Builds a fresh result list and then swaps it in. Lower scores are closer matches, 0
        /// being a perfect linear fit. Scores are stored as text under the reference's name.
        /// </summary>
        public void StartSearch()
        {
            var inputSpectrum = GetInputAsAbsorbanceSpectrum();
            var hitIndices = new ObservableCollection<ItemProperty>();

            foreach (var item in _resources.References)
            {
                // Database entries that are not ReferenceSpectrum are skipped without a score.
                var referenceSpectrum = item as ReferenceSpectrum;
                if (referenceSpectrum != null)
                {
                    var refSpectrum = GetReferenceSpectrum(referenceSpectrum, inputSpectrum);
                    if (refSpectrum != null)
                    {
                        var hitIndex = LineSearchModel.CorrelationSearch(refSpectrum, inputSpectrum);
                        hitIndices.Add(new ItemProperty(refSpectrum.Name, hitIndex.ToString()));
                    }
                }
            }
            HitQualityIndices = hitIndices;
            NotifyPropertyChanged("HitQualityIndices");
        }

        public bool CanSearch()
        {
            // Searching needs a selected trace that holds data.
            return SelectedInputTrace != null && !SelectedInputTrace.Empty;
        }

        /// <summary>
        /// Only non-empty absorbance, cross-section or transmission traces are offered. Each is
        /// labelled "Trace" plus its letter. The first one is selected, which also draws it on the
        /// graph.
        /// </summary>
        void SetupPossibleInputSpectra()
        {
            _inputSpectrumList = new List<ComboBoxTraceItem>();
            foreach (ITrace trace in _resources.InputTraces.NonEmptyTraces())
            {
                if (IsPossibleInputspectrumType(trace.Spectrum.Type))
                {
                    var item = new ComboBoxTraceItem(trace, "Trace " + Trace.GetLetterStringFromIndex((uint)trace.Index, DisplayView.Spectrum));
                    _inputSpectrumList.Add(item);
                }
            }
            if (_inputSpectrumList.Count > 0)
            {
                var firstElement = _inputSpectrumList[0];
                SelectedInputTrace = firstElement.SelectedValue;
            }
        }
        static bool IsPossibleInputspectrumType(SpectrumType type)
        {
            return type == SpectrumType.AbsorbanceSpectrum ||
                   type == SpectrumType.CrossSection ||
                   type == SpectrumType.TransmissionSpectrum;
        }

        #region INotifyPropertyChanged implementation
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion 	INotifyPropertyChanged implementation
    }
}
