/*
 * Provides a small output selector: a label, a list of destination traces, a Name/Comment choice
 * and a text box. The caller fills the trace list through SetUpOutputSelector and afterwards reads
 * the chosen trace, the Name/Comment option and the entered text. Every property reads or writes
 * its control directly, so values always reflect what is on screen.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FTSGUI
{
    internal partial class SelectOutputPanel : UserControl, ISelectOutputPanel
    {
        public SelectOutputPanel()
        {
            try
            {
                InitializeComponent();

                // Select "Name"
                comboBox_NameOrComment.SelectedIndex = 0;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Replaces the whole list; clearing it also drops the current selection, so SelectedItem
        /// is null until a new one is made.
        /// </summary>
        public virtual void SetUpOutputSelector(OutputTraceIdentifyer[] items)
        {
            try
            {
                comboBox_OutputTrace.Items.Clear();
                comboBox_OutputTrace.Items.AddRange(items);
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Overrides the "Save Result To:" caption.
        /// </summary>
        public virtual String Label
        {
            get
            {
                try
                {
                    return label_SaveResultTo.Text;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    label_SaveResultTo.Text = value;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }
        public virtual OutputTraceIdentifyer SelectedItem
        {
            get
            {
                try
                {
                    // Null when no trace is chosen or the item is not an OutputTraceIdentifyer.
                    return (comboBox_OutputTrace.SelectedItem as OutputTraceIdentifyer);
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    comboBox_OutputTrace.SelectedItem = value;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }
        public virtual SetNameOrCommentOption SelectedNameOrCommentOption
        {
            get
            {
                try
                {
                    // Casts the list position to the enum, so this works only while the enum
                    // values match the item order, Name at 0 and Comment at 1. The constructor
                    // selects 0, so Name is the starting value.
                    return (SetNameOrCommentOption)comboBox_NameOrComment.SelectedIndex;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    // Values outside the two positions make the ComboBox setter throw
                    // ArgumentOutOfRangeException.
                    comboBox_NameOrComment.SelectedIndex = (int)value;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }
        public virtual String SetNameOrComment
        {
            get
            {
                try
                {
                    return textBox_NameOrComment.Text;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    textBox_NameOrComment.Text = value;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }
    }
}
