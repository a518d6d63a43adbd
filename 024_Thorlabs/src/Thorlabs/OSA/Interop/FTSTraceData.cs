/*
 * Holds 64 pointers to spectrum_t values laid out one after another, wrapped in a nested struct
 * that serves as a single field. C# fixed-size buffers accept only primitive element types such as
 * int or double, not pointers, so the 64 slots are written as separate fields, e0 through e63,
 * instead of one fixed array.
 */
#pragma warning disable 1591, 1573

namespace Thorlabs.OSA.Interop
{
    public struct FTSTraceData
    {
        /// <summary>
        /// Structs default to sequential layout, so e0 to e63 sit at consecutive addresses;
        /// indexing from &amp;trace_buffer.e0 reaches slot i for i from 0 to 63, and any index of
        /// 64 or more runs past the end of the struct.
        /// </summary>
        public struct _trace_buffer_e__FixedBuffer
        {
            /// <summary>
            /// Slot 0. Each slot is one pointer wide, so the whole buffer takes 64 × 4 = 256 bytes
            /// in a 32-bit process and 64 × 8 = 512 bytes in a 64-bit one.
            /// </summary>
            public unsafe spectrum_t* e0;

            public unsafe spectrum_t* e1;

            public unsafe spectrum_t* e2;

            public unsafe spectrum_t* e3;

            public unsafe spectrum_t* e4;

            public unsafe spectrum_t* e5;

            public unsafe spectrum_t* e6;

            public unsafe spectrum_t* e7;

            public unsafe spectrum_t* e8;

            public unsafe spectrum_t* e9;

            public unsafe spectrum_t* e10;

            public unsafe spectrum_t* e11;

            public unsafe spectrum_t* e12;

            public unsafe spectrum_t* e13;

            public unsafe spectrum_t* e14;

            public unsafe spectrum_t* e15;

            public unsafe spectrum_t* e16;

            public unsafe spectrum_t* e17;

            public unsafe spectrum_t* e18;

            public unsafe spectrum_t* e19;

            public unsafe spectrum_t* e20;

            public unsafe spectrum_t* e21;

            public unsafe spectrum_t* e22;

            public unsafe spectrum_t* e23;

            public unsafe spectrum_t* e24;

            public unsafe spectrum_t* e25;

            public unsafe spectrum_t* e26;

            public unsafe spectrum_t* e27;

            public unsafe spectrum_t* e28;

            public unsafe spectrum_t* e29;

            public unsafe spectrum_t* e30;

            public unsafe spectrum_t* e31;

            public unsafe spectrum_t* e32;

            public unsafe spectrum_t* e33;

            public unsafe spectrum_t* e34;

            public unsafe spectrum_t* e35;

            public unsafe spectrum_t* e36;

            public unsafe spectrum_t* e37;

            public unsafe spectrum_t* e38;

            public unsafe spectrum_t* e39;

            public unsafe spectrum_t* e40;

            public unsafe spectrum_t* e41;

            public unsafe spectrum_t* e42;

            public unsafe spectrum_t* e43;

            public unsafe spectrum_t* e44;

            public unsafe spectrum_t* e45;

            public unsafe spectrum_t* e46;

            public unsafe spectrum_t* e47;

            public unsafe spectrum_t* e48;

            public unsafe spectrum_t* e49;

            public unsafe spectrum_t* e50;

            public unsafe spectrum_t* e51;

            public unsafe spectrum_t* e52;

            public unsafe spectrum_t* e53;

            public unsafe spectrum_t* e54;

            public unsafe spectrum_t* e55;

            public unsafe spectrum_t* e56;

            public unsafe spectrum_t* e57;

            public unsafe spectrum_t* e58;

            public unsafe spectrum_t* e59;

            public unsafe spectrum_t* e60;

            public unsafe spectrum_t* e61;

            public unsafe spectrum_t* e62;

            /// <summary>
            /// Slot 63, the last valid index.
            /// </summary>
            public unsafe spectrum_t* e63;
        }

        /// <summary>
        /// This is the only field of FTSTraceData, so its address is also the address of the whole
        /// struct.
        /// </summary>
        public _trace_buffer_e__FixedBuffer trace_buffer;
    }
}
