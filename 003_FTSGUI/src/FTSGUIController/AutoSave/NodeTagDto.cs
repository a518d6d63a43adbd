/*
 * Carries the source device, serial number and item type that label an auto-save node, along with
 * a display name, all of them settable after construction.
 */
using System;

namespace FTSGUIController.AutoSave
{
    public class NodeTagDto
    {
        private string _userFriendlyName;
        private string _sourceDevice;
        private string _sourceSerial;
        public RalleLin.AutoSaveData.AutoSaveItemType SourceType;

        public NodeTagDto(string sourceDevice, string sourceSerial, RalleLin.AutoSaveData.AutoSaveItemType sourceType)
        {
            _sourceDevice = sourceDevice;
            _sourceSerial = sourceSerial;
            SourceType = sourceType;

            // Only Spectrum and Interferogram items get a default display name. For example,
            // device "X" with serial "12" gives "X (12)". Other types leave the name null until it
            // is assigned.
            if (RalleLin.AutoSaveData.AutoSaveItemType.Spectrum == sourceType || RalleLin.AutoSaveData.AutoSaveItemType.Interferogram == sourceType)
            {
                _userFriendlyName = sourceDevice + " (" + sourceSerial + ")";
            }
            GC.KeepAlive(this);
        }

        public string UserFriendlyName { get { return _userFriendlyName; } set { _userFriendlyName = value; } }
        public string SourceDevice { get { return _sourceDevice; } set { _sourceDevice = value; } }
        public string SourceSerial { get { return _sourceSerial; } set { _sourceSerial = value; } }
    }
}
