using System;
using System.Collections.Generic;
using RalleLin.MathFunctions;
using DortaTo;
using System.Xml.Linq;
using RalleLin.FileIO;
using SelteTia;

namespace RalleLin.Data
{
    /// <summary>
    /// A trace that is a function rather than an array stored in memory.  You can have functional
    /// traces of varying kinds (Gaussian, Lorentzian etc).  This trace data type is used when rendering
    /// Guassian etc reference or CUT curves.  The spectrum is generated on the fly to whatever resolution
    /// is requested.
    /// </summary>
    public class TraceDataFunction : TraceData
    {
        /// <summary>
        /// Starts with an empty name and comment, no converted copy and a default Gaussian, so
        /// IsEmpty is false right after construction.
        /// </summary>
        public TraceDataFunction()
            :base()
        {
            m_Comment = String.Empty;
            m_Name = String.Empty;
            m_data = new Function();
            m_displayedData = null;
            CreateDefaultFunction();
        }

        // use this when implementing clone
        public TraceDataFunction(TraceDataFunction other)
            :base(other)
        {
            m_Comment = other.Comment;
            m_Name = other.Name;

            if (null != other.m_data)
            {
                m_data = other.m_data.Clone();
            }
            if (null != other.m_displayedData)
            {
                m_displayedData = other.m_displayedData.Clone();
            }
        }
        
        /// <summary>
        /// Wraps a copy of the given function's math function, with copies of its units and the
        /// same excitation wavelength. It chains to the parameterless base constructor, so the file
        /// name starts empty.
        /// </summary>
        public TraceDataFunction(IFunction otherFunction)
        {
            // Make a full copy of the source trace data because we jsut wrap a light pointer around a spectrum object
            m_data = new Function(otherFunction.function);
            if (null != otherFunction.InputUnit)
                m_data.InputUnit = otherFunction.InputUnit.Copy();
            if (null != otherFunction.OutputUnit)
                m_data.OutputUnit = otherFunction.OutputUnit.Copy();
            m_data.ExcitationWavelength = otherFunction.ExcitationWavelength;
            m_Comment = string.Empty;
            m_Name = string.Empty;
        }


        /// <summary>
        /// Builds a default trace and then overwrites it from the XML. Any exception from
        /// DeSerialize reaches the caller.
        /// </summary>
        public static TraceDataFunction Create(XElement document)
        {
            TraceDataFunction retVal = new TraceDataFunction();
            retVal.DeSerialize(document);
            return retVal;
        }

        /// <summary>
        /// The null check can never fire, because a constructor never returns null. The function is
        /// assigned again after construction so the trace holds the given instance itself.
        /// </summary>
        public static TraceDataFunction Create(DortaTo.MathFunction func)
        {
            TraceDataFunction retVal = new TraceDataFunction(new RalleLin.MathFunctions.Function(func));
            if (null == retVal)
            {
                throw new ArgumentException("Failed to create a functional trace from the specified math function.");
            }
            retVal.m_data.function = func;
            return retVal;
        }

        public override ITraceData Clone()
        {
            return new TraceDataFunction(this);
        }

        public override string ToString()
        {
            return m_data.ToString();
        }

        public override void Free()
        {
            // Reset on free
            Clear();
        }

        /// <summary>
        /// Replaces the data with a new Function that has no math function, so IsEmpty becomes true
        /// and the displayed copy is dropped.
        /// </summary>
        public override void Clear()
        {
            m_data = new Function();
            m_displayedData = null;
        }

        public override bool IsEmpty()
        {
            return (null == m_data.function );
        }

        /// <summary>
        /// Number of samples used by GetSpectrum and GetDisplayedSpectrum, since a function has no
        /// stored points of its own.
        /// </summary>
        public int DefaultSpectrumLength
        {
            get { return 16384; }
        }

