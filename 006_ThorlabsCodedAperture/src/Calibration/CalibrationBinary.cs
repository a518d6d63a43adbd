namespace Thorlabs.CodedAperture.Calibration
{
    /// <summary>
    /// Adds a finalizer so the base cleanup also runs when Dispose is never called.
    /// </summary>
    public class CalibrationBinary : Calibration
    {
        public CalibrationBinary(string logPath, int lasers, bool withLogs) : base(logPath, lasers, withLogs)
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        ~CalibrationBinary()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: false);
        }
    }
}
