using System;
using System.Globalization;
using System.Xml.Linq;

namespace RalleLin.AutoSaveData
{
    /// <summary>
    /// This class is a data-container for the Autosave items.
    /// It is used in the AutoSave-dialog and through storage in the
    /// SettingsFile and during program snapshots.
    /// Design Note: In principle this would be the data part of a concrete auto save implementations.
    /// Design Note: On the long run this would be the concrete interface definition for each
    /// save implementation - sort of declarative definition of the autosave implementation.
    /// </summary>
    public class AutoSaveItem : ICloneable
    {
        #region Constructors

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public AutoSaveItem()
        {
            FileDirectory = String.Empty;
            FilePrefix = String.Empty;
            FileSuffix = String.Empty;
            FileFormat = SpectrumFileFormat.ThorlabsSPF2;
            SourceDevice = String.Empty;
            SourceSerial = String.Empty;
            SourceType = AutoSaveItemType.Unknown;
            CurrentFileIndex = 0;
            // Setting this to 2 matches the setter's minimum of 2.
            LimitBetweenSavesUpdates = 2;
            SaveThisNow = true;
        }

        /// <summary>
        /// User defined parameters.
        /// Design Note: The current implementation for all parameters is a legacy from the user interface
        /// For a convenient user interface, no links between the data structure and the user interface should exist.
        /// Currently, it is reflected in the inconsistency of the interval properties. While Years, Months,
        /// Days, Hours, Minutes are integer values, the Seconds are represented as double values.
        /// This is a relict from the DotNet-Frameworks date/time implementation.
        /// </summary>
        public AutoSaveItem(string name, bool autoSaveActivated)
        {
            Name = name;
            AutoSaveActivated = autoSaveActivated;
            FileDirectory = String.Empty;
            FilePrefix = String.Empty;
            FileSuffix = String.Empty;
            SourceDevice = String.Empty;
            SourceSerial = String.Empty;
            SourceType = AutoSaveItemType.Unknown;
            FileFormat = SpectrumFileFormat.ThorlabsSPF2;
            CurrentFileIndex = 0;
            LimitBetweenSavesUpdates = 2;
            SaveThisNow = true;
        }

        /// <summary>
        /// User defined parameters.
        /// Design Note: The current implementation for all parameters is a legacy from the user interface
        /// For a convenient user interface, no links between the data structure and the user interface should exist.
        /// Currently, it is reflected in the inconsistency of the interval properties. While Years, Months, 
        /// Days, Hours, Minutes are integer values, the Seconds are represented as double values. 
        /// This is a relict from the DotNet-Frameworks date/time implementation.
        /// </summary>
        public AutoSaveItem(string name, bool autoSaveActivated, bool saveThisNow) : this(name, autoSaveActivated)
        {
            SaveThisNow = saveThisNow;
        }

        #endregion Constructors

        public static string TypeToString(AutoSaveItemType type)
        {
            // TypeToString and ParseTypeString must use the same names so that serialized types
            // read back correctly. Unknown maps to an empty string.
            switch (type)
            {
                case AutoSaveItemType.Unknown:
                    return string.Empty;
                case AutoSaveItemType.Spectrum:
                    return "Spectrum";
                case AutoSaveItemType.Interferogram:
                    return "Interferogram";
                case AutoSaveItemType.SpectrumTrace:
                    return "SpectrumTraces";
                case AutoSaveItemType.InterferogramTrace:
                    return "InterferogramTraces";
                default:
                    return string.Empty;
            }
        }

        public static AutoSaveItemType ParseTypeString(string type)
        {
            if (string.IsNullOrWhiteSpace(type))
            {
                return AutoSaveItemType.Unknown;
            }

            // Comparisons are ordinal and case-sensitive. Any other text, such as "spectrum",
            // parses as Unknown.
            if (type.Equals("SpectrumTraces"))
            {
                return AutoSaveItemType.SpectrumTrace;
            }
            if (type.Equals("InterferogramTraces"))
            {
                return AutoSaveItemType.InterferogramTrace;
            }
            if (type.Equals("Spectrum"))
            {
                return AutoSaveItemType.Spectrum;
            }
            if (type.Equals("Interferogram"))
            {
                return AutoSaveItemType.Interferogram;
            }

            return AutoSaveItemType.Unknown;
        } 

