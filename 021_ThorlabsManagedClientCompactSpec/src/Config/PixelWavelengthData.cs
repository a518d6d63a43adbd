/*
 * Bindable pair linking a pixel index to a wavelength value; each setter raises PropertyChanged
 * only when the new value differs from the stored one.
 */
using System.ComponentModel;

namespace Thorlabs.ManagedClient.CompactSpectrograph.Config
{
    public class PixelWavelengthData : INotifyPropertyChanged
    {
        private int _pixelValue;

        private double _wavelengthValue;

        /// <summary>
        /// The constructor writes the fields directly, so no change event fires for the initial
        /// values.
        /// </summary>
        public PixelWavelengthData(int pixel, double wavelength)
        {
            _pixelValue = pixel;
            _wavelengthValue = wavelength;
        }

        public int Pixel
        {
            get => _pixelValue;
            set
            {
                if (_pixelValue != value)
                {
                    _pixelValue = value;
                    OnPropertyChanged(nameof(Pixel));
                }
            }
        }

        public double Wavelength
        {
            get => _wavelengthValue;
            set
            {
                // Uses exact double comparison; assigning NaN over NaN still raises the event,
                // because NaN never equals itself.
                if (_wavelengthValue != value)
                {
                    _wavelengthValue = value;
                    OnPropertyChanged(nameof(Wavelength));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
