using System;
using System.Globalization;

namespace RalleLin.TraceMath
{
    sealed class ScalarArgument : ConstantArgument, IEquatable<ScalarArgument>
    {
        /// <summary>
        /// This holds a boxed double, int or PhysicalValue; each method branches on the runtime
        /// type.
        /// </summary>
        object scalarValue;

        /// <summary>
        /// Creates a scalar argument from a dimensionless double.
        /// </summary>
        /// <param name="value"></param>
        public ScalarArgument(double value)
        {
            scalarValue = value;
        }

        /// <summary>
        /// Or creates one from a physical value.
        /// </summary>
        /// <param name="value"></param>
        public ScalarArgument(PhysicalValue value)
        {
            scalarValue = value;
        }

        /// <summary>
        /// Or a dimensionless int.
        /// </summary>
        /// <param name="value"></param>
        public ScalarArgument(int value)
        {
            scalarValue = value;
        }

        protected override string TypeName
        {
            get { return "scalar"; }
        }

        public override string CompactDescription()
        {
            return ParsableString();
        }

        public override string FullDescription()
        {
            return ParsableString();
        }

        public override string ParsableString()
        {
            if (scalarValue.GetType() == typeof(double))
            {
                // Write Pi by name, for consistency when re-reading saved values.
                double doubleScalar = (double)scalarValue;
                // Values within Single.Epsilon of π are written as "PI"; the tolerance is so small
                // that only an exact π matches in practice.
                if (Math.Abs(doubleScalar - Math.PI) < Single.Epsilon)
                {
                    return "PI";
                }

                // Invariant culture keeps a decimal point, so the text reads back the same in any
                // locale.
                return ((double)scalarValue).ToString(CultureInfo.InvariantCulture);
            }

            return scalarValue.ToString();
        }

        public override object GetValue()
        {
            if (scalarValue.GetType() == typeof(PhysicalValue))
            {
                return (PhysicalValue)scalarValue;
            }
            else if (scalarValue.GetType() == typeof(int))
            {
                // Ints and doubles become dimensionless values.
                return new PhysicalValue((double)(int)scalarValue, Unit.noUnit);
            }
            return new PhysicalValue((double)scalarValue, Unit.noUnit);
        }

        public override int GetHashCode()
        {
            return scalarValue.GetHashCode();
        }

        public override bool Equals(object other)
        {
            ScalarArgument otherAsScalarArg = other as ScalarArgument;
            if (otherAsScalarArg == null)
            {
                return false;
            }
            return Equals(otherAsScalarArg);
        }

        public bool Equals(ScalarArgument other)
        {
            // A double and an int of equal value are never equal, because the stored types differ.
            if (other.scalarValue.GetType() != scalarValue.GetType())
            {
                return false;
            }

            PhysicalValue thisValue = (PhysicalValue)this.GetValue();
            PhysicalValue otherValue = (PhysicalValue)other.GetValue();

            // If only this unit is null, Equals throws a NullReferenceException; if only the other
            // unit is null, the comparison decides the result.
            return (thisValue.value == otherValue.value) && ((thisValue.unit == null && otherValue.unit == null) || thisValue.unit.Equals(otherValue.unit));
        }

        public override bool IsScalar
        {
            get { return true; }
        }

        public override string ToString()
        {
            return this.ParsableString();
        }

        public override void OnUpdatedTrace()
        {
            // Should never do anything (not much else to be done), but 
            // happens to also be called by the operation arguments that needs the functionality.
        }
    }
}
