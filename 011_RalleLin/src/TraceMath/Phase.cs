using System;
using System.Collections.Generic;

using DortaTo;

using RalleLin.Data;
using SelteTia;

namespace RalleLin.TraceMath
{
    /// <summary>
    /// Performs the Phase operation on a trace.
    /// </summary>
    public sealed class Phase : UnaryOperatorOnISpectrum, IArrayOutputOperation
    {
        public Phase()
        {
        }

        #region IOperation Members

        /// <summary>
        /// Gets the name of the operation.
        /// </summary>
        public override string Name
        {
            get { return "Phase"; }
        }

        /// <summary>
        /// The result of this operation is never a function.
        /// </summary>
        public override bool IsFunction
        {
            get { return false; }
        }

        /// <summary>
        /// The result of this operation is never a scalar.
        /// </summary>
        public override bool IsScalar
        {
            get { return false; }
        }

        /// <summary>
        /// Performs the math with trace data as input to the calculation.
        /// </summary>
        protected override void DoMathWithArrayInput()
        {
            //If the spectrum has phi or imaginary values availible return the 
            //phi value otherwise calculate it using atan2(I,Re), if neither
            //exists set them all to 0.
            SpectrumStruct outputArray = GetOutputSpectrum();
            // The phase overwrites the value array in place, so the magnitude data is lost.
            IList<Single> outputIQData = outputArray.Value;
            // Phase data stored in the array takes priority over computing it from imaginary
            // values.
            if (outputArray.PhiValuesInArray)
            {
                IList<Single> outputPhaseData = outputArray.Phi;
                for (int index = 0; index < outputArray.Length; index++)
                {
                    // Phi
                    outputIQData[index] = outputPhaseData[index];
                }
            }
            else if (outputArray.ImaginaryValuesInArray)
            {
                // The imaginary part is read from the Phi array, so the same buffer holds either
                // the phase or the imaginary values.
                IList<Single> outputImgIQData = outputArray.Phi;
                for (int index = 0; index < outputArray.Length; index++)
                {
                    // Atan2
                    outputIQData[index] = (Single)Math.Atan2(outputImgIQData[index], outputIQData[index]);
                }
            }
            else
            {
                for (int index = 0; index < outputArray.Length; index++)
                {
                    outputIQData[index] = 0;
                }
            }

            // The y unit is set to radians, by its code in the library's unit enumeration.
            outputArray.YAxisUnit = Unit.radians;

            return;
        }

        #endregion
    }
}
