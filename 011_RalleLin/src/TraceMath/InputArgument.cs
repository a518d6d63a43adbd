using System.Linq;

using RalleLin.Data;

namespace RalleLin.TraceMath
{
	/// <summary>
	/// This is a top-level class that implements the functionality of an argument to a math expression.
	/// 
	/// There are a few relevant sub-classes, which implement the behavior of arguments
	/// that are computed internaly by the expression, like a comparison or the conversion to
	/// power spectral density domain, and the arguments that describe the actual input traces.
	/// </summary>
	/// <seealso cref="ITraceMathExpression">Which composites arguments but the details are not relevant for usage.</seealso>
	public abstract class InputArgument : ITraceMathInputArgument, IRealTimeOption
	{
		/// <summary>
		/// Any argument returns a trace data when evaluated, which can then serve as operand for another operation.
		/// </summary>
		/// <returns></returns>
		public abstract ITraceData GetData();

		/// <summary>
		/// Returns the trace this argument is bound to.
		/// </summary>
		public abstract ITrace GetTrace();

		/// <summary>
		/// This is primarily used so an argument can know its parent in an expression.
		/// </summary>
		public ITraceMathSettings Settings { get; set; }

		/// <summary>
		/// Loads the configuration of the argument from an xml element.
		/// It always has to be called after the constructor inside whatever enviroment calls it, so its a set only property.
		/// </summary>
		public System.Xml.Linq.XElement Configuration { set { } }

		/// <summary>
		/// Returns an opaque value, whose type depends on what kind of settings the argument contains. This is used
		/// in generical parts of the code which evaluate expressions, but are not dependent on the exact details of any
		/// function.
		/// This returns a reference to the settings owned by the class so it can be updated.
		/// </summary>
		/// <returns></returns>
		public abstract object GetValue();

		/// <summary>
		/// The type flags below all default to false; each derived class sets only the flags that
		/// describe its data.
		/// </summary>
		public virtual bool IsEmpty { get { return false; } }

		public virtual bool IsFunction { get { return false; } }

		public virtual bool IsSpectrum { get { return false; } }

		public virtual bool IsInterferogram { get { return false; } }

		public virtual bool IsRawInterferogram { get { return false; } }

		public virtual bool IsRawSpectrum { get { return false; } }

		public virtual bool IsScalar { get { return false; } }

		/// <summary>
		/// When true, arguments read the displayed spectrum instead of the stored data.
		/// </summary>
		public virtual bool UseDisplayedData { get; set; }

		/// <summary>
		/// Freezes the current value of the argument, discarding any dependence it might have had on linked traces, etc.
		/// </summary>
		public abstract void ClearTemporaries();

		public abstract XAxisRange XRange { get; }

		/// <summary>
		/// Returns a reasonable text representation of the expression rooted at the current argument.
		/// </summary>
		/// <returns></returns>
		public virtual string ParsableString()
		{
			return CompactDescription();
		}

		/// <summary>
		/// Gives a text representation of what the expression rooted at the current argument is doing.
		/// </summary>
		/// <returns></returns>
		public virtual string FullDescription()
		{
			return CompactDescription();
		}

        /// <summary>
        /// Whether the operation needs an additional argument.
        /// </summary>
        /// <returns></returns>
        public virtual bool NeedsArgument()
        {
            return false;
        }

		/// <summary>
		/// Returns a short description of the expression, rooted at the current argument.
		/// </summary>
		/// <returns></returns>
		public abstract string CompactDescription();

		/// <summary>
		/// By default the order of evaluation within statements which operate on multiple trace data is left to right.
		/// Derived classes may override this default by returning a different value.
		/// </summary>
		/// <returns></returns>
		public virtual int Precedence()
		{
			return 1;
		}

		/// <summary>
		/// Called with a null serial and channel 0, which each subclass interprets as a query
		/// without a specific device.
		/// </summary>
		public virtual bool IsDirectlyUpdated()
		{
			return IsDirectlyUpdated(null, 0);
		}

		public abstract bool IsDirectlyUpdated(string serial, ushort channelIndex);

		public abstract void OnUpdatedTrace();

		/// <summary>
		/// Called when a trace is removed, so arguments can update any trace indices they refer to.
		/// </summary>
		public abstract void OnRemovedTraceIndex(uint indexToRemove);

		public abstract bool DependsOn(uint traceIndex);

		/// <summary>
		/// The table maps old trace indices to new ones after traces are reordered.
		/// </summary>
		public abstract void RearrangeTraceIndices(uint[] lookUpTableOfIndexes);
	}
}
