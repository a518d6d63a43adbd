/*
 * Turns parsed trace-math function calls into operation objects. Each class binds a function name
 * to the argument counts it accepts, to a ValidateArguments that throws TraceMathSetupException on
 * bad input, and to a GetOperation or CreateOperator that builds the IOperation and attaches its
 * inputs. Every GetOperation override here validates before it indexes or converts arguments, so
 * the casts and value reads that follow rely on those checks. Average, MinHold, MaxHold, Write and
 * Fixed run only in real-time mode and take serial and channel from the context's device manager
 * or from a SERIAL[:CH] string. Two classes keep state between calls: Average's error text and
 * DifferenceInOPD's FFT flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelteTia;
using RalleLin.Plugins;

namespace RalleLin.TraceMath.Intermediate
{
  #region Mathematical operations

  /// <summary>
  /// How to calculate the logarithm of arbitrary base
  /// </summary>
  sealed class IntermediateArbitraryBaseLogarithm : IntermediateOperator
  {
    public override String Name => @"Log";

    public override IEnumerable<int> AllowedArgumentNum()
    {
      return new[] { 2 };
    }

    public override IOperation GetOperation(IList<ITraceMathInputArgument> arguments, IIntermediateTraceMathContext context)
    {
      ValidateArguments(arguments, context.CalculationMode);
      // The operator knows it must be 2 arguments.
      LogX op = new LogX() { Base = ArgumentValue.GetDoubleValue(arguments[0])};
      op.SetInput(arguments[1]);
      return op;
    }

    public override void ValidateArguments(IList<ITraceMathInputArgument> arguments, MathCalculationType mode)
    {
      VerifyArgumentCountMatches(2, arguments);
      // The test compares exact runtime types, so only a ScalarArgument itself passes and not a
      // derived type; the base must be a constant rather than a trace.
      if (arguments[0].GetType() != typeof(ScalarArgument))
      {
        throw new TraceMathSetupException(InvalidArgument(arguments[0]) + ". The first argument must be a positive scalar defining the base of the logarithm.", this);
      }
      // Only a string is refused for the value, so both traces and scalars pass; Log(10, 100) is
      // accepted as a purely scalar calculation.
      if (arguments[1].GetType() == typeof(StringArgument))
      {
        throw new TraceMathSetupException(InvalidArgument(arguments[1]) + ". The second argument must be a trace or scalar to calculate the logarithm of.", this);
      }
      // This test comes after the type test, so GetDoubleValue is only reached for a scalar. A
      // base of 0 or -2 is rejected here.
      if (ArgumentValue.GetDoubleValue(arguments[0]) <= 0.0)
      {
        throw new TraceMathSetupException(InvalidArgument(arguments[0]) + ". The first argument must be a positive scalar defining the base of the logarithm.", this);
      }
    }
  }

  sealed class IntermediateLog10 : InternalUnaryOperator
  {
    public override String Name => @"Log10";

    protected override IOperation CreateOperator()
    {
      // Log10 and Ln reuse LogX with a fixed base and go through the unary pattern, so only Log
      // reads its base from the arguments.
      return new LogX() { Base = 10.0 };
    }
  }

  sealed class IntermediateNaturalLogarithm : InternalUnaryOperator
  {
    public override String Name => @"Ln";

    protected override IOperation CreateOperator()
    {
      return new LogX() { Base = Math.E };
    }
  }

  sealed class IntermediateExp : InternalUnaryOperator
  {
    public override String Name => @"Exp";

    protected override IOperation CreateOperator()
    {
      return new Exp(); 
    }
  }

    sealed class IntermediateSqrt : InternalUnaryOperator
    {
        public override String Name => @"Sqrt";

        protected override IOperation CreateOperator()
        {
            return new SquareRoot();
        }
    }

    /// <summary>
    /// Takes a trace and an order. The base version builds a Savitzky-Golay derivative, and
    /// subclasses change only CreateOperator. As a result Derivative_SG behaves exactly like
    /// Derivative, while Derivative_FD swaps in finite differences.
    /// </summary>
    class IntermediateDerivative : InternalUnaryOperator
    {
        public override String Name => @"Derivative";

        public override IEnumerable<int> AllowedArgumentNum()
        {
            // Overrides the unary count because the derivative order arrives as a second argument.
            return new[] { 2 };
        }

        protected override IOperation CreateOperator()
        {
            return new Derivative(DerivativeType.SAVITZKY_GOLAY);
        }

        public override IOperation GetOperation(IList<ITraceMathInputArgument> arguments, IIntermediateTraceMathContext context)
        {
            ValidateArguments(arguments, context.CalculationMode);
            // CreateOperator is called virtually, so a subclass's derivative type is the one
            // built. The result is cast to Derivative so that Order can be set on it.
            var op = CreateOperator() as Derivative;
            op.SetInput(arguments[0]);
            // The order is read from the second argument, which validation has limited to values
            // within 0.01 of an integer from 1 to 5.
            op.Order = ArgumentValue.GetUIntValue(arguments[1]);
            return op;
        }

        public override void ValidateArguments(IList<ITraceMathInputArgument> arguments, MathCalculationType mode)
        {
            VerifyArgumentCountMatches(2, arguments);
            // First the unary base's accepted argument types are enforced, and then a scalar is
            // ruled out as well, so the input must be a trace.
            if (!AcceptsArgumentOfType(arguments[0].GetType()))
            {
                throw new TraceMathSetupException(InvalidArgument(arguments[0]), this);
            }
            if (arguments[0].GetType() == typeof(ScalarArgument))
            {
                throw new TraceMathSetupException(InvalidArgument(arguments[0]) + ". The first argument must be a trace to calculate the derivative of.", this);
            }
            if (arguments[1].GetType() != typeof(ScalarArgument))
            {
                throw new TraceMathSetupException(InvalidArgument(arguments[1]) + ". The second argument must be an integer value from 1 to 5 defining the order of the derivative.", this);
            }
            var order = ArgumentValue.GetDoubleValue(arguments[1]);
            // For example, 3.005 rounds to 3 with a difference of 0.005 and is accepted. 2.5
            // rounds to 2, leaving a difference of 0.5, and is rejected. 0.5 and 6 fall outside 1
            // to 5 and are rejected too.
            if ((order < 1) || (order > 5) || (Math.Abs(Math.Round(order) - order) > 0.01))
            {
                throw new TraceMathSetupException(InvalidArgument(arguments[1]) + ". The second argument must be an integer value from 1 to 5 defining the order of the derivative.", this);
            }
        }
    }

    sealed class IntermediateDerivativeFD : IntermediateDerivative
    {
        public override String Name => @"Derivative_FD";

        protected override IOperation CreateOperator()
        {
            return new FiniteDifferenceDerivative();
        }
    }

    sealed class IntermediateDerivativeSG : IntermediateDerivative
    {
        public override String Name => @"Derivative_SG";
    }

  #endregion

  #region Spectroscopy math operations

  /// <summary>
  /// Shared shape for operations that take either one spectrum, handled by the unary operation, or
  /// a sample and background pair, handled by the binary operation. Subclasses supply only the two
  /// factory methods.
  /// </summary>
  abstract class IntermediateSpectroscopyOperation : IntermediateOperator
  {
    protected abstract UnaryOperator GetUnaryOperation();
    protected abstract BinaryOperator GetBinaryOperation();

    public override IEnumerable<int> AllowedArgumentNum()
    {
      // One argument means a single spectrum; two mean a sample and a background.
      return new[] { 1, 2 };
    }

    public override IOperation GetOperation(IList<ITraceMathInputArgument> arguments, IIntermediateTraceMathContext context)
    {
      ValidateArguments(arguments, context.CalculationMode);
      // Two arguments select the binary form with the first as sample and the second as
      // background, as in Absorbance(S, B). Validation throws for no arguments or for more than
      // two, so any other count reaching here is one.
      if (2 == arguments.Count) 
      {
        var binary = GetBinaryOperation();
        binary.SetInput(arguments[0]);
        binary.SetSecondInput(arguments[1]);
        return binary;
      }
      var unary = GetUnaryOperation();
      unary.SetInput(arguments[0]);
      return unary;
    }


    public override void ValidateArguments(IList<ITraceMathInputArgument> arguments, MathCalculationType mode)
    {
      // This is checked before Count is inspected, so an empty argument list gets its own message
      // naming both accepted forms.
      if (NoArguments(arguments)) 
      {
        throw new TraceMathSetupException(String.Format("No arguments passed to '{0:S}', the argument must either be a sample and a background or a single absorbance spectrum", Name), this);
      }
      if (arguments.Count == 1) 
      {
        // assume sample or absorbance
        if (! IsTraceArgument(arguments[0])) 
        {
          throw new TraceMathSetupException(String.Format("The input to '{0:S}' must be trace", Name), this);
        }
      }
      else if (arguments.Count == 2) 
      {
        // Both sample and background must be traces, so a scalar background is refused.
        if (! IsTraceArgument(arguments[0]) || ! IsTraceArgument(arguments[1])) 
        {
          throw new TraceMathSetupException(MessageOfBothArgumentsMustBeTraces() , this);
        }
      }
      else if (arguments.Count > 2)
      {
        string messageStart = String.Format("Too many input arguments to '{0:S}'.", Name);
        throw new TraceMathSetupException(messageStart, this);
      }
    }
  }

  sealed class IntermediateTransmission : IntermediateSpectroscopyOperation
  {
    public override String Name => @"Transmission";

    /// <summary>
    /// With one argument the existing spectrum is converted to transmission; with two, the
    /// Transmission binary operation combines sample and background.
    /// </summary>
    protected override UnaryOperator GetUnaryOperation()
    {
      return new ConvertToTransmission();
    }

    protected override BinaryOperator GetBinaryOperation()
    {
      return new Transmission();
    }

  }

  sealed class IntermediateAbsorbance : IntermediateSpectroscopyOperation
  {
    public override String Name => @"Absorbance";

    /// <summary>
    /// The same split as Transmission: ConvertToAbsorbance for one spectrum, Absorbance for a
    /// sample and background pair.
    /// </summary>
    protected override UnaryOperator GetUnaryOperation()
    {
      return new ConvertToAbsorbance();
    }

    protected override BinaryOperator GetBinaryOperation()
    {
      return new Absorbance();
    }
  }
  #endregion

  #region Statistical operations

  /// <summary>
  /// Returns the average of the input traces
  /// </summary>
  sealed class IntermediateAverageTrace : IntermediateOperator
  {
    public override String Name => @"Average";

    public override IEnumerable<int> AllowedArgumentNum()
    {
      // Counts cover Average(Number) and the two-argument forms (Number, Fix), (SERIAL, Number)
      // and (Trace, Number). They also cover the three-argument forms that end in Fix.
      return new [] { 1, 2, 3 };
    }

    /// <summary>
    /// Help text for unrecognised arguments. It is rebuilt by InitErrorMessage at the start of each
    /// GetOperation so that it matches the devices connected at that moment. It stays empty if
    /// ValidateArguments is called before any GetOperation.
    /// </summary>
    private String errorMessage = String.Empty;
    public string ErrorMessage => errorMessage;

    /// <summary>
    /// The multi-channel test runs first, so a multi-channel instrument gets the SERIAL[:CH] hint.
    /// If neither test matches, or the device manager is null, the text ends with the no-device
    /// hint.
    /// </summary>
    private void InitErrorMessage(IDeviceManagerWithPlugins deviceManager)
    {
      errorMessage = "Sorry, I did not understand the arguments to the function 'Average'.";
      if (deviceManager != null && deviceManager.IsTrulyMultiChannelInstrumentConnected())
      {
        errorMessage += " The possible options are\r\n'Average(Number[, Fix])', 'Average(SERIAL[:CH], Number[, Fix])' or 'Average(Trace, Number[, Fix])'";
        return;
      }
      if (deviceManager != null && deviceManager.IsTrulySingleChannelInstrumentConnected())
      {
        errorMessage += "The possible options are\r\n'Average(Number[, Fix])', 'Average(SERIAL, Number[, Fix])' or 'Average(Trace, Number[, Fix])'";
        return;
      }
      errorMessage += "\r\nNo device connected; the only possible option is 'Average(Trace, Number[, Fix])'";
    }

    private IOperation GetOperation(ITraceMathInputArgument argument, IIntermediateTraceMathContext context)
    {
      InitErrorMessage(context.DeviceManager);
      // With no device manager or no active device, the serial becomes an empty string instead of
      // null. The channel is the default for the displayed view, or null without a device manager.
      String serial = context.DeviceManager?.GetSerialForActiveDevice();
      if (serial == null)
      {
        serial = String.Empty;
      }
      String channel = context.DeviceManager?.GetDefaultChannelIdentifierForActiveDevice(context.DisplayedView);
      // uses the current device, which is the only sensible when only one device is connected
      return new AverageFromDevice(serial, channel, ArgumentValue.GetUIntValue(argument), false, context.DeviceManager, context.DisplayedView);
    }

    /// <summary>
    /// Dispatches on the kind of the first argument. A scalar means (Number, Fix) on the active
    /// device; a string is a serial with an optional channel. Anything else is treated as a trace,
    /// with the averaging count in the second argument.
    /// </summary>
    private IOperation GetOperation(ITraceMathInputArgument argument1, ITraceMathInputArgument argument2, IIntermediateTraceMathContext context)
    {
      InitErrorMessage(context.DeviceManager);
      // (Number, Fix)
      if (argument1 is ScalarArgument)
      {
        // uses the current device, which is the only sensible when only one device is connected
        String serial = context.DeviceManager?.GetSerialForActiveDevice();
        String channel = context.DeviceManager?.GetDefaultChannelIdentifierForActiveDevice(context.DisplayedView);
        // The flag passed here is true because validation has already required the second argument
        // to be 'fix' when the first is a scalar.
        return new AverageFromDevice(serial, channel, ArgumentValue.GetUIntValue(argument1), true, context.DeviceManager, context.DisplayedView);
      }

      //  (SERIAL, Number)
      if (argument1 is StringArgument serialString)
      {
        String serial = String.Empty;
        String channel = String.Empty;
        // Serial and channel start as empty strings and are filled from the string's contents by
        // TraceMathHelper, giving the SERIAL[:CH] form named in the help text.
        TraceMathHelper.ExtractSerialAndChannelIdentifier(serialString.Contents, ref serial, ref channel);
        return new AverageFromDevice(serial, channel, ArgumentValue.GetUIntValue(argument2), false, context.DeviceManager, context.DisplayedView);
      }
      // (Trace, Number)
      var average = new AverageOfTrace(ArgumentValue.GetUIntValue(argument2), false);
      average.SetInput(argument1);
      return average;
    }

    /// <summary>
    /// After validation the third argument is always 'fix', so both branches pass true. A string
    /// first argument is a serial; anything else is a trace.
    /// </summary>
    private IOperation GetOperation(ITraceMathInputArgument argument1, ITraceMathInputArgument argument2, ITraceMathInputArgument argument3, IIntermediateTraceMathContext context)
    {
      InitErrorMessage(context.DeviceManager);
      // (SERIAL, Number, Fix)
      if (argument1 is StringArgument serial)
      {
        string sn = string.Empty;
        string channel = string.Empty;
        TraceMathHelper.ExtractSerialAndChannelIdentifier(serial.Contents, ref sn, ref channel);
        return new AverageFromDevice(sn, channel, ArgumentValue.GetUIntValue(argument2), true, context.DeviceManager, context.DisplayedView);
      }
      // (Trace, Number, Fix)
      else
      {
        var average = new AverageOfTrace(ArgumentValue.GetUIntValue(argument2), true);
        average.SetInput(argument1);
        return average;
      }
    }

    /// <summary>
    /// InitErrorMessage runs before validation so that any exception thrown during validation
    /// carries the device-specific help text.
    /// </summary>
    public override IOperation GetOperation(IList<ITraceMathInputArgument> arguments, IIntermediateTraceMathContext context)
    {
      InitErrorMessage(context.DeviceManager);
      ValidateArguments(arguments, context.CalculationMode);
      // Dispatches to the private overloads by count. Counts other than one and two go to the
      // three-argument overload.
      if (1 == arguments.Count)
      {
        return GetOperation(arguments[0], context);
      }
      else if (2 == arguments.Count)
      {
        return GetOperation(arguments[0], arguments[1], context);
      }
      return GetOperation(arguments[0], arguments[1], arguments[2], context); 
    }

    /// <summary>
    /// A single argument must be the averaging count as a scalar; the active device is then
    /// averaged.
    /// </summary>
    private void ValidateArguments(ITraceMathInputArgument singleArgument)
    {
      if (singleArgument is ScalarArgument)
      {
        // Average(Number)
        return;
      }
      throw new TraceMathSetupException(ErrorMessage, this);
    }

    /// <summary>
    /// If the first argument is a scalar, the second must be 'fix'. Otherwise the second must be a
    /// scalar count, whether the first is a serial string or a trace. So ("SN", 5) and (T, 5) pass,
    /// but (5, 5) fails because the second is not 'fix'.
    /// </summary>
    private void ValidateArguments(ITraceMathInputArgument firstArgument, ITraceMathInputArgument secondArgument)
    {
      // Average(Number, Fix)
      if (firstArgument.GetType() == typeof(ScalarArgument))
      {
        if (!IsFix(secondArgument))
        {
          throw new TraceMathSetupException("Unrecognized second parameter to Average, if a third parameter exists then it must equal 'fix' to indicate stop averaging.");
        }
        return;
      }
      // Average(SERIAL, Number)
      if (secondArgument.GetType() == typeof(ScalarArgument))
      {
        return;
      }
      throw new TraceMathSetupException(ErrorMessage, this);
    }

    /// <summary>
    /// The third argument must be 'fix' and the second a scalar count. The first is not checked
    /// here, and GetOperation treats a string as a serial and anything else as a trace.
    /// </summary>
    private void ValidateArguments(ITraceMathInputArgument firstArgument, ITraceMathInputArgument secondArgument, ITraceMathInputArgument thirdArgument)
    {
      // Average(SERIAL, Number, Fix)
      if (!IsFix(thirdArgument))
      {
        throw new TraceMathSetupException("Unrecognized third parameter to Average, if a third parameter exists then it must equal 'fix' to indicate stop averaging.");
      }
      if (secondArgument.GetType() == typeof(ScalarArgument))
      {
        return;
      }
      throw new TraceMathSetupException(ErrorMessage, this);
    }

    public override void ValidateArguments(IList<ITraceMathInputArgument> arguments, MathCalculationType mode)
    {
      // Mode is checked before the arguments, so a one-shot calculation fails with this message
      // whatever the arguments are.
      if (mode != MathCalculationType.RealTime)
      {
        throw new TraceMathSetupException("Average is only allowed as an update option and cannot be calculated once.");
      }
      //3 cases
      // 1) Accumulate from device, indicated by a single argument
      if (NoArguments(arguments))
      {
        throw new TraceMathSetupException(ErrorMessage, this);
      }
      if (1 == arguments.Count)
      {
        ValidateArguments(arguments[0]);
      }
      // 2) Accumulate from device, indicated by two arguments
      else if (2 == arguments.Count)
      {
        ValidateArguments(arguments[0], arguments[1]);
      }
      // 3) Accumulate from device, indicated by three arguments
      else if (3 == arguments.Count)
      {
        ValidateArguments(arguments[0], arguments[1], arguments[2]);
      }
    }

    /// <summary>
    /// Matches 'fix' ignoring case under the invariant culture, so 'FIX' and 'Fix' also count; a
    /// non-string argument is never taken as the marker.
    /// </summary>
    private static bool IsFix(ITraceMathInputArgument argument)
    {
      if (argument is StringArgument fixArgument)
      {
        return fixArgument.Contents.Equals("fix", StringComparison.InvariantCultureIgnoreCase);
      }
      return false;
    }
  }

  /// <summary>
  /// Returns the minimum of the trace currently on display.
  /// </summary>
  sealed class IntermediateMinHold : IntermediateOperator
  {
    public override String Name => @"MinHold";

    public override IEnumerable<int> AllowedArgumentNum()
    {
      return new int[] { 0, 1};
    }

    public override IOperation GetOperation(IList<ITraceMathInputArgument> arguments, IIntermediateTraceMathContext context)
    {
      ValidateArguments(arguments, context.CalculationMode);
      // Zero arguments use the active device's serial, or an empty serial when there is no device
      // manager, with an empty channel and an empty third field.
      if (arguments == null || arguments.Count == 0)
      {
        return new MinimumFromDevice(context.DeviceManager?.GetSerialForActiveDevice() ?? "", string.Empty, string.Empty, context.DeviceManager, context.DisplayedView);
      }
      else if (arguments[0] is StringArgument stringArgument)
      {
        string serial = string.Empty;
        string channel = string.Empty;
        TraceMathHelper.ExtractSerialAndChannelIdentifier(stringArgument.Contents, ref serial, ref channel);
        return new MinimumFromDevice(serial, channel, string.Empty, context.DeviceManager, context.DisplayedView);
      }
      else
      {
        var op = new MinimumOfTraces();
        op.SetInput(arguments[0]);
        return op;
      }
    }

    public override void ValidateArguments(IList<ITraceMathInputArgument> arguments, MathCalculationType mode)
    {
      if (mode != MathCalculationType.RealTime)
      {
        throw new TraceMathSetupException(Name + " is only allowed as an update option and cannot be calculated once.");
      }
      // Null and empty lists are both accepted as the zero-argument form, returning before the
      // count is checked against one.
      if (arguments == null || arguments.Count == 0)
      {
        return;
      }
      VerifyArgumentCountMatches(1, arguments);
      // Only scalars are refused, so both a serial string and a trace pass.
      if (arguments[0].GetType() == typeof(ScalarArgument))
      {
        throw new TraceMathSetupException(InvalidArgument(arguments[0]) + ". There must be zero arguments, or one argument identifying a trace.", this);
      }
    }
  }

  /// <summary>
  /// Returns the maximum of the trace currently on display.
  /// </summary>
  sealed class IntermediateMaxHold : IntermediateOperator
  {
    public override String Name => @"MaxHold";

    public override IEnumerable<int> AllowedArgumentNum()
    {
      return new int[] { 0, 1 };
    }

    /// <summary>
    /// Mirrors MinHold with the maximum operations: no argument means the active device, a string
    /// means SERIAL[:CH], and anything else is a trace input.
    /// </summary>
    public override IOperation GetOperation(IList<ITraceMathInputArgument> arguments, IIntermediateTraceMathContext context)
    {
      ValidateArguments(arguments, context.CalculationMode);
      if (arguments == null || arguments.Count == 0)
      {
        return new MaximumFromDevice(context.DeviceManager?.GetSerialForActiveDevice() ?? "", string.Empty, string.Empty, context.DeviceManager, context.DisplayedView);
      }
      else if (arguments[0] is StringArgument stringArgument)
      {
        string serial = string.Empty;
        string channel = string.Empty;
        TraceMathHelper.ExtractSerialAndChannelIdentifier(stringArgument.Contents, ref serial, ref channel);
        return new MaximumFromDevice(serial, channel, string.Empty, context.DeviceManager, context.DisplayedView);
      }
      else
      {
        var op = new MaximumOfTraces();
        op.SetInput(arguments[0]);
        return op;
      }
    }

    public override void ValidateArguments(IList<ITraceMathInputArgument> arguments, MathCalculationType mode)
    {
      if (mode != MathCalculationType.RealTime)
      {
        throw new TraceMathSetupException(Name + " is only allowed as an update option and cannot be calculated once.");
      }
      if (arguments == null || arguments.Count == 0)
      {
        return;
      }
      VerifyArgumentCountMatches(1, arguments);
      // As in MinHold, only a scalar single argument is refused here.
      if (arguments[0].GetType() == typeof(ScalarArgument))
      {
        throw new TraceMathSetupException(InvalidArgument(arguments[0]) + ". There must be zero arguments, or one argument identifying a trace.", this);
      }
    }
  }

  /// <summary>
  /// Updates the device's stored memory trace
  /// </summary>
  sealed class IntermediateWrite : IntermediateOperator
  {
     public override String Name => @"Write";

    public override IEnumerable<int> AllowedArgumentNum()
    {
      return new int[] { 0, 1 };
    }

    public override IOperation GetOperation(IList<ITraceMathInputArgument> arguments, IIntermediateTraceMathContext context)
    {
      ValidateArguments(arguments, context.CalculationMode);
      if (arguments == null || arguments.Count == 0)
      {
        // Without arguments the active device's serial is used with an empty channel; a missing
        // device manager gives an empty serial.
        return new WriteFromDevice(context.DeviceManager?.GetSerialForActiveDevice() ?? "", string.Empty, context.DeviceManager, context.DisplayedView);
      }
      else if (arguments[0] is StringArgument stringArgument)
      {
        string serial = string.Empty;
        string channel = string.Empty;
        TraceMathHelper.ExtractSerialAndChannelIdentifier(stringArgument.Contents, ref serial, ref channel);
        return new WriteFromDevice(serial, channel, context.DeviceManager, context.DisplayedView);
      }
      else
      {
        return new WriteFromDevice();
      }
    }

    public override void ValidateArguments(IList<ITraceMathInputArgument> arguments, MathCalculationType mode)
    {
      if (mode != MathCalculationType.RealTime)
      {
        throw new TraceMathSetupException(Name + " is only allowed as an update option and cannot be calculated once.");
      }
      if (arguments == null || arguments.Count == 0)
      {
        return;
      }
      // Unlike MinHold and MaxHold, Write accepts only a single string argument holding the
      // serial, so a trace is refused.
      if (arguments.Count != 1)
      {
        throw new TraceMathSetupException(messageTooManyArgumentsToOperation + "'Write'. You can either enter no arguments, or give the serial number of the device to update from.", this);
      }
      if (!(arguments[0] is StringArgument))
      {
        throw new TraceMathSetupException(InvalidArgument(arguments[0]) + ". You can either enter no arguments, or give the serial number of the device to update from.", this);
      }
    }
  }

  /// <summary>
  /// Keeps the current spectrum on display.
  /// </summary>
  sealed class IntermediateFix : IntermediateOperator
  {
        public override String Name => @"Fixed";

        public override IEnumerable<int> AllowedArgumentNum()
        {
            return new int[] { 0 };
        }

        public override IOperation GetOperation(IList<ITraceMathInputArgument> arguments, IIntermediateTraceMathContext context)
        {
            ValidateArguments(arguments, context.CalculationMode);
            // no arguments so this function hasn't got any inputs
            return new Fix();
        }

        public override void ValidateArguments(IList<ITraceMathInputArgument> arguments, MathCalculationType mode)
        {
            if (mode != MathCalculationType.RealTime)
            {
                throw new TraceMathSetupException(Name + " is only allowed as an update option and cannot be calculated once.");
            }
            // Fixed takes no arguments at all and, like the other hold operations, runs only in
            // real-time mode.
            VerifyArgumentCountMatches(0, arguments);
        }
    }
    #endregion

    #region Wavelength processing operations

    sealed class IntermediateStitchTraces : InternalBinaryOperator
  {
    public override String Name => @"Stitch";

    public override void ValidateArguments(IList<ITraceMathInputArgument> arguments, MathCalculationType mode)
    {
      // The base validation runs first, before the two arguments are indexed, and then both must
      // be traces.
      base.ValidateArguments(arguments, mode);
      if ((! IsTraceArgument(arguments[0])) || (! IsTraceArgument(arguments[1])) )
      {
        throw new TraceMathSetupException(MessageOfBothArgumentsMustBeTraces(), this);
      }
    }

    protected override IBinaryOperator CreateOperator()
    {
      return new Stitch();
    }
  }

  sealed class IntermediateDifferenceInOPDTraces : InternalBinaryOperator
  {
    /// <summary>
    /// Set by ValidateArguments from the argument count and read by CreateOperator, so the
    /// operation built reflects the most recent validation. Two arguments give false; three give
    /// true.
    /// </summary>
    private bool isFFT = false;
    public override String Name => @"DifferenceInOPD";

    public override IEnumerable<int> AllowedArgumentNum()
    {
      return new int[] { 2, 3 };
    }

    private void ValidateArguments(ITraceMathInputArgument firstArgument, ITraceMathInputArgument secondArgument)
    {
      if ((!IsTraceArgument(firstArgument)) || (!IsTraceArgument(secondArgument)))
      {
        // error
        throw new TraceMathSetupException("Invalid arguments to the operation '" + Name + "'. The first two arguments must both be traces.", this);
      }
    }

    private void ValidateArguments(ITraceMathInputArgument firstArgument, ITraceMathInputArgument secondArgument, ITraceMathInputArgument thirdArgument)
    {
      // The 'FFT' marker is checked before the traces, so a wrong third argument is reported even
      // when the first two are also invalid.
      if (!IsFFT(thirdArgument))
      {
        throw new TraceMathSetupException("Unrecognized third parameter to DifferenceInOPD, if a third parameter exists then it must equal 'FFT' to indicate (raw) spectrum calculation.");
      }
      ValidateArguments(firstArgument, secondArgument);
    }

    public override void ValidateArguments(IList<ITraceMathInputArgument> arguments, MathCalculationType mode)
    {
      if (arguments.Count < 2)
      {
        throw new TraceMathSetupException("DifferenceInOPD called with too few arguments, DifferenceInOPD(Int_N, Int_M) and DifferenceInOPD(Int_N, Int_M, FFT) are accepted");
      }
      else if (arguments.Count == 2)
      {
        isFFT = false;
        ValidateArguments(arguments[0], arguments[1]);
      }
      else if (arguments.Count == 3)
      {
        ValidateArguments(arguments[0], arguments[1], arguments[2]);
        // The flag is set only after both checks pass; if validation throws, it keeps its previous
        // value.
        isFFT = true;
      }
      else
      {
        throw new TraceMathSetupException("DifferenceInOPD called with too many arguments, DifferenceInOPD(Int_N, Int_M) and DifferenceInOPD(Int_N, Int_M, FFT) are accepted");
      }
    }

    private static bool IsFFT(ITraceMathInputArgument argument)
    {
      if (argument is StringArgument fftArgument)
      {
        // The comparison ignores case under the invariant culture, so 'fft' and 'FFT' both select
        // the FFT form.
        return fftArgument.Contents.Equals("FFT", StringComparison.InvariantCultureIgnoreCase);
      }
      return false;
    }

    protected override IBinaryOperator CreateOperator()
    {
      return new DifferenceInOPD(this.isFFT);
    }
  }

  #endregion

  #region Statistics and math operations on traces

  /// <summary>
  /// Min, Max, Mean, Median and Stdev supply only a name and an operation, so their argument checks
  /// are entirely the unary base's.
  /// </summary>
  sealed class IntermediateMinValue : InternalUnaryOperator
  {
    public override String Name => @"Min";

    protected override IOperation CreateOperator()
    {
        return new MinValue();
    }
  }

  sealed class IntermediateMaxValue : InternalUnaryOperator
  {
    public override String Name => @"Max";

    protected override IOperation CreateOperator()
    {
      return new MaxValue();
    }
  }

  sealed class IntermediateMeanValue : InternalUnaryOperator
  {
    public override String Name => @"Mean";

    protected override IOperation CreateOperator()
    {
      return new MeanValue();
    }
  }

  sealed class IntermediateMedian : InternalUnaryOperator
  {
    public override String Name => @"Median";

    protected override IOperation CreateOperator()
    {
      return new MedianValue();
    }
  }
  sealed class IntermediateStdev : InternalUnaryOperator
  {
    public override String Name => @"Stdev";

    protected override IOperation CreateOperator()
    {
      return new StandardDeviation();
    }
  }

  sealed class IntermediateSum : InternalUnaryOperator
  {
    public override String Name => @"Sum";

    protected override IOperation CreateOperator()
    {
      return new SumOfValues();
    }

    public override void ValidateArguments(IList<ITraceMathInputArgument> arguments, MathCalculationType mode)
    {
      // The base validation runs first; a scalar is then refused, because summing needs a trace of
      // values.
      base.ValidateArguments(arguments, mode);
      if (arguments[0].GetType() == typeof(ScalarArgument))
      {
        throw new TraceMathSetupException(InvalidArgument(arguments[0]) + ". The first argument must be a trace to sum up all the values of.", this);
      }
    }
  }

  sealed class IntermediateLength : InternalUnaryOperator
  {
    public override String Name => @"Length";

    protected override IOperation CreateOperator()
    {
      return new LengthOfTrace();
    }

    public override void ValidateArguments(IList<ITraceMathInputArgument> arguments, MathCalculationType mode)
    {
      // Like Sum, the base checks come first and a scalar input is then refused.
      base.ValidateArguments(arguments, mode);
      if (arguments[0].GetType()  == typeof(ScalarArgument))
      {
        throw new TraceMathSetupException(InvalidArgument(arguments[0]) + ". The first argument must be a trace to calculate the length of.", this);
      }
    }
  }

  sealed class IntermediateCutTrace : IntermediateOperator
  {
    public override String Name => @"Cut";

    public override IEnumerable<int> AllowedArgumentNum()
    {
      return new[] { 3 };
    }

    public override IOperation GetOperation(IList<ITraceMathInputArgument> arguments, IIntermediateTraceMathContext context)
    {
      ValidateArguments(arguments, context.CalculationMode);
      // The operator knows it must be 3 arguments.
      var startWavelength = (PhysicalValue)arguments[1].GetValue();
      var endWavelength = (PhysicalValue)arguments[2].GetValue();

      // Stays 0.0 unless a bound argument carries data. The second argument's
      // ExcitationWavelengthRaman takes priority over the third's, so Cut(T, a, b) with data on
      // both bounds uses the value from a.
      double calculatedROCC = 0.0;

      if (arguments[1] is OperationArgument && arguments[1].GetData() != null)
      {
        calculatedROCC = arguments[1].GetData().ExcitationWavelengthRaman;
      }
      else if (arguments[2] is OperationArgument && arguments[2].GetData() != null)
      {
        calculatedROCC = arguments[2].GetData().ExcitationWavelengthRaman;
      }

      var op = new CutTrace(new XAxisRange(startWavelength, endWavelength, calculatedROCC));
      op.SetInput(arguments[0]);
      return op;
    }

    public override void ValidateArguments(IList<ITraceMathInputArgument> arguments, MathCalculationType mode)
    {
      // The null and count tests come first and short-circuit, so indexing happens only on a
      // three-element list. The trace must not be a scalar, and both bounds must be exactly
      // ScalarArgument.
      if (arguments == null || arguments.Count != 3 ||
        (arguments[0].GetType() == typeof(ScalarArgument) || arguments[1].GetType() != typeof(ScalarArgument) || arguments[2].GetType() != typeof(ScalarArgument))
         )
      { 
        throw new TraceMathSetupException(@"Invalid arguments to the operation '" + Name + "'. There must be three arguments, the first is the trace to cut, the second is the lower x-axis value to cut the trace to, the third is the upper x-axis value to cut the trace to.");
      }
    }
  }

  sealed class IntermediateValueOfTrace : InternalBinaryOperator
  {
    public override String Name => @"ValueOf";

    public override void ValidateArguments(IList<ITraceMathInputArgument> arguments, MathCalculationType mode)
    {
      base.ValidateArguments(arguments, mode);
      // The first argument must be neither a scalar nor a string, which leaves a trace; the second
      // must be exactly a scalar x-axis position.
      if (arguments[0].GetType() == typeof(ScalarArgument) || arguments[0].GetType() == typeof(StringArgument))
      {
        throw new TraceMathSetupException(InvalidArgument(arguments[0]) + ". The first argument must be a trace (to get the value of) and the second must be an x-axis position where to get the value.", this);
      }
      if (arguments[1].GetType() != typeof(ScalarArgument))
      {
        throw new TraceMathSetupException(InvalidArgument(arguments[1]) + ". The first argument must be a trace (to get the value of) and the second must be an x-axis position where to get the value.", this);
      }
    }

    public override IOperation GetOperation(IList<ITraceMathInputArgument> arguments, IIntermediateTraceMathContext context)
    {
      // GetOperation is overridden to build ValueOfTrace directly from the position, with the
      // trace as its only input.
      ValidateArguments(arguments, context.CalculationMode);
      // The operator knows it must be 2 arguments.
      var position = (PhysicalValue)arguments[1].GetValue();
      var op = new ValueOfTrace(position);
      op.SetInput(arguments[0]);
      return op;
    }

    protected override IBinaryOperator CreateOperator()
    {
      return null;
    }
  }

  #endregion

  #region Trigonometric operations

  /// <summary>
  /// Sin, Cos and Tan follow the plain unary pattern, each supplying only its name and the
  /// operation object.
  /// </summary>
  sealed class IntermediateSin : InternalUnaryOperator
  {
    public override String Name => @"Sin";

    protected override IOperation CreateOperator()
    {
      return new Sin();
    }
  }

  sealed class IntermediateCos : InternalUnaryOperator
  {
    public override String Name => @"Cos";

    protected override IOperation CreateOperator()
    {
      return new Cos();
    }
  }

  sealed class IntermediateTan : InternalUnaryOperator
  {
    public override String Name => @"Tan";

    protected override IOperation CreateOperator()
    {
      return new Tan();
    }
  }
  #endregion

  #region Abs operations

  /// <summary>
  /// Abs also follows the unary pattern, so its argument checks are those of InternalUnaryOperator.
  /// </summary>
  sealed class IntermediateAbs : InternalUnaryOperator
  {
    public override String Name => @"Abs";

    protected override IOperation CreateOperator()
    {
      return new Abs();
    }
  }
  #endregion
}
