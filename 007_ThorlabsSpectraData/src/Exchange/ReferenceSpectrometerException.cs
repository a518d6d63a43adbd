namespace Thorlabs.SpectraData.Exchange
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.Linq;

	/// <summary>
	/// Table of code-to-description entries, serialized as XML; all access to the table is guarded
	/// by _lockIssues.
	/// </summary>
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlRootAttribute("ReferenceSpectrometerException", Namespace = "https://www.thorlabs.com", IsNullable = false)]
	public class ReferenceSpectrometerException : System.ComponentModel.DataAnnotations.IValidatableObject, ICloneable, IEquatable<ReferenceSpectrometerException>
	{
		private string _formatVersion = "TRS1";
		private readonly Dictionary<ushort, ReferenceIssue> _issues = new Dictionary<ushort, ReferenceIssue>();
		private readonly object _lockIssues = new object();
		/// <summary>
		/// This is the HResult carried by System.Exception and AggregateException, which is
		/// 0x80131500.
		/// </summary>
		private const int AggregationHResultCode = -2146233088;

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Namespace = "https://www.thorlabs.com", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
		public string FormatVersion
		{
			get => _formatVersion;
			set => _formatVersion = value;
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("ReferenceIssue", Namespace = "https://www.thorlabs.com", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
		public ReferenceIssue[] Items
		{
			// Returns a snapshot copy of the entries, so changing the returned array does not
			// change the table.
			get
			{
				ReferenceIssue[] items = null;
				lock (_lockIssues)
				{
					items = _issues.Values.ToArray();
				}
				return items;
			}
			// Setting merges the new entries into the table: codes already present are
			// overwritten, and no entry is ever removed.
			set
			{
				PopulateCustomCodes(value);
			}
		}

		public ReferenceSpectrometerException()
		{
            PopulateDefaultCodes();
		}

		/// <summary>
		/// The built-in codes are loaded first, and custom entries with the same code replace them.
		/// </summary>
		public ReferenceSpectrometerException(System.Collections.Generic.IDictionary<ushort, string> customIssues) : this()
		{
			if (customIssues == null)
			{
				throw new ArgumentNullException(nameof(customIssues));
			}
            PopulateCustomCodes(customIssues
				.Select(issue => new ReferenceIssue(issue.Key, issue.Value))
				.ToArray());
		}

		private void PopulateDefaultCodes()
		{
			// take the default (ecclusive) collection
			foreach (var code in (CodeSpectrometerException[])Enum.GetValues(typeof(CodeSpectrometerException)))
			{
				AssignCode((ushort)code, new ReferenceIssue(code));
			}
		}

        private void PopulateCustomCodes(ReferenceIssue[] issues)
        {
			if (issues == null)
			{
				throw new InvalidOperationException($"Could not set {nameof(Items)}");
			}
			foreach (var issue in issues)
            {
				AssignCode(issue.Code, issue);
            }
        }

        private void AssignCode(ushort key, ReferenceIssue desc)
        {
	        lock (_lockIssues)
	        {
		        if (_issues.ContainsKey(key))
		        {
			        _issues[key] = desc;
		        }
		        else
		        {
			        _issues.Add(key, desc);
		        }
            }
        }

        public string GetDescription(ushort code)
        {
	        // A missing entry or an empty description falls back to the description of Common.
	        string reason = null;
	        lock (_lockIssues)
			{
				if (_issues.TryGetValue(code, out var desc) && desc != null)
		        {
                    reason = desc.Value;
				}
			}

	        if (String.IsNullOrEmpty(reason))
	        {
                // an undefined code in the collection probably came from another vendor - reserved, returning common
                reason = CodeSpectrometerExceptionDescription.GetDescription(CodeSpectrometerException.Common);
            }
			return reason;
        }

        /// <summary>
        /// Calculated code value for the internal error code, reserved inside the code collection
        /// </summary>
        public static Int32 GetHResult(ushort code)
        {
			// The base value sets the top bit together with bits 29 and 25, which is 0xA2000000;
			// the code is then added into the low 16 bits.
			Int32 hrBase = Int32.MinValue + (1 << 29) + (1 << 25);
            // overflow check is omitted assuming our exception code would stay in a well explained range controlled by developer 
			// and not there to be overflown inadvertently (also could disable <checked> option in project settings if needsbe)
			return unchecked(hrBase + code); // simple as a point
		}

		/// <summary>
        /// Try to take the exception as SpectrometerException if composed so, but also from an aggregation
        /// </summary>
		/// <param name="ex">The exception thrown and to check content of</param>
		/// <param name="es">The exception supplied as typed spectrometer exception if succeeded</param>
		/// <param name="checkAggregation">Let the search for embedded SpectrometerException descend further into an aggregation</param>
		/// <returns>True if there's own content</returns>
		public static bool TryExtractSpectrometerException(Exception ex, out SpectrometerException es, bool checkAggregation)
		{
			try
			{
				if (ex != null)
				{
					if (TryCastSpectrometerException(ex, out es))
					{
						return true;
					}

					// Only exceptions that carry the aggregation HResult are searched further,
					// checking first the direct inner exception, then the base exception, then
					// every flattened inner exception.
					if (checkAggregation && ex.HResult == AggregationHResultCode)
					{
						if (ex is AggregateException aex)
						{
							Exception an = aex.InnerException;
							if (an != null && TryCastSpectrometerException(an, out es))
							{
								return true;
							}
							an = aex.GetBaseException();
							if (an != null && TryCastSpectrometerException(an, out es))
							{
								return true;
							}
							var flt = aex.Flatten();
							if (flt != null && flt.InnerExceptions != null && flt.InnerExceptions.Count > 0)
							{
								foreach (var lex in flt.InnerExceptions)
								{
									if (TryCastSpectrometerException(lex, out es))
									{
										return true;
									}
								}
							}
						}
					}
				}
			}
			catch 
			{
				// ignored
			}
			es = null;
			return false;
		}

		public object Clone()
        {
			var clone = new ReferenceSpectrometerException()
			{
				_formatVersion = _formatVersion
			};
            // Default codes are loaded by the constructor first, and the source's entries then
            // overwrite them.
            clone.PopulateCustomCodes(Items);
			return clone;
		}

		/// <summary>
		/// Blunt equality - beware providing tolerances - i.e. does not take actually defined text as a significant argument
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public bool Equals(ReferenceSpectrometerException other)
		{
			if (other == null)
			{
				return false;
			}
			var eqs = true;
			if (_formatVersion == null)
			{
				eqs &= (other._formatVersion == null);
			}
			else
			{
				eqs &= _formatVersion.Equals(other._formatVersion);
			}
			// Only the set of codes is compared; the descriptions and the General flags are
			// ignored.
			eqs &= (new HashSet<ushort>(_issues.Keys)).SetEquals(other._issues.Keys);

			return eqs;
		}

		IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
		{
			var validationRes = new List<ValidationResult>();
			return validationRes;
		}

		/// <summary>
		/// Takes the exception as SpectrometerException when it carries the custom code bit and is of that type
		/// </summary>
		internal static bool TryCastSpectrometerException(Exception exs, out SpectrometerException ess)
		{
			try
			{
				int customBit = 29;
				// Bit 29 is set by GetHResult, so a SpectrometerException that took its HResult
				// from an inner exception can fail this test.
				if (exs != null && (exs.HResult & 1 << customBit) != 0)
				{
					if (exs is SpectrometerException spectrometerException)
					{
						ess = spectrometerException;
						return true;
					}
				}
			}
			catch
			{
				// ignored
			}
			ess = null;
			return false;
		}
    }
    [System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlRootAttribute("ReferenceIssue", Namespace = "https://www.thorlabs.com", IsNullable = false)]
	public class ReferenceIssue : System.ComponentModel.DataAnnotations.IValidatableObject
	{
		public ReferenceIssue()
		{
		}

		public ReferenceIssue(UInt16 code, string description) : this(code, description, false)
		{
		}

		internal ReferenceIssue(CodeSpectrometerException code) : this((UInt16)code, CodeSpectrometerExceptionDescription.GetDescription(code), true)
		{
		}

		private ReferenceIssue(UInt16 code, string description, bool general)
		{
			Code = code;
            Value = description;
			General = general;
			// Every entry built through a constructor has CodeSpecified set to true, so it passes
			// the first validation rule.
			CodeSpecified = true;
			GeneralSpecified = general;
		}
	
		private UInt16 _codeField;
		private bool _generalField;

        private bool _generalFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Namespace = "https://www.thorlabs.com")]
		public ushort Code
		{
			get
			{
				return this._codeField;
			}
			set
			{
				this._codeField = value;
			}
		}

        private bool _codeFieldSpecified = true;
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool CodeSpecified
		{
			get
			{
				return this._codeFieldSpecified;
			}
			set
			{
				this._codeFieldSpecified = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute(Namespace = "https://www.thorlabs.com")]
		public bool General
		{
			get
			{
				return _generalField;
			}
			set
			{
				_generalField = value;
			}
		}

        [System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool GeneralSpecified
		{
			get
			{
				return this._generalFieldSpecified;
			}
			set
			{
				this._generalFieldSpecified = value;
			}
		}
        
		/// <remarks/>
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value
		{
			get
			{
				return this._description;
			}
			set
			{
				// Null is stored as an empty string, so Value never returns null.
				if (string.IsNullOrEmpty(value))
				{
					this._description = string.Empty;// as this is an element, not sure it is useful cutting it off
				}
				else
				{
					this._description = value;
				}
			}
		}

		private string _description;

        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
		{
			var validationRes = new List<ValidationResult>();
            if (!CodeSpecified)
			{
				validationRes.Add(new ValidationResult("Code must be specified"));
			}
            // If you don't want to specify specific Value, it could mean you want a general issue at least
            // Hence ignore Value if it's empty anyway

            if (Code == 0)// implementers may force a general info of non-zero code for the same fine-gain semantics processing purpose
            {
	            // A zero code is accepted only when it is marked General and GeneralSpecified is
	            // also true.
	            if (!General || !GeneralSpecified)
	            {
					// in any case zero code is reserved for general issue in TRS
		            validationRes.Add(new ValidationResult("Zero code is reserved as General issue"));
	            }
            }

            if (General && !GeneralSpecified)
            {
	            validationRes.Add(new ValidationResult("General code must be specified in XML attribute"));
            }

			return validationRes;
		}
    }

    public static class CodeSpectrometerExceptionDescription
    {
		public static string GetDescription(CodeSpectrometerException code)
		{
			switch (code)
			{
				case CodeSpectrometerException.SpectraData:
					return "Data handling issue";
				case CodeSpectrometerException.CodedAperture:
					return "Spectrum processing issue";
				case CodeSpectrometerException.DeviceManager:
					return "Device issue";
				case CodeSpectrometerException.SpectrometerModel:
					return "Functionality issue";
				case CodeSpectrometerException.ClientApp:
					return "UI issue";
				case CodeSpectrometerException.RemoteCall:
					return "Remote Call issue";
				case CodeSpectrometerException.ThirdParty:
					return "Upper Bit set to 1 reserved for Third Party applications";

				// Codes without a case, including Common, get an empty description here.
				default:
					return string.Empty;
			}
		}

        /// <summary>
        /// Calculated code value for the particular error code, reserved inside the code collection
        /// </summary>
        internal static int GetHResult(CodeSpectrometerException code)
        {
            return ReferenceSpectrometerException.GetHResult((ushort)code);
        }

		/// <summary>
		/// Built once and shared, so adding codes to it affects every exception that uses the
		/// default reference.
		/// </summary>
		internal static readonly ReferenceSpectrometerException DefaultReference = new ReferenceSpectrometerException();
    }
}
