namespace RalleLin.Devices
{
    /// <summary>
    /// Interface for an object that can acquire a certain number of spectra as quickly as possible
    /// in a fashion that is synchronized as much as possible to the underlying triggers of the
    /// instrument.
    /// </summary>
    public interface ISynchronousSpectrumCollection
    {
        /// <summary>
        /// Set once the count asked for in CollectSpectra is reached or acquisition stops.
        /// </summary>
        bool Finished { get; }
        void CollectSpectra(int number);
        /// <summary>
        /// Dispose is declared here directly instead of through IDisposable, so using blocks do not
        /// apply.
        /// </summary>
        void Dispose();
        void StopAcquisition();
    }
}
