using System;
using System.Collections.Generic;
using System.Linq;
using DortaTo;
using System.Xml.Linq;

namespace RalleLin.MathFunctions
{
    /// <summary>
    /// Factory class to create serializable model functions from their types.
    /// </summary>
    public static class ModelFunctionFactory
    {
        /// <summary>
        /// Instantiates a previously serialized model function, where the Name of the root xml element
        /// denotes the type of the function.
        /// </summary>
        /// <param name="functionSerialization">The serialized model function.</param>
        /// <returns></returns>
        public static IModelFunction DeSerialize(XElement functionSerialization)
        {
            // Looks up the class whose full type name matches the root element name, as written by
            // Serialize, and calls its XElement constructor.
            System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();

            String name = functionSerialization.Name.ToString();
            Type[] types = executingAssembly.GetTypes();
            foreach (Type t in types)
            {
                if (name.Equals(t.ToString()))
                {
                    // The matching type needs a public constructor taking an XElement, or
                    // CreateInstance throws.
                    return Activator.CreateInstance(t, functionSerialization) as IModelFunction;
                }
            }
            throw new System.ArgumentException(
                "No class of type " + name + " could be found. Deserializing: " + functionSerialization.ToString(),
                "functionSerialization");
        }
    }


    /// <summary>
    /// Base class of all composite ModelFunction subclasses.  
    /// This base class is provided to consolidate functionality that is common
    /// to model functions with multiple part model functions. 
    /// </summary>
    public abstract class ModelFunction_Composite : ModelFunction_Template
    {
        /// <summary>
        /// Constructor that creates a composite model function from multiple simpler part model functions.
        /// </summary>
        /// <param name="parts">Constituent parts.</param>
        protected ModelFunction_Composite(IEnumerable<IModelFunction> parts)
        {
            // Parts are cloned so that later changes to the caller's functions do not reach this
            // composite.
            m_parts = new List<IModelFunction>();
            foreach (IModelFunction p in parts)
            {
                m_parts.Add(p.Clone());
            }
        }
        /// <summary>
        /// Constructor that creates a composite model function from multiple simpler part model functions
        /// that were serialized previously with the Serialize function.
        /// </summary>
        /// <param name="serialization">The output of a previously called Serialize function.</param>
        protected ModelFunction_Composite(XElement serialization)
        {
            m_parts = new List<IModelFunction>();
            foreach (XElement partSer in serialization.Elements("Part"))
            {
                // Each Part element wraps exactly one serialized function, its first child, as
                // Serialize writes it.
                IModelFunction part = ModelFunctionFactory.DeSerialize(XML.XMLUtil.GetFirstChildElement(partSer));
                m_parts.Add(part);
            }
        }

        /// <summary>
        /// Return a list of all parts of this model function.
        /// </summary>
        /// <returns>a list of all parts of this model function.</returns>
        public virtual IList<IModelFunction> ListParts()
        {
            return m_parts;
        }

        /// <summary>
        /// Add another model function to this composite model function.
        /// </summary>
        /// <param name="newPart">The new part to be added.</param>
        public virtual void AddPart(IModelFunction newPart)
        {
            if (newPart == null)
            {
                throw new System.ArgumentNullException("newPart", "Cannot add a null part to a composite model function.");
            }
            m_parts.Add(newPart);
        }

        /// <summary>
        /// Remove a part from this composite model function.
        /// </summary>
        /// <param name="part">Another function you wish to remove.</param>
        /// <remarks>A composite model function must always consist of at least one part. Therefore,
        /// removing a part from a composite model function that is made up from only two parts,
        /// throws an exception.</remarks>
        /// <exception cref="System.InvalidOperationException">This exception is thrown when trying to remove a part from
        /// an instance which is made up of only two parts.</exception>
        public virtual void RemovePart(IModelFunction part)
        {
            if (part == null)
            {
                throw new System.ArgumentNullException("part", "Cannot remove a null part from a composite model function.");
            }
            // At least two parts must stay, so removing from a two-part composite throws before
            // the list is searched.
            if (m_parts.Count == 2)
            {
                throw new System.InvalidOperationException();
            }
            if (!m_parts.Remove(part))
            {
                throw new System.InvalidOperationException();
            }
        }

