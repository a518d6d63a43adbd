using System;
using System.Windows.Forms;

using RalleLin;


namespace FTSGUI
{
    public class ThorlabsTableLayoutPanel : TableLayoutPanel
    {
        #region Members

        public uint MaxColumnNum;
        public Boolean ShowStatusBar;
        public uint StatusBarHeight;

        #endregion

    
        #region Constructors

        public ThorlabsTableLayoutPanel()
            :base()
        {
            this.MaxColumnNum = 2;

            this.ShowStatusBar = false;
            this.StatusBarHeight = 0;      
        }

        #endregion


        #region Methods

        /// <summary>
        /// Dynamically create display containers for n traces..
        /// </summary>
        /// <param name="nCells">Number of traces.</param>
        public void SetupRowsAndColumns(uint nCells)
        {
            // Rows round up: 5 cells with at most 2 columns gives 3 rows.
            int rowNum = (int)Math.Ceiling((double)nCells / (double)this.MaxColumnNum);
            // Columns never exceed the cell count, so 1 cell gives 1 column.
            uint colNum = (nCells < this.MaxColumnNum) ? nCells : this.MaxColumnNum;

            // setup rows
            if(this.ShowStatusBar) {
                this.RowCount = rowNum + 1;
            }
            else {
                this.RowCount = rowNum;
            }

            this.ColumnCount = (int)colNum;

            // setup wide of displays
            float height;
            if(this.ShowStatusBar) {
                // Each trace row gets an equal percent share. The status bar row is Absolute, so
                // only the percent rows divide the space that is left over.
                height = 100 / (float)rowNum;
            }
            else {
                height = 80 / (float)rowNum;
            }
            // With nCells of 0, colNum is 0 and this division gives infinity; the styles are then
            // skipped by the check below.
            float width = 100 / (float)(int)colNum;

            // clear all controls and styles
            this.Controls.Clear();
        

            // With no cells, the old row and column styles stay as they are, and the controls have
            // already been cleared.
            if(nCells != 0)
            {
                // create new row styles for each row
                this.RowStyles.Clear();
                for(int i=rowNum; i>0; i--) 
                {
                    RowStyle rowStyle = new RowStyle();
                    rowStyle.SizeType = SizeType.Percent;
                    rowStyle.Height = height;
                    this.RowStyles.Add(rowStyle);
                }
                // add a status bar 
                if(this.ShowStatusBar) {
                    RowStyle rowStyleStatus = new RowStyle();
                    rowStyleStatus.SizeType = SizeType.Absolute;
                    rowStyleStatus.Height = (float)this.StatusBarHeight;
                    this.RowStyles.Add(rowStyleStatus);
                }
        
                // create new column styles for each column
                this.ColumnStyles.Clear();
                for(uint i=colNum; i>0; i--) 
                {
                    ColumnStyle columnStyle = new ColumnStyle();
                    columnStyle.SizeType = SizeType.Percent;
                    columnStyle.Width = width;
                    this.ColumnStyles.Add(columnStyle);
                }
            }
         }

         public void UpdateStatusBar()
         {
            // create new row style for status bar
            if(this.ShowStatusBar) {
                RowStyle rowStyleStatus = new RowStyle();
                rowStyleStatus.SizeType = SizeType.Absolute;
                rowStyleStatus.Height = (float)this.StatusBarHeight;
                // When the last style is not the Absolute status row there is no status row yet,
                // so one is appended; otherwise the last style is the status bar and is replaced.
                if (this.RowStyles.Count == 0 || this.RowStyles[this.RowStyles.Count - 1].SizeType != SizeType.Absolute)
                {
                    this.RowStyles.Add(rowStyleStatus);
                }
                else
                {
                    this.RowStyles[this.RowStyles.Count - 1] = rowStyleStatus;
                }
            }

        }

        #endregion
    }
}
