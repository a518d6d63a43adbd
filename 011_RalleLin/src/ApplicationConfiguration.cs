using System.Net.Configuration;
using System;
using System.Reflection;

namespace RalleLin
{
	//Ref: http://stackoverflow.com/questions/3580478/change-useunsafeheaderparsing-in-config-at-runtime
	/// <summary>
	///	Provides runtime settings related to configuration options.
	/// </summary>
	public static class ApplicationConfiguration
	{
		/// <summary>
		///		Sets configuration options related to unsafe header parsing (for compatibility with some HTTP servers)
		/// </summary>
		/// <param name="setUnsafe">true to turn on unsafe header parsing, false to return to safe mode.</param>
		public static bool UseUnsafeHeaderParsing
		{
			// Only a setter; the current value cannot be read back through this property.
			set
			{
				// need to get it out of the DLL because apparently it doesn't get into any relevant
				// configuration files by default, so we force it to be written to the runtime config.
				Assembly netConfigAssembly = Assembly.GetAssembly(typeof(SettingsSection));
				if (netConfigAssembly != null)
				{
					// Looks up a non-public framework type by name; each step is null-checked so a
					// missing type, property or field makes the setter do nothing rather than
					// throw.
					Type settingsSectionInternal = netConfigAssembly.GetType("System.Net.Configuration.SettingsSectionInternal");
					if (settingsSectionInternal != null)
					{
						object settingsSectionInternalInstance = settingsSectionInternal.InvokeMember("Section", BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.NonPublic, null, null, new object[] { });
						if (settingsSectionInternalInstance != null)
						{
							// useUnsafeHeaderParsing is a private variable, which isn't configured by default;
							// so, we get the field info and set it to the given value.
							FieldInfo useUnsafeHeaderParsing = settingsSectionInternal.GetField("useUnsafeHeaderParsing", BindingFlags.NonPublic | BindingFlags.Instance);
							if (useUnsafeHeaderParsing != null)
							{
								// Writes into the shared section instance, so the setting applies
								// process-wide to later HTTP parsing.
								useUnsafeHeaderParsing.SetValue(settingsSectionInternalInstance,value);
							}
						}
					}
				}
			}
		}
	}
}
