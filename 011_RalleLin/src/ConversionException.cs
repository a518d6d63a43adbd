using RalleLin;
using RalleLin.MathFunctions;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace RalleLin
{
	/// <summary>
	///		Exception raised whenever a conversion from one unit to another is attempted without a valid conversion procedure.
	/// </summary>
	[Serializable]
	public class ConversionException : Exception
	{
		#region Constructors
		/// <summary>
		///		Instantiates a new instance of the <see cref="ConversionException"/> class.
		/// </summary>
		/// <param name="newUnit">the destination unit (which could not be converted to).</param>
		/// <param name="previousUnit">the starting unit.</param>
		public ConversionException(Unit newUnit, Unit previousUnit) :
			base(string.Format("Failed to convert to '{0:S}', previous unit was: '{1:S}'. ", newUnit.Description(), previousUnit.Description()))
		{
			// Descriptions are read in the base call, so null units throw NullReferenceException
			// before this line.
			NewUnit = newUnit;
		}
		/// <summary>
		///		Instantiates an instance of the exception for a problem with converting a given spectrum
		/// </summary>
		/// <param name="newUnit">the destination unit (which could not be converted to).</param>
		/// <param name="spectrumToConvert">the spectrum that could not be converted.</param>
		public ConversionException(Unit newUnit, SelteTia.SpectrumStruct spectrumToConvert) :
			base(string.Format("Failed to convert spectrum to '{0:S}', previous unit was: x:'{1:S}', y:'{2:S}'. ", newUnit.Description(), Unit.Create(spectrumToConvert.XAxisUnit).Description(), Unit.Create(spectrumToConvert.YAxisUnit).Description()))
		{
			NewUnit = newUnit;
		}
		/// <summary>
		///		Instantiates an instance of the exception for a problem with converting a given spectrum
		/// </summary>
		/// <param name="newUnit">the destination unit (which could not be converted to).</param>
		/// <param name="spectrumToConvert">the spectrum that could not be converted.</param>
		public ConversionException(Unit newUnit, ISpectrum spectrumToConvert) :
			base(string.Format("Failed to convert spectrum to '{0:S}', previous unit was: x:'{1:S}', y:'{2:S}'. ", newUnit.Description(), spectrumToConvert.xAxisUnit.Description(), spectrumToConvert.yAxisUnit.Description()))
		{
			NewUnit = newUnit;
		}
		/// <summary>
		///		Instantiates an instance of the exception for a problem with converting a given function
		/// </summary>
		/// <param name="newUnit">the destination unit (which could not be converted to).</param>
		/// <param name="function">the function that could not be converted.</param>
		public ConversionException(Unit newUnit, IFunction function) :
			base(string.Format("Failed to convert function to '{0:S}', previous unit was: x:'{1:S}', y:'{2:S}'. ", newUnit.Description(), function.InputUnit.Description(), function.OutputUnit.Description()))
		{
			NewUnit = newUnit;
		}
		/// <summary>
		///		Instantiates an instance of the exception for the given string and inner exception.
		/// </summary>
		/// <param name="message">a string description to pass along to the base class.</param>
		/// <param name="innerException">the exception on which this exception is based.</param>
		public ConversionException(string message, Exception innerException) : base(message, innerException)
		{
			// No target unit is known for message-only exceptions, so UnknownUnit is used.
			NewUnit = new UnknownUnit();
		}
		/// <summary>
		///		Instantiates a new instance of the exception based on the serialization info and context.
		/// </summary>
		/// <param name="info">the serialization info from which the instance will be created.</param>
		/// <param name="context">additional context for the deserialization session, if any.</param>
		protected ConversionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Reads back the integer written by GetObjectData and casts it to a Unit.
			NewUnit = (Unit)(int)info.GetValue("NewUnit", typeof(int));
		}
		#endregion

		/// <summary>
		/// Stores NewUnit as an int so it survives serialization; must match the key read by the
		/// serialization constructor.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("NewUnit", NewUnit.ToInt(), typeof(int));
			base.GetObjectData(info, context);
		}
		#region Properties

		/// <summary>
		///		Gets the new unit that the conversion was supposed to take place to.
		/// </summary>
		public Unit NewUnit
		{
			get;
			private set;
		}
		#endregion
	}
}