        /// <summary>
        /// Only the Spectrum and Interferogram types are persisted. Trace types return false.
        /// </summary>
        public bool ShouldBeSerialized => AutoSaveItemType.Spectrum == SourceType || AutoSaveItemType.Interferogram == SourceType;

        /// <summary>
        /// A user defined item name.
        /// This might either be one of those patterns representing the source and the type
        /// or it might be chosen by the user. On edit, this string has to be unique.
        /// Design Note: So far this is only an arbitrary string. For cleaner implementations 
        /// with fixed functionality, this should be defined as a type instead.
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// This item specifies the source device name. (for example: "Superluminiscent LED")
        /// </summary>
        public String SourceDevice { get; set; }

        /// <summary>
        /// This item specifies the source device serial number (for example: "TLS000567").
        /// If this is a device resource, it may be a physical device, 
        /// otherwise the serial number refers to fake devices.
        /// </summary>
        public String SourceSerial { get; set; }

        /// <summary>
        /// This item specifies the source type (Spectrum, Interferogram).
        /// </summary>
        public AutoSaveItemType SourceType { get; set; }


        /// <summary>
        /// A flag representing, whether or not this source is supposed to be
        /// used for automatic storing of data.
        /// </summary>
        public bool AutoSaveActivated { get; set; }

        /// <summary>
        /// A flag indicating, whether a single save operation should be carried out immediately.
        /// This is mostly a legacy from the user interface, but it is a clean choice to
        /// to represent a one time save operation.
        /// Unlike the manager, autosave items are managed externally.
        /// Design Note: This should not be part of autosave item, since the clean representation
        /// of the autosave item requires it to only represent the autosave-data. 
        /// </summary>
        public bool SaveThisNow { get; set; }

        /// <summary>
        /// This item specifies the path to the directory, where autosave files are store into. 
        /// This is a root directory, which may contain a set of subdirectories.
        /// When this string is empty, then the currently opened directory is to be used.
        /// Design Note: When Autosave for an item is activated, the directory must be valid.
        /// <remarks>If the directory does not exist, then it is supposed to be created.</remarks>
        /// </summary>
        public String FileDirectory { get; set; }

        /// <summary>
        /// This item specifies the prefix for the subsequent file names.
        /// </summary>
        public String FilePrefix { get; set; }

        /// <summary>
        /// This item specifies the suffix for the subsequent file names.
        /// </summary>
        public String FileSuffix { get; set; }

        /// <summary>
        /// This item contains the index of the subsequent file.
        /// </summary>
        public int CurrentFileIndex { get; set; }

       
        /// <summary>
        /// This item contains the type of file, that is to be created by the autostorage device.
        /// </summary>
        public SpectrumFileFormat FileFormat { get; set; }

        /// <summary>
        /// The maximum number of files allowed in a directory
        /// when creating automatic file names, for the autosave function.
        /// (This number is ignored, if the according flag is disabled.)
        /// <see cref="LimitFilesPerSubDirectory"/>
        /// </summary>
        public int MaxFilesPerDirectory { get; set; }

        /// <summary>
        /// This flag controls, whether or not the number of files per directory should
        /// be limited by the value specified in <see cref="MaxFilesPerDirectory"/>.
        /// </summary>
        public bool LimitFilesPerSubDirectory { get; set; }


        /// <summary>
        /// This item specifies, whether or not the iteration index gets
        /// substituted by the timestamp.
        /// </summary>
        public bool UseTimestampInsteadIfFileIndex { get; set; }

       
        /// <summary>
        /// This flag indicates, whether or not singals should be
        /// ignored past a given time interval.
        /// </summary>
        public bool LimitTimeForAutoSaving { get; set; }
        private int m_LimitTimeForAutoSavingHours = 0;
        /// <summary>
        /// Number of hours to keep autoData running.
        /// The number of hours is limited to positive values.
        /// </summary>
        public int LimitTimeForAutoSavingHours
        {
            get
            {
                return m_LimitTimeForAutoSavingHours;
            }
            set
            {
                // Negative values are stored as 0.
                m_LimitTimeForAutoSavingHours = Math.Max(0, value);
            }
        }

