/*
 * Monitors the results of an analysis controller, finding the readable values by reflection over
 * attributes on the result's type. At construction, the type's AnalysisOutputClassAttribute and
 * member attributes yield the possible parameters: scalar fields and properties, plus array-valued
 * methods or indexers tied to a single length property. Each Update accepts only results from its
 * own controller and asks the timing manager whether to sample. It then reads every monitored
 * parameter by name from the newest result and appends the values as one sample. The first
 * accepted result becomes the reference whose axis units later results are converted to before
 * reading.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using RalleLin.LongTermTracking.Parameters;
using RalleLin.Analysis;

namespace RalleLin.LongTermTracking
{
    public class AnalysisResultMonitor : AbstractParameterMonitor
    {
        /// <summary>
        /// Replaced by each successfully sampled result; its Description drives ToString.
        /// </summary>
        private IAnalysisResult _analysisResult;
        private Type _analysisResultType;
        private string _sourceDescription;
        /// <summary>
        /// When null, results from any controller are accepted.
        /// </summary>
        private IAnalysisController _ourController;



        #region ParameterMonitor Setup

        /// <summary>
        /// First result seen by Update; later results are re-analyzed into its x and y axis units
        /// before values are read.
        /// </summary>
        private IAnalysisResult _target;

        /// <summary>
        /// Only the result's type matters for parameter discovery; monitored parameters stay null
        /// until Setup is called.
        /// </summary>
        public AnalysisResultMonitor(IAnalysisResult result, IAnalysisController sourceController, bool includeDebugParameters)
            : base()
        {
            IncludeDebugParameters = includeDebugParameters;

            _ourController = sourceController;
            _analysisResult = result;
            _analysisResultType = result.GetType();

            SetupPossibleParameters(_analysisResult.GetType());
            SetMonitoredParameters(null);
        }

        #endregion

        /// <summary>
        /// Builds a name with spaces and colons replaced by underscores, e.g. description "Peak: A"
        /// with source "Port 1" gives "Peak__A_From_Port_1". The source part is the description
        /// last passed to SetNameOfTimeSeries.
        /// </summary>
        public override string ToString()
        {
            if (_analysisResult.Description != null)
            {
                return (_analysisResult.Description + "_From_" + _sourceDescription).Replace(" ", "_").Replace(":","_");
            }
            else
            {
                return _analysisResultType.ToString();
            }
        }

        #region ParameterMonitor Members

        /// <summary>
        /// The controller filter and null check come before the timing check, and _target is fixed
        /// before any value is read because GetParameterValue converts to its units. Any exception
        /// while reading or appending is logged as a warning and the whole sample is dropped,
        /// leaving _analysisResult unchanged.
        /// </summary>
        public override void Update(IAnalysisController updatedController)
        {
            if (_ourController != null && updatedController != _ourController)
                return;

            IAnalysisResult updatedResult = updatedController.LastResult;

            if (updatedResult == null) return;

            if (!ShouldUpdateNow(updatedResult.TimeStamp))
                return;

            // Set only once; neither ClearData nor Setup resets it.
            if (_target == null)
            {
                _target = updatedResult;
            }


            try
            {
                // Gather current value of parameters
                ParameterIdentifyer[] parameters = GetMonitoredParameters();
                object[] dataArray = new object[parameters.Length];
                for (int index = 0; index < parameters.Length; index++)
                {
                    dataArray[index] = GetParameterValue(updatedResult, parameters[index]);
                }
                // Store data immobily
                AppendData(dataArray, updatedResult.TimeStamp, updatedController.Options.ExcitationWavelength);

                // Store reference.
                _analysisResult = updatedResult;

            }
            catch (Exception e)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Warning, e.ToString());
            }
        }

        public override void Update(IDevice device)
        {
            // Ignore any device updates.
        }

        #endregion
        #region ParameterMonitor Setup

        /// <summary>
        /// Also remembers the source description for ToString. Example: Description "Width",
        /// Category "Peaks" and source "Ch1" give "Width from Peaks on Ch1".
        /// </summary>
        protected override void SetNameOfTimeSeries(
            ref ITimeSeries series,
            ParameterIdentifyer parameter,
            string sourceDescription)
        {
            if (sourceDescription != null)
            {
                series.Name = parameter.Description + " from " + parameter.Category + " on " + sourceDescription;
                _sourceDescription = sourceDescription;
            }
            else
            {
                series.Name = parameter.Description + " from " + parameter.Category;
            }
        }



        /// <summary>
        /// Possible parameters are cleared first, so a type without AnalysisOutputClassAttribute
        /// ends with none. Only the first class attribute is used, and its AnalysisModeName becomes
        /// the category of every parameter. Array parameters are appended after the scalars.
        /// </summary>
        private void SetupPossibleParameters(Type typeOfAnalysisResult)
        {
            SetPossibleParameters(null);

            object[] clattr = typeOfAnalysisResult.GetCustomAttributes(typeof(AnalysisOutputClassAttribute), true);
            if (clattr.Length == 0) return;

            AnalysisOutputClassAttribute classAttribute = (AnalysisOutputClassAttribute)clattr[0];
            string category = classAttribute.AnalysisModeName;

            // Retrieve all values, properties, and methods from result using only Description provided in the object's attributes to create parameter names.
            LinkedList<ParameterIdentifyer> scalarParameters = ListScalarResults(typeOfAnalysisResult, classAttribute, category);
            LinkedList<ParameterIdentifyer> arrayParameters = ListArrayResults(typeOfAnalysisResult, classAttribute, category);

            // Combine to joint parameters
            if (arrayParameters != null)
            {
                foreach (ParameterIdentifyer para in arrayParameters)
                    scalarParameters.AddLast(para);
            }

            // An empty combined list leaves the possible parameters null rather than an empty
            // array.
            if (scalarParameters.Count > 0)
            {

                SetPossibleParameters(scalarParameters);
            }
        }

        /// <summary>
        /// Reflection uses the type of the result passed in. Unless the result has no analyzer or
        /// an InterferogramAnalyzer, it is first re-analyzed into _target's axis units, so _target
        /// must already be set. Scalars are read as a field or a property depending on IsField;
        /// array identifiers go to ReadoutArrayValue.
        /// </summary>
        protected object GetParameterValue(IAnalysisResult source, ParameterIdentifyer objectPropertyOrMethod)
        {
            Type type = source.GetType();


            // If not same axis we should renormalize.
            if (source.Analyzer != null && !(source.Analyzer is InterferogramAnalyzer))
                source = source.SetNewUnitsAndAnalyze(_target.xAxisUnit, _target.yAxisUnit);

            if (objectPropertyOrMethod is ParameterArrayIdentifyer)
            {
                return ReadoutArrayValue(source, objectPropertyOrMethod);
            }
            else
            {
                if (objectPropertyOrMethod.IsField)
                {
                    return type.GetField(objectPropertyOrMethod.ParameterName).GetValue(source);
                }
                else
                {
                    return type.GetProperty(objectPropertyOrMethod.ParameterName).GetValue(source, null);
                }

            }

        }

        /// <summary>
        /// Reads the element count from the property named by lengthParameterName, then collects
        /// one value per index. A property with the parameter's name is read as an indexer; if
        /// there is none, the public method of that name is invoked with the index. Example: length
        /// 3 gives calls with 0, 1 and 2 and a three-element object array. A negative length
        /// returns the scalar 0.0, and zero gives an empty array.
        /// </summary>
        private object ReadoutArrayValue(IAnalysisResult source, ParameterIdentifyer objectPropertyOrMethod)
        {
            ParameterArrayIdentifyer pai = objectPropertyOrMethod as ParameterArrayIdentifyer;
            Type type = source.GetType();


            int length = (int)type.GetProperty(pai.lengthParameterName).GetValue(source, null);
            if (length < 0)
                return 0.0;


            System.Reflection.PropertyInfo indexer = type.GetProperty(objectPropertyOrMethod.ParameterName);

            // The one-element argument array is reused for every call, with its element
            // overwritten on each pass.
            Object[] index = new Object[1];
            Object[] allValues = new Object[length];

            // If there is no indexer, 
            // Call the method with a range of indicese
            if (null == indexer)
            {
                System.Reflection.MethodInfo method = type.GetMethod(objectPropertyOrMethod.ParameterName);
                for (int columnIndex = 0; columnIndex < length; columnIndex++)
                {
                    index[0] = columnIndex;
                    allValues[columnIndex] = method.Invoke(source, index);
                }
            }
            else // Get the property by applying a range of indexes
            {
                for (int columnIndex = 0; columnIndex < length; columnIndex++)
                {
                    index[0] = columnIndex;
                    allValues[columnIndex] = indexer.GetValue(source, index);
                }

            }
            return allValues;
        }
        /// <summary>
        /// Collects public fields, then public properties, that carry exactly one
        /// AnalysisResultAttribute and pass the debug filter. IsField records which reflection path
        /// GetParameterValue later uses to read the member.
        /// </summary>
        private LinkedList<ParameterIdentifyer> ListScalarResults(Type typeOfAnalysisResult, AnalysisOutputClassAttribute classAttribute, string category)
        {
            LinkedList<ParameterIdentifyer> parameterList = new LinkedList<ParameterIdentifyer>();
            System.Reflection.FieldInfo[] fields = typeOfAnalysisResult.GetFields();
            foreach (System.Reflection.FieldInfo fi in fields)
            {
                object[] attributes = fi.GetCustomAttributes(typeof(AnalysisResultAttribute), true);
                if (attributes.Length == 1)
                {
                    AnalysisResultAttribute description = (AnalysisResultAttribute)(attributes[0]);

                    if (ShouldIncludeThisParameter(description))
                    {
                        ParameterIdentifyer identifyer = CreateParameterIdentifyer(classAttribute, category, description, fi.Name, fi.FieldType);
                        identifyer.IsField = true;

                        parameterList.AddLast(identifyer);
                    }
                }
            }


            foreach (System.Reflection.PropertyInfo pi in typeOfAnalysisResult.GetProperties())
            {
                object[] attributes = pi.GetCustomAttributes(typeof(AnalysisResultAttribute), true);
                if (attributes.Length == 1)
                {
                    AnalysisResultAttribute description = (AnalysisResultAttribute)(attributes[0]);
                    if (ShouldIncludeThisParameter(description))
                    {
                        ParameterIdentifyer identifyer = CreateParameterIdentifyer(classAttribute, category, description, pi.Name, pi.PropertyType);
                        identifyer.IsField = false;
                        parameterList.AddLast(identifyer);
                    }
                }
            }
            return parameterList;

        }

        /// <summary>
        /// Array parameters exist only when the type has exactly one length property. Each public
        /// method with one AnalysisResultArrayAttribute becomes an identifier naming that property,
        /// which ReadoutArrayValue uses for the element count. The list may begin with the length
        /// property itself, added by FindArrayLengthParameter.
        /// </summary>
        private LinkedList<ParameterIdentifyer> ListArrayResults(Type typeOfAnalysisResult, AnalysisOutputClassAttribute classAttribute, string category)
        {
            LinkedList<ParameterIdentifyer> parameterList = new LinkedList<ParameterIdentifyer>();

            // look for and add the parameter that defines the array length.
            System.Reflection.PropertyInfo arrayLengthPI = FindArrayLengthParameter(parameterList, typeOfAnalysisResult, category);

            // If length of array not found return.
            if (null == arrayLengthPI)
                return null;



            System.Reflection.MethodInfo[] methods = typeOfAnalysisResult.GetMethods();
            foreach (System.Reflection.MethodInfo mi in methods)
            {
                object[] attributes = mi.GetCustomAttributes(typeof(AnalysisResultArrayAttribute), true);
                if (attributes.Length == 1)
                {
                    AnalysisResultArrayAttribute description = (AnalysisResultArrayAttribute)(attributes[0]);
                    if (ShouldIncludeThisParameter(description))
                    {
                        ParameterArrayIdentifyerWithXAxisRange identifyer = new ParameterArrayIdentifyerWithXAxisRange(category, description.Description, mi.Name, mi.ReturnType, description.Unit, arrayLengthPI.Name);

                        identifyer.IsField = false;

                        parameterList.AddLast(identifyer);
                    }
                }
            }
            return parameterList;
        }

        /// <summary>
        /// Every property with the length attribute is counted, even one hidden by the debug
        /// filter, but only those that pass the filter are added to pList as identifiers with unit
        /// 0. With zero or several such properties it returns null, and ListArrayResults then
        /// discards pList; otherwise the single property found is returned.
        /// </summary>
        private System.Reflection.PropertyInfo FindArrayLengthParameter(LinkedList<ParameterIdentifyer> pList, Type typeOfAnalysisResult, string category)
        {

            System.Reflection.PropertyInfo parameter = null;
            int lengthCount = 0;

            System.Reflection.PropertyInfo[] properties = typeOfAnalysisResult.GetProperties();
            foreach (System.Reflection.PropertyInfo pi in properties)
            {
                object[] attributes = pi.GetCustomAttributes(typeof(AnalysisResultArrayLengthAttribute), true);
                if (attributes.Length == 1)
                {
                    parameter = pi;
                    lengthCount++;
                    AnalysisResultArrayLengthAttribute description = (AnalysisResultArrayLengthAttribute)(attributes[0]);
                    if (ShouldIncludeThisParameter(description))
                    {
                        ParameterIdentifyerWithXAxisRange identifyer = new ParameterIdentifyerWithXAxisRange(category, description.Description, pi.Name, pi.PropertyType, 0);
                        identifyer.IsField = false;
                        pList.AddLast(identifyer);
                    }
                }
            }

            // Should be only one array length, if not abort.
            if (lengthCount != 1)
                return null;

            return parameter;

        }

        /// <summary>
        /// The class attribute's InputCategory picks the identifier kind: TraceX gives an
        /// x-axis-range identifier, DeviceProperty gives a device identifier carrying the class's
        /// InputType, and anything else gives a plain one. The member's Debug flag is copied in
        /// every case.
        /// </summary>
        private static ParameterIdentifyer CreateParameterIdentifyer(AnalysisOutputClassAttribute classAttribute, string category, AnalysisResultAttribute result, string name, Type type)
        {
            ParameterIdentifyer pId = null;
            if (classAttribute.InputCategory == AnalysisOutputClassAttribute.InputData.TraceX)
            {
                pId = new ParameterIdentifyerWithXAxisRange(category, result.Description, name, type, result.Unit);
            }
            else if (classAttribute.InputCategory == AnalysisOutputClassAttribute.InputData.DeviceProperty)
            {
                pId = new ParameterIdentifyerWithISpectrumDevice(category, result.Description, name, type, result.Unit);
                ((ParameterIdentifyerWithISpectrumDevice)pId).deviceType = classAttribute.InputType;
            }
            else
            {
                pId = new ParameterIdentifyer(category, result.Description, name, type, result.Unit);
            }

            pId.Debug = result.Debug;

            return pId;
        }


        #endregion

    }
}
