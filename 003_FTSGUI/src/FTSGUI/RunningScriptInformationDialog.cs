using System;
using System.Windows;
using System.Windows.Controls;

namespace FTSGUI
{
    /// <summary>
    /// Small window shown while a script runs: it names the script, lets the user cancel it and
    /// closes when the script stops.
    /// </summary>
    internal class RunningScriptInformationDialog : Window
    {
        private readonly OSAScript m_script;

        public RunningScriptInformationDialog(OSAScript script)
        {
            m_script = script;
            Title = "Running Script";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            var cancelButton = new Button { Content = "Cancel Script", Margin = new Thickness(10), Padding = new Thickness(10, 2, 10, 2) };
            cancelButton.Click += (sender, e) => m_script.Cancel();
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = "Running script " + script.Name + " ...", Margin = new Thickness(10) });
            panel.Children.Add(cancelButton);
            Content = panel;
            m_script.OnScriptStopped += (sender, e) => Close();
            m_script.OnScriptCompilationError += (sender, e) => Close();
        }

        public void Run()
        {
            m_script.Run();
        }
    }
}
