/*
 * Holds a spectrometer index and, in SetToDefault, passes it to
 * Module1.FTS_SetAutoStoreOptions_Default without checking any result.
 */
using SelteTia;

namespace SelteTia
{
    public class AutomaticFileStoreOptions
    : IAutoStoreOptions
    {
        private ushort m_spectrometerIndex;

        public AutomaticFileStoreOptions(ushort spectrometerIndex)
        {
            m_spectrometerIndex = spectrometerIndex;
        }

        public virtual void SetToDefault()
        {
            Module1.FTS_SetAutoStoreOptions_Default(m_spectrometerIndex);
        }

        
    }
}
