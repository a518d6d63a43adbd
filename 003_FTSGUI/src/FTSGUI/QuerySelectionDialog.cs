/*
 * A modal prompt that returns a list index, a number or a string, depending on View. A TabControl
 * whose tab strip is shrunk to one pixel holds three pages: a drop-down list, a numeric box with
 * four step buttons, and a text box. UpdateControls switches to the page that matches View. The
 * caller sets Query, SelectedValue and the range or step properties, fills the list with
 * RegisterElements, sets View, and shows the dialog. OK copies the active control's result into
 * SelectedValue or SelectedString, while Cancel resets SelectedValue to -1. Order matters: View
 * pushes SelectedValue into the numeric box, and RegisterElements uses it as the starting index,
 * so SelectedValue must be set first.
 */
namespace FTSGUI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public class QuerySelectionDialog : Form
{
    /// <summary>
    /// View codes. For any other value, UpdateControls, On_Show and OK find no matching case, so OK
    /// closes the dialog with nothing stored.
    /// </summary>
    private const int ViewAsComboBox = 1;
    private const int ViewAsEditBox = 2;
    private const int ViewAsStringQuery = 3;

    private ComboBox comboBox;
    private Button btn_OK;
    private Button btn_Cancel;
    private NumericBoxControl numericBox;
    private Button btnDown;
    private Button btnUpUp;
    private Button btnDownDown;
    private Button btnUp;
    private ImageList ArrowImageList;
    private IContainer components;
    /// <summary>
    /// Holds either the combo index or the number, depending on the view; -1 means no selection and
    /// is also the value Cancel leaves.
    /// </summary>
    private double m_selectedValue;
    private Panel panel;
    private TextBox textBox;
    private Panel panel2;
    private Panel panelString;
    private TabControl tabControl;
    private TabPage page_ComboBox;
    private TabPage page_IntegerSelect;
    private TabPage page_StringQuery;
    private double m_smallIncrement;
    private double m_largeIncrement;
    private string m_selectedString;
    private int m_view;
        
