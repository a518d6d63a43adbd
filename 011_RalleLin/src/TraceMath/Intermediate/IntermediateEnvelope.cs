using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;

namespace RalleLin.TraceMath.Intermediate
{
    /// <summary>
    /// Class to derive instances of Envelope.
    /// </summary>
    internal sealed class IntermediateEnvelope : InternalUnaryOperator
    {
        /// <summary>
        /// The method name to be used in the TraceMath expression.
        /// </summary>
        public override String Name
        {
            // This text is the operator name matched in a TraceMath expression, so changing it
            // changes what users must type.
            get { return "Envelope"; }
        }

        /// <summary>
        /// Envelope can be derived from zero arguments or one argument
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<int> AllowedArgumentNum()
        {
            // Zero arguments takes the envelope of the active device; one argument names a device
            // channel or a trace.
            return new int[2] { 0, 1 };
        }

        /// <summary>
        /// Create an operation that takes the envelope of a trace or of a device's data.
        /// </summary>
        /// <param name="arguments"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override IOperation GetOperation(IList<ITraceMathInputArgument> arguments, IIntermediateTraceMathContext context)
        {
            // validate arguments. Throw exception if the arguments don't match
            this.ValidateArguments(arguments, context.CalculationMode);

            // With no arguments the envelope comes from the active device; with no device manager
            // the serial falls back to an empty string.
            if (arguments == null || arguments.Count == 0)
            {
                 return new EnvelopeFromDevice(context.DeviceManager?.GetSerialForActiveDevice() ?? "", string.Empty, string.Empty, context.DeviceManager, context.DisplayedView);
            }
            else if (arguments.Count == 1)
            {
                // A string argument names a device and channel rather than a trace, so it bypasses
                // the unary operator path.
                StringArgument dev = arguments[0] as StringArgument;
                if (dev != null)
                {
                    string serialNumber = String.Empty;
                    string channel = String.Empty;
                    TraceMathHelper.ExtractSerialAndChannelIdentifier(dev.Contents, ref serialNumber, ref channel);
                    return new EnvelopeFromDevice(serialNumber, channel, string.Empty, context.DeviceManager, context.DisplayedView);
                }
            }

            // Any non-string single argument is treated as the input trace for a plain Envelope
            // operator.
            IOperation derivative = this.CreateOperator();
            derivative.SetInput(arguments[0]);

            return derivative;
        }


        /// <summary>
        /// Validate the arguments.
        /// </summary>
        /// <param name="arguments"></param>
        /// <param name="mode"></param>
        public override void ValidateArguments(IList<ITraceMathInputArgument> arguments, MathCalculationType mode)
        {
            // In Single mode exactly one argument is required, so the device-driven forms are not
            // accepted there.
            if (MathCalculationType.OneTime == mode)
            {
                this.VerifyArgumentCountMatches(1, arguments);
            }
            else
            {
                if(arguments== null || arguments.Count == 0)
                {
                    return;
                }    
                else if (arguments.Count != 1)
                {
                    throw new TraceMathSetupException(TraceMath.Intermediate.IntermediateOperator.messageTooManyArgumentsToOperation + NameWithinQuotes()
                            + ". There must be zero arguments, or one argument identifying a trace.", this);
                }
                // Only the exact ScalarArgument type is rejected; subclasses of it pass this
                // check.
                if (arguments[0].GetType() == typeof(ScalarArgument))
                {
                    throw new TraceMathSetupException(InvalidArgument(arguments[0]) + ". There must be zero arguments, or one argument identifying a trace.", this);
                }                
            }
        }

        /// <summary>
        /// Create the operator. This overrides the base class method.
        /// </summary>
        /// <returns></returns>
        protected override IOperation CreateOperator()
        {
            return new RalleLin.TraceMath.Envelope();
        }
    }
}
