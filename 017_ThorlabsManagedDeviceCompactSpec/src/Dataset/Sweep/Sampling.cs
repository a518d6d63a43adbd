using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.CodeDom.Compiler;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset.Sweep
{
    /// <remarks/>
    [Serializable]
	[GeneratedCodeAttribute("XmlSchemaClassGenerator", "2.1.1162.0")]
	[DebuggerStepThrough]
	[DesignerCategoryAttribute("code")]
	[Description("Settings for sweep with on board and in memory averaging")]
	[XmlRootAttribute("Sampling", Namespace="https://thorlabs.com")]
    [XmlTypeAttribute("Sampling", Namespace = "https://thorlabs.com")]
    public class Sampling : IValidatableObject, ICloneable, IEquatable<Sampling>
	{
        /// <summary>ctor</summary>
        public Sampling() : this(new SweepAveraging(), new SaveSettings()) { }

        [XmlIgnore]
		private double _singleExposureMs = 1d;

		[XmlIgnore]
		private int _averageOnHardware = 1;

		/// <summary>ctor</summary>
		public Sampling(SweepAveraging ave, SaveSettings save)
		{
			AverageOnSoftware = ave;
			DataTracing = save;
		}

		/// <summary>clone !deep!</summary>
		/// <remarks> produce same type of object</remarks>
		public object Clone()
		{
			var other = new Sampling();
			other.CloneFrom(this);
			return other;
		}

		/// <summary>copy</summary>
		public void CloneFrom(Sampling other)
		{
			if (other == null) throw new ArgumentNullException("other");

			SingleExposureMs = other.SingleExposureMs;
			AverageOnHardware = other.AverageOnHardware;

			AverageOnSoftware = other.AverageOnSoftware?.Clone() as SweepAveraging;
			DataTracing = other.DataTracing?.Clone() as SaveSettings;
		}

		/// <summary>IEquatable</summary>
		public bool Equals(Sampling other)
		{
            // If parameter is null, return false.
            if (other == null) return false;

			// Return true if the fields match:
			bool result = true;

			result &= (SingleExposureMs == other.SingleExposureMs);

			result &= (AverageOnHardware == other.AverageOnHardware);

			if (AverageOnSoftware == null)
				result &= (other.AverageOnSoftware == null);
			else
				result &= AverageOnSoftware.Equals(other.AverageOnSoftware);

			if (DataTracing == null)
				result &= (other.DataTracing == null);
			else
				result &= DataTracing.Equals(other.DataTracing);

			return result;
		}

		/// <summary>IValidatableObject</summary>
		public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
		{
			var state = new
			{
				validationContext,
				results = new List<ValidationResult>()
			};


			if (SingleExposureMs <= 0)
				state.results.Add(new ValidationResult("Exposure must exceed zero", new[] { nameof(SingleExposureMs) }));

			if (AverageOnHardware <= 0)
				state.results.Add(new ValidationResult("Cannot acquire less than one Spectrum", new[] { nameof(AverageOnHardware) }));

			AddNestedResults(AverageOnSoftware);
			AddNestedResults(DataTracing);


			return state.results;

			void AddNestedResults(IValidatableObject nested)
			{
				var nestedResults = nested?.Validate(state.validationContext);
				if (nestedResults != null)
					state.results.AddRange(nestedResults);
			}
		}


		/// <remarks/>
		[XmlElement("SingleExposureMs")]
		[Description("Exposure of single Snapshot within averaging, in ms")]
        [Required(AllowEmptyStrings = true)]
		public double SingleExposureMs
		{
			get { return _singleExposureMs; }
			set { _singleExposureMs = value; }
		}


		/// <remarks/>
		[XmlElement("AverageOnHardware")]
		[Description("Amount of Frames to be averaged on Spectrometer Hardware before sending data Snapshot Spectrum to Software, acting as Carbox filter")]
        [Required(AllowEmptyStrings = true)]
		public int AverageOnHardware
		{
			get { return _averageOnHardware; }
			set { _averageOnHardware = value; }
		}


		/// <remarks/>
		[XmlElement("AverageOnSoftware")]
		[Description("Averaging of sweeped data in Software")]
        [Required(AllowEmptyStrings = true)]
		public SweepAveraging AverageOnSoftware { get; set; }


		/// <remarks/>
		[XmlElement("DataTracing")]
		[Description("Settings for saving acquired data into files")]
        [Required(AllowEmptyStrings = true)]
		public SaveSettings DataTracing { get; set; }
	}
}