    public QuerySelectionDialog()
    {
        InitializeComponent();
        // Starting at -1 means RegisterElements, which uses this value as an index, begins with no
        // list item chosen.
        m_selectedValue = -1;
        m_selectedString = string.Empty;
        m_view = ViewAsComboBox;
        m_smallIncrement = 1;
        m_largeIncrement = 10;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(QuerySelectionDialog));
        comboBox = new ComboBox();
        textBox = new TextBox();
        btn_OK = new Button();
        btn_Cancel = new Button();
        numericBox = new NumericBoxControl();
        btnDown = new Button();
        ArrowImageList = new ImageList(components);
        btnUpUp = new Button();
        btnDownDown = new Button();
        btnUp = new Button();
        panel = new Panel();
        panel2 = new Panel();
        panelString = new Panel();
        tabControl = new TabControl();
        page_ComboBox = new TabPage();
        page_IntegerSelect = new TabPage();
        page_StringQuery = new TabPage();
        panel.SuspendLayout();
        panel2.SuspendLayout();
        panelString.SuspendLayout();
        tabControl.SuspendLayout();
        page_ComboBox.SuspendLayout();
        page_IntegerSelect.SuspendLayout();
        page_StringQuery.SuspendLayout();
        SuspendLayout();
        // 
        // comboBox
        // 
        comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBox.FormattingEnabled = true;
        comboBox.Location = new System.Drawing.Point(6, 22);
        comboBox.Name = "comboBox";
        comboBox.Size = new Size(268, 21);
        comboBox.TabIndex = 0;
        // 
        // textBox
        // 
        textBox.Location = new System.Drawing.Point(6, 22);
        textBox.Name = "textBox";
        textBox.Size = new Size(268, 21);
        textBox.TabIndex = 0;
        // 
        // btn_OK
        // 
        btn_OK.Location = new System.Drawing.Point(130, 95);
        btn_OK.Name = "btn_OK";
        btn_OK.Size = new Size(75, 23);
        btn_OK.TabIndex = 1;
        btn_OK.Text = "OK";
        btn_OK.UseVisualStyleBackColor = true;
        btn_OK.Click += new EventHandler(btn_OK_Click);
        // 
        // btn_Cancel
        // 
        btn_Cancel.DialogResult = DialogResult.Cancel;
        btn_Cancel.Location = new System.Drawing.Point(211, 95);
        btn_Cancel.Name = "btn_Cancel";
        btn_Cancel.Size = new Size(75, 23);
        btn_Cancel.TabIndex = 2;
        btn_Cancel.Text = "Cancel";
        btn_Cancel.UseVisualStyleBackColor = true;
        btn_Cancel.Click += new EventHandler(btn_Cancel_Click);
        // 
        // numericBox
        // 
        numericBox.DecimalPlaces = 3U;
        numericBox.Font = new Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
        numericBox.Location = new System.Drawing.Point(15, 17);
        numericBox.Maximum = 1E+99D;
        numericBox.Minimum = -1E+99D;
        numericBox.Name = "numericBox";
        numericBox.Size = new Size(121, 31);
        numericBox.TabIndex = 4;
        numericBox.Value = 0D;
        // 
        // ArrowImageList
        // 
        ArrowImageList.ImageStream = (ImageListStreamer)resources.GetObject("ArrowImageList.ImageStream");
        ArrowImageList.TransparentColor = Color.Silver;
        ArrowImageList.Images.SetKeyName(0, "UpArrow.bmp");
        ArrowImageList.Images.SetKeyName(1, "UpUpArrow.bmp");
        ArrowImageList.Images.SetKeyName(2, "DownArrow.bmp");
        ArrowImageList.Images.SetKeyName(3, "DownDownArrow.bmp");
        // 
        // btnDown
        // 
        btnDown.ImageIndex = 2;
        btnDown.ImageList = ArrowImageList;
        btnDown.Location = new System.Drawing.Point(142, 35);
        btnDown.Name = "btnDown";
        btnDown.Size = new Size(25, 25);
        btnDown.TabIndex = 6;
        btnDown.UseVisualStyleBackColor = true;
        btnDown.Click += new EventHandler(btnDown_Click);
        // 
        // btnUpUp
        // 
        btnUpUp.ImageIndex = 1;
        btnUpUp.ImageList = ArrowImageList;
        btnUpUp.Location = new System.Drawing.Point(172, 5);
        btnUpUp.Name = "btnUpUp";
        btnUpUp.Size = new Size(25, 25);
        btnUpUp.TabIndex = 7;
        btnUpUp.UseVisualStyleBackColor = true;
        btnUpUp.Click += new EventHandler(btnUpUp_Click);
        // 
        // btnDownDown
        // 
        btnDownDown.ImageIndex = 3;
        btnDownDown.ImageList = ArrowImageList;
        btnDownDown.Location = new System.Drawing.Point(172, 35);
        btnDownDown.Name = "btnDownDown";
        btnDownDown.Size = new Size(25, 25);
        btnDownDown.TabIndex = 8;
        btnDownDown.UseVisualStyleBackColor = true;
        btnDownDown.Click += new EventHandler(btnDownDown_Click);
        // 
        // btnUp
        // 
        btnUp.ImageIndex = 0;
        btnUp.ImageList = ArrowImageList;
        btnUp.Location = new System.Drawing.Point(142, 5);
        btnUp.Name = "btnUp";
        btnUp.Size = new Size(25, 25);
        btnUp.TabIndex = 9;
        btnUp.UseVisualStyleBackColor = true;
        btnUp.Click += new EventHandler(btnUp_Click);
        // 
        // panel
        // 
        panel.Controls.Add(numericBox);
        panel.Controls.Add(btnUp);
        panel.Controls.Add(btnDown);
        panel.Controls.Add(btnDownDown);
        panel.Controls.Add(btnUpUp);
        panel.Dock = DockStyle.Fill;
        panel.Location = new System.Drawing.Point(3, 3);
        panel.Name = "panel";
        panel.Size = new Size(290, 73);
        panel.TabIndex = 10;

        //panel2
        panel2.Controls.Add(comboBox);
        panel2.Dock = DockStyle.Fill;
        panel2.Location = new System.Drawing.Point(3, 3);
        panel2.Name = "panel2";
        panel2.Size = new Size(296, 73);
        panel2.TabIndex = 11;

        //panelString
        panelString.Controls.Add(textBox);
        panelString.Dock = DockStyle.Fill;
        panelString.Location = new System.Drawing.Point(3, 3);
        panelString.Name = "panelString";
        panelString.Size = new Size(296, 73);
        panelString.TabIndex = 11;

