/*
 * Exposes the form's five per-view trace collections (spectrum, interferogram, raw interferogram,
 * oscilloscope sampling, raw spectrum) to devices, analysis controllers and file I/O. Through the
 * same interfaces it also resizes and clears those collections, loads and saves traces, shows
 * messages, places markers and attaches or detaches analysis views. Methods that other threads may
 * call check ThreadUtils.IsUiThread and re-enter themselves on the UI thread. Invoke is used where
 * the caller needs a result or must wait, and BeginInvoke where it need not; marshalling
 * exceptions are swallowed. The trace count lives in both the user settings and the collections,
 * and NumberOfTraces keeps the two in step. EnableAnalysis and DisableAnalysis are paired: each
 * subscription and registration made on enable is undone on disable.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using DataPlot;
using Font = System.Drawing.Font;
using Point = System.Drawing.Point;
using Task = System.Threading.Tasks.Task;

using SelteTia;
using Data = RalleLin.Data;
using Analysis = RalleLin.Analysis;
using Devices = RalleLin.Devices;
using Threading = RalleLin.Threading;
using FTSUserInterface;
namespace FTSGUI
{
    internal partial class Form1:FTSUserInterface.Printing.PrintableForm,FTSGUIMainUserInterface,FTSUserInterface.MainWindow.ITraceFileIOInterface,RalleLin.IUserInterface
    {
        /// <summary>
        /// Renders the plot, the labels of the visible traces and the status text of the window
        /// for printing and screenshots, titled with the active instrument.
        /// </summary>
        protected override Bitmap RenderScreenShotToGraphics(uint width, uint height)
        {
            // The renderer takes the current display, the DPI from user settings, the window
            // geometry and the status bar text, so the image matches what the window shows.
            var renderer = new ImageRenderer(display, (float)GlobalData.UserSettings().ScreenDPI, Location, Size, statusBarMessage);
            var traceLabels = new List<ValueType>();
            // Only traces that hold data and are shown get a label; each label's letter is derived
            // from the trace index in the current display view.
            foreach (RalleLin.ITrace trace in m_traces.NonEmptyTraces())
            {
                if (!trace.Show)
                    continue;
                traceLabels.Add(new RalleLin.TraceLabelScreenshot { traceLetter = Data.Trace.GetLetterStringFromIndex((uint)trace.Index, GlobalData.UserSettings().DisplayView), traceLabelText = trace.data.Name, traceColor = trace.Color });
            }
            // With no active spectrum device the title is an empty series identifier rather than a
            // null.
            RalleLin.ISpectrumDevice device = GlobalData.DeviceManager().GetActive<RalleLin.ISpectrumDevice>();
            Bitmap bitmap = FTSUserInterface.Printing.PrintableForm.CreateBitmap(width, height);
            // The Graphics is disposed before returning, but the bitmap is not; it belongs to the
            // caller.
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                renderer.RenderScreenShot(graphics, width, height, 1f, traceLabels.ToArray(), device?.GetSeriesIdentifier() ?? string.Empty);
            }
            return bitmap;
        }

        public virtual void SetTrace(RalleLin.DisplayView view, int index, RalleLin.ITrace value)
        {
         // Each view branch works the same way: the index must lie in [0, Number) of that view's
         // collection, or ArgumentOutOfRangeException is thrown. Any view not listed throws
         // ArgumentException.
         if (view == RalleLin.DisplayView.Spectrum)
         {
          if (index >= 0 && index < m_spectrumTraces.Number)
          {
           RalleLin.ITrace oldValue = m_spectrumTraces.GetTrace(index);
           // Storing the same object again returns early. Without this check the Dispose below
           // would dispose the trace that is still stored in the collection.
           if (object.ReferenceEquals(value, oldValue))
           {
            GC.KeepAlive(this);
            return;
           }
           m_spectrumTraces.SetData((uint)index, value as RalleLin.Data.Trace);  
           // The replaced trace is disposed only after the collection points at the new one, so
           // the collection never holds a disposed trace.
           IDisposable disposable = oldValue as IDisposable;
           if (null != disposable)
            disposable.Dispose();
           GC.KeepAlive(this);
           return;
          }
          else
           throw new ArgumentOutOfRangeException("Invalid number passed to SetTrace. The number of traces is currently set to " + m_spectrumTraces.Number);
         }
         else if (view == RalleLin.DisplayView.Interferogram)
         {
          if (index >= 0 && index < m_interferogramTraces.Number)
          {
           RalleLin.ITrace oldValue = m_interferogramTraces.GetTrace(index);
           if (object.ReferenceEquals(value, oldValue))
           {
            GC.KeepAlive(this);
            return;
           }
           m_interferogramTraces.SetData((uint)index, value as RalleLin.Data.Trace);
           IDisposable disposable = oldValue as IDisposable;
           if (null != disposable)
            disposable.Dispose();
           GC.KeepAlive(this);
           return;   
          }
          else
           throw new ArgumentOutOfRangeException("Invalid number passed to SetTrace. The number of traces is currently set to " + m_interferogramTraces.Number);
         }
         else if (view == RalleLin.DisplayView.RawInterferogram)
         {
          if (index >= 0 && index < m_rawInterferogramTraces.Number)
          {
           RalleLin.ITrace oldValue = m_rawInterferogramTraces.GetTrace(index);
           if (object.ReferenceEquals(value, oldValue))
           {
            GC.KeepAlive(this); 
            return;
           }
           m_rawInterferogramTraces.SetData((uint)index, value as RalleLin.Data.Trace);
           IDisposable disposable = oldValue as IDisposable;
           if (null != disposable)
            disposable.Dispose();
           GC.KeepAlive(this);
           return;
          }
          else
           throw new ArgumentOutOfRangeException("Invalid number passed to SetTrace. The number of traces is currently set to " + m_rawInterferogramTraces.Number);
         }
         else if (view == RalleLin.DisplayView.OscilloscopeSampling)
         {
          if (index >= 0 && index < m_oscilloscopeSamplingTraces.Number)
          {
           RalleLin.ITrace oldValue = m_oscilloscopeSamplingTraces.GetTrace(index);
           if (object.ReferenceEquals(value, oldValue))
           {
            GC.KeepAlive(this); 
            return;
           }
           m_oscilloscopeSamplingTraces.SetData((uint)index, value as RalleLin.Data.Trace);
           IDisposable disposable = oldValue as IDisposable;
           if (null != disposable)
            disposable.Dispose();
           GC.KeepAlive(this);
           return;
          }
          else
           throw new ArgumentOutOfRangeException("Invalid number passed to SetTrace. The number of traces is currently set to " + m_oscilloscopeSamplingTraces.Number);
         }
         else if (view == RalleLin.DisplayView.RawSpectrum)
         {
          if (index >= 0 && index < m_rawSpectrumTraces.Number)
          {
           RalleLin.ITrace oldValue = m_rawSpectrumTraces.GetTrace(index);
           if (object.ReferenceEquals(value, oldValue))
           {
            GC.KeepAlive(this);
            return;
           }
           m_rawSpectrumTraces.SetData((uint)index, value as RalleLin.Data.Trace);
           IDisposable disposable = oldValue as IDisposable;
           if (null != disposable)
            disposable.Dispose();
           GC.KeepAlive(this);
           return;
          }
          else
           throw new ArgumentOutOfRangeException("Invalid number passed to SetTrace. The number of traces is currently set to " + m_rawSpectrumTraces.Number);
         }
         else
          throw new System.ArgumentException("Invalid view passed to GetTrace.");
        }
        /// <summary>
        /// The five Set*Trace methods are thin wrappers that fix the view argument of SetTrace.
        /// </summary>
        public virtual void SetSpectrumTrace(int index, RalleLin.ITrace value)
        {
         SetTrace(RalleLin.DisplayView.Spectrum, index, value);
        }
        public virtual void SetInterferogramTrace(int index, RalleLin.ITrace value)
        {
         SetTrace(RalleLin.DisplayView.Interferogram, index, value);
        }
        public virtual void SetRawInterferogramTrace(int index, RalleLin.ITrace value)
        {
         SetTrace(RalleLin.DisplayView.RawInterferogram, index, value);
        }
        public virtual void SetOscilloscopeSamplingTrace(int index, RalleLin.ITrace value)
        {
         SetTrace(RalleLin.DisplayView.OscilloscopeSampling, index, value);
        }
        public virtual void SetRawSpectrumTrace(int index, RalleLin.ITrace value)
        {
         SetTrace(RalleLin.DisplayView.RawSpectrum, index, value);
        }
        public virtual RalleLin.ITraceCollection CreateNewTraceCollection(int size)
        {
         // The size is clamped to [1, MAX_CAPACITY]. A negative size wraps when cast to uint: -1
         // becomes 4294967295 and is clamped to MAX_CAPACITY, while 0 becomes 1 through the Max
         // below.
         uint capacity = Math.Min((uint)size, RalleLin.Data.TraceCollection.MAX_CAPACITY);
         capacity = Math.Max(1u, capacity);
         GC.KeepAlive(this);
         return new RalleLin.Data.TraceCollection(capacity);
        }
        public void ClearAllTraces(HashSet<uint> exceptions)
        {
         // A null or empty exception set means nothing is kept, so the full clear is used.
         if (null == exceptions || 0 == exceptions.Count)
         {
          ClearAllTraces();
          return;
         }
         // Invoke blocks until the UI thread has run the clear. Failures, for example a form that
         // is already closing, are swallowed and the call just returns.
         if (!RalleLin.Threading.ThreadUtils.IsUiThread)
         {
          try
          {
           Invoke(new Action<HashSet<uint>>(ClearAllTraces), exceptions);
          }catch (Exception) {}
          return;
         }
         // Only traces whose index is not in the set are cleared, but the devices' stored data
         // below is cleared for every device, whatever the exceptions.
         foreach (RalleLin.Data.Trace trace in m_traces.AllTraces())
         {
          if (!exceptions.Contains((uint)trace.Index))
           m_traces.Clear((uint)trace.Index);
         }
         traceLabelPanel.UpdateDisplay();
         RalleLin.IDeviceWithStoredData[] devicesWithData = GlobalData.DeviceManager().ListAll<RalleLin.IDeviceWithStoredData>();
         {
          int i = 0;
          // The length check keeps the do-while from reading index 0 of an empty array. Together
          // they act as an ordinary for loop over all devices.
          if (0 < devicesWithData.Length)
          {
           do
           {
            devicesWithData[i].ClearCollectedData();
            ++i;
           }
           while (i < devicesWithData.Length);
          }
         }
         // After the data changes, the secondary axis visibility is recomputed, the graph is
         // cleared and the controller is notified, in that order.
         UpdateVisiblityOfSecondaryYAxis();
         display.ClearGraph(false);
         m_controller.OnTraceCollectionChanged();
         GC.KeepAlive(this);
        }
        public virtual void ClearAllTraces()
        {
         // Same sequence as the overload above, but every trace in m_traces is cleared.
         if (!RalleLin.Threading.ThreadUtils.IsUiThread)
         {
          try
          {
           Invoke(new MethodInvoker(ClearAllTraces));
          }catch (Exception) {}
          return;
         }
         foreach (RalleLin.Data.Trace trace in m_traces.AllTraces())
         {
          m_traces.Clear((uint)trace.Index);
         }
         traceLabelPanel.UpdateDisplay();
         RalleLin.IDeviceWithStoredData[] devicesWithData = GlobalData.DeviceManager().ListAll<RalleLin.IDeviceWithStoredData>();
         {
          int i = 0;
          if (0 < devicesWithData.Length)
          {
           do
           {
            devicesWithData[i].ClearCollectedData();
            ++i;
           }
           while (i < devicesWithData.Length);
          }
         }
         UpdateVisiblityOfSecondaryYAxis();
         display.ClearGraph(false);
         m_controller.OnTraceCollectionChanged();
         GC.KeepAlive(this);
        }
        public virtual RalleLin.IDisplay Display
        {
         get {
          // The wrapper is created on first access and then reused, so every caller and analysis
          // view shares one IDisplay instance.
          if (null == m_displayWrapper)
           m_displayWrapper = new DisplayWrapper(m_controller, display, this);
          return m_displayWrapper;
         }
        }
        public virtual int MaximumNumberOfTraces
        {
         get {
          return (int)RalleLin.Data.TraceCollection.MAX_CAPACITY;
         }
        }
        public virtual int NumberOfTraces
        {
         get {
          // The count is read from the spectrum collection. The setter resizes all five
          // collections to the same number, so any of them would give the same value.
          uint ret = m_spectrumTraces.Number;
          GC.KeepAlive(this);
          return (int)ret;
         }
         set {
          if (!RalleLin.Threading.ThreadUtils.IsUiThread)
          {
           try
           {
            // The lambda re-enters this setter on the UI thread, and Invoke blocks until it
            // finishes.
            Invoke(new Action<int>(newNumber => NumberOfTraces = newNumber), value);
           }catch (Exception) {}
           return;
          }
          // The request is clamped to [1, MAX_CAPACITY]. 0 becomes 1, and a negative value wraps
          // to a large uint and becomes MAX_CAPACITY. It is then compared with the count in the
          // settings, not in the collections.
          UInt32 newValue = Math.Max(1u, Math.Min((UInt32)value, RalleLin.Data.TraceCollection.MAX_CAPACITY));
          UInt32 oldValue = (uint)GlobalData.UserSettings().trace.Number;
          if (newValue == oldValue)
          {
           GC.KeepAlive(this);
           return;
          }
          bool grow = (newValue > oldValue);
          GlobalData.UserSettings().trace.Number = (int)newValue;
          // When growing, each new index gets a color chosen against the colors already in the
          // settings before any collection is resized. Going from 4 to 6 traces assigns colors to
          // indices 4 and 5.
          if (grow)
          {
           for (UInt32 i = oldValue; i < newValue; ++i)
           {
            Color newColor = FTSUserInterface.Controllers.ColorController.GetSuitableColorForTrace(i, GlobalData.UserSettings().trace.TraceColors());
            GlobalData.UserSettings().trace.SetColorOfTrace((int)i, newColor);
           }
          }
          try
          {
           // The label panel and all five collections are resized to the count now stored in the
           // settings, so they all agree.
           traceLabelPanel.ChangeTraceLabelNum((uint)GlobalData.UserSettings().trace.Number);
           m_spectrumTraces.SetCapacity((uint)GlobalData.UserSettings().trace.Number);
           m_interferogramTraces.SetCapacity((uint)GlobalData.UserSettings().trace.Number);
           m_rawInterferogramTraces.SetCapacity((uint)GlobalData.UserSettings().trace.Number);
           m_oscilloscopeSamplingTraces.SetCapacity((uint)GlobalData.UserSettings().trace.Number);
           m_rawSpectrumTraces.SetCapacity((uint)GlobalData.UserSettings().trace.Number);
           if (grow)
           {
            // The new slots in each collection take the colors just stored in the settings, so the
            // same index has the same color in every view.
            for (UInt32 i = oldValue; i < newValue; ++i)
            {
             Color newColor = GlobalData.UserSettings().trace.TraceColor((int)i);
             m_spectrumTraces[i].Color = newColor;
             newColor = GlobalData.UserSettings().trace.TraceColor((int)i);
             m_interferogramTraces[i].Color = newColor;
             newColor = GlobalData.UserSettings().trace.TraceColor((int)i);
             m_rawInterferogramTraces[i].Color = newColor;
             newColor = GlobalData.UserSettings().trace.TraceColor((int)i);
             m_oscilloscopeSamplingTraces[i].Color = newColor;
             newColor = GlobalData.UserSettings().trace.TraceColor((int)i);
             m_rawSpectrumTraces[i].Color = newColor;
            }
           }
           // The colors are copied back from m_traces into the settings for every index, so the
           // settings match what the collection actually holds after resizing.
           for (int i = 0; i < GlobalData.UserSettings().trace.Number; ++i)
           {
            Color newColor = m_traces[i].Color;
            GlobalData.UserSettings().trace.SetColorOfTrace(i, newColor);
           }
           UpdateGraph(false, false, UpdateVisiblityOfSecondaryYAxis());
          }
          catch (ArgumentOutOfRangeException e)
          {
           MessageBox.Show("Failed to change number of traces. Error given: " + e.Message,"Failed to change number of traces",MessageBoxButtons.OK,MessageBoxIcon.Error);
          }
          GC.KeepAlive(this);
         }
        }
        public virtual DialogResult ShowMessageBox_WF(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
         if (!RalleLin.Threading.ThreadUtils.IsUiThread)
         {
          try
          {
           // The call is made synchronously so the caller gets the user's choice. If marshalling
           // fails, Cancel is returned, so callers see it as a declined prompt.
           object ret = Invoke(new Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult>(ShowMessageBox_WF), message, title, buttons, icon);
           GC.KeepAlive(this);
           return (DialogResult)ret;
          }
          catch (Exception)
          {
           GC.KeepAlive(this);
           return DialogResult.Cancel;
          }
         }
         // The box is owned by the form, so it stays modal to this window.
         return MessageBox.Show(this, message, title, buttons, icon);
        }
        public virtual void ShowErrorMessage(string message)
        {
         if (!RalleLin.Threading.ThreadUtils.IsUiThread)
         {
          try
          {
           Invoke(new Action<string>(ShowErrorMessage), message);
          }catch (Exception) {}
          return;
         }
         // A null or empty message shows nothing.
         if (!string.IsNullOrEmpty(message))
          MessageBox.Show(this, message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        public virtual RalleLin.IAutoSaveManager AutoSave
        {
         get {
          // The manager is created on first access and reused afterwards.
          if (null == m_autoSave)
           m_autoSave = new RalleLin.AutoSaveData.AutoSaveManager();
          return m_autoSave;
         }
        }
        void SaveAllTraces(object sender, EventArgs e)
        {
         // Event handler signature; it saves through the two-argument SaveTraceToFile with no
         // collection and the same -1 index used by the overload below.
         SaveTraceToFile(null, -1);
        }
        public virtual void SaveAllTraces(RalleLin.DisplayView view, string fileNameAndPath)
        {
         // A null, empty or whitespace path throws before any collection is selected or written.
         if (string.IsNullOrWhiteSpace(fileNameAndPath))
          throw new ArgumentException("Invalid file name", "fileNameAndPath");
         if (RalleLin.DisplayView.Spectrum == view)
         {
          SaveTraceToFile(m_spectrumTraces, -1, fileNameAndPath);
         }
         else if (RalleLin.DisplayView.Interferogram == view)
         {
          SaveTraceToFile(m_interferogramTraces, -1, fileNameAndPath);
         }
         else if (RalleLin.DisplayView.RawInterferogram == view)
         {
          SaveTraceToFile(m_rawInterferogramTraces, -1, fileNameAndPath);
         }
         else if (RalleLin.DisplayView.OscilloscopeSampling == view)
         {
          SaveTraceToFile(m_oscilloscopeSamplingTraces, -1, fileNameAndPath);
         }
         else if (RalleLin.DisplayView.RawSpectrum == view)
         {
          SaveTraceToFile(m_rawSpectrumTraces, -1, fileNameAndPath);
         }
         else 
          throw new ArgumentException("Invalid view", "view");
        }
        public virtual void SaveAllTraces(string fileNameAndPath)
        {
         // Saves the collection of whichever view is currently selected in the user settings.
         SaveAllTraces(GlobalData.UserSettings().DisplayView, fileNameAndPath);
         GC.KeepAlive(this);
        }
        public virtual RalleLin.ITraceCollection GetInterferogramTraces()
        {
         // These getters return the form's own collection objects, so changes made through them
         // affect the traces the form displays.
         return m_interferogramTraces;
        }
        public virtual RalleLin.ITraceCollection GetSpectrumTraces()
        {
         return m_spectrumTraces;
        }
        public virtual RalleLin.ITraceCollection GetRawInterferogramTraces()
        {
         return m_rawInterferogramTraces;
        }
        public virtual RalleLin.ITraceCollection GetOscilloscopeSamplingTraces()
        {
         return m_oscilloscopeSamplingTraces;
        }
        public virtual RalleLin.ITraceCollection GetRawSpectrumTraces()
        {
         return m_rawSpectrumTraces;
        }
        public virtual void OnSingleValueMeasured(object sender, Devices.SingleValueDeviceReadingEventArgs e)
        {
         // Readings that carry no device are ignored.
         if (null == e.Device)
         {
          GC.KeepAlive(this);
          return;
         }
         if (!Threading.ThreadUtils.IsUiThread)
         {
          try
          {
           // BeginInvoke queues the update without waiting, so the measuring thread is not held up
           // by the UI.
           BeginInvoke(new EventHandler<Devices.SingleValueDeviceReadingEventArgs>(OnUpdatedSVMeasurement), sender, e);
          }catch (Exception) {}
          return;
         }
         OnUpdatedSVMeasurement(sender,e);
        }
        public virtual int LoadTrace(RalleLin.ITrace trace, uint index)
        {
         if (!Threading.ThreadUtils.IsUiThread)
         {
          try
          {
           // Invoke is needed here because the caller waits for the index result. A failed marshal
           // returns 0.
           int ret = (int)Invoke(new Func<RalleLin.ITrace, uint, int>(LoadTrace),trace,index);
           GC.KeepAlive(this);
           return ret;
          }
          catch (Exception)
          {
           GC.KeepAlive(this);
          }
          return 0;
         }
         // On the UI thread the trace is stored at the given index.
         return SetTraceOfTraceCollection(trace, index);  
        }
        public virtual int LoadTrace(RalleLin.ITrace trace)
        {
         if (!Threading.ThreadUtils.IsUiThread)
         {
          try
          {
           // Same pattern as the overload above. Without an index the trace goes to
           // LoadNewTraceToTraceCollection.
           int ret = (int)Invoke(new Func<RalleLin.ITrace, int>(LoadTrace),trace);
           GC.KeepAlive(this);
           return ret;
          }
          catch (Exception)
          {
           GC.KeepAlive(this);
          }
          return 0;
         }
         return LoadNewTraceToTraceCollection(trace);      
        }
        public virtual void RefreshGraph(bool rescaleX, bool rescaleY)
        {
         if (!Threading.ThreadUtils.IsUiThread)
         {
          try
          {
           // Queued asynchronously, so the caller may continue before the graph has been redrawn.
           BeginInvoke(new Action<bool, bool>(UpdateGraph), rescaleX, rescaleY);
          }catch (Exception)
          {
           //If someone closed the form right before we call these BeginInvoke functions
           //we propably want to suppress this exception since we know that
           //the UI thread eventually will be exiting anyway...
          }
          return;
         }
         UpdateGraph(rescaleX, rescaleY);
        }
        public virtual void OnRawTraceLoaded(uint traceIndex)
        {
         if (!Threading.ThreadUtils.IsUiThread)
         {
          try
          {
           // Queued asynchronously: the new trace is adapted to the current settings later on the
           // UI thread, not before this method returns.
           BeginInvoke(new Action<uint>(AdaptNewTraceToCurrentSettings), traceIndex);
          }catch (Exception)
          {
           //If someone closed the form right before we call these BeginInvoke functions
           //we propably want to suppress this exception since we know that
           //the UI thread eventually will be exiting anyway...
          }
          return;
         }
         AdaptNewTraceToCurrentSettings(traceIndex);
        }
        public virtual void ShowStatusMessage(string message)
        {
         if (!Threading.ThreadUtils.IsUiThread)
         {
          try
          {
           // Status text is queued without waiting, and a failed queue is dropped.
           BeginInvoke(new Action<string>(ShowStatusMessage),message);
          }
          catch (Exception) { }
          return;
         }
         OnStatusBarUpdate(message);
        }
        public virtual void EnableLineMarker(int barIdx, bool enable)
        {
         if (enable)
         {
          // The cursor panel is created on the first enable and kept afterwards.
          if (null == movableMarkerPanel)
           movableMarkerPanel = CreateCursorPanel();
          RectangleF zoomArea = display.get_ZoomArea(RalleLin.PlotAxis.Left);
          // The marker starts in the horizontal middle of the left-axis zoom area: for a zoom area
          // from 100 to 300 it is placed at 200.
          double lineMarkerPosition = (zoomArea.Left + zoomArea.Right) * 0.5;
          display.m_lineMarker.EnableMarker(barIdx, lineMarkerPosition);
         }
         else
         {
          display.m_lineMarker.DisableMarker(barIdx);
         }
         // The marker is unlocked after both enabling and disabling. The redraw, menu update and
         // cursor update then reflect the new state.
         display.m_lineMarker.op_Subscript(barIdx).Unlock();
         display.RedrawDisplay(false);
         m_controller.UpdateMenu();
         m_controller.OnUpdateCursors();
         GC.KeepAlive(this);
        }
        public virtual void EnableLevelMarker(int barIdx, bool enable)
        {
         if (enable)
         {
          if (null == movableMarkerPanel)
           movableMarkerPanel = CreateCursorPanel();
          // With a secondary Y axis the marker gets a midpoint on each axis. For left zoom top 0
          // and bottom 10 the left position is 5. Without a secondary axis, -1.0 is passed for the
          // right position.
          if (display.ShowSecondaryY)
          {
           RectangleF zoomYar = display.get_ZoomArea(RalleLin.PlotAxis.Left);
           RectangleF zoomY2ar = display.get_ZoomArea(RalleLin.PlotAxis.Right);
           double levelMarkerYPosition = (zoomYar.Bottom + zoomYar.Top) * 0.5;
           double levelMarkerY2Position = (zoomY2ar.Bottom + zoomY2ar.Top) * 0.5;
           display.m_levelMarker.EnableMarker(barIdx, levelMarkerYPosition, levelMarkerY2Position);
          }
          else
          {
           RectangleF zoomAr = display.get_ZoomArea(RalleLin.PlotAxis.Left);
           double levelMarkerYPosition = (zoomAr.Bottom + zoomAr.Top) * 0.5;
           display.m_levelMarker.EnableMarker(barIdx, levelMarkerYPosition, -1.0);
          }
         }
         else
         {
          display.m_levelMarker.DisableMarker(barIdx);
         }
         display.m_levelMarker.op_Subscript(barIdx).Unlock();
         // The panel is kept available while any line marker or level marker 0 or 1 is enabled.
         if (display.m_lineMarker.IsAnyEnabled() || display.m_levelMarker.op_Subscript(0).IsEnabled || display.m_levelMarker.op_Subscript(1).IsEnabled)
         {
          if (null == movableMarkerPanel)
           movableMarkerPanel = CreateCursorPanel();
         }
         display.RedrawDisplay(false);
         m_controller.UpdateMenu();
         m_controller.OnUpdateCursors();
         GC.KeepAlive(this);
        }
        public virtual void EnableAnalysis(object sender, Analysis.AnalysisControllerEventArgs e)
        {
         Analysis.IAnalysisController controller = e.Controller;
         // The controller is recorded so DisableAnalysis can recognise it later and ignore
         // controllers it never enabled.
         m_analysis.Add(controller);

         FTSUserInterface.Controls.TouchScreenMenuButton toolbarButton = controller.Tag as FTSUserInterface.Controls.TouchScreenMenuButton;
         if (null != toolbarButton && toolbarButton.Checkable)
          toolbarButton.Checked = true;

         // A controller without a view gets one here. DisableAnalysis sets View to null, so
         // enabling the same controller again builds a fresh view.
         if (null == controller.View)
         {
          AnalysisPanelCollection.CreateView(controller);
         }
         // Views opt in by interface: display-aware views receive the shared display wrapper, and
         // trace-aware views receive all five collections.
         RalleLin.IDisplayAwareController displayAware = controller.View as RalleLin.IDisplayAwareController;
         if (null != displayAware)
          displayAware.RegisterDisplay(Display);
         RalleLin.ITraceAwareController traceAware = controller.View as RalleLin.ITraceAwareController;
         if (null != traceAware)
         {
          traceAware.RegisterInterferogramTraces(GetInterferogramTraces());
          traceAware.RegisterSpectrumTraces(GetSpectrumTraces());
          traceAware.RegisterRawInterferogramTraces(GetRawInterferogramTraces());
          traceAware.RegisterOscilloscopeSamplingTraces(GetOscilloscopeSamplingTraces());
          traceAware.RegisterRawSpectrumTraces(GetRawSpectrumTraces());
         }
         // If the analysis has a DataView parameter, it is set to the current display view. The
         // enum is cast to int and then to double, because PhysicalValue holds a number.
         if (controller.Options.ListAllParameters().Contains(Analysis.FTSAnalysisOptions.DataView))
         {
          RalleLin.PhysicalValue newValue = new RalleLin.PhysicalValue((double)(int)GlobalData.UserSettings().DisplayView, null);
          controller.Options.UpdateParameter(Analysis.FTSAnalysisOptions.DataView, newValue, false);
         }
         // DisableAnalysis is the OnQuit handler, so a controller that quits detaches itself.
         // These three subscriptions are removed again in DisableAnalysis.
         controller.OnQuit += new EventHandler<Analysis.AnalysisControllerEventArgs>(DisableAnalysis);
         controller.OnStartLongTermAnalysis += new EventHandler<Analysis.AnalysisControllerEventArgs>(StartLongTermTestFromController);
         controller.OnRequestToForm1 += new EventHandler<Analysis.AnalysisEventArgs>(DoRequestFromAnalysisController);
         // Settings are initialised after the events are wired and before the first asynchronous
         // update starts.
         Module1.InitializeAnalysisSettings(m_displayWrapper, m_traces, controller);
         controller.UpdateAsynchronously();

         FTSUserInterface.Analysis.IAttachableAnalysisView newView = controller.View as FTSUserInterface.Analysis.IAttachableAnalysisView;
         // Views whose default position is below the graph are attached to the splitter's analysis
         // area and shown. All other views are added to the analysis area directly.
         if (null != newView && FTSUserInterface.Analysis.ViewDefaultPosition.BelowGraph == newView.DefaultAnalysisWindowPosition)
         {
          FTSUserInterface.MainWindow.IDisplaySplitter splitter = graphAndAnalysisAreaContainer;
          newView.View.AnalysisArea = splitter.AnalysisArea;
          newView.View.Show();
         }
         else
         {
          graphAndAnalysisAreaContainer.AnalysisArea.Add(controller.View);
         }
         GC.KeepAlive(this);
        }
        public virtual void DisableAnalysis(object sender, Analysis.AnalysisControllerEventArgs e)
        {
         Analysis.IAnalysisController controller = e.Controller;
         // Unknown controllers are ignored, so a second quit or a repeated call does nothing.
         if (!m_analysis.Contains(controller))
         {
          GC.KeepAlive(this);
          return;
         }
         m_analysis.Remove(controller);

         FTSUserInterface.Controls.TouchScreenMenuButton toolbarButton = controller.Tag as FTSUserInterface.Controls.TouchScreenMenuButton;
         // The toolbar button is unchecked whether or not it is checkable.
         if (null != toolbarButton)
          toolbarButton.Checked = false;

         graphAndAnalysisAreaContainer.AnalysisArea.Remove(controller.View);
         // Removing works with a new delegate because delegates with the same target and method
         // compare equal.
         controller.OnQuit -= new EventHandler<Analysis.AnalysisControllerEventArgs>(DisableAnalysis);
         controller.OnStartLongTermAnalysis -= new EventHandler<Analysis.AnalysisControllerEventArgs>(StartLongTermTestFromController);
         controller.OnRequestToForm1 -= new EventHandler<Analysis.AnalysisEventArgs>(DoRequestFromAnalysisController);
         RalleLin.IDisplayAwareController displayAware = controller.View as RalleLin.IDisplayAwareController;
         if (null != displayAware)
          displayAware.RegisterDisplay(null);
         RalleLin.ITraceAwareController traceAware = controller.View as RalleLin.ITraceAwareController;
         if (null != traceAware)
         {
          traceAware.RegisterInterferogramTraces(null);
          traceAware.RegisterSpectrumTraces(null);
         }
         IDisposable maybeDisposable = controller.View as IDisposable;
         if (null != maybeDisposable)
         {
          maybeDisposable.Dispose();
         }
         // Clearing View after disposing it makes the next EnableAnalysis create a new view
         // instead of reusing the disposed one.
         controller.View = null;
         m_controller.UpdateMenu();
         UpdateGraph(false, false);
        }
    }
}
