/*
 * Computes a grid of column widths for trace labels that must fit into a given pixel width. There
 * are two strategies: equal columns of the default width, or a compact layout built from each
 * label's preferred width, clamped to the minimum and maximum. RecalculateLayout picks the
 * strategy, and both end in SaveNewLayout. SaveNewLayout stores the column count, row count and
 * widths, and reports whether any of them changed. Items fill the grid row by row, so WidthOfItem
 * maps item i to column i mod NumberOfColumns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FTSUserInterface.MainWindow
{
    public class TraceLabelPanelLayoutManager
    {
        public TraceLabelPanelLayoutManager()
        {
            this.DefaultLabelWidth = 160;
            this.MinimumLabelWidth = 80;
            this.MaximumLabelWidth = 300;

            this.LayoutOption = TraceLabelPanelLayout.CompactColumnWise;
        }

        public int DefaultLabelWidth { get; set; }
        public int MinimumLabelWidth { get; set; }
        public int MaximumLabelWidth { get; set; }

        public TraceLabelPanelLayout LayoutOption { get; set; }

        private bool SetupFixedWidthLayout(IList<ITraceLabelControl> allTraceLabelControls, int totalWidth)
        {
            // For example, a width of 500 with a default of 160 gives floor(3.125) = 3 columns.
            // Any width below 160 gives 0 columns, which is raised to 1, so at least one column
            // always exists.
            int columnCount = (int)Math.Floor((double)totalWidth / (double)this.DefaultLabelWidth);
            if (columnCount < 1)
            {
                columnCount = 1;
            }

            int controlCount = allTraceLabelControls.Count();
            // With fewer controls than columns, only as many columns as controls are created: 2
            // controls in 3 columns gives 2 columns.
            int numberOfUsedColumns = controlCount < columnCount ? controlCount : columnCount;

            double[] columnWidth = new double[numberOfUsedColumns];

            for (int i = 0; i < numberOfUsedColumns; ++i)
            {
                columnWidth[i] = this.DefaultLabelWidth;
            }
            
            return this.SaveNewLayout(columnWidth, controlCount);
        }

        /// <summary>
        /// Builds the first row greedily from the leading controls in order and stops at the first
        /// one that does not fit. For a width of 400 with clamped widths 150, 120 and 200, the
        /// result is 150 and 120 (total 270), because 270 + 200 &gt; 400.
        /// </summary>
        private List<double> InitiateColumnWidthsForFirstLine(ITraceLabelControl[] allTraceLabelControls, int totalWidth)
        {
            double totalUsedWidth = 0;
            List<double> columnWidths = new List<double>();
            foreach (ITraceLabelControl control in allTraceLabelControls)
            {
                // Clamps the preferred width into [MinimumLabelWidth, MaximumLabelWidth], so with
                // the defaults 50 becomes 80 and 500 becomes 300.
                double width = Math.Max(this.MinimumLabelWidth, Math.Min(control.PreferredWidth, this.MaximumLabelWidth));

                if (columnWidths.Count == 0)
                {
                    totalUsedWidth += width;
                    columnWidths.Add(width); //first column needs to be added, even if it's wider than the total width.
                }
                else
                {
                    if (totalUsedWidth + width <= totalWidth)
                    {
                        totalUsedWidth += width;
                        columnWidths.Add(width);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return columnWidths;
        }


        /// <summary>
        /// Checks the items of one row, indices cols*currentRow up to cols*(currentRow+1)-1,
        /// against the current columns. At the first item that is more than 5 px wider than its
        /// column, it widens that column if the total still fits, or otherwise removes the last
        /// column. It returns true after that single change so the caller can recount rows. It
        /// returns false when the whole row fits.
        /// </summary>
        private bool UpdateColumnWidthsWithElementsInRow(ITraceLabelControl[] allTraceLabelControls, int totalWidth, int currentRow, ref List<double> columnWidths)
        {
            int cols = columnWidths.Count;
            double tolerance = 5.0;
            int col = 0;
            for (int i = cols * currentRow; i < allTraceLabelControls.Count() && i < cols * (currentRow + 1); ++i)
            {
                ITraceLabelControl control = allTraceLabelControls[i];
                double width = Math.Max(this.MinimumLabelWidth, Math.Min(control.PreferredWidth, this.MaximumLabelWidth));
                if (width > columnWidths[col] + tolerance) //preferred width of element is larger than column width
                {
                    double additionalWidthNeeded = width - columnWidths[col];
                    //calculate total width
                    if (TotalWidth(columnWidths) + additionalWidthNeeded <= totalWidth)
                    {
                        columnWidths[col] = width;
                        return true;
                    }
                    else if (columnWidths.Count > 1)
                    {
                        columnWidths.RemoveAt(columnWidths.Count - 1);
                        return true;
                    }
                }
                ++col;
            }
            return false;
        }

        private static double TotalWidth(List<double> columnWidths)
        {
            double width = 0;
            foreach (double columnWidth in columnWidths)
            {
                width += columnWidth;
            }
            return width;
        }

        private bool SetupCompactLayout(ITraceLabelControl[] allTraceLabelControls, int totalWidth)
        {
            int controlCount = allTraceLabelControls.Count();

            List<double> columnWidths = InitiateColumnWidthsForFirstLine(allTraceLabelControls, totalWidth);
            // Two columns holding 7 controls gives ceil(3.5) = 4 rows.
            int rows = (int)Math.Ceiling((double)controlCount / (double)columnWidths.Count);
            if (rows > 1)
            {
                int row = 1;
                // Every change only widens a column toward a width that still fits, or removes the
                // last column. Checking therefore continues until a full pass over the rows makes
                // no change.
                while (row < rows)
                {
                    if (UpdateColumnWidthsWithElementsInRow(allTraceLabelControls, totalWidth, row, ref columnWidths))
                    {
                        // A change in column count moves items into different columns, so all
                        // following rows are checked again and the row count is recomputed.
                        row = 1;//columns changed, check again from the second row
                        rows = (int)Math.Ceiling((double)controlCount / (double)columnWidths.Count);
                    }
                    else
                    {
                        ++row;//elements fit, next row
                    }
                }
            }

            return this.SaveNewLayout(columnWidths, controlCount);
        }

        /// <summary>
        /// Changed is true when the column count, the row count or any single width differs. A
        /// width counts as different only if it moves by more than 1 px, so tiny changes do not
        /// trigger a relayout. The widths are copied into a private array.
        /// </summary>
        private bool SaveNewLayout(IList<double> columnWidth, int numberOfItems)
        {
            bool changed = false;

            if (columnWidth.Count != this.NumberOfColumns)
            {
                changed = true;
                this.NumberOfColumns = columnWidth.Count;
            }

            // For example, 7 items in 3 columns give ceil(7/3) = 3 rows.
            int nRows = (int)Math.Ceiling((double)numberOfItems / (double)columnWidth.Count);
            if(nRows < 0)
            {
                nRows = 0;
            }

            if (nRows != this.NumberOfRows)
            {
                changed = true;
                this.NumberOfRows = nRows;
            }

            if (this._columnWidth == null
                || changed
                || this._columnWidth.Length != columnWidth.Count) //column widths have changed?
            {
                this._columnWidth = columnWidth.ToArray();
                changed = true;
            }
            else
            {
                int iIndex = 0;
                foreach (var columnWidthItem in columnWidth)
                {
                    if (Math.Abs(this._columnWidth[iIndex] - columnWidthItem) > 1)
                    {
                        changed = true;
                        this._columnWidth = columnWidth.ToArray();
                        break;
                    }
                    ++iIndex;
                }
            }

            return changed;
        }

        public bool RecalculateLayout(ITraceLabelControl[] allTraceLabelControls, int totalWidth)
        {
            if (TraceLabelPanelLayout.FixedSize == this.LayoutOption)
            {
                return this.SetupFixedWidthLayout(allTraceLabelControls, totalWidth);
            }
            else
            {
                return this.SetupCompactLayout(allTraceLabelControls, totalWidth);
            }
        }

        public bool NeedsToResizeLabel(ITraceLabelControl[] allTraceLabelControls, int indexOfLabel)
        {
            double preferredWidth = allTraceLabelControls[indexOfLabel].PreferredWidth;
            double folderColumnWidth = this.WidthOfItem(indexOfLabel);

            // A label counts as too wide only above 102% of its column: in a 100 px column, a
            // preferred width of 102 is accepted and 103 is not.
            return preferredWidth > folderColumnWidth * 1.02; // + add 2% tolerance
        }

        public int NumberOfColumns { get; private set; }
        public int NumberOfRows { get; private set; }

        public double WidthOfColumn(int indexOfColumn)
        {
            if (indexOfColumn < 0 || indexOfColumn >= this.NumberOfColumns)
            {
                throw new ArgumentException("Invalid column index requested. ", "indexOfColumn");
            }

            return this._columnWidth[indexOfColumn];
        }

        /// <summary>
        /// Only negative indices and an empty layout are rejected. An index beyond the item count
        /// still maps to a column: with 3 columns, index 7 gives column 1.
        /// </summary>
        public double WidthOfItem(int indexOfLabel)
        {
            if (indexOfLabel < 0 || this.NumberOfColumns == 0)
            {
                throw new ArgumentException("Invalid item index '" + indexOfLabel.ToString() + "' requested. ", "indexOfLabel");
            }

            int col = indexOfLabel % this.NumberOfColumns;
            return this.WidthOfColumn(col);
        }

        double[] _columnWidth;
    }
}
