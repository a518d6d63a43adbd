/*
 * Rebuilds trace operations and their arguments from legacy XML. CreateOption reads the Type
 * element, normalises its name, and creates the matching operation from a fixed name-to-type
 * table, falling back to Fix for unknown names. It then hands the operation the whole element as
 * its configuration. CreateArgument chooses among a trace index, a nested option (which calls back
 * into CreateOption) and a physical value.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using RalleLin.TraceMath;

namespace RalleLin.Data
{
	public class LegacyTraceOptionFactory
	{
		/// <summary>
		/// The option receives the entire configuration element, not just its Type child, so it can
		/// read any further settings itself.
		/// </summary>
		public IOperation CreateOption( XElement configuration )
		{
			if( configuration == null )
				throw new ArgumentNullException( "configuration", "Null configuration passed to TraceRealTimeUpdateOption.Create." );

			XElement typeElement = configuration.Element( "Type" );
			if( typeElement == null )
				throw new ArgumentException( "XML configuration given to TraceRealTimeUpdateOption.Create does not represent a valid TraceRealTimeUpdateOption. " );

			IOperation option = GetOptionOfType( typeElement.Value );
			// GetOptionOfType falls back to Fix for unknown names. Null can only come back here
			// when a mapped type does not implement IOperation.
			if( option == null )
				throw new ArgumentException( "XML configuration given to TraceRealTimeUpdateOption.Create does not represent a valid TraceRealTimeUpdateOption. " );

			option.Configuration = configuration;
			return option;
		}

        /// <summary>
        /// Checks the child elements in a fixed order, Index, then UpdateOption, then Value, and
        /// the first one present wins. An element with none of them throws and includes its XML in
        /// the message.
        /// </summary>
        public ITraceMathInputArgument CreateArgument(XElement configuration)
        {
			if( configuration == null )
				throw new ArgumentNullException("configuration", "Argument to update option was null. ");

			XElement trace = configuration.Element( "Index" );
			// The index is parsed as an unsigned integer, so negative or non-numeric text throws.
			// The view is always Spectrum.
			if(trace != null) return new IndexArgument( UInt32.Parse( trace.Value ), DisplayView.Spectrum );
			
			XElement option = configuration.Element( "UpdateOption" );
            if (option != null) return new OperationArgument(this.CreateOption(option));
			
			XElement opPhysicalvalue = configuration.Element( "Value" );
			if( opPhysicalvalue != null )
			{
				PhysicalValue value = PhysicalValue.Parse( opPhysicalvalue.Value );
				// A unitless value becomes a plain numeric scalar. A value with a unit keeps it,
				// so later maths can convert units.
				if(value.unit == Unit.noUnit)
                {
                    return new ScalarArgument(value.value);
                }
                else 
                {
                    return new ScalarArgument(value);
				}
			}
			
			throw new Exception("Failed to create an argument option from the configuration: " + configuration.ToString());
		}

        // returns the fix operation if it does not know the type
        private IOperation GetOptionOfType(string typeString)
        {
            // Strip the namespaces and subclass tags if they exist.
            typeString = typeString.Replace("FTSTraceUpdate.", string.Empty);
            // Example: "FTSTraceUpdate.TraceUpdate_Scalar_Multiplication" becomes
            // "TraceUpdate_Multiplication" after these steps and maps to Multiplication.
            typeString = typeString.Replace("FTSCommon.TraceUpdate.", string.Empty);

            // Rename the scalar equivalents of each option to be the same name as the option
            typeString = typeString.Replace("_Scalar_", "_");

            // The table is rebuilt on every call and searched with an exact, case-sensitive
            // comparison.
            Dictionary<string, Type> map = BuildUpdateDictionary();

            foreach (KeyValuePair<string, Type> pair in map)
            {
                if (!typeString.Equals(pair.Key)) continue;
                // A new instance is created for each request, so options never share state.
                return Activator.CreateInstance(pair.Value) as IOperation;
            }

            return new TraceMath.Fix();
        }

        private Dictionary<string, Type> BuildUpdateDictionary()
        {
			return new Dictionary<string, Type>()
			{
				{ "TraceUpdate_Write", typeof( WriteFromDevice ) },
				{ "TraceUpdate_Average", typeof( AverageFromDevice ) },
				{ "TraceUpdate_Min", typeof( MinimumFromDevice ) },
				{ "TraceUpdate_Max", typeof( MaximumFromDevice ) },
				{ "TraceUpdate_Fix", typeof( Fix ) },
				{ "TraceUpdate_Negate", typeof( Negate ) },
				{ "TraceUpdate_Multiplication", typeof( Multiplication ) },
				{ "TraceUpdate_Division", typeof( Division ) },
				{ "TraceUpdate_Addition", typeof( Addition ) },
				{ "TraceUpdate_Subtraction", typeof( Subtraction ) },
				{ "TraceUpdate_PowerOf", typeof( PowerOf ) },
				{ "TraceUpdate_Derivative", typeof( Derivative ) },
				{ "TraceUpdate_Derivative_SavitskyGolay", typeof( SavitskyGolayDerivative ) },
				{ "TraceUpdate_Derivative_FiniteDifference", typeof( FiniteDifferenceDerivative ) },
				{ "TraceUpdate_Transmission", typeof( Transmission ) },
				{ "TraceUpdate_Absorbance", typeof( Absorbance ) },
				{ "TraceUpdate_MinValue", typeof( MinValue ) },
				{ "TraceUpdate_MaxValue", typeof( MaxValue ) },
				{ "TraceUpdate_MeanValue", typeof( MeanValue ) },
				{ "TraceUpdate_MedianValue", typeof( MedianValue ) },
				{ "TraceUpdate_Stdev", typeof( StandardDeviation ) },
				{ "TraceUpdate_SumOfValues", typeof( SumOfValues ) },
				{ "TraceUpdate_LengthOfTrace", typeof( LengthOfTrace ) },
				{ "TraceUpdate_Stitch", typeof( Stitch ) },
				{ "TraceUpdate_DifferenceInOPD", typeof( DifferenceInOPD ) },
				{ "TraceUpdate_Copy", typeof( Copy ) },
				{ "TraceUpdate_Envelope", typeof(EnvelopeFromDevice) },
				{ "TraceUpdate_Log", typeof( LogX ) },
				{ "TraceUpdate_Sqrt", typeof( SquareRoot ) },
				{ "TraceUpdate_Exp", typeof( Exp ) }
			};
        }
	}
}
