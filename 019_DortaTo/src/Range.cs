using System;
using JetBrains.Annotations;

namespace DortaTo
{
    /// <remarks>
    /// Why didn't we provide length? We wanted the primitive type to be locked down at exactly double-precision. And
    /// we wanted to enforce the negative to positive constraint.
    /// </remarks>
    [PublicAPI]
    public struct Range
    {
        /// <summary>
        /// Arguments may be given in either order; Low &lt;= High holds after construction, so
        /// Range(5, 2) stores 2 and 5.
        /// </summary>
        public Range(
            Double low,
            Double high)
        {
            Double temp_low, temp_high;
            // Rather than let the user mess up the low and high, we do the work for them.
            temp_low = Math.Min(low, high);
            temp_high = Math.Max(low, high);
            m_low = temp_low;
            m_high = temp_high;
            return;
        }
        /// <summary>
        /// GetMethod Low: Retrieves the low value of the range.
        /// </summary>
        /// <returns>The lower value of a range.</returns>
        public Double Low =>
            m_low;

        /// <summary>
        /// GetMethod High: Retrieves the high value of the range.
        /// </summary>
        /// <returns>The upper value of a range.</returns>
        public Double High =>
            m_high;

        private Double m_low;
        private Double m_high;
    }
}
