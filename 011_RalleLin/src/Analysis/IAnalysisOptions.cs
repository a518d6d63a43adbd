using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Options for the analysis.
    /// </summary>
    public interface IAnalysisOptions
    {
        /// <summary>
        /// Gets all options used for the analysis.
        /// </summary>
        Dictionary<string, PhysicalValue> Parameters { get; }

        /// <summary>
        /// Clone this options with all parameters.
        /// </summary>
        IAnalysisOptions Clone();

        /// <summary>
        /// Will return a descriptive name for the exact set of options.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Excitation wavelength of the light.
        /// </summary>
        double ExcitationWavelength { get; }

        /// <summary>
        /// Channel index that will be analyzed.
        /// </summary>
        ushort ChannelIndex { get; set; }

        /// <summary>
        /// set analysis controller that contains these options
        /// </summary>
        IAnalysisController Controller { get; set; }

        /// <summary>
        /// change the parameter to new integer and call analysis controller update function
        /// </summary>
        /// <param name="parameterName">parameter name to change</param>
        /// <param name="newValue">new value</param>
        void UpdateParameter(string parameterName, int newValue);

        /// <summary>
        /// change the parameter to new double and call analysis controller update function
        /// </summary>
        /// <param name="parameterName">parameter name to change</param>
        /// <param name="newValue">new value</param>
        void UpdateParameter(string parameterName, double newValue);

        /// <summary>
        /// change the parameter to new physical value and call analysis controller update function
        /// </summary>
        /// <param name="parameterName">parameter name to change</param>
        /// <param name="newValue">new value</param>
        void UpdateParameter(string parameterName, PhysicalValue newValue);
        
        /// <summary>
        /// change the parameter to new physical value
        /// </summary>
        /// <param name="parameterName">parameter name to change</param>
        /// <param name="newValue">new value</param>
        /// <param name="callUpdate">flag to determine that call analyis controller update</param>
        void UpdateParameter(string parameterName, PhysicalValue newValue, bool callUpdate);
        
        /// <summary>
        /// change the parameter to new bool and call analysis controller update function
        /// </summary>
        /// <param name="parameterName">parameter name to change</param>
        /// <param name="newValue">new value</param>
        /// <param name="callUpdate">flag to determine that call analyis controller update</param>
        void UpdateParameter(string parameterName, bool newValue, bool callUpdate);

        /// <summary>
        /// change the parameter to new color and call analysis controller update function
        /// </summary>
        /// <param name="parameterName">parameter name to change</param>
        /// <param name="newValue">new value</param>
        /// <param name="callUpdate">flag to determine that call analyis controller update</param>
        void UpdateParameter(string parameterName, Color newValue, bool callUpdate);

        /// <summary>
        /// change the parameters to new physical value and call analysis controller update function
        /// </summary>
        /// <param name="parametersToUpdate">parameters to change</param>
        void UpdateParameters(Dictionary<string, PhysicalValue> parametersToUpdate);
        
        /// <summary>
        /// change the parameters to new physical value
        /// </summary>
        /// <param name="parametersToUpdate">parameters to change</param>
        /// <param name="callUpdate">flag to determine that call analyis controller update</param>
        void UpdateParameters(Dictionary<string, PhysicalValue> parametersToUpdate, bool callUpdate);

        /// <summary>
        /// fetches an existing boolean value
        /// 
        /// This will return the parameter if it already exists. Otherwise it will
        /// return the defaultValue.
        /// </summary>
        /// <param name="parameterName">name of parameter to get value</param>
        /// <param name="defaultValue">default value</param>
        /// <returns>existing or default value</returns>
        bool GetBooleanValue(string parameterName, bool defaultValue);
        
        /// <summary>
        /// fetches an existing floating point value
        /// 
        /// This will return the parameter if it already exists. Otherwise it will
        /// return the defaultValue.
        /// </summary>
        /// <param name="parameterName">name of parameter to get value</param>
        /// <param name="defaultValue">default value</param>
        /// <returns>existing or default value</returns>
        double GetValue(string parameterName, double defaultValue);

        /// <summary>
        /// fetches an existing color value
        /// 
        /// This will return the parameter if it already exists. Otherwise it will
        /// return the defaultValue.
        /// </summary>
        /// <param name="parameterName">name of parameter to get value</param>
        /// <param name="defaultValue">default value</param>
        /// <returns>existing or default value</returns>
        Color GetColorValue(string parameterName, Color defaultValue);

        /// <summary>
        /// Serializes settings to an XElement.
        /// </summary>
        XElement Serialize();

        /// <summary>
        /// Deserializes settings from XElement.
        /// </summary>
        /// <param name="serialization">xml element that has serialized data</param>
        void DeSerialize(XElement serialization);

        /// <summary>
        /// Lists all parameters that are saved in this options
        /// </summary>
        HashSet<string> ListAllParameters();
    }
}
