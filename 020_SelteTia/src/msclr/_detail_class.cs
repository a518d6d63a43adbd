using System;

namespace msclr
{
    /// <remarks>
    /// This class is only for use by the implementation.
    /// </remarks> 
    internal struct _detail_class
    {
        /// <summary>
        /// True is marked by a non-null reference and false by null.
        /// </summary>
        public static String _safe_true = dummy_struct.dummy_string;
        public static String _safe_false = null;

        public struct dummy_struct
        {
            public static readonly String dummy_string = String.Empty;
        }
    };
}
