/*
 * Hosts analysis views in a WPF user control that starts collapsed and lays them out in the grid
 * PanelGrid. Each Add or Remove sorts the item by its interface and hands it to an
 * AnalysisAreaViewModel. The view model keeps the ordered list of controls and sets Show back on
 * this control. Each call then asks the view model to rebuild the grid. Show maps onto Visibility
 * and raises PropertyChanged only on a real change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using FTSUserInterface.Analysis;
using FTSUserInterface.Controls;
using RalleLin.Analysis;

namespace FTSUserInterface.MainWindow
{
  /// <summary>
  /// Lógica de interacción para AnalysisArea.xaml
  /// </summary>
  public partial class AnalysisArea : UserControl, IAnalysisArea, System.ComponentModel.INotifyPropertyChanged
  {
    /// <summary>
    /// Built with this control as its IAnalysisArea, so the view model can switch Show as controls
    /// come and go.
    /// </summary>
    private AnalysisAreaViewModel _viewModel;

    public AnalysisArea()
    {
      InitializeComponent();
      _viewModel = new AnalysisAreaViewModel(this);
      // Starts collapsed; adding a view through the view model sets Show to true.
      Visibility = System.Windows.Visibility.Collapsed;
    }

    # region INotifyPropertyChanged

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    protected void NotifyPropertyChanged(String propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
      }
    }

    #endregion

    #region Properties

    public Boolean Show
    {
      get { return IsAlreadyVisible(); }
      set
      {
        // Only a change between Visible and not Visible writes Visibility and raises the event;
        // setting false while Hidden leaves it Hidden.
        if (value != IsAlreadyVisible())
        {
          if (value)
          {
            Visibility = System.Windows.Visibility.Visible;
          }
          else
          {
            Visibility = System.Windows.Visibility.Collapsed;
          }
          NotifyPropertyChanged("Show");
        }
      }
    }

    private Boolean IsAlreadyVisible()
    {
      return Visibility == System.Windows.Visibility.Visible;
    }

    public void Add(RalleLin.Analysis.IAnalysisView item)
    {
      // Attachable views are tried first and get this area as their owner. Other items fall
      // through to the Windows Forms compatible check. An item matching neither is not stored, yet
      // the grid is still rebuilt.
      IAttachableAnalysisView attachableView = item as IAttachableAnalysisView;
      if (attachableView != null)
      {
        attachableView.View.AnalysisArea = this;
        _viewModel.Add(attachableView);
      }
      else
      {
        IWindowFormsCompatibleView view = item as IWindowFormsCompatibleView;
        if (view != null)
        {
          _viewModel.Add(view);
        }
      }
      _viewModel.RebuildGrid(PanelGrid);
    }

    public void Add(IDisplayedAnalysisControl item)
    {
      item.AnalysisArea = this;
      _viewModel.Add(item);
      _viewModel.RebuildGrid(PanelGrid);
    }

    public void Remove(RalleLin.Analysis.IAnalysisView item)
    {
      // The same interface order as Add decides which view model overload removes the item.
      IAttachableAnalysisView attachableView = item as IAttachableAnalysisView;
      if (attachableView != null)
      {
        _viewModel.Remove(attachableView);
      }
      else
      {
        IWindowFormsCompatibleView view = item as IWindowFormsCompatibleView;
        if (view != null)
        {
          (_viewModel as AnalysisAreaViewModel).Remove(view);
        }
      }
      _viewModel.RebuildGrid(PanelGrid);
    }

    public void Remove(IDisplayedAnalysisControl item)
    {
      _viewModel.Remove(item);
      _viewModel.RebuildGrid(PanelGrid);
    }

    #endregion
  }
}
