/*
 * Converts the string-id trees reported by device managers into trees of IManagedDevice wrappers,
 * and names types by their first interface. BuildConnectedDevicesHierarchy wraps every known
 * device once and links the wrappers by matching component id and manager. It then flags linked
 * and disconnected wrappers and returns the unflagged ones as roots.
 * BuildAllConnectedDevicesHierarchy instead rebuilds each reported tree recursively through
 * FulfillManagedDeviceHierarchy, creating fresh wrappers per tree. Both absorb exceptions and
 * return partial or empty results rather than throwing.
 */
namespace Thorlabs.ManagedDevice.Helpers
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;

    using Thorlabs.ManagedDevice.Connect;

    public static class ConnectDevicesHelpers
    {
        /// <summary>
        /// Example: a class Foo whose first entry from GetInterfaces is IFoo gives "IFoo:Foo", and
        /// a class with no interfaces gives just "Foo"; a null type throws ArgumentNullException.
        /// </summary>
        public static string GetInterfaceAndTypeName(Type dmt)
        {
            var type = dmt?.Name;
            if (type == null || string.IsNullOrEmpty(type))
            {
                throw new ArgumentNullException(nameof(dmt));
            }

            var iface = dmt?.GetInterfaces()?.FirstOrDefault()?.Name;
            if (string.IsNullOrEmpty(iface))
            {
                return type;
            }

            return $"{iface}:{type}";
        }

        /// <summary>
        /// Extension form returning only the first interface name; unlike GetInterfaceAndTypeName
        /// it throws InvalidOperationException when no interface exists instead of falling back to
        /// the type name.
        /// </summary>
        public static string GetInterfaceName(this Type dmt)
        {
            if (dmt == null)
            {
                throw new ArgumentNullException(nameof(dmt));
            }

            var iface = dmt.GetInterfaces()?.FirstOrDefault()?.Name;
            if (iface == null || string.IsNullOrEmpty(iface))
            {
                throw new InvalidOperationException("Given Type of the Object does not implement any Interface");
            }

            return iface;
        }



        /// <summary>
        /// Returns only top-level, still-connected devices: every device registered as someone's
        /// component, and every device whose config says it is disconnected, is dropped. A device
        /// whose lookup throws is skipped; any other exception yields an empty list.
        /// </summary>
        public static IEnumerable<IDeviceHierarchy<IManagedDevice>> BuildConnectedDevicesHierarchy(IEnumerable<IConnectDevices> allDms)
        {
            // Keys pair each new wrapper with the id structure it came from; the bool becomes true
            // once the wrapper is claimed as a component or found disconnected, which keeps it out
            // of the returned roots.
            Dictionary<KeyValuePair<ManagedDeviceHierarchy, IDeviceHierarchy<string>>, bool> registeredDevices = new Dictionary<KeyValuePair<ManagedDeviceHierarchy, IDeviceHierarchy<string>>, bool>();

            try
            {
                // First fill Dictionary with all known devices and their managers
                foreach (var manager in allDms)
                {
                    foreach (string deviceId in manager.KnownDevices)
                    {
                        try
                        {
                            IDeviceHierarchy<string> deviceStructure = manager.GetDeviceHierarchyById(deviceId);
                            if (deviceStructure != null)
                            {
                                // Throws if the manager cannot resolve the id; only that device
                                // is then skipped.
                                ManagedDeviceHierarchy deviceHierarchy = new ManagedDeviceHierarchy(manager, deviceId);
                                registeredDevices.Add(new KeyValuePair<ManagedDeviceHierarchy, IDeviceHierarchy<string>>(deviceHierarchy, deviceStructure), false);
                            }
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                }

                // Then go through links generated for each IDeviceHierarchy and annotate each IManagedDevice-structure
                foreach (var kvp in registeredDevices.Keys.ToList())
                {
                    // The loop runs over a copied key list so the flag writes made inside it
                    // cannot disturb the enumeration.
                    ManagedDeviceHierarchy parentStructure = kvp.Key;
                    IEnumerable<IDeviceHierarchy<string>> components = kvp.Value?.ComponentDevices;
                    if (components == null || components.Count() < 1)
                    {
                        continue;
                    }

                    foreach (var component in components)
                    {
                        var compDeviceId = component?.Device;
                        var compManager = component?.Manager;
                        if (compDeviceId == null || string.IsNullOrEmpty(compDeviceId))
                        {
                            continue;
                        }

                        if (compManager == null)
                        {
                            continue;
                        }

                        // Every component is checked against every wrapper, so the cost is roughly
                        // wrappers times components; a match needs the same id and the same
                        // manager instance, so equal ids under different managers stay separate.
                        foreach (var innerKvp in registeredDevices.Keys.ToList())
                        {
                            var innerHierarchy = innerKvp.Key;
                            string managedDeviceId = innerHierarchy?.Device?.DeviceId;
                            var managedDeviceManager = innerHierarchy?.Manager;
                            if (managedDeviceId == null || string.IsNullOrEmpty(managedDeviceId))
                            {
                                continue;
                            }

                            if (managedDeviceManager == null)
                            {
                                continue;
                            }

                            // Example: manager M lists "A" with component "B" and also lists "B",
                            // so B's wrapper is registered under A's and flagged, and B then
                            // appears only nested under A.
                            if (compDeviceId.Equals(managedDeviceId) && compManager == managedDeviceManager)
                            {
                                parentStructure.RegisterComponent(innerHierarchy);
                                registeredDevices[innerKvp] = true;
                            }
                        }
                    }
                }

                // Lastly mark leftover structures whose devices are disconnected
                foreach (var resKvp in registeredDevices.Where(comb => comb.Value == false && comb.Key.Key != null).Select(resKvp => resKvp.Key).ToList())
                {
                    // Only wrappers not yet claimed as components reach this check; comb.Key.Key
                    // is the wrapper itself.
                    var deviceId = resKvp.Key?.Device?.DeviceId;
                    if (deviceId == null || string.IsNullOrEmpty(deviceId))
                    {
                        continue;
                    }

                    // A missing config counts as connected, and only IsDisconnected true drops the
                    // device; a disconnected device that is a component was already flagged and
                    // stays nested in its parent.
                    IDeviceConnectionConfig deviceConfig = resKvp.Key?.Manager?.GetDeviceConfigById(deviceId);
                    if (deviceConfig == null || deviceConfig.IsDisconnected == false)
                    {
                        continue;
                    }

                    registeredDevices[resKvp] = true;
                }

                // Deferred query: it is evaluated when the caller enumerates, over the finished
                // dictionary.
                return registeredDevices.Where(comb => comb.Value == false && comb.Key.Key != null).Select(resKvp => resKvp.Key.Key);
            }
            catch (Exception)
            {
                // A throwing KnownDevices or GetDeviceConfigById lands here and discards all
                // progress.
                return new List<IDeviceHierarchy<IManagedDevice>>();
            }
        }

        /// <summary>
        /// Unlike BuildConnectedDevicesHierarchy, returns one tree per known device, so a component
        /// appears both as its own root and inside its parent. A device whose lookup throws is
        /// skipped; any other exception keeps whatever trees were built so far.
        /// </summary>
        public static IEnumerable<IDeviceHierarchy<IManagedDevice>> BuildAllConnectedDevicesHierarchy(this IEnumerable<IConnectDevices> allDms)
        {
            List<IDeviceHierarchy<IManagedDevice>> registeredDevices = new List<IDeviceHierarchy<IManagedDevice>>();

            try
            {
                // First pass gathers the id structures, and the second converts each into its own
                // wrapper tree, so a component's wrapper under its parent and its wrapper as a
                // root are different objects.
                List<IDeviceHierarchy<string>> deviceStructures = new List<IDeviceHierarchy<string>>();

                foreach (var manager in allDms)
                {
                    foreach (string deviceId in manager.KnownDevices)
                    {
                        try
                        {
                            IDeviceHierarchy<string> deviceStructure = manager.GetDeviceHierarchyById(deviceId);
                            if (deviceStructure != null)
                            {
                                deviceStructures.Add(deviceStructure);
                            }
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                }

                foreach (var structure in deviceStructures)
                {
                    try
                    {
                        // An id anywhere in the tree that cannot be resolved makes a wrapper
                        // constructor throw, which drops this whole tree but not the others.
                        var deviceHierarchy = FulfillManagedDeviceHierarchy(structure);
                        if (deviceHierarchy != null)
                        {
                            registeredDevices.Add(deviceHierarchy);
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }
            catch (Exception)
            {
            }

            return registeredDevices;
        }

        /// <summary>
        /// Mirrors an id structure depth first: each node becomes a ManagedDeviceHierarchy built
        /// from its own Manager and id, and converted children are registered under it. A null
        /// structure, a null manager or an empty id yields null, and such children are skipped.
        /// Recursion depth equals the depth of the structure.
        /// </summary>
        private static IDeviceHierarchy<IManagedDevice> FulfillManagedDeviceHierarchy(IDeviceHierarchy<string> structure)
        {
            if (structure == null)
            {
                return null;
            }

            string deviceId = structure.Device;
            var manager = structure.Manager;
            if (manager == null || string.IsNullOrEmpty(deviceId))
            {
                return null;
            }

            ManagedDeviceHierarchy newHierarchy = new ManagedDeviceHierarchy(manager, deviceId);

            // A null ComponentDevices makes Any throw, which the caller catches, dropping that
            // tree.
            if (!structure.ComponentDevices.Any())
            {
                return newHierarchy;
            }

            foreach (var child in structure.ComponentDevices)
            {
                var newStructure = FulfillManagedDeviceHierarchy(child);
                if (newStructure != null)
                {
                    newHierarchy.RegisterComponent(newStructure);
                }
            }

            return newHierarchy;
        }
    }
}
