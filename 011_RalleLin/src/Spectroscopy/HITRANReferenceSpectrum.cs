using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using System.Linq;
using RalleLin.Spectroscopy.HITRAN;
using RalleLin.FileIO;
using SelteTia;
using System.ComponentModel;

namespace RalleLin.Spectroscopy
{
    /// <summary>
    /// A reference spectrum built from a HITRAN line by line parameter file.
    /// </summary>
    public class HITRANReferenceSpectrum : IReference
    {
        #region Lifetime

        /// <summary>
        /// Default constructor for the HITRANReferenceSpectrum class.
        /// </summary>
        public HITRANReferenceSpectrum()
        {
            // The metadata starts zeroed, so HITRANMoleculeNumber is 0 until a parsed line or a
            // caller sets it; InsertLine relies on 0 meaning not yet known.
            this.metaData = new ReferenceMetaData();
            // A null list means no data; IsEmpty and IsLoaded both test for null rather than for
            // an empty list.
            this.listOfLines = null;
            Name = "Not Set";
            IsDelayLoaded = false;
            // Starts empty so InsertLine can add isotopologue keys as lines are parsed.
            this.isotopologues = new Dictionary<uint, IsotopologueInfo>();
            IsUserAdded = false;
        }

        #endregion

        #region Data

        private List<HITRANSpectrumLine> listOfLines;

        /// <summary>
        /// The name of this type of reference.
        /// </summary>
        public string ReferenceTypeName
        {
            get { return "HITRAN Line by Line"; }
        }

        /// <summary>
        /// The user editable name of the reference
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Chemical information for the molecule in this reference.
        /// </summary>
        public MoleculeInfo ChemicalInformation { get; set; }

        /// <summary>
        /// The file from which the reference data was loaded.
        /// </summary>
        public string FileName
        {
            get;
            set;
        }

        /// <summary>
        /// The source of the reference data.
        /// </summary>
        public string Source
        {
            get;
            set;
        }

        private ReferenceMetaData metaData;

        /// <summary>
        /// The minimum wavenumber in the loaded set of data.
        /// </summary>
        public double MinimumWavenumber
        {
            get { return this.metaData.MinimumWavenumber; }
        }

        /// <summary>
        /// The maximum wavenumber in the loaded set of data.
        /// </summary>
        public double MaximumWavenumber
        {
            get { return this.metaData.MaximumWavenumber; }
        }

        /// <summary>
        /// True if the reference was added by the user.
        /// </summary>
        public bool IsUserAdded 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Returns the number of lines for the molecule in the reference.  This may
        /// come from the number loaded, or from the number in the metadata, depending
        /// on IsLoaded.
        /// </summary>
        public ulong NumberOfLines
        {
            get
            {
                // Before loading, the count comes from the serialized metadata, which may differ
                // from what a later load actually finds.
                if (IsLoaded)
                {
                    return (ulong) this.listOfLines.Count;
                }
                return this.metaData.NumberOfLines;
            }
        }

        private Dictionary<uint, IsotopologueInfo> isotopologues;

        /// <summary>
        /// True if the data has been loaded into memory.
        /// </summary>
        public bool IsLoaded
        {
            // An instance made by CreateFromDescription has a null list and IsDelayLoaded set, so
            // it reports not loaded until Load runs.
            get { return !this.IsDelayLoaded && !this.IsEmpty(); }
        }

        #endregion

        #region Molecule Info

        /// <summary>
        /// Returns the molecular weight, in grams, of the molecule in the reference.
        /// </summary>
        public double MolecularWeight
        {
            get;
            set;
        }

        /// <summary>
        /// The HITRAN index for the molecule in this reference.
        /// </summary>
        public uint HITRANMoleculeNumber
        {
            get { return this.metaData.HITRANMoleculeNumber; }
        }

