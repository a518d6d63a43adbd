/*
 * Hosts one analysis result view inside a title-bar frame that can sit docked in an analysis area
 * or float in its own window. ToggleExpand moves the control between the two. Floating removes it
 * from AnalysisArea and builds a FloatingAnalysisWindow around it; docking closes that window and
 * adds the control back. The floating size and position live in static fields, so any instance
 * reopens at the last remembered size and place. Close requests from the title bar or the floating
 * window are forwarded through OnQuit.
 */
namespace FTSUserInterface.Analysis {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using FTSUserInterface.MainWindow;

	public partial class AnalysisControl : UserControl, IDisplayedAnalysisControl, IWindowFormsCompatibleView {
		/// <summary>
		/// At most one settings window per control; non-null only while it is open.
		/// </summary>
		FloatingAnalysisWindow _settingsWindow;
		IWindowFormsCompatibleView _resultView;
		public event EventHandler OnQuit = delegate { };
		/// <summary>
		/// Non-null exactly while the control is floating; ToggleExpand uses this to pick the
		/// direction.
		/// </summary>
		FloatingAnalysisWindow _window;
		/// <summary>
		/// Static, so shared by all instances: updated on every resize of any floating window, and
		/// used only when both dimensions are positive.
		/// </summary>
		static Size _windowSize;
		/// <summary>
		/// Also static; saved only when CloseWindow closes a floating window.
		/// </summary>
		static Point _windowLocation;

		public AnalysisControl() {
			InitializeComponent();
			this.SizeChanged += AnalysisControl_SizeChanged;
			this.DataContext = this;
      TitleBar.UserClickedExpand += TitleBar_UserClickedExpand;
			// A close click on the title bar takes the same path as quitting the floating window,
			// raising OnQuit with the title bar as sender.
			TitleBar.UserClickedClose += _window_OnQuit;
		}

		/// <summary>
		/// Views of these types get a floating-window name made of the title alone; all others get
		/// the trace letter appended.
		/// </summary>
		Type[] analysisWindowsWithoutTheTraceLetterInName = { typeof(DetectorSignalAnalysisView), typeof(FreeSpaceDetectorSignalAnalysisView) };

		public FrameworkElement WPFComponent {
			get { return this; }
		}

		public FTSUserInterface.MainWindow.IAnalysisArea AnalysisArea { get; set; }

		/// <summary>
		/// Setting a view adds its WPF component to the content panel; setting null clears the
		/// panel.
		/// </summary>
		public IWindowFormsCompatibleView AnalysisDisplayContents {
			get {
				return _resultView;
			}
			set {
				_resultView = value;
				if (_resultView != null) {
					AnalysisContents.Children.Add((UIElement)(_resultView.WPFComponent));
				}
				else {
					AnalysisContents.Children.Clear();
				}
			}			
		}	

		public void Close() {
			CloseWindow();
			OnQuit(this, EventArgs.Empty);
		}

		/// <summary>
		/// Toggles, so calling it on a control that is already floating docks it back.
		/// </summary>
		public void Show() {
			ToggleExpand();
		}

		/// <summary>
		/// While a settings window is open, further calls do nothing, even with another view or
		/// title.
		/// </summary>
		public void ShowSettingsWindow(IAnalysisSettingsView view, string windowTitle) {
			if (_settingsWindow == null) {
				_settingsWindow = new FloatingAnalysisWindow(view as UserControl);
				_settingsWindow.WindowStyle = WindowStyle.ToolWindow;
				_settingsWindow.Title = windowTitle;
				_settingsWindow.SizeToContent = SizeToContent.WidthAndHeight;
				_settingsWindow.OnQuit += _settingsWindow_OnQuit;
				SingletonResources.SetMainWindowAsOwner(_settingsWindow);
				_settingsWindow.Show();
			}
		}

		/// <summary>
		/// Unhooks before closing so a later OnQuit from that window no longer reaches this
		/// control; clearing the field lets the next ShowSettingsWindow open a new one.
		/// </summary>
		void _settingsWindow_OnQuit(object sender, EventArgs e) {
			_settingsWindow.OnQuit -= _settingsWindow_OnQuit;
			_settingsWindow.CloseWindow();
			_settingsWindow = null;
			TitleBar.PropertyChanged -= TitleBar_PropertyChanged;
		}

    void TitleBar_UserClickedExpand(object sender, EventArgs e) {
    	ToggleExpand();
    }

		/// <summary>
		/// OnQuit is unhooked before closing, so docking does not raise this control's OnQuit.
		/// </summary>
		void CloseWindow() {
			if (_window != null) {
				_windowLocation = new Point(_window.Left, _window.Top);
				_window.OnQuit -= _window_OnQuit;
				_window.CloseWindow();
				_window = null;
			}
		}

