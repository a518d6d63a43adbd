/*
 * Wraps one trace log line as a list entry whose text, equality and display string all come from
 * Title.
 */
namespace FTSUserInterface.Dialogs
{
    public class TraceListDialogItem
    {
        public string Title { get; set; }

        /// <summary>
        /// Compares by ToString, so two items with equal titles count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return this.ToString().Equals(obj.ToString());
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
