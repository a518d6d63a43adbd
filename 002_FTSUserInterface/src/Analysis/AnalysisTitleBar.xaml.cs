/*
 * Title bar shown above each analysis. It displays a title, an optional trace letter and an
 * optional warning, and turns button commands into events that the hosting control subscribes to.
 * Callers on any thread update it through UpdateTitle and UpdateTraceInformation, which re-post
 * themselves to the UI thread. TitleToolTip and the trace label's visibility are computed from
 * dependency properties and the TraceLabelFits flag, so their changes are raised by hand through
 * PropertyChanged. While a warning shows and the bar narrows, the title and trace label are
 * collapsed until the bar widens again.
 */
namespace FTSUserInterface.Analysis {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Runtime.CompilerServices;
	using System.Security;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using RalleLin.Threading;

	/// <summary>
	/// Interaction logic for AnalysisTitleBar.xaml
	/// </summary>
	public partial class AnalysisTitleBar : UserControl, IAnalysisTitleBar, INotifyPropertyChanged {
		/// <summary>
		/// Tracks which icon the toggle button shows; it starts true, so a first
		/// SetExpandIcon(true) changes nothing.
		/// </summary>
		bool _showExpandIcon;
		/// <summary>
		/// Each event starts with an empty handler, so it can be raised without a null check.
		/// </summary>
		public event EventHandler UserClickedClose = delegate { };
		public event EventHandler UserClickedExpand = delegate { };
		public event EventHandler UserClickedStartTimeSeries = delegate { };
		public event EventHandler UserClickedSettingsButton = delegate { };

		public AnalysisTitleBar() {
			InitializeComponent();
			_showExpandIcon = true;
			TraceLetter.DataContext = TraceLetter;
			DataContext = this;
			TraceLabelFits = true;
			this.SizeChanged += AnalysisTitleBar_SizeChanged;
		}

		/// <summary>
		/// Each read builds a fresh RelayCommand around the matching handler.
		/// </summary>
		public ICommand CloseView {
			get { return new RelayCommand(UserClickedOnCloseButton); }
		}

		public ICommand StartTimeSeries {
			get { return new RelayCommand(UserClickedOnStartTimeSeriesButton); }
		}

		public ICommand SetupAnalysis {
			get { return new RelayCommand(UserClickedOnSetupAnalysis); }
		}

		public ICommand MoveViewToWindow {
			get { return new RelayCommand(ToggleFloatingView); }
		}

		public void UpdateTitle(string title) {
			UpdateTitle(title, string.Empty);
		}

