/*
 * Maps the version text a Jeti board reports onto a FirmwareGeneration and a cleaned-up version
 * string, which CommandFactory stores. Null, empty or unrecognised text gives Initial.
 */
namespace Thorlabs.ManagedDevice.JetiBoardDriver.API
{
    using System;

    internal static class FirmwareDefinition
    {
        public const FirmwareGeneration DefaultFirmwareGeneration = FirmwareGeneration.Add13and14;
        public const string FirstReleaseFirmwareVersion = "1.2.0";
        public const string Add13and14FirmwareVersion = "1.4.0";

        public static FirmwareGeneration GetVersion(string version, out string validVersion)
        {
            validVersion = string.Empty;
            if (version is object && !string.IsNullOrEmpty(version))
            {
                // Upper-cases the text and deletes fixed tokens, then keeps the first
                // space-separated word. A word containing "1.2.0" is matched before one containing
                // "1.4.0". Any other word is returned as validVersion with Initial.
                version = version.Trim(' ').ToUpper().Replace("SPECFIRM_", string.Empty).Replace("_THORLABS ", string.Empty).Replace("PE65", string.Empty).Replace("VERSION ", string.Empty);
                string[] values = version.Split(' ');
                string firmware = values[0];
                if (!string.IsNullOrEmpty(firmware))
                {
                    if (firmware.Contains(FirstReleaseFirmwareVersion))
                    {
                        validVersion = FirstReleaseFirmwareVersion;
                        return FirmwareGeneration.FirstRelease;
                    }
                    if (firmware.Contains(Add13and14FirmwareVersion))
                    {
                        validVersion = Add13and14FirmwareVersion;
                        return FirmwareGeneration.Add13and14;
                    }
                    validVersion = firmware;
                }
            }
            return FirmwareGeneration.Initial;
        }
    }
}
