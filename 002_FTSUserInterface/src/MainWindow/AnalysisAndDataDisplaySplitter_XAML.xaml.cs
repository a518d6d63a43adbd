  namespace FTSUserInterface.MainWindow
  {
      using System;
      using System.Windows.Forms.Integration;
      using System.Windows.Controls;
      using System.Linq;
      using System.Windows;
  using System.Windows.Forms;
  using FTSUserInterface.Analysis;
  using System.ComponentModel;
  
      public partial class AnalysisAndDataDisplaySplitter : IDisplaySplitter, IWindowFormsCompatibleView, INotifyPropertyChanged, IDisposable
      {
  		#region DISPOSE_SIGNATURE
  		private bool _isDisposed;
  		public void Dispose()
          {
              Dispose(true);
              GC.SuppressFinalize(this);
          }
          ~AnalysisAndDataDisplaySplitter()
          {
              Dispose(false);
          }
          protected virtual void Dispose(bool disposing)
          {
              if (_isDisposed)
                  return;
              if (disposing)
              {
                  if (null != _host)
                  {
                      // Child is cleared before the host is disposed, so the host no longer refers
                      // to this control when it is released.
                      _host.Child = null;
                      _host.Dispose();
                      _host = null;
                  }
              }
              _isDisposed = true;
          }
  		#endregion
  
      #region CONSTRUCTOR
          /// <summary>
          /// Default constructor for the GUI display split surface.
          /// </summary>
          public AnalysisAndDataDisplaySplitter()
          {
              InitializeComponent();
              // Fraction of the total height given to the data display area; the analysis area
              // gets the rest. For example, 0.65 at an ActualHeight of 400 leaves 140 px for
              // analysis.
              _displayAreaFraction = 0.65;
              _isDisposed = false;
              DataContext = this;
              AnalysisDisplayArea.SizeChanged += AnalysisDisplayArea_SizeChanged;
              AnalysisDisplayArea.PropertyChanged += AnalysisDisplayArea_PropertyChanged;
              // Both areas share one size handler because a resize of either one changes the
              // computed analysis height and the splitter visibility.
              DataDisplayArea.SizeChanged += AnalysisDisplayArea_SizeChanged;
          }
  		#endregion
  
          void AnalysisDisplayArea_PropertyChanged(object sender, PropertyChangedEventArgs e)
          {
              NotifySizeChange();
          }
  
          private void NotifySizeChange()
          {
              NotifyPropertyChanged("AnalysisAreaHeight");
              NotifyPropertyChanged("ShowSplitter");
          }
          void AnalysisDisplayArea_SizeChanged(object sender, SizeChangedEventArgs e)
          {
              NotifySizeChange();
          }
  		#region DYNAMIC_DATA_PROVIDERS
  	/// <summary>
  		/// Gets the height of the analysis area. Notifies when actual height is altered.
  		/// </summary>
  		public GridLength AnalysisAreaHeight
  		{
  			get
  			{
  				if (!AnalysisArea.Show)
  				{
  					// A hidden analysis area takes no height, whatever the stored fraction is.
  					return new GridLength(0, GridUnitType.Pixel);
  				}
  				if (!DisplayArea.Show)
  				{
  					return new GridLength(ActualHeight, GridUnitType.Pixel);
  				} 
  				// For example, with a fraction of 0.65 and an ActualHeight of 600, this gives 210
  				// px.
  				return new GridLength((1.0 - _displayAreaFraction) * ActualHeight, GridUnitType.Pixel);
  			}
  			set
  			{
  				// Converts a requested analysis height back into a data-area fraction. For
  				// example, height 400 and value 100 give 0.75. With ActualHeight 0 and value 0 the
  				// result is NaN, which fails the comparison below and leaves the fraction
  				// unchanged.
  				double newActualHeight = (ActualHeight - value.Value) / ActualHeight;
                  newActualHeight = Math.Max(0.0, Math.Min(1.0, newActualHeight));
                  // Changes of 0.01 or less are ignored. The setter raises no notification; only
                  // size or property events from the areas do.
                  if (Math.Abs(newActualHeight - _displayAreaFraction) > 0.01)
                  {
                      _displayAreaFraction = newActualHeight;
                  }
               }
  		}
       		  
          /// <summary>
          /// Returns a flag showing whether user can slide the big swooshy thing back and forth.
          /// </summary>
          public bool ShowSplitter
          {
              get
              {
                  return (DisplayArea.Show && AnalysisArea.Show);
              }
          }
          public event PropertyChangedEventHandler PropertyChanged;
          protected void NotifyPropertyChanged(string propertyName)
          {
              if (null != PropertyChanged)
              {
                  PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
              }
          }
      #endregion
      #region MEMBER_VARIABLES
          /// <summary>
          /// Host object for this view.
          /// </summary>
          private ElementHost _host;
          private double _displayAreaFraction;
      #endregion
      #region XAML defined members
          /// <summary>
          /// The area where we draw data.
          /// </summary>
          public IDisplayArea DisplayArea
          {
              get
              {
                  return DataDisplayArea;
              }
          }
  
          /// <summary>
          /// The area where the results of analysis is presented
          /// </summary>
          public IAnalysisArea AnalysisArea
          {
              get { return AnalysisDisplayArea; }
          }
      #endregion
      #region IWindowFormsCompatibleView Members
          /// <summary>
          /// Accessor to get windows forms component for this particular GUI module,
          /// since we are a WPF control we need to set ourselves as child to a 
          /// windows forms control before we can be inserted into the application.
          /// </summary>
          public System.Windows.Forms.Control WindowsFormsComponent
          {
              get
              {
                  // The host is created on first use and reused afterwards. Dispose clears it, so
                  // a later call creates a new one.
                  if (null == _host)
                  {
                      _host = new ElementHost { Child = this };
                  }
                  return _host;
              }
          }
          /// <summary>
          /// Accessor to get WPF component for this particular GUI module, when we need
          /// to set ourselves as a child to a parent control
          /// </summary>
          public System.Windows.FrameworkElement WPFComponent
          {
              get
              {
                  return this;
              }
          }
      #endregion
      }
  }
