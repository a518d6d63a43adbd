/*
 * Defines a serializable Exception subtype with no members of its own; its four constructors pass
 * a message, an inner exception or serialization data straight to the base class.
 */
using System;
using System.Runtime.Serialization;

namespace RalleLin.Devices {

    [Serializable]
    public class InstrumentGenerationException : Exception {
        public InstrumentGenerationException() : base() { }
        public InstrumentGenerationException( string str ) : base( str ) { }
        public InstrumentGenerationException( string str, Exception innerException ) : base( str, innerException ) { }
        protected InstrumentGenerationException( SerializationInfo info, StreamingContext context ) : base( info, context ) { }
    }
}