		/// <summary>
		/// Off the UI thread the call is queued and returns at once, so the new title appears later
		/// rather than when this returns.
		/// </summary>
		public void UpdateTitle(string title, string warning) {
			if (!ThreadUtils.IsUiThread) {
				Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
					UpdateTitle(title, warning);
				}));
				return;
			}
			Title = title;
			Warning = warning;
		}

		public void UpdateTraceInformation(string letter, Visibility visibility, Color color, bool shown) {
			if (!ThreadUtils.IsUiThread) {
				Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
					UpdateTraceInformation(letter, visibility, color, shown);
				}));
				return;
			}
			TraceLabelVisibility = visibility;
			TraceLetter.TraceIsShown = shown;
			TraceLetter.Letter = letter;
			// Sent after the letter is set, so tooltip readers see the new letter.
			NotifyPropertyChanged("TitleToolTip");
			TraceLetter.TraceLabelColor = color;
		}

		/// <summary>
		/// Swaps icon and tooltip only on a real change; true shows the expand icon, false the
		/// restore icon.
		/// </summary>
		public void SetExpandIcon(bool expand) {
			if (expand != _showExpandIcon) {
				if (expand) {
					ToggleStateButton.Content = this.FindResource("ExpandIcon");
          ToggleStateButton.ToolTip = this.FindResource("ExpandToolTip");
				} else {
					ToggleStateButton.Content = this.FindResource("RestoreIcon");
          ToggleStateButton.ToolTip = this.FindResource("RestoreToolTip");
        }
				_showExpandIcon = expand;
			}
		}

		public bool ShowExpandIcon {
			get { return _showExpandIcon; }
		}

		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register("Title", typeof(string), typeof(AnalysisTitleBar),
				new PropertyMetadata("Title"));

		public string Title {
			get { return (string)GetValue(TitleProperty); }
			// Only assignments through this setter notify TitleToolTip; a binding or a direct
			// SetValue on TitleProperty does not.
			set {
				SetValue(TitleProperty, value);
				NotifyPropertyChanged("TitleToolTip");
			}
		}

		public string Letter { get { return TraceLetter.Letter; } }


		/// <summary>
		/// Reads the stored visibility rather than TraceLabelVisibility, so the letter stays in the
		/// tooltip while the label is collapsed for lack of space. Example: title Power, letter B
		/// and a visible label give Power B.
		/// </summary>
		public string TitleToolTip {
			get {
				if ((Visibility)GetValue(TraceLabelVisibilityProperty) == Visibility.Visible) {
					return Title + " " + TraceLetter.Letter;
				}
				return Title;
			}
		}

		public static readonly DependencyProperty TraceLabelVisibilityProperty =
			DependencyProperty.Register("TraceLabelVisibility", typeof(Visibility), typeof(AnalysisTitleBar),
				new PropertyMetadata(Visibility.Visible));

		public Visibility TraceLabelVisibility {
			// Reports Collapsed while the label does not fit, whatever value is stored, so every
			// change of TraceLabelFits has to be announced manually.
			get { return TraceLabelFits ? (Visibility)GetValue(TraceLabelVisibilityProperty) : Visibility.Collapsed; }
			set {
				SetValue(TraceLabelVisibilityProperty, value);
				NotifyPropertyChanged("TitleToolTip");
			}
		}

		/// <summary>
		/// Cleared only when a warning pushes the title out; set again when the warning clears or
		/// the bar widens.
		/// </summary>
		bool TraceLabelFits { get; set; }

		public static readonly DependencyProperty ShowCloseButtonProperty =
			DependencyProperty.Register("ShowCloseButton", typeof(Visibility), typeof(AnalysisTitleBar),
				new PropertyMetadata(Visibility.Visible));
		
		public Visibility ShowCloseButton {
			get { return (Visibility)GetValue(ShowCloseButtonProperty); }
			set { SetValue(ShowCloseButtonProperty, value); }
		}

	  void UserClickedOnCloseButton() {
		  UserClickedClose(this, EventArgs.Empty);
	  }

	  public static readonly DependencyProperty ShowTimeSeriesButtonProperty =
			DependencyProperty.Register("ShowTimeSeriesButton", typeof(Visibility), typeof(AnalysisTitleBar),
				new PropertyMetadata(Visibility.Visible));
		
		public Visibility ShowTimeSeriesButton {
			get { return (Visibility)GetValue(ShowTimeSeriesButtonProperty); }
			set { SetValue(ShowTimeSeriesButtonProperty, value); }
		}
		
	  void UserClickedOnStartTimeSeriesButton() {
		  UserClickedStartTimeSeries(this, EventArgs.Empty);
	  }
	  
	  /// <summary>
	  /// Unlike the other buttons, the settings button starts collapsed.
	  /// </summary>
	  public static readonly DependencyProperty ShowSettingsButtonProperty =
			DependencyProperty.Register("ShowSettingsButton", typeof(Visibility), typeof(AnalysisTitleBar),
				new PropertyMetadata(Visibility.Collapsed));
		
		public Visibility ShowSettingsButton {
			get { return (Visibility)GetValue(ShowSettingsButtonProperty); }
			set { SetValue(ShowSettingsButtonProperty, value); }
		}
				
		void UserClickedOnSetupAnalysis() {
      UserClickedSettingsButton(this, EventArgs.Empty);
    }

    public static readonly DependencyProperty WarningProperty =
			DependencyProperty.Register("Warning", typeof(string), typeof(AnalysisTitleBar),
        new PropertyMetadata(string.Empty, OnWarningChanged));
		
	  public string Warning {
		  get { return (string)GetValue(WarningProperty); }
		  set { SetValue(WarningProperty, value); }
	  }

	  /// <summary>
	  /// An empty or whitespace warning hides the warning label, which keeps its layout space, and
	  /// restores the title and trace label. A non-empty warning is only shown; whether the title
	  /// collapses is decided on the next resize.
	  /// </summary>
	  static void OnWarningChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
		  AnalysisTitleBar titleBar = source as AnalysisTitleBar;
		  if(string.IsNullOrWhiteSpace(titleBar.Warning)) {
			  titleBar.WarningVisibility = Visibility.Hidden;
			  titleBar.TitleLabel.Visibility = Visibility.Visible;
			  titleBar.TraceLabelFits = true;
			  titleBar.NotifyPropertyChanged("TraceLabelVisibility");
			}
		  else {
			  titleBar.WarningVisibility = Visibility.Visible;
			}
	  }

	  public static readonly DependencyProperty WarningVisibilityProperty =
			DependencyProperty.Register("WarningVisibility", typeof(Visibility), typeof(AnalysisTitleBar),
				new PropertyMetadata(Visibility.Hidden));
		
		public Visibility WarningVisibility {
			get { return (Visibility)GetValue(WarningVisibilityProperty); }
			set { SetValue(WarningVisibilityProperty, value); }
		}

	  void ToggleFloatingView() {
		  UserClickedExpand(this, EventArgs.Empty);
	  }

	  public event PropertyChangedEventHandler PropertyChanged;

	  protected void NotifyPropertyChanged(string propertyName) {
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Acts only on width changes while a warning is visible. Narrowing collapses the title and
		/// trace label once the warning label is no longer fully visible. Any widening restores
		/// both, and a later narrowing checks again. Example: shrinking from 300 to 200 with the
		/// warning cut off collapses the title.
		/// </summary>
		void AnalysisTitleBar_SizeChanged(object sender, SizeChangedEventArgs e) {
			if (e.WidthChanged && WarningVisibility == Visibility.Visible) {
				if (e.NewSize.Width < e.PreviousSize.Width) {
					if (!WPFUtil.IsEntireElementVisibleToUser(WarningLabel, this)) {
						TitleLabel.Visibility = Visibility.Collapsed;
						TraceLabelFits = false;
						NotifyPropertyChanged("TraceLabelVisibility");
					}
				}
				else {
					TitleLabel.Visibility = Visibility.Visible;
					TraceLabelFits = true;
					NotifyPropertyChanged("TraceLabelVisibility");
				}
			}
		}
	}
}
