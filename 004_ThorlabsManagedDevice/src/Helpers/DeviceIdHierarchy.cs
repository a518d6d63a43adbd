/*
 * Tree node over plain device id strings: it holds a non-empty id and its manager, keeps children
 * in a concurrent dictionary keyed by child id, and renders the tree as indented lines. It has the
 * IDeviceHierarchy<string> shape that ConnectDevicesHelpers reads when building IManagedDevice
 * trees.
 */
namespace Thorlabs.ManagedDevice.Helpers
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;

    using Thorlabs.ManagedDevice.Connect;

    public sealed class DeviceIdHierarchy : IDeviceEditableHierarchy<string>
    {
        public string Device { get; private set; }

        public IConnectDevices Manager { get; private set; }

        public IEnumerable<IDeviceHierarchy<string>> ComponentDevices => _components.Values;

        /// <summary>
        /// Keys use ordinal string equality, so two children with the same id cannot coexist under
        /// one node, even when they come from different managers.
        /// </summary>
        private readonly ConcurrentDictionary<string, IDeviceHierarchy<string>> _components = new ConcurrentDictionary<string, IDeviceHierarchy<string>>();

        public DeviceIdHierarchy(IConnectDevices manager, string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId))
            {
                // An empty string is reported with ArgumentNullException as well.
                throw new ArgumentNullException(nameof(deviceId), "Cannot register empty Device ID for hierarchy mapping");
            }

            Device = deviceId;
            Manager = manager;
        }

        public override string ToString()
        {
            return ToStringWithIndent(this, 1); // Starte mit Einrückung 1
        }

        /// <summary>
        /// Example: "A" with child "B" renders as four spaces plus "A", a newline, then eight
        /// spaces plus "B".
        /// </summary>
        private static string ToStringWithIndent(IDeviceHierarchy<string> h, int indentLevel)
        {
            string indent = new string(' ', indentLevel * 4); // Einrückung: 4 Leerzeichen pro Ebene

            if (!h.ComponentDevices.Any())
            {
                return $"{indent}{h.Device}";
            }

            var componentsStrings = h.ComponentDevices.Select(comp => ToStringWithIndent(comp, indentLevel + 1)); // Erhöhe Einrückung für Komponenten
            string components = string.Join("\n", componentsStrings);
            return $"{indent}{h.Device}\n{components}";
        }

        public bool RegisterComponent(IDeviceHierarchy<string> componentWithHierarchy)
        {
            if (componentWithHierarchy == null || componentWithHierarchy.Device == null || componentWithHierarchy.Manager == null || componentWithHierarchy.ComponentDevices == null)
            {
                return false;
            }

            // Returns false when this id is already a child here, or when the node lacks a manager
            // or a child collection.
            return _components.TryAdd(componentWithHierarchy.Device, componentWithHierarchy);
        }

        public bool UnregisterComponent(string component)
        {
            if (component == null)
            {
                return false;
            }

            // Only a direct child is removed; its own children leave with it.
            return _components.TryRemove(component, out _);
        }
    }
}
