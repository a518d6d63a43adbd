/*
 * Keeps, per monitor category name, whether that monitor is enabled and which parameter names are
 * enabled, and converts that state to and from XML. The map is filled either by Deserialize, from
 * ParameterGroup elements under a root element, or by EnableMonitorWithParameters and
 * DisableMonitor. ToXML writes the same shape back under a LongTermMonitors root. Callers read the
 * state with IsMonitorEnabled and EnabledParametersForMonitor, or push it onto ParameterIdentifyer
 * objects with RestoreParameters. Queries with a null, empty or unknown category return false or
 * null, or change nothing.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using RalleLin.LongTermTracking.Parameters;

namespace FTSGUIController.LongTermTracking
{
    public class LongTermExperimentSetup
    {
        /// <summary>
        /// Each Deserialize call builds this map from scratch, so changes made before it are
        /// dropped.
        /// </summary>
        private Dictionary<string, CategoryDescription> m_configuration;

        /// <summary>
        /// Enabled starts as true here, but CreateCategoryDescription overrides it with false when
        /// a group has no Enabled attribute.
        /// </summary>
        private class CategoryDescription
        {
            public CategoryDescription()
            {
                Enabled = true;
                EnabledParameters = new HashSet<string>();
            }

            public bool Enabled;
            public HashSet<string> EnabledParameters;
        }

        const string s_type = "Type";
        const string s_enabled = "Enabled";
        const string s_parameter = "Parameter";
        const string s_paramGroup = "ParameterGroup";

        /// <summary>
        /// Deserialize creates m_configuration, so a null element gives an empty map rather than a
        /// null one.
        /// </summary>
        public LongTermExperimentSetup(XElement configuration)
        {
            Deserialize(configuration);
        }

        public LongTermExperimentSetup()
        {
            m_configuration = new Dictionary<string, CategoryDescription>();
        }

        /// <summary>
        /// Replaces the category's whole parameter set with the names of entries whose Enabled flag
        /// is set, and marks the category enabled. Null arguments throw, but an empty array or an
        /// empty category name returns with no change. Example: A(on), B(off), C(on) for category X
        /// leave X enabled with {A, C}, whatever X held before.
        /// </summary>
        public void EnableMonitorWithParameters(string category, 
            ParameterIdentifyer[] paramArray)
        {
            if (paramArray != null && category != null)
            {
                if (paramArray.Length > 0 && category.Length > 0)
                {
                    CategoryDescription desc;
                    if (m_configuration.ContainsKey(category))
                    {
                        desc = m_configuration[category];
                    }
                    else
                    {
                        desc = new CategoryDescription();
                    }
                    desc.Enabled = true;
                    // A fresh set, so names enabled by an earlier call are dropped rather than
                    // merged.
                    desc.EnabledParameters = new HashSet<string>();
                    for (var index = 0; index < paramArray.Length; index++)
                    {
                        var param = paramArray[index];
                        if (param.Enabled)
                        {
                            desc.EnabledParameters.Add(param.ParameterName);
                        }
                    }

                    m_configuration[category] = desc;
                }
            }
            else
            {
                throw new ArgumentNullException("Null parameters passed to " +
                                                "LongTermExperimentSetup::AddMonitoredParameters");
            }
        }

        /// <summary>
        /// Keeps the category's parameter set and only clears its flag. An unknown category is
        /// added as a disabled entry with no parameters, so ToXML still writes it. Null or empty
        /// names are ignored.
        /// </summary>
        public void DisableMonitor(string category)
        {
            if (!string.IsNullOrEmpty(category))
            {
                CategoryDescription desc;
                if (m_configuration.ContainsKey(category))
                {
                    desc = m_configuration[category];
                }
                else
                {
                    desc = new CategoryDescription();
                }
                desc.Enabled = false;
                m_configuration[category] = desc;
            }
        }

        public bool IsMonitorEnabled(string category)
        {
            bool result = false;
            if (IsMonitorDescribed(category))
            {
                var desc = m_configuration[category];
                result = desc.Enabled;
            }
            return result;
        }

        /// <summary>
        /// The names are copied into a new list, so callers can change the list without touching
        /// the stored set. An undescribed category gives null, not an empty list.
        /// </summary>
        public List<string> EnabledParametersForMonitor(string category)
        {
            List<string> names = null;
            if(IsMonitorDescribed(category))
            {
                names = new List<string>();
                foreach (var param in m_configuration[category].EnabledParameters)
                {
                    names.Add(param);
                }
            }
            return names;
        }

        /// <summary>
        /// Sets each passed parameter's Enabled flag to whether its name is in the category's set,
        /// so names outside the set are switched off. An unknown category leaves every flag
        /// untouched. The category's own Enabled flag is not checked.
        /// </summary>
        public void RestoreParameters(string category,
            IEnumerable<ParameterIdentifyer> parameters)
        {
            if (IsMonitorDescribed(category))
            {
                var desc = m_configuration[category];
                foreach (var param in parameters)
                {
                    var enabledParams = desc.EnabledParameters;
                    param.Enabled = enabledParams.Contains(param.ParameterName);
                }
            }
        }

        /// <summary>
        /// Only direct ParameterGroup children are read. When two groups share a Type, the first
        /// one wins and later ones are skipped.
        /// </summary>
        public virtual void Deserialize(XElement oldConfiguration)
        {
            m_configuration = new Dictionary<string, CategoryDescription>();
            if (null != oldConfiguration)
            {
                foreach (var element in oldConfiguration.Elements(s_paramGroup))
                {
                    string type = element.Attribute(s_type).Value;
                    if (!m_configuration.ContainsKey(type))
                    {
                        m_configuration[type] = CreateCategoryDescription(element);
                    }
                }
            }
        }

        /// <summary>
        /// The counterpart of Deserialize: one ParameterGroup per category with its enabled
        /// parameters.
        /// </summary>
        public XElement ToXML()
        {
            // Parameters are written without an Enabled attribute, and CreateCategoryDescription
            // reads that as enabled, so a round trip keeps the same set.
            var result = new XElement(Name());
            foreach (var category in m_configuration)
            {
                var group = new XElement(s_paramGroup,
                    new XAttribute(s_type, category.Key),
                    new XAttribute(s_enabled, category.Value.Enabled));
                foreach (var param in category.Value.EnabledParameters)
                {
                    group.Add(new XElement(s_parameter, param));
                }
                result.Add(group);
            }
            return result;
        }

        public static string Name()
        {
            return "LongTermMonitors";
        }

        /// <summary>
        /// Returns defaultValue only when the attribute is absent. If the attribute is present but
        /// does not parse, bool.TryParse leaves false, so Enabled="yes" reads as false even where
        /// the default is true. Parsing ignores case.
        /// </summary>
        private bool IsEnabled(XElement serializationOfSingleMonitor, bool defaultValue)
        {
            bool result = defaultValue;
            var attribute = serializationOfSingleMonitor.Attribute(s_enabled);
            if (null != attribute)
            {
                bool.TryParse(attribute.Value, out result);
            }
            return result;
        }

        /// <summary>
        /// The null check comes first because Dictionary.ContainsKey throws on a null key.
        /// </summary>
        private bool IsMonitorDescribed(string monitorName)
        {
            return !string.IsNullOrEmpty(monitorName) && 
                m_configuration.ContainsKey(monitorName);
        }

        private CategoryDescription CreateCategoryDescription(XElement serialization)
        {
            var description = new CategoryDescription();
            // A group without an Enabled attribute is read as disabled, while a parameter without
            // one counts as enabled.
            description.Enabled = IsEnabled(serialization, false);
            foreach (var param in serialization.Elements(s_parameter))
            {
                string paramName = param.Value;
                bool isEnabled = IsEnabled(param, true);
                if (isEnabled)
                {
                    description.EnabledParameters.Add(paramName);
                }
            }
            return description;
        }
    }
}
