/*
 * Exposes the parameters of a fit function held in library memory, with checked access by index.
 * After FreeFunction the pointer is null, so the count reads 0 and every indexed access throws.
 */
namespace SelteTia
{
    /// <summary>
    /// Parameters of a library fit function.
    /// </summary>
    public partial class FTSFunc
    {
        private unsafe void FreeFunction()
        {
            Module1.FreeFunction(this.data);
            this.data = null;
        }

        public unsafe uint NumberOfParameters
        {
            get { return null == data ? 0u : data->numberOfParameters; }
        }

        private unsafe FTSFunctionParameter* Parameter(uint index)
        {
            // With three parameters, indices 0 to 2 pass and 3 throws; a freed function throws for
            // any index.
            if (null == data || index >= data->numberOfParameters)
            {
                throw new System.ArgumentOutOfRangeException("index", index, "The function has no parameter of this index.");
            }
            return data->parameters[index];
        }

        public unsafe double GetParameterValue(uint index)
        {
            return Parameter(index)->Value;
        }

        public unsafe double GetParameterError(uint index)
        {
            return Parameter(index)->Error;
        }

        /// <summary>
        /// A fixed parameter keeps its value in a fit.
        /// </summary>
        public unsafe void SetParameterFix(uint index, bool fix)
        {
            // The library flag is stored as the byte 1 or 0.
            Parameter(index)->fixedValue = fix ? (byte)1 : (byte)0;
        }
    }
}
