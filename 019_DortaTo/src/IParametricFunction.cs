using System.Collections.Generic;

namespace DortaTo
{
    #region interfaces
    
    /// <summary>
    /// this is the common interface for the parametric functions
    /// such functions share a common parameter dictionary but their content might differ
    /// </summary>
    public interface IParametricFunction
    {
        // get the parameters of the parameteric function
        // return a dictionary of string-value pairs
        // the strings should be a unique user fiendly string description of the property
        // the double a float value of the property
        Dictionary<string, double> GetParameters();

        /// <summary>
        /// set the parameters of the function
        /// The dictionary argument should have the same keys as those
        /// GetParameters returns
        /// </summary>
        /// <param name="d_parameter"></param>
        void SetParameters(Dictionary<string, double> d_parameter);
    }

    #endregion interfaces
}
