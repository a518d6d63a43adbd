/*
 * Extends FastColoredTextBox so that its text is painted with ClearType grid-fitted anti-aliasing.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Reflection.Emit;
using FastColoredTextBoxNS;
using FTSGUIController.Scripting;

[DefaultMember("Item")]
internal class AntiAliasedTextBox : FastColoredTextBox
{
    public AntiAliasedTextBox()
    {
    }

    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
    {
        // This is set before the base paint runs, so the text drawn in this pass uses it.
        e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
        base.OnPaint(e);
    }
}
