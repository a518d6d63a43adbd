using System;

namespace RalleLin
{
    /// <summary>
    /// Attribute to be used for all compiled values that should be monitored. Should be used on all public properties which are ReadOnly.
    /// </summary>
    public abstract class MonitorableParameterAttribute : Attribute
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="description">Attribute description for logging.</param>
        protected MonitorableParameterAttribute(string description)
        {
            // Description is fixed at construction, while Debug can be set as a named argument in
            // the attribute usage.
            Description = description;
            // Defaults to logging in all modes, not just debug.
            Debug = false;
        }

        /// <summary>
        /// Parameter description
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// True if only to be logged in debug mode.
        /// </summary>
        public bool Debug { get; set; }
    }

}
