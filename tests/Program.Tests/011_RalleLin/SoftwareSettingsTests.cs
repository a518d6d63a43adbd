using System.Linq;
using System.Xml.Linq;
using RalleLin;
using Xunit;

namespace Program.Tests.RalleLinTests
{
    [Collection("RalleLin")]
    public class SoftwareSettingsTests
    {
        /// <summary>
        /// Settings as a first start, -DefaultSettings or Settings ▸ Reset make them take log
        /// scaling (Lin/Log, Ctrl+L), which stores other units on both y axes.
        /// </summary>
        [Fact]
        public void FreshSettingsTakeLogScaling()
        {
            var settings = new SoftwareSettings();

            settings.yAxisScaling = AxisScaling.Log;

            Assert.Equal(AxisScaling.Log, settings.yAxisScaling);
            Assert.Equal(Unit.logCounts, settings.PrimaryYAxisUnit.ToInt());
            Assert.Equal(Unit.logCounts, settings.SecondaryYAxisUnit.ToInt());
        }

        /// <summary>
        /// Loading an element of the settings library copies the live settings and sets them back;
        /// the units and the secondary x axis the user chose stay on both.
        /// </summary>
        [Fact]
        public void CopiedSettingsKeepTheUnitsAndSecondaryXAxisTheUserChose()
        {
            var live = new SoftwareSettings();
            live.OscilloscopeSamplingDisplay.PrimaryYAxisUnit = new Percent();
            live.RawInterferogramDisplay.SecondaryYAxisUnit = new Counts();
            live.RawSpectrumDisplay.PrimaryYAxisUnit = new Percent();
            live.Graph.SecondaryXAxisOption = Unit.wavenumbers;

            var copy = new SoftwareSettings(live);

            foreach (SoftwareSettings settings in new[] { live, copy })
            {
                Assert.Equal(Unit.percent, settings.OscilloscopeSamplingDisplay.PrimaryYAxisUnit.ToInt());
                Assert.Equal(Unit.counts, settings.RawInterferogramDisplay.SecondaryYAxisUnit.ToInt());
                Assert.Equal(Unit.percent, settings.RawSpectrumDisplay.PrimaryYAxisUnit.ToInt());
            }
            Assert.Equal(Unit.wavenumbers, copy.Graph.SecondaryXAxisOption);
        }

        /// <summary>
        /// Settings saved and read again keep the secondary x axis; settings saved without it
        /// have none.
        /// </summary>
        [Fact]
        public void SavedSettingsKeepTheSecondaryXAxis()
        {
            var live = new SoftwareSettings();
            live.Graph.SecondaryXAxisOption = Unit.wavenumbers;
            XElement stored = live.Serialize();

            Assert.Equal(Unit.wavenumbers, new SoftwareSettings(stored).Graph.SecondaryXAxisOption);
            stored.Descendants("SecondaryXAxisOption").Remove();
            Assert.Equal(0, new SoftwareSettings(stored).Graph.SecondaryXAxisOption);
        }

        /// <summary>
        /// Settings stored with no traces are read and saved again.
        /// </summary>
        [Fact]
        public void SettingsWithNoTracesAreSavedAgain()
        {
            XElement stored = new SoftwareSettings().Serialize();
            stored.Descendants("Traces").Single().ReplaceAll(new XElement("TraceNum", 0));

            XElement saved = new SoftwareSettings(stored).Serialize();

            Assert.Equal("0", saved.Descendants("Traces").Single().Element("TraceNum").Value);
            Assert.Empty(saved.Descendants("Trace"));
        }
    }
}
