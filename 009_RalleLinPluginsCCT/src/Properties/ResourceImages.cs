namespace RalleLin.Plugins.CCT.Properties
{
    using System.Drawing;

    /// <summary>
    /// Images of the plug-in, read from the PNG files embedded in this assembly.
    /// </summary>
    internal static class ResourceImages
    {
        internal static Bitmap CCT_look_32x32 => GetImage("CCT_look_32x32");

        private static Bitmap GetImage(string name)
        {
            // The bitmap keeps reading from the stream, so the stream is left open.
            var stream = typeof(ResourceImages).Assembly.GetManifestResourceStream(typeof(ResourceImages).Namespace + "." + name + ".png");
            return stream == null ? null : new Bitmap(stream);
        }
    }
}
