using System;

namespace RalleLin
{
    /// <summary>
    /// Event argument class for any event which alerts to a Unit value
    /// having been changed.
    /// </summary>
    public class UnitChangeEventArgs : EventArgs
    {
        /// <param name="unit">The new unit.</param>
        public UnitChangeEventArgs(Unit unit) : this(unit, new UnknownUnit())
        {
        }
        /// <param name="unit">The new unit.</param>
        /// <param name="oldUnit">The old unit.</param>
        public UnitChangeEventArgs(Unit unit, Unit oldUnit)
        {
            // NewUnit may be null; only OldUnit gets a fallback.
            NewUnit = unit;
            // A missing old unit becomes UnknownUnit, so handlers never see a null OldUnit.
            OldUnit = (null == oldUnit) ? new UnknownUnit() : oldUnit;
        }

        /// <summary>
        /// The new unit, postchange.
        /// </summary>
        public Unit NewUnit { get; private set; }

        /// <summary>
        /// The old unit, pre-change.
        /// </summary>
        public Unit OldUnit { get; private set; }
    } // class UnitChangeEventArgs
} // Namespace RalleLin