        private int m_LimitTimeForAutoSavingMinutes = 0;
        /// <summary>
        /// Number of minutes to record.
        /// The number of minutes is limited to a range from 0 to 59.
        /// </summary>
        public int LimitTimeForAutoSavingMinutes
        {
            get
            {
                return m_LimitTimeForAutoSavingMinutes;
            }
            set
            {
                // Values are clamped to the range 0 to 59. For example, 75 is stored as 59, not
                // carried over into hours.
                m_LimitTimeForAutoSavingMinutes = Math.Max(0, Math.Min(value, 59));
            }
        }


        private AutoSaveInterval m_LimitTimeBetweenSaves = AutoSaveInterval.None;
        /// <summary>
        /// This flag controls, wether or not the the minimum time between saving the 
        /// measurements is to be used, or the count of measurements (trace updates), 
        /// that need to ge passed.
        /// </summary>
        public AutoSaveInterval LimitTimeBetweenSaves
        {
            get
            {
                return m_LimitTimeBetweenSaves;
            }
            set
            {
                // Values outside the defined modes, for example from an integer cast on load, fall
                // back to None.
                if (AutoSaveInterval.None == value || AutoSaveInterval.Time == value || AutoSaveInterval.Updates == value)
                {
                    m_LimitTimeBetweenSaves = value;
                }
                else
                {
                    m_LimitTimeBetweenSaves = AutoSaveInterval.None;
                }
            }
        }

        /// <summary>
        /// The minimum time interval between autosaving measurements,
        /// in hours. This size of interval is not limited.
        /// <seealso cref="LimitTimeBetweenSaves"/>
        /// </summary>
        private int m_LimitBetweenSavesHours = 0;
        public int LimitBetweenSavesHours
        {
            get
            {
                return m_LimitBetweenSavesHours;
            }
            set
            {
                m_LimitBetweenSavesHours = Math.Max(0, value);
            }
        }

        /// <summary>
        /// The minimum time interval between autosaving measurements,
        /// in minutes. The value is limited to range from 0 to 59.
        /// <seealso cref="LimitTimeBetweenSaves"/>
        /// </summary>
        private int m_LimitBetweenSavesMinutes = 0;
        public int LimitBetweenSavesMinutes
        {
            get
            {
                return m_LimitBetweenSavesMinutes;
            }
            set
            {
                m_LimitBetweenSavesMinutes = Math.Max(0, Math.Min(value, 59));
            }
        }

        /// <summary>
        /// The minimum time interval between autosaving measurements,
        /// in seconds. The value is limited to range from 0 to 59.999.
        /// <seealso cref="LimitTimeBetweenSaves"/>
        /// </summary>
        private double m_LimitBetweenSavesSeconds = 0;
        public double LimitBetweenSavesSeconds
        {
            get
            {
                return m_LimitBetweenSavesSeconds;
            }
            set
            {
                // The value is capped at 59.999, just under a full minute.
                m_LimitBetweenSavesSeconds = Math.Max(0, Math.Min(value, 59.999));
            }
        }

        /// <summary>
        /// The minimum number of measurements between saving data, when counting
        /// is the activated mode.
        /// </summary>
        private int m_LimitBetweenSavesUpdates = 0;
        public int LimitBetweenSavesUpdates
        {
            get
            {
                return m_LimitBetweenSavesUpdates;
            }
            set
            {
                // At least 2 updates must pass between saves. Smaller values, including 0, are
                // raised to 2.
                m_LimitBetweenSavesUpdates = Math.Max(2, value);
            }
        }


