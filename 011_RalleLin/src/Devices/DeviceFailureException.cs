namespace RalleLin.Devices
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Carries the instrument error code and serial number across serialization boundaries.
    /// </summary>
    [Serializable()]
    public class DeviceFailureException : Exception
    {
        public DeviceFailureException()
            : base()
        { }

        public DeviceFailureException(string str)
            : base(str)
        { }

        public DeviceFailureException(string str, Exception innerException)
            : base(str, innerException)
        { }

        /// <summary>
        /// Sets and returns the error code reported by the instrument.
        /// </summary>
        public int InstrumentErrorCode { get; set; }

        /// <summary>
        /// Sets and returns the serial number of the instrument.
        /// </summary>
        public string DeviceSerial { get; set; }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            // The keys must match those read in the serialization constructor.
            info.AddValue("InstrumentErrorCode", InstrumentErrorCode, typeof(int));
            info.AddValue("DeviceSerial", DeviceSerial, typeof(string));

            // MUST call through to the base class to let it save its own state
            base.GetObjectData(info, context);
        }

        // Constructor needed for serialization 
        // when exception propagates from a remoting server to the client.  
        protected DeviceFailureException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // A missing key throws SerializationException, so the data must come from
            // GetObjectData.
            this.DeviceSerial = info.GetString("DeviceSerial");
            this.InstrumentErrorCode = info.GetInt32("InstrumentErrorCode");
        }
    }
}
