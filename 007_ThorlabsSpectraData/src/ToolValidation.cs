/*
 * Provides the shared helpers for a spectroscopy data store. They check property values and whole
 * objects, write datasets as XML files or as one XML entry inside a ZIP archive, and read them
 * back with validation. They also export datasets through external command-line converters, build
 * and parse file names of the form prefix_GUID, and create automatic annotations and chart series.
 * A write such as SerializeRamanSpectra works out a folder for the project and then calls
 * WriteSerializableObject. That method runs IValidatableObject validation and then hands the
 * serializer to SerializeDataStream_XML or SerializeDataStream_ZIP. Loading goes through
 * LoadSerializedObjectWithValidation, which chooses the ZIP or XML reader from the file extension
 * and validates again. Most file reads and writes here take the single static lock s_lockFileIO,
 * so they never overlap with one another within this process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Linq;
using System.Threading;
using System.Text;
using System.ComponentModel.DataAnnotations;
using Thorlabs.SpectraData.Exchange;
using Thorlabs.SpectraData.Analysis;
using Thorlabs.SpectraData.Calibration;
using Thorlabs.SpectraData.Management;
using Thorlabs.SpectraData.Spectrometer;
using System.IO.Compression;
using Thorlabs.SpectraData.Process;
using System.Globalization;

namespace Thorlabs.SpectraData
{
    /// <summary>
    /// The class is static, so its lock, its last validation message and its public Func fields are
    /// shared by every caller in the process.
    /// </summary>
    public static class ToolValidation
    {
        /// <summary>
        /// Numeric form of the format identifier; TRS1 equals 1, and its member name is the same
        /// text as CurrentFormatVersion.
        /// </summary>
        public enum FormatVersion
        {
            TRS1 = 1
        }

        /// <summary>
        /// Same text as the FormatVersion member name, so nameof(FormatVersion.TRS1) and this
        /// constant compare equal.
        /// </summary>
        public const string CurrentFormatVersion = "TRS1";

        /// <summary>
        /// Chooses the branch in SerializeIntoFile. Textual writes dataset.ToString(), Binary
        /// writes the dataset as a byte array, and None writes nothing but still reports success.
        /// </summary>
        public enum SerializationType
        {
            None,
            Textual,
            Binary
        }

        /// <summary>
        /// Maps the "tlsd" prefix to the same namespace URI that ValidationShemaDetails registers
        /// as the target namespace of the XSD, so serialized output and schema agree.
        /// </summary>
        public static readonly XmlSerializerNamespaces NamespaceTLSD = new XmlSerializerNamespaces(new[] { new XmlQualifiedName("tlsd", "https://schemas.vendor.example") });
        /// <summary>
        /// One monitor shared by all locked file access in this class. SerializeDataStream_XML and
        /// SerializeDataStream_ZIP do not lock for themselves, so their callers must already hold
        /// it. C# lock is reentrant, so nested acquisition on one thread does not deadlock.
        /// </summary>
        private static readonly object s_lockFileIO = new object();

        /// <summary>
        /// Matches 8-4-4-4-12 hex digits with an optional opening and an optional closing brace. It
        /// has no anchors, so it finds a GUID anywhere inside a longer string, and Guid.TryParse
        /// makes the final decision on the captured text.
        /// </summary>
        public const string GuidMask = "[{]?[0-9a-fA-F]{8}-([0-9a-fA-F]{4}-){3}[0-9a-fA-F]{12}[}]?";
        /// <summary>
        /// Formats as 32 lowercase hex digits with hyphens and no braces. Every GUID-based file and
        /// folder name here is built with it, so all stored names share one spelling. The field is
        /// public and not readonly, so assigning a new delegate changes every path built
        /// afterwards.
        /// </summary>
        public static Func<Guid, string> ID = (guid) => guid.ToString("D");
        /// <summary>
        /// Formats a GUID with surrounding braces; ExtractGuidFromPath uses it for its result.
        /// </summary>
        public static Func<Guid, string> IDcb = (guid) => guid.ToString("B");
        /// <summary>
        /// Uses G17 with the invariant culture, so the text round-trips to the same double and
        /// always uses a dot separator. For example, 0.1 becomes "0.10000000000000001" on any
        /// system locale.
        /// </summary>
        public static Func<double, string> GNUM =(number) => number.ToString("G17", CultureInfo.InvariantCulture);
        /// <summary>
        /// Builds a regex of any prefix, then the type name, an underscore, a named GuidMask group
        /// and the extension. For ("Raman", ".xml") it matches "/data/Raman_&lt;guid&gt;.xml" and
        /// captures the GUID text. Both typeName and extension are inserted as regex text, not as
        /// escaped literals.
        /// </summary>
        private static Func<string, string, string> GuidMaskFileUri = (typeName, extension) => @".*" + typeName + @"_(?<GuidMask>[{]?[0-9a-fA-F]{8}-([0-9a-fA-F]{4}-){3}[0-9a-fA-F]{12}[}]?)" + extension;
        
        /// <summary>
        /// The XML extension is compared in lower case by DeserializeDataStream_ZIP to find the
        /// data entry. The ZIP extension is compared the same way in
        /// LoadSerializedObjectWithValidation to choose the archive reader.
        /// </summary>
        public const string WorkingExtension = @".xml";
        public const string ArchiveExtension = @".zip";
        public const string ConfigExtension = @".txt";
        public const string DocumentExtension = @".pdf";
        public const string TableExtension = @".csv";

        // Additional formats for caribration

        public const string ThorSpectraExtension = @".spf2";
        public const string ImageExtension = @".tiff";
        public const string JcampDxExtension = @".dx";

        // Commonly used for csv separator
        
        public const char SeparatorCSV = ',';
        
        // Commonly used as default tool execution result
        public const int ToolSuccessCode = 0x00000000;
        /// <summary>
        /// Tag text in the form that ParseConsoleOutput searches for, that is, a console line
        /// starting with the tag and a colon.
        /// </summary>
        public const string ToolSuccessOutput_Path = "OUTPUT_PATH";
        /// <summary>
        /// Holds the message of the most recent event seen by ValidationEventHandler; each event
        /// overwrites it.
        /// </summary>
        private static string s_validationMessage;

        /// <summary>
        /// Six solver parameters given to both default Identification factories. The same array
        /// instance is passed to each of them.
        /// </summary>
        private static readonly double[] DefaultMixtureAnalysisParameters = new double[] { 6E2, 38.85, 0.45, 109.93, 225, 0 };

        /// <summary>
        /// Multiplies exposure by 10^(gain/20), treating gain as a 20·log10 amplitude ratio. Gain 0
        /// leaves exposure unchanged, gain 20 multiplies it by 10, and gain 6 multiplies it by
        /// about 1.995.
        /// </summary>
        public static Func<double, double, double> GetAcquisitionTime = (exposure, gain) => exposure * Math.Pow(10d, gain / 20d);

        /// <summary>
        /// Creates a new Identification on every call, stamped with the current local time. Only
        /// CompoundAmount comes from the argument; the spectral range is the single pair 500..1800
        /// and the remaining settings are fixed.
        /// </summary>
        public static readonly Func<int, Identification> DefaultMixtureAnalysis_SingleRange = (amount) =>
        {
            Identification identification = new Identification();
            identification.Timestamp = DateTime.Now;
            identification.CompoundAmount = amount;
            identification.SpectralRange = new[] { 500, 1800 };
            identification.ParamSolver = DefaultMixtureAnalysisParameters;
            identification.TypeSingleRange = 1111;
            identification.ParamSingleRange = new[] { 5.0d, 0.6d };
            identification.TypeStitching = 2201;
            identification.ParamStitching = new[] { 0.0d };
            return identification;
        };
        /// <summary>
        /// Same as the single-range factory, but SpectralRange holds two border pairs, 500..1800
        /// and 2600..3700, and a different stitching type takes two parameters.
        /// </summary>
        public static readonly Func<int, Identification> DefaultMixtureAnalysis_DoubleRange = (amount) =>
        {
            Identification identification = new Identification();
            identification.Timestamp = DateTime.Now;
            identification.CompoundAmount = amount;
            identification.SpectralRange = new[] { 500, 1800, 2600, 3700 };
            identification.ParamSolver = DefaultMixtureAnalysisParameters;
            identification.TypeSingleRange = 1111;
            identification.ParamSingleRange = new[] { 5.0d, 0.6d };
            identification.TypeStitching = 2220;
            identification.ParamStitching = new[] { 1.0E1, 1.0E-1 };
            return identification;
        };

        /// <summary>
        /// API call to convert Raman Spectra data into Substance type used to describe a recognized compound
        /// </summary>
        /// <param name="ramanSpectra"></param>
        /// <returns></returns>
        public static Substance CreateSubstanceRecord(RamanSpectra ramanSpectra)
        {
            // Returns null when any link up to the excitation source is missing. Below this point
            // ExcitationSource is known to be non-null.
            if (ramanSpectra == null || ramanSpectra.Spectrometer == null || ramanSpectra.Spectrometer.ExcitationSource == null) return null;
            var excitationSource = ramanSpectra.Spectrometer.ExcitationSource;
            // srcAnnotations refers to the same list object as ramanSpectra.Annotations, not to a
            // copy.
            List<Annotation> srcAnnotations = (ramanSpectra.Annotations);
            var name = "New Substance";
            var description = string.Empty;
            Substance record;

            if (ramanSpectra.Annotations != null && ramanSpectra.Annotations.Count > 0)
            {
                // FindIndex returns the first annotation whose AutoContentType is
                // IdentificationSuccessful. Its text becomes the substance name; if none is found,
                // "New Substance" stays.
                int pos = srcAnnotations.FindIndex(x => x.AutoContentType == (int)TypeAutoField.IdentificationSuccessful);
                if (pos >= 0) name = srcAnnotations[pos].ContentTextual;

                // The text of the first ApprovalOperator annotation becomes the description;
                // otherwise the description stays empty.
                pos = srcAnnotations.FindIndex(x => x.AutoContentType == (int)TypeAutoField.ApprovalOperator);
                if (pos >= 0) description = srcAnnotations[pos].ContentTextual;
            }
            else
            {
                // With no annotations, the record gets a one-item list holding a new Annotation
                // built from the spectrum's GUID.
                srcAnnotations = new List<Annotation>() { new Annotation(ramanSpectra.GUID) };
            }

            // MixtureFngrPrntR is dereferenced without a check, so a spectrum without a
            // fingerprint mixture throws NullReferenceException here. RatioFPtoHF divides primary
            // by secondary intensity ratio; for example, 2.0 and 0.5 give 4.0.
            record = new Substance()
            {
                GUID = ramanSpectra.GUID,
                DateTimeCreated = DateTime.Now,
                Name = name,
                Description = description,
                RatioFPtoHF = excitationSource != null ? excitationSource.PrimaryIntensityRatio / excitationSource.SecondaryIntensityRatio : 1.0d,
                Annotations = srcAnnotations,
                WavenumbersFngrPrntR = ramanSpectra.MixtureFngrPrntR.Wavenumbers,
                IntensityFngrPrntR = ramanSpectra.MixtureFngrPrntR.Fingerprint,
                IntsWBaseFngrPrntR = ramanSpectra.MixtureFngrPrntR.WithBaseline,
            };

            // The high-frequency arrays are set only when that mixture and its wavenumbers exist.
            // Otherwise the record's high-frequency properties stay as Substance initializes them.
            if (ramanSpectra.MixtureHighFreqR != null && ramanSpectra.MixtureHighFreqR.Wavenumbers != null)
            {
                var startIndex = 0;
                var count = ramanSpectra.MixtureHighFreqR.Wavenumbers.Length - startIndex;
                var wavenumbers = new int[count];
                var intensity = new double[count];
                var intensityWithBaseline = new double[count];

                // Copies into new arrays the length of Wavenumbers, so a 1200-point axis gives
                // three 1200-element arrays. Fingerprint and WithBaseline must be at least that
                // long, or Array.Copy throws ArgumentException.
                Array.Copy(ramanSpectra.MixtureHighFreqR.Wavenumbers, startIndex, wavenumbers, 0, wavenumbers.Length);
                Array.Copy(ramanSpectra.MixtureHighFreqR.Fingerprint, startIndex, intensity, 0, intensity.Length);
                Array.Copy(ramanSpectra.MixtureHighFreqR.WithBaseline, startIndex, intensityWithBaseline, 0, intensityWithBaseline.Length);

                record.WavenumbersHighFreqR = wavenumbers;
                record.IntensityHighFreqR = intensity;
                record.IntsWBaseHighFreqR = intensityWithBaseline;
            }

            return record;
        }

        /// <summary>
        /// Returns every integer from blueBorder to redBorder inclusive, as doubles. (500, 503)
        /// gives [500, 501, 502, 503], equal borders give one element, and reversed borders give an
        /// empty list.
        /// </summary>
        public static List<double> CreateSpace(int blueBorder, int redBorder)
        {
            List<double> space = new List<double>();
            for (int index = blueBorder; index <= redBorder; index ++)
            {
                space.Add(index);
            }

            return space;
        }

        /// <summary>
        /// Inclusive integer sequence like CreateSpace, except that equal or reversed borders
        /// return null instead of one element or an empty result. (500, 503) gives n = 4 and [500,
        /// 501, 502, 503].
        /// </summary>
        public static int[] CreateSpaceInt(int blueBorder, int redBorder)
        {
            if (blueBorder >= redBorder) return null;

            var n = redBorder - blueBorder + 1;
            var numbers = new int[n];
            var nextSequenceNumber = blueBorder;
            
            for (var i = 0; i < n; ++i)
            {
                numbers[i] = nextSequenceNumber;
                ++nextSequenceNumber;
            }

            return numbers;
        }

        /// <summary>
        /// Wraps the dictionary overload for callers that keep only GUIDs. The keys are turned into
        /// a dictionary with empty values, matched with readElement set to true, and the surviving
        /// keys are written back into existing. The element text read along the way is dropped.
        /// Duplicate GUIDs in existing make ToDictionary throw before any matching takes place.
        /// </summary>
        public static bool MatchResourcesWithFound(string folder, string typeName, ref IEnumerable<Guid> existing, IEnumerable<Guid> found, CancellationToken cancellationToken, string source = null)
        {
            if (existing == null) return false;

            var collection = existing.ToDictionary((x) => x, (x) => string.Empty); // Keeps values of the specified element to reduce IO operations
            if (MatchResourcesWithFound(folder, typeName, collection, found, cancellationToken, source, true))
            {
                if (collection != null)
                {
                    existing = collection.Keys;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Brings existing in line with found. Each found GUID gets its entry updated or added,
        /// with the value read from folder/typeName_&lt;guid&gt;.xml, and keys absent from found
        /// are removed. For example, existing {A, B} and found {B, C} give {B, C}, with B
        /// refreshed. A null or empty found clears existing and returns true.
        /// </summary>
        public static bool MatchResourcesWithFound(string folder, string typeName, Dictionary<Guid, string> existing, IEnumerable<Guid> found, CancellationToken cancellationToken, string source = null, bool readElement = true)
        {
            try
            {
                if (existing == null) return false;
                // found is enumerated several times here, in Any, in the loop and in the removal
                // query, so a lazy sequence such as GetAvailableResourcesFromPath is evaluated
                // again each time.
                if (found == null || !found.Any())
                {
                    existing.Clear();
                    return true;
                }

                // When no element name is given, the element read from each file is "Name".
                if (string.IsNullOrEmpty(source)) source = "Name";

                foreach (var guid in found)
                {
                    if (existing.ContainsKey(guid))
                    {
                        // When the file or the element is missing, ExtractObjectElement yields an
                        // empty string, so the GUID is still kept, with an empty value.
                        existing[guid] = readElement ? ExtractObjectElement(GetPath_XML_FromGuid(folder, typeName, guid), source) : string.Empty;
                    }
                    else
                    {
                        existing.Add(guid, readElement ? ExtractObjectElement(GetPath_XML_FromGuid(folder, typeName, guid), source) : string.Empty);
                    }
                    // The OperationCanceledException thrown here is caught by the general catch
                    // below, so cancellation shows up as a false result, not as an exception.
                    // Entries changed before that point stay changed.
                    cancellationToken.ThrowIfCancellationRequested();
                }

                // ToList takes a snapshot of the keys to drop, because removing from a Dictionary
                // while enumerating its Keys throws InvalidOperationException.
                foreach(var guid in existing.Keys.Where(x => !found.Contains(x)).ToList())
                {
                    existing.Remove(guid);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Works like MatchResourcesWithFound, but a found GUID is kept only when its file's filter
        /// element equals criteria, ignoring case. GUIDs whose file cannot be read are also left
        /// out, so they disappear from existing. When neither element reading nor filtering is
        /// wanted, the plain overload does the work.
        /// </summary>
        public static bool MatchResourcesWithFound_WithFilter(string folder, string typeName, Dictionary<Guid, string> existing, IEnumerable<Guid> found, CancellationToken cancellationToken, string filter, string criteria, string source = null, bool readElement = true)
        {
            try
            {
                if (existing == null) return false;
                // Collects the GUIDs that pass, with their values. existing is changed only after
                // every file has been read.
                var foundFilteredValue = new Dictionary<Guid, string>();
                if (found == null || !found.Any())
                {
                    existing.Clear();
                    return true;
                }

                if (string.IsNullOrEmpty(source)) source = "Name";

                bool filtering = false;
                // Filtering applies only when both filter and criteria are non-empty; one empty
                // argument turns it off.
                if (!string.IsNullOrEmpty(filter) && !string.IsNullOrEmpty(criteria)) filtering = true;

                // Each file is opened once, and both the display element and the filter element
                // are read in the same pass through ExtractObjectElements.
                if (readElement || filtering)
                {
                    foreach (var guid in found)
                    {
                        var path = GetPath_XML_FromGuid(folder, typeName, guid);
                        var elementValuePair = new Dictionary<string, string>();
                        var elementValueValidation = string.Empty;
                        // When source and filter name the same element with both options on, the
                        // second Add throws ArgumentException and the method returns false.
                        if (readElement) elementValuePair.Add(source, string.Empty);
                        if (filtering) elementValuePair.Add(filter, string.Empty);
                        
                        // When ExtractObjectElements fails on a file, whether missing or not valid
                        // XML, that GUID is skipped and so removed from existing later.
                        if (ExtractObjectElements(path, elementValuePair))
                        {
                            if (readElement)
                            {
                                elementValueValidation = elementValuePair[source];
                            }

                            // Both sides are lower-cased with the current culture, so criteria
                            // "Approved" matches the text "APPROVED". A missing filter element
                            // leaves an empty value, which never equals the non-empty criteria.
                            if (!filtering || (filtering && criteria.ToLower().Equals(elementValuePair[filter].ToLower())))
                            {
                                foundFilteredValue.Add(guid, elementValueValidation);
                            }

                        }
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                }
                else
                {
                    // With nothing to read or filter, no file needs opening, and the plain
                    // overload does the matching with readElement false.
                    return MatchResourcesWithFound(folder, typeName, existing, found, cancellationToken, source, readElement);
                }

                // Merges the same way as the plain overload: existing keys are updated in place
                // and new ones are added.
                foreach (var item in foundFilteredValue)
                {
                    if (existing.ContainsKey(item.Key))
                    {
                        existing[item.Key] = item.Value;
                    }
                    else
                    {
                        existing.Add(item.Key, item.Value);
                    }
                }

                // Removes every key that did not pass the filter, including GUIDs that are in
                // found but failed the criteria.
                foreach (var guid in existing.Keys.Where(x => !foundFilteredValue.Keys.Contains(x)).ToList())
                {
                    existing.Remove(guid);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies edits from output onto recepient in place and reports whether anything changed.
        /// Two annotations match when they have the same GUID, or the same TemplateGUID where that
        /// is non-empty. For example, recepient [A edited 10:00] and output [A edited 11:00, B]
        /// give A replaced, B appended and a result of true.
        /// </summary>
        public static bool MergeAnnotationChanges(List<Annotation> output, IList<Annotation> recepient)
        {
            // A null or empty output returns false before the pruning step, so an empty change
            // list never deletes recepient entries.
            if (output == null || output.Count == 0 || recepient == null) return false;

            bool modified = false;
            // prune deleted annotations
            foreach(var item in recepient.Where(x => output.FindIndex(y => y.GUID.Equals(x.GUID) || (!y.TemplateGUID.Equals(Guid.Empty) && y.TemplateGUID.Equals(x.TemplateGUID))) == -1).ToList())
            {
                // Removing from recepient inside this loop works because the loop runs over a
                // ToList snapshot. Any recepient entry with no match in output is dropped.
                recepient.Remove(item);
                modified |= true;
            }

            // The inner loop does not stop at the first hit, so every recepient entry matching an
            // output item is checked and may be replaced.
            for (int i = 0; i < output.Count; i++)
            {
                bool replica = false;
                for (int j = 0; j < recepient.Count; j++)
                {
                    // In this pass the TemplateGUID test requires the recepient entry's template
                    // to be non-empty, while the pruning query above tests the output entry's
                    // template.
                    if (recepient[j].GUID.Equals(output[i].GUID) || (!recepient[j].TemplateGUID.Equals(Guid.Empty) && recepient[j].TemplateGUID.Equals(output[i].TemplateGUID)))
                    {
                        replica = true;
                        // Entries whose AutoContentType is one of IsAutoGeneratedIn's codes are
                        // never overwritten. Other matches are replaced only when output's
                        // DateTimeEdited is strictly later, so an equal timestamp keeps
                        // recepient's entry.
                        if (!IsAutoGeneratedIn(recepient[j].AutoContentType) && output[i].DateTimeEdited > recepient[j].DateTimeEdited)
                        {
                            recepient[j] = output[i];
                            modified |= true; // may be any override;
                        }
                    }
                }

                // An output annotation with no counterpart is appended to the end of recepient.
                if (!replica)
                {
                    recepient.Add(output[i]);
                    modified |= true; // a new record;
                }
            }

            return modified;
        }

        #region // Internal Validation

        /// <summary>
        /// Rejects null and "" and returns the value otherwise, so a caller can check and assign in
        /// one expression. Whitespace-only strings pass.
        /// </summary>
        public static string ValidateString(string val, string propertyName)
        {
            if (string.IsNullOrEmpty(val))
            {
                throw new InvalidOperationException($"Could not set {propertyName} - empty string provided.");
            }
            return val;
        }
        /// <summary>
        /// Only null is rejected here; an empty string passes, unlike ValidateString.
        /// </summary>
        public static string ValidateNotNullString(string val, string propertyName)
        {
            if (val == null)
            {
                throw new InvalidOperationException($"Could not set {propertyName} - null string provided.");
            }
            return val;
        }
        /// <summary>
        /// Zero is accepted; only negative values throw.
        /// </summary>
        public static int ValidateInt(int val, string propertyName)
        {
            if (val < 0)
            {
                throw new InvalidOperationException($"Could not set {propertyName}" + string.Format(" - negative value {0} provided.", val));
            }
            return val;
        }
        /// <summary>
        /// Zero and negative values throw; 1 is the smallest accepted value.
        /// </summary>
        public static int ValidateIntNonZero(int val, string propertyName)
        {
            if (val <= 0)
            {
                throw new InvalidOperationException($"Could not set {propertyName}" + string.Format(" - not a positive value {0} provided.", val));
            }
            return val;
        }
        /// <summary>
        /// The negated comparison also rejects NaN, since NaN &gt;= 0 is false; positive infinity
        /// passes.
        /// </summary>
        public static double ValidateDouble(double val, string propertyName)
        {
            if (!(val >= 0))
            {
                throw new InvalidOperationException($"Could not set {propertyName}" + string.Format(" - negative value {0} provided.", val));
            }
            return val;
        }
        /// <summary>
        /// Written as !(val &gt; 0), so 0, -0.0 and NaN throw, while double.Epsilon and positive
        /// infinity pass.
        /// </summary>
        public static double ValidateDoubleNonZero(double val, string propertyName)
        {
            if (!(val > 0))
            {
                throw new InvalidOperationException($"Could not set {propertyName}" + string.Format(" - not a positive value {0} provided.", val));
            }
            return val;
        }
        /// <summary>
        /// The array validators here reject only null; a zero-length array or dictionary is
        /// accepted and returned.
        /// </summary>
        public static double[] ValidateArray(double[] val, string propertyName)
        {
            if (val == null)
            {
                throw new InvalidOperationException($"Could not set {propertyName} - empty array provided.");
            }
            return val;
        }
        public static List<double> ValidateList(List<double> val, string propertyName)
        {
            if (val == null)
            {
                throw new InvalidOperationException($"Could not set {propertyName} - empty array provided.");
            }
            return val;
        }
        public static int[] ValidateArrayInt(int[] val, string propertyName)
        {
            if (val == null)
            {
                throw new InvalidOperationException($"Could not set {propertyName} - empty array provided.");
            }
            return val;
        }
        public static double[,] ValidateArrayTwice(double[,] val, string propertyName)
        {
            if (val == null)
            {
                throw new InvalidOperationException($"Could not set {propertyName} - empty array provided.");
            }
            return val;
        }
        public static Dictionary<int, double> ValidateDictionary(Dictionary<int, double> val, string propertyName)
        {
            if (val == null)
            {
                throw new InvalidOperationException($"Could not set {propertyName} - empty array provided.");
            }
            return val;
        }
        /// <summary>
        /// Enum.IsDefined accepts only exact member values, so combinations of flag members fail.
        /// reference must be an enum whose underlying type is int, or IsDefined throws
        /// ArgumentException instead of the InvalidOperationException below.
        /// </summary>
        public static int ValidateEnum(int val, Type reference, string propertyName)
        {
            if (!Enum.IsDefined(reference, val))
            {
                throw new InvalidOperationException($"Could not set {propertyName}" + string.Format(" - reference {0} is undefined for value {1}", reference.Name, val));
            }
            return val;
        }
        /// <summary>
        /// Result of ValidateEnumOptional for values that are not enum members.
        /// </summary>
        public const int DefaultEmptyEnumPlaceholder = -1;
        /// <summary>
        /// Replaces undefined values with DefaultEmptyEnumPlaceholder and never throws for them;
        /// defined values pass through unchanged.
        /// </summary>
        public static int ValidateEnumOptional(int val, Type reference)
        {
            if (!Enum.IsDefined(reference, val))
            {
                return DefaultEmptyEnumPlaceholder;
            }
            return val;
        }
        /// <summary>
        /// Only a null list is rejected; the elements are not inspected.
        /// </summary>
        public static List<Annotation> ValidateAnnotationsList(List<Annotation> records, string propertyName)
        {
            if (records == null)
                throw new InvalidOperationException($"Could not set list of Annotations {propertyName} - the list is null or contains null elements");
            return records;
        }
        public static CodedAperture ValidateCodedAperture(CodedAperture val, string propertyName)
        {
            if (val == null)
            {
                throw new InvalidOperationException($"Could not set CodedAperture reconstruction engine definitions {propertyName} - null data.");
            }
            return val;
        }
        public static Mixture ValidateMeasurement(Mixture mixture, string propertyName)
        {
            if (mixture == null)
                throw new InvalidOperationException($"Could not set {propertyName}");
            return mixture;
        }

        public static Reference ValidateReference(Reference mixture, string propertyName)
        {
            if (mixture == null)
                throw new InvalidOperationException($"Could not set {propertyName}");
            return mixture;
        }

        public static Excitation ValidateExcitation(Excitation val, string propertyName)
        {
            if (val == null)
            {
                throw new InvalidOperationException($"Could not set Excitation sources calibration characteristics {propertyName} - null data.");
            }
            return val;
        }
        public static Spectrometer.Raman ValidateRamanSpectrometer(Spectrometer.Raman val, string propertyName)
        {
            if (val == null)
            {
                throw new InvalidOperationException($"Could not set Spectrometer details {propertyName} - null data.");
            }
            return val;
        }
        public static StandardLamp ValidateStandardLamp(StandardLamp val, string propertyName)
        {
            if (val == null)
            {
                throw new InvalidOperationException($"Could not set details for a standard peak of the Spectral Lamp {propertyName} - null data.");
            }
            return val;
        }
        public static StandardRaman ValidateStandardRaman(StandardRaman val, string propertyName)
        {
            if (val == null)
            {
                throw new InvalidOperationException($"Could not set details for a standard peak of the Raman reference {propertyName} - null data.");
            }
            return val;
        }
        public static LaserDriver ValidateLaserDriver(LaserDriver val, string propertyName)
        {
            if (val == null)
            {
                throw new InvalidOperationException($"Could not set Laser Driver characteristics {propertyName} - null data.");
            }
            return val;
        }
        public static LaserFactorySet ValidateLaserFactory(LaserFactorySet val, string propertyName)
        {
            if (val == null)
            {
                throw new InvalidOperationException($"Could not set details of Laser Factory adjustment {propertyName} - null data.");
            }
            return val;
        }
        public static RawADC ValidateRawADC(RawADC val, string propertyName)
        {
            if (val == null)
            {
                throw new InvalidOperationException($"Could not set details of Laser Driver ADC values {propertyName} - null data.");
            }
            return val;
        }

        public static TECDriver ValidateTECDriver(TECDriver val, string propertyName)
        {
            if (val == null)
            {
                throw new InvalidOperationException($"Could not set details of TEC Driver settings {propertyName} - null data.");
            }
            return val;
        }

        public static Camera ValidateCamera(Camera val, string propertyName)
        {
            if (val == null)
            {
                throw new InvalidOperationException($"Could not set physical characteristics of the Camera {propertyName} - null data.");
            }
            return val;
        }
        /// <summary>
        /// Runs the full check of CheckValidatableDataset, the serializer round-trip and then the
        /// object's own Validate, and includes its multi-line reason in the exception text.
        /// </summary>
        public static Acquisition ValidateAcquisition(Acquisition val, string propertyName)
        {
            if(!CheckValidatableDataset(val, typeof(Acquisition), out string msg))
            {
                throw new InvalidOperationException($"Could not set acquisition details in {propertyName}:\n{msg}");
            }

            return val;
        }

        #endregion

        /// <summary>
        /// Copies the outer array and clones each row, so row arrays are not shared, while
        /// reference-type elements inside the rows are still shared. Null rows stay null. For
        /// example, [[1, 2], null] becomes a new outer array holding a separate [1, 2] and null.
        /// </summary>
        public static T[][] Clone2DArray<T>(T[][] source)
        {
            if (source == null) return null;

            T[][] newItem = new T[source.Length][];

            for (int i = 0; i < source.Length; i++)
            {
                // Array.Clone returns object, so "as T[]" restores the row type.
                newItem[i] = source[i] == null ? null : source[i].Clone() as T[];
            }

            return newItem;
        }

        /// <summary>
        /// Validation data source solely based on Serialization, which is assumed as a simple Type-Name Structure
        /// </summary>
        /// <param name="validatableObject"></param>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public static bool CheckValidatableDataset_ThrowsExceptions(IValidatableObject validatableObject, Type dataType)
        {
            try
            {
                // The dataset is serialized and deserialized with dataType. The runtime type that
                // comes back must equal dataType exactly, so an instance of a derived type that
                // deserializes as its base fails the check.
                var outputType = ValidateSerialization_ThrowsExceptions(validatableObject, dataType);
                if (dataType.Equals(outputType))
                {
                    if (ValidateObjectDetails(validatableObject, out var results))
                    {
                        return true;
                    }

                    // Each reported line is a result's ErrorMessage followed at once by its member
                    // names joined with ", ".
                    throw new SpectrometerException(
                        "Object is logically invalid: "
                        + Environment.NewLine +
                        string.Join(Environment.NewLine, results.Select(x => x.ErrorMessage + string.Join(", ", x.MemberNames))));
                }

                // Reached when the round-trip produces a different type from the one requested.
                throw new SpectrometerException(
                    "Dataset type " + dataType.FullName + " do not match output from serialization validation: "
                    + outputType.FullName);
            }
            catch (SpectrometerException) { throw; }
            catch (Exception e)
            {
                // Failures other than SpectrometerException, such as XmlSerializer's
                // InvalidOperationException or the null-dataset ArgumentNullException, are wrapped
                // here with the original as inner exception. The catch just above lets this
                // method's own SpectrometerException pass through without being wrapped again.
                throw new SpectrometerException("Dataset of type " + dataType.FullName + " is invalid", e);
            }

        }

        /// <summary>
        /// Validation data source solely based on Serialization, which is assumed as a simple Type-Name Structure
        /// </summary>
        /// <param name="validatableObject"></param>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public static bool CheckValidatableDataset(IValidatableObject validatableObject, Type dataType, out string message)
        {
            message = string.Empty;
            try
            {
                // Same checks as CheckValidatableDataset_ThrowsExceptions, but every failure
                // becomes text in message and the result is false; this method never throws.
                var outputType = ValidateSerialization_ThrowsExceptions(validatableObject, dataType);
                if (dataType.Equals(outputType))
                {
                    if (ValidateObjectDetails(validatableObject, out var results))
                    {
                        return true;
                    }

                    message =
                       "Object is logically invalid: " + Environment.NewLine
                        + message + Environment.NewLine +
                       string.Join(Environment.NewLine, results.Select(x => x.ErrorMessage + string.Join(", ", x.MemberNames)));
                }
                else
                {
                    message = "Dataset type " + dataType.FullName + " do not match output from serialization validation: "
                        + outputType.FullName;
                }
            }
            catch (ArgumentNullException)
            {
                message = "Dataset is empty";
            }
            catch (Exception exc)
            {
                // Any other failure stores the full exception text, stack trace included.
                message = exc.ToString();
            }
            return false;
        }

        /// <summary>
        /// Same check as ValidateObjectDetails, without the list of results.
        /// </summary>
        public static bool ValidateObject(object dataset)
        {
            return ValidateObjectDetails(dataset, out var _);
        }

        /// <summary>
        /// Has three outcomes. Null gives false with one "null" result. An IValidatableObject gives
        /// whatever its Validate returns. Any other object gives false with one result naming its
        /// type, so plain objects never pass. Only Validate is called, so data-annotation
        /// attributes count only when the type's Validate checks them.
        /// </summary>
        public static bool ValidateObjectDetails(object dataset, out List<ValidationResult> results)
        {
            if (dataset == null)
            {
                results = new List<ValidationResult>()
                {
                    new ValidationResult("The object is null")
                };

                return false;
            }

            if (dataset is IValidatableObject target)
            {
                // Results of any collection type are copied into a list; a null result is taken as
                // valid.
                results = target.Validate(new ValidationContext(dataset))?.ToList();
                return results == null || results.Count == 0;
            }

            results = new List<ValidationResult>()
            {
                new ValidationResult("The object is not validatable",
                new List<string>()
                {
                    dataset.GetType().FullName
                })
            };
            return false;
        }

        /// <summary>
        /// Returns the text after "tag:" on a line that starts with it, trimmed. Given the lines
        /// "INFO: ok" and "OUTPUT_PATH: out/report.pdf" with tag OUTPUT_PATH, the result is
        /// "out/report.pdf". The loop does not break, so the last matching line wins.
        /// </summary>
        public static string ParseConsoleOutput(string output, string tag)
        {
            var value = string.Empty;

            if (string.IsNullOrEmpty(output)) return value;
            if (string.IsNullOrEmpty(tag)) return value;

            // offset is the length of "tag:", so Substring(offset) begins just after the colon.
            string token = tag + ":";
            var offset = token.Length;
            if (output.Contains(token))
            {
                // Splits on Windows, old Mac and Unix line endings, so output in any of these
                // styles is read line by line.
                string[] lines = Regex.Split(output, "\r\n|\r|\n");
                if (lines != null && lines.Length > 0)
                {
                    foreach (string line in lines)
                    {
                        if (string.IsNullOrEmpty(line)) continue;

                        var lineTrimmed = line.Trim();
                        // The line must be longer than the token, so a bare "OUTPUT_PATH:" with no
                        // value is skipped rather than giving "". Leading spaces before the tag
                        // are allowed because the line is trimmed first.
                        if (!string.IsNullOrEmpty(lineTrimmed) && lineTrimmed.Length > offset && lineTrimmed.StartsWith(token))
                        {
                            value = lineTrimmed.Substring(offset).Trim();
                        }
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Writes an already prepared dataset to outputUri without any validation of its content.
        /// message is the path on success and the reason on failure, and failures are returned as
        /// false, not thrown.
        /// </summary>
        public static bool SerializeIntoFile(SerializationType type, object dataset, string outputUri, out string message, bool withBOM = true)
        {
            if (dataset == null)
            {
                message = $"Dataset is null";
                return false;
            }

            // A null or empty path, or one with characters from Path.GetInvalidPathChars, is
            // refused before any file access.
            if (!CheckInvalidCharsInStringForPath(outputUri))
            {
                message = "Output path is not valid: " + (outputUri ?? "Empty");
                return false;
            }

            message = outputUri;

            try
            {
                // All writes here hold s_lockFileIO, so they cannot overlap with the locked
                // readers and writers elsewhere in this class.
                lock (s_lockFileIO)
                {
                    switch (type)
                    {
                        case SerializationType.Textual:
                            // Encoding.UTF8 writes a byte order mark, while the overload without
                            // an encoding writes UTF-8 without one; withBOM picks between them.
                            if (withBOM)
                                File.WriteAllText(outputUri, dataset.ToString(), Encoding.UTF8);
                            else
                                File.WriteAllText(outputUri, dataset.ToString());
                            return true;
                        case SerializationType.Binary:
                            // Anything that is not a byte[] becomes null through "as",
                            // File.WriteAllBytes then throws ArgumentNullException, and the catch
                            // below turns that into false.
                            File.WriteAllBytes(outputUri, dataset as byte[]);
                            return true;
                        default:
                            message = "Not supported method for " + type.ToString() + " serialization";
                            return false;
                        // None reports success without touching the disk; the default case before
                        // it handles numeric values outside the enum.
                        case SerializationType.None:
                            return true;

                    }
                }
            }
            catch (Exception exc)
            {
                // The message holds both exc.Message and the full exception text, including the
                // stack trace.
                message = "Cannot write into file for " + type.ToString() + " serialization" + string.Join(Environment.NewLine, exc.Message ?? "No Message", exc.ToString());
                return false;
            }
        }

        /// <summary>
        /// Assuming the given URI here is to a file that exists, attempts to open it using the shell default application
        /// </summary>
        /// <param name="uri"></param>
        public static void TryOpenGeneratedExportFile(String uri)
        {
            // Empty URIs and URIs with characters from Path.GetInvalidPathChars are ignored
            // silently. Otherwise the URI is handed to CommandLineLaunch and started without
            // waiting for it to finish.
            if (!string.IsNullOrEmpty(uri) && CheckInvalidCharsInStringForPath(uri))
            {
                var launch = new CommandLineLaunch(new LaunchParam(uri));
                launch.Process_StartNoWait();
            }
        }

        /// <summary>
        /// Assuming the given URI here is to a file that exists, attempts to open it using the shell default application
        /// </summary>
        /// <param name="uri"></param>
        public static void TryOpenUrl(String uri)
        {
            if (!string.IsNullOrEmpty(uri) && CheckInvalidCharsInStringForPath(uri))
            {
                // Differs from TryOpenGeneratedExportFile only in the extra true passed to
                // CommandLineLaunch; it has the same character check and does not wait either.
                var launch = new CommandLineLaunch(new LaunchParam(uri), true);
                launch.Process_StartNoWait();
            }
        }

        /// <summary>
        /// Selects the SPF2 converter under tools/spf2 and passes "-vc" when dataType is exactly
        /// Spectrometer.Raman, or "-v" for any other type. The overload below then adds the input
        /// and output paths.
        /// </summary>
        public static bool SerializeBinary_SPF2_object(object dataset, Type dataType, Guid guid, string outputUri, out string message)
        {
            bool isCalibration = dataType.Equals(typeof(Thorlabs.SpectraData.Spectrometer.Raman));

            var launchParam = new LaunchParam(System.IO.Path.Combine("tools", "spf2", "ReportThorSpectra.exe"), string.Join(" ", new string[]
            {
                isCalibration ? "-vc" : "-v",
            }));

            return SerializeBinary_SPF2_object(dataset, dataType, guid, outputUri, out message, launchParam);
        }

        /// <summary>
        /// Runs the export in four steps. The validated dataset is serialized to a temporary XML
        /// file, the converter is run with -i &lt;temp&gt; and -o &lt;outputUri&gt;, and the call
        /// succeeds only when the tool's exit code equals ToolSuccessCode. The temporary file is
        /// deleted in the finally block on every path.
        /// </summary>
        public static bool SerializeBinary_SPF2_object(object dataset, Type dataType, Guid guid, string outputUri, out string message, LaunchParam launchParam)
        {
            message = outputUri;
            if (!CheckInvalidCharsInStringForPath(outputUri))
            {
                message = "Output path is not valid: " + (outputUri ?? "Empty");
            }

            // Gives a path of the form <temp>/<assembly name>_Export/<guid>.xml, so it is the same
            // for every export of one GUID. CreateTempPath returns "" when it cannot build a path.
            string tempStorage = CreateTempPath("Export", ID(guid), WorkingExtension);

            try
            {
                // object category check here, as unormalized serialized Type names may not be validated using ValidateSerialization;
                if (!ValidateObjectDetails(dataset, out var results))
                {
                    message = "Dataset is not valid: " +
                        Environment.NewLine +
                        string.Join(Environment.NewLine, results.Select(x => x.ErrorMessage + string.Join(", ", x.MemberNames)));
                    return false;
                }

                // XmlSerializer is built for dataType, so dataset must be that type or one the
                // serializer knows as derived; otherwise Serialize throws
                // InvalidOperationException.
                var serializer = new XmlSerializer(dataType);

                bool serialized = false;
                // A leftover temporary file is deleted and the new one written while holding the
                // lock. The tool then runs outside the lock, so its run does not block other file
                // access in this class.
                lock (s_lockFileIO)
                {
                    if (File.Exists(tempStorage))
                    {
                        File.Delete(tempStorage);
                    }

                    serialized = SerializeDataStream_XML(dataset, serializer, tempStorage);
                }

                if (serialized && launchParam != null)
                {
                    // Adds the temporary input and the final output to launchParam. The same
                    // LaunchParam object is changed, so passing one instance into several calls
                    // adds arguments each time.
                    launchParam.RegisterArgumentPath(tempStorage, "-i");
                    launchParam.RegisterArgumentPath(outputUri, "-o");
                    var launch = new CommandLineLaunch(launchParam);
                    // Blocks until the process exits. The tool's own message replaces message
                    // whether or not the exit code means success.
                    var result = launch.Process_StartAndWait();

                    message = launch.LatestOperationMessage;
                    return result == ToolSuccessCode;
                }
                else
                {
                    return serialized;
                }
            }
            catch (InvalidOperationException exc)
            {
                // XmlSerializer reports most problems as InvalidOperationException with the real
                // cause as inner exception, so the inner message is added to the text as well.
                message = string.Join(Environment.NewLine,
                    exc.Message ?? "No Message",
                    exc.InnerException == null ? "No inner Exception" : exc.InnerException.Message ?? "No inner details",
                    exc.ToString()
                 );
            }
            catch (Exception exc)
            {
                message = string.Join(Environment.NewLine, exc.Message ?? "No Message", exc.ToString());
            }
            finally
            {
                // Runs after the return statements above as well, so the temporary XML is removed
                // after a successful conversion too.
                if (File.Exists(tempStorage))
                {
                    File.Delete(tempStorage);
                }
            }

            return false;
        }

        /// <summary>
        /// Serialization of any IBinaryRepresentation dataset object with external library API access (using dynamically loaded library DLL)
        /// </summary>
        /// <param name="dataset"></param>
        /// <param name="outputUri"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool SerializeBinary_SPF2(IBinaryRepresentation dataset, string outputUri, out string message)
        {
            // object category check here, as unormalized serialized Type names may not be validated using ValidateSerialization;
            if (!ValidateObjectDetails(dataset, out var results))
            {
                message = "Dataset is not valid: " +
                    Environment.NewLine +
                    string.Join(Environment.NewLine, results.Select(x => x.ErrorMessage + string.Join(", ", x.MemberNames)));
                return false;
            }

            // len is filled by the call. The data is refused when the array is null or empty or
            // when the reported length is zero.
            uint len = 0;
            var representation = dataset.GetBinaryRepresentation_SPF2(true, ref len);

            if (representation == null || representation.Length == 0 || len == 0)
            {
                message = "Cannot gather data for binary export";
                return false;
            }

            // Writes through SerializeIntoFile with Binary, which takes the representation as
            // byte[]. With the default withBOM this path is never affected by encoding.
            return SerializeIntoFile(SerializationType.Binary, representation, outputUri, out message);
        }

        /// <summary>
        /// Serialization of a dataset object into a temporary XML file, converted by the given external tool
        /// </summary>
        /// <param name="dataset"></param>
        /// <param name="dataType"></param>
        /// <param name="guid"></param>
        /// <param name="outputUri"></param>
        /// <param name="message"></param>
        /// <param name="launchParam"></param>
        /// <returns></returns>
        public static bool SerializeBinary_JDX_object(object dataset, Type dataType, Guid guid, string outputUri, out string message, LaunchParam launchParam)
        {
            // Same sequence as the SPF2 export overload with a LaunchParam. Here a null
            // launchParam or a failed serialization ends at the final return false, so true means
            // only that the tool returned ToolSuccessCode.
            message = outputUri;
            if (!CheckInvalidCharsInStringForPath(outputUri))
            {
                message = "Output path is not valid: " + (outputUri ?? "Empty");
            }

            string tempStorage = CreateTempPath("Export", ID(guid), WorkingExtension);

            try
            {
                // object category check here, as unormalized serialized Type names may not be validated using ValidateSerialization;
                if (!ValidateObjectDetails(dataset, out var results))
                {
                    message = "Dataset is not valid: " +
                        Environment.NewLine +
                        string.Join(Environment.NewLine, results.Select(x => x.ErrorMessage + string.Join(", ", x.MemberNames)));
                    return false;
                }

                var serializer = new XmlSerializer(dataType);

                bool serialized = false;
                lock (s_lockFileIO)
                {
                    if (File.Exists(tempStorage))
                    {
                        File.Delete(tempStorage);
                    }

                    serialized = SerializeDataStream_XML(dataset, serializer, tempStorage);
                }

                if (serialized && launchParam != null)
                {
                    launchParam.RegisterArgumentPath(tempStorage, "-i");
                    launchParam.RegisterArgumentPath(outputUri, "-o");
                    var launch = new CommandLineLaunch(launchParam);
                    var result = launch.Process_StartAndWait();

                    message = launch.LatestOperationMessage;
                    return result == ToolSuccessCode;
                }
            }
            catch (InvalidOperationException exc)
            {
                message = string.Join(Environment.NewLine,
                    exc.Message ?? "No Message",
                    exc.InnerException == null ? "No inner Exception" : exc.InnerException.Message ?? "No inner details",
                    exc.ToString()
                 );
            }
            catch (Exception exc)
            {
                message = string.Join(Environment.NewLine, exc.Message ?? "No Message", exc.ToString());
            }
            finally
            {
                if (File.Exists(tempStorage))
                {
                    File.Delete(tempStorage);
                }
            }

            return false;
        }

        public static bool SerializeTextual_CSV(ITexturalRepresentation dataset, string outputUri, out string message)
        {
            // object category check here, as unormalized serialized Type names may not be validated using ValidateSerialization;
            if (!ValidateObjectDetails(dataset, out var results))
            {
                message = "Dataset is not valid: " +
                    Environment.NewLine +
                    string.Join(Environment.NewLine, results.Select(x => x.ErrorMessage + string.Join(", ", x.MemberNames)));
                return false;
            }

            uint len = 0;
            // len is filled by the call. The output is refused when the text is null or empty or
            // the reported length is zero.
            var representation = dataset.GetTextualRepresentation_CSV(true, ref len);

            if (representation == null || representation.Length == 0 || len == 0)
            {
                message = "Cannot gather data for textual export";
                return false;
            }

            // SerializeIntoFile writes representation.ToString() as UTF-8 with a byte order mark
            // by default.
            return SerializeIntoFile(SerializationType.Textual, representation, outputUri, out message);
        }

        public static bool SerializeBinary_PDF_object(Spectrometer.Raman dataset, Guid guid, string outputUri, out string message)
        {
            // Calls the overload that takes object and Type, which builds the launch settings for
            // the PDF report tool.
            return SerializeBinary_PDF_object(dataset, typeof(Thorlabs.SpectraData.Spectrometer.Raman), guid, outputUri, out message);
        }

        //automatically resolve dataset package behind the scene, based on dataset type given to the method;
        public static bool SerializeBinary_PDF_object(object dataset, Type dataType, Guid guid, string outputUri, out string message)
        {
            if (dataset != null)
            {
                // The runtime type of dataset decides: only a Spectrometer.Raman or a subclass is
                // exported, and anything else, null included, gets the "not supported" message.
                if(dataset is Spectrometer.Raman calibration)
                {
                    // The PDF tool sits under tools/pdf and always receives "-vc"; the input and
                    // output arguments are added by the overload below.
                    var launchParam = new LaunchParam(System.IO.Path.Combine("tools", "pdf", "ThorReportPDF.exe"), string.Join(" ", new string[]
                    {
                        "-vc",
                    }));

                    return SerializeBinary_PDF_object(calibration, guid, outputUri, out message, launchParam);
                }
            }

            message = $"Dataset type is not supported for export into PDF";

            return false;
        }

        /// <summary>
        /// Serialization of a Raman calibration dataset into PDF using an external report tool
        /// Approach: Serialize to a temporary XML file, which is passed to the tool together with the output path
        /// </summary>
        /// <param name="dataset"></param>
        /// <param name="guid"></param>
        /// <param name="outputUri"></param>
        /// <param name="message"></param>
        /// <param name="launchParam"></param>
        /// <returns></returns>
        public static bool SerializeBinary_PDF_object(Spectrometer.Raman dataset, Guid guid, string outputUri, out string message, LaunchParam launchParam)
        {
            // Same temp-XML-plus-tool sequence as the SPF2 export, with the serializer fixed to
            // Spectrometer.Raman. A null launchParam ends at the final return false.
            message = outputUri;
            if (!CheckInvalidCharsInStringForPath(outputUri))
            {
                message = "Output path is not valid: " + (outputUri ?? "Empty");
            }

            var fileName_temp = "Export";
            string tempStorage = CreateTempPath(fileName_temp, ID(guid), WorkingExtension);

            try
            {
                // object category check here, as unormalized serialized Type names may not be validated using ValidateSerialization;
                if (!ValidateObjectDetails(dataset, out var results))
                {
                    message = "Dataset is not valid: " +
                        Environment.NewLine +
                        string.Join(Environment.NewLine, results.Select(x => x.ErrorMessage + string.Join(", ", x.MemberNames)));
                    return false;
                }

                // The serializer is built for the declared Raman type, whatever runtime subtype
                // dataset has.
                var serializer = new XmlSerializer(typeof(Spectrometer.Raman));

                bool serialized = false;
                lock (s_lockFileIO)
                {
                    if (File.Exists(tempStorage))
                    {
                        File.Delete(tempStorage);
                    }

                    serialized = SerializeDataStream_XML(dataset, serializer, tempStorage);
                }

                // A false result here falls through the finally that deletes the temporary file
                // and reaches return false.
                if (serialized && launchParam != null)
                {
                    launchParam.RegisterArgumentPath(tempStorage, "-i");
                    launchParam.RegisterArgumentPath(outputUri, "-o");
                    var launch = new CommandLineLaunch(launchParam);
                    var result = launch.Process_StartAndWait();

                    message = launch.LatestOperationMessage;
                    return result == ToolSuccessCode;
                }
            }
            catch (InvalidOperationException exc)
            {
                message = string.Join(Environment.NewLine,
                    exc.Message ?? "No Message",
                    exc.InnerException == null ? "No inner Exception" : exc.InnerException.Message ?? "No inner details",
                    exc.ToString()
                 );
            }
            catch (Exception exc)
            {
                message = string.Join(Environment.NewLine, exc.Message ?? "No Message", exc.ToString());
            }
            finally
            {
                if (File.Exists(tempStorage))
                {
                    File.Delete(tempStorage);
                }
            }

            return false;
        }

        /// <summary>
        /// Adds existing files into an existing ZIP, each under its bare file name, and can delete
        /// the sources afterwards. Exceptions from file or archive access are not caught and reach
        /// the caller. The result is true even when no item was added.
        /// </summary>
        public static bool ArchiveFiles_ZIP(IEnumerable<string> itemsUri, string outputUri, out string message, bool deleteSources = true)
        {
            message = string.Empty;

            if (itemsUri == null)
            {
                message = $"Cannot archive empty collection of images";
                return false;
            }

            // The archive must already exist. This method only updates archives; it never creates
            // a new one.
            if (!CheckInvalidCharsInStringForPath(outputUri) || !File.Exists(outputUri))
            {
                message = $"Cannot find target path: " + (outputUri ?? "empty");
                return false;
            }

            // The archive is opened in Update mode and all changes are written when it is disposed
            // at the end of the using block, while the lock is still held.
            lock (s_lockFileIO)
            {
                using (var fileStreamZip = new FileStream(outputUri, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    using (var archive = new ZipArchive(fileStreamZip, ZipArchiveMode.Update))
                    {
                        foreach (var imageFilename in itemsUri)
                        {
                            // Null, empty or missing item paths are skipped silently.
                            if (!string.IsNullOrEmpty(imageFilename) && File.Exists(imageFilename))
                            {
                                var itemFilename = System.IO.Path.GetFileName(imageFilename);
                                var folderPath = System.IO.Path.GetDirectoryName(imageFilename);

                                // Entries are matched by Name, which ignores folders inside the
                                // archive. Two sources with the same file name from different
                                // folders therefore end with only the later one stored.
                                if (archive.Entries != null && archive.Entries.Count > 0)
                                {
                                    var oldEntry = archive.Entries.FirstOrDefault((x) => x.Name.Equals(itemFilename));
                                    if (oldEntry != null) oldEntry.Delete();
                                }

                                // The entry name is just the file name, so the folder structure of
                                // the sources is not kept inside the archive.
                                var entry = archive.CreateEntryFromFile(imageFilename, itemFilename);

                                // A source is deleted only after its entry was created. Its folder
                                // is then removed, non-recursively, when nothing is left in it.
                                if (deleteSources && entry != null)
                                {
                                    File.Delete(imageFilename);

                                    if (Directory.Exists(folderPath))
                                    {
                                        var folderItems = Directory.GetFileSystemEntries(folderPath);
                                        if (folderItems == null || folderItems.Length == 0) Directory.Delete(folderPath, false);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Unpack all content of given ZIP to a temporary folder
        /// </summary>
        /// <param name="dataset"></param>
        /// <param name="outputPath"></param>
        /// <returns></returns>
        public static string TempBinaryStorage_unZIP(byte[] dataset, string outputPath, Encoding encoding)
        {
            // Null or empty input returns "" without touching the disk.
            if (dataset != null && dataset.Length > 0)
            {
                // An empty or invalid outputPath is replaced by <temp>/<assembly name>_<new
                // guid>/CalibrationDirectories. Only its parent folder is created here, and the
                // rest is created as entries are written.
                if (!CheckInvalidCharsInStringForPath(outputPath))
                {
                    outputPath = CreateTempPath($"{ID(Guid.NewGuid())}", $"CalibrationDirectories", string.Empty);
                }

                using (var datasetStream = new MemoryStream(dataset))
                {
                    //System.Text.Encoding use: https://stackoverflow.com/questions/19710384/how-to-zip-and-unzip-files-with-non-english-names-using-c-sharp
                    using (var archive = new ZipArchive(datasetStream, ZipArchiveMode.Read, false, encoding))
                    {
                        // rootPath is the full output path with a trailing separator. Without that
                        // separator, an entry resolving to "/tmp/out2/x" would pass a prefix test
                        // against "/tmp/out".
                        lock (s_lockFileIO)
                        {
                            var rootPath = Path.GetFullPath(outputPath);
                            if (!rootPath.EndsWith(Path.DirectorySeparatorChar.ToString())) rootPath += Path.DirectorySeparatorChar;

                            foreach (ZipArchiveEntry entry in archive.Entries)
                            {
                                // Gets the full path to ensure that relative segments are removed.
                                string destinationPath = Path.GetFullPath(Path.Combine(outputPath, entry.FullName));
                                // Entries whose full path resolves outside rootPath, such as
                                // "../x.txt", are skipped, so nothing is written outside the
                                // output folder. The comparison ignores case.
                                if (!destinationPath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase)) continue;

                                // Creates each entry's containing folder first, since ZIP files
                                // need not list folder entries before the files in them.
                                var folderName = Path.GetDirectoryName(destinationPath);

                                if (CheckInvalidCharsInStringForPath(folderName))
                                {
                                    Directory.CreateDirectory(folderName);
                                }

                                // Entries ending in a separator are folder entries, which only
                                // need the CreateDirectory above. Every other entry is copied out
                                // as a file.
                                if (!destinationPath.EndsWith("\\") && !destinationPath.EndsWith("/"))
                                {
                                    using (Stream stream = entry.Open())
                                    {
                                        // FileMode.Create overwrites a file already at that path,
                                        // so unpacking twice into the same folder replaces earlier
                                        // copies.
                                        using (FileStream fileStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                                        {
                                            stream.CopyTo(fileStream);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Returns the folder actually used, which is the generated temporary path when
                // outputPath was replaced.
                return outputPath;
            }

            return string.Empty;
        }

        #region // Storage I/O

        /// <summary>
        /// Returns the text of the first child element of the root that has the given name. For
        /// &lt;RamanSpectra&gt;&lt;Name&gt;Sample 1&lt;/Name&gt;…&lt;/RamanSpectra&gt; with element
        /// "Name" the result is "Sample 1". Deeper elements are not searched. Any failure, or an
        /// absent element, gives "".
        /// </summary>
        public static string ExtractObjectElement(string xmlFile, string element)
        {
            var result = string.Empty;
            if (string.IsNullOrEmpty(element)) return result;
            if (!CheckInvalidCharsInStringForPath(xmlFile)) return result;

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // Setting XmlResolver to null stops XmlDocument from resolving external DTDs or
                // entities while loading.
                xmlDoc.XmlResolver = null;
                lock (s_lockFileIO)
                {
                    using (Stream xmlData = new FileStream(xmlFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        xmlDoc.Load(xmlData);
                        if (xmlDoc.DocumentElement != null)
                        {
                            // The indexer returns the first direct child whose name matches
                            // exactly, including any prefix, so namespaced element names must be
                            // given with their prefix.
                            if (xmlDoc.DocumentElement?[element] != null)
                            {
                                // First value only available for specific property use-case
                                result = xmlDoc.DocumentElement?[element].InnerText;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return result;
            }

            return result;
        }

        /// <summary>
        /// Fills the given dictionary in place, one value per key. Keys whose element is absent
        /// keep the value they already had, and only the first direct child of the root with each
        /// name is read.
        /// </summary>
        public static bool ExtractObjectElements(string xmlFileUri, Dictionary<string, string> elementValue)
        {
            if (elementValue == null) return false;
            // An empty request returns true without opening the file, and a null dictionary
            // returns false.
            if (elementValue.Count == 0) return true;

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                lock (s_lockFileIO)
                {
                    using (Stream xmlData = new FileStream(xmlFileUri, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        xmlDoc.Load(xmlData);
                        // The keys are copied with ToList because assigning a value while
                        // enumerating Keys directly throws InvalidOperationException.
                        foreach (var element in elementValue.Keys.ToList())
                        {
                            if (xmlDoc.DocumentElement != null)
                            {
                                if (xmlDoc.DocumentElement?[element] != null)
                                {
                                    // First value only available for specific property use-case
                                    elementValue[element] = xmlDoc.DocumentElement?[element].InnerText;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stores the GUID in the same lowercase hyphenated form as file names.
        /// </summary>
        public static bool UpdateObjectElement(string xmlFile, string element, Guid cast, string timestamp = null)
        {
            return UpdateObjectElement(xmlFile, element, ID(cast), timestamp);
        }

        /// <summary>
        /// Sets the text of a direct child of the root and, when something changed and timestamp
        /// names an element, sets that element to the current time. The file is rewritten only
        /// after a change. The result is true when nothing needed changing and false on bad
        /// arguments or any exception. An empty value is refused, so this method cannot clear an
        /// element.
        /// </summary>
        public static bool UpdateObjectElement(string xmlFile, string element, string cast, string timestamp = null)
        {
            if (string.IsNullOrEmpty(cast) || string.IsNullOrEmpty(element)) return false;
            if (!CheckInvalidCharsInStringForPath(xmlFile)) return false;

            try
            {
                bool modified = false;
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                lock (s_lockFileIO)
                {
                    using (Stream xmlData = new FileStream(xmlFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        xmlDoc.Load(xmlData);
                        // Only the first matching node whose text differs is changed; see
                        // UpdateXmlNode_Single.
                        modified |= UpdateXmlNode_Single(xmlDoc, element, cast);
                        if (modified && !string.IsNullOrEmpty(timestamp))
                        {
                            // The round-trip format writes local time with its UTC offset as ISO
                            // 8601 text. The timestamp update is tried only after the main element
                            // actually changed.
                            UpdateXmlNode_Single(xmlDoc, timestamp, XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.RoundtripKind));
                        }
                    }
                }

                lock (s_lockFileIO)
                {
                    if (modified)
                    {
                        // FileMode.Create truncates the file and the whole document is saved
                        // again, so any text outside what XmlDocument keeps is lost.
                        using (Stream xmlData = new FileStream(xmlFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                        {
                            xmlDoc.Save(xmlData);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This routine saves the given dataset to an XML file
        /// </summary>
        /// <param name="dataset">object in memory for the dataset</param>
        /// <param name="serializer"></param>
        /// <param name="outputUri">path at where to save XML file</param>
        /// <returns></returns>
        private static bool SerializeDataStream_XML(object dataset, XmlSerializer serializer, string outputUri)
        {
            // Callers must hold s_lockFileIO. FileMode.Create truncates an existing file, and
            // exceptions propagate to the caller, so true means the serializer finished without
            // throwing.
            using (Stream xmlData = new FileStream(outputUri, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                // StreamWriter without an encoding writes UTF-8 without a byte order mark.
                using (TextWriter writer = new StreamWriter(xmlData))
                {
                    serializer.Serialize(writer, dataset);
                }
            }

            return true;
        }

        private static bool SerializeDataStream_ZIP(object dataset, XmlSerializer serializer, string outputUri, string filenameXML)
        {
            // Opens or creates the archive in Update mode. Only the entry named filenameXML is
            // replaced, and all other entries stay. The caller must hold s_lockFileIO.
            using (var fileStreamZip = new FileStream(outputUri, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                using (var archive = new ZipArchive(fileStreamZip, ZipArchiveMode.Update))
                {
                    // Entries are matched by Name only, so an entry with that name inside any
                    // folder of the archive is deleted before the new one is written.
                    if (archive.Entries != null && archive.Entries.Count > 0)
                    {
                        var oldEntry = archive.Entries.FirstOrDefault((x) => x.Name.Equals(filenameXML));
                        if (oldEntry != null) oldEntry.Delete();
                    }
                    // The XML is written straight into the new entry's stream; the archive is
                    // flushed to disk when it is disposed.
                    using (var archivedData = archive.CreateEntry(filenameXML).Open())
                    {
                        using (TextWriter writer = new StreamWriter(archivedData))
                        {
                            serializer.Serialize(writer, dataset);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Validates dataset through IValidatableObject and then writes it under the lock, either
        /// as a ZIP entry or as a plain XML file. message starts as outputUri and keeps that value
        /// on success; on failure it holds the reason. A true result comes from the stream writer
        /// returning normally.
        /// </summary>
        public static bool WriteSerializableObject(object dataset, Type dataType, string outputUri, out string message, bool zipArchive = false, string filenameXML = null)
        {
            message = outputUri;

            if (!CheckInvalidCharsInStringForPath(outputUri))
            {
                message = "Output path is not valid: " + (outputUri ?? "Empty");
            }

            try
            {
                // object category check here, as unormalized serialized Type names may not be validated using ValidateSerialization;
                if (!ValidateObjectDetails(dataset, out var results))
                {
                    message = "Dataset is not valid: " +
                        Environment.NewLine +
                        string.Join(Environment.NewLine, results.Select(x => x.ErrorMessage + string.Join(", ", x.MemberNames)));
                    return false;
                }

                // Constructing XmlSerializer can itself throw InvalidOperationException for types
                // it cannot handle, which the catch below reports.
                var serializer = new XmlSerializer(dataType);

                lock (s_lockFileIO)
                {
                    // ZIP output requires both the flag and a filenameXML valid as a bare file
                    // name. With zipArchive set but filenameXML null or not valid, the XML is
                    // written directly to outputUri.
                    if (zipArchive && CheckInvalidCharsInStringForFilename(filenameXML))
                    {
                        return SerializeDataStream_ZIP(dataset, serializer, outputUri, filenameXML);
                    }
                    else
                    {
                        return SerializeDataStream_XML(dataset, serializer, outputUri);
                    }

                }
            }
            catch (InvalidOperationException exc)
            {
                message = string.Join(Environment.NewLine,
                    exc.Message ?? "No Message",
                    exc.InnerException == null ? "No inner Exception" : exc.InnerException.Message ?? "No inner details",
                    exc.ToString()
                 );
            }
            catch (Exception exc)
            {
                message = string.Join(Environment.NewLine, exc.Message ?? "No Message", exc.ToString());
            }

            return false;
        }

        private static object DeserializeDataStream_XML(string xmlDataUri, Type dataType, ref string message)
        {
            try
            {
                // Returns the deserialized object, or null after appending the error text to
                // message. The caller must hold s_lockFileIO.
                using (Stream xmlData = new FileStream(xmlDataUri, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var serializer = new XmlSerializer(dataType);
                    return serializer.Deserialize(xmlData);
                }
            }
            catch (InvalidOperationException exc)
            {
                message += Environment.NewLine + string.Join(Environment.NewLine,
                    exc.Message ?? "No Message",
                    exc.InnerException == null ? "No inner Exception" : exc.InnerException.Message ?? "No inner details",
                    exc.ToString()
                 );
            }

            catch (Exception exc)
            {
                message += Environment.NewLine + string.Join(Environment.NewLine, exc.Message ?? "No Message", exc.ToString());
            }

            return null;
        }

        private static object DeserializeDataStream_ZIP(string zipDataUri, Type dataType, ref string message)
        {
            try
            {
                using (Stream zipData = new FileStream(zipDataUri, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (ZipArchive archive = new ZipArchive(zipData, ZipArchiveMode.Read))
                    {
                        // Takes the first entry in archive order with an .xml extension, ignoring
                        // case. An archive with no such entry returns null without adding any text
                        // to message.
                        var serializedData = archive.Entries.FirstOrDefault((x) => Path.GetExtension(x.FullName).ToLower().Equals(WorkingExtension));
                        if (serializedData != null)
                        {
                            using (var stream = serializedData.Open())
                            {
                                var serializer = new XmlSerializer(dataType);
                                return serializer.Deserialize(stream);
                            }
                        }
                    }
                }
            }
            catch (InvalidOperationException exc)
            {
                message += Environment.NewLine + string.Join(Environment.NewLine,
                    exc.Message ?? "No Message",
                    exc.InnerException == null ? "No inner Exception" : exc.InnerException.Message ?? "No inner details",
                    exc.ToString()
                 );
            }
            catch (Exception exc)
            {
                message += Environment.NewLine + string.Join(Environment.NewLine, exc.Message ?? "No Message", exc.ToString());
            }

            return null;
        }

        /// <summary>
        /// In general, for all serialized types this is a one shot API;
        /// 1) Each time a XML file is serialized and validated -- any old ZIP is deleted
        /// 2) Each time a serialized object validated -- any optional XML file is deleted
        /// </summary>
        /// <param name="fileDataUri"></param>
        /// <param name="dataType"></param>
        /// <param name="isValid"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static object LoadSerializedObjectWithValidation(string fileDataUri, Type dataType, out bool isValid, out string message)
        {
            // message starts as the path, or "empty", so later failures can prefix it.
            message = string.IsNullOrEmpty(fileDataUri) ? "empty" : fileDataUri;
            isValid = false;
            try
            {
                // A missing file or invalid path returns null at once, with isValid false.
                if (!CheckInvalidCharsInStringForPath(fileDataUri) || !File.Exists(fileDataUri))
                {
                    message = "Given File does not exist at path: " + message;
                    return null;
                }

                var ext = Path.GetExtension(fileDataUri);
                object dataset = null;

                lock (s_lockFileIO)
                {
                    // A ".zip" extension, in any letter case, selects the archive reader; every
                    // other extension is read as plain XML.
                    if (!string.IsNullOrEmpty(ext) && ext.ToLower().Equals(ArchiveExtension))
                    {
                        dataset = DeserializeDataStream_ZIP(fileDataUri, dataType, ref message);
                    }
                    else
                    {
                        dataset = DeserializeDataStream_XML(fileDataUri, dataType, ref message);
                    }
                }

                // A null here means deserialization failed, and the reader has already appended
                // its error text to message.
                if (dataset == null)
                {
                    message = "Cannot open File for reading from given path: " + message;
                    return null;
                }

                // The object is returned only when its Validate passes. An object that
                // deserialized but failed validation still gives null, with the results listed in
                // message.
                isValid = ValidateObjectDetails(dataset, out var results);
                if (isValid)
                {
                    message = string.Empty;
                    return dataset;
                }

                // Each result line is its ErrorMessage followed by the member names joined with ",
                // ".
                message = "Cannot deserialize dataset from given path: " + message + Environment.NewLine +
                    string.Join(Environment.NewLine, results.Select(x => x.ErrorMessage + string.Join(", ", x.MemberNames)));
            }
            catch (InvalidOperationException exc)
            {
                message += Environment.NewLine + string.Join(Environment.NewLine,
                    exc.Message ?? "No Message",
                    exc.InnerException == null ? "No inner Exception" : exc.InnerException.Message ?? "No inner details",
                    exc.ToString()
                 );
            }

            catch (Exception exc)
            {
                message += Environment.NewLine + string.Join(Environment.NewLine, exc.Message ?? "No Message", exc.ToString());
            }

            return null;
        }

        public static T LoadSerializedObjectWithValidation<T> (string fileDataUri)
        {
            var dataset = LoadSerializedObjectWithValidation(fileDataUri, typeof(T), out var isValid, out var message);

            // Succeeds only when the data is valid and of type T.
            if (isValid && dataset is T correct)
            {
                return correct;
            }

            // message is empty only after a successful load, so "Wrong return type" covers a valid
            // object that is not a T.
            throw new SpectrometerException("Failed LoadSerializedObjectWithValidation:\n" 
                + (string.IsNullOrEmpty(message) ? "Wrong return type" : message));
        }

        public static bool ValidationSerialization(string xmlDataUri, Type dataType)
        {
            return ValidationSerializationDetails(xmlDataUri, dataType, out var _);
        }

        public static bool ValidationSerializationDetails(string xmlDataUri, Type dataType, out string message)
        {
            return ValidationSerializationDetailsObject(xmlDataUri, dataType, out message, out var _);
        }

        /// <summary>
        /// Both wrapper methods above end here; the object is null whenever the result is false.
        /// </summary>
        public static bool ValidationSerializationDetailsObject(string xmlDataUri, Type dataType, out string message, out object dataset)
        {
            dataset =  LoadSerializedObjectWithValidation(xmlDataUri, dataType, out bool isValid, out message);
            return isValid;
        }

        /// <summary>
        /// Stores a spectrum as RamanSpectra_&lt;guid&gt;.zip holding the single entry
        /// RamanSpectra_&lt;guid&gt;.xml. The archive goes into the project subfolder when
        /// ProjectGUID parses as a non-empty GUID, and into storage itself otherwise. For storage
        /// "/data" the path is "/data/Project_&lt;p&gt;/RamanSpectra_&lt;g&gt;.zip".
        /// </summary>
        public static bool SerializeRamanSpectra(string storage, RamanSpectra spectrum, out string message)
        {
            if (spectrum == null)
            {
                message = $"Cannot serialize empty measurement dataset";
                return false;
            }

            if (!CheckInvalidCharsInStringForPath(storage) || !Directory.Exists(storage))
            {
                message = "Cannot find storage path: " + (storage ?? "empty");
                return false;
            }

            // The file name uses the lowercase hyphenated GUID form, which
            // GetAvailableResourcesFromPath and GetPath_XMLorZIP_FromGivenProject expect.
            var tempFilepath = GetFilename_WOExtension_FromGuid("RamanSpectra", spectrum.GUID);
            var filenameXML = tempFilepath + WorkingExtension;
            var filenameZip = tempFilepath + ArchiveExtension;

            // Only spectra with a ProjectGUID qualify for removing a same-named archive left
            // directly in storage.
            bool deleteArchive = true;
            if (string.IsNullOrEmpty(spectrum.ProjectGUID))
            {
                deleteArchive = false;
            }

            // The project subfolder is created when missing; it is storage itself when there is no
            // usable project GUID.
            var folder = GetPath_SubFolder_FromProjectGuid(storage, spectrum.ProjectGUID);
            Directory.CreateDirectory(folder);
            var outputUri = System.IO.Path.Combine(folder, filenameZip);
            // Validation and the lock are handled by WriteSerializableObject. An existing archive
            // at this path keeps its other entries and gets the XML entry replaced.
            var isWritten = WriteSerializableObject(spectrum, typeof(RamanSpectra), outputUri, out message, true, filenameXML);

            // Obsolete path
            if (deleteArchive & isWritten)
            {
                try
                {
                    // Runs only after a successful write, and a failed delete is ignored, so the
                    // returned result reflects only the new write.
                    var previousFile = System.IO.Path.Combine(storage, filenameZip);
                    if (File.Exists(previousFile))
                    {
                        File.Delete(previousFile);
                    }
                }
                catch
                {
                }
            }

            return isWritten;
        }

        public static RamanSpectra DeserializeRamanSpectra(string sourceUri, out string message)
        {
            try
            {
                var instance = LoadSerializedObjectWithValidation(sourceUri, typeof(RamanSpectra), out bool isValid, out message);
                // Returns the spectrum only when it deserialized as RamanSpectra and passed
                // validation; otherwise null, with the loader's message.
                if (instance is RamanSpectra spectra && isValid)
                {
                    return spectra;
                }
            }
            catch (Exception)
            {
                message = $"Cannot deserialize object from path: " + sourceUri;
            }
            return null;
        }

        public static bool UploadMeasurementDataset(string measurementStoragePath, out RamanSpectra spectrum, out string message)
        {
            var success = false;
            message = "Deserialization of Raman spectra from file " + measurementStoragePath;
            spectrum = null;
            try
            {
                // The out argument overwrites the initial message, so on failure message holds the
                // loader's reason.
                spectrum = DeserializeRamanSpectra(measurementStoragePath, out message);
                success = spectrum != null;
            }
            catch (ArgumentNullException exc)
            {
                message = $"{(exc.Message ?? "No message")} in {message}";
            }
            catch (FormatException exc)
            {
                message = $"{(exc.Message ?? "No message")} in {message}";
            }
            catch (Exception exc)
            {
                message = $"{(exc.Message ?? "No message")} in {message}";
            }

            return success;
        }

        public static bool UploadMeasurementDataset(string xmlFolder, Guid measurementGUID, Guid projectGUID, out RamanSpectra spectrum, out string message)
        {
            // An empty projectGUID means no project folder; otherwise the lowercase hyphenated
            // form selects Project_<guid>.
            var project = projectGUID.Equals(Guid.Empty) ? string.Empty : ID(projectGUID);

            return UploadMeasurementDataset(GetPath_XMLorZIP_FromGivenProject(xmlFolder, "RamanSpectra", ID(measurementGUID), project), out spectrum, out message);
        }

        public static bool SerializeCalibrationDataset(string storage, Spectrometer.Raman calibration, out string message)
        {
            if (calibration == null)
            {
                message = $"Cannot serialize empty calibration dataset";
                return false;
            }

            if (!CheckInvalidCharsInStringForPath(storage) || !Directory.Exists(storage))
            {
                message = "Cannot find storage path: " + (storage ?? "empty");
                return false;
            }

            // Same layout as SerializeRamanSpectra, but with the prefix "Raman", giving
            // Raman_<guid>.zip with the entry Raman_<guid>.xml.
            var tempFilepath = GetFilename_WOExtension_FromGuid("Raman", calibration.GUID);
            var filenameXML = tempFilepath + WorkingExtension;
            var filenameZip = tempFilepath + ArchiveExtension;

            bool deleteArchive = true;
            if (string.IsNullOrEmpty(calibration.ProjectGUID))
            {
                deleteArchive = false;
            }

            var folder = GetPath_SubFolder_FromProjectGuid(storage, calibration.ProjectGUID);
            Directory.CreateDirectory(folder);
            var outputUri = System.IO.Path.Combine(folder, filenameZip);
            var isWritten = WriteSerializableObject(calibration, typeof(Spectrometer.Raman), outputUri, out message, true, filenameXML);

            // Obsolete path
            if (deleteArchive & isWritten)
            {
                try
                {
                    var previousFile = System.IO.Path.Combine(storage, filenameZip);
                    if (File.Exists(previousFile))
                    {
                        File.Delete(previousFile);
                    }
                }
                catch
                {
                }
            }

            return isWritten;
        }

        /// <summary>
        /// calibration is null whenever isValid is false, because the loader returns null for
        /// invalid data.
        /// </summary>
        public static bool UploadCalibrationDataset(string inputUri, out Spectrometer.Raman calibration, out string message)
        {
            calibration = LoadSerializedObjectWithValidation(inputUri, typeof(Spectrometer.Raman), out bool isValid, out message) as Spectrometer.Raman;
            return isValid;
        }

        public static bool UploadCalibrationDataset(string xmlFolder, string calibrationGUID, out Spectrometer.Raman calibration, out string message, string projectGUID = null)
        {
            var expectedPath = GetPath_XMLorZIP_FromGivenProject(xmlFolder, "Raman", calibrationGUID, projectGUID);
            var success = UploadCalibrationDataset(expectedPath, out calibration, out message);

            if (success)
            {
                // On success message is replaced by the path that was loaded, which shows whether
                // the ZIP or the XML file was used.
                message = expectedPath;
            }

            return success;
        }

        /// <summary>
        /// Checks only the XML round-trip type; unlike CheckValidatableDataset it does not call the
        /// object's Validate.
        /// </summary>
        public static bool ValidateSerialization(object dataset, Type dataType, out string message)
        {
            message = string.Empty;
            try
            {
                var outputType = ValidateSerialization_ThrowsExceptions(dataset, dataType);
                if (dataType.Equals(outputType))
                {
                    return true;
                }
                else 
                {
                    message = "Dataset type " + dataType.FullName + " do not match output from serialization validation: "
                        + outputType.FullName;     
                }
            }
            catch (Exception exc)
            {
                message = exc.ToString();
            }
            return false;
        }

        /// <summary>
        /// Serializes dataset into memory with dataType, reads it back and returns the runtime type
        /// of the result. For a RamanSpectra with typeof(RamanSpectra) it returns
        /// typeof(RamanSpectra). Serializer errors propagate as InvalidOperationException.
        /// </summary>
        public static Type ValidateSerialization_ThrowsExceptions(object dataset, Type dataType)
        {
            if (dataset == null) throw new ArgumentNullException(nameof(dataset));

            Type outputType;
            {
                var serializer = new XmlSerializer(dataType);
                using (var archive = new MemoryStream())
                {
                    serializer.Serialize(archive, dataset);
                    // The stream position is at its end after writing, so it must be rewound
                    // before deserializing, or the reader would find no root element.
                    archive.Seek(0, SeekOrigin.Begin);
                    var deserializer = new XmlSerializer(dataType);
                    var test = deserializer.Deserialize(archive);
                    // A separate deserializer instance is used; the returned type is what callers
                    // compare with dataType.
                    outputType = test.GetType();
                }
            }

            return outputType;
        }

        /// <summary>
        /// XML validation explore the data lines individually using XSD schema file contents;
        /// For current legacy file types use: ValidationSerialization(xml, typeof(RamanSpectra)) or in pair with ValidationShema(xml, uriXsd)
        /// </summary>
        /// <param name="xmlDataUri"></param>
        /// <param name="xsdSchemaUri"></param>
        /// <param name="error"></param>
        public static bool ValidationShema(string xmlDataUri, string xsdSchemaUri, out string error)
        {
            // Runs the schema check while holding the file lock, so the XML cannot be rewritten by
            // this class while it is read.
            lock (s_lockFileIO)
            {
                return ValidationShemaDetails(xmlDataUri, xsdSchemaUri, out error);
            }
        }

        /// <summary>
        /// XML Validation using XSD schema file.
        /// Current use is not recommended, as defining all details in XSD extension with regards to possible TimeStamp values may be unavailable
        /// Use the API invokation parallel to Serialization as in the case above.
        /// </summary>
        /// <param name="xmlDataUri"></param>
        /// <param name="xsdSchemaPath"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        private static bool ValidationShemaDetails(string xmlDataUri, string xsdSchemaPath, out string error)
        {
            // Stops at the first schema error. With no ValidationEventHandler attached to these
            // settings, validation errors are thrown as XmlSchemaValidationException, which is
            // turned into the error text. Other failures, such as a missing file or malformed XML,
            // propagate.
            bool valid = true;
            error = null;
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.Schema;
            // ProcessSchemaLocation lets the reader follow schemaLocation hints in the document,
            // and XmlUrlResolver lets it fetch them.
            settings.ValidationFlags = XmlSchemaValidationFlags.ProcessInlineSchema | XmlSchemaValidationFlags.ProcessSchemaLocation | XmlSchemaValidationFlags.ReportValidationWarnings;
            settings.XmlResolver = new XmlUrlResolver();
            // Target namespace
            settings.Schemas.Add(@"https://schemas.vendor.example", xsdSchemaPath);
            // Type of validation we would like to do
            settings.ValidationType = ValidationType.Schema;

            using (Stream xmlData = new FileStream(xmlDataUri, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (var reader = XmlReader.Create(xmlData, settings))
                {
                    var doc = new XmlDocument();
                    try
                    {
                        // Loading drives the validating reader through the whole document; schema
                        // checking happens during this call.
                        doc.Load(reader);
                    }
                    catch (XmlSchemaValidationException exc)
                    {
                        // The error text is the source URI, "line: N; Position: M" and the
                        // message, joined by "\n\r".
                        error = string.Join("\n\r", exc.SourceUri, "line: " + exc.LineNumber.ToString() + "; Position: " + exc.LinePosition.ToString(), exc.Message ?? "No Message");
                        valid = false;
                    }
                    finally
                    {
                        reader.Close();
                    }
                }
            }

            return valid;
        }

        #endregion

        #region // Path Routines

        /// <summary>
        /// True for a non-empty string with no character from Path.GetInvalidPathChars. Wildcards
        /// and other characters that are invalid only in file names are not rejected here.
        /// </summary>
        public static bool CheckInvalidCharsInStringForPath(string pathCandidate)
        {
            try
            {
                return !string.IsNullOrEmpty(pathCandidate) && pathCandidate.IndexOfAny(Path.GetInvalidPathChars()) < 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Also rejects directory separators, so "Raman_x.xml" passes while "a/b.xml" fails.
        /// </summary>
        public static bool CheckInvalidCharsInStringForFilename(string filenameCandidate)
        {
            try
            {
                return !string.IsNullOrEmpty(filenameCandidate) 
                    && filenameCandidate.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 
                    && filenameCandidate.IndexOfAny(Path.GetInvalidPathChars()) < 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes every invalid path character; null or "" gives "". Each character is removed one
        /// by one, so the string is rebuilt once per entry in the invalid set.
        /// </summary>
        public static string FilterInvalidCharsInStringForPath(string pathCandidate)
        {
            var returnPath = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(pathCandidate)) return returnPath;
                var invalidPathChars = Path.GetInvalidPathChars();
                foreach (var chr in invalidPathChars)
                {
                    pathCandidate = pathCandidate.Replace(chr.ToString(), "");
                }
                return pathCandidate;
            }
            catch (Exception)
            {
                return returnPath;
            }
        }

        /// <summary>
        /// Removes both file-name and path characters, so separators disappear as well; "Project/1"
        /// becomes "Project1".
        /// </summary>
        public static string FilterInvalidCharsInStringForFilename(string filenameCandidate)
        {
            var returnPath = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(filenameCandidate)) return returnPath;

                var invalidPathChars = new string(Path.GetInvalidFileNameChars())
                    + new string(Path.GetInvalidPathChars());
                for (int i = 0; i < invalidPathChars.Length; i++)
                {
                    var chr = invalidPathChars[i];
                    filenameCandidate = filenameCandidate.Replace(chr.ToString(), "");
                }
                
                return filenameCandidate;
            }
            catch (Exception)
            {
                return returnPath;
            }
        }

        /// <summary>
        /// A text that parses as a non-empty GUID gives folder/prefix_&lt;guid&gt;, with the GUID
        /// normalized to lowercase hyphenated form, so "{ABC…}" and "abc…" map to the same name.
        /// Anything else is used as given after removing invalid file-name characters.
        /// </summary>
        public static string GetPath_Folder_FromGuidString(string folder, string prefix, string guidString)
        {
            // A missing prefix also sends the call to the fallback branch, which uses "Dataset".
            if(Guid.TryParse(guidString, out var guid) && !guid.Equals(Guid.Empty) && !string.IsNullOrEmpty(prefix))
            {
                var given = GetFilename_WOExtension_FromGuid(prefix, guid);
                return Path.Combine(folder, given);
            }
            else
            {
                // A missing guidString is replaced by a fresh random GUID, so every such call
                // gives a new name. For example, prefix "Raman" and text "calib-01" give
                // "Raman_calib-01".
                var inverse = string.IsNullOrEmpty(guidString) ? ID(Guid.NewGuid()) : guidString;
                var given = FilterInvalidCharsInStringForFilename((string.IsNullOrEmpty(prefix) ? "Dataset" : prefix) + "_" + inverse);

                return string.IsNullOrEmpty(folder) ? given : Path.Combine(folder, given); 
            }
        }

        /// <summary>
        /// prefix + "_" + lowercase hyphenated GUID, for example "Raman_&lt;guid&gt;". Every stored
        /// file name in this class is built from it.
        /// </summary>
        static Func<string, Guid, string> GetFilename_WOExtension_FromGuid = (prefix, guid) => prefix + @"_" + ID(guid);
        
        /// <summary>
        /// Both builders join the GUID-based name to folder with a fixed extension, ".xml" or
        /// ".zip", equal to WorkingExtension and ArchiveExtension.
        /// </summary>
        public static Func<string, string, Guid, string> GetPath_XML_FromGuid = (folder, prefix, guid) => Path.Combine(folder, GetFilename_WOExtension_FromGuid(prefix, guid) + @".xml");
        public static Func<string, string, Guid, string> GetPath_ZIP_FromGuid = (folder, prefix, guid) => Path.Combine(folder, GetFilename_WOExtension_FromGuid(prefix, guid) + @".zip");

        /// <summary>
        /// Produces "Project_&lt;p&gt;/RamanSpectra_&lt;d&gt;.zip", the same relative location
        /// inside storage that SerializeRamanSpectra writes to. The StoragePath annotation shows
        /// this text.
        /// </summary>
        private static string GetPath_FolderFile_Relative(Guid projectGUID, Guid datasetGuid)
        {
            var folder = GetFilename_WOExtension_FromGuid("Project", projectGUID);
            return Path.Combine(folder, GetFilename_WOExtension_FromGuid("RamanSpectra", datasetGuid) + ArchiveExtension);
        }

        /// <summary>
        /// Throws SpectrometerException for an invalid storage path. A missing project text, or one
        /// that is not a non-empty GUID, gives storage itself; a valid one gives
        /// storage/Project_&lt;guid&gt;.
        /// </summary>
        public static string GetPath_SubFolder_FromProjectGuid(string storage, string guidProjectString = null) 
        {
            if (!CheckInvalidCharsInStringForPath(storage))
            {
                throw new SpectrometerException("Cannot build path for dataset, because given storage is not valid: " + storage);
            }

            var prefix = "Project";
            if (string.IsNullOrEmpty(guidProjectString))
            {
                return storage;
            }

            // Parsing normalizes the GUID, so brace or uppercase forms map to the same lowercase
            // folder name.
            if (Guid.TryParse(guidProjectString, out var guid) && !guid.Equals(Guid.Empty))
            {
                return Path.Combine(storage, GetFilename_WOExtension_FromGuid(prefix, guid));
            }
            else
            {
                return storage;
            }
        }

        /// <summary>
        /// Both methods append the extension to the name from GetPath_Folder_FromGuidString and so
        /// follow its fallback rules for text that is not a GUID.
        /// </summary>
        public static string GetPath_XML_FromGuidString(string folder, string prefix, string guidString)
        {
            return GetPath_Folder_FromGuidString(folder, prefix, guidString) + WorkingExtension;
        }

        public static string GetPath_ZIP_FromGuidString(string folder, string prefix, string guidString)
        {
            return GetPath_Folder_FromGuidString(folder, prefix, guidString) + ArchiveExtension;
        }

        /// <summary>
        /// Archive has a priority over binary XML files
        /// </summary>
        /// <param name="logDataStorage"></param>
        /// <param name="datasetType"></param>
        /// <param name="measurementGUID"></param>
        /// <param name="projectGUID"></param>
        /// <returns></returns>
        public static string GetPath_XMLorZIP_FromGivenProject(string logDataStorage, string datasetType, string measurementGUID, string projectGUID)
        {
            // Without a project, files are looked up directly in logDataStorage; with one, inside
            // its Project_<…> folder built by GetPath_Folder_FromGuidString.
            string storage;
            if (string.IsNullOrEmpty(projectGUID))
            {
                storage = logDataStorage;
            }
            else
            {
                storage = GetPath_Folder_FromGuidString(logDataStorage, "Project", projectGUID);
            }

            var expectedXML = GetPath_XML_FromGuidString(storage, datasetType, measurementGUID);

            var expectedXMLArchived = GetPath_ZIP_FromGuidString(storage, datasetType, measurementGUID);
            // The ZIP is preferred when it exists. Otherwise the XML path is returned even when
            // that file does not exist either, and the loader then reports it as missing.
            if (File.Exists(expectedXMLArchived))
            {
                return expectedXMLArchived;
            }

            return expectedXML;
        }

        /// <summary>
        /// An iterator, so nothing runs until the result is enumerated, and each new enumeration
        /// lists the folder again. A file such as "Raman_&lt;guid&gt;.xml" yields its GUID;
        /// "Raman_backup.xml" is skipped.
        /// </summary>
        public static IEnumerable<Guid> GetAvailableResourcesFromPath(string folder, string typeName, string extension = @".xml")
        {
            string[] files = null;
            Regex pattern = null;
            try
            {
                if (CheckInvalidCharsInStringForPath(folder) && Directory.Exists(folder))
                {
                    // The wildcard pre-filter looks only at the top folder; the regex below then
                    // keeps only names whose part after the underscore is GUID-shaped.
                    files = Directory.GetFiles(folder, typeName + @"_*" + extension, SearchOption.TopDirectoryOnly);
                    pattern = new Regex(GuidMaskFileUri(typeName, extension), RegexOptions.IgnoreCase);
                }
            }
            catch (Exception)
            {
            }

            // An invalid or missing folder, or a listing that threw, ends the sequence empty
            // without reporting an error.
            if (files == null || files.Length == 0)
            {
                yield break;
            }

            foreach (var file in files)
            {
                // The pattern built above is reused for every file, so the regex is constructed
                // once per enumeration.
                if (TryGuidFromPath(file, out var guid, pattern))
                {
                    yield return guid;
                }
            }
        }

        /// <summary>
        /// Returns matching file paths, or null when the folder is invalid or missing or the
        /// listing throws. error is set only in the last case. The file list is read at once, while
        /// the regex filter runs lazily as the result is enumerated.
        /// </summary>
        public static IEnumerable<string> GetAvailableFromPath(string folder, string typeName, out Exception error, string extension = @".xml")
        {
            error = null;
            try
            {
                if (CheckInvalidCharsInStringForPath(folder) && Directory.Exists(folder))
                {
                    // The filter regex has no anchors, so a GUID-shaped name anywhere after
                    // typeName and an underscore is accepted.
                    return Directory.GetFiles(folder, typeName + @"_*" + extension, SearchOption.TopDirectoryOnly)
                        .Where((file) => Regex.IsMatch(file, typeName + @"_" + GuidMask + extension, RegexOptions.IgnoreCase));
                }
            }
            catch (Exception exc)
            {
                error = exc;
            }

            return null;
        }

        /// <summary>
        /// Returns the GUID found in line and true, or Guid.Empty and false. The leading .* is
        /// greedy, so when several GUID-shaped substrings appear the last one is captured;
        /// "a_&lt;g1&gt;_&lt;g2&gt;" gives g2.
        /// </summary>
        public static bool TryGuidFromString(string line, out Guid guid)
        {
            guid = Guid.Empty;
            try
            {
                if (!string.IsNullOrEmpty(line))
                {
                    // The regex is built again on every call.
                    Regex extractGuidMask = new Regex(@".*(?<GuidMask>" + GuidMask + ").*", RegexOptions.IgnoreCase);
                    if (extractGuidMask == null) return false;
                    if (Guid.TryParse(extractGuidMask.Match(line).Groups["GuidMask"].Value, out var guidRef))
                    {
                        guid = guidRef;
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Uses the given pattern, or builds one from typeName and extension when no pattern is
        /// given. For "/data/Raman_&lt;g&gt;.xml" with ("Raman", ".xml") it returns g and true.
        /// With neither a pattern nor a typeName it returns false and leaves Guid.Empty.
        /// </summary>
        public static bool TryGuidFromPath(string uri, out Guid guid, Regex pattern = null, string typeName = null, string extension = null)
        {
            guid = Guid.Empty;
            try
            {
                if (!string.IsNullOrEmpty(uri))
                {
                    // extension may be "" but not null for a pattern to be built.
                    if (pattern == null && !string.IsNullOrEmpty(typeName) && extension != null)
                    {
                        pattern = new Regex(GuidMaskFileUri(typeName, extension), RegexOptions.IgnoreCase);
                    }

                    // An empty capture fails Guid.TryParse, so a path that does not match gives
                    // false.
                    var end = pattern.Match(uri).Groups["GuidMask"].Value;
                    if (Guid.TryParse(end, out var guidRef))
                    {
                        guid = guidRef;
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Same search as TryGuidFromString, but it reports failure by returning Guid.Empty and
        /// never throws.
        /// </summary>
        public static Guid ExtractGuidFromString(string line)
        {
            try
            {
                if (!string.IsNullOrEmpty(line))
                {
                    Regex extractGuidMask = new Regex(@".*(?<GuidMask>" + GuidMask + ").*", RegexOptions.IgnoreCase);

                    if (Guid.TryParse(extractGuidMask.Match(line).Groups["GuidMask"].Value, out var guid))
                    {
                        return guid;
                    }
                }
            }
            catch (Exception)
            {
            }

            return Guid.Empty;
        }

        /// <summary>
        /// For a path whose file name holds a GUID, returns that GUID in braces;
        /// "/data/Raman_&lt;g&gt;.zip" gives "{&lt;g&gt;}". Otherwise it returns the first line of
        /// path, which for a single-line path is the path unchanged.
        /// </summary>
        public static string ExtractGuidFromPath(string path)
        {
            var extractFilename = FilterInvalidCharsInStringForPath(path);

            try
            {
                // Only the file name without extension is searched, so GUIDs in folder names are
                // ignored.
                if (CheckInvalidCharsInStringForPath(path))
                {
                    // Regex use is optimized for Guid masking, but assuming thr given filename is valid GUID string, the above conversions are redundant
                    string filename = Path.GetFileNameWithoutExtension(path);
                    if (CheckInvalidCharsInStringForFilename(filename))
                    {
                        // Guid.Empty is the not-found value of ExtractGuidFromString; in that case
                        // the code falls through to the first-line return.
                        var result = ExtractGuidFromString(filename);
                        if (!result.Equals(Guid.Empty))
                        {
                            return IDcb(result);
                        }
                    }
                }

                // StringReader.ReadLine stops at the first line break. The filtered copy in
                // extractFilename is returned only when an exception occurred above.
                using (var extractPath = new StringReader(path))
                {
                    return extractPath.ReadLine();
                }
            }
            catch (Exception)
            {
            }

            return extractFilename;
        }

        /// <summary>
        /// Creates a temporary storage path where to save due XML files 
        /// After SPF export it is manually deleted providing X64 hosted export option
        /// Better check method CreateTempStorage(string, Guid)
        /// </summary>
        /// <param name="folderGuid"></param>
        /// <param name="targetName"></param>
        /// <param name="targetExtension"></param>
        /// <returns></returns>
        public static string CreateTempPath(string folderGuid, string targetName, string targetExtension)
        {
            // Builds <temp>/<assembly name>_<folderGuid>/<targetName><targetExtension> and creates
            // the folder but not the file. ("Export", "<g>", ".xml") gives
            // <temp>/<assembly>_Export/<g>.xml. Any failure gives "".
            var value = string.Empty;
            try
            {
                var tempPath = Path.GetTempPath();
                // The folder name is stripped of file-name-invalid characters, so a folderGuid
                // containing separators cannot add subfolders.
                var tempFolderName = FilterInvalidCharsInStringForFilename($"{Assembly.GetExecutingAssembly().GetName().Name}_{folderGuid}");
                if (!Directory.Exists(tempPath)) return value;

                // CreateDirectory does nothing when the folder exists and returns its full path
                // either way.
                var currentTempPath = Directory.CreateDirectory(Path.Combine(tempPath, tempFolderName)).FullName;
                // An empty targetName becomes "Temp"; the extension is kept only after invalid
                // characters are removed.
                var tempTargetName = string.IsNullOrEmpty(targetName) ? "Temp" : FilterInvalidCharsInStringForFilename($"{targetName}");
                var tempTargetExtension = string.IsNullOrEmpty(targetExtension) ? "" : FilterInvalidCharsInStringForFilename($"{targetExtension}");
                var temporaryFilename = $"{tempTargetName}{tempTargetExtension}";

                value = Path.Combine(currentTempPath, temporaryFilename);
            }
            catch (Exception)
            {
            }

            return value;
        }

        /// <summary>
        /// Creates a temporary storage where to save due XML files of an object dataset
        /// After SPF export it is manually deleted providing X64 hosted export option
        /// </summary>
        /// <param name="name"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static string CreateTempStorage(string name, Guid guid)
        {
            // Creates <temp>/<name>_<guid>, using "Empty" for a null name, and returns it, or ""
            // on failure. Unlike CreateTempPath, the name is not filtered for invalid characters.
            try
            {
                var folder = System.IO.Path.Combine(Path.GetTempPath(), (name ?? "Empty") + "_" + ID(guid));
                Directory.CreateDirectory(folder);

                return folder;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Uses storage when it exists, or otherwise &lt;temp&gt;/&lt;assembly name&gt;, then adds
        /// a folder named by the catalog GUID unless that is Guid.Empty, and creates the result.
        /// </summary>
        public static bool CreateOutputFolderForDataset(string storage, Guid catalog, out string targetFolder)
        {
            try
            {
                // Invalid path characters are removed from an existing storage path; the temp
                // fallback uses the assembly name as a folder name.
                if (!string.IsNullOrEmpty(storage) && Directory.Exists(storage))
                {
                    targetFolder = FilterInvalidCharsInStringForPath(storage);
                }
                else
                {
                    targetFolder = Path.Combine(Path.GetTempPath(), FilterInvalidCharsInStringForFilename(Assembly.GetExecutingAssembly().GetName().Name));
                }

                if (!catalog.Equals(Guid.Empty))
                {
                    targetFolder = Path.Combine(targetFolder, FilterInvalidCharsInStringForFilename(ID(catalog)));
                }

                Directory.CreateDirectory(targetFolder);

                return true;
            }
            catch (Exception exc)
            {
                // On failure targetFolder holds error text instead of a path, so callers must
                // check the return value before using it.
                targetFolder = "Cannot create target path: " + exc.ToString();
                return false;
            }
        }

        /// <summary>
        /// Shall be used carefully, as copy is not atomic operation, rather process of copy files from a single folder to another in a loop
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <returns></returns>
        public static bool CopyFilesBetweenFolders(string source, string destination)
        {
            // Copies the top-level files of source into destination, creating destination first.
            // Subfolders are not copied. Exceptions are not caught and propagate to the caller.
            var returnResult = true;
            
            Directory.CreateDirectory(destination);

            // Directory.GetFiles throws when source does not exist, after destination has already
            // been created.
            foreach (string pathFrom in Directory.GetFiles(source))
            {
                string fileName = Path.GetFileName(pathFrom);
                string pathTo = Path.Combine(destination, fileName);
                
                // File.Copy without overwrite throws IOException when the target exists. That
                // stops the loop with the earlier files already copied.
                File.Copy(pathFrom, pathTo);

                returnResult &= File.Exists(pathTo);
            }

            return returnResult;
        }

        /// <summary>
        /// Finds `&lt;deviceClass&gt;.DeviceID="…"` in path and returns the part of the captured ID
        /// after the last occurrence of pidVid, upper-cased, with backslashes and spaces trimmed.
        /// For `Dev.DeviceID="USB\VID_AAAA&amp;PID_BBBB\SER01"` with class "Dev" and pidVid
        /// "VID_AAAA&amp;PID_BBBB" the result is "SER01". No match gives "".
        /// </summary>
        public static string ExtractPnPDeviceID(string path, string deviceClass, string pidVid)
        {
            var value = string.Empty;
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(deviceClass) || string.IsNullOrEmpty(pidVid)) return value;

            var restrictionSymbols = @".*";
            // deviceClass is inserted as regex text and the capture is greedy, so it extends to
            // the last double quote in path.
            var capturePattern = @".*" + deviceClass + $@"\.DeviceID=""(?<targetMask>{restrictionSymbols})""";

            try
            {
                Regex extractMask = new Regex(capturePattern, RegexOptions.IgnoreCase);

                string mask = extractMask.Match(path).Groups["targetMask"].Value.ToLower();
                pidVid = pidVid.ToLower();
                if (mask.Contains(pidVid))
                {
                    // The search is done in lower case, so pidVid matches regardless of letter
                    // case; the last occurrence decides where the result starts.
                    int index = mask.LastIndexOf(pidVid);
                    if (index >= 0)
                    {
                        // The offset found in the lowercase copy is applied to an uppercase copy
                        // of the same string.
                        value = mask.ToUpper().Substring(index + pidVid.Length);
                        value = value.Trim(new char[] { '\\' }).Trim();
                    }
                }
            }
            catch
            {

            }
            return value;
        }

        #endregion

        #region // App general validation rules

        #region // General use check methods
        /// <summary>
        /// These wrappers fix the enum type for ValidateEnum and throw for values that are not
        /// members.
        /// </summary>
        public static int ValidateSpectrumSeriesCategory(int value, string propertyName)
        {
            return ValidateEnum(value, typeof(SpectrumSeriesCategory), propertyName);
        }

        public static int ValidateTypeSpectralRange(int value, string propertyName)
        {
            return ValidateEnum(value, typeof(TypeSpectralRange), propertyName);
        }

        public static int ValidateTypeDataContent(int value, string propertyName)
        {
            return ValidateEnum(value, typeof(TypeDataContent), propertyName);
        }

        public static int ValidateTypeRecordFill(int value, string propertyName)
        {
            return ValidateEnum(value, typeof(TypeRecordFill), propertyName);
        }

        /// <summary>
        /// The optional variants ignore propertyName and map non-member values to
        /// DefaultEmptyEnumPlaceholder instead of throwing.
        /// </summary>
        public static int ValidateTypeAutoFieldOptional(int value, string propertyName)
        {
            return ValidateEnumOptional(value, typeof(TypeAutoField));
        }

        public static int ValidateTypeMixtureAnalysis(int value, string propertyName)
        {
            return ValidateEnumOptional(value, typeof(TypeMixtureAnalysis));
        }

        /// <summary>
        /// Returns the decimal digit at position, counted from the leftmost digit starting at 1.
        /// For 2201, position 1 gives 2, position 3 gives 0 and position 4 gives 1. A position
        /// below 1 or past the last digit gives 0, and so does a value of zero or below, which has
        /// no digits.
        /// </summary>
        public static int ParseCategoryFromEnumValue(this int enumValue, int position)
        {
            if(position < 1) return 0;
            // GetDigits yields the least significant digit first, so Reverse turns the order into
            // reading order.
            int[] values = GetDigits(enumValue).Reverse().ToArray();
            if (values.Length < position) return 0;
            return values[position - 1];
        }

        /// <summary>
        /// Annotation type codes 500–599 count as attachments and 600–699 as timestamps; both
        /// bounds are inclusive below and exclusive above.
        /// </summary>
        public static Func<int, bool> FieldIsAttachment = (x) => x >= 500 && x < 600;
        public static Func<int, bool> FieldIsTimestamp = (x) => x >= 600 && x < 700;

        /// <summary>
        /// AutoContentType codes 0, 1, 2, 5, 8, 9 and 12. MergeAnnotationChanges never overwrites a
        /// recepient entry with one of these codes.
        /// </summary>
        public static Func<int, bool> IsAutoGeneratedIn = (int index) =>
        {
            switch (index)
            {
                case 0:
                case 1:
                case 2:
                case 9:
                case 5:
                case 8:
                case 12:
                    return true;
                default:
                    return false;
            }
        };

        /// <summary>
        /// Codes 3, 4, 10 and 11. A code can be in neither set, for example 6, 7 or anything from
        /// 13 up.
        /// </summary>
        public static Func<int, bool> IsAutoGeneratedOut = (int index) =>
        {
            switch (index)
            {
                case 3:
                case 4:
                case 10:
                case 11:
                    return true;
                default:
                    return false;
            }
        };

        /// <summary>
        /// True only for LogoImage and VersionApplication.
        /// </summary>
        public static Func<int, bool> NotTemplatableAutoAnnotation = (int index) =>
        {
            switch (index)
            {
                case (int)TypeAutoField.LogoImage:
                case (int)TypeAutoField.VersionApplication:
                    return true;
                default:
                    return false;
            }
        };

        /// <summary>
        /// Builds one automatic annotation of the requested kind from whichever sources it needs,
        /// returning null when a needed source is missing or the kind is not handled. A non-empty
        /// customTitle replaces the default title. Some kinds take the source's GUID and others a
        /// fixed GUID literal, and MergeAnnotationChanges matches annotations by that GUID.
        /// </summary>
        public static Annotation GenerateAutoAnnotation(RamanSpectra dataset, Project project, RamanLibrary library,
            TypeAutoField autoType, string customTitle = null, object customContent = null)
        {
            // The default creation time for the range kinds, replaced by the library's or the
            // dataset's creation time when one is used.
            var timestamp = DateTime.Now;
            switch (autoType)
            {
                // Takes the project's GUID and name; an empty name becomes "Empty Name".
                case TypeAutoField.LinkedProject:
                    return project == null ? null : new Annotation()
                    {
                        GUID = project.GUID,
                        Title = string.IsNullOrEmpty(customTitle) ? "Project" : customTitle,
                        DataType = (int)TypeDataContent.TypeString,
                        RecordType = (int)TypeRecordFill.Auto,
                        AutoContentType = (int)autoType,
                        DateTimeCreated = DateTime.Now,
                        ContentTextual = string.IsNullOrEmpty(project.Name) ? "Empty Name" : project.Name
                    };
                // True when any of the fingerprint, high-frequency or stitched mixtures has at
                // least one component. && binds tighter than ||, so each null check guards its own
                // Count.
                case TypeAutoField.IdentificationSuccessful:
                    return dataset == null ? null : new Annotation()
                    {
                        GUID = dataset.GUID,
                        Title = string.IsNullOrEmpty(customTitle) ? "Recognized" : customTitle,
                        DataType = (int)TypeDataContent.TypeBoolean,
                        RecordType = (int)TypeRecordFill.Auto,
                        AutoContentType = (int)autoType,
                        DateTimeCreated = DateTime.Now,
                        ContentBoolean = dataset.MixtureFngrPrntR != null && dataset.MixtureFngrPrntR.Components != null && dataset.MixtureFngrPrntR.Components.Count > 0
                            || (dataset.MixtureHighFreqR != null && dataset.MixtureHighFreqR.Components != null && dataset.MixtureHighFreqR.Components.Count > 0
                            || (dataset.MixtureStitched != null && dataset.MixtureStitched.Components != null && dataset.MixtureStitched.Components.Count > 0))
                    };
                case TypeAutoField.IdentificationLibrary:
                    return library == null ? null : new Annotation()
                    {
                        GUID = library.GUID,
                        Title = string.IsNullOrEmpty(customTitle) ? "Raman Library" : customTitle,
                        DataType = (int)TypeDataContent.TypeString,
                        RecordType = (int)TypeRecordFill.Auto,
                        AutoContentType = (int)autoType,
                        DateTimeCreated = DateTime.Now,
                        ContentTextual = library.Name
                    };
                // The creation time is the spectrometer timestamp, and the text is that time
                // converted to UTC in "u" form, "yyyy-MM-dd HH:mm:ssZ".
                case TypeAutoField.CalibrationTimestamp:
                    return dataset == null || dataset.Spectrometer == null ? null : new Annotation()
                    {
                        GUID = dataset.Spectrometer.GUID,
                        Title = string.IsNullOrEmpty(customTitle) ? "Calibration, last" : customTitle,
                        DataType = (int)TypeDataContent.TypeDateTime,
                        RecordType = (int)TypeRecordFill.Auto,
                        AutoContentType = (int)autoType,
                        DateTimeCreated = dataset.Spectrometer.Timestamp,
                        ContentTextual = dataset.Spectrometer.Timestamp.ToUniversalTime().ToString("u")
                    };
                case TypeAutoField.CalibrationStatus:
                    if (dataset == null || dataset.Spectrometer == null) return null;
                    // Both ContentBoolean and the text "PASSED"/"FAILED" come from this one call,
                    // so they always agree.
                    bool status = dataset.Spectrometer.CalibrationStatus();
                    return new Annotation()
                    {
                        GUID = Guid.Parse("d367ef74-b5d1-45c1-b1dc-5958dc36ea58"),
                        Title = string.IsNullOrEmpty(customTitle) ? "Calibration Status" : customTitle,
                        DataType = (int)TypeDataContent.TypePermission,
                        RecordType = (int)TypeRecordFill.Auto,
                        AutoContentType = (int)autoType,
                        DateTimeCreated = dataset.Spectrometer.Timestamp,
                        ContentBoolean = status,
                        ContentTextual = status ? "PASSED" : "FAILED",
                    };
                // Text is the spectrometer's Name; the GUID is a fixed literal, not the
                // spectrometer's GUID.
                case TypeAutoField.Instrument:
                    return dataset == null || dataset.Spectrometer == null ? null : new Annotation()
                    {
                        GUID = Guid.Parse("2c181bed-4a26-40c2-988f-9d6df35a7ca5"),
                        Title = string.IsNullOrEmpty(customTitle) ? "Spectrometer" : customTitle,
                        DataType = (int)TypeDataContent.TypeString,
                        RecordType = (int)TypeRecordFill.Auto,
                        AutoContentType = (int)autoType,
                        DateTimeCreated = dataset.Spectrometer.Timestamp,
                        ContentTextual = dataset.Spectrometer.Name
                    };
                // True when both the fingerprint and the high-frequency ranges exist. The dataset
                // is checked after the library, so when both are given the dataset's answer and
                // time win.
                case TypeAutoField.DoubleRange:
                    var contentRange = false;
                    if(library != null)
                    {
                        contentRange = library.WavenumbersFngrPrntR != null && library.WavenumbersHighFreqR != null;
                        timestamp = library.DateTimeCreated;
                    }
                    // Runs after the library branch and overwrites its result.
                    if(dataset != null)
                    {
                        contentRange = dataset.MixtureFngrPrntR != null && dataset.MixtureHighFreqR != null;
                        timestamp = dataset.DateTimeCreated;
                    }
                    return new Annotation()
                    {
                        GUID = Guid.Parse("1c7f9340-cbea-4433-9052-498c985eca8e"),
                        Title = string.IsNullOrEmpty(customTitle) ? "Double Range" : customTitle,
                        DataType = (int)TypeDataContent.TypeBoolean,
                        RecordType = (int)TypeRecordFill.Auto,
                        AutoContentType = (int)autoType,
                        DateTimeCreated = timestamp,
                        ContentBoolean = contentRange,
                    };
                // Lists the first and last wavenumber of each range, for example "500 cm⁻¹ .. 1800
                // cm⁻¹, 2600 cm⁻¹ .. 3700 cm⁻¹". The library takes precedence, and the dataset is
                // used only when the library gave no text.
                case TypeAutoField.ExactRange:
                    var content = string.Empty;
                    if (library != null)
                    {
                        if (library.WavenumbersFngrPrntR != null && library.WavenumbersFngrPrntR.Length > 0)
                        {
                            content = string.Format("{0:D} cm⁻¹ .. {1:D} cm⁻¹",
                                library.WavenumbersFngrPrntR.First(), library.WavenumbersFngrPrntR.Last());
                        }

                        if (library.WavenumbersHighFreqR != null && library.WavenumbersHighFreqR.Length > 0)
                        {
                            content += string.IsNullOrEmpty(content) ? string.Empty : ", ";

                            content += string.Format("{0:D} cm⁻¹ .. {1:D} cm⁻¹",
                                library.WavenumbersHighFreqR.First(), library.WavenumbersHighFreqR.Last());
                        }

                        timestamp = library.DateTimeCreated;
                    }

                    // When neither source gives ranges, the text stays "" and the time stays the
                    // moment of the call.
                    if(dataset != null && string.IsNullOrEmpty(content))
                    {
                        if (dataset.MixtureFngrPrntR != null && dataset.MixtureFngrPrntR.Wavenumbers != null && dataset.MixtureFngrPrntR.Wavenumbers.Length > 0)
                        {
                            content = string.Format("{0:D} cm⁻¹ .. {1:D} cm⁻¹",
                                dataset.MixtureFngrPrntR.Wavenumbers.First(), dataset.MixtureFngrPrntR.Wavenumbers.Last());
                        }

                        if (dataset.MixtureHighFreqR != null && dataset.MixtureHighFreqR.Wavenumbers != null && dataset.MixtureHighFreqR.Wavenumbers.Length > 0)
                        {
                            content += string.IsNullOrEmpty(content) ? string.Empty : ", ";

                            content += string.Format("{0:D} cm⁻¹ .. {1:D} cm⁻¹",
                                dataset.MixtureHighFreqR.Wavenumbers.First(), dataset.MixtureHighFreqR.Wavenumbers.Last());
                        }

                        timestamp = dataset.DateTimeCreated;
                    }

                    return new Annotation()
                    {
                        GUID = Guid.Parse("549edaa3-2deb-4d62-80f8-427bba137c4e"),
                        Title = string.IsNullOrEmpty(customTitle) ? "Probed Range" : customTitle,
                        DataType = (int)TypeDataContent.TypeString,
                        RecordType = (int)TypeRecordFill.Auto,
                        AutoContentType = (int)autoType,
                        DateTimeCreated = timestamp,
                        ContentTextual = content,
                    };
                // Takes the time of the call, in local time for the creation field and as UTC "u"
                // text for the content.
                case TypeAutoField.ApprovalTimestamp:
                    return new Annotation()
                    {
                        GUID = Guid.Parse("794bf159-6cbf-416e-adab-5452960095a5"),
                        Title = string.IsNullOrEmpty(customTitle) ? "Approved" : customTitle,
                        DataType = (int)TypeDataContent.TypeDateTime,
                        RecordType = (int)TypeRecordFill.Auto,
                        AutoContentType = (int)autoType,
                        DateTimeCreated = DateTime.Now,
                        ContentTextual = DateTime.Now.ToUniversalTime().ToString("u")
                    };
                // Uses customContent when it is a non-empty string; otherwise the text is
                // "Unknown".
                case TypeAutoField.ApprovalOperator:
                    string operatorLast = "Unknown";
                    if(customContent != null && customContent is string operatorName && !string.IsNullOrEmpty(operatorName))
                    {
                        operatorLast = operatorName;
                    }
                    return new Annotation()
                    {
                        GUID = Guid.Parse("52a52293-bdc6-4206-8dd4-665c91f0328c"),
                        Title = string.IsNullOrEmpty(customTitle) ? "Approved by" : customTitle,
                        DataType = (int)TypeDataContent.TypeString,
                        RecordType = (int)TypeRecordFill.Auto,
                        AutoContentType = (int)autoType,
                        DateTimeCreated = DateTime.Now,
                        ContentTextual = operatorLast
                    };
                // Requires a dataset whose ProjectGUID parses as a non-empty GUID. The text is the
                // relative "Project_<p>/RamanSpectra_<d>.zip" location.
                case TypeAutoField.StoragePath:
                    if (dataset == null) return null;
                    if (!Guid.TryParse(dataset.ProjectGUID, out var projectGUID) || projectGUID.Equals(Guid.Empty)) return null;
                    return new Annotation()
                    {
                        GUID = Guid.Parse("37281132-05e1-4b05-825b-087e9e24e307"),
                        Title = string.IsNullOrEmpty(customTitle) ? "Storage Path" : customTitle,
                        DataType = (int)TypeDataContent.TypePathFolder,
                        RecordType = (int)TypeRecordFill.Auto,
                        AutoContentType = (int)autoType,
                        DateTimeCreated = DateTime.Now,
                        ContentTextual = GetPath_FolderFile_Relative(projectGUID, dataset.GUID)
                    };
                // Kinds not listed above produce no annotation.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Yields decimal digits from least to most significant; 2201 yields 1, 0, 2, 2. Zero and
        /// negative numbers yield nothing, which ParseCategoryFromEnumValue turns into 0.
        /// </summary>
        internal static IEnumerable<int> GetDigits(int source)
        {
            while(source > 0)
            {
                int last = source % 10; // get last digit from the number
                source /= 10; // truncate last digit from the number
                yield return last;
            }
            yield break;
        }
        #endregion

        #region // Validation logger interface

        private static readonly ValidationEventHandler s_schemaValidationEvent = new ValidationEventHandler(ValidationEventHandler);

        /// <summary>
        /// Prints errors and warnings to the console and keeps the latest message in
        /// s_validationMessage. Other severities are not printed but are still stored.
        /// </summary>
        private static void ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            switch (e.Severity)
            {
                case XmlSeverityType.Error:
                    System.Console.WriteLine("Error: {0}", e.Message ?? "No Message");
                    break;
                case XmlSeverityType.Warning:
                    Console.WriteLine("Warning {0}", e.Message ?? "No Message");
                    break;
            }

            s_validationMessage = e.Message ?? "No Message";
        }

        #endregion

        #region // Control tab update interface

        /// <summary>
        /// Sets update on the first direct child of the root named element whose text differs, and
        /// returns true. When every match already holds that text, or nothing matches, it returns
        /// false. For two &lt;Name&gt; nodes holding "X" and "Y", the update "X" changes the
        /// second.
        /// </summary>
        private static bool UpdateXmlNode_Single(XmlDocument doc, string element, string update)
        {
            // The XPath is built as "<root name>/<element>" from the document node, so only direct
            // children of the root are selected. element is inserted as XPath text.
            XmlNodeList elementList = doc.SelectNodes(doc.DocumentElement.Name + "/" + element);
            if (elementList != null && elementList.Count > 0)
            {
                foreach(XmlNode node in elementList)
                {
                    // Returns after the first change, so later matching nodes keep their old text.
                    if (node.InnerText != update)
                    {
                        node.InnerText = update;
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #region // Internal use

        /// <summary>
        /// Registers the fingerprint range and then the high-frequency range of one spectrum.
        /// BeginUpdate and EndUpdate bracket the work, and EndUpdate is in finally, so it runs even
        /// when registration throws. Any exception, cancellation or a null spectrum included,
        /// returns false instead of propagating.
        /// </summary>
        public static bool RegisterInSimpleCollection_RamanSpecraAllRanges(SimpleCollection<ISpectrumSeries> fingerprints, CancellationToken cancellationToken, RamanSpectra spectrum, bool withBaseline = true)
        {
            try
            {
                fingerprints.BeginUpdate();

                RegisterInSimpleCollection_MixtureSingleRange(fingerprints, cancellationToken, spectrum.MixtureFngrPrntR, TypeSpectralRange.Fingerprint, withBaseline);
                RegisterInSimpleCollection_MixtureSingleRange(fingerprints, cancellationToken, spectrum.MixtureHighFreqR, TypeSpectralRange.HighFrequency, withBaseline);

            }
            catch (Exception) { return false; }
            finally
            {
                fingerprints.EndUpdate();
            }

            return true;
        }

        /// <summary>
        /// Throws when cancellation was requested and otherwise passes the series together with its
        /// category number to AddOrReplace, returning that call's result.
        /// </summary>
        public static int RegisterSpectralDataInSimpleCollection(SimpleCollection<ISpectrumSeries> register, ISpectrumSeries series, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return register.AddOrReplace(series, (int)series.Category);
        }

        /// <summary>
        /// Registers series for one range in order: measured intensities, optionally the
        /// WithBaseline data, and then, only when components exist, the fitted compound curve, a
        /// residual curve and one series per component. A null mixture registers nothing and counts
        /// as success.
        /// </summary>
        private static bool RegisterInSimpleCollection_MixtureSingleRange(SimpleCollection<ISpectrumSeries> fingerprints, CancellationToken cancellationToken, Mixture mixture, TypeSpectralRange range, bool withBaseline)
        {
            if (mixture == null) return true;

            // Integer wavenumbers are projected lazily to doubles for the chart series.
            RegisterSpectralDataInSimpleCollection(fingerprints, new SpectrumSeries(range == TypeSpectralRange.Fingerprint ? SpectrumSeriesCategory.Fingerprint : SpectrumSeriesCategory.HighFrequency) {
                SourceID = mixture.GUID, Wavenumbers = mixture.Wavenumbers.Select(x => (double)x), Intensities = mixture.Fingerprint
            }, cancellationToken);

            // With withBaseline false, only the measured series is registered before the component
            // checks.
            if (withBaseline)
            {
                RegisterSpectralDataInSimpleCollection(fingerprints, new SpectrumSeries(range == TypeSpectralRange.Fingerprint ? SpectrumSeriesCategory.FingerprintNoBaseline : SpectrumSeriesCategory.HighFrequencyNoBaseline) {
                    SourceID = mixture.GUID, Wavenumbers = mixture.Wavenumbers.Select(x => (double)x), Intensities = mixture.WithBaseline
                }, cancellationToken);
            }

            // Without fitted components, registration stops after the measured series.
            if (mixture.Components == null || mixture.Components.Count == 0) return true;

            RegisterSpectralDataInSimpleCollection(fingerprints, new SpectrumSeries(range == TypeSpectralRange.Fingerprint ? SpectrumSeriesCategory.FitCompounds : SpectrumSeriesCategory.FitCompoundsHighF) {
                SourceID = mixture.GUID, Wavenumbers = mixture.CompoundWavenumbers.Select(x => (double)x), Intensities = mixture.Compound
            }, cancellationToken);


            // Both arrays start as zeros, so when the window check below fails the residual series
            // is registered as all zeros.
            double[] intsDerivative = new double[mixture.CompoundWavenumbers.Length];
            double[] baseMinus = new double[mixture.CompoundWavenumbers.Length];
            // Finds where the compound axis starts and ends on the full axis. For Wavenumbers
            // 500..1800 in steps of 1 and CompoundWavenumbers 600..700, start is 100, stop is 200
            // and zoneCount is 101.
            int start = mixture.Wavenumbers.ToList().FindIndex(x => x == mixture.CompoundWavenumbers[0]);
            int stop = mixture.Wavenumbers.ToList().FindIndex(x => x == mixture.CompoundWavenumbers.Last());
            int zoneCount = stop - start + 1;
            // The slice is used only when the index span equals the compound length, that is, when
            // both axes share the same contiguous grid. In the example, baseMinus[i] =
            // Fingerprint[100 + i] − Compound[i].
            if (zoneCount == mixture.CompoundWavenumbers.Length)
            {
                Array.Copy(mixture.Fingerprint, start, intsDerivative, 0, mixture.CompoundWavenumbers.Length);
                baseMinus = intsDerivative.Zip(mixture.Compound, (x, y) => (x - y)).ToArray();
            }

            // The residual is registered under the baseline-compounds category of the current
            // range.
            RegisterSpectralDataInSimpleCollection(fingerprints, new SpectrumSeries(range == TypeSpectralRange.Fingerprint ? SpectrumSeriesCategory.BaselineCompounds : SpectrumSeriesCategory.BaselineCompoundsHighF) {
                SourceID = mixture.GUID, Wavenumbers = mixture.CompoundWavenumbers.Select(x => (double)x), Intensities = baseMinus
            }, cancellationToken);


            // One call per entry in ComponentsAmount. Indexes of 4 and above, or indexes missing
            // from the other component lists, are skipped by the callee, which returns -1.
            for (int index = 0; index < mixture.ComponentsAmount.Count; index ++)
            {
                RegisterMixtureComponentInSimpleCollection(fingerprints, mixture, index, cancellationToken, range);
            }

            return true;
        }

        /// <summary>
        /// Only the Fingerprint and HighFrequency ranges are supported; any other range throws
        /// NotImplementedException before the index checks.
        /// </summary>
        public static int RegisterMixtureComponentInSimpleCollection(SimpleCollection<ISpectrumSeries> register, Mixture mixture, int number, CancellationToken cancellationToken, TypeSpectralRange range)
        {
            if(range != TypeSpectralRange.Fingerprint && range != TypeSpectralRange.HighFrequency)
            {
                throw new NotImplementedException("Mixture Components representation is not supported in the given Spectral Range.");
            }

            // The index must exist in all three component lists and be 0–3. Components 0–3 map to
            // categories A–D for the range, and anything else returns -1.
            if (mixture.CompoundComponents.Count > number && mixture.Components.Count > number && mixture.ComponentsAmount.Count > number && number >= 0 && number < 4)
            {
                SpectrumSeriesCategory category;
                switch (number)
                {
                    case 0: category = range == TypeSpectralRange.Fingerprint ? SpectrumSeriesCategory.CompoundA : SpectrumSeriesCategory.CompoundAhFreq;
                        break;
                    case 1: category = range == TypeSpectralRange.Fingerprint ? SpectrumSeriesCategory.CompoundB : SpectrumSeriesCategory.CompoundBhFreq;
                        break;
                    case 2: category = range == TypeSpectralRange.Fingerprint ? SpectrumSeriesCategory.CompoundC : SpectrumSeriesCategory.CompoundChFreq;
                        break;
                    case 3: category = range == TypeSpectralRange.Fingerprint ? SpectrumSeriesCategory.CompoundD : SpectrumSeriesCategory.CompoundDhFreq;
                        break;
                    default: category = range == TypeSpectralRange.Fingerprint ? SpectrumSeriesCategory.CompoundD : SpectrumSeriesCategory.CompoundDhFreq;
                        break;
                }

                cancellationToken.ThrowIfCancellationRequested();

                // The series takes the component's name and amount and uses the compound
                // wavenumber axis, with that component's curve as intensities.
                return register.AddOrReplace(new SpectrumSeries(category, mixture.Components.ElementAtOrDefault(number).Name, mixture.ComponentsAmount.ElementAtOrDefault(number)) {
                    SourceID = mixture.Components[number].GUID, Wavenumbers = mixture.CompoundWavenumbers.Select(x => (double)x), Intensities = mixture.CompoundComponents.ElementAtOrDefault(number)
                }, (int)category);
            }

            return -1;
        }

        #endregion

        #endregion
    }
}
