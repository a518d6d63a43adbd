using System;

namespace FTSUserInterface.Analysis.DataTable
{
    /// <summary>
    /// Describes one column of a result table: its title, its content type, and whether it is
    /// shown.
    /// </summary>
    sealed class DataTableColumn
    {
        internal DataTableColumn(String name, string title, string description, Type contentType)
        {
            Name = name;
            Title = title;
            ContentsType = contentType;
            Description = description;
            Showing = true;
            // 1 means the values in this column are not scaled.
            PrefixFactorUsed = 1;
            Editable = false;
        }

        public override string ToString()
        {
            return Title;
        }

        public string Title { get; set; }

        public string Description { get; set; }

        public Type ContentsType { get; set; }

        public bool Showing { get; set; }

        public bool Editable { get; set; }

        /// <summary>
        /// Gets or sets the prefix factor used in this column of the table. 
        /// If the values are not scaled at all, the value 1 is stored here.
        /// </summary>
        public double PrefixFactorUsed { get; set; }

        public string Name { get; private set; }
    }
}
