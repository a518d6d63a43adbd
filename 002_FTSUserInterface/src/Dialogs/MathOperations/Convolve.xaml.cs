/*
 * Hosts the convolution dialog's preview graph and connects it to ConvolveWindowViewModel. The
 * constructor styles a default graph and wraps it in GraphOwningResources with the constructing
 * thread's synchronization context. It then passes the graph's trace collection to the view model
 * as its working slots and binds the view model as DataContext. The graph is redrawn whenever the
 * view model reports changed traces, and the window closes once a result is saved. Dispose
 * releases the graph resources and the host once.
 */
using System;
using System.Windows;
using System.ComponentModel;
using DataPlot;
using RalleLin;
using System.Threading;

using FTSUserInterface.Controllers.Helpers;
using FTSUserInterface.Dialogs.Spectroscopy;


namespace FTSUserInterface.Dialogs.MathOperations
{
	public partial class Convolve : Window, IDisposable
	{
		GraphOwningResources _graphResources = null;
		ConvolveWindowViewModel _viewModel = null;
		private bool isDisposed = false;

		public Convolve(ITraceCollection traces, DisplayView view, IUserInterface userInterface)
		{
			if (traces == null)
				throw new ArgumentNullException("traces", "Cannot show a convolution math window if the traces is null.");

			InitializeComponent();

			var graph = GraphFactory.CreateDefaultGraph(this);

			graph.UserSettings.Graph.tickMarksX = true;
			graph.UserSettings.Graph.tickMarksY = true;

			graph.LineWidth = 2;
			graph.DisplayedAxis(PlotAxis.Bottom).ShowSlider = false;
			graph.DisplayedAxis(PlotAxis.Right).ShowSlider = false;
			graph.ShowTraceLetterInLegend = false;
			graph.UserSettings.Graph.LegendOption = LegendShowOption.Name;

			_graphResources = new GraphOwningResources(graph, System.Threading.SynchronizationContext.Current);

			GraphHost.Child = graph;

			// The view model writes input, result and kernel into graph.Traces, so whatever it
			// calculates appears directly in this graph.
			_viewModel = new ConvolveWindowViewModel(traces, graph.Traces, view, userInterface);
			_viewModel.OnTracesUpdated += _viewModel_OnTracesUpdated;
			_viewModel.OnResultSaved += _viewModel_OnResultSaved;
			this.DataContext = _viewModel;
			this.Closing += Window_Closing;

			WindowSettings.RestoreWindowSizeAndLocation(this);

			// The view model already ran its first convolution in its constructor; this draws that
			// result.
			_graphResources.UpdateGraph();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~Convolve()
		{
			Dispose(false);
		}

		/// <summary>
		/// isDisposed makes repeated calls do nothing. The finalizer path passes false and touches
		/// no managed fields.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (isDisposed)
				return;

			if (disposing)
			{
				if (_graphResources != null)
				{
					_graphResources.Dispose();
					_graphResources = null;
				}

				if (GraphHost != null)
				{
					GraphHost.Dispose();
					GraphHost = null;
				}
			}

			isDisposed = true;
		}

		void _viewModel_OnResultSaved(object sender, EventArgs e)
		{
			this.Close();
		}

		void _viewModel_OnTracesUpdated(object sender, EventArgs e)
		{
			_graphResources.UpdateGraph();
		}

		/// <summary>
		/// Runs on every close, including after saving or cancelling, so the size and location are
		/// always stored.
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			WindowSettings.SaveWindowSizeAndLocation(this);
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
