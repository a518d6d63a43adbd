/*
 * Describes one monitored parameter by category, description, name, value type and a numeric unit
 * code, plus settable flags for enabled, debug and field. ToString returns the description, which
 * the CSV writers use as the parameter's column name.
 */
namespace RalleLin.LongTermTracking.Parameters
{
    using System;

    public class ParameterIdentifyer
    {
        #region Constructor

        public ParameterIdentifyer(string category, string description, string parameterName, Type type, uint unit)
        {
            Description = description;
            ParameterName = parameterName;
            this.type = type;
            this.unit = unit;
            Category = category;
            Enabled = true;
            // New identifiers start enabled and not in debug mode.
            Debug = false;
        }

        #endregion

        #region Interface

        public bool Debug { get; set; }

        public string Category { get; private set; }
        public string ParameterName { get; private set; }
        public string Description { get; private set; }
        public Type type { get; private set; }
        public Boolean IsField { get; set; }
        public uint unit { get; set; }
        public bool Enabled { get; set; }

        /// <summary>
        /// Compares category, description and name only; type, unit and flags are ignored. This is
        /// an overload, not an override of object.Equals, and GetHashCode is not overridden, so
        /// dictionaries and hash sets still compare by reference.
        /// </summary>
        public bool Equals(ParameterIdentifyer other)
        {
            return this.Category.Equals(other.Category) && this.Description.Equals(other.Description) && this.ParameterName.Equals(other.ParameterName);
        }
        public override string ToString()
        {
            return Description;
        }


        /// <summary>
        /// The array identifier subclasses override this to return true.
        /// </summary>
        public virtual Boolean IsArray()
        {
            return false;
        }

        #endregion
    }
}