        /// <summary>
        /// Returns the HITRAN isotopologue indices that are part of this reference.
        /// </summary>
        public HashSet<uint> HITRANIsotopologues
        {
            get 
            {
                // A fresh set is built on each call, so callers may change it without touching the
                // stored isotopologues.
                HashSet<uint> results = new HashSet<uint>();
                foreach (KeyValuePair<uint, IsotopologueInfo> kvp in this.isotopologues)
                {
                    results.Add(kvp.Key);
                }
                return results;
            }
        }

        /// <summary>
        /// Returns the information about the given isotopologue, with the indices in
        /// hitranIsotopologueIndex drawn from HITRANIsotopologue.
        /// </summary>
        /// <param name="hitranIsotopologueIndex">Must be drawn from HITRANIsotopologues.</param>
        public IsotopologueInfo GetInfoOnIsotopologue(uint hitranIsotopologueIndex)
        {
            if (this.isotopologues.ContainsKey(hitranIsotopologueIndex))
            {
                return this.isotopologues[hitranIsotopologueIndex];
            }
            throw new ArgumentException("Invalid HITRAN isotopologue index", "hitranIsotopologueIndex");
        }

        #endregion

        #region Methods
        /// <summary>
        /// Loads the data from the file storing the reference data.  The data is
        /// automatically loaded if you call CalculateCrossSection on this reference.
        /// </summary>
        public virtual bool Load()
        {
            // Throws rather than returning false, so callers of the lazy loaders see a missing
            // file as an exception.
            if (null == this.FileName)
            {
                throw new System.InvalidOperationException("Load called on " + this.GetType().ToString() +
                    " but the file name is null");
            }
            if (false == System.IO.File.Exists(this.FileName))
            {
                throw new System.InvalidOperationException(string.Format("Load called on " + this.GetType().ToString() +
                    " but no file with set file name '{0:S}' exists.", this.FileName));
            }

            // A fresh, empty HITRANMetadata has no molecule indices, so the name, weight and
            // isotopologue details found here are not refreshed from it; only lines and the
            // wavenumber range are.
            HITRANMetadata metaData = new HITRANMetadata();

            // The extension test is case sensitive, so a name ending in ".ZIP" is read as plain
            // text.
            if (this.FileName.EndsWith(".zip"))
            {
                using (FileStream stream = new FileStream(this.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                using (System.IO.Compression.ZipArchive archive = new System.IO.Compression.ZipArchive(stream, System.IO.Compression.ZipArchiveMode.Read))
                {
                    foreach (System.IO.Compression.ZipArchiveEntry entry in archive.Entries)
                    {
                        // Only the first entry ending in ".par" is read; any later ones in the
                        // archive are ignored.
                        if (entry.FullName.EndsWith(".par"))
                        {
                            using (System.IO.Stream readableEntry = entry.Open())
                            using (System.IO.StreamReader reader = new StreamReader(readableEntry))
                            {
                                // Returning from inside the using blocks still disposes the entry
                                // stream and the archive.
                                return Load(reader, metaData);
                            }
                        }
                    }
                }
                // Reached only when the archive holds no ".par" entry.
                throw new System.IO.FileNotFoundException("Failed to load data in " + this.GetType().ToString());
            }

            using (System.IO.StreamReader r = new System.IO.StreamReader(this.FileName))
            {
                return Load(r, metaData);
            }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// This is a property that serializes the top level data of  
        /// this reference.  Setting it is not supported.
        /// 
        /// This will serialize the file name and metadata information that is
        /// necessary to reconstruct this class instance; however, it will not
        /// load the reference immediately if you only deserialize it, and the
        /// reference will not be valid until you load the reference.
        /// </summary>
        public XElement MetaDescription
        {
            get
            {
                return ReferenceSerialization.Serialize(this);
            }
            set
            {
                throw new System.NotSupportedException("");
            }
        }

        /// <summary>
        /// Creates an instance of the reference from an XML serialization.
        /// 
        /// The reference is not loaded until necessary.
        /// 
        /// If you provide null for the description, then this function will return
        /// null.
        /// 
        /// Throws an ArgumentNullException if hitranData is null.
        /// </summary>
        public static HITRANReferenceSpectrum CreateFromDescription(XElement description, IFileSystem fileFinder, string directory, HITRANMetadata hitranData)
        {
            // Missing inputs give null rather than an exception; only hitranData being null
            // throws.
            if(null == description ||
                null == directory ||
                null == fileFinder)
            {
                return null;
            }
            if(null == hitranData)
            {
                throw new System.ArgumentNullException("hitranData",
                    "Creating a hitran reference spectrum from a serialization requires hitran meta data.");
            }
            ReferenceSerialization serialization = new ReferenceSerialization(description);
            if (false == serialization.IsValidSerialization)
            {
                return null;
            }

            // The directory is joined by plain concatenation, so it must already end with a path
            // separator.
            string fileName = directory + serialization.FileName;
            if (false == fileFinder.DoesFileExist(fileName, false))
            {
                return null;
            }
            uint moleculeIndex = serialization.MoleculeIndex;

            HITRANReferenceSpectrum result = new HITRANReferenceSpectrum();
            // A molecule index of 0 means the serialization was not tied to a HITRAN molecule, so
            // its own name and weight are used and the isotopologue set stays empty.
            if (0 < moleculeIndex)
            {
                result.Name = hitranData.ChemicalInfo(moleculeIndex).Name;
                result.isotopologues = hitranData.Isotopologues(moleculeIndex);
                result.MolecularWeight = hitranData.ChemicalInfo(moleculeIndex).MolecularWeight;
                result.ChemicalInformation = hitranData.ChemicalInfo(moleculeIndex);
            }
            else
            {
                result.Name = serialization.Name;
                result.MolecularWeight = serialization.MolecularWeight;
            }
            result.FileName = fileName;
            result.Source = serialization.Source;
            result.metaData.MinimumWavenumber = serialization.MinimumWavenumber;
            result.metaData.MaximumWavenumber = serialization.MaximumWavenumber;
            result.metaData.NumberOfLines = serialization.NumberOfLines;
            result.metaData.HITRANMoleculeNumber = moleculeIndex;
            // Marks the instance as not yet loaded; the first calculation or data query calls Load
            // on FileName.
            result.IsDelayLoaded = true;
            return result;
        }

        /// <summary>
        /// Loads the reference from the file from which you have given us the reader.
        /// Throws an ArgumentNullException if reader is null.
        /// </summary>
        public static HITRANReferenceSpectrum LoadFromFile(TextReader reader, HITRANMetadata hitranData)
        {
            if(null == reader)
            {
                throw new System.ArgumentNullException("reader",
                    "There is an error in how the code is used, reading a HITRAN reference spectrum from file is supposed to" +
                    " have a not-null text reader");
            }
            HITRANReferenceSpectrum reference = new HITRANReferenceSpectrum();
            // The result of Load is ignored, so a file with no parsable lines still yields a
            // reference, with an empty list.
            reference.Load(reader, hitranData);
            return reference;
        }

        #endregion

        #region Calculation

        /// <summary>
        /// Calculates the cross section of the contents of this HITRAN Reference Spectrum.
        /// </summary>
        /// <param name="pressureInAtmospheres">Total pressure in the cell</param>
        /// <param name="partialPressureInAtmospheres">Partial pressure of the gas</param>
        /// <param name="temperature">Temperature of the gas in Kelvin</param>
        /// <param name="worker">Background worker to report progress to</param>
        /// <returns>The cross section.</returns>
        public CrossSection CalculateCrossSection(double pressureInAtmospheres, double partialPressureInAtmospheres, double temperature, double minimumWavenumber, double maximumWavenumber, double wavenumberResolution, BackgroundWorker worker)
        {
            // Loading happens here on demand, so the first call can be slow for a large file.
            if (false == this.IsLoaded)
            {
                this.Load();
            }
            CrossSectionGenerator generator = new CrossSectionGenerator(this.listOfLines, MolecularWeight, this.isotopologues);
            generator.SetEnvironmentParameters(pressureInAtmospheres, temperature, partialPressureInAtmospheres);
            generator.Calculator = new CrossSectionCalculation(worker);
            CrossSection result = generator.GenerateCrossSection(minimumWavenumber, maximumWavenumber, wavenumberResolution);
            result.Name = this.Name;
            result.Source = this.Source;
            result.ChemicalInformation = this.ChemicalInformation;
            // Local time, not UTC.
            result.TimeStamp = System.DateTime.Now;
            result.Resolution = wavenumberResolution;
            return result;
        }

        #endregion

        #region Isotopologues

        /// <summary>
        /// Returns a reference spectrum with only the lines for the indicated isotopologue,
        /// and uses the isotopologue information for all of the molecular quantities.
        /// </summary>
        public HITRANReferenceSpectrum GetIsotopologueReference(uint isotopologueNumber)
        {
            if (false == this.isotopologues.ContainsKey(isotopologueNumber))
            {
                throw new System.ArgumentException("The requested isotopologue number does not exist in the current HITRAN reference spectrum.");
            }
            if (false == this.IsLoaded)
            {
                Load();
            }

            HITRANReferenceSpectrum isotopologue = new HITRANReferenceSpectrum();
            isotopologue.listOfLines = new List<HITRANSpectrumLine>();
            isotopologue.isotopologues = new Dictionary<uint, IsotopologueInfo>();
            isotopologue.isotopologues[isotopologueNumber] = this.isotopologues[isotopologueNumber];
            // MoleculeInfo is a struct, so this is a copy of the name and other fields, but its
            // isotopologue dictionary is swapped for a new one below rather than edited, so the
            // parent's copy is left as it was.
            MoleculeInfo chemicalInformation = this.ChemicalInformation;
            Dictionary<uint, IsotopologueInfo> temp = new Dictionary<uint, IsotopologueInfo>(1);
            temp.Add(isotopologueNumber, this.isotopologues[isotopologueNumber]);
            chemicalInformation.UpdateIsotopologues(temp);
            isotopologue.ChemicalInformation = chemicalInformation;
            // The weight is that one isotopologue's molar mass, not the abundance weighted average
            // of the parent.
            isotopologue.MolecularWeight = this.isotopologues[isotopologueNumber].MolecularWeightInGramsPerMol;

            // If no line matches, these sentinels stay in place and the minimum ends up above the
            // maximum.
            double minWavenumber = double.MaxValue;
            double maxWavenumber = double.MinValue;
            foreach(HITRANSpectrumLine line in this.listOfLines)
            {
                if(isotopologueNumber == line.IsotopologueNumber)
                {
                    isotopologue.listOfLines.Add(line);
                    minWavenumber = Math.Min(minWavenumber, line.Wavenumber);
                    maxWavenumber = Math.Max(maxWavenumber, line.Wavenumber);
                }
            }

            isotopologue.Name = this.Name;
            isotopologue.FileName = FileName;
            isotopologue.metaData.HITRANMoleculeNumber = this.metaData.HITRANMoleculeNumber;
            isotopologue.metaData.MaximumWavenumber = maxWavenumber;
            isotopologue.metaData.MinimumWavenumber = minWavenumber;

            return isotopologue;
        }

        #endregion


        #region Data Extraction

        /// <summary>
        /// Returns the contents of the wavenumber field for all the lines in
        /// this approximation.  The data is loaded first if necessary; if no
        /// lines are loaded, this will return null.
        /// </summary>
        public List<double> WavenumberOfLines()
        {
            if (false == IsLoaded)
            {
                Load();
            }
            // Load leaves an empty list rather than null when no lines parse, so an empty list can
            // come back here as well as null.
            if (IsEmpty())
            {
                return null;
            }
            List<double> answer = new List<double>();
            foreach (HITRANSpectrumLine line in this.listOfLines)
            {
                answer.Add(line.Wavenumber);
            }
            return answer;
        }

        /// <summary>
        /// Returns the contents of the strength field for all the lines in this
        /// approximation.  The data is loaded first if necessary; if no
        /// lines are loaded, this will return null.
        /// </summary>
        public List<double> StrengthOfLines()
        {
            if (false == IsLoaded)
            {
                Load();
            }
            if (IsEmpty())
            {
                return null;
            }
            List<double> answer = new List<double>();
            foreach (HITRANSpectrumLine line in this.listOfLines)
            {
                answer.Add(line.LineStrength);
            }
            return answer;
        }

        /// <summary>
        /// Returns the contents of the air broadened half width field for all the lines in this
        /// approximation.  The data is loaded first if necessary; if no
        /// lines are loaded, this will return null.
        /// </summary>
        public List<double> AirBroadenedHalfWidthOfLines()
        {
            if (false == IsLoaded)
            {
                Load();
            }
            if (IsEmpty())
            {
                return null;
            }
            List<double> answer = new List<double>();
            foreach (HITRANSpectrumLine line in this.listOfLines)
            {
                answer.Add(line.AirBroadenedHalfWidth);
            }
            return answer;
        }

        /// <summary>
        /// Returns the contents of the self broadened half width field for all the lines in this
        /// approximation.  The data is loaded first if necessary; if no
        /// lines are loaded, this will return null.
        /// </summary>
        public List<double> SelfBroadenedHalfWidthOfLines()
        {
            if (false == IsLoaded)
            {
                Load();
            }
            if (IsEmpty())
            {
                return null;
            }
            List<double> answer = new List<double>();
            foreach (HITRANSpectrumLine line in this.listOfLines)
            {
                answer.Add(line.SelfBroadenedHalfWidth);
            }
            return answer;
        }

        /// <summary>
        /// Returns the contents of the temperature dependence of the air broadened half
        /// width for all the lines in this
        /// approximation.  The data is loaded first if necessary; if no
        /// lines are loaded, this will return null.
        /// </summary>
        public List<double> AirBroadeningCoefficientOfLines()
        {
            if (false == IsLoaded)
            {
                Load();
            }
            if (IsEmpty())
            {
                return null;
            }
            List<double> answer = new List<double>();
            foreach (HITRANSpectrumLine line in this.listOfLines)
            {
                answer.Add(line.AirBroadeningCoefficient);
            }
            return answer;
        }

        /// <summary>
        /// Returns the contents of the air broadened pressure shift for the lines in this
        /// approximation.  The data is loaded first if necessary; if no
        /// lines are loaded, this will return null.
        /// </summary>
        public List<double> AirBroadenedPressureShiftOfLines()
        {
            if (false == IsLoaded)
            {
                Load();
            }
            if (IsEmpty())
            {
                return null;
            }
            List<double> answer = new List<double>();
            foreach (HITRANSpectrumLine line in this.listOfLines)
            {
                answer.Add(line.AirBroadenedPressureShift);
            }
            return answer;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Whether or not the file data has yet been loaded.
        /// </summary>
        private bool IsDelayLoaded
        {
            get;
            set;
        }

        private bool IsEmpty()
        {
            // Null, not an empty list, is the empty marker; Load always sets a list, even when the
            // file yields no lines.
            return null == this.listOfLines;
        }

        private void InsertLine(string lineStr)
        {
            try
            {
                HITRANSpectrumLine line = HITRAN160ParameterFileParser.ParseLine(lineStr);
                // Only reached if the list is still null; Load normally creates it first and seeds
                // the range with MaxValue and MinValue, so the first line sets both bounds.
                if (IsEmpty())
                {
                    this.listOfLines = new List<HITRANSpectrumLine>();
                    metaData.MinimumWavenumber = line.Wavenumber;
                    metaData.MaximumWavenumber = line.Wavenumber;
                }
                this.listOfLines.Add(line);
                metaData.MinimumWavenumber = Math.Min(metaData.MinimumWavenumber, line.Wavenumber);
                metaData.MaximumWavenumber = Math.Max(metaData.MaximumWavenumber, line.Wavenumber);
                // The first parsed line fixes the molecule number; lines for other molecules are
                // still added but do not change it.
                if(0 == this.metaData.HITRANMoleculeNumber)
                {
                    this.metaData.HITRANMoleculeNumber = line.MoleculeNumber;
                }
                // Isotopologue 0 is not recorded; only a placeholder is stored here, and real
                // details are filled in from hitranData after the whole file is read.
                if (0 < line.IsotopologueNumber &&
                    false == this.isotopologues.ContainsKey(line.IsotopologueNumber))
                {
                    this.isotopologues.Add(line.IsotopologueNumber, new IsotopologueInfo());
                }
            }
            catch (System.FormatException)
            {
                // ignore lines we cannot parse
            }
            catch (System.OverflowException)
            {
                // ignore lines that will not fit in our variables, the HITRAN
                // files has an illegal entry.
            }
        }

        private struct ReferenceMetaData
        {
            public double MinimumWavenumber;
            public double MaximumWavenumber;
            /// <summary>
            /// This count is only set from a serialization; it is never updated while lines are
            /// loaded.
            /// </summary>
            public uint NumberOfLines;
            public uint HITRANMoleculeNumber;
        }

        /// <summary>
        /// Loads the data from the file specified by reader.  If the reference was
        /// previously loaded, the data is thrown away and reloaded.
        /// </summary>
        /// <param name="reader">The source containing the reference data</param>
        /// <returns>True if the data was successfully loaded.</returns>
        private bool Load(TextReader reader, HITRANMetadata hitranData)
        {
            if (null == reader)
            {
                throw new System.ArgumentNullException("reader",
                    "An attempt was made to use a null reader to read a HITRAN reference spectrum from file.");
            }
            if(null == hitranData)
            {
                throw new System.ArgumentNullException("hitranData",
                    "The HITRAN Meta Data Object passed to HITRANReferenceSpectrum.Load" +
                    " was null.");
            }
            // Replacing the list and the isotopologue map throws away any earlier load; the range
            // is seeded so the first parsed line sets both ends.
            this.listOfLines = new List<HITRANSpectrumLine>();
            this.isotopologues = new Dictionary<uint, IsotopologueInfo>();
            this.metaData.MinimumWavenumber = double.MaxValue;
            this.metaData.MaximumWavenumber = double.MinValue;

            try
            {
                // Peek returns -1 at end of input; a reader that cannot peek would also stop here
                // at once.
                while (-1 != reader.Peek())
                {
                    InsertLine(reader.ReadLine());
                }
            }
            finally
            {
                // The reader is closed even if parsing throws, so callers must not use it
                // afterwards.
                reader.Close();
            }

            // Without a known molecule number the placeholder isotopologue entries from InsertLine
            // are kept, and the name and weight keep their previous values.
            if (0 < this.metaData.HITRANMoleculeNumber && 
                hitranData.MoleculeIndices().Contains(this.metaData.HITRANMoleculeNumber))
            {
                this.Name = hitranData.ChemicalInfo(this.metaData.HITRANMoleculeNumber).Name;
                this.MolecularWeight = hitranData.ChemicalInfo(this.metaData.HITRANMoleculeNumber).MolecularWeight;
                Dictionary<uint, IsotopologueInfo> relevantIsotopologues = new Dictionary<uint, IsotopologueInfo>();
                // Isotopologues seen in the file but missing from hitranData are dropped, so only
                // ones with full details remain.
                foreach (uint i in HITRANIsotopologues)
                {
                    if(hitranData.ChemicalInfo(metaData.HITRANMoleculeNumber).Isotopologues.ContainsKey(i))
                    {
                        relevantIsotopologues[i] = hitranData.ChemicalInfo(metaData.HITRANMoleculeNumber).Isotopologues[i];
                    }
                }
                MoleculeInfo chemicalInformation = hitranData.ChemicalInfo(this.metaData.HITRANMoleculeNumber);
                // The copy's weight is recomputed from just the isotopologues present in this
                // file.
                chemicalInformation.UpdateIsotopologues(relevantIsotopologues);
                this.ChemicalInformation = chemicalInformation;
                this.isotopologues = relevantIsotopologues;
            }
            IsDelayLoaded = false;
            // False when no line parsed, even though loading finished and IsDelayLoaded is
            // cleared.
            return null != this.listOfLines && 0 < listOfLines.Count;
        }

        #endregion
    }
}
