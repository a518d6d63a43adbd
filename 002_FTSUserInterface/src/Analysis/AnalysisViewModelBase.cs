using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Drawing;

using RalleLin;
using RalleLin.Analysis;


namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Base class for analysis view models.
    /// </summary>
    /// <remarks>
    /// This provides the common behaviour implemented for the analysis framework
    /// </remarks>
    internal abstract class AnalysisViewModelBase : Dialogs.NotifyPropertyChangeBase, IAttachableAnalysisView
    {
        #region Data

        /// <summary>
        /// Backing field for the <see cref="View"/> property.
        /// </summary>
        IDisplayedAnalysisControl _view;

        /// <summary>
        /// Backing field for the <see cref="TitleBar"/> property.
        /// </summary>
        IAnalysisTitleBar _titleBar;

        /// <summary>
        /// True when the constructor allowed the setup panel and attached the settings handler.
        /// </summary>
        bool _allowSetupPanel;

        /// <summary>
        /// Default is BelowGraph, set in the constructor; subclasses may overwrite it after the
        /// base constructor runs.
        /// </summary>
        ViewDefaultPosition defaultAnalysisWindowPosition;
        /// <summary>
        /// Size used when a floating analysis window is printed into a screenshot; the constructor
        /// sets 800 by 400.
        /// </summary>
        double floatingWindowPrintScreenWidth;
        double floatingWindowPrintScreenHeight;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new instance of the class <see cref="AnalysisViewModelBase"/>
        /// </summary>
        /// <param name="titleBar">The title bar the view uses.</param>
        /// <remarks>
        /// The <see cref="IAnalysisTitleBar"/> is used to attach the analysis view to 
        /// a view on form1.  Because the <see cref="AnalysisViewModelBase"/>
        /// should handle the events sent by the <paramref name="titleBar"/> control,
        /// it subscribes to the time series and settings button events when they are allowed.
        /// </remarks>
        protected AnalysisViewModelBase(IAnalysisTitleBar titleBar,
            bool allowTimeSeriesTracking,
            bool allowSetupPanel)
        {
            // Declare titleBar and bind to buttons
            if (titleBar == null)
                throw new ArgumentNullException("titleBar",
                    "The title bar must not be null when creating a new analysis view.");

            _titleBar = titleBar;
            // The trace label is always shown, whatever buttons are allowed.
            _titleBar.TraceLabelVisibility = Visibility.Visible;

            // The handler is attached only when tracking is allowed, so a hidden button never
            // raises a start request.
            if (allowTimeSeriesTracking)
            {
                _titleBar.ShowTimeSeriesButton = Visibility.Visible;
                _titleBar.UserClickedStartTimeSeries +=
                    new EventHandler(_titleBar_UserClickedStartTimeSeries);
            }
            else
            {
                _titleBar.ShowTimeSeriesButton = Visibility.Collapsed;
            }
            // Settings clicks reach ShowSettings only when the setup panel is allowed; otherwise
            // the button is collapsed and no handler is attached.
            _allowSetupPanel = allowSetupPanel;
            if (allowSetupPanel)
            {
                _titleBar.ShowSettingsButton = Visibility.Visible;
                _titleBar.UserClickedSettingsButton +=
                    new EventHandler(_titleBar_UserClickedSettingsButton);
            }
            else
            {
                _titleBar.ShowSettingsButton = Visibility.Collapsed;
            }

            DefaultAnalysisWindowPosition = ViewDefaultPosition.BelowGraph;
            FloatingWindowPrintScreenWidth = 800;
            FloatingWindowPrintScreenHeight = 400;
        }

        #endregion

        #region IAnalysisView Members

        /// <summary>
        /// Occurs when the analysis view is quitting.
        /// </summary>
        public event EventHandler<AnalysisEventArgs> OnQuit =
            (a, b) => { };

        /// <summary>
        /// Occurs when analysis has been completed, before PerformAnalysis returns control to you.
        /// </summary>
        public event EventHandler<AnalysisEventArgs> OnUpdate =
            (a, b) => { };

        /// <summary>
        /// Every event starts with an empty handler so it can be raised without a null check even
        /// when nobody subscribed.
        /// </summary>
        public event EventHandler<AnalysisEventArgs> OnStartLongTermAnalysis =
            (a, b) => { };

        public event EventHandler<AnalysisViewEventArgs> OnAutoSetup =
            (a, b) => { };

        public event EventHandler<AnalysisEventArgs> OnRequestToForm1 =
            (a, b) => { };

        /// <summary>
        /// Gets or sets the <see cref="IAnalysisResult"/> being visualised by the analysis.
        /// </summary>
        /// <remarks>
        /// The <see cref="IAnalysisResult"/> stores any information that is needed
        /// to replicate a particular analysis at another time. A new value may be
        /// supplied be changing this property.
        /// </remarks>
        public abstract IAnalysisResult Result { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="IAnalysisOptions"/> being visualised by the analysis.
        /// </summary>
        /// <remarks>
        /// The <see cref="IAnalysisOptions"/> stores any information that is needed
        /// in order to require a new analysis result. A new value may be
        /// supplied be changing this property.
        /// </remarks>
        public abstract IAnalysisOptions Options { get; set; }

        /// <summary>
        /// Updates the result, plotting the new information.
        /// </summary>
        public abstract void UpdateResult();

        /// <summary>
        /// Updates the result with the information from a specific channel.
        /// </summary>
        /// <param name="channelIndex"></param>
        public abstract void UpdateResultWithChannel(int channelIndex);

        /// <summary>
        /// Updates the options for the current result.
        /// </summary>
        public abstract void UpdateOptions();

        #endregion

        #region IAnalysisFunctionView members

        /// <summary>
        /// Gets or sets the dispatcher for the thread in which this object was created.
        /// </summary>
        public Dispatcher ThreadDispatcher { get; set; }

        #endregion

        #region TitleBar related functions

        /// <summary>
        /// Informs the view module that the application wants to quit.
        /// Calls <see cref="ExecuteBeforeQuitting"/> before firing the <see cref="OnQuit"/> event
        /// </summary>
        public void Quit()
        {
            // The hook runs before OnQuit so subclasses can save state while subscribers still
            // hold the view.
            ExecuteBeforeQuitting();
            OnQuit(this, new AnalysisEventArgs());
        }

        /// <summary>
        /// Informs the view module that the analysis must close without 
        /// calling <see cref="ExecuteBeforeQuitting"/>.
        /// </summary>
        public void CloseTheView()
        {
            // Throws if View was never assigned. The view's own OnQuit may follow and call Quit
            // through the View handler.
            View.Close();
        }

        /// <summary>
        /// Called from Quit.  Override this function to implement behaviour prior to closure.
        /// </summary>
        public virtual void ExecuteBeforeQuitting() { }

        /// <summary>
        /// Used as a method for the AnalysisViewModelBase class to send
        /// request of any type to Form1.cs 
        /// </summary>
        public void RequestToForm1(AnalysisEventArgs sentEvent)
        {
            OnRequestToForm1(this, sentEvent);
        }

        /// <summary>
        /// Gets or sets the view which contains the analysis title bar.
        /// </summary>
        /// <remarks>
        /// The view class encapsulates the visualisation of the analysis.  The analysis manager
        /// passes a new <see cref="IDisplayedAnalysisControl"/> to the analysis module, which is managed
        /// by class.
        /// </remarks>
        public IDisplayedAnalysisControl View
        {
            get { return _view; }
            set
            {
                // Detach from the old view first so a replaced view can no longer trigger Quit on
                // this model.
                if (_view != null)
                {
                    _view.OnQuit -= new EventHandler(_view_OnQuit);
                }

                _view = value;

                if (_view != null)
                {
                    _view.OnQuit += new EventHandler(_view_OnQuit);
                }
            }
        }

        /// <summary>
        /// A quit from the view goes through Quit, so ExecuteBeforeQuitting and OnQuit both run.
        /// </summary>
        void _view_OnQuit(object sender, EventArgs e)
        {
            Quit();
        }

        #endregion

        #region Virtual functions

        /// <summary>
        /// Called immediately after the <see cref="View"/>'s DataContext
        /// has been set to the instance of <see cref="AnalysisViewModelBase"/>.
        /// </summary>
        /// <remarks>
        /// You may implement this method to perform actions that the <see cref="View"/>
        /// should take before being presented by the UI.
        /// </remarks>
        public virtual void OnNewAnalysisStarted() { }
        #endregion

        #region Event handling

        /// <summary>
        /// Gets or sets the title bar of the analysis.
        /// </summary>
        protected IAnalysisTitleBar TitleBar
        {
            get { return _titleBar; }
            set
            {
                // The time series handler is moved to the new title bar; the settings button
                // handler is moved too when the setup panel was allowed.
                if (_titleBar != null)
                {
                    _titleBar.UserClickedStartTimeSeries -= new EventHandler(_titleBar_UserClickedStartTimeSeries);
                    if (_allowSetupPanel)
                        _titleBar.UserClickedSettingsButton -= new EventHandler(_titleBar_UserClickedSettingsButton);
                }

                _titleBar = value;

                if (_titleBar != null)
                {
                    // This subscribes even when time series tracking was not allowed in the
                    // constructor.
                    _titleBar.UserClickedStartTimeSeries += new EventHandler(_titleBar_UserClickedStartTimeSeries);
                    if (_allowSetupPanel)
                        _titleBar.UserClickedSettingsButton += new EventHandler(_titleBar_UserClickedSettingsButton);
                }
            }
        }

        void _titleBar_UserClickedStartTimeSeries(object sender, EventArgs e)
        {
            OnStartLongTermAnalysis(this, new AnalysisEventArgs());
        }

        void _titleBar_UserClickedSettingsButton(object sender, EventArgs e)
        {
            ShowSettings();
        }

        protected virtual void DoRunAutoSetup(object sender, EventArgs e)
        {
            // A null display range is passed, meaning no specific range is requested.
            FireAutoSetup(new AnalysisViewEventArgs(default(DisplayRange?)));
        }

        protected void FireAutoSetup(AnalysisViewEventArgs args)
        {
            OnAutoSetup(this, args);
        }

        protected virtual void ShowSettings()
        {
            // the base does nothing at all
        }


        /// <summary>
        /// Modifies a bool setting and returns true if the setting has been changed
        /// </summary>
        /// <param name="parameterName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        protected bool SetBooleanSetting(string parameterName, bool value)
        {
            // With no options there is nothing to record, so the call reports no change.
            if (Options == null)
            {
                return false;
            }

            // A missing parameter is added and always counts as a change.
            if (!(Options.Parameters.ContainsKey(parameterName)))
            {
                Options.UpdateParameter(parameterName, value, false);
                return true;
            }

            // The default is the opposite of value, so an unreadable stored value counts as
            // changed.
            bool oldValue = Options.GetBooleanValue(parameterName, !value);
            Options.UpdateParameter(parameterName, value, false);
            return (oldValue != value);
        }

        #endregion

        #region IPrintableUserControl Members

        public void PrintDisplay(System.Drawing.Graphics g, uint plotWidth, uint plotHeight, ScreenShotOptions screenshotOptions)
        {
            // Heights of 20 or less are skipped and nothing is drawn.
            if (View.AnalysisDisplayContents is IPrintableUserControl myControl && plotHeight > 20)
            {
                myControl.PrintDisplay(g, plotWidth, plotHeight, screenshotOptions);
            }
        }

        public System.Drawing.Point GetPosition(System.Drawing.Point point, System.Drawing.Size size)
        {

            if (View.AnalysisDisplayContents is IPrintableUserControl myControl)
            {
                return myControl.GetPosition(point, size);
            }

            // Point.Empty (0,0) is returned when the contents cannot be printed.
            return System.Drawing.Point.Empty;
        }

        public string AnalysisLetter
        {
            get { return TitleBar.Letter; }
        }

        public ViewDefaultPosition DefaultAnalysisWindowPosition
        {
            get { return defaultAnalysisWindowPosition; }
            set { defaultAnalysisWindowPosition = value; }
        }

        public bool AnalysisIsFloatingWindow
        {
            // A view without the expand icon counts as floating.
            get { return _titleBar.ShowExpandIcon == false; }
        }

        public double FloatingWindowPrintScreenWidth
        {
            get { return floatingWindowPrintScreenWidth; }
            set { floatingWindowPrintScreenWidth = value; }
        }

        public double FloatingWindowPrintScreenHeight
        {
            get { return floatingWindowPrintScreenHeight; }
            set { floatingWindowPrintScreenHeight = value; }
        }

        // These two functions allow you to reserve space on the top and bottom of the screenshot for other information
        private static int _screenshotTitleHeight = 80;
        /// <summary>
        /// The reserved heights are static, so all analyses share 80 pixels for the title and 50
        /// for the threshold range.
        /// </summary>
        public int ScreenshotTitleHeight { get { return _screenshotTitleHeight; } }

        private static int _screenshotThresholdRangeHeight = 50;
        public int ScreenshotThresholdRangeHeight { get { return _screenshotThresholdRangeHeight; } }

        /// <summary>
        /// Zero unless a subclass overrides it.
        /// </summary>
        public virtual int NumberOfAvailableChannels { get; }

        #endregion
    }
}
