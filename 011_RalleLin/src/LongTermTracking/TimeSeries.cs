/*
 * Stores one double per time step, converting whatever object Append receives into a number. It
 * also keeps a second list of the values the current filter accepts. Append tries physical values,
 * floating-point, integer, boolean and enum types in that order and stops at the first match; any
 * other type adds nothing. While a filter is set, Length and Value read the filtered list.
 * AddValue extends that list as values arrive, and ApplyFilter rebuilds it from all collected
 * values.
 */
using System;
using System.Collections.Generic;

namespace RalleLin.LongTermTracking
{
    /// <summary>
    /// A simple time series that stores simple data values, i.e. one value per time step.
    /// </summary>
    public class TimeSeries : AbstractTimeSeries
    {
        public TimeSeries(Type type, TimeSeriesGroup group)
            : base(type, group)
        {
            _collectedData = new List<double>(1024);
            _filteredData = null;
        }

        /// <summary>
        /// With a filter set, the filtered list is recreated empty rather than nulled, so the
        /// filter stays in effect and AddValue can keep extending it.
        /// </summary>
        public override void Clear()
        {
            _collectedData = new List<double>(1024);
            _filteredData = _filter != null ? new List<double>() : null;
        }

        public override uint Dimension()
        {
            return 1;
        }

        public override uint DataPointsCount(uint valueIndex)
        {
            return 1;
        }

        public override uint Length
        {
            get
            {
                if (_filteredData != null)
                {
                    return (uint)_filteredData.Count;
                }
                return (uint)_collectedData.Count;
            }
        }

        public override double Value(uint index)
        {
            if (index >= Length)
            {
                return double.NaN;
            }

            if (_filteredData != null)
            {
                return _filteredData[(int)index];
            }
            return _collectedData[(int)index];
        }

        /// <summary>
        /// newData must not be null, since the first check calls GetType on it.
        /// </summary>
        public override void Append(object newData, double excitationWavelength)
        {
            if (TryAppendPhysicalValue(newData, excitationWavelength))
            {
                return;
            }

            if (TryAppendFloatingPointValue(newData))
            {
                return;
            }

            if (TryAppendIntegerValue(newData))
            {
                return;
            }

            if(TryAppendBooleanValue(newData))
            {
                return;
            }

            TryAppendEnumValue(newData);
        }

        public override void ApplyFilter(TimeSeriesFilter filter)
        {
            _filter = filter;
            _filteredData = _filter.ApplyFilter(_collectedData);
        }

        public override void RemoveFilter()
        {
            _filter = null;
            _filteredData = null;
        }

        /// <summary>
        /// Matches only the exact PhysicalValue type. When both units are known and convertible,
        /// the value is converted into the series unit using the excitation wavelength. Otherwise
        /// the raw number is stored and the series adopts the value's unit. Example: a series with
        /// no unit that receives a value in unit U stores it as is and takes U; later values
        /// convertible to U are converted. Values stored earlier keep their numbers.
        /// </summary>
        private bool TryAppendPhysicalValue(object newData, double excitationWavelength)
        {
            if (newData.GetType() == typeof(PhysicalValue))
            {
                PhysicalValue pval = (PhysicalValue)newData;
                if (this.Unit != null && pval.unit != null)
                {
                    if (pval.unit.CanConvertTo(this.Unit))
                    {
                        AddValue(this.Unit.ConvertValueTo(pval, excitationWavelength).value);
                    }
                    else
                    {
                        AddValue(pval.value);
                        this.Unit = pval.unit;
                    }
                }
                else
                {
                    AddValue(pval.value);
                    this.Unit = pval.unit;
                }

                return true;
            }

            return false;
        }

        private bool TryAppendFloatingPointValue(object newData)
        {
            if (newData is Double)
            {
                AddValue((Double)newData);
                return true;
            }

            if (newData is Single)
            {
                AddValue((Single)newData);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Int64 and UInt64 values above 2^53 are rounded to the nearest double. Byte and SByte are
        /// not among the checked types.
        /// </summary>
        private bool TryAppendIntegerValue(object newData)
        {
            if (newData is Int32)
            {
                AddValue((Int32)newData);
                return true;
            }

            if (newData is UInt32)
            {
                AddValue((UInt32)newData);
                return true;
            }

            if (newData is Int64)
            {
                AddValue((Int64)newData);
                return true;
            }

            if (newData is UInt64)
            {
                AddValue((UInt64)newData);
                return true;
            }

            if (newData is Int16)
            {
                AddValue((Int16)newData);
                return true;
            }

            if (newData is UInt16)
            {
                AddValue((UInt16)newData);
                return true;
            }

            return false;
        }

        /// <summary>
        /// GetTypeCode reports the enum's underlying integer type, and ChangeType turns the enum
        /// into a boxed value of that type for the integer checks. An enum backed by Byte or SByte
        /// matches none of them and adds nothing.
        /// </summary>
        private bool TryAppendEnumValue(object newData)
        {
            Enum enumType = newData as Enum;
            if (enumType == null)
            {
                return false;
            }

            TypeCode typeCode = enumType.GetTypeCode();
            object convertedValue = Convert.ChangeType(enumType, typeCode);
            return TryAppendIntegerValue(convertedValue);
        }

        /// <summary>
        /// Stores the base class's TrueAsDouble or FalseAsDouble constant.
        /// </summary>
        private bool TryAppendBooleanValue(object newData)
        {
            if (!(newData is bool))
            {
                return false;
            }

            if ((bool)newData)
            {
                AddValue(TrueAsDouble);
            }
            else
            {
                AddValue(FalseAsDouble);
            }
            return true;
        }

        /// <summary>
        /// The raw list always grows. The filtered list grows only when a filter is set and accepts
        /// the value; this relies on _filteredData being non-null whenever _filter is, which
        /// ApplyFilter and Clear ensure.
        /// </summary>
        private void AddValue(double newValue)
        {
            _collectedData.Add(newValue);
            if (_filter != null && _filter.ShouldAdd(newValue))
            {
                _filteredData.Add(newValue);
            }
        }

        private List<double> _collectedData;
        private List<double> _filteredData;
    }
}
