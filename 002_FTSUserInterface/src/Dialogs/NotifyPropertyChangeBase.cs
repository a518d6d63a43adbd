/*
 * Base class for view models that raises PropertyChanged with a given property name and does
 * nothing when no handler is attached.
 */
using System.ComponentModel;

namespace FTSUserInterface.Dialogs
{
    public abstract class NotifyPropertyChangeBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
