using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using RalleLin.UserInterface;

namespace RalleLin.Devices.OSA30X.Configuration
{
    /// <summary>
    /// In instrument has a list of modes for different settings. This class contains all information about a specific mode.
    /// </summary>
    internal class DeviceModeSelector : INotifyPropertyChanged
    {
        /// <summary>
        /// The empty delegate lets the setters raise the event without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        private IEnumerable<ComboBoxValueItem<int>> _modeList;
        private int _selectedValue;
        private bool _enabled;
            
        private Visibility _visible;

        /// <summary>
        /// Stores the name of this selector.
        /// </summary>
        private string _name;

        public DeviceModeSelector(string name)
        {
            _name = name;
            _enabled = false;
            // A new selector starts disabled and collapsed until a caller sets Enabled and
            // Visible.
            _visible = Visibility.Collapsed;
        }

        public IEnumerable<ComboBoxValueItem<int>> AvailableModes
        {
            get
            {
                return _modeList;
            }
            set
            {
                _modeList = value;
                // This setter raises the event even when the value is unchanged. Every property
                // reports its own property name.
                PropertyChanged(this, new PropertyChangedEventArgs("AvailableModes"));
            }
        }
        /// <summary>
        /// Indicates the mode that is currently used in the instrument
        /// </summary>
        public int SelectedValue
        {
            get
            {
                return _selectedValue;
            }
            set
            {
                if (_selectedValue != value)
                {
                    _selectedValue = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedValue"));
                }
            }
        }

        /// <summary>
        /// The enabled flag of this mode. This flag determines if a mode can be set in theory. Enabled=false means that a mode isn't supported, so that it doesn't have any function.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("Enabled"));
                }
            }
        }

        /// <summary>
        /// The visible flag of this mode. This flag determines if a mode can be set in theory. Visible=false means that a mode isn't supported, so that it doesn't have any function.
        /// </summary>
        public Visibility Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("Visible"));
                }
            }
        }
    }
}