        /// <summary>
        /// The action to be taken on interval, when saving data.
        /// <seealso cref="SaveIntervalAction"/>
        /// </summary>
        public SaveIntervalAction IntervalAction;

        
        #region Cloning Interface

        /// <summary>
        /// Implements the Cloning-Interface.
        /// </summary>
        /// <returns>A cloned instance of this class.</returns>
        public virtual object Clone()
        {
            // The object initializer runs the setters, so clamped values stay within range. The
            // default constructor sets LimitBetweenSavesUpdates before the copied value overwrites
            // it.
            return new AutoSaveItem
                {
                    Name = this.Name,
                    AutoSaveActivated = this.AutoSaveActivated,
                    SourceDevice = this.SourceDevice,
                    SourceSerial = this.SourceSerial,
                    SourceType = this.SourceType,
                    FileDirectory = this.FileDirectory,
                    FilePrefix = this.FilePrefix,
                    FileSuffix = this.FileSuffix,
                    FileFormat = this.FileFormat,
                    CurrentFileIndex = this.CurrentFileIndex,
                    MaxFilesPerDirectory = this.MaxFilesPerDirectory,
                    LimitFilesPerSubDirectory = this.LimitFilesPerSubDirectory,
                    UseTimestampInsteadIfFileIndex = this.UseTimestampInsteadIfFileIndex,
                    LimitTimeForAutoSaving = this.LimitTimeForAutoSaving,
                    LimitTimeForAutoSavingHours = this.LimitTimeForAutoSavingHours,
                    LimitTimeForAutoSavingMinutes = this.LimitTimeForAutoSavingMinutes,
                    LimitTimeBetweenSaves = this.LimitTimeBetweenSaves,
                    LimitBetweenSavesHours = this.LimitBetweenSavesHours,
                    LimitBetweenSavesMinutes = this.LimitBetweenSavesMinutes,
                    LimitBetweenSavesSeconds = this.LimitBetweenSavesSeconds,
                    LimitBetweenSavesUpdates = this.LimitBetweenSavesUpdates,
                    IntervalAction = this.IntervalAction,
                    SaveThisNow = this.SaveThisNow
                };
        }

        #endregion Cloning Interface

        #region IStorable methods

        public XElement Serialize()
        {
            XElement serialization = new XElement(SerializedName());

            serialization.SetAttributeValue("Name", Name); // string
            // Booleans are written as "True" or "False", and DeSerialize compares them without
            // regard to case.
            serialization.SetAttributeValue("AutoSaveActivated", (AutoSaveActivated) ? "True" : "False"); // bool
            serialization.SetAttributeValue("SourceDevice", SourceDevice); // string
            serialization.SetAttributeValue("SourceSerial", SourceSerial); // string
            serialization.SetAttributeValue("SourceType", TypeToString(SourceType)); //string
            serialization.SetAttributeValue("FileDirectory", FileDirectory); //string
            serialization.SetAttributeValue("FilePrefix", FilePrefix); // string
            serialization.SetAttributeValue("FileSuffix", FileSuffix); // string 
            // The format is stored as a file ending and read back through
            // GetFileFormatFromFileName.
            serialization.SetAttributeValue("FileFormat", RalleLin.FileIO.FileSystem.GetFileEnding(FileFormat)); // string
            serialization.SetAttributeValue("FilePerDirectory", MaxFilesPerDirectory); // int 
            serialization.SetAttributeValue("LimitFilesPerSubDirectory", (LimitFilesPerSubDirectory) ? "True" : "False"); // bool
            serialization.SetAttributeValue("UseTimestampInsteadIfFileIndex", (UseTimestampInsteadIfFileIndex) ? "True" : "False"); // bool
            serialization.SetAttributeValue("LimitTimeForAutoSaving", LimitTimeForAutoSaving); // bool
            serialization.SetAttributeValue("LimitTimeForAutoSavingHours", LimitTimeForAutoSavingHours); // int
            serialization.SetAttributeValue("LimitTimeForAutoSavingMinutes", LimitTimeForAutoSavingMinutes); // int
            serialization.SetAttributeValue("LimitTimeBetweenSaves", (int) LimitTimeBetweenSaves); // int
            serialization.SetAttributeValue("LimitBetweenSavesHours", LimitBetweenSavesHours); // int
            serialization.SetAttributeValue("LimitBetweenSavesMinutes", LimitBetweenSavesMinutes); // int
            // The invariant culture keeps the decimal point consistent between locales.
            // DeSerialize reads it with the same culture.
            serialization.SetAttributeValue("LimitBetweenSavesSeconds", LimitBetweenSavesSeconds.ToString(CultureInfo.InvariantCulture)); // double
            serialization.SetAttributeValue("LimitBetweenSavesUpdates", LimitBetweenSavesUpdates); // int
            serialization.SetAttributeValue("IntervalAction", (int) IntervalAction); // int

            return serialization;
        }

