/*
 * Smooths the part of an array trace that lies in a given x region. CheckParameters rejects
 * function input, scalar input and any Method at or past END_OF_ENUM, so only the array path does
 * work. DoMathWithArrayInput converts the region to the output's x unit and then to indexes, and
 * hands these to MathLib.SmoothSpectrum with Method and both parameters. It then records the
 * settings on the output and notifies an Argument output that its trace changed.
 */
using System;
using System.Linq;

using SelteTia;

namespace RalleLin.TraceMath
{
    public sealed class SmoothTrace : UnaryOperatorOnXAxisRegion
    {
        public SmoothTrace(XAxisRange range)
            : base(range)
        {
        }

        public override string Name { get { return "Smooth"; } }

        public SmoothType Method { get; set; }

        public int Parameter1 { get; set; }

        public int Parameter2 { get; set; }

        public override bool IsFunction { get { return false; } }

        public override bool IsScalar { get { return false; } }

        protected override void CheckParameters()
        {
            base.CheckParameters();

            if (this.input.IsFunction)
            {
                throw new CalculationFailureException("Cannot smooth a function.");
            }
            if (this.input.IsScalar)
            {
                throw new CalculationFailureException("Cannot smooth a scalar value.");
            }
            if (this.Method >= SmoothType.END_OF_ENUM)
            {
                throw new CalculationFailureException("Illegal type argument to " + GetType().Name);
            }
        }

        /// <summary>
        /// Left empty because CheckParameters throws for scalar and function inputs.
        /// </summary>
        protected override void DoMathWithScalarInput()
        {
        }

        protected override void DoMathWithFunctionInput()
        {
        }

        protected override void DoMathWithArrayInput()
        {
            SpectrumStruct output = this.GetOutputSpectrum();

            output.TransferSetting_RamanExcitation();

            // The region is expressed in the output's x unit, using the output's excitation
            // wavelength for Raman conversions.
            XAxisRange spectrumRange = this.GetLimitsInUnitOfTrace((Unit)output.XAxisUnit, output.excitationWavelength_nm);

            // The high index is two past the index at the region's upper x, clamped to Length.
            // With Length 100, an upper x at index 97 gives 99, and one at index 99 gives min(101,
            // 100) = 100.
            XAxisRange fullRangeIndexes = new XAxisRange(output.GetIndexAtX(spectrumRange.Low), Math.Min((2 + output.GetIndexAtX(spectrumRange.High)), output.Length), Unit.index);
            Unit regionUsedUnit = this.input.GetData().GetXAxisUnit();
            // The region that was actually used is stored in the input's x unit.
            this.RegionUsedInLastCalculation = regionUsedUnit.ConvertValueTo(spectrumRange,this.input.GetData().ExcitationWavelengthRaman);

            // Convert from XAxis value 
            // to indexes for the smooth operation.
            UInt32 lowIndex = (UInt32) fullRangeIndexes.Low;
            UInt32 highIndex = (UInt32)fullRangeIndexes.High;

            OperationResult result = MathLib.SmoothSpectrum(output, (int)this.Method, this.Parameter1, this.Parameter2, lowIndex, highIndex);
            CheckResultForFailure(result);

            // overwrite with new smooth settings
            if (this.IsInterferogram)
            {
                output.interferogramSmoothType = (uint)(int)this.Method;
                output.SetInterferogramSmoothParameter(0, (UInt32) this.Parameter1);
                output.SetInterferogramSmoothParameter(1, (UInt32) this.Parameter2);
            }
            else
            {
                output.smoothType = (uint)(int)this.Method;
                output.SetSmoothParameter(0, (UInt32) this.Parameter1);
                output.SetSmoothParameter(1, (UInt32) this.Parameter2);
            }

            Argument outputArgument = this.operationOutput as Argument;
            if (outputArgument != null)
            {
                // Only an output that is an Argument gets told about the changed data.
                outputArgument.OnUpdatedTrace();
            }   
        }

    }    
}