    /// <summary>
    /// AnalysisDisplayContents must be set first, because both the minimum size and the window name
    /// read the result view. Example: after an earlier window was resized to 600 by 400, the new
    /// one opens at 600 by 400 at the saved position.
    /// </summary>
    void CreateWindow() {
      if (_windowSize.Height > 0 && _windowSize.Width > 0) {
        _window = new FloatingAnalysisWindow(this, _windowSize, _windowLocation);
        _window.SetMinWidthAndHeight(CheckMinWidthAndHeight());
      }
      else {
        _window = new FloatingAnalysisWindow(this);
        _window.SetMinWidthAndHeight(CheckMinWidthAndHeight());
      }
		  SetAnalysisNameFromTitle();
      // The title bar reports both title and trace-letter changes as TitleToolTip, which keeps the
      // window name current.
      TitleBar.PropertyChanged += TitleBar_PropertyChanged;
      _window.OnQuit += _window_OnQuit;
	  _window.SizeChanged += _window_SizeChanged;
		_window.ShowActivated = false;
      SingletonResources.InitializeAnalysisWindow(_window);
      _window.Show();
    }

    void TitleBar_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      if (e.PropertyName.Equals("TitleToolTip") && _window != null) {
        SetAnalysisNameFromTitle();
      }
    }

	  void SetAnalysisNameFromTitle() {
	  	// Example: title Power with trace letter A names the window PowerA, with no separator.
	  	if (analysisWindowsWithoutTheTraceLetterInName.Contains(_resultView.GetType())) {
			_window.AnalysisName = TitleBar.Title;
      } else {
			_window.AnalysisName = TitleBar.Title + TitleBar.TraceLetter.Letter;
      }
    }

    void _window_SizeChanged(object sender, SizeChangedEventArgs e) {
	  _windowSize = new Size(_window.ActualWidth, _window.ActualHeight);
    }

    void _window_OnQuit(object sender, EventArgs e) {
      OnQuit(sender, e);
    }

	/// <summary>
	/// Floating leaves the analysis area, hides the close button and shows the restore icon before
	/// opening the window; docking reverses each step.
	/// </summary>
	void ToggleExpand() {
		if (_window == null) {
			if (AnalysisArea != null) {
				AnalysisArea.Remove(this);
			}				
			TitleBar.ShowCloseButton = Visibility.Collapsed;
			TitleBar.SetExpandIcon(false);
			CreateWindow();
		}
		else {
			CloseWindow();
			TitleBar.ShowCloseButton = Visibility.Visible;
			TitleBar.SetExpandIcon(true);
			if (AnalysisArea != null) {
				AnalysisArea.Add(this);
			}
		}
	}

    /// <summary>
    /// Adds fixed amounts to the minimum height for two view types and leaves other views' minimums
    /// unchanged. Example: a StatisticsView with MinWidth 300 and MinHeight 200 gives 300 by 380.
    /// </summary>
    Size CheckMinWidthAndHeight() {
      double up = 0, right = 0;
      if (_resultView.GetType().Equals(typeof(ColorAnalysisView))) {
	  	var resultView = _resultView as ColorAnalysisView;
        if (!Double.IsNaN(resultView.MinWidth) || !Double.IsInfinity(resultView.MinWidth)) {
          right = resultView.MinWidth;
        }
        if (!Double.IsNaN(resultView.MinHeight) || !Double.IsInfinity(resultView.MinHeight)) {
          up = resultView.MinHeight + 77;
        }
      }
      else if (_resultView.GetType().Equals(typeof(StatisticsView))) {
		var resultView = _resultView as StatisticsView;
		if (!Double.IsNaN(resultView.MinWidth) || !Double.IsInfinity(resultView.MinWidth)) {
          right = resultView.MinWidth;
        }
        if (!Double.IsNaN(resultView.MinHeight) || !Double.IsInfinity(resultView.MinHeight)) {
          up = resultView.MinHeight + 180;
        }
      }
      else {
        var resultView = _resultView.WPFComponent;
        if (!Double.IsNaN(resultView.MinWidth) || !Double.IsInfinity(resultView.MinWidth)) {
          right = resultView.MinWidth;
        }
        if (!Double.IsNaN(resultView.MinHeight) || !Double.IsInfinity(resultView.MinHeight)) {
          up = resultView.MinHeight;
        }
      }
      return new Size(right, up);
    }


	public static readonly DependencyProperty VisibilityOfTitleBarProperty =
		DependencyProperty.Register("VisibilityOfTitleBar", typeof(Visibility), typeof(AnalysisControl),
			new PropertyMetadata(Visibility.Visible));

	public Visibility VisibilityOfTitleBar {
		get { return (Visibility)GetValue(VisibilityOfTitleBarProperty); }
		set { SetValue(VisibilityOfTitleBarProperty, value); }
	}

	/// <summary>
	/// Example: with a title bar 25 high, the bar collapses once the control is under 100 high and
	/// returns at 100 or more.
	/// </summary>
	void AnalysisControl_SizeChanged(object sender, SizeChangedEventArgs e) {

		if (e.HeightChanged) {
			if (ActualHeight < 4 * TitleBar.Height) {
				SetToolbarVisibility(Visibility.Collapsed);
			}
			else {
				SetToolbarVisibility(Visibility.Visible);
			}
		}
	}

	void SetToolbarVisibility(Visibility value) {
		if (VisibilityOfTitleBar != value) {
			VisibilityOfTitleBar = value;
		}
	}

  }
}
