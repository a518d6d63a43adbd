using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Forms;
using RalleLin;
using RalleLin.FileIO;
using RalleLin.Network;
using RalleLin.Plugins;
using RalleLin.Threading;
using FTSUserInterface.Controllers;
using FTSUserInterface.Controls;
using FTSUserInterface.Dialogs;
using System;
using System.ComponentModel;
using System.Runtime.Remoting.Messaging;

namespace FTSUserInterface.Network
{
    /// <summary>
    /// Software update check on a separate thread
    /// </summary>
    public class SoftwareUpdateCheck : IActionController
    {

        SoftwareUpdateChecker checker;
        // Added these now that the SoftwareUpdateChecker constructor needs them
        private IDeviceManagerWithPlugins _deviceManager;
        private SoftwareSettings _softwareSettings;

        /// <summary>
        /// Creates a SoftwareUpdateCheck controller that can be used to check
        /// for software updates. It is not valid to call DoAction unless MainMenu has been specified
        /// </summary>
        /// <param name="deviceManager"></param>
        /// <param name="softwareSettings"></param>
        public SoftwareUpdateCheck(IDeviceManagerWithPlugins deviceManager, SoftwareSettings softwareSettings)
        {
            // Both are kept and passed to every checker CreateChecker builds.
            _deviceManager = deviceManager;
            _softwareSettings = softwareSettings;
        }
        
        /// <summary>
        /// Check if we are connected to the internet
        /// </summary>
        /// <returns>True iff we are connected to the internet</returns>
        public static bool IsConnectedToInternet()
        {
            try
            {
                var ping = new Ping();
                // Waits at most 1000 ms. Any exception, as well as a missing or unsuccessful
                // reply, counts as offline.
                var reply = ping.Send("vendor.example", 1000);
                return reply != null && reply.Status == IPStatus.Success;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Perform the software update check operations
        /// </summary>
        public void Run()
        {
            if (!IsConnectedToInternet())
            {
                System.Windows.MessageBox.Show("This computer can not connect to vendor.example, please check the network connection and try again.",
                    "No Network",
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // This overload keeps no checker, so IsUpdateAvailable returns false afterwards and
            // DoAction cannot use this check.
            checker = null;
            SoftwareUpdateChecker newChecker = CreateChecker();
            newChecker.RunCheck(false);
        }

        /// <summary>
        /// Window that owns the dialogs shown by the update checker
        /// </summary>
        public Form OwningWindow { get; set; }

        public FTSUserInterface.Dialogs.PleaseWaitOverlay Overlay{get;set;}

        /// <summary>
        /// Perform the software update check operations with the given main menu controls
        /// </summary>
        public void Run(IMainMenu mainMenu)
        {
            // The checker is kept for IsUpdateAvailable and DoAction. DoAction needs this overload
            // to have run first; otherwise the field is null.
            checker = CreateChecker();
            checker.MainMenu = mainMenu;
            checker.RunCheck(true);
        }
        
        /// <summary>
        /// Verify if a software update is available
        /// </summary>
        /// <returns>True iff software update is available</returns>
        public bool IsUpdateAvailable()
        { return checker != null && checker.IsUpdateAvailable(); }
        /// <summary>
        /// Do the checked action - query user to download new version
        /// </summary>
        public void DoAction()
        {
            checker.RemoveUpdateNotification();
            checker.QueryUserToDownloadNewVersion();
        }
        #region Private methods
        
        /// <summary>
        /// Create and initialize software update checker
        /// </summary>
        private SoftwareUpdateChecker CreateChecker()
        {
            // OwningWindow and Overlay are read when the checker is created, so they must be set
            // before either Run overload is called.
            SoftwareUpdateChecker checker = new SoftwareUpdateChecker(
                new HTTPWebServiceReader(),
                new VersionInfo(),
                this,
                new RalleLin.Threading.BackgroundWorker(),
                new FileSystem(), _deviceManager, PluginLoader.Instance, _softwareSettings);
            checker.OwningWindow = OwningWindow;
            checker.SetOverlay(Overlay);
            return checker;
        }


        #endregion
    }
}
