/*
 * Describes a Lorentzian peak with amplitude A, centre x0 and width w, where w is passed on as the
 * full width at half maximum. It pairs three public parameters with a four-slot native function
 * whose last slot is a fixed zero baseline. UpdateParameters reads back only the first three slots
 * after a fit. GenerateFunction builds the form that can be evaluated, within the inherited x
 * range.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace RalleLin.MathFunctions
{
    public class ModelFunction_Lorentzian : ModelFunction_Template
    {
        public ModelFunction_Lorentzian()
        {
            // The default is a unit-height peak centred at 0 with width 10, nothing fixed.
            Amplitude = new FunctionParameter("A", "Amplitude", 1.0, 0.0, false);
            Mean = new FunctionParameter("x0", "Mean", 0.0, 0.0, false);
            Width = new FunctionParameter("w", "Width", 10.0, 0.0, false);
        }

        public ModelFunction_Lorentzian(XElement serialization)
            : base(serialization)
        {
            // Matches serialized parameters by the names A, x0 and w after the base constructor
            // has read the x range. Other names are ignored, and a missing one leaves that field
            // at its struct default.
            Deserialize_Parameters(serialization);
        }

        protected void Deserialize_Parameters(XElement serialization)
        {
            foreach (XElement el in serialization.Elements("FunctionParameter"))
            {
                FunctionParameter p = new FunctionParameter(el);
                if (p.Name == "A")
                {
                    Amplitude = p;
                }
                else if (p.Name == "x0")
                {
                    Mean = p;
                }
                else if (p.Name == "w")
                {
                    Width = p;
                }
            }
        }

        public override String TypeName()
        {
            return "Lorentzian";
        }

        public override IList<FunctionParameter> ListParameters()
        {
            // The order 0 = A, 1 = x0, 2 = w matches UpdateParameter; the list holds copies, so
            // changes must go back through UpdateParameter to take effect.
            return new List<FunctionParameter>(new FunctionParameter[] { Amplitude, Mean, Width });
        }

        public override void UpdateParameter(int index, FunctionParameter newValue)
        {
            if (index == 0)
            {
                Amplitude = newValue;
            }
            else if (1 == index)
            {
                Mean = newValue;
            }
            else if (2 == index)
            {
                Width = newValue;
            }
            else
            {
                throw new System.ArgumentException("Invalid parameter index.", "index");
            }
        }

        public override IFunction GenerateFunction()
        {
            DortaTo.Lorentzian f = new DortaTo.Lorentzian();
            f.Amplitude = Amplitude.Value;
            f.center = Mean.Value;
            // Width feeds the fwhm field, so w is read as a full width at half maximum rather than
            // a standard deviation.
            f.fwhm = Width.Value;
            f.baseline = 0.0;
            return GenerateFunction(f);
        }

        public override IModelFunction Clone()
        {
            return new ModelFunction_Lorentzian()
            {
                Amplitude = Amplitude,
                Mean = Mean,
                Width = Width
            };
        }

        public override SelteTia.FTSFunc CreateNativeFunction()
        {
            SelteTia.FunctionFit fitFunc = new SelteTia.FunctionFit();
            SelteTia.FTSFunc result = fitFunc.CreateLorentzianFunction(Amplitude.Value, Mean.Value, Width.Value, 0.0);
            // Fix flags follow the parameter order; slot 3, the zero baseline passed above, is
            // always flagged fixed.
            result.SetParameterFix(0, Amplitude.Fix);
            result.SetParameterFix(1, Mean.Fix);
            result.SetParameterFix(2, Width.Fix);
            result.SetParameterFix(3, true);
            return result;
        }

        public override uint NumberOfNativeParameters()
        {
            // Four slots including the baseline; a composite adds this to its running offset
            // before placing the next part.
            return 4;
        }

        public override void UpdateParameters(SelteTia.FTSFunc nativeParameters, uint startIndex)
        {
            if (startIndex > nativeParameters.NumberOfParameters - 2)
            {
                throw new System.ArgumentException("Invalid parameter index, cannot extend beyond the number of existing parameters.",
                    "startIndex");
            }
            // Reads slots startIndex to startIndex + 2 into the public fields in place. For a
            // Lorentzian placed second in a sum after a Gaussian, startIndex is 4, so slots 4, 5
            // and 6 are read and slot 7, its baseline, is skipped.
            Amplitude.Value = nativeParameters.GetParameterValue(startIndex);
            Amplitude.Error = nativeParameters.GetParameterError(startIndex);

            Mean.Value = nativeParameters.GetParameterValue(startIndex + 1);
            Mean.Error = nativeParameters.GetParameterError(startIndex + 1);

            Width.Value = nativeParameters.GetParameterValue(startIndex + 2);
            Width.Error = nativeParameters.GetParameterError(startIndex + 2);
        }

        public override String Name()
        {
            return "Lorentzian";
        }

        public override String ShortName()
        {
            return "Lorentz";
        }

        public override String PrintParameters()
        {
            return "(A,x0,w)";
        }

        public FunctionParameter Amplitude;
        public FunctionParameter Mean;
        public FunctionParameter Width;
    }
}
