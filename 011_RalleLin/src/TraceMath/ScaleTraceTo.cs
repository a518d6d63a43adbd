/*
 * Scales a copy of the input trace so that it best matches a model trace. DoMathWithArrayInput
 * intersects the input's x range with the model's and copies the input into the output. It then
 * wraps the output spectrum as the single reference of a ReferenceFit, with only its coefficient
 * free, and fits it to the model over the overlap. The output is finally multiplied by the fitted
 * coefficient. That factor is kept in a field, and ScaleFactorApplied reports it.
 */
using System.Linq;

using SelteTia;

using RalleLin.Spectroscopy;
using RalleLin.Spectroscopy.Fit;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
    public class ScaleTraceTo : UnaryOperatorOnISpectrum
    {
        public ScaleTraceTo() : base()
        {
            // ScaleFactorApplied reads 0 until a fit has run.
            this._scaleFactor = 0.0;
        }

        public ITraceData ModelTrace { get; set; }

        public override string Name { get { return "ScaleTraceTo"; } }

        protected override void CheckParameters()
        {
            base.CheckParameters();

            // DoMathWithArrayInput uses ModelTrace for its range and excitation wavelength without
            // a null check of its own.
            if (this.ModelTrace == null)
            {
                throw new CalculationFailureException("No model trace was provided to " + this.Name + ".");
            }
        }

        protected override void DoMathWithArrayInput()
        {
            this.input.UseDisplayedData = this.UseDisplayedData;

            if(operationOutput != null)
                this.operationOutput.UseDisplayedData = this.UseDisplayedData;

            // The model's Raman excitation wavelength is passed so that ranges in different x
            // units can be compared. The overlap found here becomes the fit region.
            XAxisRange range = this.input.XRange.IntersectionWith(this.ModelTrace.GetXAxisRange(), this.ModelTrace.ExcitationWavelengthRaman);

            if (range.IsEmpty)
            {
                throw new CalculationFailureException("There is no horizontal overlap of the two traces passed to " + this.Name);
            }

            ReferenceFit refFit = new ReferenceFit();

            //The reference is created from a copy of the input in the output array, which is then scaled
            this.GetOutput().CopyDataFromTrace(this.input.GetData());

            SpectrumBase spectrum = base.GetSpectrum(GetOutputArray());

            ReferenceInFit fitData = new ReferenceInFit(new GeneralReference(spectrum));

            fitData.FitCoefficient = true;
            // Only the amplitude is fitted and no x shift is allowed, so the fitted coefficient is
            // a pure scale factor.
            fitData.ShiftOption = NonLinearOption.No;

            refFit.AddReference(fitData);
            refFit.SetModelTrace(this.ModelTrace);
            refFit.SetFitRegion(range);

            using (ReferenceFitting ansiSpectrumFromHighResReference = new ReferenceFitting())
            {
                FitResult result = refFit.DoFit(ansiSpectrumFromHighResReference);
                this._scaleFactor = result.GetFittedCoefficient(0).value;
                // Coefficient 0 belongs to the only reference added above. The product is applied
                // to the output spectrum in place, so a fitted 2.5 turns an output value of 4 into
                // 10.
                TraceMathHelper.MultiplySpectrumWithScalar(spectrum, new PhysicalValue(_scaleFactor, Unit.noUnit));
            }
        }

        public double ScaleFactorApplied{get{return _scaleFactor;}}

        double _scaleFactor;        
    }   
}
