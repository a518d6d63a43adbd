/*
 * Sets up and fills a ListView used as a property table, with Parameter and Value columns and,
 * when m_showUnitColumn is on, a Unit column. InitializePropertiesList must run first: it builds
 * the columns and captures the normal and underlined fonts that GetNewListViewItem later applies.
 * Rows are created with placeholder sub-items from GetLabelArray. The SetDisplayedValue overloads
 * then overwrite sub-item 1 and, with the unit column, sub-item 2, by row index.
 * GetIndexOfProperty finds that index by matching the first column's text. m_showUnitColumn must
 * not change after rows exist, because the sub-item count depends on it.
 */
namespace FTSGUIController
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using RalleLin.Formatting;

    internal class ListViewController : DialogLogic
    {
        /// <summary>
        /// Chooses between two and three columns. It is read by InitializePropertiesList,
        /// GetLabelArray and each SetDisplayedValue, so it must be set before
        /// InitializePropertiesList.
        /// </summary>
        public bool m_showUnitColumn;
        /// <summary>
        /// Both fonts stay null until InitializePropertiesList assigns them.
        /// </summary>
        protected Font defaultFont;
        protected Font clickableFont;

        public ListViewController()
        {
            m_showUnitColumn = false;
        }

        /// <summary>
        /// A linear scan that returns the first row whose first-column text equals the name exactly
        /// (case-sensitive), or -1 when none does. With duplicate names the earliest row wins.
        /// </summary>
        public int GetIndexOfProperty(ListView propertiesList, string propertyToLookFor)
        {
            for (int i = 0; i < propertiesList.Items.Count; i++) {
                if (propertiesList.Items[i].SubItems[0].Text.Equals(propertyToLookFor)) {
                    return i;
                }
            }
            GC.KeepAlive(this);
            return -1;
        }

        /// <summary>
        /// Alternates backgrounds by index: even rows use the window color and odd rows the lighter
        /// control color, e.g. index 3 is shaded. High-contrast mode forces the window color on
        /// every row. Clickable rows get the underlined font.
        /// </summary>
        public ListViewItem GetNewListViewItem(string label, bool clickable, int index)
        {
            Color bgcolor;
            if ((index % 2) == 0) {
                bgcolor = SystemColors.Window;
            } else {
                bgcolor = SystemColors.ControlLight;
            }

            Color backColor = bgcolor;
            if (SystemInformation.HighContrast) {
                backColor = SystemColors.Window;
            }
            Font font = defaultFont;
            if (clickable) {
                font = clickableFont;
            }
            return new ListViewItem(GetLabelArray(label), -1, Color.Empty, backColor, font);
        }

        public ListViewItem GetNewListViewItem(string label, int index)
        {
            return GetNewListViewItem(label, false, index);
        }

        /// <summary>
        /// Uses the same alternating shading as ordinary rows but without the high-contrast
        /// override. A new bold 10-point sans-serif font is created on each call.
        /// </summary>
        public ListViewItem GetNewListViewHeaderItem(string label, int index)
        {
            Color bgcolor;
            if ((index % 2) == 0) {
                bgcolor = SystemColors.Window;
            } else {
                bgcolor = SystemColors.ControlLight;
            }

            Font font = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold);
            return new ListViewItem(GetLabelArray(label), -1, Color.Empty, bgcolor, font);
        }

        public void InitializePropertiesList(ListView propertiesList)
        {
            defaultFont = propertiesList.Font;
            clickableFont = new Font(defaultFont, FontStyle.Underline);

            // Splits the current width evenly, less two pixels per column: a 300-pixel list gives
            // 98-pixel columns with units, or 148 without. Width is read before Size is set below,
            // so the columns follow the list's earlier width.
            int colWidth;
            if (m_showUnitColumn) {
                colWidth = propertiesList.Width / 3;
            } else {
                colWidth = propertiesList.Width / 2;
            }

            ColumnHeader col1 = new ColumnHeader();
            ColumnHeader col2 = new ColumnHeader();
            ColumnHeader col3 = new ColumnHeader();
            col1.Text = "Parameter";
            col1.Width = colWidth - 2;
            col1.Tag = 1;
            col2.Text = "Value";
            col2.Width = colWidth - 2;
            col2.Tag = 1;
            col3.Text = "Unit";
            col3.Width = colWidth - 2;
            col3.Tag = 1;

            propertiesList.Activation = ItemActivation.OneClick;
            if (m_showUnitColumn) {
                propertiesList.Columns.AddRange(new ColumnHeader[] { col1, col2, col3 });
            } else {
                propertiesList.Columns.AddRange(new ColumnHeader[] { col1, col2 });
            }
            propertiesList.FullRowSelect = true;
            propertiesList.HoverSelection = false;
            propertiesList.Location = new System.Drawing.Point(3, 16);
            propertiesList.MultiSelect = false;
            propertiesList.Name = "propertiesList";
            propertiesList.Size = new Size(298, 345);
            propertiesList.TabIndex = 12;
            propertiesList.View = View.Details;
            propertiesList.UseCompatibleStateImageBehavior = false;
            GC.KeepAlive(this);
        }

        public void SetDisplayedValue(ListView propertiesList, int rowIndex, string valueStr, string unitStr)
        {
            propertiesList.Items[rowIndex].SubItems[1].Text = valueStr;
            if (m_showUnitColumn) {
                propertiesList.Items[rowIndex].SubItems[2].Text = unitStr;
            }
            GC.KeepAlive(this);
        }

        public void SetDisplayedValue(ListView propertiesList, int rowIndex, string value)
        {
            propertiesList.Items[rowIndex].SubItems[1].Text = value;
            if (m_showUnitColumn) {
                propertiesList.Items[rowIndex].SubItems[2].Text = string.Empty;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Booleans show as Yes or No, and any unit text is cleared.
        /// </summary>
        public void SetDisplayedValue(ListView propertiesList, int rowIndex, bool value)
        {
            string valueStr;
            if (value) {
                valueStr = "Yes";
            } else {
                valueStr = "No";
            }
            propertiesList.Items[rowIndex].SubItems[1].Text = valueStr;
            if (m_showUnitColumn) {
                propertiesList.Items[rowIndex].SubItems[2].Text = string.Empty;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// NumberFormat splits the number and its unit text into two strings; the unit string is
        /// dropped when the unit column is off.
        /// </summary>
        public void SetDisplayedValue(ListView propertiesList, int rowIndex, double value, RalleLin.Unit unit)
        {
            string[] formatted = NumberFormat.FormatValueSeparateUnit(value, unit, 7);
            propertiesList.Items[rowIndex].SubItems[1].Text = formatted[0];
            if (m_showUnitColumn) {
                propertiesList.Items[rowIndex].SubItems[2].Text = formatted[1];
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Fills every column after the label with a single space so that SubItems[1] and, with
        /// units, SubItems[2] exist for SetDisplayedValue.
        /// </summary>
        protected string[] GetLabelArray(string label)
        {
            if (m_showUnitColumn) {
                return new string[] { label, " ", " " };
            }
            return new string[] { label, " " };
        }
    }
}
