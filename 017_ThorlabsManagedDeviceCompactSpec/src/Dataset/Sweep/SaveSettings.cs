using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using Thorlabs.SpectraData;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset.Sweep
{
	[Serializable()]
	[Description(@"Settings for saving acquired data into files")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType = false, Namespace = @"https://thorlabs.com")]
	[GeneratedCode("XmlSchemaClassGenerator", "2.1.1162.0")]
	public class SaveSettings : IValidatableObject, ICloneable, IEquatable<SaveSettings>
	{
		[XmlIgnore]
		private TypeSpectrumFile _outputFormat = TypeSpectrumFile.Xml;
		[XmlIgnore]
		private Boolean _saveAllSpectra;
		[XmlIgnore]
		private Boolean _saveByPeriod;
		[XmlIgnore]
		private Boolean _saveLatestNoAveraged;
		[XmlIgnore]
		private Int32 _savePeriodMs = 1000;
		[XmlIgnore]
		private string _destinationFolder = "";
		[XmlIgnore]
		private string _filenamePrefix = "CCT_Series";
		public SaveSettings()
		{
		}
		public SaveSettings(TypeSpectrumFile format, string destination, string prefix)
		{
			OutputFormat = format;
			DestinationFolder = destination;
			FilenamePrefix = prefix;
		}
		[Description("Type of output Spectra Data Format")]
		[RequiredAttribute(AllowEmptyStrings = true)]
		[XmlElement("OutputFormat")]
		public TypeSpectrumFile OutputFormat
		{
			get => _outputFormat;
			set => _outputFormat = value;
		}
		[Description("Whether to save every sweeped Spectrum into file")]
		[RequiredAttribute(AllowEmptyStrings = true)]
		[XmlElement("SaveAllSpectra")]
		public Boolean SaveAllSpectra
		{
			get => _saveAllSpectra;
			set => _saveAllSpectra = value;
		}
		[Description("Whether to save data periodically")]
		[RequiredAttribute(AllowEmptyStrings = true)]
		[XmlElement("SaveByPeriod")]
		public Boolean SaveByPeriod
		{
			get => _saveByPeriod;
			set => _saveByPeriod = value;
		}
		[Description("Whether to save latest data instead of averaged when trace periodically")]
		[RequiredAttribute(AllowEmptyStrings = true)]
		[XmlElement("SaveLatestNoAveraged")]
		public Boolean SaveLatestNoAveraged
		{
			get => _saveLatestNoAveraged;
			set => _saveLatestNoAveraged = value;
		}
		[Description("Time interval between saving data periodically, in ms. Acting as sampling rate.")]
		[RequiredAttribute(AllowEmptyStrings = true)]
		[XmlElement("SavePeriodMs")]
		public Int32 SavePeriodMs
		{
			get => _savePeriodMs;
			set
			{
				_savePeriodMs = value;
			}
		}
		[Description("Output folder for data")]
		[RequiredAttribute(AllowEmptyStrings = true)]
		[XmlElement("DestinationFolder")]
		public string DestinationFolder
		{
			get => _destinationFolder;
			set => _destinationFolder = value;
		}
		[Description("Prefix for each output filename")]
		[RequiredAttribute(AllowEmptyStrings = true)]
		[XmlElement("FilenamePrefix")]
		public string FilenamePrefix
		{
			get => _filenamePrefix;
			set => _filenamePrefix = value;
		}
		public static readonly Func<TypeSpectrumFile, string> GenerateExtension = (format) => format switch
		{
			TypeSpectrumFile.Csv => @".csv",
			TypeSpectrumFile.Xml => @".xml",
			TypeSpectrumFile.Spf => @".spf2",
			_ => @".xml"
		};
		public static string GenerateUri(string destination, string prefix, TypeSpectrumFile format, DateTime timestamp)
		{
			var path = String.Format("{0}_{1:yyyy-MM-dd_HH-mm-ss-fff}{2}", prefix ?? "Series", timestamp, GenerateExtension(format));
			return Path.Combine(destination ?? String.Empty, path);
		}
		public string GenerateUriFromTimestamp(DateTime timestamp)
		{
			return GenerateUri(DestinationFolder, FilenamePrefix, OutputFormat, timestamp);
		}
		public override string ToString()
		{
			return (FilenamePrefix??String.Empty) + "_TIMESTAMPSUFFIX" + GenerateExtension(OutputFormat);
		}
		public Object Clone()
		{
			var result = new SaveSettings();
			result.CloneFrom(this);
			return result;
		}
		public void CloneFrom(SaveSettings other)
		{
			if (other == null) throw new ArgumentNullException(nameof(other));
			OutputFormat = other.OutputFormat;
			DestinationFolder = other.DestinationFolder;
			FilenamePrefix = other.FilenamePrefix;
			SaveAllSpectra = other.SaveAllSpectra;
			SaveByPeriod = other.SaveByPeriod;
			SaveLatestNoAveraged = other.SaveLatestNoAveraged;
			SavePeriodMs = other.SavePeriodMs;
		}
		public Boolean Equals(SaveSettings other)
		{
			if (other == null) return false;
			Boolean result = true;
			result &= (SaveAllSpectra == other.SaveAllSpectra);
			result &= (SaveByPeriod == other.SaveByPeriod);
			result &= (SaveLatestNoAveraged == other.SaveLatestNoAveraged);
			result &= (SavePeriodMs == other.SavePeriodMs);
			result &= (OutputFormat == other.OutputFormat);
			if (DestinationFolder == null)
			{
				result &= (other.DestinationFolder == null);
			}
			else
			{
				result &= DestinationFolder.Equals(other.DestinationFolder);
			}
			if (FilenamePrefix == null)
			{
				result &= (other.FilenamePrefix == null);
			}
			else
			{
				result &= FilenamePrefix.Equals(other.FilenamePrefix);
			}
			return result;
		}
		IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
		{
			var results = new List<ValidationResult>();
			if (!String.IsNullOrEmpty(DestinationFolder) &&
				!ToolValidation.CheckInvalidCharsInStringForPath(DestinationFolder))
			{
				results.Add(new ValidationResult("Invalid destination folder path", new[] { nameof(DestinationFolder) }));
			}
			if (!ToolValidation.CheckInvalidCharsInStringForFilename(FilenamePrefix))
			{
				results.Add(new ValidationResult("Invalid filename prefix", new[] { nameof(FilenamePrefix) }));
			}
			if (SavePeriodMs <= 0)
			{
				results.Add(new ValidationResult("Saving Rate must exceed zero", new[] { nameof(SavePeriodMs) }));
			}
			return results;
		}
	}
}
