  using System;
  using System.Collections.Generic;
  using System.Xml.Linq;
  using FTSUserInterface.Controllers;
  using RalleLin;
  using RalleLin.FileIO;
  using RalleLin.XML;
  
  namespace FTSUserInterface.Network
  {
      /// <summary>
      /// Manages information about the new software updates that will be received from web service.
      /// </summary>
      internal class SoftwareUpdateManager : ISoftwareUpdateManager, IConfigurableComponent
      {
          /// <summary>
          /// Passed as the only argument when starting the installer.
          /// </summary>
          private static readonly string s_SilentMode = "/SILENT";
          private string _downloadedUpdateInstaller;
          private Controllers.FileIO.IFileUnzip _zipManager;
          private IFileSystem _fileSystem;
          private ISystemController _system;
          private IFileDownloader _currentDownload;
          private HashSet<string> _ignoredVersions;
  
          public SoftwareUpdateManager()
              : this (new Controllers.FileIO.FileUnzipper(), new SystemController(), new RalleLin.FileIO.FileSystem())
          {
              // Saved settings are loaded only here; the injecting constructor starts with no
              // ignored versions.
              DialogConfiguration.Load(this);
          }
  
          public SoftwareUpdateManager(Controllers.FileIO.IFileUnzip zipManager, ISystemController system, IFileSystem fileSystem)
          {
              _downloadedUpdateInstaller = null;
              _zipManager = zipManager;
              _system = system;
              _fileSystem = fileSystem;
              _currentDownload = null;
          }
          #region IConfigurableInterface Members
          public bool SynchronizeConfiguration { get; set; }
          private static readonly string XML_IgnoredVersion = "IgnoredVersion";
          public XElement Configuration
          {
              get
              {
                  // Only the ignored versions are persisted. With none, the element is written
                  // without children.
                  var config = new RalleLin.XML.DialogConfiguration(GetType().Name);
                  if(null != _ignoredVersions)
                  {
                      foreach(string vers in _ignoredVersions)
                      {
                          config.Add(new XElement(XML_IgnoredVersion, vers));
                      }
                  }
                  return config;
              }
              set
              {
                  if(null == value)
                  {
                      return;
                  }
                  // Loaded versions are merged into the existing set rather than replacing it, and
                  // duplicates collapse. The set is created only when at least one element is
                  // present.
                  foreach(XElement vers in value.Elements(XML_IgnoredVersion))
                  {
                      if(null == _ignoredVersions)
                      {
                          _ignoredVersions = new HashSet<string>();
                      }
                      _ignoredVersions.Add(vers.Value);
                  }
              }
          }
          #endregion
          /// <summary>
          /// Tells the configuration manager not to notify the user of the availability of an update until a newer version 
          /// is released.
          /// </summary>
          /// <param name="currentVersion">The current GUI version before the update is downloaded.</param>
          /// <param name="updateVersion">The version of the software which should be ignored.</param>
          public void IgnoreUpdate(string currentVersion, string updateVersion)
          {
              if(null == _ignoredVersions)
              {
                  _ignoredVersions = new HashSet<string>();
              }
              _ignoredVersions.Add(updateVersion);
              // Without SynchronizeConfiguration, the ignore lasts only for this session unless
              // the configuration is saved elsewhere.
              if(SynchronizeConfiguration)
              {
                  DialogConfiguration.Save(this);
              }
          }
          /// <summary>
          /// Returns true if the provided update version has been marked to be ignored by the user.
          /// </summary>
          /// <param name="updateVersion">The version of the software which may be marked as ignored.</param>
          /// <returns>True if the version is marked as ignored</returns>
          public bool IsIgnoredUpdate(string updateVersion)
          {
              // The match is an exact string comparison, so "1.2" and "1.2.0" are different
              // versions.
              return (null != _ignoredVersions) && _ignoredVersions.Contains(updateVersion);
          }
  
          /// <summary>
          /// Register the current software download so that this object can check whether an update
          /// is being downloaded, and watch for the actual installer (when finished downloading it).
          /// </summary>
          /// <param name="downloader">The downloader which will handle the share of the data.</param>
          public void RegisterUpdateDownload(IFileDownloader downloader)
          {
              _currentDownload = downloader;
          }
          /// <summary>
          /// Returns a flag telling whether an update is currently being downloaded or not.
          /// </summary>
          /// <returns>True if either the download is still in progress or if the installer has been downloaded
          /// but not yet run.</returns>
          public bool IsDownloadingUpdate()
          {
              // Once an installer file exists on disk, this reports false even if the downloader
              // still reports activity.
              if((null == _currentDownload) || HasInstallerToRun())
              {
                  return false;
              }
              return _currentDownload.IsDownloading;
          }
          /// <summary>
          /// Registers the local file being the installer for the newer version of the software.
          /// </summary>
          /// <param name="localFileNameIncludingPath">The path and the file name of the installer file.
          /// The installer must have been downloaded and reside locally on the machine.</param>
          /// <exception cref="ArgumentNullException">Thrown if the provided file name is null.</exception>
          /// <exception cref="ArgumentException">Thrown if the provided file name does not reside on disk.</exception>
          public void RegisterDownloadedInstaller(string localFileNameIncludingPath)
          {
              if(null == localFileNameIncludingPath)
              {
                  throw new ArgumentNullException("localFileNameIncludingPath", "The local file name must not be null.");
              }
              if(!_fileSystem.DoesFileExist(localFileNameIncludingPath, false))
              {
                  throw new ArgumentException("The downloaded installer must be an existing file.", "localFileNameIncludingPath");
              }
              _downloadedUpdateInstaller = localFileNameIncludingPath;
          }
          /// <summary>
          /// Returns true if an installer is locally available that can be started.
          /// </summary>
          /// <returns>Returns true if the system is ready to start the installer file.</returns>
          public bool HasInstallerToRun()
          {
              // File existence is checked on every call, so deleting the installer makes this
              // false.
              return (null != _downloadedUpdateInstaller) && _fileSystem.DoesFileExist(_downloadedUpdateInstaller, false);
          }
          /// <summary>
          /// Run the downloaded installer file (only if it has been downloaded). If it hasn't been downloaded an
          /// exception gets thrown. If any other installer-file is running, this method hangs until that installation is
          /// complete.
          /// </summary>
          /// <exception cref="InvalidOperationException">Thrown if this method is invoked at a point in time when it cannot 
          /// sensibly complete the operation.</exception>
          public void RunInstaller()
          {
              if(!HasInstallerToRun())
              {
                  throw new InvalidOperationException("Cannot run an installer unless an installation package has been downloaded.");
              }
              if (_zipManager.IsZipArchive(_downloadedUpdateInstaller))
              {
                  // For a zip archive, the extracted executable replaces the archive path and is
                  // what gets started.
                  _downloadedUpdateInstaller = _zipManager.ExtractExecutableFromArchive(_downloadedUpdateInstaller);
              }
              _system.StartProcess(_downloadedUpdateInstaller, s_SilentMode);
              // When installer is finished running, we can release this resource. It won't be used ever again after this point.
              _downloadedUpdateInstaller = null;
          }
      }
  }
