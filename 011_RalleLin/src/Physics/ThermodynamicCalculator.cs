namespace RalleLin.Physics
{
    using System;
    using System.Collections.Generic;

    public class ThermodynamicCalculator
    {
        public ThermodynamicCalculator()
            : this(AtmosphericEnvironment.ISO5011())
        {
        }
        
        public ThermodynamicCalculator(AtmosphericEnvironment state)
        {
            this._gases = new List<ThermodynamicGas>();

            this.TotalPressureInHectoPascals = state.PressureInHectoPascals;
            // Converts Celsius to Kelvin. Negative Kelvin values and negative pressures are
            // replaced with 0 °C and 1 atm.
            this.TemperatureInKelvin = state.TemperatureInCelsius - Constant.AbsoluteZeroInDegreesCelsius;
            
            if (this.TemperatureInKelvin < 0)
            {
                this.TemperatureInKelvin = 273.15; // 0C
            }

            if (this.TotalPressureInHectoPascals < 0)
            {
                this.TotalPressureInHectoPascals = 1013.25; // 1atm
            }
        }

        public double TotalPressureInHectoPascals { get; set; }

        public double TemperatureInKelvin { get; set; }

        /// <summary>
        /// Register a molecular species with a partial pressure and a molar mass in amu.
        /// </summary>
        /// <param name="partialPressure">Partial pressure.</param>
        /// <param name="molarMass">Molar mass, 1 [amu/atom]</param>
        public void AddGas(PhysicalValue partialPressure, double molarMass)
        {
            ThermodynamicGas gas;
            // Partial pressures are stored in hPa, whatever unit they are given in.
            gas.partialPressure = hPa.ConvertValueTo(partialPressure, double.MaxValue).value;
            gas.molarMass = molarMass;
            // The index of a gas is the order in which it was added, starting at 0.
            this._gases.Add(gas);
        }

        /// <summary>
        /// Calculates the number density for a specific molecule (based on partial pressure) in units of /cm3
        /// </summary>
        /// <param name="gasIdx">Index of the molecule, i.e. the index defined with registration.</param>
        /// <returns>Number density for a specific molecule in units of /cm3</returns>
        public double GetNumberDensityOfGas(int gasIdx)
        {
            if (gasIdx < 0 || gasIdx >= this._gases.Count)
            {
                throw new ArgumentException("Illegal gas index passed to ThermodynamicCalculator");
            }

            // From the ideal gas law: PV = IkT --> N = I/V = P/kT
            // Where P is the gas partial pressure, k is the boltzmann constant, and T is the Temperature
            double numberDensityPerM2 = this._gases[gasIdx].partialPressure * 100 / (this.TemperatureInKelvin * Constant.BolzmannConstant);

            // Convert to 1/cm3
            double numberDensityPerCm2 = numberDensityPerM2 / 100 / 100 / 100;
            return numberDensityPerCm2;
        }

        private static PressureUnit hPa
        {
            get
            {
                return new HectoPascals();
            }
        }

        private List<ThermodynamicGas> _gases;

        private struct ThermodynamicGas
        {
            public double partialPressure; // HectoPascals

            public double molarMass; // amu/atom
        }
    }
}
