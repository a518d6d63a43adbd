/*
 * Keeps the ordered list of WPF elements shown in an analysis area and turns it into a grid of at
 * most MaximumColumnCount columns. Add and Remove update the list and set the area's Show flag
 * from whether any element remains. RebuildGrid clears the grid's children and replaces column or
 * row definitions when their count differs. It then places elements left to right, top to bottom.
 * Counts and star sizes are derived from the list on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FTSUserInterface.Analysis;
using FTSUserInterface.Controls;
using RalleLin.Analysis;
using RalleLin;

namespace FTSUserInterface.MainWindow
{
  internal sealed class AnalysisAreaViewModel
  {
    /// <summary>
    /// Insertion order is the order of grid cells; LinkedList.Remove drops only the first matching
    /// element.
    /// </summary>
    private LinkedList<FrameworkElement> _addedControls;
    private IAnalysisArea _view;

    public AnalysisAreaViewModel(IAnalysisArea view)
    {
      if (view == null)
      {
        throw new ArgumentNullException("view", "The analysis area must not be null.");
      }
      _addedControls = new LinkedList<FrameworkElement>();
      _view = view;

      MaximumColumnCount = 2;
    }

    public void Add(IAttachableAnalysisView item)
    {
      if (item == null)
      {
        throw new ArgumentNullException("item", "Cannot add a null analysis view from the analysis area.");
      }
      Add(item.View);
    }

    public void Add(IWindowFormsCompatibleView item)
    {
      if (item == null)
      {
        throw new ArgumentNullException("item", "Cannot add a null analysis view from the analysis area.");
      }
      _addedControls.AddLast(item.WPFComponent);
      _view.Show = true;
    }

    public void Remove(IAttachableAnalysisView item)
    {
      if (item == null)
      {
        throw new ArgumentNullException("item", "Cannot remove a null analysis view from the analysis area.");
      }
      if (!_addedControls.Remove(item.View.WPFComponent))
      {
        item.View.Close();
      }
      // Hides the area once the last element is gone.
      _view.Show = _addedControls.Count > 0;
    }

    public void Remove(IWindowFormsCompatibleView item)
    {
      if (item == null)
      {
        throw new ArgumentNullException("item", "Cannot remove a null analysis view from the analysis area.");
      }
      _addedControls.Remove(item.WPFComponent);
      _view.Show = _addedControls.Count > 0;
    }

    public int MaximumColumnCount
    {
      get;
      set;
    }

    public int ColumnCount
    {
      get
      {
        // Example: with a maximum of 2, five elements give 2 columns and one element gives 1.
        return Math.Min(_addedControls.Count, MaximumColumnCount);
      }
    }

    public int RowCount
    {
      get
      {
        if (_addedControls.Count == 0)
        {
          return 0;
        }
        // Ceiling division: five elements over 2 columns give 3 rows, the last holding one
        // element; the zero check keeps ColumnCount from being 0 here.
        return (int) Math.Ceiling((double)_addedControls.Count / (double)ColumnCount);
      }
    }

    public GridLength ColumnWidth
    {
      get
      {
        // Equal star shares; the int cast truncates, so 3 columns get 33 each, which still splits
        // evenly because star sizes are relative.
        return new GridLength((int) (100.0 / ColumnCount), GridUnitType.Star);
      }
    }

    public GridLength RowHeight
    {
      get
      {
        return new GridLength(100.0 / RowCount, GridUnitType.Star);
      }
    }

    public void RebuildGrid(Grid grid)
    {
      if (grid == null)
      {
        throw new ArgumentNullException("grid", "The Grid in the analysis area must not be null.");
      }

      RemoveItemsFromGrid(grid);
      // With no elements the counts are zero, so the sizing properties are never reached and the
      // old definitions stay in place.
      if (_addedControls.Count == 0)
      {
        return;
      }
      RebuildGridColumns(grid);
      RebuildGridRows(grid);
      RepopulateGrid(grid);
    }

    private static void RemoveItemsFromGrid(Grid grid)
    {
      grid.Children.Clear();
    }

    private void RepopulateGrid(Grid grid)
    {
      int rowIndex = 0;
      int colIndex = 0;

      // Example with three elements and 2 columns: row 0 gets columns 0 and 1, and row 1 gets
      // column 0.
      foreach (FrameworkElement element in _addedControls)
      {
        Grid.SetRow(element, rowIndex);
        Grid.SetColumn(element, colIndex);
        element.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
        element.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
        grid.Children.Add(element);

        colIndex++;
        if (colIndex >= ColumnCount)
        {
          colIndex = 0;
          rowIndex++;
        }
      }
    }

    private void RebuildGridColumns(Grid grid)
    {
      // A matching count keeps the existing definitions, so widths are recomputed only when the
      // column count changes.
      if (grid.ColumnDefinitions.Count == ColumnCount)
      {
        return;
      }

      grid.ColumnDefinitions.Clear();
      for (int column = 0; column < ColumnCount; column++)
      {
        ColumnDefinition newColumn = new ColumnDefinition();
        newColumn.Width = ColumnWidth;
        grid.ColumnDefinitions.Add(newColumn);
      }
    }

    private void RebuildGridRows(Grid grid)
    {
      // Same rule for rows: heights are recomputed only when the row count changes.
      if (grid.RowDefinitions.Count == RowCount)
      {
        return;
      }

      grid.RowDefinitions.Clear();
      for (int row = 0; row < RowCount; row++)
      {
        RowDefinition newRow = new RowDefinition();
        newRow.Height = RowHeight;
        grid.RowDefinitions.Add(newRow);
      }
    }
  }
}
