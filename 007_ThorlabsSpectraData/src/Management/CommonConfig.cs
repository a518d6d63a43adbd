/*
 * Holds application-wide settings: two folder paths, several feature switches, an external tool
 * path and an edit timestamp. Clone makes a field-by-field copy, and Equals compares every setting
 * except DateTimeEdited, so a fresh clone compares equal to its source even though it carries a
 * new timestamp. The folder setters go through ToolValidation.ValidateNotNullString, while
 * FormatVersion and the tool path accept any value, including null. Equals handles a null on
 * either side.
 */
namespace Thorlabs.SpectraData.Management
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;

	public class CommonConfig : IValidatableObject, ICloneable, IEquatable<CommonConfig>
	{
		/// <summary>
		/// The folder defaults keep the environment-variable token as literal text; nothing in this
		/// class expands it.
		/// </summary>
		public const string DefaultFolderAppData = "%LOCALAPPDATA%";
		public const string DefaultFolderLogData = "%LOCALAPPDATA%\\Thorlabs\\ThorRaman\\Logs";
		private string _formatVersion = "TRS1";
		private string _folderAppData = DefaultFolderAppData;
		private string _folderLogData = DefaultFolderLogData;
		private string _externalMixtureAnalysisUri = string.Empty;

		#region DevConfig

		public string FormatVersion
		{
			get => _formatVersion;
			set => _formatVersion = value;
		}
		public string FolderDeviceManager { get => _folderAppData; set => _folderAppData = ToolValidation.ValidateNotNullString(value, nameof(FolderDeviceManager)); }
		public string FolderLog { get => _folderLogData; set => _folderLogData = ToolValidation.ValidateNotNullString(value, nameof(FolderLog)); }

		public bool StoreSpectrographImages { get; set; }
		public bool DisableDoubleLaser { get; set; }
		public bool EnableOutputLog { get; set; } = true;
		public bool CalibrateByNeonLamp { get; set; } = true;

		public bool ExternalMixtureAnalysisUse { get; set; }

		public string ExternalMixtureAnalysisToolPath
		{
			get => _externalMixtureAnalysisUri;
			set => _externalMixtureAnalysisUri = value;
		}

		#endregion

		/// <summary>
		/// Set to the local time at construction. Clone stamps a new time instead of copying this
		/// value, and Equals ignores it.
		/// </summary>
		public DateTime DateTimeEdited { get; set; } = DateTime.Now;

		public override string ToString()
		{
			return $"{nameof(CommonConfig)} as of {DateTimeEdited.ToString()}";
		}

		/// <summary>
		/// Writes the backing fields directly, so the ToolValidation setter checks do not run again
		/// on copied values.
		/// </summary>
		public object Clone() => new CommonConfig()
		{
			_formatVersion = _formatVersion,
			_folderAppData = _folderAppData,
			_folderLogData = _folderLogData,
			StoreSpectrographImages = StoreSpectrographImages,
			DisableDoubleLaser = DisableDoubleLaser,
			EnableOutputLog = EnableOutputLog,
			CalibrateByNeonLamp = CalibrateByNeonLamp,
			ExternalMixtureAnalysisUse = ExternalMixtureAnalysisUse,
			_externalMixtureAnalysisUri = _externalMixtureAnalysisUri,
			
			DateTimeEdited = DateTime.Now// ensure the internal timestamp differs
		};

		public bool Equals(CommonConfig other)
		{
			if (other == null)
			{
				return false;
			}

			var eqs = true;

			// Same null-safe pattern for every string: null matches only null, otherwise
			// string.Equals does an ordinal, case-sensitive comparison.
			if (_formatVersion == null)
			{
				eqs &= (other._formatVersion == null);
			}
			else
			{
				eqs &= _formatVersion.Equals(other._formatVersion);
			}
			if (_folderAppData == null)
			{
				eqs &= other._folderAppData == null;
			}
			else
			{
				eqs &= _folderAppData.Equals(other._folderAppData);
			}
			if (_folderLogData == null)
			{
				eqs &= other._folderLogData == null;
			}
			else
			{
				eqs &= _folderLogData.Equals(other._folderLogData);
			}
			eqs &= (StoreSpectrographImages == other.StoreSpectrographImages);
			eqs &= (DisableDoubleLaser == other.DisableDoubleLaser);
			eqs &= (EnableOutputLog == other.EnableOutputLog);
			eqs &= (CalibrateByNeonLamp == other.CalibrateByNeonLamp);
			eqs &= (ExternalMixtureAnalysisUse == other.ExternalMixtureAnalysisUse);
			if (_externalMixtureAnalysisUri == null)
			{
				eqs &= other._externalMixtureAnalysisUri == null;
			}
			else
			{
				eqs &= _externalMixtureAnalysisUri.Equals(other._externalMixtureAnalysisUri);
			}
			
			return eqs;
		}

		/// <summary>
		/// Always returns an empty list, so any instance passes validation.
		/// </summary>
		IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
		{
			var validationRes = new List<ValidationResult>();

			return validationRes;
		}

    }
}
