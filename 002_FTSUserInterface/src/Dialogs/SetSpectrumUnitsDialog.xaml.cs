/*
 * Lets the user change a spectrum's axis units through SetSpectrumUnitsDialogViewModel while a
 * graph shows the spectrum. The constructor builds the graph, disposes it when the window closes,
 * and redraws it whenever the view model reports changed spectrum properties. OK saves the view
 * model's settings, and Cancel restores the spectrum before closing.
 */
#pragma warning disable CS1591
namespace FTSUserInterface.Dialogs
{
    using System;
    using System.Windows;
    using RalleLin;
    using RalleLin.Data;

    public partial class SetSpectrumUnitsDialog
    {
        private SetSpectrumUnitsDialogViewModel _viewModel;

        private DataPlot.DataPlotControl graph;
        private SoftwareSettings graphSettings;

        public SetSpectrumUnitsDialog(SetSpectrumUnitsDialogViewModel model)
        {
            // The null check runs before InitializeComponent, so no UI is built for an invalid
            // model.
            if (model == null)
            {
                throw new ArgumentNullException("model", "Cannot initialize an import spectrum file dialog with a null model.");
            }
            InitializeComponent();

            _viewModel = model;
            DataContext = _viewModel;

            CreateGraph();
            Closed += SetSpectrumUnitsDialog_Closed;

            // Subscribed after CreateGraph, so graph and graphSettings already exist when the
            // handler first runs.
            _viewModel.OnSpectrumPropertiesChanged += SpectrumPropertiesChanged;
        }

        private void SetSpectrumUnitsDialog_Closed(object sender, EventArgs e)
        {
            if (graph != null)
            {
                graph.Dispose();
                // Nulled after disposing so the check above stays correct if this handler runs
                // again.
                graph = null;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.SaveSettings();
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.RestoreSpectrum();
            DialogResult = false;
            Close();
        }

        private void SpectrumPropertiesChanged(object sender, EventArgs e)
        {
            // Copies the current spectrum units into graphSettings, taken from graph.UserSettings
            // in CreateGraph, then redraws with the same flags used at creation.
            graphSettings.xAxisUnit = _viewModel.Spectrum.xAxisUnit;
            graphSettings.PrimaryYAxisUnit = _viewModel.Spectrum.yAxisUnit;
            graph.UpdateDisplay(true, true);
        }

        private void CreateGraph()
        {
            graph = Controllers.Helpers.GraphFactory.CreateDefaultGraph(this);
            var trace = new Trace(TraceDataWithArray.Wrap(_viewModel.Spectrum));
            trace.Color = System.Drawing.Color.Red;
            trace.Axis = PlotAxis.Left;
            trace.Show = true;
            // The spectrum is shown as a single visible red trace in slot 0 on the left axis.
            graph.Traces.SetData(0, trace);
            graphSettings = graph.UserSettings;
            GraphHost.Child = graph;
            graph.UpdateDisplay(true, true);
        }
    }
}
