using System.Collections.Generic;
using FTSUserInterface.Dialogs.Components;
using System.ComponentModel;

namespace FTSUserInterface.Controls
{
    /// <summary>
    /// This interface is used to for user control, which can use to present the property information
    /// onto the user control. This user control is nested inside another forms or
    /// WPF control.
    /// 
    /// The information will be provided to the model. Once the model is read to view
    /// the ListViewControl data, the user control will be notified right away, and then it can
    /// use the getter to request the items for the data source.
    /// The data source will be updated one by one for each system update cycle -- On the client
    /// side ONLY.
    /// </summary>
    public interface IListViewControlModel : INotifyPropertyChanged
    {
        void SetList(IEnumerable<ItemProperty> list);
        void SetColumnWidth(double column1, double column2, double column3);
    }
}