        // 
        // tabControl
        // 
        tabControl.Alignment = TabAlignment.Right;
        tabControl.Appearance = TabAppearance.Buttons;
        tabControl.Controls.Add(page_ComboBox);
        tabControl.Controls.Add(page_IntegerSelect);
        tabControl.Controls.Add(page_StringQuery);
        tabControl.Location = new System.Drawing.Point(7, 9);
        tabControl.ItemSize = new Size(0, 1);
        tabControl.Multiline = true;
        tabControl.Name = "tabControl";
        tabControl.SelectedIndex = 0;
        tabControl.Size = new Size(352, 87);
        tabControl.TabIndex = 12;
        // 
        // page_ComboBox
        // 
        page_ComboBox.Controls.Add(panel2);
        page_ComboBox.Location = new System.Drawing.Point(4, 4);
        page_ComboBox.Name = "page_ComboBox";
        page_ComboBox.Padding = new Padding(3);
        page_ComboBox.Size = new Size(302, 79);
        page_ComboBox.TabIndex = 0;
        page_ComboBox.Text = "Select";
        page_ComboBox.UseVisualStyleBackColor = true;
        // 
        // page_IntegerSelect
        // 
        page_IntegerSelect.Controls.Add(panel);
        page_IntegerSelect.Location = new System.Drawing.Point(4, 4);
        page_IntegerSelect.Name = "page_IntegerSelect";
        page_IntegerSelect.Padding = new Padding(3);
        page_IntegerSelect.Size = new Size(296, 79);
        page_IntegerSelect.TabIndex = 1;
        page_IntegerSelect.Text = "Value";
        page_IntegerSelect.UseVisualStyleBackColor = true;
        // 
        // page_StringQuery
        // 
        page_StringQuery.Controls.Add(panelString);
        page_StringQuery.Location = new System.Drawing.Point(4, 4);
        page_StringQuery.Name = "page_StringQuery";
        page_StringQuery.Padding = new Padding(3);
        page_StringQuery.Size = new Size(296, 79);
        page_StringQuery.TabIndex = 1;
        page_StringQuery.Text = "String";
        page_StringQuery.UseVisualStyleBackColor = true;
        // 
        // QuerySelectionDialog
        // 
        AcceptButton = btn_OK;
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = btn_Cancel;
        ClientSize = new Size(313, 180);
        ControlBox = false;
        Controls.Add(tabControl);
        Controls.Add(btn_Cancel);
        Controls.Add(btn_OK);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "QuerySelectionDialog";
        Text = "Text";
        Shown += new EventHandler(On_Show);


