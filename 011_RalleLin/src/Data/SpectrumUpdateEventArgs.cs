using SelteTia;
using System;

namespace RalleLin.Data
{
    /// <summary>
    /// Encapsulates an event arguments pointing to an updated spectrum.
    /// </summary>
    public class SpectrumUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event arguments with an updated spectrum.
        /// </summary>
        /// <param name="updatedSpectrum">The updated spectrum being stuck in the event arguments.</param>
        public SpectrumUpdateEventArgs(ISpectrum updatedSpectrum)
        {
            // The reference is kept as passed; no copy is made here.
            this.Data = updatedSpectrum;
        }
        /// <summary>
        /// Gets the spectrum that was updated.
        /// </summary>
        public ISpectrum Data
        {
            get;
            // The setter is private, so handlers cannot swap the spectrum after the event is
            // raised.
            private set;
        }
    }
}
