/*
 * Tree node over connection config objects: it holds a non-null config and its manager, keeps
 * children in a concurrent dictionary keyed by each child's config object, and renders the tree as
 * indented text. Each register or remove call is a single atomic dictionary operation, and one
 * node cannot hold the same config twice.
 */
namespace Thorlabs.ManagedDevice.Helpers
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;

    using Thorlabs.ManagedDevice.Connect;

    public sealed class DeviceConfigHierarchy : IDeviceEditableHierarchy<IDeviceConnectionConfig>
    {
        public IDeviceConnectionConfig Device { get; private set; }

        public IConnectDevices Manager { get; private set; }

        /// <summary>
        /// Values is a point-in-time copy in no defined order, so the printed order of siblings can
        /// vary.
        /// </summary>
        public IEnumerable<IDeviceHierarchy<IDeviceConnectionConfig>> ComponentDevices => _components.Values;

        private readonly ConcurrentDictionary<IDeviceConnectionConfig, IDeviceHierarchy<IDeviceConnectionConfig>> _components = new ConcurrentDictionary<IDeviceConnectionConfig, IDeviceHierarchy<IDeviceConnectionConfig>>();

        public DeviceConfigHierarchy(IConnectDevices manager, IDeviceConnectionConfig config)
        {
            // Manager may be null here, but such a node is then refused by RegisterComponent on
            // any parent.
            this.Device = config ?? throw new ArgumentNullException(nameof(config), "Cannot register null Config of Device for hierarchy mapping");
            this.Manager = manager;
        }

        public override string ToString()
        {
            return ToStringWithIndent(this, 1); // Starte mit Einrückung 1
        }

        /// <summary>
        /// Example: a root with one child gives four spaces plus "Type: 'id' [Vendor ID: 'v']", a
        /// newline, then the child's line at eight spaces; siblings are joined by a newline with
        /// none at the end.
        /// </summary>
        private static string ToStringWithIndent(IDeviceHierarchy<IDeviceConnectionConfig> h, int indentLevel)
        {
            string indent = new string(' ', indentLevel * 4); // Einrückung: 4 Leerzeichen pro Ebene
            string baseString = $"{h.Device?.DeviceType}: '{h.Device?.DeviceId}' [Vendor ID: '{h.Device?.VendorId}']";

            if (!h.ComponentDevices.Any())
            {
                return $"{indent}{baseString}";
            }

            var componentsStrings = h.ComponentDevices.Select(comp => ToStringWithIndent(comp, indentLevel + 1)); // Erhöhe Einrückung für Komponenten
            string components = string.Join("\n", componentsStrings);
            return $"{indent}{baseString}\n{components}";
        }

        public bool RegisterComponent(IDeviceHierarchy<IDeviceConnectionConfig> componentWithHierarchy)
        {
            // Rejects nodes that lack a device, a manager or a child collection; false is also
            // returned when the config is already present.
            if (componentWithHierarchy == null || componentWithHierarchy.Device == null || componentWithHierarchy.Manager == null || componentWithHierarchy.ComponentDevices == null)
            {
                return false;
            }

            return _components.TryAdd(componentWithHierarchy.Device, componentWithHierarchy);
        }

        public bool UnregisterComponent(IDeviceConnectionConfig component)
        {
            if (component == null)
            {
                return false;
            }

            // Removes only a direct child, together with its subtree; deeper levels are not
            // searched.
            return _components.TryRemove(component, out _);
        }
    }
}
