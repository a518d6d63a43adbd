/*
 * Wraps a WinForms ComboBox behind IComboSelector, so code that takes the interface can fill it
 * and read or set its selection without touching the control. Each member forwards to the wrapped
 * combo box, and the item list is returned as an array copy.
 */
using System.Windows.Forms;

namespace FTSGUIController
{

    
    internal class ComboSelector : IComboSelector
    {
        /// <summary>
        /// The caller's live ComboBox, not a copy, so reads and writes act on the control itself.
        /// </summary>
        private ComboBox m_combo;
        public ComboSelector(ComboBox combo)
        {
            m_combo = combo;
        }

        public virtual object[] Items
        {
            get
            {
                try
                {
                    if (null == m_combo.Items)
                        return null;

                    // Takes a snapshot: with three items this gives a new three-element array, and
                    // editing that array leaves the combo box unchanged.
                    object[] result = new object[m_combo.Items.Count];
                    m_combo.Items.CopyTo(result, 0);
                    return result;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    // Clears first, so the assigned array fully replaces the old items instead of
                    // adding to them.
                    m_combo.Items.Clear();
                    m_combo.Items.AddRange(value);
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        public virtual int SelectedIndex
        {
            get
            {
                try
                {
                    // -1 when nothing is selected.
                    return m_combo.SelectedIndex;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    m_combo.SelectedIndex = value;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        public virtual object SelectedItem
        {
            get
            {
                try
                {
                    return m_combo.SelectedItem;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    m_combo.SelectedItem = value;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }
    }

}
