/*
 * A TextWriter that adds each written string as a new ListBox item and clears the box on Flush.
 * Calls from other threads are re-posted to the UI thread with BeginInvoke and return before the
 * list changes. Any exception from posting is swallowed.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using RalleLin.Threading;

namespace FTSGUIController.Scripting
{
    class ListBoxTextStream : TextWriter
    {
        public ListBoxTextStream(ListBox output)
        {
            m_output = output;
        }
        public override Encoding Encoding
        {
            get
            {
                return Encoding.UTF8;
            }
        }
        public override void Flush()
        {
            if (null != m_output)
            {
                if (!ThreadUtils.IsUiThread)
                {
                    try 
                    { 
                        // The re-posted Flush runs on the UI thread and so takes the clearing
                        // branch.
                        m_output.BeginInvoke(new Action(Flush)); 
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    m_output.Items.Clear();
                }
            }
        }
        public override void Write(String value)
        {
            if (null != value && null != m_output)
            {
                if (!ThreadUtils.IsUiThread)
                {
                    try
                    { 
                        // The re-posted call takes the else branch and adds the same value on the
                        // UI thread.
                        m_output.BeginInvoke(new Action<String>(Write), value);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    m_output.Items.Add(value);
                }
            }
        }
        public override void WriteLine(String value)
        {
            // No newline is added, because each string already becomes its own list item.
            Write(value);
        }

        private ListBox m_output = null;
    }
}
