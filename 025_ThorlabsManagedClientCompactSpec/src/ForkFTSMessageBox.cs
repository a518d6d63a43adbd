/*
 * A modal notification dialog built on a Windows Form. The static helper builds the box, picks the
 * button captions, shows it modally, disposes it and returns the button result. The constructors
 * lay out the controls through InitializeComponent and then write the message and title into them.
 * The text and visibility properties pass straight through to the caption, the message label and
 * the buttons. The two click handlers set DialogResult, which ends the modal loop.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Thorlabs.ManagedClient.CompactSpectrograph.WinForms.Controls
{
    public class ForkFTSMessageBox : Form
    {
        /// <summary>
        /// Blocks until the dialog closes. A null or empty header falls back to the default title.
        /// Without an accept button, the Cancel button is hidden and the Accept button is captioned
        /// OK.
        /// </summary>
        public static DialogResult StandardNotificationDialog(string message,
            string header, bool withAcceptButton = false)
        {
            // The icon is always Warning here. TopMost keeps the box above other windows.
            ForkFTSMessageBox forkWindowsMessageBox = new ForkFTSMessageBox(message,
                string.IsNullOrEmpty(header) ? "Compact Spectrometer Notification" : header,
                ForkFTSMessageBoxIcon.Warning, withAcceptButton) { TopMost = true };
            if (withAcceptButton)
            {
                forkWindowsMessageBox.CancelButtonText = "Interrupt";
                forkWindowsMessageBox.CancelButtonVisibility = true;
                forkWindowsMessageBox.AcceptButtonText = "Accept";
            }
            else
            {
                forkWindowsMessageBox.CancelButtonText = "Close";
                forkWindowsMessageBox.CancelButtonVisibility = false;
                forkWindowsMessageBox.AcceptButtonText = "OK";
            }

            DialogResult dialogResult = forkWindowsMessageBox.ShowDialog();

            // A form shown with ShowDialog is hidden rather than disposed when it closes, so it is
            // disposed here once its result has been read.
            forkWindowsMessageBox.Dispose();
            return dialogResult;

        }

        public ForkFTSMessageBox()
        {
            this.InitializeComponent();
        }

        public ForkFTSMessageBox(string message, string title)
        {
            this.InitializeComponent();
            this.Message = message;
            this.Title = title;
        }

        /// <summary>
        /// SetIcon must follow InitializeComponent, because label_Icon and its image list only
        /// exist after that call.
        /// </summary>
        public ForkFTSMessageBox(string message, string title, ForkFTSMessageBoxIcon icon, bool withAcceptButton = true)
        {
            this.InitializeComponent();
            this.Message = message;
            this.Title = title;
            this.SetIcon(icon);
        }

        /// <summary>
        /// Maps to the form's window caption.
        /// </summary>
        public string Title
        {
            get
            {
                return this.Text;
            }
            set
            {
                this.Text = value;
            }
        }

        public string Message
        {
            get
            {
                return this.label_Message.Text;
            }
            set
            {
                this.label_Message.Text = value;
            }
        }

        public string AcceptButtonText
        {
            get
            {
                return this.button_Accept.Text;
            }
            set
            {
                this.button_Accept.Text = value;
            }
        }

        public string CancelButtonText
        {
            get
            {
                return this.button_Cancel.Text;
            }
            set
            {
                this.button_Cancel.Text = value;
            }
        }

        public bool CancelButtonVisibility
        {
            get
            {
                return this.button_Cancel.Visible;
            }
            set
            {
                this.button_Cancel.Visible = value;
            }
        }

        /// <summary>
        /// Error selects image index 1. Every other value, Warning included, uses index 0.
        /// </summary>
        private void SetIcon(ForkFTSMessageBoxIcon value)
        {
            switch (value)
            {
                case ForkFTSMessageBoxIcon.Error:
                    {
                        this.label_Icon.ImageIndex = 1;
                        return;
                    }
                default:
                    {
                        this.label_Icon.ImageIndex = 0;
                        return;
                    }
            }
        }

        /// <summary>
        /// Setting DialogResult on a modal form closes it, and the value becomes ShowDialog's
        /// return value.
        /// </summary>
        private void button_Accept_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Gives the same result that the button's own DialogResult property, set in
        /// InitializeComponent, already supplies.
        /// </summary>
        private void button_Cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// The components container owns iconList, so disposing it frees the image list.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a one-column table. The info panel sits on top, with the icon in a fixed 68 px
        /// column beside the message. Below it is a right-to-left button row, so Accept sits
        /// rightmost and Cancel to its left. Layout stays suspended until all children are added.
        /// CancelButton makes Escape act as a Cancel click.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ForkFTSMessageBox));
            this.tableLayoutPanel_Main = new TableLayoutPanel();
            this.panel_Info = new Panel();
            this.tableLayoutPanel_Message = new TableLayoutPanel();
            this.label_Message = new Label();
            this.label_Icon = new Label();
            this.iconList = new ImageList(this.components);
            this.flowLayoutPanel_Buttons = new FlowLayoutPanel();
            this.button_Cancel = new Button();
            this.button_Accept = new Button();
            this.tableLayoutPanel_Main.SuspendLayout();
            this.panel_Info.SuspendLayout();
            this.tableLayoutPanel_Message.SuspendLayout();
            this.flowLayoutPanel_Buttons.SuspendLayout();
            base.SuspendLayout();
            this.tableLayoutPanel_Main.ColumnCount = 1;
            this.tableLayoutPanel_Main.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            this.tableLayoutPanel_Main.Controls.Add(this.panel_Info, 0, 0);
            this.tableLayoutPanel_Main.Controls.Add(this.flowLayoutPanel_Buttons, 0, 1);
            this.tableLayoutPanel_Main.Dock = DockStyle.Fill;
            this.tableLayoutPanel_Main.Location = new Point(0, 0);
            this.tableLayoutPanel_Main.Margin = new Padding(0);
            this.tableLayoutPanel_Main.Name = "tableLayoutPanel_Main";
            this.tableLayoutPanel_Main.RowCount = 2;
            this.tableLayoutPanel_Main.RowStyles.Add(new RowStyle(SizeType.Percent, 68.21706f));
            this.tableLayoutPanel_Main.RowStyles.Add(new RowStyle(SizeType.Percent, 31.78295f));
            this.tableLayoutPanel_Main.Size = new Size(412, 177);
            this.tableLayoutPanel_Main.TabIndex = 0;
            this.panel_Info.BackColor = SystemColors.ControlLightLight;
            this.panel_Info.Controls.Add(this.tableLayoutPanel_Message);
            this.panel_Info.Dock = DockStyle.Fill;
            this.panel_Info.Location = new Point(0, 0);
            this.panel_Info.Margin = new Padding(0);
            this.panel_Info.Name = "panel_Info";
            this.panel_Info.Size = new Size(412, 120);
            this.panel_Info.TabIndex = 1;
            this.tableLayoutPanel_Message.ColumnCount = 2;
            this.tableLayoutPanel_Message.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 68f));
            this.tableLayoutPanel_Message.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel_Message.Controls.Add(this.label_Message, 1, 0);
            this.tableLayoutPanel_Message.Controls.Add(this.label_Icon, 0, 0);
            this.tableLayoutPanel_Message.Dock = DockStyle.Fill;
            this.tableLayoutPanel_Message.Location = new Point(0, 0);
            this.tableLayoutPanel_Message.Name = "tableLayoutPanel_Message";
            this.tableLayoutPanel_Message.RowCount = 1;
            this.tableLayoutPanel_Message.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel_Message.Size = new Size(412, 120);
            this.tableLayoutPanel_Message.TabIndex = 2;
            this.label_Message.Dock = DockStyle.Fill;
            this.label_Message.Location = new Point(71, 0);
            this.label_Message.Name = "label_Message";
            this.label_Message.Size = new Size(338, 120);
            this.label_Message.TabIndex = 0;
            this.label_Message.Text = "Message";
            this.label_Message.TextAlign = ContentAlignment.MiddleLeft;
            this.label_Icon.ImageIndex = 0;
            this.label_Icon.ImageList = this.iconList;
            this.label_Icon.Location = new Point(3, 0);
            this.label_Icon.Name = "label_Icon";
            this.label_Icon.Size = new Size(62, 120);
            this.label_Icon.TabIndex = 1;
            this.iconList.ImageStream = (ImageListStreamer)componentResourceManager.GetObject("iconList.ImageStream");
            this.iconList.TransparentColor = Color.Transparent;
            this.iconList.Images.SetKeyName(0, "WindowsWarning.png");
            this.iconList.Images.SetKeyName(1, "Error");
            this.flowLayoutPanel_Buttons.Controls.Add(this.button_Accept);
            this.flowLayoutPanel_Buttons.Controls.Add(this.button_Cancel);
            this.flowLayoutPanel_Buttons.Dock = DockStyle.Fill;
            this.flowLayoutPanel_Buttons.FlowDirection = FlowDirection.RightToLeft;
            this.flowLayoutPanel_Buttons.Location = new Point(2, 122);
            this.flowLayoutPanel_Buttons.Margin = new Padding(2, 2, 2, 2);
            this.flowLayoutPanel_Buttons.Name = "flowLayoutPanel_Buttons";
            this.flowLayoutPanel_Buttons.Size = new Size(408, 53);
            this.flowLayoutPanel_Buttons.TabIndex = 2;
            this.button_Cancel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.button_Cancel.DialogResult = DialogResult.Cancel;
            this.button_Cancel.Location = new Point(223, 3);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new Size(88, 35);
            this.button_Cancel.TabIndex = 0;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new EventHandler(this.button_Cancel_Click);
            this.button_Accept.Location = new Point(317, 3);
            this.button_Accept.Name = "button_Accept";
            this.button_Accept.Size = new Size(88, 35);
            this.button_Accept.TabIndex = 1;
            this.button_Accept.Text = "Accept";
            this.button_Accept.UseVisualStyleBackColor = true;
            this.button_Accept.Click += new EventHandler(this.button_Accept_Click);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.button_Cancel;
            base.ClientSize = new Size(412, 177);
            base.ControlBox = false;
            base.Controls.Add(this.tableLayoutPanel_Main);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "ForkFTSMessageBox";
            this.Text = "ForkFTSMessageBox";
            this.tableLayoutPanel_Main.ResumeLayout(false);
            this.panel_Info.ResumeLayout(false);
            this.tableLayoutPanel_Message.ResumeLayout(false);
            this.flowLayoutPanel_Buttons.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        private IContainer components;

        private TableLayoutPanel tableLayoutPanel_Main;

        private Panel panel_Info;

        private FlowLayoutPanel flowLayoutPanel_Buttons;

        private Button button_Cancel;

        private Button button_Accept;

        private Label label_Icon;

        private TableLayoutPanel tableLayoutPanel_Message;

        private Label label_Message;

        private ImageList iconList;
    }
}
