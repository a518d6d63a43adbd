using System.Xml.Linq;
using RalleLin.XML;

namespace RalleLin.Settings
{
    /// <summary>
    /// <para>
    /// This part of the ecosystem is not really fleshed out at present, but the idea is that it would specify the
    /// configured bounds of the GUI features that a plugin may possess.  For instance, whether or not there is some
    /// statistics dialog, how much granular control should be exposed, and in some implementations, whether or not
    /// data is cropped on acquisition to simply display what was needed.  This is because some plugins explicitly
    /// require onboard caching of the display area.  If that's the only thing that exists, a setting for this should
    /// be there.
    /// </para>
    /// </summary>
	public class PluginsSettings : UserSettingsElement
	{
        #region Settings-relevant public members


        /// <summary>
        /// <para>
        /// The settings held per plugin.  This must all be correctly scooped out by the plugins
        /// which will have to discern between user config behavior and others to know once
        /// again if they're fit to run.
        /// </para>
        /// </summary>
        public XElement settings;

        #endregion

        #region Internal Worker Functions

        /// <summary>
        /// <para>
        /// Generic functionality to replicate the data from one instance of this class to 
        /// another instance of the same object.
        /// </para>
        /// </summary>
        /// <param name="other"></param>
        protected void SetTo(PluginsSettings other)
        {
            // The XElement copy constructor makes a deep copy, so editing the clone's tree never
            // changes the source.
            if (other.settings == null)
            {
                settings = null;
            }
            else
            {
                settings = new XElement(other.settings);
            }
        }
        #endregion

        #region PublicMembers

        /// <summary>
        /// Constructor method - just makes sure the object is in a workable initial state (defaults)
        /// </summary>
        public PluginsSettings()
        {
            // A null value means no plugin has stored any configuration yet.
            settings = null;
        }

        /// <summary>
        /// <para>
        /// Generic functionality to make sure that something replicates itself through whatever automated
        /// system makes use of this function.  The Settings system will use this to provide internal
        /// copies when values need to be recorded for restoration points.
        /// </para>
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            PluginsSettings returnMe = new PluginsSettings();
            returnMe.SetTo(this);

            return returnMe;
        }


        /// <summary>
        /// <para>
        /// A generic function that allows this object to hand out the name it wishes to be serialized
        /// under.
        /// </para>
        /// </summary>
        /// <returns></returns>
        public virtual string SerializedName()
        {
            return "Plugins";
        }

        /// <summary>
        /// <para>
        /// Allows reflected and reconfigured copies of this data to be regurgitated as structured data via
        /// the XML mechanism of choice.
        /// </para>
        /// </summary>
        /// <returns></returns>
        public virtual XElement Serialize()
        {
            // return the serialized child node
            if (settings != null)
            {
                // A copy is returned so the caller cannot change the stored tree through it.
                return new XElement(settings);
            }
            else
            {
                // When there is no configuration, an empty "Plugins" element is written so the
                // node still exists in the file.
                return new XElement(SerializedName());
            }
        }

        /// <summary>
        /// <para>
        /// Allows reenactments of previously-serialized versions of this kind of data by pointing at 
        /// existing XML data that is, in fact, 'readable' by the system.
        /// </para>
        /// </summary>
        /// <param name="serialization"></param>
        public virtual void DeSerialize(XElement serialization)
        {
            // if the caller handed us a whole PluginsSettings node, use only the "Plugins"
            // child node for deserialization.
            XElement pluginsNode = serialization.Element(SerializedName());
            // A node that is already the "Plugins" element itself is used as it is.
            if (pluginsNode != null)
            {
                serialization = pluginsNode;
            }

            // The input is deep-copied, so later changes to the caller's document do not reach
            // these settings.
            settings = new XElement(serialization);
        }

        /// <summary>
        /// <para>
        /// Adds the configuration of the given plugin or replaces an existing one.
        /// </para>
        /// </summary>
        /// <param name="pluginName"></param>
        /// <param name="pluginConfig"></param>
        public void AddConfiguration(string pluginName, XElement pluginConfig)
        {
            if (settings == null)
            {
                // The first configuration creates the root, so the layout is always Plugins, then
                // a plugin-named node, then the config element.
                settings = new XElement(SerializedName(),
                                        new XElement(pluginName,
                                                     pluginConfig));
            }
            else
            {
                XElement oldConfig = GetConfiguration(pluginName);

                if (oldConfig != null)
                {
                    // Only the inner config element is replaced. The plugin-named wrapper is kept,
                    // so the same layout still holds.
                    oldConfig.ReplaceWith(new XElement(pluginConfig));
                }
                else
                {
                    // A new plugin gets its own wrapper node, with the given config as its child.
                    settings.Add(new XElement(pluginName, pluginConfig));
                }
            }
        }

        /// <summary>
        /// Returns the configuration of the requested plugin or null if no configuration is found.
        /// </summary>
        /// <param name="pluginName"></param>
        /// <returns></returns>
        public XElement GetConfiguration(string pluginName)
        {
            if (settings == null)
            {
                return null;
            }

            // Only the first child with this name is used. Duplicate plugin nodes after it are
            // ignored.
            XElement pluginSettings = settings.Element(pluginName);

            if (pluginSettings == null)
            {
                return null;
            }

            // All configuration settings of the plugin are stored in a child
            // node with a plugin specific name. Here we return this child node.
            return XMLUtil.GetFirstChildElement(pluginSettings);
        }

        /// <summary>
        /// <para>
        /// Checks to see if a given plugin carries its own serialized settings in this program run
        /// instance.
        /// </para>
        /// </summary>
        /// <param name="pluginName"></param>
        /// <returns></returns>
        public bool ContainsConfigurationFor(string pluginName)
        {
            // This returns false both when the plugin node is absent and when it has no child
            // config element.
            return GetConfiguration(pluginName) != null;
        }
        #endregion
    }
}
