/*
 * Extends the functional trace so that its basis points can be read and replaced. Each access is
 * forwarded to the wrapped math function when that function implements IModifiableFunction. Every
 * stored change raises OnUserChange so listeners can react to edits.
 */
using System;
using RalleLin.MathFunctions;
using DortaTo;

namespace RalleLin.Data
{
    public class TraceDataModifiableFunction : TraceDataFunction, IModifiableFunction
    {
        public TraceDataModifiableFunction()
        { }

        public TraceDataModifiableFunction(IFunction function)
        : base(function)
        { }

        public TraceDataModifiableFunction(TraceDataModifiableFunction other)
            : base(other)
        {
            // Assigning through the property writes the source's points into the function this
            // copy received from the base copy, and raises OnUserChange on the copy.
            BasisPoints = other.BasisPoints;
        }

        public override ITraceData Clone()
        {
            return new TraceDataModifiableFunction(this);
        }

        #region modifiable_function_methods
        public BasisPoint[] BasisPoints
        {
            get
            {
                if (null == m_data || null == m_data.function)
                {
                    // A new zero-length array is returned when there is no function or when the
                    // function is not modifiable.
                    return EmptyBasisPointSet();
                }
                IModifiableFunction data = m_data.function as IModifiableFunction;
                if (null == data)
                {
                    return EmptyBasisPointSet();
                }
                return data.BasisPoints;
            }

            set
            {
                if (null == m_data || null == m_data.function)
                {
                    return;
                }
                IModifiableFunction data = m_data.function as IModifiableFunction;
                if (null == data)
                {
                    return;
                }
                data.BasisPoints = value;
                // The event fires only after points are actually stored, so assignments that are
                // ignored raise nothing; handlers receive null event args.
                if (null != OnUserChange)
                {
                    OnUserChange(this, null);
                }
            }
        }

        private static BasisPoint[] EmptyBasisPointSet()
        {
            return new BasisPoint[0];
        }

        public event EventHandler OnUserChange = delegate { };
        #endregion
    }
}
