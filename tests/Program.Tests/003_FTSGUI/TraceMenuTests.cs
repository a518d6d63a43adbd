/*
 * Opens the menu of the label for trace B on a collection with two lines and clicks its entries in
 * turn. Copy From and Derivative change trace B itself, by its data or by its update option. Clear
 * and Remove only raise events that carry index 1, which the main window acts on. The menu is a
 * private field, so it is read by reflection.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FTSGUI;
using FTSUserInterface.Data;
using FTSUserInterface.MainWindow;
using RalleLin;
using RalleLin.TraceMath;
using Xunit;

namespace Program.Tests.FTSGUITests
{
    /// <summary>
    /// The menu of a trace label (click on the label, or Ctrl+T): it shows the state of its
    /// trace, copies data from another trace, makes the trace the derivative of another, and asks
    /// the main window to clear or remove traces.
    /// </summary>
    [Collection("RalleLin")]
    public class TraceMenuTests
    {
        /// <summary>
        /// Single throws when no entry or several entries have the text, so a renamed or duplicated
        /// entry fails the test.
        /// </summary>
        private static ToolStripMenuItem Item(ToolStripItemCollection items, string text)
        {
            return items.OfType<ToolStripMenuItem>().Single(item => item.Text == text);
        }

        [Fact]
        public void MenuOfTraceBActsOnTraceBAndReportsToTheMainWindow()
        {
            MainGuiThread.Run(() =>
            {
                DataCollection data = Program.Tests.FTSUserInterfaceTests.Spectra.TwoLines();
                ITraceCollection traces = data.GetTracesInView(DisplayView.Spectrum);
                TraceClearEventArgs clearRequest = null;
                TraceBooleanEventArgs removeRequest = null;
                using (var form = new Form())
                {
                    var label = new FTSGUI.TraceLabelControl(null);
                    // Index 1 binds the label to the second trace, which the menu heads as "Trace
                    // B".
                    label.SetData(data, 1, DisplayView.Spectrum);
                    label.OnRequestClearTrace += (sender, e) => clearRequest = e;
                    label.OnRemoveTrace += (sender, e) => removeRequest = e;
                    form.Controls.Add(label);
                    form.Show();

                    label.ShowTraceMenu();
                    var menu = (ContextMenuStrip)typeof(FTSGUI.TraceLabelControl).GetField("menu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(label);
                    Assert.Equal("Trace B", menu.Items[0].Text);
                    Assert.True(Item(menu.Items, "Remove").Enabled);

                    Item(Item(menu.Items, "Copy From").DropDownItems, "Trace A").PerformClick();
                    // After the copy, the two traces hold the same values point for point.
                    Assert.Equal(traces[0].data.GetSpectrum().Value.ToArray(), traces[1].data.GetSpectrum().Value.ToArray());

                    label.ShowTraceMenu();
                    Item(Item(Item(menu.Items, "Calculate").DropDownItems, "Derivative").DropDownItems, "Trace A").PerformClick();
                    // GetUpdateOption is read through a cast to Trace, since the interface indexer
                    // does not expose it.
                    Assert.IsType<Derivative>(((RalleLin.Data.Trace)traces[1]).GetUpdateOption());

                    Item(Item(menu.Items, "Clear").DropDownItems, "Clear All But This Trace").PerformClick();
                    // TraceIndex is unsigned, so it is compared with 1u.
                    Assert.Equal(1u, clearRequest.TraceIndex);
                    Assert.Equal(TraceSelection.AllButThisTrace, clearRequest.Selection);

                    Item(menu.Items, "Remove").PerformClick();
                    Assert.Equal(1u, removeRequest.TraceIndex);
                    Assert.False(removeRequest.Value);
                    menu.Close();
                }
            });
        }
    }
}
