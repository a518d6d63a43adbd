/*
 * Builds the text commands sent to a Jeti board and tells the caller what kind of reply each
 * command should produce. CategorySCPI maps a firmware category to its colon-terminated prefix.
 * Each public CommandFactory.GenerateCommand overload fixes a category, gets the expected reply
 * from the matching GetResponseType overload, and shapes the command name by adding a sub-command,
 * stripping a suffix or upper-casing. It then hands the name to the private GenerateCommand, which
 * adds the '*' prefix and either '?' or the arguments, and logs the result. The factory's state is
 * set once in a constructor and only read afterwards, so calls need no particular order.
 */
namespace Thorlabs.ManagedDevice.JetiBoardDriver.API
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Static lookups that turn a CategoryFirmware value into the text placed before a command
    /// name.
    /// </summary>
    public static class CategorySCPI
    {
        public const char CommandStarter = '*';
        /// <summary>
        /// Appended to a command name to turn it into a query, e.g. "*IDN" becomes "*IDN?"; a query
        /// never carries arguments.
        /// </summary>
        public const char GetterFinisher = '?';

        /// <summary>
        /// Abbreviated prefixes that go into the command text sent to the device. General and Help
        /// map to an empty string, so their commands are just '*' followed by the name. Any
        /// category missing from this table makes the dictionary indexer throw
        /// KeyNotFoundException.
        /// </summary>
        private static readonly IDictionary<CategoryFirmware, string> s_ShortNames = new Dictionary<CategoryFirmware, string>
        {
            { CategoryFirmware.General, string.Empty },
            { CategoryFirmware.Parameter, "PARA:" },
            { CategoryFirmware.Configure, "CONF:" },
            { CategoryFirmware.Control, "CONTR:" },
            { CategoryFirmware.Calculate, "CALC:" },
            { CategoryFirmware.Calibrate, "CALIB:" },
            { CategoryFirmware.Memory, "MMEM:" },
            { CategoryFirmware.Measure, "MEAS:" },
            { CategoryFirmware.Fetch, "FETCH:" },
            { CategoryFirmware.Status, "STAT:" },
            { CategoryFirmware.Help, string.Empty },
        };

        /// <summary>
        /// Long forms of the same prefixes, used here only in the trace log message, never in the
        /// command text. Keep the keys in step with s_ShortNames so that both lookups succeed for
        /// the same categories.
        /// </summary>
        private static readonly IDictionary<CategoryFirmware, string> s_FullNames = new Dictionary<CategoryFirmware, string>
        {
            { CategoryFirmware.General, string.Empty },
            { CategoryFirmware.Parameter, "PARAmeter:" },
            { CategoryFirmware.Configure, "CONFigure:" },
            { CategoryFirmware.Control, "CONTRol:" },
            { CategoryFirmware.Calculate, "CALCulate:" },
            { CategoryFirmware.Calibrate, "CALIBrate:" },
            { CategoryFirmware.Memory, "MMEMory:" },
            { CategoryFirmware.Measure, "MEASure:" },
            { CategoryFirmware.Fetch, "FETCH:" },
            { CategoryFirmware.Status, "STATus:" },
            { CategoryFirmware.Help, string.Empty }
        };

        /// <summary>
        /// Builds the start of a command by writing '*' directly, not through CommandStarter,
        /// followed by the short prefix. For example, Parameter gives "*PARA:", and General gives
        /// just "*".
        /// </summary>
        public static readonly Func<CategoryFirmware, string> ShortStart = new Func<CategoryFirmware, string>((category) =>
        {
            return $"*{s_ShortNames[category]}";
        });

        /// <summary>
        /// The short prefix without the leading '*'.
        /// </summary>
        public static readonly Func<CategoryFirmware, string> Short = new Func<CategoryFirmware, string>((category) =>
        {
            return s_ShortNames[category];
        });

        /// <summary>
        /// The long prefix, such as "CONFigure:" for Configure.
        /// </summary>
        public static readonly Func<CategoryFirmware, string> Full = new Func<CategoryFirmware, string>((category) =>
        {
            return s_FullNames[category];
        });
    }

    /// <summary>
    /// Builds command strings for one device and pairs each with the ResponseType the caller should
    /// use to read the reply. The GetResponseType overloads hold the per-command reply tables, and
    /// the GenerateCommand overloads are the entry points callers use.
    /// </summary>
    public class CommandFactory
    {
        #region Fields

        /// <summary>
        /// Used only to tag log messages, so that traces from several boards can be told apart.
        /// </summary>
        private readonly string _deviceId;

        /// <summary>
        /// Normalised firmware version text from FirmwareDefinition.GetVersion, or empty when the
        /// factory was built from a generation value.
        /// </summary>
        private readonly string _firmwareVersion;

        /// <summary>
        /// Kept and exposed only; none of the command building below changes with the generation.
        /// </summary>
        private readonly FirmwareGeneration _generation;

        /// <summary>
        /// Optional; each logging call uses ?., so a null logger just turns tracing off.
        /// </summary>
        private readonly ILogger? _logger;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Works out the firmware generation from the version text the device reports. Unrecognised
        /// text still gives a factory, with Generation set to Initial.
        /// </summary>
        public CommandFactory(string version, string deviceId, ILogger? logger)
        {
            // GetVersion returns the generation and passes back the cleaned-up version string,
            // which becomes FirmwareVersion.
            _generation = FirmwareDefinition.GetVersion(version, out string validVersion);
            _firmwareVersion = validVersion;
            _deviceId = deviceId;
            _logger = logger;
        }

        /// <summary>
        /// For callers that already know the generation. FirmwareVersion stays empty in this case.
        /// </summary>
        public CommandFactory(FirmwareGeneration generation, string deviceId, ILogger? logger)
        {
            _firmwareVersion = string.Empty;
            _generation = generation;
            _deviceId = deviceId;
            _logger = logger;
        }

        #endregion Constructors

        #region Properties

        public string FirmwareVersion => _firmwareVersion;

        public FirmwareGeneration Generation => _generation;

        #endregion Properties

        #region Methods - Command generation for all categories

        /// <summary>
        /// Joins the prefix, the name and the suffix into the final command. For a query it appends
        /// '?' and ignores args. For a setter it appends a space and the args joined by single
        /// spaces, and appends nothing when args is null or empty. For example, Parameter with
        /// "TINT" and args {"100"} gives "*PARA:TINT 100", while the query form gives
        /// "*PARA:TINT?".
        /// </summary>
        private string GenerateCommand(CategoryFirmware category, string command, bool isGetter, string[] args)
        {
            // The category lookup happens first, so an unmapped category throws before anything is
            // logged.
            string nextCommand = CategorySCPI.ShortStart(category);
            nextCommand += command;
            if (isGetter)
            {
                nextCommand += CategorySCPI.GetterFinisher;
            }
            else
            {
                // Null and zero-length args both leave the bare command, with no trailing space.
                if (args is object && args.Length > 0)
                {
                    string param = string.Join(" ", args);
                    nextCommand += " " + param;
                }
            }
            // Logged at Trace level with the long category name, so it is visible only when the
            // logger allows trace output.
            _logger?.LogTrace("Jeti Board ID {0} - Built request of type {1}: {2}", _deviceId, CategorySCPI.Full(category), nextCommand);
            return nextCommand;
        }

        #endregion Methods - Command generation for all categories

        #region Methods - Response type associated with commands for all categories

        /// <summary>
        /// Reply table for General commands. The identity queries (VERS, IDN, BAUD, SERN, SPNUM,
        /// DEVNUM) answer with one line and have no setter form. RST as a setter answers with one
        /// line, and USBRST as a setter expects no output at all. Any other command reports
        /// NotImplemented both ways.
        /// </summary>
        public static ResponseType GetResponseType(GeneralCommand command, bool isGetter)
        {
            switch (command)
            {
                case GeneralCommand.VERS:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.NotImplemented;

                case GeneralCommand.IDN:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.NotImplemented;

                case GeneralCommand.BAUD:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.NotImplemented;

                case GeneralCommand.SERN:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.NotImplemented;

                case GeneralCommand.SPNUM:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.NotImplemented;

                case GeneralCommand.DEVNUM:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.NotImplemented;

                // RST is sent as a setter ("*RST"), and only that form has a reply type.
                case GeneralCommand.RST:
                    if (isGetter)
                    {
                        return ResponseType.NotImplemented;
                    }
                    return ResponseType.SingleLine;

                // NoOutput means the caller should not wait for a reply after "*USBRST".
                case GeneralCommand.USBRST:
                    if (isGetter)
                    {
                        return ResponseType.NotImplemented;
                    }
                    return ResponseType.NoOutput;

                default:
                    if (isGetter)
                    {
                        return ResponseType.NotImplemented;
                    }
                    return ResponseType.NotImplemented;
            }
        }

        /// <summary>
        /// Reply table for Parameter commands. Setters usually answer with a binary confirmation.
        /// Queries answer with a float (ADCR, TINT, AVER, OFFS, TRIG, TRSL, TROUTDEL, GAIN, FIT,
        /// PIXEL), several text lines (ALLPARA) or one line. SAVE, DEFAULT, BACKUP and RESTORE have
        /// only a setter form, while ALLPARA and PIXEL have only a query form.
        /// </summary>
        public static ResponseType GetResponseType(ParameterCommand command, bool isGetter)
        {
            switch (command)
            {
                case ParameterCommand.ALLPARA:
                    if (isGetter)
                    {
                        return ResponseType.MultiLine;
                    }
                    return ResponseType.NotImplemented;

                case ParameterCommand.SPNUM:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.SERN:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.DEVNUM:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.ADCR:
                    if (isGetter)
                    {
                        return ResponseType.FloatValue;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.TINT:
                    if (isGetter)
                    {
                        return ResponseType.FloatValue;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.AVER:
                    if (isGetter)
                    {
                        return ResponseType.FloatValue;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.OFFS:
                    if (isGetter)
                    {
                        return ResponseType.FloatValue;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.TRIG:
                    if (isGetter)
                    {
                        return ResponseType.FloatValue;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.TRSL:
                    if (isGetter)
                    {
                        return ResponseType.FloatValue;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.TROUTDEL:
                    if (isGetter)
                    {
                        return ResponseType.FloatValue;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.GAIN:
                    if (isGetter)
                    {
                        return ResponseType.FloatValue;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.SENS:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.FIT:
                    if (isGetter)
                    {
                        return ResponseType.FloatValue;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.SAVE:
                    if (isGetter)
                    {
                        return ResponseType.NotImplemented;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.DEFAULT:
                    if (isGetter)
                    {
                        return ResponseType.NotImplemented;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.BACKUP:
                    if (isGetter)
                    {
                        return ResponseType.NotImplemented;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.RESTORE:
                    if (isGetter)
                    {
                        return ResponseType.NotImplemented;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.PIXEL:
                    if (isGetter)
                    {
                        return ResponseType.FloatValue;
                    }
                    return ResponseType.NotImplemented;

                case ParameterCommand.ETH:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.FAULTPI:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.MOTOR:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.PIXBIN:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.PIXRAN:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.DIRECT:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.FAST:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.PRESC:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.OVSAMP:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.FORM:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.FUNC:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.ADCV:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.BinaryConfirmation;

                case ParameterCommand.TEMPC:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.BinaryConfirmation;

                // Unlike the other tables, an unlisted Parameter command falls back to a usable
                // type here (SingleLine for a query, BinaryConfirmation for a setter) and not to
                // NotImplemented.
                default:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.BinaryConfirmation;
            }
        }

        /// <summary>
        /// Every Configure command is treated the same way, and the command value is not looked at:
        /// queries are NotImplemented and setters expect a binary confirmation.
        /// </summary>
        public static ResponseType GetResponseType(ConfigureCommand command, bool isGetter)
        {
            if (isGetter)
            {
                return ResponseType.NotImplemented;
            }
            return ResponseType.BinaryConfirmation;
        }

        /// <summary>
        /// Reply table for Control commands. TIMESTAMP and CONNTYPE can only be queried, while
        /// MOTOR and LED work both ways. Any other Control command is setter-only with a binary
        /// confirmation.
        /// </summary>
        public static ResponseType GetResponseType(ControlCommand command, bool isGetter)
        {
            switch (command)
            {
                case ControlCommand.TIMESTAMP:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.NotImplemented;

                case ControlCommand.MOTOR:
                    if (isGetter)
                    {
                        return ResponseType.FloatValue;
                    }
                    return ResponseType.BinaryConfirmation;

                case ControlCommand.CONNTYPE:
                    if (isGetter)
                    {
                        return ResponseType.FloatValue;
                    }
                    return ResponseType.NotImplemented;

                case ControlCommand.LED:
                    if (isGetter)
                    {
                        return ResponseType.SingleLine;
                    }
                    return ResponseType.BinaryConfirmation;

                default:
                    if (isGetter)
                    {
                        return ResponseType.NotImplemented;
                    }
                    return ResponseType.BinaryConfirmation;
            }
        }

        /// <summary>
        /// Calculate commands all share one rule regardless of the value passed: setters are
        /// confirmed in binary and queries are NotImplemented.
        /// </summary>
        public static ResponseType GetResponseType(CalculateCommand command, bool isGetter)
        {
            if (isGetter)
            {
                return ResponseType.NotImplemented;
            }
            return ResponseType.BinaryConfirmation;
        }

        /// <summary>
        /// Same rule as Calculate: binary confirmation for setters, NotImplemented for queries, and
        /// the command value is ignored.
        /// </summary>
        public static ResponseType GetResponseType(CalibrateCommand command, bool isGetter)
        {
            if (isGetter)
            {
                return ResponseType.NotImplemented;
            }
            return ResponseType.BinaryConfirmation;
        }

        /// <summary>
        /// Reply table for Memory commands. It takes withIndex because a DATA read changes shape
        /// depending on whether the caller asks for one indexed piece or the whole content.
        /// </summary>
        public static ResponseType GetResponseType(MemoryCommand command, bool isGetter, bool withIndex)
        {
            switch (command)
            {
                // A DATA query with withIndex gives BinaryChunkFile and without it gives
                // BinaryFile. A DATA setter expects a binary confirmation.
                case MemoryCommand.DATA:
                    if (isGetter)
                    {
                        if (withIndex)
                        {
                            return ResponseType.BinaryChunkFile;
                        }
                        return ResponseType.BinaryFile;
                    }
                    return ResponseType.BinaryConfirmation;

                case MemoryCommand.DEL:
                    if (isGetter)
                    {
                        return ResponseType.NotImplemented;
                    }
                    return ResponseType.BinaryConfirmation;

                default:
                    if (isGetter)
                    {
                        return ResponseType.NotImplemented;
                    }
                    return ResponseType.NotImplemented;
            }
        }

        /// <summary>
        /// Reply table for Measure commands. Measurements are triggered with the setter form (no
        /// '?'), and that form carries the data reply. RAW, LIGHT and DARK return BinaryWord, the
        /// text variants return ArrayWavelengthPixel, and TEMPE returns a float. Every query form
        /// is NotImplemented.
        /// </summary>
        public static ResponseType GetResponseType(MeasureCommand command, bool isGetter)
        {
            switch (command)
            {
                case MeasureCommand.RAW:
                    if (isGetter)
                    {
                        return ResponseType.NotImplemented;
                    }
                    return ResponseType.BinaryWord;

                case MeasureCommand.LIGHT:
                    if (isGetter)
                    {
                        return ResponseType.NotImplemented;
                    }
                    return ResponseType.BinaryWord;

                case MeasureCommand.DARK:
                    if (isGetter)
                    {
                        return ResponseType.NotImplemented;
                    }
                    return ResponseType.BinaryWord;

                // LIGHTtext and DARKtext send the same name as LIGHT and DARK on the wire (see the
                // Measure GenerateCommand). Only the reply type recorded here differs, so the
                // caller's choice of enum value decides how the reply is parsed.
                case MeasureCommand.LIGHTtext:
                    if (isGetter)
                    {
                        return ResponseType.NotImplemented;
                    }
                    return ResponseType.ArrayWavelengthPixel;

                case MeasureCommand.DARKtext:
                    if (isGetter)
                    {
                        return ResponseType.NotImplemented;
                    }
                    return ResponseType.ArrayWavelengthPixel;

                case MeasureCommand.TEMPE:
                    if (isGetter)
                    {
                        return ResponseType.NotImplemented;
                    }
                    return ResponseType.FloatValue;

                default:
                    if (isGetter)
                    {
                        return ResponseType.NotImplemented;
                    }
                    return ResponseType.BinaryConfirmation;
            }
        }

        /// <summary>
        /// No Fetch command has a reply type in either direction, so callers always get
        /// NotImplemented.
        /// </summary>
        public static ResponseType GetResponseType(FetchCommand command, bool isGetter)
        {
            if(isGetter)
            {
                return ResponseType.NotImplemented;
            }
            return ResponseType.NotImplemented;
        }

        /// <summary>
        /// Status commands likewise always map to NotImplemented.
        /// </summary>
        public static ResponseType GetResponseType(StatusCommand command, bool isGetter)
        {
            if (isGetter)
            {
                return ResponseType.NotImplemented;
            }
            return ResponseType.NotImplemented;
        }

        /// <summary>
        /// An instance method, unlike the other overloads, so it can only be called through a
        /// factory instance. Help setters expect no output.
        /// </summary>
        public ResponseType GetResponseType(HelpCommand command, bool isGetter)
        {
            if (isGetter)
            {
                return ResponseType.NotImplemented;
            }
            return ResponseType.NoOutput;
        }

        #endregion Methods - Response type associated with commands for all categories

        #region Methods - Command generation associated with commands for all categories

        /// <summary>
        /// Every public overload follows the same pattern: it sets dataType first, then returns the
        /// command text. The enum member name is sent as-is, so renaming a member changes what goes
        /// to the device. For example, IDN with the default isGetter gives "*IDN?" and dataType
        /// SingleLine.
        /// </summary>
        public string GenerateCommand(out ResponseType dataType, GeneralCommand command, bool isGetter = true, string[] args = null)
        {
            CategoryFirmware category = CategoryFirmware.General;
            dataType = GetResponseType(command, isGetter);
            return GenerateCommand(category, command.ToString(), isGetter, args);
        }

        /// <summary>
        /// Builds a Parameter command. A sub-command other than None extends the name before the
        /// '?' or the arguments are added.
        /// </summary>
        public string GenerateCommand(out ResponseType dataType, ParameterCommand command, ParameterSubCommand sub = ParameterSubCommand.None, bool isGetter = true, string[] args = null)
        {
            CategoryFirmware category = CategoryFirmware.Parameter;
            dataType = GetResponseType(command, isGetter);

            string search = command.ToString();
            if (sub != ParameterSubCommand.None)
            {
                // Poly moves the first argument into the command name and passes the rest on as
                // parameters. For example, FIT with Poly, args {"1","0.25"} and isGetter false
                // gives name "FIT1" and the command "*PARA:FIT1 0.25". With no args, the name
                // stays "FIT".
                if (sub == ParameterSubCommand.Poly)
                {
                    if (args?.Length > 0)
                    {
                        search += args[0];
                        // This reassignment matters: leaving args as it was would send the first
                        // value twice, once in the name and once as a parameter.
                        args = args.Skip(1).ToArray();
                    }
                }
                else
                {
                    // Any other sub-command is added as ":" plus its enum name, giving e.g.
                    // "*PARA:<command>:<sub>".
                    search += ":" + sub.ToString();
                }
            }
            return GenerateCommand(category, search, isGetter, args);
        }

        public string GenerateCommand(out ResponseType dataType, ConfigureCommand command, bool isGetter = true, string[] args = null)
        {
            CategoryFirmware category = CategoryFirmware.Configure;
            dataType = GetResponseType(command, isGetter);
            return GenerateCommand(category, command.ToString(), isGetter, args);
        }

        public string GenerateCommand(out ResponseType dataType, ControlCommand command, bool isGetter = true, string[] args = null)
        {
            CategoryFirmware category = CategoryFirmware.Control;
            dataType = GetResponseType(command, isGetter);
            return GenerateCommand(category, command.ToString(), isGetter, args);
        }

        /// <summary>
        /// Like the Parameter overload but without the Poly case: a sub-command other than None
        /// always becomes ":" plus its name after the command.
        /// </summary>
        public string GenerateCommand(out ResponseType dataType, CalculateCommand command, CalculateSubCommand sub = CalculateSubCommand.None, bool isGetter = true, string[] args = null)
        {
            CategoryFirmware category = CategoryFirmware.Calculate;
            dataType = GetResponseType(command, isGetter);
            string search = command.ToString();
            if (sub != CalculateSubCommand.None)
            {
                search += ":" + sub.ToString();
            }
            return GenerateCommand(category, search, isGetter, args);
        }

        public string GenerateCommand(out ResponseType dataType, CalibrateCommand command, bool isGetter = true, string[] args = null)
        {
            CategoryFirmware category = CategoryFirmware.Calibrate;
            dataType = GetResponseType(command, isGetter);
            return GenerateCommand(category, command.ToString(), isGetter, args);
        }

        /// <summary>
        /// withIndex only affects the reply type chosen for a DATA query. It does not change the
        /// text, so any index must be passed in args.
        /// </summary>
        public string GenerateCommand(out ResponseType dataType, MemoryCommand command, bool withIndex, bool isGetter = true, string[] args = null)
        {
            CategoryFirmware category = CategoryFirmware.Memory;
            dataType = GetResponseType(command, isGetter, withIndex);
            return GenerateCommand(category, command.ToString(), isGetter, args);
        }

        /// <summary>
        /// Builds a Measure command, sent as a setter by default only if the caller passes isGetter
        /// false. The default isGetter true gives a query, and every Measure query is
        /// NotImplemented.
        /// </summary>
        public string GenerateCommand(out ResponseType dataType, MeasureCommand command, bool isGetter = true, string[] args = null)
        {
            CategoryFirmware category = CategoryFirmware.Measure;
            dataType = GetResponseType(command, isGetter);
            string search = command.ToString();
            // Removes "text" from the enum name, so LIGHTtext becomes "LIGHT" and DARKtext becomes
            // "DARK". The wire command is then the same as the binary variant.
            if (command == MeasureCommand.LIGHTtext || command == MeasureCommand.DARKtext)
                search = command.ToString().Replace("text", "");
            return GenerateCommand(category, search, isGetter, args);
        }

        /// <summary>
        /// Builds a Fetch command with an optional ":" sub-command, the same way as Calculate.
        /// dataType is always NotImplemented.
        /// </summary>
        public string GenerateCommand(out ResponseType dataType, FetchCommand command, FetchSubCommand sub = FetchSubCommand.None, bool isGetter = true, string[] args = null)
        {
            CategoryFirmware category = CategoryFirmware.Fetch;
            dataType = GetResponseType(command, isGetter);
            string search = command.ToString();
            if (sub != FetchSubCommand.None)
            {
                search += ":" + sub.ToString();
            }
            return GenerateCommand(category, search, isGetter, args);
        }

        /// <summary>
        /// Status commands are built without sub-commands, and their dataType is always
        /// NotImplemented.
        /// </summary>
        public string GenerateCommand(out ResponseType dataType, StatusCommand command, bool isGetter = true, string[] args = null)
        {
            CategoryFirmware category = CategoryFirmware.Status;
            dataType = GetResponseType(command, isGetter);
            return GenerateCommand(category, command.ToString(), isGetter, args);
        }

        /// <summary>
        /// The Help prefix is empty, so the result is '*' plus the upper-cased enum name, e.g. a
        /// member named Help becomes "*HELP".
        /// </summary>
        public string GenerateCommand(out ResponseType dataType, HelpCommand command, bool isGetter = true, string[] args = null)
        {
            CategoryFirmware category = CategoryFirmware.Help;
            dataType = GetResponseType(command, isGetter);
            return GenerateCommand(category, command.ToString().ToUpper(), isGetter, args);
        }

        #endregion Methods - Command generation associated with commands for all categories
    }
}
