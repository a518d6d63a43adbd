namespace RalleLin.Analysis
{
    using System.Collections.Generic;
    using System.Xml.Linq;
    using RalleLin.XML;

    /// <summary>
    /// Base class for analysis options.
    /// </summary>
    internal abstract class AnalysisOptions : IAnalysisOptions
    {
        #region Fields

        /// <summary>
        /// Dictionary containing unknown number of parameters used to perform the analysis.
        /// </summary>
        protected Dictionary<string, PhysicalValue> _parameters;

        /// <summary>
        /// Protected member to store the name.
        /// </summary>
        protected string _name;

        /// <summary>
        /// The controller the owns this instance.
        /// </summary>
        private IAnalysisController _controller;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor with default settings.
        /// </summary>
        protected AnalysisOptions()
        {
            // The controller is null, so UpdateParameter stores values but never triggers an
            // update until Controller is set.
            this._parameters = new Dictionary<string, PhysicalValue>();
            this._controller = null;
        }

        /// <summary>
        /// Constructor used to initialize owner controller.
        /// </summary>
        /// <param name="controller">The the <see cref="IAnalysisController"/> to this object.</param>
        protected AnalysisOptions(IAnalysisController controller)
        {
            this._parameters = new Dictionary<string, PhysicalValue>();
            this._controller = controller;
        }

        /// <summary>
        /// Constructor copying all values from a given initialized parameter set.
        /// Copying is deep copying. Keys are not shared.
        /// </summary>
        /// <param name="parameters">The parameters to copy.</param>
        protected AnalysisOptions(Dictionary<string, PhysicalValue> parameters)
        {
            // Values are copied into a new dictionary, so keys added or removed later are not
            // shared; PhysicalValue objects are reused as they are.
            this._parameters = new Dictionary<string, PhysicalValue>();
            foreach (KeyValuePair<string, PhysicalValue> pair in parameters)
            {
                // The indexer is used rather than Add, so a key appearing twice keeps its last
                // value instead of throwing.
                _parameters[pair.Key] = pair.Value;
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the mutable dictionary of all parameters controlling the analysis.
        /// The collection is not a copy and can be modified.
        /// </summary>
        public Dictionary<string, PhysicalValue> Parameters
        {
            get
            {
                // Writing through this dictionary skips the controller update that UpdateParameter
                // performs.
                return _parameters;
            }
        }

        /// <summary>
        /// Gets a reference to the <see cref="IAnalysisController"/> that owns this parameter set
        /// or null if this object is not assigned to a controller.
        /// </summary>
        public IAnalysisController Controller
        {
            get
            {
                return _controller;
            }
            set
            {
                // Clones start with no controller and must be given one here, as both controllers'
                // Clone do.
                _controller = value;
            }
        }

        /// <summary>
        /// Gets the of the mode whose this instance stores the option.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Gets the excitation wavelength used by the analysis.
        /// </summary>
        public abstract double ExcitationWavelength { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Creates a clone of this instance. All parameters are deep copied. 
        /// However, neither the controller nor the mode are copied.
        /// They are both set to null and must be set manually afterwards.
        /// This means, that a clone won't belong to any manager or controller.
        /// </summary>
        public abstract IAnalysisOptions Clone();

        /// <summary>
        /// Lists the names of all parameters known to these options.
        /// </summary>
        public abstract HashSet<string> ListAllParameters();

        #region Update parameter

        /// <summary>
        /// Replaces the value for a given parameter by a new value.
        /// If the parameter does not exists, creates a new parameter.
        /// Parameter's name shouldn't be null, empty or whitespaces.
        /// Parameter's naming convention is <i>"functionCalledFrom_whatToDo"</i>, using the camel case.
        /// If possible, use a predefined name in <see cref="FTSAnalysisOptions"/>.
        /// </summary>
        /// <param name="parameterName">The name of the parameter to replace.</param>
        /// <param name="newValue">The new value.</param>
        public void UpdateParameter(string parameterName, int newValue)
        {
            // Integers are stored as doubles with unit 0; GetValue returns them as doubles.
            PhysicalValue value = new PhysicalValue((double)newValue, (Unit)Unit.noUnit);
            UpdateParameter(parameterName, value);
        }

        /// <summary>
        /// Replaces the value for a given parameter by a new value.
        /// If the parameter does not exists, creates a new parameter.
        /// Parameter's name shouldn't be null, empty or whitespaces.
        /// Parameter's naming convention is <i>"functionCalledFrom_whatToDo"</i>, using the camel case.
        /// If possible, use a predefined name in <see cref="FTSAnalysisOptions"/>.
        /// </summary>
        /// <param name="parameterName">The name of the parameter to replace.</param>
        /// <param name="newValue">The new value.</param>
        public void UpdateParameter(string parameterName, double newValue)
        {
            // The int and double overloads reach the update overload with callUpdate true, so each
            // call reruns the analysis.
            PhysicalValue value = new PhysicalValue(newValue, (Unit)Unit.noUnit);
            UpdateParameter(parameterName, value);
        }

        /// <summary>
        /// Replaces the value for a given parameter by a new value.
        /// If the parameter does not exists, creates a new parameter.
        /// Parameter's name shouldn't be null, empty or whitespaces.
        /// Parameter's naming convention is <i>"functionCalledFrom_whatToDo"</i>, using the camel case.
        /// If possible, use a predefined name in <see cref="FTSAnalysisOptions"/>.
        /// The controller's <see cref="IAnalysisController.Update"/> is called.
        /// </summary>
        /// <param name="parameterName">The name of the parameter to replace.</param>
        /// <param name="newValue">The new value.</param>
        public void UpdateParameter(string parameterName, PhysicalValue newValue)
        {
            UpdateParameter(parameterName, newValue, true);
        }

        /// <summary>
        /// Replaces the value for a given parameter by a new value.
        /// If the parameter does not exists, creates a new parameter.
        /// Parameter's name shouldn't be null, empty or whitespaces.
        /// Parameter's naming convention is <i>"functionCalledFrom_whatToDo"</i>, using the camel case.
        /// If possible, use a predefined name in FTSAnalysisOptions.
        /// Calls the controller's <see cref="IAnalysisController.Update"/> method if and wheal only if specified.
        /// </summary>
        /// <param name="parameterName">The name of the parameter to replace.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="callUpdate">If true, calls the controller's <see cref="IAnalysisController.Update"/></param>
        public void UpdateParameter(string parameterName, PhysicalValue newValue, bool callUpdate)
        {
            // The indexer adds or replaces, so a new name is created silently; a null name throws
            // from the dictionary.
            _parameters[parameterName] = newValue;

            // The value is stored even when there is no controller; only the rerun is skipped.
            if (callUpdate && _controller != null)
            {
                _controller.Update();
            }
        }

        /// <summary>
        /// Replaces the value for a given parameter by a new value.
        /// If the parameter does not exists, creates a new parameter.
        /// Parameter's name shouldn't be null, empty or whitespaces.
        /// Parameter's naming convention is <i>"functionCalledFrom_whatToDo"</i>, using the camel case.
        /// If possible, use a predefined name in <see cref="FTSAnalysisOptions"/>.
        /// Calls the controller's <see cref="IAnalysisController.Update"/> method if and wheal only if specified.
        /// </summary>
        /// <param name="parameterName">The name of the parameter to replace.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="callUpdate">If true, calls the controller's <see cref="IAnalysisController.Update"/></param>
        public void UpdateParameter(string parameterName, bool newValue, bool callUpdate)
        {
            UpdateParameter(parameterName, this.CreateValue(newValue), callUpdate);
        }

        /// <summary>
        /// Replaces the value for a given parameter by a new value.
        /// If the parameter does not exists, creates a new parameter.
        /// Parameter's name shouldn't be null, empty or whitespaces.
        /// Parameter's naming convention is <i>"functionCalledFrom_whatToDo"</i>, using the camel case.
        /// If possible, use a predefined name in <see cref="FTSAnalysisOptions"/>.
        /// Calls the controller's <see cref="IAnalysisController.Update"/> method if and wheal only if specified.
        /// </summary> 
        /// <param name="parameterName">The name of the parameter to replace.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="callUpdate">If true, calls the controller's <see cref="IAnalysisController.Update"/></param>
        public void UpdateParameter(string parameterName, System.Drawing.Color newValue, bool callUpdate)
        {
            UpdateParameter(parameterName, this.CreateValue(newValue), callUpdate);
        }

        /// <summary>
        /// Creates a specific value from a boolean to be used in the analysis options.
        /// </summary>
        /// <param name="value">A <see cref="bool"/> to convert into a <see cref="PhysicalValue"/>.</param>
        /// <returns>A value of 1 if <paramref name="value"/> is true; 0 otherwise.</returns>
        private PhysicalValue CreateValue(bool value)
        {
            if (value)
            {
                // Booleans are stored as 1 or 0 so GetBooleanValue's threshold of 0.5 reads them
                // back exactly.
                return new PhysicalValue(1, (Unit)Unit.noUnit);
            }
            return new PhysicalValue(0, (Unit)Unit.noUnit);
        }

        public ushort ChannelIndex { get; set; }

        /// <summary>
        /// Creates a specific value from a color to be used in the analysis options.
        /// </summary>
        /// <param name="value">A <see cref="System.Drawing.Color"/> to convert into a <see cref="PhysicalValue"/>.</param>
        /// <returns>A value holding the ARGB value of <paramref name="value"/>.</returns>
        private PhysicalValue CreateValue(System.Drawing.Color value)
        {
            // The color is stored as the signed ARGB integer in a double; for example opaque black
            // gives a negative value.
            return new PhysicalValue(value.ToArgb(), (Unit)Unit.noUnit);
        }

        /// <summary>
        /// Replaces the value for a given parameter by a new value.
        /// If the parameter does not exists, creates a new parameter.
        /// Parameter's name shouldn't be null, empty or whitespaces.
        /// Parameter's naming convention is <i>"functionCalledFrom_whatToDo"</i>, using the camel case.
        /// If possible, use a predefined name in <see cref="FTSAnalysisOptions"/>.
        /// Calls the controller's <see cref="IAnalysisController.Update"/>.
        /// </summary>
        /// <param name="parametersToUpdate">Collection of parameters to udpate.</param>
        public virtual void UpdateParameters(Dictionary<string, PhysicalValue>
            parametersToUpdate)
        {
            UpdateParameters(parametersToUpdate, true);
        }

        /// <summary>
        /// Replaces the value for a given parameter by a new value.
        /// If the parameter does not exists, creates a new parameter.
        /// Parameter's name shouldn't be null, empty or whitespaces.
        /// Parameter's naming convention is <i>"functionCalledFrom_whatToDo"</i>, using the camel case.
        /// If possible, use a predefined name in <see cref="FTSAnalysisOptions"/>.
        /// Calls the controller's <see cref="IAnalysisController.Update"/>
        /// if an only if <paramref name="callUpdate"/> is true.
        /// </summary>
        /// <param name="parametersToUpdate">Collection of parameters to udpate.</param>
        /// <param name="callUpdate">If true, calls the controller's <see cref="IAnalysisController.Update"/></param>
        public virtual void UpdateParameters(Dictionary<string, PhysicalValue>
            parametersToUpdate, bool callUpdate)
        {
            foreach (KeyValuePair<string, PhysicalValue> pair in parametersToUpdate)
            {
                _parameters[pair.Key] = pair.Value;
            }
            // The non short-circuit & still checks both operands; the result is the same as with
            // &&.
            if (_controller != null & callUpdate)
            {
                _controller.Update();
            }
        }

        #endregion Update parameter

        #region Get parameter

        /// <summary>
        /// Retrieves the value of a parameter as a boolean.
        /// parameter's value is considered true if the value is greater than 0.5.
        /// </summary>
        /// <param name="parameterName">The name of the parameter to query.</param>
        /// <param name="defaultValue">The default value to return if it wasn't found.</param>
        /// <returns>True of the parameter value was greater that 0.5; <paramref name="defaultValue"/> if the
        /// parameter was not found; false otherwise.
        /// </returns>
        public bool GetBooleanValue(string parameterName, bool defaultValue)
        {
            if (!_parameters.ContainsKey(parameterName))
            {
                return defaultValue;
            }
            // The threshold of 0.5 means any value above it reads as true; for example 0.6 is true
            // and 0.4 is false.
            return (_parameters[parameterName].value > 0.5d);
        }

        /// <summary>
        /// Retrieves the value for a given parameter.
        /// </summary>
        /// <param name="parameterName">The name of the parameter to query.</param>
        /// <param name="defaultValue">The default value to return if it wasn't found.</param>
        /// <returns>The double value of the parameter if it exists, otherwise return <paramref name="defaultValue"/>
        /// </returns>
        public double GetValue(string parameterName, double defaultValue)
        {
            if (!_parameters.ContainsKey(parameterName))
            {
                return defaultValue;
            }
            return _parameters[parameterName].value;
        }

        /// <summary>
        /// Retrieves the value of a parameter as a color.
        /// </summary>
        /// <param name="parameterName">The name of the parameter to query.</param>
        /// <param name="defaultValue">The default value to return if it wasn't found.</param>
        /// <returns>The color stored as ARGB value in the parameter if it exists, otherwise
        /// <paramref name="defaultValue"/>.
        /// </returns>
        public System.Drawing.Color GetColorValue(string parameterName, System.Drawing.Color defaultValue)
        {
            if (!_parameters.ContainsKey(parameterName))
            {
                return defaultValue;
            }
            // The double is truncated to int, which reverses CreateValue only for values stored
            // through it.
            return System.Drawing.Color.FromArgb((int)_parameters[parameterName].value);
        }

        #endregion Get parameter

        #region Serialization

        /// <summary>
        /// Serializes the current parameters into XML.
        /// </summary>
        /// <returns>The xml value of the options from the <see cref="Parameters"/> dictionary.</returns>
        public virtual XElement Serialize()
        {
            // The element name is the full type name, so renaming or moving the class changes what
            // is written.
            XElement options = new XElement(this.GetType().ToString());
            foreach (KeyValuePair<string, PhysicalValue> entry in _parameters)
            {
                /* Since this member will be used to serialize the results as well
                 *  as the options, keep the extra variable for better future modifications. */
                PhysicalValue entryValue = entry.Value;

                // Important: we store the parameter name in the xml node. 
                options.Add(entryValue.Serialize(entry.Key));
            }
            return options;
        }

        /// <summary>
        /// Sets this instance with values contained in a serialized value.
        /// </summary>
        /// <remarks>The <see cref="Parameters"/> dictionary will be modified each time
        /// the node::name of each node of <paramref name="serialization"/> is a key of the dictionary.</remarks>
        /// <param name="serialization">The xml value of the options from the <see cref="Parameters"/> dictionary.</param>
        public virtual void DeSerialize(XElement serialization)
        {
            // Corrupt XML file, use default values for everything.
            if (serialization == null)
            {
                // A null or empty element leaves the current parameters untouched, so their
                // defaults remain.
                return;
            }
            if (serialization.IsEmpty)
            {
                return;
            }

            XElementParser parser = new XElementParser(serialization);
            foreach (XElement node in serialization.Elements())
            {
                PhysicalValue pv;
                string name = node.Name.ToString();
                // Nodes that cannot be parsed are skipped, and parameters missing from the XML
                // keep their current values.
                if (parser.TryGetPhysicalValue(name, out pv))
                {
                    // No controller update is triggered, so a load does not rerun the analysis by
                    // itself.
                    _parameters[name] = pv;
                }
            }
        }

        #endregion Serialization

        #endregion Methods
    }
}
