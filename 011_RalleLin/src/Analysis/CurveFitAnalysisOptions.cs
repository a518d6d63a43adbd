using System;
using System.Collections.Generic;
using System.Xml.Linq;
using RalleLin.MathFunctions;
using RalleLin.XML;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Options for the curve fit: the fit range comes from the drawable x-range base class, and the
    /// model function is stored alongside it.
    /// </summary>
    sealed class CurveFitAnalysisOptions : AnalysisOptionWithDrawableXAxisRange, ICurveFitAnalysisOptions
    {
        private IModelFunction m_modelFunc = null;

        

        /// <summary>
        /// Initializes a new instance of the <see cref="CurveFitAnalysisOptions"/> class.
        /// </summary>
        public CurveFitAnalysisOptions()
            : base(0)
        {
            _name = "CurveFitAnalysis";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CurveFitAnalysisOptions"/> class.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="excitationWavelength">The excitation wavelength.</param>
        public CurveFitAnalysisOptions(IAnalysisController controller, double excitationWavelength)
            : base(controller, excitationWavelength)
        {
            _name = "CurveFitAnalysis";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CurveFitAnalysisOptions"/> class.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="model">The model.</param>
        /// <param name="excitationWavelength">The excitation wavelength.</param>
        public CurveFitAnalysisOptions(Dictionary<string, PhysicalValue> parameters, IModelFunction model, double excitationWavelength)
            : base(parameters, excitationWavelength)
        {
            _name = "CurveFitAnalysis";
            if (model != null)
            {
                // The model is cloned so the options do not share state with the caller's
                // instance. Clone relies on this, so each copy of the options gets its own model.
                this.m_modelFunc = model.Clone();
            }
        }
                

        /// <summary>
        /// Implement <see cref="RalleLin.Analysis.IAnalysisOptions.Clone"/>
        /// </summary>        
        public override IAnalysisOptions Clone()
        {
            return new CurveFitAnalysisOptions(_parameters, ModelFunction, _excitationWavelength);
        }
            
        /// <summary>
        /// Gets or sets the model function.
        /// </summary>
        /// <value>
        /// The model function.
        /// </value>
        public IModelFunction ModelFunction
        {
            get { return m_modelFunc; }
            // The value is stored without cloning and an update is triggered even if the same
            // model is assigned again.
            set 
            { 
                m_modelFunc = value;

                if (Controller != null)
                {
                    Controller.Update();
                }
            }
        }
        

        /// <summary>
        /// Updates the parameters.
        /// </summary>
        /// <param name="parametersToUpdate">The parameters to update.</param>
        /// <param name="callUpdate">if set to <c>true</c> [call update].</param>
        public override void UpdateParameters(Dictionary<string, PhysicalValue> parametersToUpdate, bool callUpdate)
        {
            bool parameterChanged = false;
            foreach (var parameterToUpdate in parametersToUpdate)
            {
                if (_parameters.ContainsKey(parameterToUpdate.Key))
                {
                    // Equality is checked with the excitation wavelength, so the same quantity in
                    // another unit (nm versus cm⁻¹) counts as unchanged and causes no update.
                    if (parameterToUpdate.Value.Equals(_parameters[parameterToUpdate.Key], _excitationWavelength))
                    {
                        continue;
                    }
                }

                _parameters[parameterToUpdate.Key] = parameterToUpdate.Value;
                parameterChanged = true;
            }
                        
            // The controller is updated once per batch, and only when at least one value actually
            // changed.
            if (Controller != null && callUpdate && parameterChanged)
            {
                Controller.Update();
            }
        }

        /// <summary>
        /// Lists all parameters.
        /// </summary>
        /// <returns>
        /// All parameters.
        /// </returns>
        public override HashSet<string> ListAllParameters()
        {
            return new HashSet<string>() { FTSAnalysisOptions.XMin, 
                                           FTSAnalysisOptions.XMax,
                                           FTSAnalysisOptions.ExcitationWavelength, 
                                           FTSAnalysisOptions.TraceIndex,
                                           FTSAnalysisOptions.DataView};
        }
                
        

        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <returns></returns>
        public override XElement Serialize()
        {
            XElement document = base.Serialize();            
                
            // When there is no model, the ModelFunction element is left out, and DeSerialize then
            // keeps the current model.
            if (this.m_modelFunc != null)
            {
                document.Add(new XElement("ModelFunction", this.m_modelFunc.Serialize()));
            }
                        
            return document;
        }

        /// <summary>
        /// Deserializes the specified document.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public override void DeSerialize(XElement document)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document", "Cannot deserialize a null XElement");
            }

            // The base fields are restored first; the model is optional and only its first child
            // element is read.
            base.DeSerialize(document);
                       
            XElement model = document.Element("ModelFunction");
            if (model != null)
            {
                m_modelFunc = ModelFunctionFactory.DeSerialize(XMLUtil.GetFirstChildElement(model));
            }

        }

        /// <summary>
        /// Determines whether [is valid in display view] [the specified view].
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns>
        ///   <c>true</c> if [is valid in display view] [the specified view]; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsValidInDisplayView(DisplayView view)
        {
            return true;
        }


        /// <summary>
        /// Gets the lower edge tooltip text.
        /// </summary>
        /// <value>
        /// The lower edge tooltip text.
        /// </value>
        protected override string LowerEdgeTooltipText
        {
            get
            {
                return "Curve Fit Analysis From";
            }
        }

        /// <summary>
        /// Gets the upper edge tooltip text.
        /// </summary>
        /// <value>
        /// The upper edge tooltip text.
        /// </value>
        protected override string UpperEdgeTooltipText
        {
            get
            {
                return "Curve Fit Analysis To";
            }
        }
    }
}