        /// <summary>
        /// Replace a part from this instance with another part.
        /// </summary>
        /// <param name="newPart">The replaced part.</param>
        /// <param name="oldPart">The part that will be replaced.</param>
        public virtual void ReplacePart(IModelFunction newPart, IModelFunction oldPart)
        {
            if (oldPart == null)
            {
                throw new System.ArgumentNullException("oldPart", "Cannot replace a null part from a composite model function.");
            }
            if (newPart == null)
            {
                throw new System.ArgumentNullException("newPart", "Cannot add a null part to a composite model function.");
            }
            // The index is taken before Remove so the new part goes in the same position and
            // parameter order is kept.
            int index = m_parts.IndexOf(oldPart);
            if (!m_parts.Remove(oldPart))
            {
                throw new System.InvalidOperationException();
            }
            m_parts.Insert(index, newPart);
        }

        /// <summary>
        /// Gets the number of model function parts making up this instance.
        /// </summary>
        /// <returns>The count of model functions constituting this composite.</returns>
        public virtual int NumberOfParts()
        {
            return m_parts.Count;
        }

        /// <summary>
        /// Gets the parameter list of the model function.
        /// Since this is a composite function, the parameter list contains references to the parameters of
        /// the constituent part model functions. Making changes to an instance of the parameter list will not affect
        /// the function parameters.
        /// </summary>
        /// <returns>A list of function parameters of the composite model function.</returns>
        public override IList<FunctionParameter> ListParameters()
        {
            List<FunctionParameter> result = new List<FunctionParameter>();
            foreach (IModelFunction part in m_parts)
            {
                result.AddRange(part.ListParameters());
            }
            return result;
        }

        /// <summary>
        /// Updates the parameter at index to newValue.
        /// </summary>
        /// <param name="index">Index: 0 <= index <= count(parameters) indicated which parameter the newValue will replace</param>
        /// <param name="newValue">Parameter value</param>
        public override void UpdateParameter(int index, FunctionParameter newValue)
        {
            if (index < 0)
            {
                throw new System.ArgumentException("Negative parameter index.", "index");
            }
            int runningParIndex = 0;
            foreach (IModelFunction part in m_parts)
            {
                int maxPartIndex = part.ListParameters().Count;
                if (index >= runningParIndex && index < runningParIndex + maxPartIndex)
                {
                    part.UpdateParameter(index - runningParIndex, newValue);
                    return;
                }
                runningParIndex += maxPartIndex;
            }
            throw new System.ArgumentException("Invalid parameter index.", "index");
        }

        /// <summary>
        /// Gets the number of parameters required for the native function.
        /// </summary>
        /// <returns>Number of parameters</returns>
        public override uint NumberOfNativeParameters()
        {
            uint nParams = 0;
            foreach (IModelFunction part in m_parts)
            {
                nParams += part.NumberOfNativeParameters();
            }
            return nParams;
        }

        /// <summary>
        /// Updates the parameters of the function model.
        /// </summary>
        /// <param name="nativeParameters">nativeParameters is the output of calling 
        /// OSAFunctionFit.DoFit(...). It must contain all of the parameters of the fitted model function
        /// written back in a row.</param>
        /// <param name="startIndex">The index of the first parameter to be written back.</param>
        public override void UpdateParameters(SelteTia.FTSFunc nativeParameters, uint startIndex)
        {
            // Native parameters lie one after another in part order, matching
            // CreateNativeFunction; each part reads from its running offset, its native count
            // including any fixed extra parameters.
            uint parametersSofar = 0;
            foreach (IModelFunction part in m_parts)
            {
                part.UpdateParameters(nativeParameters, startIndex + parametersSofar);
                parametersSofar += part.NumberOfNativeParameters();
            }
        }

        /// <summary>
        /// Returns the common x-Axis range for all composite parts.
        /// The x-Axis range is the region over which in the full spectrum the function in question
        /// is valid. In our case, this means that the reference spectrum must have valid data
        /// in that region.
        /// </summary>
        /// <returns>The smallest common range for the x-Axis among the composite parts of this
        /// composite model function.</returns>
        public override XAxisRange GetXRange()
        {
            // Starts from the first part's range and narrows by each part; an empty part list
            // throws here.
            XAxisRange result = m_parts[0].GetXRange();
            foreach (IModelFunction part in m_parts)
            {
                result = result.IntersectionWith(part.GetXRange(), _excitationWavelength);
            }
            return result;
        }

        /// <summary>
        /// Set the x-Axis range for this model function.
        /// </summary>
        /// <param name="xAxis">Set the range for the independent variable of this function.</param>
        /// <param name="excitationWavelength">Set the wavelength for the independent variable, when xUnit is
        /// a Raman shift like unit.
        /// </param>
        public override void SetXRange(XAxisRange xAxis, double excitationWavelength)
        {
            // Every part gets the same range and excitation wavelength, so GetXRange normally
            // returns this same range afterwards.
            _excitationWavelength = excitationWavelength;
            foreach (IModelFunction part in m_parts)
            {
                part.SetXRange(xAxis, excitationWavelength);
            }
        }

