/*
 * Monitors status values of one device, identified by serial number and model, by reading
 * attributed public properties and fields through reflection. The device's DeviceClassAttribute
 * entries and DeviceStatusAttribute members define the possible parameters at construction. Update
 * ignores every device except the matching one and samples when the timing manager allows. It
 * reads each monitored member by name and appends the values. Setup must run before Update,
 * because it supplies the monitored parameters and creates the series group.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using RalleLin.LongTermTracking.Parameters;
using RalleLin.Analysis;

namespace RalleLin.LongTermTracking
{
    public class DeviceStatusMonitor : AbstractParameterMonitor
    {
        string _deviceSerial;
        string _deviceModel;

        /// <summary>
        /// Serial and model are captured once here, and Update uses them to recognise the device.
        /// </summary>
        public DeviceStatusMonitor(IDevice device, bool includeDebugParameters)
            : base()
        {
            IncludeDebugParameters = includeDebugParameters;

            _deviceSerial = device.GetSerial();
            _deviceModel = device.GetDeviceModel();
            SetupPossibleParameters(device.GetType());
        }


        public override string ToString()
        {
            return _deviceSerial + "_Status";
        }

        public override void Update(IAnalysisController analysisResult)
        {
            // Ignore analysis updates for devices
        }

        /// <summary>
        /// Both serial and model must match, so a different device object with the same pair is
        /// accepted. Device samples carry double.MaxValue as the excitation wavelength. Any
        /// exception while reading or appending is logged as a warning and the sample is dropped.
        /// </summary>
        public override void Update(IDevice device)
        {
            if (device == null)
                return;

            if (!_deviceSerial.Equals(device.GetSerial())
             || !_deviceModel.Equals(device.GetDeviceModel()))
                return;
            
            // Only OSA devices report an acquisition time; other devices are stamped with the
            // current time.
            DateTime timeStamp = GetTimeStampOfLastAcquisition(device, DateTime.Now);

            if (!ShouldUpdateNow(timeStamp))
                return;

            try
            {
                // Gather current value of parameters
                ParameterIdentifyer[] parameters = GetMonitoredParameters();
                object[] dataArray = new object[parameters.Length];
                for (int index = 0; index < parameters.Length; index++)
                {
                    // Values are read by property name, or by field name when no property of that
                    // name exists.
                    dataArray[index] = GetParameterValue(device, parameters[index].ParameterName);
                }
                // Store data immobily
                AppendData(dataArray, timeStamp, double.MaxValue);
            }
            catch (Exception e)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Warning, e.ToString());
            }

        }


        private DateTime GetTimeStampOfLastAcquisition(IDevice device, DateTime defaultTime)
        {
            OSA osa = device as OSA;
            if(osa != null)
            {
                return osa.TimeStampOfLastAcquisition;
            }
            else
            {
                return defaultTime;
            }
        }

        #region ParameterMonitor Setup
        /// <summary>
        /// Example: Description "Temperature" with source "Unit A" gives "Temperature of Unit A";
        /// without a source, the name ends in " of active device " with a trailing space.
        /// </summary>
        protected override void SetNameOfTimeSeries(ref ITimeSeries series,
            ParameterIdentifyer parameter,
            string sourceDescription
            )
        {
            if (sourceDescription != null)
            {
                series.Name = parameter.Description + " of " + sourceDescription;
            }
            else
            {
                series.Name = parameter.Description + " of active device ";
            }
        }



        /// <summary>
        /// A type may carry several DeviceClassAttribute entries, and properties and fields are
        /// scanned once per entry. A member therefore appears once per class attribute, each time
        /// under that attribute's DeviceTypeDescription category. Only members with exactly one
        /// DeviceStatusAttribute that pass the debug filter are listed, properties before fields.
        /// Without any class attribute the possible parameters stay null.
        /// </summary>
        private void SetupPossibleParameters(Type typeOfDevice)
        {
            SetPossibleParameters(null);

            object[] clattr = typeOfDevice.GetCustomAttributes(typeof(DeviceClassAttribute), true);
            if (clattr.Length == 0) return;

            // Retrieve all values, properties, and methods from result using only their attributes to create parameter Descriptions and names
            LinkedList<ParameterIdentifyer> parameterList = new LinkedList<ParameterIdentifyer>();

            foreach (DeviceClassAttribute attr in clattr)
            {
                string category = attr.DeviceTypeDescription;

                System.Reflection.PropertyInfo[] properties = typeOfDevice.GetProperties();
                foreach (System.Reflection.PropertyInfo pi in properties)
                {
                    object[] attributes = pi.GetCustomAttributes(typeof(DeviceStatusAttribute), true);
                    if (attributes.Length == 1)
                    {
                        DeviceStatusAttribute description = (DeviceStatusAttribute)(attributes[0]);
                        if (ShouldIncludeThisParameter(description))
                        {
                            ParameterIdentifyerWithISpectrumDevice para = new ParameterIdentifyerWithISpectrumDevice(category, description.Description, pi.Name, pi.PropertyType, description.Unit);
                            para.Debug = description.Debug;
                            parameterList.AddLast(para);
                        }
                    }
                }

                System.Reflection.FieldInfo[] fields = typeOfDevice.GetFields();
                foreach (System.Reflection.FieldInfo fi in fields)
                {
                    object[] attributes = fi.GetCustomAttributes(typeof(DeviceStatusAttribute), true);
                    if (attributes.Length == 1)
                    {
                        DeviceStatusAttribute description = (DeviceStatusAttribute)(attributes[0]);
                        if (ShouldIncludeThisParameter(description))
                        {
                            ParameterIdentifyerWithISpectrumDevice para = new ParameterIdentifyerWithISpectrumDevice(category, description.Description, fi.Name, fi.FieldType, description.Unit);
                            parameterList.AddLast(para);
                        }
                    }
                }

            }

            // An empty list here yields an empty array, not null.
            SetPossibleParameters(parameterList);
        }




        /// <summary>
        /// A property with the name wins over a field. If neither exists, GetField returns null and
        /// the call throws, which Update catches.
        /// </summary>
        private static object GetParameterValue(IDevice source, string propertyName)
        {
            System.Reflection.PropertyInfo pi = source.GetType().GetProperty(propertyName);
            if (pi != null)
                return pi.GetValue(source, null);
            return source.GetType().GetField(propertyName).GetValue(source);
        }


        #endregion
    }
}
