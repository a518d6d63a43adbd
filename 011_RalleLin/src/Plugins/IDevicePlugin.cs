using System.Collections.Generic;
using System.Drawing;
using System.Xml.Linq;

namespace RalleLin.Plugins
{
    /// <summary>
    /// Base for spectrum and single-value device plugins. InitializeDevices reports how many
    /// devices it detected, and GetDeviceNum how many are known now. Buttons missing from
    /// GetDeviceSpecificButtons stay Enabled, so an empty list leaves all of them enabled.
    /// </summary>
    public interface IDevicePlugin
    {
        string Name { get; }
        Image Icon { get; }
        string Description { get; }
        List<KeyValuePair<string, string>> GetHelpFiles();

        /// <summary>
        /// Lists the series of devices exposed by this plugin.
        /// At least one element must be returned and each element must be unique.
        /// Special elements are:
        ///     'OSA1' Standard FFT based devices
        ///     'TSP01' PHASE-SHIFT specific devices
        /// </summary>
        string Group { get; }
        string SubGroup { get; }
       
        /// <summary>
        /// Gets or sets the string of the configuration to this plugin.
        /// </summary>
        XElement Configuration { get; set; }
        List<string> SeriesIdentifiers { get; }

        /// <summary>
        /// Loads instrument drivers or libraries to initialize the devices and store all devices that are connected to the PC and which are used by this plugin.
        /// </summary>
        /// <returns>The number of detected devices should be returned.</returns>
        /// <remarks>
        /// This is called by the external software wrapper to initialize this plugin.
        /// </remarks>
        uint InitializeDevices();

        /// <summary>
        /// Returns the number of currently known devices.
        /// </summary>
        uint GetDeviceNum();

        /// <summary>
        /// This method returns all buttons the should be displayed to the user and in which state they should be shown.
        /// If a specified button is not returned, its state defaults to 'Enabled'.
        /// If it is not specified and it appears in the return list as 'Enabled' multiple times in different states, a state of 'Enabled' will be assumed.
        /// </summary>
        /// <param name="seriesIdentifier">Series of the device</param>
        /// <returns>The list of buttons who's appearance should be altered</returns>
        IReadOnlyList<KeyValuePair<ButtonHideIdentifier, ButtonState>> GetDeviceSpecificButtons(string seriesIdentifier);
    }
}
