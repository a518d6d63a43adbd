using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Xml.Serialization;
using Thorlabs.SpectraData;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset.Sweep
{
	[Serializable()]
	[Description(@"Averaging of sweeped data in Software")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType = false, Namespace = @"https://thorlabs.com")]
	[GeneratedCode("XmlSchemaClassGenerator", "2.1.1162.0")]
	public class SweepAveraging : IValidatableObject, ICloneable, IEquatable<SweepAveraging>
	{
		[XmlIgnore]
		private TypeFilter _timeDomainFilter;
		[XmlIgnore]
		private Int32 _amountToAverage = 1;
		public SweepAveraging()
		{
		}
		public SweepAveraging(TypeFilter filter, int amount)
		{
			TimeDomainFilter = filter;
			AmountToAverage = amount;
		}
		[Description("Type of Filter in Time Domain applied to sequence of sweeped data from Spectrometer")]
		[RequiredAttribute(AllowEmptyStrings = true)]
		[XmlElement("TimeDomainFilter")]
		public TypeFilter TimeDomainFilter
		{
			get => _timeDomainFilter;
			set => _timeDomainFilter = value;
		}
		[Description("Amount of Snapshot Spectra to be averaged in Time Domain using Filter on select")]
		[RequiredAttribute(AllowEmptyStrings = true)]
		[XmlElement("AmountToAverage")]
		public Int32 AmountToAverage
		{
			get => _amountToAverage;
			set => _amountToAverage = value;
		}
		public override string ToString()
		{
			return String.Format("{0} in amount of {1} Spectra Frames", TimeDomainFilter, AmountToAverage);
		}
		public Object Clone()
		{
			var result = new SweepAveraging();
			result.CloneFrom(this);
			return result;
		}
		public void CloneFrom(SweepAveraging other)
		{
			if (other == null) throw new ArgumentNullException(nameof(other));
			TimeDomainFilter = other.TimeDomainFilter;
			AmountToAverage = other.AmountToAverage;
		}
		public Boolean Equals(SweepAveraging other)
		{
			if (other == null) return false;
			return (true
				& (TimeDomainFilter == other.TimeDomainFilter)
				& (AmountToAverage == other.AmountToAverage)
);
		}
		IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
		{
			var results = new List<ValidationResult>();
			if (AmountToAverage < 1)
			{
				results.Add(new ValidationResult("Cannot process less than one Spectrum", new[] { nameof(AmountToAverage) }));
			}
			return results;
		}
	}
}
