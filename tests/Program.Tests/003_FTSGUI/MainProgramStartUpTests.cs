using System;
using System.IO;
using FTSGUI;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.FileIO;
using Xunit;

namespace Program.Tests.FTSGUITests
{
    /// <summary>
    /// The start of the main program as Module1.Main makes it before the main window exists. On
    /// this machine MainViewController cannot be loaded, because one of its fields has the type of
    /// a WPF window, so the path ends with the controller collection it is built from.
    /// </summary>
    [Collection("RalleLin")]
    public class MainProgramStartUpTests : IDisposable
    {
        private readonly string _settingsFile = ApplicationData.GetApplicationDataFolder() + "UserSettings.xml";
        private readonly string _keptSettingsFile;

        public MainProgramStartUpTests()
        {
            // Settings a user left on this machine are put aside while the test writes its own.
            _keptSettingsFile = _settingsFile + "." + Guid.NewGuid().ToString("N");
            if (File.Exists(_settingsFile))
                File.Move(_settingsFile, _keptSettingsFile);
        }

        public void Dispose()
        {
            File.Delete(_settingsFile);
            if (File.Exists(_keptSettingsFile))
                File.Move(_keptSettingsFile, _settingsFile);
            GlobalData.UserSettings().SetTo(new SoftwareSettings());
        }

        [Fact]
        public void StartUpRestoresTheSettingsOfTheLastRunAndBuildsTheControllers()
        {
            // What the last run wrote on closing.
            var lastRun = new SoftwareSettings();
            lastRun.trace.Number = 7;
            using (var file = new UserSettingsFileHandler(lastRun))
                file.WriteSettings();

            Module1.SetupSystemSettings();
            Module1.SetupUserSettings(new string[0]);
            GlobalData.ApplicationHistory().LoadFromFile();

            Assert.Equal(Environment.UserName, GlobalData.SystemSettings().OperatorName);
            Assert.Equal(7, GlobalData.UserSettings().trace.Number);

            using (var analysisManager = new AnalysisManager())
            {
                var controllers = new UIControllerCollection(GlobalData.UserSettings(), GlobalData.DeviceManager(), analysisManager);
                Assert.NotNull(controllers);
                Assert.NotEmpty(analysisManager.GetAllKnownAnalysisModes());
            }
        }

        [Fact]
        public void DefaultSettingsArgumentOrAnUnreadableFileLeaveTheDefaults()
        {
            var lastRun = new SoftwareSettings();
            lastRun.trace.Number = 7;
            using (var file = new UserSettingsFileHandler(lastRun))
                file.WriteSettings();

            Module1.SetupUserSettings(new[] { "-DefaultSettings" });
            Assert.Equal((int)SoftwareSettings.DefaultNumberOfTraces, GlobalData.UserSettings().trace.Number);

            File.WriteAllText(_settingsFile, "<UserSettings><not closed");
            Module1.SetupUserSettings(new string[0]);
            Assert.Equal((int)SoftwareSettings.DefaultNumberOfTraces, GlobalData.UserSettings().trace.Number);
        }
    }
}
