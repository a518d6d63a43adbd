/*
 * Code-behind for the window that shows trace information. The window binds to a view model
 * assigned through Controller and disposes that view model on Dispose. Both close paths, the Close
 * button through CloseWindow and any other close through Window_Closing, share one flag, so
 * CloseCallback fires once. Name and comment edits are pushed to the view model. A double-click on
 * the Y-axis unit value asks the view model to change that unit.
 */
using System;
using System.Windows;
using System.Windows.Input;

using FTSUserInterface.Properties;

using RalleLin;
using System.Windows.Controls;
using DataPlot;

// Module for the information window about a Spectrum
namespace FTSUserInterface.Dialogs.Traces
{
  public partial class TraceInfoWindow : Window, ITraceInfoWindow
  {
    //Display informations about the coressponding Trace (General, Instrument, Data,
    //Validation, Acquistion, Set up, Service, Environemnt)

    #region Events

    public event EventHandler CloseCallback = (a, b) => { };

    /// <summary>
    /// Like CloseCallback, it starts with an empty handler so it can be invoked without a null
    /// check.
    /// </summary>
    public event EventHandler<TraceChangeEventArgs> OnChangeTrace = (a, b) => { };

    #endregion

    #region Fields

    private TraceInfoWindowViewModel _viewModel;
    private bool _isDisposed;
    /// <summary>
    /// Shared by CloseWindow and Window_Closing so that CloseCallback is raised only once.
    /// </summary>
    private bool _closeCalled;

    #endregion

    #region Constructors

    public TraceInfoWindow()
    {
      _closeCalled = false;
      _isDisposed = false;
      InitializeComponent();
    }

    #endregion

    #region IDisposable Implementation

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The finalizer passes false, so only the flag is set; the view model is disposed only through
    /// an explicit Dispose.
    /// </summary>
    ~TraceInfoWindow()
    {
      Dispose(false);
    }

    protected virtual void Dispose(bool disposing)
    {
      // A second Dispose call returns here and does nothing.
      if (_isDisposed)
      {
        return;
      }

      if (disposing)
      {
        if (_viewModel != null)
        {
          _viewModel.Dispose();
          // Cleared so that Controller returns null after disposal.
          _viewModel = null;
        }
      }

      _isDisposed = true;
    }

    #endregion

    #region Properties

    public TraceInfoWindowViewModel Controller
    {
      get
      {
        return _viewModel;
      }
      set
      {
        _viewModel = value;
        // Setting DataContext here makes the XAML bindings follow whichever view model is
        // assigned.
        DataContext = _viewModel;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// The flag makes CloseCallback fire at most once, because Close raises Window_Closing, which
    /// checks the same flag. The flag is set before Close is called, so the order of these steps
    /// matters.
    /// </summary>
    public void CloseWindow()
    {
      if (!_closeCalled)
      {
        CloseCallback(this, EventArgs.Empty);
        _closeCalled = true;
        this.Close();
      }
    }

    #endregion

    private void Close_Click(object sender, RoutedEventArgs e)
    {
      this.CloseWindow();
    }

    /// <summary>
    /// When CloseWindow started the close, the flag is already set, so the callback is not raised a
    /// second time.
    /// </summary>
    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      if (!_closeCalled)
      {
        CloseCallback(this, EventArgs.Empty);
        _closeCalled = true;
      }
    }

    private void CommentBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Controller must be set before the box's text changes, because the edit is written
        // straight to the view model.
        _viewModel.Comment = CommentBox.Text;
    }

    private void NameBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        _viewModel.Name = NameBox.Text;
    }

    private void PropertyValue_TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
    {
      // Only a left-button double-click on the Y-axis unit block triggers the change; single
      // clicks and other blocks are ignored.
      if (e.LeftButton == MouseButtonState.Pressed &&
          e.ClickCount == 2 &&
          IsYAxisUnitBlock(sender))
      {
        _viewModel.OnUserChangeYAxisUnit();
      }
    }

    private static bool IsYAxisUnitBlock(object sender)
    {
      TextBlock tBlock = sender as TextBlock;
      if (tBlock == null)
        return false;
      string tag = tBlock.Tag as string;
      // The tag must equal the localized YAxisUnit resource string, so the XAML has to set the tag
      // from the same resource.
      if (tag == null || !tag.Equals(FTSUserInterface.Properties.Resources.YAxisUnit))
      {
        return false;
      }
      return true;
    }
  }
}
