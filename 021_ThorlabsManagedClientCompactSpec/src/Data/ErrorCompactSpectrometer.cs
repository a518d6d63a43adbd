/*
 * A single error entry with a kind, a message that falls back to a fixed text when empty, and a
 * Circulate flag that ErrorController reads to decide whether the entry is reported.
 */
namespace Thorlabs.ManagedClient.CompactSpectrograph.Data
{
    public sealed class ErrorCompactSpectrometer
    {
        public enum StateError
        {
            None = 0,
            Connection = 10,
            Saturation = 20,
            Spectrometer = 30,
            Plugin = 40,
            ForcedDisable = 50,
            OperationCanceled = 60,
        }

        /// <summary>
        /// Kind and Message have internal setters so ErrorController can switch one entry between
        /// connection and forced-disable states.
        /// </summary>
        public StateError Kind { get; internal set; }

        public bool Circulate { get; set; }

        public string Message { get; internal set; } = string.Empty;

        public ErrorCompactSpectrometer(StateError kind, string message)
        {
            Kind =kind;
            if (string.IsNullOrEmpty(message))
            {
                Message = "No additional information available.";
                return;
            }

            Message = message;
        }
    }
}
