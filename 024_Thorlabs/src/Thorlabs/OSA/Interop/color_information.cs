/*
 * Groups x, y and z values for two observer angles with the main wavelength, color purity and
 * correlated color temperature, plus a status code and a 512-byte inline message.
 */
#pragma warning disable 1591, 1573

namespace Thorlabs.OSA.Interop
{
    public struct color_information
    {
        public double CIE1932_2Deg_x;

        public double CIE1932_2Deg_y;

        public double CIE1932_2Deg_z;

        public double CIE1932_10Deg_x;

        public double CIE1932_10Deg_y;

        public double CIE1932_10Deg_z;

        public double mainWavelength;

        public double colorPurity;

        public double correlatedColorTemperature;

        public int returnCode;

        public unsafe fixed sbyte userMessage[512];
    }
}