        panel.ResumeLayout(false);
        panel.PerformLayout();
        panel2.ResumeLayout(false);
        panelString.ResumeLayout(false);
        tabControl.ResumeLayout(false);
        page_ComboBox.ResumeLayout(false);
        page_IntegerSelect.ResumeLayout(false);
        page_StringQuery.ResumeLayout(false);
        ResumeLayout(false);

    }

    /// <summary>
    /// The prompt is shown as the window title, so Query reads and writes Text.
    /// </summary>
    [Category("Properties")]
    [Description("Query")]
    public string Query
    {
        get
        {
            return Text;
        }

        set
        {
            Text = value;
        }
    }

    [Category("Properties")]
    [Description("Selected Item")]
    public double SelectedValue
    {
        get
        {
            return m_selectedValue;
        }

        set
        {
            m_selectedValue = value;
        }
    }

    [Category("Properties")]
    [Description("Selected Item")]
    public string SelectedString
    {
        get
        {
            return m_selectedString;
        }

        set
        {
            m_selectedString = value;
        }
    }

    
    [Category("Properties")]
    [Description("View")]
    public int View
    {
            get
        {
                return m_view;
        }
            // Setting View switches the visible page at once. For the numeric view it also copies
            // SelectedValue into the box, so SelectedValue must be set beforehand.
            set
        {
            m_view = value;
            UpdateControls();
        }
    }

   
    /// <summary>
    /// The range is stored on the numeric box itself, not in a field of the dialog.
    /// </summary>
    [Category("Properties")]
    [Description("MinValue")]
    public double MinValue
    {
            get
        {
            double result = numericBox.Minimum;
            GC.KeepAlive(this);
            return result;
        }
            set
        {
            numericBox.Minimum = value;
            GC.KeepAlive(this);
        }
    }

    
    [Category("Properties")]
    [Description("MaxValue")]
    public double MaxValue
    {
            get
        {
            double result = numericBox.Maximum;
            GC.KeepAlive(this);
            return result;
        }
            set
        {
            numericBox.Maximum = value;
            GC.KeepAlive(this);
        }
    }

   
    [Category("Properties")]
    [Description("Small Increment")]
    public double SmallIncrement
    {
        get
        {
            return m_smallIncrement;
        }
        set
        {
            m_smallIncrement = value;
        }
    }

   
    [Category("Properties")]
    [Description("Large Increment")]
    public double LargeIncrement
    {
            get
        {
            return m_largeIncrement;
        }
            set
        {
            m_largeIncrement = value;
        }
    }

    /// <summary>
    /// Replaces the list items, then selects index (int)SelectedValue. The default -1 leaves
    /// nothing chosen, and a fractional value is truncated, e.g. 2.7 selects item 2.
    /// </summary>
    public void RegisterElements(string[] items)
    {
        comboBox.Items.Clear();

        for (int i = 0; i < items.Length; i++) {
            string item = items[i];
            comboBox.Items.Add(item);
        }

        // Set initial index
        comboBox.SelectedIndex = (int)m_selectedValue;
        GC.KeepAlive(this);
    }

    private void btn_Cancel_Click(object sender, EventArgs e)
    {
        m_selectedValue = -1;
        DialogResult = DialogResult.Cancel;
        Close();
    }

    /// <summary>
    /// Reads only the control of the current view: the combo view stores SelectedIndex (-1 if
    /// nothing is chosen), the numeric view stores the box value, and the string view stores the
    /// text. The other result property keeps its earlier value.
    /// </summary>
    private void btn_OK_Click(object sender, EventArgs e)
    {
        switch (m_view) {
            case ViewAsComboBox:
                m_selectedValue = comboBox.SelectedIndex;
                break;
            case ViewAsEditBox:
                m_selectedValue = numericBox.Value;
                break;
            case ViewAsStringQuery:
                m_selectedString = textBox.Text;
                break;
        }
        DialogResult = DialogResult.OK;
        Close();
    }

    private void UpdateControls()
    {
        switch (m_view) {
            case ViewAsComboBox: {
                tabControl.SelectedTab = tabControl.TabPages[page_ComboBox.Name];
                break;
            }
            case ViewAsEditBox: {
                // Enlarges the dialog for higher screen DPI: above 120 it becomes 470x225, above
                // 96 up to 120 it becomes 440x185, and at 96 or below it keeps the designer's
                // 313x180.
                double scale = GlobalData.UserSettings().ScreenDPI;
                if (scale > 120) {
                    ClientSize = new Size(470, 225);
                } else if (scale > 96) {
                    ClientSize = new Size(440, 185);
                }
                tabControl.SelectedTab = tabControl.TabPages[page_IntegerSelect.Name];
                numericBox.Value = m_selectedValue;
                // Replaces the designer's three decimal places with none and sets a step of 5 on
                // the box itself; the arrow buttons use SmallIncrement and LargeIncrement instead.
                numericBox.DecimalPlaces = 0;
                numericBox.Increment = 5;
                break;
            }
            case ViewAsStringQuery: {
                tabControl.SelectedTab = tabControl.TabPages[page_StringQuery.Name];
                break;
            }
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Runs after the form appears, focusing the active control and selecting all of its text so
    /// that typing replaces the current entry.
    /// </summary>
    private void On_Show(object sender, EventArgs e)
    {
        switch (m_view) {
            case ViewAsComboBox:
                comboBox.Focus();
                break;
            case ViewAsEditBox:
                numericBox.Focus();
                numericBox.Select(0, numericBox.Text.Length);
                break;
            case ViewAsStringQuery:
                textBox.Focus();
                textBox.Select(0, textBox.Text.Length);
                break;
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// If setting the new value throws, the box is pinned to Maximum instead.
    /// </summary>
    private void btnUp_Click(object sender, EventArgs e)
    {
        try {
            numericBox.Value += m_smallIncrement;
        } catch (Exception) {
            numericBox.Value = numericBox.Maximum;
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// At Minimum the value jumps straight to LargeIncrement rather than adding to it; e.g. with
    /// the default step it becomes 10. Any failure clamps the box to Maximum.
    /// </summary>
    private void btnUpUp_Click(object sender, EventArgs e)
    {
        try {
            if (numericBox.Value == numericBox.Minimum) {
                numericBox.Value = m_largeIncrement;
            } else {
                numericBox.Value += m_largeIncrement;
            }
        } catch (Exception) {
            numericBox.Value = numericBox.Maximum;
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Failures clamp the box to Minimum; btnDownDown does the same with the large step.
    /// </summary>
    private void btnDown_Click(object sender, EventArgs e)
    {
        try {
            numericBox.Value -= m_smallIncrement;
        } catch (Exception) {
            numericBox.Value = numericBox.Minimum;
        }
        GC.KeepAlive(this);
    }

    private void btnDownDown_Click(object sender, EventArgs e)
    {
        try {
            numericBox.Value -= m_largeIncrement;
        } catch (Exception) {
            numericBox.Value = numericBox.Minimum;
        }
        GC.KeepAlive(this);
    }
}
}
