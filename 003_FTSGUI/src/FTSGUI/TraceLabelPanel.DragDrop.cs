using System.Windows.Forms;
using RalleLin.Spectroscopy;

namespace FTSGUI;

public partial class TraceLabelPanel
{
	/// <summary>
	/// A label being dragged is moved; reference spectra and files are copied in.
	/// </summary>
	private void TraceLabelPanel_DragEnter(object sender, DragEventArgs e)
	{
		e.Effect = GetDragDropEffect(e);
	}

	/// <summary>
	/// A dragged label moves its trace as the pointer crosses the other labels. For a dropped
	/// file the label under the pointer is kept in TraceToWrite, where the owner's drop handler
	/// reads which trace the file goes to.
	/// </summary>
	private void TraceLabelPanel_DragOver(object sender, DragEventArgs e)
	{
		e.Effect = GetDragDropEffect(e);
		if (IsLabelReorder(e))
		{
			OnDraggedTraceLabel(e);
		}
		else if (e.Data.GetDataPresent(DataFormats.FileDrop))
		{
			m_traceToWrite = (short)GetLabelAtPosition(e.X, e.Y);
		}
	}

	/// <summary>
	/// Ends a label drag, whose moves are already done, or loads a dropped reference spectrum
	/// into the label under the pointer. Files are loaded by the owner's drop handler.
	/// </summary>
	private void TraceLabelPanel_DragDrop(object sender, DragEventArgs e)
	{
		if (IsLabelReorder(e))
		{
			foreach (TraceLabelControl label in m_traceLabel)
			{
				label.StopDragAndDrop();
			}
			m_traceLabelBeingDragged = -1;
		}
		else
		{
			OnDraggedReferenceSpectrum(e);
		}
	}

	/// <summary>
	/// A label drag carries the trace index as text and runs while m_traceLabelBeingDragged is set.
	/// </summary>
	private bool IsLabelReorder(DragEventArgs e)
	{
		return m_traceLabelBeingDragged >= 0 && e.Data.GetDataPresent(typeof(string));
	}

	private DragDropEffects GetDragDropEffect(DragEventArgs e)
	{
		if (IsLabelReorder(e))
		{
			return DragDropEffects.Move;
		}
		if (e.Data.GetDataPresent(DataFormats.FileDrop) || null != GetDraggedSpectrum(e))
		{
			return DragDropEffects.Copy;
		}
		return DragDropEffects.None;
	}
}
