/*
 * Groups temperature in kelvin, total and partial pressure in atmospheres, and molecular weight in
 * grams per mole.
 */
#pragma warning disable 1591, 1573

namespace Thorlabs.OSA.Interop
{
    public struct molecule_state_t
    {
        public double temperature_K;

        public double pressure_atm;

        public double partialPressure_atm;

        public double molecularWeight_g_per_mol;
    }
}