        /// <summary>
        /// Every attribute must be present. A missing one makes Attribute return null and the Value
        /// access throw. CurrentFileIndex, SaveThisNow and IntervalAction ranges are not restored
        /// or checked here.
        /// </summary>
        public void DeSerialize(XElement serialization)
        {
            Name = serialization.Attribute("Name").Value;
            SourceDevice = serialization.Attribute("SourceDevice").Value;
            SourceSerial = serialization.Attribute("SourceSerial").Value;
            SourceType = ParseTypeString(serialization.Attribute("SourceType").Value);
            // Values other than "true", in any case, read as false.
            AutoSaveActivated = serialization.Attribute("AutoSaveActivated").Value.ToLower().Equals("true", StringComparison.InvariantCultureIgnoreCase);
            FileDirectory = serialization.Attribute("FileDirectory").Value;
            FilePrefix = serialization.Attribute("FilePrefix").Value;
            FileSuffix = serialization.Attribute("FileSuffix").Value;
            FileFormat = RalleLin.FileIO.SpectrumFileFormatUtil.GetFileFormatFromFileName(serialization.Attribute("FileFormat").Value);
            MaxFilesPerDirectory = Convert.ToInt32(serialization.Attribute("FilePerDirectory").Value);
            LimitFilesPerSubDirectory = serialization.Attribute("LimitFilesPerSubDirectory").Value.ToLower().Equals("true", StringComparison.InvariantCultureIgnoreCase);
            UseTimestampInsteadIfFileIndex = serialization.Attribute("UseTimestampInsteadIfFileIndex").Value.ToLower().Equals("true", StringComparison.InvariantCultureIgnoreCase);
            LimitTimeForAutoSaving = serialization.Attribute("LimitTimeForAutoSaving").Value.ToLower().Equals("true", StringComparison.InvariantCultureIgnoreCase);
            LimitTimeForAutoSavingHours = Convert.ToInt32(serialization.Attribute("LimitTimeForAutoSavingHours").Value);
            LimitTimeForAutoSavingMinutes = Convert.ToInt32(serialization.Attribute("LimitTimeForAutoSavingMinutes").Value);
            // The integer is cast and then validated by the setter, so unknown values become None.
            LimitTimeBetweenSaves = (AutoSaveInterval)Convert.ToInt32(serialization.Attribute("LimitTimeBetweenSaves").Value);
            IntervalAction = (SaveIntervalAction) Convert.ToInt32(serialization.Attribute("IntervalAction").Value);
            LimitBetweenSavesHours = Convert.ToInt32(serialization.Attribute("LimitBetweenSavesHours").Value);
            LimitBetweenSavesMinutes = Convert.ToInt32(serialization.Attribute("LimitBetweenSavesMinutes").Value);
            LimitBetweenSavesSeconds = Convert.ToDouble(serialization.Attribute("LimitBetweenSavesSeconds").Value, CultureInfo.InvariantCulture);
            LimitBetweenSavesUpdates = Convert.ToInt32(serialization.Attribute("LimitBetweenSavesUpdates").Value);
        }

        public string SerializedName()
        {
            return "SaveItem";
        }

        #endregion IStorable methods
    }
}
