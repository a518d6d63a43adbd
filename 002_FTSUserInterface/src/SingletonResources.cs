/*
 * Holds application-wide UI resources in one lazily created instance: the reference database and
 * its dialog, the update manager, the registered main form and trace destination, and the list of
 * open floating analysis windows. RegisterMainWindow must run before windows are owned by, or
 * placed relative to, the main form. The trace destination reaches only reference database dialogs
 * created after it was registered. Analysis windows are stacked beside the main form when
 * initialized and removed from the list when they close.
 */
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using FTSUserInterface.Analysis;
using FTSUserInterface.Dialogs.Spectroscopy;
using FTSUserInterface.ViewModel;
using FTSUserInterface.Network;
using System.Collections.Generic;
using System;
using System.Windows;
using System.Linq;
using System.ComponentModel;
using RalleLin;
using RalleLin.Spectroscopy;
using Debug = System.Diagnostics.Debug;

namespace FTSUserInterface
{
  public class SingletonResources
  {
    public static ReferenceDatabase ReferenceDatabase()
    {
      var s = Get();
      if (s._referenceDatabase == null) s._referenceDatabase = new ReferenceDatabase();
      return s._referenceDatabase;
    }

    /// <summary>
    /// Clearing the field lets the next ShowReferenceDatabaseDialogue build a fresh window, since a
    /// closed WPF window cannot be shown again.
    /// </summary>
    private void ReferenceDatabaseIsClosing(object sender, EventArgs e)
    {
      _referenceDbDialogue.Closed -= ReferenceDatabaseIsClosing;
      _referenceDbDialogue = null;
    }

    public static void ShowReferenceDatabaseDialogue(Window owningWindow)
    {
      var instance = Get();
      if (instance._referenceDbDialogue == null)
      {
        var viewModel = new ReferenceDatabaseViewModel(ReferenceDatabase());
        viewModel.TraceLoadInterface = instance._traceLoadInterface;
        instance._referenceDbDialogue = new ReferenceDatabaseWindow(viewModel);
        ElementHost.EnableModelessKeyboardInterop(instance._referenceDbDialogue);
        instance._referenceDbDialogue.Closed += instance.ReferenceDatabaseIsClosing;
      }

      // The dialog is never made its own owner, which WPF rejects.
      if (owningWindow != null && owningWindow != instance._referenceDbDialogue) instance._referenceDbDialogue.Owner = owningWindow;

      // An open dialog is only brought to the front; otherwise ShowDialog blocks the caller until
      // it closes.
      if (instance._referenceDbDialogue.IsVisible)
        instance._referenceDbDialogue.Activate();
      else
        instance._referenceDbDialogue.ShowDialog();
    }

    private SingletonResources()
    {
      _displayedAnalysisWindows = new LinkedList<FloatingAnalysisWindow>();
    }

    private static SingletonResources Get()
    {
      if (_instance == null)
      {
        _instance = new SingletonResources();
      }
      return _instance;
    }

    public static void RegisterMainTraceLoadInterface(ITraceLoadInterface mainTraceDestination)
    {
      Get()._traceLoadInterface = mainTraceDestination;
    }

    public static void RegisterMainWindow(Form mainWindow)
    {
      Get()._mainWindow = mainWindow;
    }

    public static ISoftwareUpdateManager UpdateManager()
    {
      var instance = Get();
      if (instance._updateManager == null)
      {
        var m = new SoftwareUpdateManager();
        m.SynchronizeConfiguration = true;
        instance._updateManager = m;
      }

      return instance._updateManager;
    }
    public static void SetMainWindowAsOwner(System.Windows.Window window)
    {
      WindowsFormsUtil.SetOwnerOfWindow(Get()._mainWindow, window);
    }

    public static void InitializeAnalysisWindow(FloatingAnalysisWindow window)
    {
      var instance = Get();
      WindowsFormsUtil.SetOwnerOfWindow(instance._mainWindow, window);
      window.Closing += window_Closing;

      var mainWindowRight = instance._mainWindow.Right;
      var mainWindowTop = instance._mainWindow.Top;

      // The first window goes near the main form's right edge, 50 units below its top, using at
      // least the popout minimum width for the offset.
      if (instance._displayedAnalysisWindows.Count == 0)
      {
        double windowWidth = (window.Width > window.MinWidthPopoutWindow) ? window.Width : window.MinWidthPopoutWindow;
        window.Left = mainWindowRight - windowWidth - setLeftAutoScaleDimention(instance._mainWindow.AutoScaleDimensions.Width);
        window.Top = mainWindowTop + 50;
      }
      else
      {
        var lastWindow = instance._displayedAnalysisWindows.Last.Value;
        double compareTop = 0;
        bool found = false;

        // Later windows keep the last window's left edge when it lies within a quarter of the main
        // form's right coordinate; otherwise they align to the right edge.
        if (lastWindow.Left < mainWindowRight / 4)
        {
          window.Left = lastWindow.Left;
        }
        else
        {
          window.Left = mainWindowRight - window.Width - setLeftAutoScaleDimention(instance._mainWindow.AutoScaleDimensions.Width);
        }

        compareTop = instance._mainWindow.Top + 50;

        // Scans windows top-down for the first tall enough gap. Example: with compareTop 150, a
        // window at top 150 and height 300, and another at top 700, the first gives 150-150+1 <
        // 200, so compareTop becomes 450. A 200-high window then fits, because 700-450+1 >= 200,
        // and it lands at top 450.
        var tempList = instance._displayedAnalysisWindows.OrderBy(o => o.Top).ToList();
        foreach (var analysisWindow in tempList)
        {
          if (analysisWindow.Top - compareTop + 1 >= window.Height)
          {
            window.Top = compareTop;
            found = true;
            break;
          }
          else
          {
            compareTop = analysisWindow.Top + analysisWindow.Height;
          }
        }

        if (!found)
        {
          // With no gap found, the window goes below the window with the greatest top if it stays
          // within the main form's height divided by (auto-scale height / 100); otherwise it goes
          // to the main form's top.
          if (tempList[tempList.Count - 1].Top + tempList[tempList.Count - 1].Height + window.Height < instance._mainWindow.Height / (instance._mainWindow.AutoScaleDimensions.Height / 100))
          {
            window.Top = tempList[tempList.Count - 1].Top + tempList[tempList.Count - 1].Height;
          }
          else
          {
            window.Top = instance._mainWindow.Top;
          }
        }
      }

      instance._displayedAnalysisWindows.AddLast(window);
    }

    private static double setLeftAutoScaleDimention(double autoScaleDimention)
    {
      // Maps the auto-scale width to a left offset; for example 96 gives 0, 120 gives 380 and 144
      // gives 640.
      if (autoScaleDimention <= 100) return 0;
      if (autoScaleDimention <= 125 && autoScaleDimention > 100) return 380;
      return 640;
    }

    private static void window_Closing(object sender, CancelEventArgs e)
    {
      var instance = Get();
      var analysisWindow = sender as FloatingAnalysisWindow;
      analysisWindow.Closing -= window_Closing;
      instance._displayedAnalysisWindows.Remove(analysisWindow);
    }

    private ReferenceDatabase _referenceDatabase;
    private ReferenceDatabaseWindow _referenceDbDialogue;
    private ITraceLoadInterface _traceLoadInterface;
    private ISoftwareUpdateManager _updateManager;
    private Form _mainWindow;
    private static SingletonResources _instance;
    private LinkedList<FloatingAnalysisWindow> _displayedAnalysisWindows;
  }
}
