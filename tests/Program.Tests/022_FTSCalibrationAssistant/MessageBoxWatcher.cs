using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Program.Tests.FTSCalibrationAssistantTests
{
    /// <summary>
    /// Closes every message box that the code under test shows on this thread, as a user pressing
    /// its default button would, and keeps the caption and text of each (Mono's message box form
    /// holds its text in the field msgbox_text).
    /// </summary>
    internal sealed class MessageBoxWatcher : IDisposable
    {
        private readonly Timer timer = new Timer { Interval = 100 };

        public MessageBoxWatcher()
        {
            timer.Tick += CloseMessageBoxes;
            timer.Start();
        }

        public List<Tuple<string, string>> Shown { get; } = new List<Tuple<string, string>>();

        private void CloseMessageBoxes(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text == null)
                    continue;
                Shown.Add(Tuple.Create(form.Text, (string)text.GetValue(form)));
                form.Close();
            }
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
