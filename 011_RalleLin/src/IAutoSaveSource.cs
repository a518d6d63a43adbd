using System;
using RalleLin.Data;

namespace RalleLin
{
    /// <summary>
    /// Implemented by anything that feeds spectra to auto save, which subscribes to
    /// OnSpectrumUpdated.
    /// </summary>
    public interface IAutoSaveSource
    {
        /// This event is fired whenever a new trace including metadata is available.
        event EventHandler<SpectrumUpdateEventArgs> OnSpectrumUpdated;
    }
}
