namespace RalleLin.Settings
{
    /// <summary>
    /// <para>
    /// This factory class creates different library objects in order
    /// to fulfill the contract of whichever editor and/or plugin is
    /// being requested at a time.
    /// </para>
    /// </summary>
    public class LibraryItemFactory
    {
        public virtual AcquisitionSettingsLibraryItem NewAcquisitionSettingsLibraryItem(string fileName)
        {
            // Virtual so a subclass can supply its own item type for a given editor or plugin.
            return new AcquisitionSettingsLibraryItem(fileName);
        }

        public virtual AcquisitionSettingsLibraryItem NewAcquisitionSettingsLibraryItem(AcquisitionSettingsLibraryItem oldItem)
        {
            return new AcquisitionSettingsLibraryItem(oldItem);
        }

    }
}
