/*
 * Tree node over live IManagedDevice objects that are resolved from a manager and an id at
 * construction. Children are kept in a concurrent dictionary keyed by each child's device object,
 * and ConnectDevicesHelpers builds these nodes and links them through RegisterComponent.
 */
namespace Thorlabs.ManagedDevice.Helpers
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;

    using Thorlabs.ManagedDevice.Connect;

    public sealed class ManagedDeviceHierarchy : IDeviceEditableHierarchy<IManagedDevice>
    {
        public IManagedDevice Device { get; private set; }

        public IConnectDevices Manager { get; private set; }

        public IEnumerable<IDeviceHierarchy<IManagedDevice>> ComponentDevices => _components.Values;

        private readonly ConcurrentDictionary<IManagedDevice, IDeviceHierarchy<IManagedDevice>> _components = new ConcurrentDictionary<IManagedDevice, IDeviceHierarchy<IManagedDevice>>();

        public ManagedDeviceHierarchy(IConnectDevices manager, string deviceId)
        {
            // A null manager and an id that resolves to null both end in
            // InvalidOperationException, so every constructed node has a non-null Device and
            // Manager; ConnectDevicesHelpers catches this to skip the device.
            var found = manager?.GetDeviceById(deviceId);
            if (found == null)
            {
                throw new InvalidOperationException($"Cannot find Device '{deviceId}' for hierarchy mapping");
            }

            Device = found;
            Manager = manager;
        }

        public override string ToString()
        {
            return ToStringWithIndent(this, 1); // Starte mit Einrückung 1
        }

        /// <summary>
        /// Each line comes from the device's own ToString, so the text depends on the
        /// implementation; indentation grows by four spaces per level.
        /// </summary>
        private static string ToStringWithIndent(IDeviceHierarchy<IManagedDevice> h, int indentLevel)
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

        public bool RegisterComponent(IDeviceHierarchy<IManagedDevice> componentWithHierarchy)
        {
            if (componentWithHierarchy == null || componentWithHierarchy.Device == null || componentWithHierarchy.Manager == null || componentWithHierarchy.ComponentDevices == null)
            {
                return false;
            }

            // Two wrappers around the same device object cannot both be children of one node; the
            // second call returns false.
            return _components.TryAdd(componentWithHierarchy.Device, componentWithHierarchy);
        }

        public bool UnregisterComponent(IManagedDevice component)
        {
            if (component == null)
            {
                return false;
            }

            // Only a direct child is removed.
            return _components.TryRemove(component, out _);
        }
    }
}
