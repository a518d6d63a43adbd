/*
 * Builds the view side of an analysis from its mode object. CreateView compares the mode's exact
 * runtime type with each known analysis type and, on a match, creates a new AnalysisControl frame,
 * a content view and a view model. Each branch wires them the same way. The view model receives
 * the frame's title bar and any sub-view models and gets the frame as View and its Dispatcher as
 * ThreadDispatcher. It is then handed to the content view, which is placed into the frame. The
 * caller receives the view model, not the control.
 */
using FTSUserInterface.Analysis;
using FTSUserInterface.Controls;
using FTSUserInterface.Properties;
using RalleLin;
using RalleLin.Analysis;

namespace FTSUserInterface.Analysis {
	/// <summary>
	/// Holds the settings passed to every view model and the device manager used only by the two
	/// detector signal branches.
	/// </summary>
	public class AnalysisViewFactory {
		SoftwareSettings _settings;
		IDeviceManager _deviceManager;

		/// <summary>
		/// Both arguments are stored as given and reused by every CreateView call.
		/// </summary>
		public AnalysisViewFactory(SoftwareSettings settings, IDeviceManager deviceManager) {
			_settings = settings;
			_deviceManager = deviceManager;
		}

		/// <summary>
		/// Matching is on exact type, so a subclass of a listed mode matches no branch. A null mode
		/// throws on GetType.
		/// </summary>
		public IAnalysisView CreateView(IAnalysisMode mode) {

			AnalysisControl analysisView = null;

			// Power: the view model is built from the result view's options panel view model, the
			// frame's title bar and the settings.
			if (mode.GetType() == typeof(RalleLin.Analysis.PowerAnalysis)) {

				analysisView = new AnalysisControl();
				var powerView = new PowerAnalysisResultView();
				var powerViewModel = new PowerAnalysisViewModel(powerView.OptionsPanel.ViewModel, analysisView.TitleBar, _settings);
				powerViewModel.View = analysisView;
				// Gives the view model the dispatcher of the thread that created the frame.
				powerViewModel.ThreadDispatcher = analysisView.Dispatcher;

				powerView.Setup(powerViewModel);
				// Adds the view to the frame; the frame later reads this view's type for its
				// floating minimum size and window name, so this must happen before it floats.
				analysisView.AnalysisDisplayContents = powerView;
				return powerViewModel;
			}

			// Color: the view model gets three sub-view models from the color view (options,
			// result and list). The floating frame adds 77 to this view's minimum height.
			if (mode.GetType() == typeof(RalleLin.Analysis.ColorAnalysis)) {

        analysisView = new AnalysisControl();
        var colorView = new ColorAnalysisView();
        var colorViewModel = new ColorAnalysisViewModel(colorView.OptionsPanel.ViewModel, analysisView.TitleBar, colorView.ColorAnalysisResultView.ViewModel, _settings, colorView.ColorAnalysisListView.ViewModel);
        colorViewModel.View = analysisView;
        colorViewModel.ThreadDispatcher = analysisView.Dispatcher;

        colorView.Setup(colorViewModel);
        analysisView.AnalysisDisplayContents = colorView;
        return colorViewModel;
			}

      // Detector signal: the view model is built and initialized first and then passed to the
      // view's constructor instead of a Setup call. It also receives the device manager, and the
      // frame names this view without the trace letter.
      if (mode.GetType() == typeof(RalleLin.Analysis.DetectorSignalAnalysis)) {

				analysisView = new AnalysisControl();
				var detectorSignalViewModel = new DetectorSignalAnalysisViewModel(analysisView.TitleBar, _deviceManager, _settings);
				detectorSignalViewModel.Inititialize();
				detectorSignalViewModel.View = analysisView;
				detectorSignalViewModel.ThreadDispatcher = analysisView.Dispatcher;

				var detectorSignalView = new DetectorSignalAnalysisView(detectorSignalViewModel);
				analysisView.AnalysisDisplayContents = detectorSignalView;
				return detectorSignalViewModel;
			}

      // Free-space detector signal follows the same order as the detector signal branch and is
      // also named without the trace letter.
      if (mode.GetType() == typeof(RalleLin.Analysis.FreeSpaceDetectorSignalAnalysis)) {

				analysisView = new AnalysisControl();
				var freeSpaceDetectorSignalViewModel = new FreeSpaceDetectorSignalAnalysisViewModel(analysisView.TitleBar, _deviceManager, _settings);
				freeSpaceDetectorSignalViewModel.Inititialize();
				freeSpaceDetectorSignalViewModel.View = analysisView;
				freeSpaceDetectorSignalViewModel.ThreadDispatcher = analysisView.Dispatcher;

				var freeSpaceDetectorSignalView = new FreeSpaceDetectorSignalAnalysisView(freeSpaceDetectorSignalViewModel);
				analysisView.AnalysisDisplayContents = freeSpaceDetectorSignalView;
				return freeSpaceDetectorSignalViewModel;
			}

			// Wavelength meter and coherence length share the interferogram single-value view;
			// only the view model differs.
			if (mode.GetType() == typeof(RalleLin.Analysis.WavelengthMeterAnalysis)) {

				analysisView = new AnalysisControl();
				var wavelengthMeterView = new InterferogramSingleValueAnalysisView();
				var wavelengthMeterViewModel = new WavelengthMeterAnalysisViewModel(analysisView.TitleBar, _settings);
				wavelengthMeterViewModel.View = analysisView;
				wavelengthMeterViewModel.ThreadDispatcher = analysisView.Dispatcher;

				wavelengthMeterView.Setup(wavelengthMeterViewModel);
				analysisView.AnalysisDisplayContents = wavelengthMeterView;
				return wavelengthMeterViewModel;
			}

			if (mode.GetType() == typeof(RalleLin.Analysis.CoherenceLengthAnalysis)) {

				analysisView = new AnalysisControl();
				var coherenceLengthView = new InterferogramSingleValueAnalysisView();
				var coherenceLengthViewModel = new CoherenceLengthAnalysisViewModel(analysisView.TitleBar, _settings);
				coherenceLengthViewModel.View = analysisView;
				coherenceLengthViewModel.ThreadDispatcher = analysisView.Dispatcher;

				coherenceLengthView.Setup(coherenceLengthViewModel);
				analysisView.AnalysisDisplayContents = coherenceLengthView;
				return coherenceLengthViewModel;
			}

			// Peak and valley tracking each create their own PeakValleyTrackView and pass its
			// threshold and range option view models to the view model.
			if (mode.GetType() == typeof(RalleLin.Analysis.PeakTrackAnalysis)) {

				analysisView = new AnalysisControl();
				var peakPackTrackingView = new PeakValleyTrackView();
				var peakPackTrackingViewModel = new PeakTrackViewModel(analysisView.TitleBar, peakPackTrackingView.ThresholdOptions.ViewModel, peakPackTrackingView.RangeOptions.ViewModel, _settings);
				peakPackTrackingViewModel.View = analysisView;
				peakPackTrackingViewModel.ThreadDispatcher = analysisView.Dispatcher;

				peakPackTrackingView.Setup(peakPackTrackingViewModel);
				analysisView.AnalysisDisplayContents = peakPackTrackingView;
				return peakPackTrackingViewModel;
			}

			if (mode.GetType() == typeof(RalleLin.Analysis.ValleyTrackAnalysis))
			{

				analysisView = new AnalysisControl();
				var valleyPackTrackingView = new PeakValleyTrackView();
				var valleyPackTrackingViewModel = new ValleyTrackViewModel(analysisView.TitleBar, valleyPackTrackingView.ThresholdOptions.ViewModel, valleyPackTrackingView.RangeOptions.ViewModel, _settings);
				valleyPackTrackingViewModel.View = analysisView;
				valleyPackTrackingViewModel.ThreadDispatcher = analysisView.Dispatcher;

				valleyPackTrackingView.Setup(valleyPackTrackingViewModel);
				analysisView.AnalysisDisplayContents = valleyPackTrackingView;
				return valleyPackTrackingViewModel;
			}

			// OSNR reuses the peak/valley view and its option view models, with its own view
			// model.
			if (mode.GetType() == typeof(RalleLin.Analysis.OSNRAnalysis)) {

				analysisView = new AnalysisControl();
				var peakPackTrackingView = new PeakValleyTrackView();
				var peakPackTrackingViewModel = new OSNRViewModel(analysisView.TitleBar, peakPackTrackingView.ThresholdOptions.ViewModel, peakPackTrackingView.RangeOptions.ViewModel, _settings);
				peakPackTrackingViewModel.View = analysisView;
				peakPackTrackingViewModel.ThreadDispatcher = analysisView.Dispatcher;

				peakPackTrackingView.Setup(peakPackTrackingViewModel);
				analysisView.AnalysisDisplayContents = peakPackTrackingView;
				return peakPackTrackingViewModel;
			}

			// Statistics: the options and list view models come from the view. The floating frame
			// adds 180 to this view's minimum height.
			if (mode.GetType() == typeof(RalleLin.Analysis.StatisticsAnalysis)) {

				analysisView = new AnalysisControl();
				var statisticsView = new StatisticsView();
				var statisticsViewModel = new StatisticsViewModel(statisticsView.OptionsPanel.ViewModel, analysisView.TitleBar, _settings, statisticsView.StatisticsAnalysisListView.ViewModel);
				statisticsViewModel.View = analysisView;
				statisticsViewModel.ThreadDispatcher = analysisView.Dispatcher;

				statisticsView.Setup(statisticsViewModel);
				analysisView.AnalysisDisplayContents = statisticsView;
				return statisticsViewModel;
			}

			if (mode.GetType() == typeof(RalleLin.Analysis.FixedMarkerAnalysis)) {

				analysisView = new AnalysisControl();
				var fixedMarkerView = new FixedMarkerView();
				var fixedMarkerViewModel = new FixedMarkerViewModel(analysisView.TitleBar, _settings);
				fixedMarkerViewModel.View = analysisView;
				fixedMarkerViewModel.ThreadDispatcher = analysisView.Dispatcher;

				fixedMarkerView.Setup(fixedMarkerViewModel);
				analysisView.AnalysisDisplayContents = fixedMarkerView;
				return fixedMarkerViewModel;
			}

			// Curve fit takes the range options and the fit quality list from its view.
			if (mode.GetType() == typeof(RalleLin.Analysis.CurveFitAnalysis)) {

				analysisView = new AnalysisControl();
				var curveFitAnalysisView = new CurveFitAnalysisView();
				var curveFitAnalysisViewModel = new CurveFitAnalysisViewModel(analysisView.TitleBar, curveFitAnalysisView.RangeOptions.ViewModel, curveFitAnalysisView.FitQualityListView.ViewModel, _settings);
				curveFitAnalysisViewModel.View = analysisView;
				curveFitAnalysisViewModel.ThreadDispatcher = analysisView.Dispatcher;

				curveFitAnalysisView.Setup(curveFitAnalysisViewModel);
				analysisView.AnalysisDisplayContents = curveFitAnalysisView;
				return curveFitAnalysisViewModel;
			}

			// Pass/fail uses a view from the Dialogs namespace together with its options panel
			// view model.
			if (mode.GetType() == typeof(RalleLin.Analysis.PassFailTestAnalysis)) {

				analysisView = new AnalysisControl();
				var passFailTestView = new FTSUserInterface.Dialogs.PassFailTestView();
				var passFailTestViewModel = new PassFailTestAnalysisViewModel(passFailTestView.OptionsPanel.ViewModel, analysisView.TitleBar, _settings);
				passFailTestViewModel.View = analysisView;
				passFailTestViewModel.ThreadDispatcher = analysisView.Dispatcher;

				passFailTestView.Setup(passFailTestViewModel);
				analysisView.AnalysisDisplayContents = passFailTestView;
				return passFailTestViewModel;
			}

			// ORR takes only the list view model from its view.
			if (mode.GetType() == typeof(RalleLin.Analysis.ORRAnalysis)) {

        analysisView = new AnalysisControl();
        var orrAnalysisView = new ORRView();
        var orrAnalysisViewModel = new ORRViewModel(analysisView.TitleBar, _settings, orrAnalysisView.ORRAnalysisListView.ViewModel);
        orrAnalysisViewModel.View = analysisView;
        orrAnalysisViewModel.ThreadDispatcher = analysisView.Dispatcher;

        orrAnalysisView.Setup(orrAnalysisViewModel);
        analysisView.AnalysisDisplayContents = orrAnalysisView;
        return orrAnalysisViewModel;
      }

			// Reached for every mode type without a branch, so the caller gets no view.
			return null;
		}
	}
}
