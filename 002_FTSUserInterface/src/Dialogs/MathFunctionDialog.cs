using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FTSUserInterface.Dialogs
{
    /// <summary>
    /// Lists the math functions by name, shows the usage example of the selected one and returns
    /// the chosen name when the user clicks OK.
    /// </summary>
    internal sealed class MathFunctionDialog : Form, IMathFunctionDialog
    {
        private readonly ListBox _functionList;
        private readonly Label _example;
        private Dictionary<string, string> _functions = new Dictionary<string, string>();

        public event EventHandler OnUserClickOk = delegate { };
        public event EventHandler OnDialogClosing = delegate { };

        public MathFunctionDialog()
        {
            Text = "Math Functions";
            Width = 400;
            Height = 400;
            StartPosition = FormStartPosition.CenterParent;

            _functionList = new ListBox { Dock = DockStyle.Fill };
            _functionList.SelectedIndexChanged += (sender, e) => _example.Text = GetExample(SelectedFunction);
            _functionList.DoubleClick += (sender, e) => AcceptSelection();
            _example = new Label { Dock = DockStyle.Bottom, Height = 40 };

            var okButton = new Button { Text = "OK", Dock = DockStyle.Right };
            okButton.Click += (sender, e) => AcceptSelection();
            var cancelButton = new Button { Text = "Cancel", Dock = DockStyle.Right, DialogResult = DialogResult.Cancel };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(okButton);
            buttons.Controls.Add(cancelButton);

            Controls.Add(_functionList);
            Controls.Add(_example);
            Controls.Add(buttons);
            AcceptButton = okButton;
            CancelButton = cancelButton;
            FormClosing += (sender, e) => OnDialogClosing(this, EventArgs.Empty);
        }

        public string SelectedFunction
        {
            get { return _functionList.SelectedItem as string; }
        }

        public void SetFunctions(Dictionary<string, string> functions)
        {
            _functions = functions;
            _functionList.Items.Clear();
            foreach (string name in functions.Keys)
            {
                _functionList.Items.Add(name);
            }
        }

        public DialogResult ShowModalDialog(Form owner)
        {
            return ShowDialog(owner);
        }

        private string GetExample(string function)
        {
            string example;
            return function != null && _functions.TryGetValue(function, out example) ? example : string.Empty;
        }

        private void AcceptSelection()
        {
            // Nothing is returned until a function is selected.
            if (SelectedFunction == null)
            {
                return;
            }
            OnUserClickOk(this, EventArgs.Empty);
            DialogResult = DialogResult.OK;
        }
    }
}
