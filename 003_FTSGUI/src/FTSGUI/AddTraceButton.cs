/*
 * A Windows Forms button that fills the ITraceLabelControl contract without any trace behaviour,
 * so it can be placed wherever trace label controls are expected. Every interface member is
 * virtual and either does nothing or returns a default value, so a subclass overrides only the
 * parts it needs.
 */
using FTSUserInterface.MainWindow;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Data;

namespace FTSGUI
{
    public class AddTraceButton : Button, ITraceLabelControl
    {
        public AddTraceButton()
        {
        }
        /// <summary>
        /// This has no setter or initializer, so it stays null unless a subclass overrides it.
        /// </summary>
        public virtual TraceLabelControlViewModel Controller { get; }
        public virtual string ToolTipForControl
        {
            get => string.Empty;
            set { }
        }
        public virtual void Close()
        {
        }
        public virtual void SetData(IDataCollection data, uint index, DisplayView view)
        {
        }
        public virtual void ShowInfoWindow()
        {
        }
        public virtual void ShowCustomUpdateDialog()
        {
        }
        public virtual void UpdateDisplay()
        {
        }
        public virtual void SetToCustomAverage()
        {
        }
        public virtual void SetToCustomAverage(bool fixWhenAverageIsComplete)
        {
        }
        public virtual void ShowTraceMenu()
        {
        }

        /// <summary>
        /// The setter discards the value and the getter reports 0.
        /// </summary>
        public virtual double SetWidth
        {
            get => 0;
            set { }
        }

        public virtual double PreferredWidth => 0.0;
    }
}
