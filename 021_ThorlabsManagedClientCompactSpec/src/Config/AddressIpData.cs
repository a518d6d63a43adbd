/*
 * Wraps one IP address, kept as a TypeMaskIp built from a string, in a bindable object that raises
 * PropertyChanged when Address is replaced.
 */
using System.ComponentModel;
using Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage;

namespace Thorlabs.ManagedClient.CompactSpectrograph.Config
{
    public class AddressIpData : INotifyPropertyChanged
    {

        private TypeMaskIp _address;

        public TypeMaskIp Address
        {
            get => _address;
            set
            {
                // Compares references, not content: a different TypeMaskIp instance raises the
                // event even if it holds the same address, while reassigning the same instance
                // raises nothing.
                if (!ReferenceEquals(_address, value))
                {
                    _address = value;
                    OnPropertyChanged(nameof(Address));
                }

            }
        }


        public AddressIpData(string address)
        {
            _address = new TypeMaskIp(address);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
