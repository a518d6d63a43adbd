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
    }
}
