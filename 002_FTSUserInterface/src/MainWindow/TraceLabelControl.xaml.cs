/*
 * WPF control for a trace label that can also be placed in Windows Forms through a lazily created
 * ElementHost. SetData builds a TraceLabelControlViewModel for one trace index in one display view
 * and binds it as DataContext. UpdateDisplay and the tooltip then read from that view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using RalleLin;
using RalleLin.Data;
using RalleLin.UserInterface;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.Forms.MessageBox;
using Point = System.Drawing.Point;
using Trace = RalleLin.Data.Trace;

namespace FTSUserInterface.MainWindow
{
	public partial class TraceLabelControl : UserControl, ITraceLabelControl, IWinFormsCompatibleView
	{
		public double SetWidth
		{
			get;
			set;
		}

		public double PreferredWidth
		{
			get;
			set;
		}

		public TraceLabelControl(IUserInterface ui, IDeviceManager devices)
		{
			InitializeComponent();
			_userInterface = ui;
			_deviceManager = devices;
		}

		public System.Windows.Forms.Control WindowsFormsComponent
		{
			get
			{
				// The host is created once and reused, since a WPF element can have only one
				// parent at a time.
				if (_host == null)
				{
					_host = new ElementHost
					{
						Child = this
					};
				}
				return _host;
			}
		}

		public FrameworkElement WPFComponent
		{
			get
			{
				return this;
			}
		}

		public TraceLabelControlViewModel Controller
		{
			get
			{
				return _viewModel;
			}
		}

		public string ToolTipForControl
		{
			get
			{
				return _viewModel.ToolTipString;
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public void Close()
		{
			throw new NotImplementedException();
		}

		public void SetData(IDataCollection data, UInt32 index, DisplayView view)
		{
			// The outgoing view model's trace collection is set to null before a new view model
			// replaces it.
			if (_viewModel != null)
			{
				_viewModel.TraceCollection = null;
			}
			var traces = data.GetTracesInView(view);
			_viewModel = new TraceLabelControlViewModel(this, traces, view, index);
			_viewModel.DeviceManager = _deviceManager;
			// The as cast leaves FileIOInterface null when the user interface does not implement
			// ITraceFileIOInterface.
			_viewModel.FileIOInterface = _userInterface as ITraceFileIOInterface;
			DataContext = _viewModel;
		}

		public void ShowInfoWindow()
		{
			throw new NotImplementedException();
		}

		public void ShowCustomUpdateDialog()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Like the ToolTipForControl getter, this needs SetData to have run first; until then
		/// _viewModel is null and the call throws NullReferenceException.
		/// </summary>
		public void UpdateDisplay()
		{
			_viewModel.Update();
		}

		public void SetToCustomAverage(bool fixWhenAverageIsComplete)
		{
			throw new NotImplementedException();
		}

		public void SetToCustomAverage()
		{
			throw new NotImplementedException();
		}

		public void ShowTraceMenu()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Each event starts with an empty delegate, so raising it needs no null check even when
		/// nothing is subscribed.
		/// </summary>
		public event EventHandler<TraceChangeEventArgs> TraceChange = delegate { };
		public event EventHandler<TraceChangeEventArgs> OnDragBegin = delegate { };
		public event EventHandler<TraceChangeEventArgs> OnTraceAxisChange = delegate { };
		public event EventHandler<TraceChangeEventArgs> OnTraceVisibilityChange = delegate { };
		public event EventHandler<TraceChangeEventArgs> OnRequestClearTrace = delegate { };
		public event EventHandler<TraceChangeEventArgs> OnTraceUpdateOptionChange = delegate { };
		public event EventHandler<TraceUpdateEventArgs> OnChangeActiveTrace = delegate { };
		public event EventHandler<TraceBooleanEventArgs> OnRemoveTrace = delegate { };
		public event EventHandler<TraceChangeEventArgs> OnTracePropertyChanged = delegate { };
		private TraceLabelControlViewModel _viewModel;
		private IUserInterface _userInterface;
		private IDeviceManager _deviceManager;
		private ElementHost _host;
	}
}
