/*
 * Runs startup work on background tasks: filling the reference database, loading and registering
 * device plugins, initializing devices, redoing piezo alignment and checking for updates. Plugin
 * loading is one continuation chain: single-value plugins are loaded and registered, then spectrum
 * plugins, then the device list is initialized, and finally the callback runs on the UI scheduler.
 * Public methods that start tasks capture the current synchronization context, so they must be
 * called on a thread that has one, normally the UI thread. Private overloads either continue a
 * given task or return an unstarted task that the caller must start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using FTSUserInterface.Controls;
using FTSUserInterface.Network;
using RalleLin;
using RalleLin.Plugins;
using RalleLin.Settings;
using RalleLin.Spectroscopy;
using RalleLin.Spectroscopy.Database;
using WinFormsForm = System.Windows.Forms.Form;

namespace FTSUserInterface.MainWindow
{
  public class ApplicationStartup
  {

    public ApplicationStartup()
    {

    }

    public void LoadReferenceDatabase()
    {
      // The database goes in as the task's state object and is cast back in
      // ReadReferencesIntoDatabase; the task is not awaited, so any exception other than the two
      // it catches stays inside the task.
      Task.Factory.StartNew(ReadReferencesIntoDatabase, SingletonResources.ReferenceDatabase());
    }

    public void LoadPlugins(IDeviceManagerWithPlugins deviceManager, PluginsSettings settings, EventHandler<DeviceInitializationEventArgs> callback)
    {
      // FromCurrentSynchronizationContext throws InvalidOperationException when the calling thread
      // has no synchronization context.
      TaskScheduler UISyncContext = TaskScheduler.FromCurrentSynchronizationContext();
      // Created unstarted so that the whole continuation chain is attached before Start runs it.
      Task<PluginLoaderResult<LinkedList<ISingleValueDevicePlugin>>>
        pluginLoadTask = new Task<PluginLoaderResult<LinkedList<ISingleValueDevicePlugin>>>(() => PluginLoader.Instance.LoadPlugins<ISingleValueDevicePlugin>(false));
      // These continuations use the default scheduler and run even if the previous step faulted;
      // reading Result of a faulted task throws AggregateException, which faults the next step in
      // turn.
      pluginLoadTask.ContinueWith(antecendentTask =>
      {
        deviceManager.RegisterSingleValueDevicePlugins(antecendentTask.Result.Data);
        deviceManager.PluginLoadFailures = antecendentTask.Result.FilesWithLoadErrors;
      }).ContinueWith((antecendentTask) =>
      {
        return PluginLoader.Instance.LoadPlugins<ISpectrumDevicePlugin>(false);
      }).ContinueWith(antecendentTask =>
      {
        deviceManager.RegisterSpectrumDevicePlugins(antecendentTask.Result.Data);
        // Assigns the failure list again, after the single-value step's assignment, so the
        // callback sees whatever this assignment leaves.
        deviceManager.PluginLoadFailures = antecendentTask.Result.FilesWithLoadErrors;
      }).ContinueWith(antecedentTask =>
      {
        // Given a non-null previous task, InitializeDevices chains onto it rather than returning
        // an unstarted task, so nothing here needs a separate Start.
        return InitializeDevices(antecedentTask, deviceManager, settings, UISyncContext, true, callback);
      });
      pluginLoadTask.Start();
    }

    public static void CheckForUpdates(IMainMenu mainMenu, WinFormsForm owningWindow, IDeviceManagerWithPlugins deviceManager, SoftwareSettings softwareSettings)
    {
      if (mainMenu == null)
      {
        throw new ArgumentNullException("mainMenu", "The main menu provided to the ApplicationStartup.CheckForUpdates must not be null");
      }
      // The update check is skipped entirely when there is no internet connection.
      if (SoftwareUpdateCheck.IsConnectedToInternet())
      {
        SoftwareUpdateCheck updateCheck = new SoftwareUpdateCheck(deviceManager, softwareSettings);
        updateCheck.Overlay = null;
        updateCheck.OwningWindow = owningWindow;
        updateCheck.Run(mainMenu);
      }
    }

    public void InitializeDevices(IDeviceManagerWithPlugins deviceManager, PluginsSettings settings, Boolean automaticCheck, EventHandler<DeviceInitializationEventArgs> callback)
    {
      TaskScheduler UISyncContext = TaskScheduler.FromCurrentSynchronizationContext();
      // With a null previous task the returned task is unstarted, hence the Start call.
      Task task = InitializeDevices(null, deviceManager, settings, UISyncContext, automaticCheck, callback);
      task.Start();
    }

    public void RedoPiezo(IDeviceWithPiezoAlignment device, UInt16 indexSource, Boolean automaticCheck, EventHandler<DeviceInitializationEventArgs> callback)
    {
      TaskScheduler UISyncContext = TaskScheduler.FromCurrentSynchronizationContext();
      Task task = RedoPiezo(null, device, indexSource, UISyncContext, automaticCheck, callback);
      task.Start();
    }

    private Task InitializeDevices(Task previousTask, IDeviceManagerWithPlugins deviceManager, PluginsSettings settings, TaskScheduler UISyncContext, Boolean automaticCheck, EventHandler<DeviceInitializationEventArgs> callback)
    {
      Task task = CreateInitializeDevicesTask(previousTask, deviceManager, settings);
      // Scheduled on the UI context and run whether initialization succeeded or faulted, so the
      // counts read for the callback may be partial.
      task.ContinueWith(antecedentTask =>
      {
        if (callback != null)
        {
          DeviceInitializationEventArgs args = new DeviceInitializationEventArgs(automaticCheck, (int)deviceManager.SpectrumDeviceNum, (int)deviceManager.SingleValueDeviceNum, deviceManager.PluginLoadFailures);
          callback.Invoke(this, args);
        }
      }, UISyncContext);
      return task;
    }

    private static Task CreateInitializeDevicesTask(Task previousTask, IDeviceManagerWithPlugins deviceManager, PluginsSettings settings)
    {
      if (previousTask != null)
      {
        // A continuation starts on its own once the previous task completes, so callers must not
        // Start it.
        return previousTask.ContinueWith(
            antecedentTask =>
            {
              deviceManager.InitializeDeviceList(settings);
            });
      }
      else
      {
        // A plain new Task stays idle until the caller calls Start.
        return new Task(() =>
        {
          deviceManager.InitializeDeviceList(settings);
        });
      }
    }

    private Task RedoPiezo(Task previousTask, IDeviceWithPiezoAlignment device, UInt16 indexSource, TaskScheduler UISyncContext, Boolean automaticCheck, EventHandler<DeviceInitializationEventArgs> callback)
    {
      Task task = CreateRedoPiezoTask(previousTask, device, indexSource);
      task.ContinueWith(antecedentTask =>
      {
        if (callback != null)
        {
          // A fault in RedoPiezoAlignment yields the values 0 and 1; otherwise 1 and 0.
          DeviceInitializationEventArgs args = new DeviceInitializationEventArgs(automaticCheck, antecedentTask.IsFaulted ? 0 : 1, antecedentTask.IsFaulted ? 1 : 0);
          callback.Invoke(this, args);
        }
      }, UISyncContext);
      return task;
    }

    private static Task CreateRedoPiezoTask(Task previousTask, IDeviceWithPiezoAlignment device, UInt16 indexSource)
    {
      if (previousTask != null)
      {
        return previousTask.ContinueWith(
            antecedentTask =>
            {
              device.RedoPiezoAlignment(indexSource);
            });
      }
      else
      {
        return new Task(() =>
        {
          device.RedoPiezoAlignment(indexSource);
        });
      }
    }

    private void ReadReferencesIntoDatabase(Object databaseObject)
    {
      // With as, a state object that is not a ReferenceDatabase becomes null rather than throwing.
      ReferenceDatabase database = databaseObject as ReferenceDatabase;
      try
      {
        // The application database is loaded with false and the user database after it with true;
        // each load has its own try, so a missing application file does not stop the user load.
        ReferenceDatabaseLoader appDbLoader = new ReferenceDatabaseLoader(new ApplicationReferenceDatabaseIO());
        appDbLoader.Load(database, false);
      }
      catch (FileNotFoundException)
      {
        // Only file and directory not-found errors are logged and swallowed; other exceptions
        // leave the method and fault the background task.
        TraceLogGUI.AddTrace(TraceLogLevel.Information, "Failed to read the application reference database, file not found.");
      }
      catch (DirectoryNotFoundException exception)
      {
        TraceLogGUI.AddTrace(TraceLogLevel.Information, "Failed to find the application reference database: " + exception.Message);
      }

      try
      {
        ReferenceDatabaseLoader userDbLoader = new ReferenceDatabaseLoader(new UserReferenceDatabaseIO());
        userDbLoader.Load(database, true);
      }
      catch (FileNotFoundException)
      {
        TraceLogGUI.AddTrace(TraceLogLevel.Information, "Failed to read the user reference database, file not found.");
      }
      catch (DirectoryNotFoundException exception)
      {
        TraceLogGUI.AddTrace(TraceLogLevel.Information, "Failed to find the user reference database: " + exception.Message);
      }
    }
  }
}
