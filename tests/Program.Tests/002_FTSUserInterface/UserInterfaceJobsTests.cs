using System;
using System.Linq;
using FTSUserInterface.Analysis.DataTable;
using FTSUserInterface.Data;
using FTSUserInterface.Dialogs.MathOperations;
using FTSUserInterface.Dialogs.Spectroscopy;
using FTSUserInterface.MainWindow;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Data;
using RalleLin.Spectroscopy;
using RalleLin.Spectroscopy.Database;
using Xunit;

namespace Program.Tests.FTSUserInterfaceTests
{
    /// <summary>
    /// A trace label of the trace panel that asks for a fixed width.
    /// </summary>
    internal sealed class LabelOfWidth : ITraceLabelControl
    {
        public LabelOfWidth(double width) { PreferredWidth = width; }
        public double PreferredWidth { get; }
        public double SetWidth { get; set; }
        public TraceLabelControlViewModel Controller { get { return null; } }
        public string ToolTipForControl { get; set; }
        public void Close() { }
        public void SetData(IDataCollection data, uint index, DisplayView view) { }
        public void ShowInfoWindow() { }
        public void ShowCustomUpdateDialog() { }
        public void UpdateDisplay() { }
        public void SetToCustomAverage(bool fixWhenAverageIsComplete) { }
        public void SetToCustomAverage() { }
        public void ShowTraceMenu() { }
    }

    public class TraceLabelPanelLayoutTests
    {
        [Fact]
        public void LabelWiderThanThePanelKeepsOneColumn()
        {
            // Label widths are kept within 80 to 300; the second label does not fit a 150 wide panel.
            ITraceLabelControl[] labels = { new LabelOfWidth(100), new LabelOfWidth(250) };
            var layout = new TraceLabelPanelLayoutManager();

            layout.RecalculateLayout(labels, 150);

            Assert.Equal(1, layout.NumberOfColumns);
            Assert.Equal(2, layout.NumberOfRows);
            Assert.Equal(100.0, layout.WidthOfItem(1));
        }

        [Fact]
        public void ColumnsDroppedForALaterRowStillFitEveryRow()
        {
            // Three labels fill the first row of 300; the wide fourth one ends up alone in a
            // single column, which it may widen to its own width.
            ITraceLabelControl[] labels = { new LabelOfWidth(100), new LabelOfWidth(100), new LabelOfWidth(100), new LabelOfWidth(250) };
            var layout = new TraceLabelPanelLayoutManager();

            layout.RecalculateLayout(labels, 300);

            Assert.Equal(1, layout.NumberOfColumns);
            Assert.Equal(4, layout.NumberOfRows);
            Assert.False(layout.NeedsToResizeLabel(labels, 3));
        }
    }

    [Collection("RalleLin")]
    public class AnalysisResultDisplayTests
    {
        [Fact]
        public void DeltaPositionOfFixedMarkersIsShownInTheUnitOfItsColumn()
        {
            // Two markers 4 pm apart near 1550 nm: positions are shown in nm, their difference in pm.
            var markers = new FixedMarkerData();
            foreach (double position in new[] { 1550.0, 1550.004 })
            {
                markers.AddMarker(new FixedMarker
                {
                    Position = new PhysicalValue(position, new NanometersVacuum()),
                    Level = new PhysicalValue(1.0, new MilliWatt()),
                    View = DisplayView.Spectrum,
                });
            }
            var controller = new FixedMarkerResultController();

            System.Data.DataTable table = controller.GenerateTable(markers);

            Assert.Contains("pm", table.Columns["Delta_Position"].Caption);
            Assert.Equal(4.0, (double)table.Rows[1]["Delta_Position"], 6);
            Assert.Equal(1550.004, (double)table.Rows[1]["Position"], 6);
        }
    }

    [Collection("RalleLin")]
    public class ConvolveWindowTests
    {
        [Fact]
        public void ConvolutionKernelIsCentredOnTheMiddleSampleOfAnOddLengthTrace()
        {
            // 11 points over 6000 to 7000 cm-1: the middle sample is the sixth, at 6500 cm-1.
            var kernel = new ConvolutionKernelGenerator(Spectra.Line(1, 0)).GenerateKernel(ConvolutionKernelType.Gauss, 200.0);

            ISpectrum samples = kernel.GetSpectrum();
            int peak = samples.Value.IndexOf(samples.Value.Max());
            Assert.Equal(5, peak);
            Assert.Equal(samples.Value[4], samples.Value[6], 6);
        }
    }

    [Collection("RalleLin")]
    public class ReferenceListTests
    {
        [Fact]
        public void ReferenceInANestedCategoryIsListedAndSelectedThere()
        {
            var database = new ReferenceDatabase();
            var reference = new GeneralReference((SpectrumBase)Spectra.Line(1, 0).GetSpectrum()) { Name = "Cell" };
            database.InsertReference(reference, DatabasePath.BuildPath("Gases", "Cells"));
            var list = new ReferenceListViewModel(database);

            // The tree of the reference database window: HITRAN models, then the reference spectra.
            var gases = (ReferenceViewCategoryItem)((ReferenceViewCategoryItem)list.Items[1]).SubItems.Single();
            var cells = (ReferenceViewCategoryItem)gases.SubItems.Single();
            var item = (ReferenceSpectrumViewItem)cells.SubItems.Single();
            Assert.Same(reference, item.ReferenceSpectrum);

            list.SelectedItem = item;
            Assert.Equal("Gases/Cells", list.SelectedCategory);

            // A change of the database rebuilds the tree; the reference stays selected in it.
            database.CreateCategory("Liquids");
            var rebuiltCells = (ReferenceViewCategoryItem)((ReferenceViewCategoryItem)((ReferenceViewCategoryItem)list.Items[1]).SubItems.First()).SubItems.Single();
            Assert.Same(rebuiltCells.SubItems.Single(), list.SelectedItem);
            Assert.True(list.SelectedItem.IsSelected);
            Assert.Equal("Gases/Cells", list.SelectedCategory);
        }
    }
}
