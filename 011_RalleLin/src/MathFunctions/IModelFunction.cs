using System.Collections.Generic;
using System.Xml.Linq;

namespace RalleLin.MathFunctions
{
    /// <summary>
    /// Parametric model that is edited through ListParameters and UpdateParameter, and exchanged
    /// with the native wrapper as an FTSFunc.
    /// </summary>
    public interface IModelFunction
    {
        string TypeName();
        IList<FunctionParameter> ListParameters();

        /// <summary>
        /// Updates the parameter at the specified index.
        /// </summary>
        /// <param name="index">Index of the parameter which should be updated. This must be within the 
        /// list of parameters which is returned by ListParameters().</param>
        /// <param name="newValue">New value </param>
        void UpdateParameter(int index, FunctionParameter newValue);
        IFunction GenerateFunction();
        IModelFunction Clone();

        SelteTia.FTSFunc CreateNativeFunction();
        /// <summary>
        /// Reads this model's values from nativeParameters starting at startIndex;
        /// NumberOfNativeParameters says how many slots it takes.
        /// </summary>
        void UpdateParameters(SelteTia.FTSFunc nativeParameters, uint startIndex);
        uint NumberOfNativeParameters();
        
        XAxisRange GetXRange();
        void SetXRange(XAxisRange xAxis, double excitationWavelength);

        XElement Serialize();
        string Name();
        string ShortName();

        /// <summary>
        /// Get all parameters of the function, format will be like "parameterName1 = parameterVal1 + UNIT \n parameterName2 = parameterVal2 \n etc"
        /// </summary>
        /// <returns>All parameter as strings.</returns>
        string PrintParameters();
    }
}
