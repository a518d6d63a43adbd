/*
 * Sets free or fixed handling separately for the coefficient and for the shift.
 */
#pragma warning disable 1591, 1573

namespace Thorlabs.OSA.Interop
{
    public struct REFERENCEOPTION
    {
        public PARAMETEROPTION coefficient;

        public PARAMETEROPTION shift;
    }
}
