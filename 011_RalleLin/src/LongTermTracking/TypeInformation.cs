/*
 * Static helpers that classify types for formatting and statistics. They check for enums, integers
 * and booleans, and find the smallest and largest value of an enum type. The set of integer types
 * is built on first use and then reused.
 */
namespace RalleLin.LongTermTracking
{
    using System;
    using System.Collections.Generic;

    public static class TypeInformation
    {
        /// <summary>
        /// Holds int, uint, long, ulong, short, ushort and byte. Types not in it, such as sbyte or
        /// decimal, count as non-integer, so FormatValue prints them in exponential form.
        /// </summary>
        private static HashSet<Type> _IntegerTypes;

        public static Boolean IsEnum(Type queriedType)
        {
            return queriedType.IsEnum;
        }

        /// <summary>
        /// Each value is read as int, so this expects enums whose underlying type is int. For
        /// values -1, 0 and 4 it returns -1; an enum with no values returns Int32.MaxValue.
        /// </summary>
        public static int GetMinimumValueOfEnumType(Type queriedType)
        {
            Array vals = Enum.GetValues(queriedType);
            int minimumVal = Int32.MaxValue;
            foreach (int v in vals)
            {
                minimumVal = Math.Min(minimumVal, v);
            }
            return minimumVal;
        }

        /// <summary>
        /// Mirrors the minimum search; for values -1, 0 and 4 it returns 4, and an enum with no
        /// values returns Int32.MinValue.
        /// </summary>
        public static int GetMaximumValueOfEnumType(Type queriedType)
        {
            Array vals = Enum.GetValues(queriedType);
            int maximumVal = Int32.MinValue;
            foreach (int v in vals)
            {
                maximumVal = Math.Max(maximumVal, v);
            }
            return maximumVal;
        }

        public static Boolean IsIntegerType(Type queriedType)
        {
            return GetIntegerTypes().Contains(queriedType);
        }

        public static Boolean IsBooleanType(Type queriedType)
        {
            return queriedType == typeof(Boolean);
        }

        private static HashSet<Type> GetIntegerTypes()
        {
            if (_IntegerTypes == null)
            {
                _IntegerTypes = new HashSet<Type>();
                _IntegerTypes.Add(typeof(int));
                _IntegerTypes.Add(typeof(uint));
                _IntegerTypes.Add(typeof(long));
                _IntegerTypes.Add(typeof(ulong));
                _IntegerTypes.Add(typeof(short));
                _IntegerTypes.Add(typeof(ushort));
                _IntegerTypes.Add(typeof(byte));
            }
            return _IntegerTypes;
        }
    }
}
