/*
 * Describes a Gaussian peak with amplitude A, mean μ and width σ as a model function that can be
 * fitted. The native fit function gets a fourth slot, a zero baseline that is always flagged
 * fixed. After a fit, UpdateParameters copies back only the first three slots. That is why
 * NumberOfNativeParameters counts four while ListParameters and UpdateParameter expose three.
 * GenerateFunction turns the same values into a function that can be evaluated, bounded by the
 * inherited x range.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace RalleLin.MathFunctions
{
    public class ModelFunction_Gaussian : ModelFunction_Template
    {

        public ModelFunction_Gaussian()
        {
            // The defaults give a unit-height peak at 0 with σ of 10, none of them fixed.
            Amplitude = new FunctionParameter("A", "Amplitude", 1.0, 0.0, false);
            Mean = new FunctionParameter("μ", "Mean", 0.0, 0.0, false);
            Sigma = new FunctionParameter("σ", "Width", 10.0, 0.0, false);
        }

        public ModelFunction_Gaussian(XElement serialization)
            : base(serialization)
        {
            // The base constructor has already restored the x range. Parameters are matched by
            // Name and unknown elements are skipped. A parameter absent from the XML keeps the
            // struct default: a null name and a zero value.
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
                else if (p.Name == "μ")
                {
                    Mean = p;
                }
                else if (p.Name == "σ")
                {
                    Sigma = p;
                }
            }
        }

        public override string TypeName()
        {
            return "Gaussian";
        }

        public override IList<FunctionParameter> ListParameters()
        {
            // Returns copies in the order 0 = A, 1 = μ, 2 = σ, the same indices UpdateParameter
            // uses; editing the returned list does not change this model.
            return new List<FunctionParameter>(new FunctionParameter[] { Amplitude, Mean, Sigma });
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
                Sigma = newValue;
            }
            else
            {
                throw new System.ArgumentException("Invalid parameter index.", "index");
            }
        }

        public override IFunction GenerateFunction()
        {
            DortaTo.Gaussian f = new DortaTo.Gaussian();
            f.Amplitude = Amplitude.Value;
            f.center = Mean.Value;
            f.sigma = Sigma.Value;
            // The baseline is 0, as in the native function; the base GenerateFunction then
            // attaches the x range, its unit and the excitation wavelength.
            f.baseline = 0.0;
            return GenerateFunction(f);
        }

        public override IModelFunction Clone()
        {
            return new ModelFunction_Gaussian()
            {
                Amplitude = Amplitude,
                Mean = Mean,
                Sigma = Sigma
            };
        }

        public override SelteTia.FTSFunc CreateNativeFunction()
        {
            SelteTia.FunctionFit fitFunc = new SelteTia.FunctionFit();
            SelteTia.FTSFunc result = fitFunc.CreateGaussianFunction(Amplitude.Value, Mean.Value, Sigma.Value, 0.0);

            // Slot 3 is the zero baseline passed above and is always flagged fixed, so only A, μ
            // and σ follow their own Fix flags.
            result.SetParameterFix(0, Amplitude.Fix);
            result.SetParameterFix(1, Mean.Fix);
            result.SetParameterFix(2, Sigma.Fix);
            result.SetParameterFix(3, true);
            return result;
        }

        public override uint NumberOfNativeParameters()
        {
            // Counts the baseline slot too, so in a composite sum the next part's start index lies
            // 4 slots further on.
            return 4;
        }

        public override void UpdateParameters(SelteTia.FTSFunc nativeParameters, uint startIndex)
        {
            if (startIndex > nativeParameters.NumberOfParameters - 2)
            {
                throw new System.ArgumentException("Invalid parameter index, cannot extend beyond the number of existing parameters.",
                    "startIndex");
            }
            // Assigning Value and Error works in place because these are struct fields, not
            // properties. The baseline at startIndex + 3 is never read back.
            Amplitude.Value = nativeParameters.GetParameterValue(startIndex);
            Amplitude.Error = nativeParameters.GetParameterError(startIndex);

            Mean.Value = nativeParameters.GetParameterValue(startIndex + 1);
            Mean.Error = nativeParameters.GetParameterError(startIndex + 1);

            Sigma.Value = nativeParameters.GetParameterValue(startIndex + 2);
            Sigma.Error = nativeParameters.GetParameterError(startIndex + 2);
        }

        public override String Name()
        {
            return "Gaussian";
        }

        public override String ShortName()
        {
            return "Gauss";
        }

        public override String PrintParameters()
        {
            return "(A,μ,σ)";
        }

        public FunctionParameter Amplitude;
        public FunctionParameter Mean;
        public FunctionParameter Sigma;
    }
}
