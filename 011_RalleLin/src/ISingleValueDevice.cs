using System.Windows.Forms;

namespace RalleLin
{
    public interface ISingleValueDevice : IDevice
    {
        // Gives feature support support
        uint GetNumberOfMeasuredParameters();

        string GetParameterDescription(uint parameterIndex);

        // May return null if not supported
        object GetParameter(uint parameterIndex);

        // Passed control is to be displayed inside the plugin.
        // Plugin can open menues when control is selcted (click, enter, mouseover)
        void SetPanel(Control panel);

        Plugins.DeviceStatus DeviceStatus { get; }
    }
}
