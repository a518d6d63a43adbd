/*
 * Abstract base that every step in these files derives from: it declares the IStep members each
 * step implements and provides NotifyOfPropertyChanged, which steps call to push changed values
 * such as OutputMessage to listeners.
 */
namespace FTSUserInterface.Controllers.AutomaticProcedures
{
    public abstract class BaseStep : IStep, System.ComponentModel.INotifyPropertyChanged
    {
        public abstract string InstructionToUser { get; }
        public abstract string Status { get; set; }

        public abstract string OutputMessage { get; set; }

        public abstract bool DoInstruction();

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void NotifyOfPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
