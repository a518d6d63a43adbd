using System.Collections.Generic;

namespace RalleLin.Data.Undo
{
    /// <summary>
    /// A stack of per-trace undo entries that supports removing or renumbering entries by trace
    /// index.
    /// </summary>
    public class UndoStack : Stack<ITraceUndoInfo>
    {
        /// <summary>
        /// This method removes all elements of the stack, which refer
        /// to the indices in the range given by low and high.
        /// </summary>
        /// <param name="low">Low border of trace index range.</param>
        /// <param name="high">High border of trace index range.</param>
        /// <returns>The number of indices that were removed from the stack.</returns>
        public int RemoveIndices(uint low, uint high)
        {
            HashSet<uint> deleteRange = new HashSet<uint>();
            // The bounds are inclusive. If high equals uint.MaxValue, i wraps to 0 and the loop
            // never ends.
            for (uint i = low; i <= high; i++)
            {
                deleteRange.Add(i);
            }
            return RemoveIndices(deleteRange);
        }
        /// <summary>
        /// This method removes all elements of the stack, which refer
        /// to the index given by indexToRemove.
        /// </summary>
        /// <param name="indexToRemove">Trace index to remove from the UndoStack.</param>
        /// <returns>The number of indices that were removed from the stack.</returns>
        public int RemoveIndices(uint indexToRemove)
        {
            HashSet<uint> deleteSet = new HashSet<uint>();
            deleteSet.Add(indexToRemove);
            return RemoveIndices(deleteSet);
        }
        /// <summary>
        /// This method reorders the undo information in a stack, when traces
        /// get deleted, which are not located at the rear of the trace list.
        /// </summary>
        /// <param name="indexOfRemovedTrace">Index of the removed trace.</param>
        /// <returns>The number of indices that were removed and adjusted.</returns>
        public int OnRemovedTraceIndex(uint indexOfRemovedTrace)
        {
            int changedIndices = RemoveIndices(indexOfRemovedTrace);
            // Entries after the removed trace move down by one, so 5 becomes 4 once trace 3 is
            // removed.
            foreach (ITraceUndoInfo item in this)
            {
                if (item.TraceIndex > indexOfRemovedTrace)
                {
                    item.TraceIndex = item.TraceIndex - 1;
                    changedIndices++;
                }
            }
            return changedIndices;
        }

        /// <summary>
        /// This method removes all elements of the stack, which refer
        /// to one of the indices within the given set.
        /// </summary>
        /// <param name="indicesToRemove">Trace indices to remove from the UndoStack.</param>
        private int RemoveIndices(HashSet<uint> indicesToRemove)
        {
            int removedIndices = 0;
            Stack<ITraceUndoInfo> tempStack = new Stack<ITraceUndoInfo>();
            // A Stack enumerates from top to bottom, so tempStack ends up with the bottom entry on
            // top.
            foreach (ITraceUndoInfo traceIndex in this)
            {
                if (indicesToRemove.Contains(traceIndex.TraceIndex))
                {
                    removedIndices++;
                }
                else
                {
                    tempStack.Push(traceIndex);
                }
            }
            Clear();
            // must push by iteration to prevent reversion of stack!
            foreach (var item in tempStack)
            {
                // Enumerating tempStack from top to bottom pushes the old bottom first, which
                // restores the original order.
                Push(item);
            }
            return removedIndices;
        }
    }
}
