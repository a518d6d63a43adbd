  /*
   * Checks a web service for newer versions of the main software and of each loaded device plugin,
   * then either raises a quiet notification or opens a dialog listing the updates, and downloads a
   * chosen package into the temp folder on a background worker. RunCheck runs IsUpdateAvailable on
   * a task and hands its result back to the caller's synchronization context, where
   * OnVersionCheckDone picks the notification for automatic checks or the dialog for user
   * requests. GetLatestVersionAtServer fills VersionOnServer, UpdateURL, ChangeLogURL and
   * CoreCompatibilityVersionOnServer, which the dialog reads later, so a check must run before
   * QueryUserToDownloadNewVersion. DoDownload stores the progress receiver and temp path in fields
   * shared by the worker handlers OnStartDownload, OnDownloadProgress and OnDownloadDone.
   */
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.IO;
  using System.Linq;
  using System.Net;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Xml;
  using FTSUserInterface.Controllers;
  using FTSUserInterface.Controls;
  using FTSUserInterface.Dialogs;
  using FTSUserInterface.Dialogs.Update;
  using RalleLin;
  using RalleLin.FileIO;
  using RalleLin.Network;
  using RalleLin.Plugins;
  using RalleLin.Threading;
  using RalleLin.XML;
  using XmlException = System.Xml.XmlException;
  
  // ReSharper excuse: Bug in Resharper parser
  // ReSharper disable once CheckNamespace
  namespace FTSUserInterface.Network
  {
  // ReSharper restore CheckNamespace
      /// <summary>
      /// Class for checking if a newer software version is available at the web service.
      /// If so, the user gets asked if he wants to download the newer version of the software.
      /// </summary>
      internal sealed class SoftwareUpdateChecker : FileDownloader
      {
          /// <summary>
          /// Optional busy overlay set through SetOverlay; every use is null-checked, so checks
          /// also run without one.
          /// </summary>
          private PleaseWaitOverlay pleaseWait;
          private readonly IDeviceManagerWithPlugins _deviceManager;
          private readonly SoftwareSettings _settings;
          private readonly IPluginLoader PluginLoader;
  
          /// <summary>
          /// Receiver of the current download; DoDownload sets it, and the progress and completion
          /// handlers report to it.
          /// </summary>
          private IDownloadProgressReceiver _progressReceiver;
          /// <summary>
          /// Full temp path the download is written to; SetLocalFileName sets it before the worker
          /// starts, and OnDownloadDone deletes it after a failed or cancelled download.
          /// </summary>
          private string _curLocalFile;
          /// <summary>
          /// Mode of the latest RunCheck, kept in a field because OnVersionCheckDone reads it only
          /// after the background task returns.
          /// </summary>
          private bool _automaticCheck;
          /// <summary>
          /// GUI version captured by IsUpdateAvailable and later shown in the update dialog.
          /// </summary>
          private string _currentVersion;
          private IWebServiceReader _webReader;
          private IVersionInfoReader _versionInfoReader;
          private IFileSystem _localFileInterface;
  
          public void SetOverlay(PleaseWaitOverlay guiOverlay)
          {
              pleaseWait = guiOverlay;
          }
          /// <summary>
          /// Creates a software-update-checker that will use the provided file-reader at the provided URL.
          /// It will output messages using the function to add trace data from the GUI.  The only exception to
          /// this is that exceptions are thrown if an error occurs during file parsing, etc (errors resulting
          /// from connecting to the web server will be logged but not reported using exceptions). 
          /// </summary>
          /// <param name="reader">The object to use for reading data from the web</param>
          /// <param name="versionInfoReader">The object to use to find the version of the current version of the software.</param>
          /// <param name="owner">The controller for the owner module.</param>
          /// <param name="backgroundThread">The background thread interface to use.</param>
          /// <param name="fileSystem">The file system interface to use.</param>
          /// <param name="deviceManager">The device manager. It holds all plugins that are loaded.</param>
          /// <param name="pluginLoader">Object that loads device plugins.</param>
          /// <param name="settings">Software settings that determine behavior of the software.</param>
          public SoftwareUpdateChecker(IWebServiceReader reader, IVersionInfoReader versionInfoReader, IActionController owner,
              IBackgroundWorker backgroundThread, IFileSystem fileSystem, IDeviceManagerWithPlugins deviceManager, IPluginLoader pluginLoader, SoftwareSettings settings)
              : base(backgroundThread)
          {
              // Only the web reader and version reader are checked; the other arguments are stored
              // as given.
              if (null == reader)
              {
                  throw new ArgumentNullException("reader", @"Cannot run a software update check if the web service reader is null.");
              }
              if (null == versionInfoReader)
              {
                  throw new ArgumentNullException("versionInfoReader", @"Cannot run a software update check if version info is null.");
              }
              _webReader = reader;
              _versionInfoReader = versionInfoReader;
              Owner = owner;
              _localFileInterface = fileSystem;
              _deviceManager = deviceManager;
              _settings = settings;
              PluginLoader = pluginLoader;
              // Worker events are wired once here, so DoDownload only needs to start the worker;
              // cancellation support serves progressReceiver_CancelDownload and progress reporting
              // serves OnStartDownload.
              DownloadThread.DoWork += OnStartDownload;
              DownloadThread.RunWorkerCompleted += OnDownloadDone;
              DownloadThread.ProgressChanged += OnDownloadProgress;
              DownloadThread.WorkerReportsProgress = true;
              DownloadThread.WorkerSupportsCancellation = true;
          }
  
          /// <summary>
          /// Replaces the file system the download handlers use to create and delete the temp file.
          /// </summary>
          public void SetLocalFileInterface(IFileSystem fileFinder)
          {
              _localFileInterface = fileFinder;
          }
  
          /// <summary>
          /// The object owning this module and doing all interaction with the GUI.
          /// </summary>
          public IMainMenu MainMenu { get; set; }
  
          /// <summary>
          /// The window acting as owner for all dialogs that this module creates
          /// </summary>
          public System.Windows.Forms.Form OwningWindow { get; set; }
  
          /// <summary>
          /// Gets the owner module for this software-update-checker
          /// </summary>
          public IActionController Owner { get; private set; }
  
          /// <summary>
          /// Initiate performing a software update check
          /// </summary>
          /// <param name="automatic">Flag which determines if this check occurs due to the software startup (or a configurable timer) or
          /// through user request (in which any failures are reported to the user).</param>
          public void RunCheck(bool automatic)
          {
              // Stored before the task starts so the continuation acts on the mode of this call.
              _automaticCheck = automatic;
              // The task is created unstarted so the continuation and the overlay are in place
              // before it can finish; Start is the last step.
              Task<bool> updateAvailableTask = new Task<bool>(IsUpdateAvailable);
              // The continuation runs on the synchronization context current when RunCheck is
              // called, so the overlay, menu and dialog are touched on that thread;
              // FromCurrentSynchronizationContext throws when no context is current.
              updateAvailableTask.ContinueWith(antecedentTask =>
              {
                  // IsUpdateAvailable already turns its listed exception types into false, so this
                  // branch sees only other failures; it logs them, hides the overlay and shows
                  // nothing to the user.
                  if (null != antecedentTask.Exception)
                  {
                      TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to check for updates. Error was: " + antecedentTask.Exception.GetBaseException().Message);
                      if (null != pleaseWait)
                      {
                          pleaseWait.HideOverlay();
                      }
                      return;
                  }
                  // Reading Result cannot throw here because the antecedent finished without an
                  // exception.
                  OnVersionCheckDone(antecedentTask.Result);
              }, TaskScheduler.FromCurrentSynchronizationContext());
              // The overlay appears only for user-requested checks, so startup or timer checks
              // stay silent.
              if (!automatic && null != pleaseWait)
              {
                  pleaseWait.ShowPleaseWaitOverlay("Connecting to vendor.example ...");
              }
              updateAvailableTask.Start();
          }
  
          /// <summary>
          /// Hides the overlay in both modes; automatic checks only raise a notification, while
          /// user-requested checks always open the dialog, even when nothing newer was found.
          /// </summary>
          private void OnVersionCheckDone(bool isNewerVersionOnServer)
          {
              if (null != pleaseWait)
              {
                  pleaseWait.HideOverlay();
              }
              if (_automaticCheck)
              {
                  // The ignore list is keyed on the main package version, so a plugin-only update
                  // still counts as ignored when the server's main version has been ignored.
                  if (isNewerVersionOnServer && !SingletonResources.UpdateManager().IsIgnoredUpdate(VersionOnServer))
                      MainMenu.DisplaySoftwareUpdateNotification("Update Available", true, Owner);
              }
              else
              {
                  QueryUserToDownloadNewVersion();
              }
          }
  
          /// <summary>
          /// Perform the check to see if there is a new version of the software or of a plugin availble from the web.
          /// </summary>
          /// <returns>True if a newer version exists,
          /// false if the current version of the software is the newest.</returns>
          public bool IsUpdateAvailable()
          {
              // GetLatestVersionAtServer must run before the comparison because it sets
              // VersionOnServer.
              try
              {
                  _currentVersion = _versionInfoReader.GUIVersion;
                  GetLatestVersionAtServer("OSA");
                  // Any entry reporting a newer version makes the result true even when the main
                  // version is current; this list also carries the core entry, and building it
                  // costs one web read per plugin.
                  bool pluginUpdateAvaible = GetLatestVersionFromPluginProviders().ToList().Any(p => p.NewVersionExists);
                  // Compares dotted numbers piece by piece: server "2.1" against local "2.0.9"
                  // gives true at 1 > 0; a missing or unparsable server version yields no numbers
                  // and is never higher.
                  return SoftwareVersionManagement.IsHigherVersion(VersionOnServer, _currentVersion) || pluginUpdateAvaible; }
              catch (XmlException xmlEx)
              {
                  // Failures caught here are logged and fall through to return false, so the
                  // continuation handles them as "no update".
                  TraceLogGUI.AddTrace(TraceLogLevel.Error, "Invalid XML document received from web server. Error was: " + xmlEx.Message);
              }
              catch (IOException ioex)
              {
                  TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to read data from web server. Error was: " + ioex.Message);
              }
              catch (WebException webEx)
              {
                  TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to read data from web server. Error was: " + webEx.Message);
              }
              catch (NullReferenceException nullEx)
              {
                  // Null references during the reads are logged the same way as network failures.
                  TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to read data from web server. Error was: " + nullEx.Message);
              }
              return false;
          }
  
          /// <summary>
          /// Preconditions: a URL and receiver are required, and the URL must end in a file name
          /// with an extension, e.g. ".../setup.zip" passes while ".../download/" is rejected.
          /// </summary>
          public override void DoDownload(Uri url, IDownloadProgressReceiver receiver)
          {
              if (null == url)
              {
                  throw new ArgumentNullException("url", "Cannot download from an empty url.");
              }
              if (null == receiver)
              {
                  throw new ArgumentNullException("receiver", "Cannot download if the progress-receiver is not set.");
              }
              if (string.IsNullOrEmpty(Path.GetExtension(url.ToString())))
              {
                  throw new ArgumentException("Cannot download from a URL which isn't a file.", "url");
              }
              _progressReceiver = receiver;
              // Lets the receiver's cancel event stop the running worker.
              _progressReceiver.CancelDownload += progressReceiver_CancelDownload;
              SetLocalFileName(url.ToString());
              // A fresh HTTP reader per download; it is disposed when OnStartDownload's using
              // block over these arguments ends.
              UpdateCheckArguments arg = new UpdateCheckArguments(new HttpFileReader(), url);
              // While the worker is busy, no new download is started.
              if (!DownloadThread.IsBusy)
              {
                  DownloadThread.RunWorkerAsync(arg);
              }
          }
  
          private void SetLocalFileName(string url)
          {
              int startIndex = url.LastIndexOf('/');
              if (startIndex == (url.Length - 1))
              {
                  // This is the last character of the last folder. Skip past it.
                  startIndex = url.LastIndexOf('/', startIndex - 1);
              }
              string localDownloadFile = url.Substring(startIndex + 1);
              // GetTempPath ends with a separator, so plain concatenation forms a valid path.
              _curLocalFile = String.Format("{0}{1}", Path.GetTempPath(), localDownloadFile);
          }
  
          /// <summary>
          /// CancelAsync only sets CancellationPending; the read loop in OnStartDownload polls it
          /// between reads and then stops.
          /// </summary>
          private void progressReceiver_CancelDownload(object sender, EventArgs e)
          {
              // Request to cancel the current download we're performing.
              if (DownloadThread.IsBusy && !DownloadThread.CancellationPending)
              {
                  DownloadThread.CancelAsync();
              }
          }
  
          /// <summary>
          /// Filled by GetLatestVersionAtServer; these keep earlier values when the server XML has
          /// no package node.
          /// </summary>
          public int CoreCompatibilityVersionOnServer { get; set; }
          public string VersionOnServer { get; private set; }
          public string UpdateURL { get; private set; }
          public string ChangeLogURL { get; private set; }

          /// <summary>
          /// Clears the update notification; a missing main menu is tolerated.
          /// </summary>
          public void RemoveUpdateNotification()
          {
              if (MainMenu != null)
                  MainMenu.DisplaySoftwareUpdateNotification("Update Available", false, null);
          }
  
          /// <summary>
          /// Open a window for the user, listing the release notes for the newer version of the software,
          /// and asks the user if he wants to download and install this new version or not.
          /// </summary>
          public void QueryUserToDownloadNewVersion()
          {
              // Opened even when nothing newer exists, so a user-requested check always shows the
              // current state.
              SoftwareUpdateDialog msgBox = new SoftwareUpdateDialog(_currentVersion, VersionOnServer);
              msgBox.SetDownload(this, ChangeLogURL, UpdateURL, CoreCompatibilityVersionOnServer);
              // Repeats the full plugin query, with its web reads, on the calling thread before
              // the dialog appears.
              IEnumerable<DevicePluginSoftwareInfo> pluginUpdates = GetLatestVersionFromPluginProviders();
              msgBox.SetPluginUpdates(pluginUpdates);
              if (null != OwningWindow)
              {
                  // Gives the WPF dialog the WinForms window as owner so it can be centered over
                  // it.
                  WindowsFormsUtil.SetOwnerOfWindow(OwningWindow, msgBox);
                  msgBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
              }
              // Modal; blocks until the user closes the dialog.
              msgBox.ShowDialog();
          }
  
          private void GetLatestVersionAtServer(string itemId = "OSA")
          {
              // With UseLocalURLForUpdate set, a per-item XML file in a fixed local folder
              // replaces the web service; otherwise the item id is sent as a query parameter.
              var url = _settings.UseLocalURLForUpdate ? "file://C:/Temp/ThorSpectraSetup/check_updates_" + itemId + ".xml" : "https://www.vendor.example/api/software_pages/check_updates?ItemID=" + itemId;
              var serverXml = _webReader.Read(new Uri(url));
              // The package node is the parent of the first core-compatibility element anywhere in
              // the document; without one, it falls back to the ItemID/SoftwarePkg path from the
              // root, and the null-conditional chain tolerates a null document.
              XmlNode softwarePkgCheck = serverXml?.GetElementsByTagName("ThorSpectraCoreCompatibilityVersion")?.Cast<XmlNode>().FirstOrDefault()?.ParentNode;
              if (softwarePkgCheck == null)
              {
                  softwarePkgCheck = serverXml?.SelectSingleNode("ItemID/SoftwarePkg");
              }
              XmlNode softwarePkg = softwarePkgCheck ;
              if (null != softwarePkg)
              {
                  // Missing child elements leave these properties null.
                  VersionOnServer = softwarePkg.SelectSingleNode("VersionNumber")?.InnerText;
                  UpdateURL = softwarePkg.SelectSingleNode("DownloadLink")?.InnerText;
                  ChangeLogURL = softwarePkg.SelectSingleNode("ChangeLog")?.InnerText;
                  string coreVersionURL = softwarePkg.SelectSingleNode("ThorSpectraCoreCompatibilityVersion")?.InnerText;
                  int temp;
                  // A missing or non-numeric compatibility value becomes 0.
                  CoreCompatibilityVersionOnServer = int.TryParse(coreVersionURL, out temp) ? temp : 0;
              }
          }
  
          /// <summary>
          /// Builds the update list in three parts: one entry per loaded plugin, one per plugin
          /// that failed to load, and a final entry for the core software; each entry costs one
          /// read.
          /// </summary>
          private IEnumerable<DevicePluginSoftwareInfo> GetLatestVersionFromPluginProviders()
          {
              var updateInfos = new List<DevicePluginSoftwareInfo>();
  
              // A null loader result returns an empty list, without the core entry.
              PluginLoaderResult<LinkedList<IPluginInfo>> q = PluginLoader.LoadPlugins<IPluginInfo>(true);
              if (q == null)
                  return updateInfos;
  
              foreach (var info in q.Data)
              {
                  // The text after the last '=' of the plugin's update URL serves as its item id,
                  // e.g. "...?ItemID=ABC" gives "ABC"; it is used only in local mode, which falls
                  // back to a shared plugin file when no per-item file exists.
                  string[] plugin = info.GetPluginUpdateURL().Split('=');
                  var s = plugin.Last();
                  var updatedUrl = _settings.UseLocalURLForUpdate ? (File.Exists("C:/Temp/ThorSpectraSetup/check_updates_" + s + ".xml") ? "file://C:/Temp/ThorSpectraSetup/check_updates_" + s + ".xml" : "file://C:/Temp/ThorSpectraSetup/check_updates_Plugin.xml") : info.GetPluginUpdateURL();
                  var device = GetDevicePluginSoftwareInfo(updatedUrl);
                  device.Name = info.GetPluginName();
                  device.CurrentVersion = info.GetPluginVersion();
                  device.CurrentCoreCompatibilityVersion = (int)info.GetOSACoreCompatibilityVersion();
                  updateInfos.Add(device);
              }
  
              // Only failures that the loader result also lists as missing an implementation or as
              // having load errors get an entry.
              IEnumerable<string> brokenPlugins = _deviceManager?.PluginLoadFailures;
              foreach (var pluginName in brokenPlugins)
              {
                  if (q.FilesMissingImplementation.Contains(pluginName) ||
                      q.FilesWithLoadErrors.Contains(pluginName))
                  {
                      // Four known file names map to fixed item ids; any other name uses the text
                      // between "plugin_" and ".dll", e.g. "Plugin_Foo.dll" lowercases to
                      // "plugin_foo.dll" and gives "foo"; these URLs ignore the local-file
                      // setting.
                      var pluginFilename = Path.GetFileName(pluginName)?.ToLower();
                      var nameSplit = pluginFilename.Replace("plugin_", "").Replace(".dll", "");
                      var url = Equals(pluginFilename, "plugin_hg.dll") ? "https://www.vendor.example/api/software_pages/check_updates?ItemID=HG" :
                                  Equals(pluginFilename, "plugin_ccs.dll") ? "https://www.vendor.example/api/software_pages/check_updates?ItemID=CCS" :
                                  Equals(pluginFilename, "plugin_raman.dll") ? "https://www.vendor.example/api/software_pages/check_updates?ItemID=RASP" :
                                  Equals(pluginFilename, "plugin_compactspectrometer.dll") ? "https://www.vendor.example/api/software_pages/check_updates?ItemID=CCT" :
                                  "https://www.vendor.example/api/software_pages/check_updates?ItemID=" + nameSplit;
                      var device = GetDevicePluginSoftwareInfo(url);
                      // Underscores are doubled, e.g. "plugin_x.dll" becomes "plugin__x.dll".
                      device.Name = Path.GetFileName(pluginName)?.Replace("_", "__");
                      device.Description = "Plugin could not load, please check for updates";
                      device.CurrentCoreCompatibilityVersion = null;
                      // Placeholder values mark the entry as a plugin that is not loaded.
                      device.CurrentVersion = "0.0";
                      updateInfos.Add(device);
                  }
              }
  
              // Reads the same source as GetLatestVersionAtServer, paired with the running GUI
              // version.
              string url1 = _settings.UseLocalURLForUpdate ? "file://C:/Temp/ThorSpectraSetup/check_updates_OSA.xml" : "https://www.vendor.example/api/software_pages/check_updates?ItemID=OSA";
              var core = GetDevicePluginSoftwareInfo(url1);
              core.Name = "OSA Device Plugin";
              core.CurrentVersion = _versionInfoReader.GUIVersion;
              core.CurrentCoreCompatibilityVersion = 0;
              updateInfos.Add(core);
  
              return updateInfos;
          }
  
          /// <summary>
          /// Returns a default info object when the XML or package node is missing; otherwise
          /// plugin-specific elements win over general ones, e.g. PluginVersionNumber over
          /// VersionNumber.
          /// </summary>
          private DevicePluginSoftwareInfo GetDevicePluginSoftwareInfo(String url)
          {
              var result = new DevicePluginSoftwareInfo();
              var serverXml = _webReader.Read(new Uri(url, UriKind.Absolute));
              XmlNode softwarePkgCheck = serverXml?.GetElementsByTagName("ThorSpectraCoreCompatibilityVersion")?.Cast<XmlNode>().FirstOrDefault()?.ParentNode;
              if(softwarePkgCheck == null)
              {
                  softwarePkgCheck = serverXml?.SelectSingleNode("ItemID/SoftwarePkg");
              }
              XmlNode softwarePkg = softwarePkgCheck;
              if (null != softwarePkg)
              {
                  result = new DevicePluginSoftwareInfo
                  {
                      Description = softwarePkg.SelectSingleNode("PackageName")?.InnerXml,
                      ServerVersion = softwarePkg.SelectSingleNode("PluginVersionNumber")?.InnerXml ?? softwarePkg.SelectSingleNode("VersionNumber")?.InnerXml,
                      DownloadUrl = softwarePkg.SelectSingleNode("PluginUpdateLink")?.InnerXml ?? softwarePkg.SelectSingleNode("DownloadLink")?.InnerXml,
                      MoreInfoUrl = softwarePkg.SelectSingleNode("MoreInfo")?.InnerXml,
                      ChangeLogUrl = softwarePkg.SelectSingleNode("ChangeLog")?.InnerXml
                  };
                  int temp;
                  // Unlike GetLatestVersionAtServer, a missing or non-numeric compatibility value
                  // gives null here, not 0.
                  result.CoreCompatibilityVersionServer = (int.TryParse(softwarePkg.SelectSingleNode("ThorSpectraCoreCompatibilityVersion")?.InnerXml, out temp)
                          ? temp
                          : (int?) null);
              }
  
              return result;
          }
  
          /// <summary>
          /// Worker body on the background thread; it streams the URL into the temp file and
          /// reports throttled progress.
          /// </summary>
          private void OnStartDownload(object sender, DoWorkEventArgs e)
          {
              var bgWorker = sender as IBackgroundWorker;
              long totalTimeMsec = 0;
              long totalBytesCopied = 0;
              int curProgress = -1;
              // The using block disposes the arguments, and so the reader, on every exit: cancel,
              // end of stream or caught error.
              using (UpdateCheckArguments downloadArgs = e.Argument as UpdateCheckArguments)
              {
                  Uri url = downloadArgs.Url;
                  INetworkFileReader reader = downloadArgs.Reader;
  
                  try
                  {
                      // Set for the whole transfer and cleared in finally; IsDownloadingUpdate in
                      // the update manager reads it.
                      IsDownloading = true;
                      reader.URL = url;
                      // A size of zero or less switches progress reporting to kilobytes copied.
                      long totalSizeInBytes = reader.GetFileSize_Bytes();
  
                      int bufferSize = 512 * 1024;
                      byte[] readBuf = new Byte[bufferSize];
  
                      var stopWatch = new System.Diagnostics.Stopwatch();
                      long latestDownloadBytes = 0;
                      // FileMode.Create overwrites an earlier temp file of the same name.
                      using (var writer = _localFileInterface.CreateFileStream(_curLocalFile, FileMode.Create))
                      {
                          while (true)
                          {
                              // Check if the background thread wants to cancel the read-operation.
                              if (bgWorker.CancellationPending)
                              {
                                  // Marking the result cancelled makes OnDownloadDone delete the
                                  // partial file.
                                  e.Cancel = true;
                                  return;
                              }
  
                              // Read a bit more, measure the total time used during read ops. (Different systems reading data faster).
                              stopWatch.Restart();
                              int numReadBytes = reader.Read(readBuf, bufferSize);
                              // Zero bytes marks the end of the stream; returning closes the
                              // writer and reader, and the worker completes as a success.
                              if (0 == numReadBytes)
                              {
                                  // Reached the end of the data-stream.
                                  return;
                              }
                              stopWatch.Stop();
                              totalBytesCopied += numReadBytes;
                              // Only time spent inside Read is summed; writes are not timed.
                              totalTimeMsec += stopWatch.ElapsedMilliseconds;
  
                              writer.Write(readBuf, 0, numReadBytes);
  
                              // Example: 3 MiB copied of 10 MiB gives floor(30.0) = 30; with an
                              // unknown size, 2048 KiB copied gives 2048.
                              int newProgress = (totalSizeInBytes > 0) ? (int)Math.Floor((100.0 * totalBytesCopied) / totalSizeInBytes)
                                                                                : (int)(totalBytesCopied / (1024));
                              if (newProgress > curProgress)
                              {
                                  // Reports only when the value rises and more than 200 ms of read
                                  // time has passed since the last report, e.g. last report at
                                  // 1000 ms, next one after 1200 ms.
                                  if ((totalTimeMsec - 200) > latestDownloadBytes)
                                  {
                                      bgWorker.ReportProgress(newProgress, new DownloadProgress(totalSizeInBytes, totalBytesCopied, totalTimeMsec));
                                      curProgress = newProgress;
                                      latestDownloadBytes = totalTimeMsec;
                                  }
                              }
                          }
                      }
                  }
                  catch (IOException ioEx)
                  {
                      // Write errors cancel the download so its partial file is deleted; other
                      // exception types reach OnDownloadDone through e.Error.
                      TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to write file during data download. Error message was: " + ioEx);
                      e.Cancel = true;
                      return;
                  }
                  catch (NotSupportedException supEx)
                  {
                      TraceLogGUI.AddTrace(TraceLogLevel.Error, "Writ to file was not supported during data download. Error message was: " + supEx);
                      e.Cancel = true;
                      return;
                  }
                  finally
                  {
                      IsDownloading = false;
                  }
              }
          }
          /// <summary>
          /// On cancel or error the temp file is deleted and the receiver learns whether it was a
          /// cancellation; on success the receiver gets the path first, then the base class.
          /// </summary>
          private void OnDownloadDone(object sender, RunWorkerCompletedEventArgs e)
          {
              if (e.Cancelled || null != e.Error)
              {
                  _localFileInterface.DeleteFile(_curLocalFile);
                  _progressReceiver.OnDownloadFailed(e.Cancelled);
              }
              else
              {
                  _progressReceiver.OnDownloadComplete(_curLocalFile);
                  OnDownloadComplete(_curLocalFile);
              }
          }
  
          private void OnDownloadProgress(object sender, ProgressChangedEventArgs e)
          {
              // UserState is the DownloadProgress passed to ReportProgress in OnStartDownload.
              _progressReceiver.OnUpdateProgress(e.ProgressPercentage, (DownloadProgress)e.UserState);
          }
  
          /// <summary>
          /// Carries the reader and URL into RunWorkerAsync and owns the reader, disposing it once;
          /// the finalizer path leaves the reader alone.
          /// </summary>
          private class UpdateCheckArguments : IDisposable
          {
              private bool _isDisposed;
              public UpdateCheckArguments(INetworkFileReader reader, Uri url)
              {
                  Reader = reader;
                  Url = url;
                  _isDisposed = false;
              }
              public void Dispose()
              {
                  Dispose(true);
                  GC.SuppressFinalize(this);
              }
              ~UpdateCheckArguments()
              {
                  Dispose(false);
              }
              protected virtual void Dispose(bool disposing)
              {
                  if (_isDisposed)
                      return;
                  if(disposing)
                  {
                      if(null != Reader)
                      {
                          Reader.Dispose();
                          Reader = null;
                      }
                  }
                  _isDisposed = true;
              }
  
              public INetworkFileReader Reader { get; private set; }
              public Uri Url { get; private set; }
          }
      }
  }