        /// <summary>
        /// Null and empty both store string.Empty, so Serialize always writes a non-null element
        /// value.
        /// </summary>
        public override string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    m_Name = string.Empty;
                    return;
                }
                m_Name = value;
            }
        }

        public override string Comment
        {
            get
            {
                return m_Comment;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    m_Comment = string.Empty;
                    return;
                }
                m_Comment = value;
            }
        }

        /// <summary>
        /// A function has no acquisition time, so the getter returns the current time on every read
        /// and the setter discards the value.
        /// </summary>
        public override DateTime TimeStamp
        {
            get
            {
                return DateTime.Now;
            }
            set
            {
                // ignore
            }
        }



        /// <summary>
        /// Checks for Polynomial first. A function type that matches none of the three falls
        /// through to "Function".
        /// </summary>
        public override string TypeDescription
        {
            get 
            {
                // Return something useful, such as math function gaussian or lorentzian etc
                if (m_data.function is DortaTo.Polynomial)
                {
                    return "Polynomial";
                }
                if (m_data.function is DortaTo.Gaussian)
                {
                    return "Gaussian";
                }
                if (m_data.function is DortaTo.Lorentzian)
                {
                    return "Lorentzian";
                }
                return "Function";
            }
        }

        /// <summary>
        /// m_data always keeps the function in its original units. m_displayedData holds a
        /// converted clone, and null means the original units are shown. Each conversion starts
        /// again from m_data, so repeated conversions never stack their errors.
        /// </summary>
        public override void ConvertXAxisDataTo(Unit newUnit)
        {
            // This overrides set unit and conversion.  This is a special case


            if (IsEmpty())
            { // if trace data is empty then there is nothing to convert
                // With no function there is nothing to convert, so only the label changes.
                ReinterpretXAxisUnit(newUnit);

                return;
            }
            // An unset input unit is adopted as the unit rather than converted into.
            if (null == m_data.InputUnit)
            {
                m_data.InputUnit = newUnit;
                m_displayedData = null;
                return;
            }
            if (null != m_displayedData)
            {
                // Asking for the original x unit while y is still original means no conversion is
                // needed, so the displayed copy is discarded.
                if (m_data.InputUnit.Equals(newUnit)
                    && m_data.OutputUnit.Equals(m_displayedData.OutputUnit))
                { // no conversion is actually going on, so dump the displayed data
                    m_displayedData = null;
                    return;
                }
                if (m_displayedData.InputUnit.Equals(newUnit))
                {
                    return;
                }
                // convert the function to the target unit, but leave the input and target unit there too.
                Unit outputUnit = m_displayedData.OutputUnit.Copy();
                m_displayedData = m_data.Clone();
                newUnit.ConvertFunctionTo(m_displayedData);
                outputUnit.ConvertFunctionTo(m_displayedData);

                return;
            }
            // Otherwise, convert to a new trace if we need the change
            if (m_data.InputUnit.Equals(newUnit))
            {
                return;
            }
            m_displayedData = m_data.Clone();
            newUnit.ConvertFunctionTo(m_displayedData);
        }

        /// <summary>
        /// Mirrors ConvertXAxisDataTo with the axes swapped, and keeps the displayed x unit when y
        /// changes.
        /// </summary>
        public override void ConvertYAxisDataTo(Unit newUnit)
        {
            // This overrides set unit and conversion.  This is a special case

            if (IsEmpty())
            { // if trace data is empty then there is nothing to convert
                ReinterpretYAxisUnit(newUnit);

                return;
            }

            if (null == m_data.OutputUnit)
            {
                m_data.OutputUnit = newUnit;
                m_displayedData = null;
                return;
            }
            
            if (null != m_displayedData)
            {
                if (m_data.OutputUnit.Equals(newUnit)
                    && m_data.InputUnit.Equals(m_displayedData.InputUnit))
                { // no conversion is necessary so dump any converted data
                    m_displayedData = null;
                    return;
                }
                if (m_displayedData.OutputUnit.Equals(newUnit))
                {
                    return;
                }
                Unit xunit = m_displayedData.InputUnit.Copy();
                // convert the function to the target unit, but leave the input and target unit there too.
                m_displayedData = m_data.Clone();
                xunit.ConvertFunctionTo(m_displayedData);
                newUnit.ConvertFunctionTo(m_displayedData);
                return;
            }
            // Otherwise, convert to a new trace if we need the change
            if (m_data.OutputUnit.Equals(newUnit))
            {
                return;
            }
            m_displayedData = m_data.Clone();
            newUnit.ConvertFunctionTo(m_displayedData);
        }

        /// <summary>
        /// Relabels the x axis without changing any values and discards any converted copy.
        /// </summary>
        public override void ReinterpretXAxisUnit(Unit newUnit)
        {
            m_data.InputUnit = newUnit;
            m_displayedData = null;
        }

        /// <summary>
        /// Unlike the x-axis version, this keeps m_displayedData. A displayed copy keeps showing
        /// its own y unit.
        /// </summary>
        public override void ReinterpretYAxisUnit(Unit newUnit)
        {
            m_data.OutputUnit = newUnit;
        }
        
        /// <summary>
        /// Retrieve the function that was set on this trace
        /// </summary>
        /// <returns></returns>
        public virtual MathFunction GetFunction()
        {
            // We can never be in the state where the internal data is null and there is no member function
            // because this would mean that we don't have any representation of this trace in memory
            // If that is the case we create a gaussian function
            if (null == m_data)
            {
                m_data = new Function();
            }
            if (null == m_data.function)
            {
                CreateDefaultFunction();
            }
            return m_data.function;
        }

        /// <summary>
        /// Returns the converted function when there is one, otherwise the original function
        /// through GetFunction, which may create a default.
        /// </summary>
        public virtual MathFunction GetDisplayedFunction()
        {
            if (null == m_displayedData)
            {
                return GetFunction();
            }
            return m_displayedData.function;
        }

        /// <summary>
        /// Setting a new function discards the converted copy, because that copy was derived from
        /// the previous function.
        /// </summary>
        public void SetFunction(MathFunction newFunc)
        {
            if (null == m_data)
            {
                m_data = new Function();
            }
            m_data.function = newFunc;
            m_displayedData = null;
        }

        /// <summary>
        /// Evaluates in the displayed units when a converted copy exists, so the x value must be in
        /// those units.
        /// </summary>
        public override double GetValueAtX(double xAxisValue)
        {
            // no memory: return 0
            if (null == m_data || null == m_data.function)
            {
                return 0.0;
            }
            if (null != m_displayedData)
            {
                return m_displayedData.function.GetValueAt(xAxisValue);
            }
            return m_data.function.GetValueAt(xAxisValue);
        }

        /// <summary>
        /// A function has no sample points, so all index-based lookups return 0.
        /// </summary>
        public override double GetValueAtIndex(double index)
        {
            // return zero because we don't get point wise indexing into a function
            return 0.0;
        }

        public override double GetXAtIndex(double index)
        {
            // return zero because we don't get point wise indexing into a function
            return 0.0;
        }

        public override double GetIndexAtX(double xAxisValue)
        {
            // return zero because we don't get point wise indexing into a function
            return 0.0;
        }

        public override Unit GetXAxisUnit()
        {
            if (null != m_displayedData)
                return m_displayedData.InputUnit;

            return m_data.InputUnit;
        }

        public override Unit GetYAxisUnit()
        {

            if (null != m_displayedData)
                return m_displayedData.OutputUnit;
            return m_data.OutputUnit;
        }

        /// <summary>
        /// Reports the range of the displayed copy when there is one. The empty check looks only at
        /// m_data.
        /// </summary>
        public override double XMin
        {
            get 
            {
                if (null == m_data.function)
                {
                    return 0;
                }
                if (null != m_displayedData)
                {
                    return m_displayedData.function.xMin;
                }
                return m_data.function.xMin; 
            }
        }
        
        public override double XMax
        {
            get 
            {
                if (null == m_data.function)
                {
                    return 0;
                }
                if (null != m_displayedData)
                {
                    return m_displayedData.function.xMax;
                }
                return m_data.function.xMax; 
            }
        }
        
        /// <summary>
        /// Both calls sample m_data in its original units, not the displayed conversion, at 16384
        /// points.
        /// </summary>
        public override ISpectrum GetSpectrum()
        { // for this data type the spectrum is generated when needed using the DefaultSpectrumLength call.
            return GenerateSpectrum(DefaultSpectrumLength);
        }
        
        public override ISpectrum GetDisplayedSpectrum()
        { // for this data type the spectrum is generated when needed using the DefaultSpectrumLength call.
            return GenerateSpectrum(DefaultSpectrumLength);
        }

	    /// <summary>
	    /// Samples evenly from xMin to xMax inclusive. Example: length 5 over 0 to 8 gives x = 0,
	    /// 2, 4, 6, 8. With length 1 the step divides by zero, and the double result becomes NaN. X
	    /// values are rounded to float before the function is evaluated.
	    /// </summary>
	    public virtual ISpectrum GenerateSpectrum(int length)
        { 
            if (length <= 0)
            {
                throw new ArgumentException("Length of zero passed to TraceDataFunction.GenerateSpectrum, cannot generate spectrum.", "length");
            }
            // Otherwise create and fill the actual trace data from the function
            SpectrumBase result = new SpectrumBase((uint)length, true, false);
            result.Length = (uint)length;
            result.xValueFormat = ValueFormat.Array;
            result.XMin = m_data.function.xMin;
            result.XMax = m_data.function.xMax;
            result.xAxisUnit = m_data.InputUnit;
            result.yAxisUnit = m_data.OutputUnit;
            result.Resolution = m_data.ResolutionInWavenumbers;
            // fill in the data values 
            IList<float> xData = result.X;
            IList<float> valData = result.Value;
            for (int i = 0; i < length; ++i)
            {
                // calculate the x-axis point from the data
                // preloaded into the relevant functional spectrum type
                xData[i] = (float)(m_data.function.xMin +
                                   i * (m_data.function.xMax - m_data.function.xMin) / (length - 1));
                valData[i] = (float)m_data.function.GetValueAt(xData[i]);
            }

            return result;
        }

        /// <summary>
        /// Create a spectrum representing this function and generate it
        /// to the same resolution as the supplied spectrum
        /// </summary>
        /// <param name="otherSpectrum"></param>
        /// <returns></returns>
        public virtual ISpectrum GenerateSpectrum(ISpectrum otherSpectrum)
        {
            if (null == otherSpectrum)
            {
                throw new ArgumentNullException("otherSpectrum", "Null spectrum passed as input to TraceDataFunction.GenerateSpectrum. ");
            }

            if (0 == otherSpectrum.Length)
            {
                throw new ArgumentException("Length of zero passed to TraceDataFunction.GenerateSpectrum, cannot generate spectrum.", "otherSpectrum");
            }

            MathFunction fn = m_data.function;
            // Otherwise create and fill the actual trace data from the function
            SpectrumBase result = otherSpectrum.Clone() as SpectrumBase;
            result.Resolution = m_data.ResolutionInWavenumbers;

            Unit xunitThis = m_data.InputUnit;
            Unit xunitOther = otherSpectrum.xAxisUnit;
            Unit yunitOther = otherSpectrum.yAxisUnit;
            // The return value is discarded. An unusable excitation wavelength can throw here,
            // outside the try block.
            xunitThis.ConvertValueTo(0.0, m_data.InputUnit, otherSpectrum.ExcitationWavelengthRaman);
            
            try
            {  // WARNING this conversion is very dangerous due to the way the different units/scalings are coded
                // in order to maintain backwards compatibility while moving to a more consistent and
                // modular units system

                // fill in the data values 
                IList<float> valData = result.Value;
                // Array format stores every x position explicitly. The else branch rebuilds an
                // evenly spaced x from XMin to XMax instead.
                if (otherSpectrum.xValueFormat == ValueFormat.Array)
                {
                    IList<float> xData = result.X;
                    for (int i = 0; i < (int)otherSpectrum.Length; ++i)
                    {
                        // Converts the other spectrum's x into this function's input unit before
                        // evaluating, then converts the result into the other spectrum's y unit.
                        double xTarget = xunitThis.ConvertValueTo(xData[i], xunitOther, otherSpectrum.ExcitationWavelengthRaman);
                        double valRaw = fn.GetValueAt(xTarget);
                        valData[i] = (float)yunitOther.ConvertValueTo(valRaw, m_data.OutputUnit, double.MaxValue);
                    }
                }
                else
                {  // calculate the x-axis point from the data
                    // not use the other scaling, this may be important where
                    // the input spectrum is not lind/uniform scaling it could save a lot of cycles
                    for (int i = 0; i < (int)otherSpectrum.Length; ++i)
                    {
                        double xLocal = otherSpectrum.XMin +
                                        i * (otherSpectrum.XMax - otherSpectrum.XMin) / (otherSpectrum.Length - 1);
                        double xTarget = xunitThis.ConvertValueTo(xLocal, xunitOther, otherSpectrum.ExcitationWavelengthRaman);
                        double valRaw = fn.GetValueAt(xTarget);
                        valData[i] = (float)yunitOther.ConvertValueTo(valRaw, m_data.OutputUnit, double.MaxValue);
                    }
                }
            }
            catch (ConversionException)
            {
                // not a problem, simply clear the spectrum.
                IList<float> valData = result.Value;
                for (int i = 0; i < (int)otherSpectrum.Length; ++i)
                {
                    valData[i] = 0.0f;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Returns null, not an empty dictionary, when the function is not a
        /// StandardParametricFunction.
        /// </summary>
        public virtual Dictionary<string, double> GetParameters()
        {
            StandardParametricFunction gaus = m_data.function as StandardParametricFunction;
            if (null != gaus)
            {
                return gaus.GetParameters();
            }
            return null;
        }
        
        /// <summary>
        /// Creates a default Gaussian first when no function is set. The displayed copy is not
        /// discarded, so it keeps its previous range.
        /// </summary>
        public virtual void SetXMin(double xMin)
        {
            if (m_data.function == null)
            {
                CreateDefaultFunction();
            }
            m_data.function.xMin = xMin;
        }
        
        public virtual void SetXMax(double xMax)
        {
            if (m_data.function == null)
            {
                CreateDefaultFunction();
            }
            m_data.function.xMax = xMax;
        }

        /// <summary>
        /// The Unit, ExcitationWavelength, FunctionName and FunctionComment elements are appended
        /// inside the function's own element. DeSerialize looks for them there. A missing unit is
        /// written as NoUnit and is also stored on the trace.
        /// </summary>
        public virtual XElement Serialize()
        {
            XElement outer = new XElement("ThorlabsFunction");
            // This is the format in which we write functional data
            XElement fn = m_data.function.Serialize();
            if (null == m_data.InputUnit)
            {
                m_data.InputUnit = new NoUnit();
            }
            XElement xunit = new XElement("Unit");
            xunit.SetAttributeValue("Name", "Input");
            xunit.SetAttributeValue("Value", m_data.InputUnit.ToString());
            fn.Add(xunit);

            if (null == m_data.OutputUnit)
            {
                m_data.OutputUnit = new NoUnit();
            }
            XElement yunit = new XElement("Unit");
            yunit.SetAttributeValue("Name", "Output");
            yunit.SetAttributeValue("Value", m_data.OutputUnit.ToString());
            fn.Add(yunit);


            XElement exci = new XElement("ExcitationWavelength");
            exci.SetAttributeValue("Name", "ExcitationWavelength");
            // DeSerialize reads this element back when no Unit element carries the excitation
            // wavelength, and falls back to 0 when it is missing or cannot be parsed.
            exci.SetAttributeValue("Value", m_data.ExcitationWavelength.ToString());
            fn.Add(exci);

            XElement nameEl = new XElement("FunctionName");
            nameEl.Value = this.Name;
            fn.Add(nameEl);

            XElement commentEl = new XElement("FunctionComment");
            commentEl.Value = this.Comment;
            fn.Add(commentEl);

            outer.Add(fn);

            return outer;
        }

        /// <summary>
        /// Expects the function element, named FunctionDescription, directly under the given
        /// element. Input and output units are required, and a bad unit throws ArgumentException.
        /// The trace is only replaced after every check has passed.
        /// </summary>
        public virtual void DeSerialize(XElement document)
        {
            // first check the data is really a function we can read
            if (null == document)
            {
                throw new ArgumentException("TraceDataFunction.DeSerialize called with a NULL argument.");
            }
            XElement fn = document.Element("FunctionDescription");
            if (null == fn)
            {
                throw new ArgumentException("The provided XML document does not contain a proper functional data trace.");
            }
            Function xBase = new Function(new MathFunctionFactory().DeSerialize(fn));
            // If we got here it is likely to be ok
            // Technically we should also check the units and wavelength...
            IEnumerable<XElement> unitList = fn.Elements("Unit");
            bool xpresent = false;
            bool ypresent = false;
            bool errpresent = false;
            foreach (XElement el in unitList)
            {
                if (null != el.Attribute("Name"))
                {
                    if (el.Attribute("Name").Value.Equals("Input"))
                    {
                        try
                        {
                            xBase.InputUnit = Unit.Create(el.Attribute("Value").Value.ToString());
                        }
                        catch (Exception ex)
                        {
                            throw new ArgumentException("Failed to parse the input unit ' (" 
                                + el.Attribute("Value").Value.ToString() + ") in provided XML document. " + ex.Message);
                        }
                        xpresent = true;
                    }
                    if (el.Attribute("Name").Value.Equals("Output"))
                    {
                        try
                        {
                            xBase.OutputUnit = Unit.Create(el.Attribute("Value").Value.ToString());
                        }
                        catch (Exception ex)
                        {
                            throw new ArgumentException("Failed to parse the output unit ' ("
                                + el.Attribute("Value").Value.ToString() + ") in provided XML document. " + ex.Message);
                        }
                        ypresent = true;
                    }
                    if (el.Attribute("Name").Value.Equals("ExcitationWavelength"))
                    {
                        try
                        {
                            xBase.ExcitationWavelength = (int)Unit.Create(el.Attribute("Value").Value.ToString());
                        }
                        catch (Exception ex)
                        {
                            throw new ArgumentException("Failed to parse the output unit ' ("
                                + el.Attribute("Value").Value.ToString() + ") in provided XML document. " + ex.Message);
                        }
                        errpresent = true;
                    }
                }
            }
            if (!xpresent)
            {
                throw new ArgumentException("Failed to find input unit in provided XML document.");
            }
            if (!ypresent)
            {
                throw new ArgumentException("Failed to find output unit in provided XML document.");
            }
            if (!errpresent)
            {
                XElement exciEl = fn.Element("ExcitationWavelength");
                double exciVal;
                if (null != exciEl && null != exciEl.Attribute("Value")
                    && double.TryParse(exciEl.Attribute("Value").Value, out exciVal))
                {
                    xBase.ExcitationWavelength = exciVal;
                }
                else
                {
                    xBase.ExcitationWavelength = 0.0;
                }
            }

            // Name and comment are optional, and when they are absent the previous values stay.
            m_data = xBase;

            XElement nameEl = fn.Element("FunctionName");
            if (null != nameEl)
            {
                Name = nameEl.Value;
            }
            
            XElement commentEl = fn.Element("FunctionComment");
            if (null != commentEl)
            {
                Comment = commentEl.Value;
            }
        }


        /// <summary>
        /// Only XML is supported, because a function has no sampled data to write in the other
        /// formats.
        /// </summary>
        public override void SaveToFile(string fileName, SpectrumFileFormat format)
        {
            if (SpectrumFileFormat.XML != format)
            {
                throw new ArgumentException("Failed to write functional trace to file. A functional trace can only be written to an XML file.");
            }

            XElement xml = Serialize();
            xml.Save(fileName);
        }

        /// <summary>
        /// Runs synchronously despite its name. A Done or Error progress event is raised, and then
        /// the exception is rethrown.
        /// </summary>
        public override void SaveToFileAsynchronously(string fileName, SpectrumFileFormat format, AsynchronousFileIOData asynchMetaData)
        {
            try
            {
                SaveToFile(fileName, format);
                FireFileWriteProgress(this, new FileIOProgressEventArgs(FileIOProgressStatus.Done, 100, string.Empty, fileName));
            }
            catch (Exception ex)
            {
                FireFileWriteProgress(this, new FileIOProgressEventArgs(FileIOProgressStatus.Error, 0, ex.Message, fileName));
                throw;
            }
        }

        #region private_helpers
        /// <summary>
        /// The default when no function exists is a Gaussian with its own default parameters.
        /// </summary>
        private void CreateDefaultFunction()
        {
            m_data.function = new Gaussian();
        }
        #endregion
        #region data_members
        protected string m_Name;
        protected string m_Comment;

        // this is the actual data of this trace
        protected IFunction m_data;
        protected IFunction m_displayedData;

        #endregion
    }
}