        /// <summary>
        /// Gets a serialized model function.
        /// </summary>
        /// <returns></returns>
        public override XElement Serialize()
        {
            // The root element's name is the full type name, which ModelFunctionFactory uses to
            // find the class when reading back.
            XElement result = new XElement(this.GetType().ToString());
            foreach (IModelFunction part in m_parts)
            {
                result.Add(new XElement("Part", part.Serialize()));
            }
            return result;
        }

        protected List<IModelFunction> m_parts;

    }


    /// <summary>
    /// Base class from which all model functions derive. 
    /// </summary>
    public abstract class ModelFunction_Template : IModelFunction
    {

        /// <summary>
        /// The constructor of this base class. 
        /// </summary>
        protected ModelFunction_Template()
        {
            // A new function is valid over all x until SetXRange narrows it; the excitation
            // wavelength starts at 0.
            m_xRange = new XAxisRange(double.NegativeInfinity, double.PositiveInfinity, new NanometersVacuum());
            _excitationWavelength = 0;
        }

        /// <summary>
        /// This constructor restores a model function that was previously serialized.
        /// </summary>
        /// <param name="serialization">The XML structure that was generated by the Serialize function.</param>
        protected ModelFunction_Template(XElement serialization)
        {
            Deserialize_XRange(serialization);
        }

        /// <summary>
        /// Return the x-Axis range for this model function.
        /// </summary>
        /// <returns>The x-Axis range for which this function will produce valid results when queried
        /// for y-Axis values.</returns>
        public virtual XAxisRange GetXRange()
        {
            return m_xRange;
        }

        /// <summary>
        /// Set the x-Axis range for this model function.
        /// </summary>
        /// <param name="xAxis">Set the range for the independent variable of this function.</param>
        /// <param name="excitationWavelength">Set the wavelength for the independent variable, when xUnit is
        /// a Raman shift like unit.
        /// </param>
        public virtual void SetXRange(XAxisRange xAxis, double excitationWavelength)
        {
            _excitationWavelength = excitationWavelength;
            m_xRange = xAxis;
        }

        /// <summary>
        /// Return and XML serialized version of this instance.
        /// </summary>
        /// <returns></returns>
        /// <remarks>This function is meant to obtain a serialized version of this instance, which can be stored
        /// on a persistence layer, such as a memory stream or a hard disk. This representation can later be
        /// deserialized using the special constructor on the subclsses.
        /// </remarks>
        public virtual XElement Serialize()
        {
            XElement serialization = new XElement(GetType().ToString());
            // The range is stored under XRange because Deserialize_XRange requires that element
            // and throws without it.
            serialization.Add(new XElement(s_XRange, GetXRange().Serialize()));
            foreach (FunctionParameter par in ListParameters())
            {
                serialization.Add(par.Serialize());
            }
            return serialization;
        }


        /// <summary>
        /// Wraps a math function with the current x range and excitation wavelength, so range
        /// changes made later are not seen by the result.
        /// </summary>
        protected IFunction GenerateFunction(MathFunction f)
        {
            return new Function(f)
            {
                InputUnit = GetXRange().Unit,
                XMin = GetXRange().Low,
                XMax = GetXRange().High,
                ExcitationWavelength = _excitationWavelength
            };
        }

        public abstract String TypeName();
        public abstract IList<FunctionParameter> ListParameters();
        public abstract void UpdateParameter(int index, FunctionParameter newValue);
        public abstract IFunction GenerateFunction();
        public abstract IModelFunction Clone();
        public abstract SelteTia.FTSFunc CreateNativeFunction();
        public abstract void UpdateParameters(SelteTia.FTSFunc nativeParameters,
                                              uint startIndex);
        public abstract uint NumberOfNativeParameters();
        public abstract String Name();
        public abstract String ShortName();
        public abstract String PrintParameters();

        protected void Deserialize_XRange(XElement serialization)
        {
            XElement xRangeEl = serialization.Element(s_XRange);
            if (xRangeEl == null)
            {
                throw new System.ArgumentException(
                    "Invalid model function serialization - missing x-axis range in: " + serialization.ToString(),
                    "serialization");
            }
            m_xRange = new XAxisRange(xRangeEl);
        }


        private static readonly String s_XRange = "XRange";

        private XAxisRange m_xRange;
        protected double _excitationWavelength;
    }

}
