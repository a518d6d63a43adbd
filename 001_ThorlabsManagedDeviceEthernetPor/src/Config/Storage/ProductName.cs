namespace Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage;

/// <summary>
/// Name under which this driver reports itself.
/// </summary>
public static class ProductName {
    public static readonly string Reference = typeof(ProductName).Assembly.GetName().Name;
}
