/*
 * Builds an in-memory table of 47 molecules from literal values in each new instance, and answers
 * lookups against it by 1-based molecule index. Each molecule has an index, a formula, a name, a
 * CAS registry number and a dictionary of isotopologue records. The constructor calls Initialize,
 * which appends the molecules in ascending index order, so a molecule's list position is its index
 * minus one. ChemicalInfo and Isotopologues rely on that ordering to turn an index into a list
 * offset. MoleculeIndices instead reads the index stored on each molecule. Nothing is read from
 * files or other outside sources; every value is written out in Initialize.
 */
using System;
using System.Collections.Generic;
using RalleLin.Formatting;

namespace RalleLin.Spectroscopy
{
    /// <summary>
    /// Holds the molecule table for one instance and exposes index-based lookups; all state lives
    /// in the molecules list filled by Initialize.
    /// </summary>
    public class HITRANMetadata
    {
        /// <summary>
        /// Ordered table of molecules; the entry at list position i is expected to carry
        /// HITRANIndex i + 1, and both lookup methods depend on that match. It is assigned only in
        /// Initialize.
        /// </summary>
        List<MoleculeInfo> molecules;
        /// <summary>
        /// Each construction rebuilds the full table, about 47 molecules and their dictionaries, so
        /// callers that need the data repeatedly can keep one instance instead of creating new
        /// ones.
        /// </summary>
        public HITRANMetadata()
        {
            // Must run before any lookup, because the molecules field stays null until Initialize
            // assigns it.
            Initialize();
        }

        /// <summary>
        /// Collects the molecule indices from the stored HITRANIndex values rather than assuming
        /// 1..Count, so it reports whatever Initialize assigned; with the shown data the result is
        /// {1, 2, ..., 47}.
        /// </summary>
        public HashSet<uint> MoleculeIndices()
        {
            // A fresh set is built on every call, so a caller that adds or removes items changes
            // only its own copy, not the table.
            HashSet<uint> molIDs = new HashSet<uint>();
            // Walks the list in insertion order; order does not matter for the result because a
            // HashSet has no defined ordering.
            foreach (MoleculeInfo mol in molecules)
            {
                // If two molecules were ever given the same HITRANIndex, HashSet.Add would return
                // false for the second and the set would hold fewer items than the list.
                molIDs.Add(mol.HITRANIndex);
            }

            // The set's Count equals the number of distinct indices, which is 47 for the shown
            // table.
            return molIDs;
        }

        /// <summary>
        /// Returns the molecule for a 1-based index by converting it to the list offset index - 1.
        /// Worked example: index 2 gives offset 1 and returns Carbon Dioxide; index 47 passes the
        /// guard (47 &gt; 47 is false) and returns Sulfur trioxide at offset 46; index 48 fails the
        /// guard and throws ArgumentException.
        /// </summary>
        public MoleculeInfo ChemicalInfo(uint moleculeIndex)
        {
            // The uint index and the int Count are both promoted to long for this comparison, so
            // the check does not wrap. Index 0 is not rejected here, because 0 > 47 is false.
            if (moleculeIndex > molecules.Count)
            {
                // Only indices above the table size reach this throw; the exception carries no
                // parameter name.
                throw (new ArgumentException("Invalid molecule index"));
            }
            else
            {
                // For index 0, under the default unchecked arithmetic, 0u - 1 wraps to
                // uint.MaxValue and the int cast gives -1, so List throws
                // ArgumentOutOfRangeException instead of the ArgumentException above; under
                // checked arithmetic the subtraction throws OverflowException. Any valid index
                // returns whatever sits at that position, so a reordered list would return the
                // wrong molecule without error.
                return molecules[(int)(moleculeIndex-1)];
            }
        }
        /// <summary>
        /// Uses the same guard and the same 1-based offset as ChemicalInfo, but returns only the
        /// molecule's Isotopologues dictionary. Its keys are the local numbers 1..n added in
        /// Initialize. Example: index 7 maps to offset 6, Oxygen, whose dictionary has keys 1, 2
        /// and 3.
        /// </summary>
        public Dictionary<uint, IsotopologueInfo> Isotopologues(uint moleculeIndex)
        {
            // Same long comparison as in ChemicalInfo, so an index of 0 also gets past this check.
            if (moleculeIndex > molecules.Count)
            {
                // Thrown for any index greater than 47 with the shown data.
                throw (new ArgumentException("Invalid molecule index"));
            }
            else
            {
                // With index 0 this line has the same wrap-around result as in ChemicalInfo and
                // fails at the list indexer.
                return molecules[(int)(moleculeIndex-1)].Isotopologues;
            }
        }
        /// <summary>
        /// Fills the table. Every block follows the same steps: create a dictionary, add
        /// isotopologue records under keys starting at 1, wrap the dictionary in a MoleculeInfo,
        /// set HITRANIndex, Formula, Name and CASNumber, then append the molecule. Because lookups
        /// go by position, a new molecule must be appended in index order with HITRANIndex equal to
        /// the new Count.
        /// </summary>
        void Initialize()
        {
            // Assigns a new list, so the table always starts empty here; Initialize is private and
            // is called only from the constructor.
            molecules = new List<MoleculeInfo>();

            // One parser instance converts every formula in this method; formulas use the TeX
            // underscore form, where _2 marks a subscript 2.
            TexParser texParser = new TexParser();

            // Water's dictionary has keys 1 to 6. Dictionary.Add throws ArgumentException on a
            // duplicate key, so a repeated key in any block would abort construction of the whole
            // HITRANMetadata.
            Dictionary<uint, IsotopologueInfo> h2oIsotopologues = new Dictionary<uint, IsotopologueInfo>();
            // Each IsotopologueInfo receives five literals in its constructor's parameter order,
            // and the IsotopologueInfo type defines what each one means. The dictionary key, not
            // the first literal, is the number used to look the record up.
            h2oIsotopologues.Add(1, new IsotopologueInfo(161, 0.997317, 174.64, 1.0, 18.010565));
            h2oIsotopologues.Add(2, new IsotopologueInfo(181, 0.00199983, 175.11, 1.0, 20.014811));
            h2oIsotopologues.Add(3, new IsotopologueInfo(171, 0.000371884, 1047.9, 6.0, 19.01478));
            h2oIsotopologues.Add(4, new IsotopologueInfo(162, 0.000310693, 859.01, 6.0, 19.01674));
            h2oIsotopologues.Add(5, new IsotopologueInfo(182, 6.23003E-07, 875.19, 6.0, 21.020985));
            h2oIsotopologues.Add(6, new IsotopologueInfo(172, 1.15853E-07, 5220.4, 36.0, 20.020956));
            // The molecule is built from its finished dictionary; the descriptive properties are
            // set afterwards through setters.
            MoleculeInfo water = new MoleculeInfo(h2oIsotopologues);
            // Index 1 matches list position 0, the first Add into molecules.
            water.HITRANIndex = 1;
            // "H_2O" goes through the parser so that the stored Formula holds the parser's output
            // rather than the raw TeX text.
            water.Formula = texParser.ToUnicodeString("H_2O");
            water.Name = "Water";
            // The explicit cast uses a conversion operator defined on CASRegistryNumber that turns
            // the hyphenated string into that type; every molecule block uses the same cast.
            water.CASNumber = (CASRegistryNumber)"7732-18-5";
            molecules.Add(water);

            // Carbon dioxide has the largest dictionary in the table, with keys 1 through 11.
            Dictionary<uint, IsotopologueInfo> co2Isotopologues = new Dictionary<uint, IsotopologueInfo>();
            co2Isotopologues.Add(1, new IsotopologueInfo(626, 0.984204, 286.94, 1.0, 43.98983));
            co2Isotopologues.Add(2, new IsotopologueInfo(636, 0.0110574, 578.41, 2.0, 44.993185));
            co2Isotopologues.Add(3, new IsotopologueInfo(628, 0.00394707, 609.48, 1.0, 45.994076));
            co2Isotopologues.Add(4, new IsotopologueInfo(627, 0.000733989, 3552.7, 6.0, 44.994045));
            co2Isotopologues.Add(5, new IsotopologueInfo(638, 4.43446E-05, 1229.1, 2.0, 46.997431));
            co2Isotopologues.Add(6, new IsotopologueInfo(637, 8.24623E-06, 7162.9, 12.0, 45.9974));
            co2Isotopologues.Add(7, new IsotopologueInfo(828, 3.95734E-06, 324.21, 1.0, 47.998322));
            co2Isotopologues.Add(8, new IsotopologueInfo(827, 1.4718E-06, 3776.4, 6.0, 46.998291));
            co2Isotopologues.Add(9, new IsotopologueInfo(727, 1.36847E-07, 11002.0, 1.0, 45.998262));
            co2Isotopologues.Add(10, new IsotopologueInfo(838, 4.446E-08, 653.5, 2.0, 49.001675));
            co2Isotopologues.Add(11, new IsotopologueInfo(837, 1.65354E-08, 7615.2, 12.0, 48.001646));
            MoleculeInfo carbonDioxide = new MoleculeInfo(co2Isotopologues);
            // Index 2 at list position 1; ChemicalInfo(2) returns this object.
            carbonDioxide.HITRANIndex = 2;
            carbonDioxide.Formula = texParser.ToUnicodeString("CO_2");
            carbonDioxide.Name = "Carbon Dioxide";
            carbonDioxide.CASNumber = (CASRegistryNumber)"124-38-9";
            molecules.Add(carbonDioxide);

            // The ozone block follows the same pattern with five records under keys 1 to 5.
            Dictionary<uint, IsotopologueInfo> o3Isotopologues = new Dictionary<uint, IsotopologueInfo>();
            o3Isotopologues.Add(1, new IsotopologueInfo(666, 0.992901, 3483.8, 1.0, 47.984745));
            o3Isotopologues.Add(2, new IsotopologueInfo(668, 0.00398194, 7465.7, 1.0, 49.988991));
            o3Isotopologues.Add(3, new IsotopologueInfo(686, 0.00199097, 3647.1, 1.0, 49.988991));
            o3Isotopologues.Add(4, new IsotopologueInfo(667, 0.000740475, 43331.0, 6.0, 48.98896));
            o3Isotopologues.Add(5, new IsotopologueInfo(676, 0.000370237, 21405.0, 6.0, 48.98896));
            MoleculeInfo o3 = new MoleculeInfo(o3Isotopologues);
            // Index 3 matches the third append.
            o3.HITRANIndex = 3;
            o3.Formula = texParser.ToUnicodeString("O_3");
            o3.Name = "Ozone";
            o3.CASNumber = (CASRegistryNumber)"10028-15-6";
            molecules.Add(o3);

            // Nitrous oxide, five records; the molecule is appended fourth and given index 4.
            Dictionary<uint, IsotopologueInfo> n2oIsotopologues = new Dictionary<uint, IsotopologueInfo>();
            n2oIsotopologues.Add(1, new IsotopologueInfo(446, 0.990333, 5001.8, 9.0, 44.001062));
            n2oIsotopologues.Add(2, new IsotopologueInfo(456, 0.00364093, 3361.9, 6.0, 44.998096));
            n2oIsotopologues.Add(3, new IsotopologueInfo(546, 0.00364093, 3458.6, 6.0, 44.998096));
            n2oIsotopologues.Add(4, new IsotopologueInfo(448, 0.00198582, 5314.7, 9.0, 46.005308));
            n2oIsotopologues.Add(5, new IsotopologueInfo(447, 0.00036928, 30971.0, 54.0, 45.005278));
            MoleculeInfo n2o = new MoleculeInfo(n2oIsotopologues);
            n2o.HITRANIndex = 4;
            n2o.Formula = texParser.ToUnicodeString("N_2O");
            n2o.Name = "Nitrous oxide";
            n2o.CASNumber = (CASRegistryNumber)"10024-97-2";
            molecules.Add(n2o);

            // Carbon monoxide; its formula string has no underscore, so there is no subscript to
            // convert.
            Dictionary<uint, IsotopologueInfo> coIsotopologues = new Dictionary<uint, IsotopologueInfo>();
            coIsotopologues.Add(1, new IsotopologueInfo(26, 0.986544, 107.12, 1.0, 27.994915));
            coIsotopologues.Add(2, new IsotopologueInfo(36, 0.0110836, 224.08, 2.0, 28.99827));
            coIsotopologues.Add(3, new IsotopologueInfo(28, 0.00197822, 112.47, 1.0, 29.999161));
            coIsotopologues.Add(4, new IsotopologueInfo(27, 0.000367867, 659.34, 6.0, 28.99913));
            coIsotopologues.Add(5, new IsotopologueInfo(38, 2.2225E-05, 235.82, 2.0, 31.002516));
            coIsotopologues.Add(6, new IsotopologueInfo(37, 4.13292E-06, 1380.9, 12.0, 30.002485));
            MoleculeInfo co = new MoleculeInfo(coIsotopologues);
            co.HITRANIndex = 5;
            co.Formula = texParser.ToUnicodeString("CO");
            co.Name = "Carbon monoxide";
            co.CASNumber = (CASRegistryNumber)"630-08-0";
            molecules.Add(co);

            // Methane has four records, keys 1 to 4.
            Dictionary<uint, IsotopologueInfo> ch4Isotopologues = new Dictionary<uint, IsotopologueInfo>();
            ch4Isotopologues.Add(1, new IsotopologueInfo(211, 0.988274, 590.52, 1.0, 16.0313));
            ch4Isotopologues.Add(2, new IsotopologueInfo(311, 0.0111031, 1180.8, 2.0, 17.034655));
            ch4Isotopologues.Add(3, new IsotopologueInfo(212, 0.000615751, 4795.4, 3.0, 17.037475));
            ch4Isotopologues.Add(4, new IsotopologueInfo(312, 6.91785E-06, 9599.0, 6.0, 18.04083));
            MoleculeInfo ch4 = new MoleculeInfo(ch4Isotopologues);
            ch4.HITRANIndex = 6;
            ch4.Formula = texParser.ToUnicodeString("CH_4");
            ch4.Name = "Methane";
            ch4.CASNumber = (CASRegistryNumber)"74-82-8";
            molecules.Add(ch4);

            // Oxygen, index 7, is the example used in Isotopologues: keys 1 to 3.
            Dictionary<uint, IsotopologueInfo> o2Isotopologues = new Dictionary<uint, IsotopologueInfo>();
            o2Isotopologues.Add(1, new IsotopologueInfo(66, 0.995262, 215.77, 1.0, 31.98983));
            o2Isotopologues.Add(2, new IsotopologueInfo(68, 0.00399141, 452.3, 1.0, 33.994076));
            o2Isotopologues.Add(3, new IsotopologueInfo(67, 0.000742235, 2640.6, 6.0, 32.994045));
            MoleculeInfo o2 = new MoleculeInfo(o2Isotopologues);
            o2.HITRANIndex = 7;
            o2.Formula = texParser.ToUnicodeString("O_2");
            o2.Name = "Oxygen";
            o2.CASNumber = (CASRegistryNumber)"7782-44-7";
            molecules.Add(o2);

            // Nitric oxide at index 8; index 36 later holds a separate entry with formula "NO+",
            // and the two are kept apart only by their list positions.
            Dictionary<uint, IsotopologueInfo> noIsotopologues = new Dictionary<uint, IsotopologueInfo>();
            noIsotopologues.Add(1, new IsotopologueInfo(46, 0.993974, 1142.1, 3.0, 29.997989));
            noIsotopologues.Add(2, new IsotopologueInfo(56, 0.00365431, 789.26, 2.0, 30.995023));
            noIsotopologues.Add(3, new IsotopologueInfo(48, 0.00199312, 1204.5, 3.0, 32.002234));
            MoleculeInfo no = new MoleculeInfo(noIsotopologues);
            no.HITRANIndex = 8;
            no.Formula = texParser.ToUnicodeString("NO");
            no.Name = "Nitric oxide";
            no.CASNumber = (CASRegistryNumber)"10102-43-9";
            molecules.Add(no);

            Dictionary<uint, IsotopologueInfo> so2Isotopologues = new Dictionary<uint, IsotopologueInfo>();
            // The first literal here, 626, also appears as the first literal for CO2's key 1. That
            // value repeats across molecules and so works only as a value inside its own
            // molecule's dictionary, never as a table-wide key.
            so2Isotopologues.Add(1, new IsotopologueInfo(626, 0.945678, 6340.3, 1.0, 63.961901));
            so2Isotopologues.Add(2, new IsotopologueInfo(646, 0.0419503, 6368.9, 1.0, 65.957695));
            MoleculeInfo so2 = new MoleculeInfo(so2Isotopologues);
            so2.HITRANIndex = 9;
            so2.Formula = texParser.ToUnicodeString("SO_2");
            so2.Name = "Sulfur dioxide";
            so2.CASNumber = (CASRegistryNumber)"7446-09-5";
            molecules.Add(so2);

            // Nitrogen dioxide has a single record, so Isotopologues(10) returns a dictionary
            // whose only key is 1.
            Dictionary<uint, IsotopologueInfo> no2Isotopologues = new Dictionary<uint, IsotopologueInfo>();
            no2Isotopologues.Add(1, new IsotopologueInfo(646, 0.991616, 13578.0, 3.0, 45.992904));
            MoleculeInfo no2 = new MoleculeInfo(no2Isotopologues);
            no2.HITRANIndex = 10;
            no2.Formula = texParser.ToUnicodeString("NO_2");
            no2.Name = "Nitrogen dioxide";
            no2.CASNumber = (CASRegistryNumber)"10102-44-0";
            molecules.Add(no2);

            // Ammonia, index 11, two records.
            Dictionary<uint, IsotopologueInfo> nh3Isotopologues = new Dictionary<uint, IsotopologueInfo>();
            nh3Isotopologues.Add(1, new IsotopologueInfo(4111, 0.995872, 1725.2, 3.0, 17.026549));
            nh3Isotopologues.Add(2, new IsotopologueInfo(5111, 0.00366129, 1152.7, 2.0, 18.023583));
            MoleculeInfo nh3 = new MoleculeInfo(nh3Isotopologues);
            nh3.HITRANIndex = 11;
            nh3.Formula = texParser.ToUnicodeString("NH_3");
            nh3.Name = "Ammonia";
            nh3.CASNumber = (CASRegistryNumber)"7664-41-7";
            molecules.Add(nh3);

            // Nitric acid, index 12, two records.
            Dictionary<uint, IsotopologueInfo> hno3Isotopologues = new Dictionary<uint, IsotopologueInfo>();
            hno3Isotopologues.Add(1, new IsotopologueInfo(146, 0.98911, 214120.0, 6.0, 62.995644));
            hno3Isotopologues.Add(2, new IsotopologueInfo(156, 0.003636, 141870.0, 4.0, 63.99268));
            MoleculeInfo hno3 = new MoleculeInfo(hno3Isotopologues);
            hno3.HITRANIndex = 12;
            hno3.Formula = texParser.ToUnicodeString("HNO_3");
            hno3.Name = "Nitric acid";
            hno3.CASNumber = (CASRegistryNumber)"7697-37-2";
            molecules.Add(hno3);

            // This block names its dictionary oh and its molecule OH, unlike the other blocks, but
            // the steps are the same and the molecule goes in at index 13.
            Dictionary<uint, IsotopologueInfo> oh = new Dictionary<uint, IsotopologueInfo>();
            oh.Add(1, new IsotopologueInfo(61, 0.997473, 80.362, 2.0, 17.00274));
            oh.Add(2, new IsotopologueInfo(81, 0.00200014, 80.882, 2.0, 19.006986));
            oh.Add(3, new IsotopologueInfo(62, 0.000155371, 209.31, 3.0, 18.008915));
            MoleculeInfo OH = new MoleculeInfo(oh);
            OH.HITRANIndex = 13;
            OH.Formula = texParser.ToUnicodeString("OH");
            OH.Name = "Hydroxyl radical";
            OH.CASNumber = (CASRegistryNumber)"3352-57-6";
            molecules.Add(OH);

            // Hydrogen fluoride, index 14, two records.
            Dictionary<uint, IsotopologueInfo> hfIsotopologues = new Dictionary<uint, IsotopologueInfo>();
            hfIsotopologues.Add(1, new IsotopologueInfo(19, 0.999844, 41.469, 4.0, 20.006229));
            hfIsotopologues.Add(2, new IsotopologueInfo(29, 0.000155741, 115.91, 6.0, 21.012404));
            MoleculeInfo hf = new MoleculeInfo(hfIsotopologues);
            hf.HITRANIndex = 14;
            hf.Formula = texParser.ToUnicodeString("HF");
            hf.Name = "Hydrogen fluoride";
            hf.CASNumber = (CASRegistryNumber)"7664-39-3";
            molecules.Add(hf);

            // Hydrogen chloride, index 15, four records.
            Dictionary<uint, IsotopologueInfo> hclIsotopologues = new Dictionary<uint, IsotopologueInfo>();
            hclIsotopologues.Add(1, new IsotopologueInfo(15, 0.757587, 160.65, 8.0, 35.976678));
            hclIsotopologues.Add(2, new IsotopologueInfo(17, 0.242257, 160.89, 8.0, 37.973729));
            hclIsotopologues.Add(3, new IsotopologueInfo(25, 0.000118005, 462.78, 12.0, 36.982853));
            hclIsotopologues.Add(4, new IsotopologueInfo(27, 3.7735E-05, 464.12, 12.0, 38.979904));
            MoleculeInfo hcl = new MoleculeInfo(hclIsotopologues);
            hcl.HITRANIndex = 15;
            hcl.Formula = texParser.ToUnicodeString("HCl");
            hcl.Name = "Hydrogen chloride";
            hcl.CASNumber = (CASRegistryNumber)"7647-01-0";
            molecules.Add(hcl);

            // Hydrogen bromide, index 16, four records under keys 1 to 4.
            Dictionary<uint, IsotopologueInfo> hbrIsotopologues = new Dictionary<uint, IsotopologueInfo>();
            hbrIsotopologues.Add(1, new IsotopologueInfo(19, 0.506781, 200.17, 8.0, 79.92616));
            hbrIsotopologues.Add(2, new IsotopologueInfo(11, 0.493063, 200.23, 8.0, 81.924115));
            hbrIsotopologues.Add(3, new IsotopologueInfo(29, 7.89384E-05, 586.4, 12.0, 80.932336));
            hbrIsotopologues.Add(4, new IsotopologueInfo(21, 7.68016E-05, 586.76, 12.0, 82.930289));
            MoleculeInfo hbr = new MoleculeInfo(hbrIsotopologues);
            hbr.HITRANIndex = 16;
            hbr.Formula = texParser.ToUnicodeString("HBr");
            hbr.Name = "Hydrogen bromide";
            hbr.CASNumber = (CASRegistryNumber)"10035-10-6";
            molecules.Add(hbr);

            // Hydrogen iodide, index 17, two records.
            Dictionary<uint, IsotopologueInfo> hiIsotopologues = new Dictionary<uint, IsotopologueInfo>();
            hiIsotopologues.Add(1, new IsotopologueInfo(17, 0.999844, 388.99, 12.0, 127.912297));
            hiIsotopologues.Add(2, new IsotopologueInfo(27, 0.000155741, 1147.0, 18.0, 128.918472));
            MoleculeInfo hi = new MoleculeInfo(hiIsotopologues);
            hi.HITRANIndex = 17;
            hi.Formula = texParser.ToUnicodeString("HI");
            hi.Name = "Hydrogen iodide";
            hi.CASNumber = (CASRegistryNumber)"10034-85-2";
            molecules.Add(hi);

            // ClO uses the local names clo and ClO; its two records go in at index 18.
            Dictionary<uint, IsotopologueInfo> clo = new Dictionary<uint, IsotopologueInfo>();
            clo.Add(1, new IsotopologueInfo(56, 0.755908, 3274.6, 4.0, 50.963768));
            clo.Add(2, new IsotopologueInfo(76, 0.24172, 3332.3, 4.0, 52.960819));
            MoleculeInfo ClO = new MoleculeInfo(clo);
            ClO.HITRANIndex = 18;
            ClO.Formula = texParser.ToUnicodeString("ClO");
            ClO.Name = "Monochlorine monoxide";
            ClO.CASNumber = (CASRegistryNumber)"14989-30-1";
            molecules.Add(ClO);

            // Carbonyl sulfide, index 19, five records.
            Dictionary<uint, IsotopologueInfo> ocsIsotopologues = new Dictionary<uint, IsotopologueInfo>();
            ocsIsotopologues.Add(1, new IsotopologueInfo(622, 0.937395, 1221.0, 1.0, 59.966986));
            ocsIsotopologues.Add(2, new IsotopologueInfo(624, 0.0415828, 1253.5, 1.0, 61.96278));
            ocsIsotopologues.Add(3, new IsotopologueInfo(632, 0.0105315, 2484.2, 2.0, 60.970341));
            ocsIsotopologues.Add(4, new IsotopologueInfo(623, 0.00739908, 4950.1, 4.0, 60.966371));
            ocsIsotopologues.Add(5, new IsotopologueInfo(822, 0.00187967, 1313.7, 1.0, 61.971231));
            MoleculeInfo ocs = new MoleculeInfo(ocsIsotopologues);
            ocs.HITRANIndex = 19;
            ocs.Formula = texParser.ToUnicodeString("OCS");
            ocs.Name = "Carbonyl sulfide";
            ocs.CASNumber = (CASRegistryNumber)"463-58-1";
            molecules.Add(ocs);

            // Formaldehyde, index 20; "H_2CO" puts a subscript only on the H.
            Dictionary<uint, IsotopologueInfo> h2coIsotopologues = new Dictionary<uint, IsotopologueInfo>();
            h2coIsotopologues.Add(1, new IsotopologueInfo(126, 0.986237, 2846.7, 1.0, 30.010565));
            h2coIsotopologues.Add(2, new IsotopologueInfo(136, 0.0110802, 5837.6, 2.0, 31.01392));
            h2coIsotopologues.Add(3, new IsotopologueInfo(128, 0.00197761, 2986.4, 1.0, 32.014811));
            MoleculeInfo h2co = new MoleculeInfo(h2coIsotopologues);
            h2co.HITRANIndex = 20;
            h2co.Formula = texParser.ToUnicodeString("H_2CO");
            h2co.Name = "Formaldehyde";
            h2co.CASNumber = (CASRegistryNumber)"50-00-0";
            molecules.Add(h2co);

            // The local names are hoc, but the formula and name describe HOCl, which goes in at
            // index 21.
            Dictionary<uint, IsotopologueInfo> hocIsotopologues = new Dictionary<uint, IsotopologueInfo>();
            hocIsotopologues.Add(1, new IsotopologueInfo(165, 0.75579, 19274.0, 8.0, 51.971593));
            hocIsotopologues.Add(2, new IsotopologueInfo(167, 0.241683, 19616.0, 8.0, 53.968644));
            MoleculeInfo hoc = new MoleculeInfo(hocIsotopologues);
            hoc.HITRANIndex = 21;
            hoc.Formula = texParser.ToUnicodeString("HOCl");
            hoc.Name = "Hypochlorous acid";
            hoc.CASNumber = (CASRegistryNumber)"7790-92-3";
            molecules.Add(hoc);

            // Nitrogen, index 22, two records.
            Dictionary<uint, IsotopologueInfo> n2Isotopologues = new Dictionary<uint, IsotopologueInfo>();
            n2Isotopologues.Add(1, new IsotopologueInfo(44, 0.992687, 465.98, 1.0, 28.006148));
            n2Isotopologues.Add(2, new IsotopologueInfo(45, 0.00747809, 386.46, 6.0, 29.003182));
            MoleculeInfo n2 = new MoleculeInfo(n2Isotopologues);
            n2.HITRANIndex = 22;
            n2.Formula = texParser.ToUnicodeString("N_2");
            n2.Name = "Nitrogen";
            n2.CASNumber = (CASRegistryNumber)"7727-37-9";
            molecules.Add(n2);

            // Hydrogen cyanide, index 23, three records.
            Dictionary<uint, IsotopologueInfo> hcnIsotopologues = new Dictionary<uint, IsotopologueInfo>();
            hcnIsotopologues.Add(1, new IsotopologueInfo(124, 0.985114, 895.29, 6.0, 27.010899));
            hcnIsotopologues.Add(2, new IsotopologueInfo(134, 0.0110676, 1840.3, 12.0, 28.014254));
            hcnIsotopologues.Add(3, new IsotopologueInfo(125, 0.00362174, 621.41, 4.0, 28.007933));
            MoleculeInfo hcn = new MoleculeInfo(hcnIsotopologues);
            hcn.HITRANIndex = 23;
            hcn.Formula = texParser.ToUnicodeString("HCN");
            hcn.Name = "Hydrogen cyanide";
            hcn.CASNumber = (CASRegistryNumber)"74-90-8";
            molecules.Add(hcn);

            // Chloromethane, index 24; "CH_3Cl" marks only the 3 as a subscript.
            Dictionary<uint, IsotopologueInfo> ch3clIsotopologues = new Dictionary<uint, IsotopologueInfo>();
            ch3clIsotopologues.Add(1, new IsotopologueInfo(215, 0.748937, 57916.0, 4.0, 49.992328));
            ch3clIsotopologues.Add(2, new IsotopologueInfo(217, 0.239491, 58834.0, 4.0, 51.989379));
            MoleculeInfo ch3cl = new MoleculeInfo(ch3clIsotopologues);
            ch3cl.HITRANIndex = 24;
            ch3cl.Formula = texParser.ToUnicodeString("CH_3Cl");
            ch3cl.Name = "Chloromethane";
            ch3cl.CASNumber = (CASRegistryNumber)"74-87-3";
            molecules.Add(ch3cl);

            // Hydrogen peroxide is the first of several single-record molecules in the later
            // indices; "H_2O_2" has two subscripts.
            Dictionary<uint, IsotopologueInfo> h2o2Isotopologues = new Dictionary<uint, IsotopologueInfo>();
            h2o2Isotopologues.Add(1, new IsotopologueInfo(1661, 0.994952, 9819.8, 1.0, 34.00548));
            MoleculeInfo h2o2 = new MoleculeInfo(h2o2Isotopologues);
            h2o2.HITRANIndex = 25;
            h2o2.Formula = texParser.ToUnicodeString("H_2O_2");
            h2o2.Name = "Hydrogen peroxide";
            h2o2.CASNumber = (CASRegistryNumber)"7722-84-1";
            molecules.Add(h2o2);

            // Acetylene, index 26, three records.
            Dictionary<uint, IsotopologueInfo> c2h2Isotopologues = new Dictionary<uint, IsotopologueInfo>();
            c2h2Isotopologues.Add(1, new IsotopologueInfo(1221, 0.977599, 414.03, 1.0, 26.01565));
            c2h2Isotopologues.Add(2, new IsotopologueInfo(1231, 0.0219663, 1656.2, 8.0, 27.019005));
            c2h2Isotopologues.Add(3, new IsotopologueInfo(1222, 0.00030455, 1581.8, 6.0, 27.021825));
            MoleculeInfo c2h2 = new MoleculeInfo(c2h2Isotopologues);
            c2h2.HITRANIndex = 26;
            c2h2.Formula = texParser.ToUnicodeString("C_2H_2");
            c2h2.Name = "Acetylene";
            c2h2.CASNumber = (CASRegistryNumber)"74-86-2";
            molecules.Add(c2h2);

            // Ethane, index 27; its first literals repeat acetylene's 1221 and 1231, which again
            // shows these values are not unique across molecules.
            Dictionary<uint, IsotopologueInfo> c2h6Isotopologues = new Dictionary<uint, IsotopologueInfo>();
            c2h6Isotopologues.Add(1, new IsotopologueInfo(1221, 0.97699, 70881.0, 1.0, 30.04695));
            c2h6Isotopologues.Add(2, new IsotopologueInfo(1231, 0.0219526, 36191.0, 2.0, 31.050305));
            MoleculeInfo c2h6 = new MoleculeInfo(c2h6Isotopologues);
            c2h6.HITRANIndex = 27;
            c2h6.Formula = texParser.ToUnicodeString("C_2H_6");
            c2h6.Name = "Ethane";
            c2h6.CASNumber = (CASRegistryNumber)"74-84-0";
            molecules.Add(c2h6);

            // Phosphine, index 28, one record.
            Dictionary<uint, IsotopologueInfo> ph3Isotopologues = new Dictionary<uint, IsotopologueInfo>();
            ph3Isotopologues.Add(1, new IsotopologueInfo(1111, 0.999533, 3248.6, 2.0, 33.997238));
            MoleculeInfo ph3 = new MoleculeInfo(ph3Isotopologues);
            ph3.HITRANIndex = 28;
            ph3.Formula = texParser.ToUnicodeString("PH_3");
            ph3.Name = "Phosphine";
            ph3.CASNumber = (CASRegistryNumber)"7803-51-2";
            molecules.Add(ph3);

            // Carbonic difluoride, index 29, two records.
            Dictionary<uint, IsotopologueInfo> cof2Isotopologues = new Dictionary<uint, IsotopologueInfo>();
            cof2Isotopologues.Add(1, new IsotopologueInfo(269, 0.986544, 70044.0, 1.0, 65.991722));
            cof2Isotopologues.Add(2, new IsotopologueInfo(369, 0.0110834, 37844.0, 2.0, 66.995083));
            MoleculeInfo cof2 = new MoleculeInfo(cof2Isotopologues);
            cof2.HITRANIndex = 29;
            cof2.Formula = texParser.ToUnicodeString("COF_2");
            cof2.Name = "Carbonic difluoride";
            cof2.CASNumber = (CASRegistryNumber)"353-50-4";
            molecules.Add(cof2);

            // Sulfur hexafluoride, index 30, one record.
            Dictionary<uint, IsotopologueInfo> sf6Isotopologues = new Dictionary<uint, IsotopologueInfo>();
            sf6Isotopologues.Add(1, new IsotopologueInfo(29, 0.95018, 1623300.0, 1.0, 145.962492));
            MoleculeInfo sf6 = new MoleculeInfo(sf6Isotopologues);
            sf6.HITRANIndex = 30;
            sf6.Formula = texParser.ToUnicodeString("SF_6");
            sf6.Name = "Sulfur hexafluoride";
            sf6.CASNumber = (CASRegistryNumber)"2551-62-4";
            molecules.Add(sf6);

            // Hydrogen sulfide, index 31, three records.
            Dictionary<uint, IsotopologueInfo> h2sIsotopologues = new Dictionary<uint, IsotopologueInfo>();
            h2sIsotopologues.Add(1, new IsotopologueInfo(121, 0.949884, 503.07, 1.0, 33.987721));
            h2sIsotopologues.Add(2, new IsotopologueInfo(141, 0.0421369, 504.35, 1.0, 35.983515));
            h2sIsotopologues.Add(3, new IsotopologueInfo(131, 0.00749766, 2014.9, 4.0, 34.987105));
            MoleculeInfo h2s = new MoleculeInfo(h2sIsotopologues);
            h2s.HITRANIndex = 31;
            h2s.Formula = texParser.ToUnicodeString("H_2S");
            h2s.Name = "Hydrogen sulfide";
            h2s.CASNumber = (CASRegistryNumber)"7783-06-4";
            molecules.Add(h2s);

            // Formic acid, index 32; the formula has no underscore, so it needs no subscript
            // conversion.
            Dictionary<uint, IsotopologueInfo> hcoohIsotopologues = new Dictionary<uint, IsotopologueInfo>();
            hcoohIsotopologues.Add(1, new IsotopologueInfo(126, 0.983898, 39133.0, 4.0, 46.00548));
            MoleculeInfo hcooh = new MoleculeInfo(hcoohIsotopologues);
            hcooh.HITRANIndex = 32;
            hcooh.Formula = texParser.ToUnicodeString("HCOOH");
            hcooh.Name = "Formic acid";
            hcooh.CASNumber = (CASRegistryNumber)"64-18-6";
            molecules.Add(hcooh);

            // Hydroperoxyl radical, index 33, stored under the locals ho2 and HO2.
            Dictionary<uint, IsotopologueInfo> ho2 = new Dictionary<uint, IsotopologueInfo>();
            ho2.Add(1, new IsotopologueInfo(166, 0.995107, 4300.4, 2.0, 32.997655));
            MoleculeInfo HO2 = new MoleculeInfo(ho2);
            HO2.HITRANIndex = 33;
            HO2.Formula = texParser.ToUnicodeString("HO_2");
            HO2.Name = "Hydroperoxyl radical";
            HO2.CASNumber = (CASRegistryNumber)"3170-83-0";
            molecules.Add(HO2);

            // Index 34 is a single atom rather than a compound, stored as a MoleculeInfo like the
            // rest so that index lookups treat it the same way.
            Dictionary<uint, IsotopologueInfo> oIsotopologue = new Dictionary<uint, IsotopologueInfo>();
            oIsotopologue.Add(1, new IsotopologueInfo(6, 0.997628, 6.7212, 1.0, 15.994915));
            MoleculeInfo O = new MoleculeInfo(oIsotopologue);
            O.HITRANIndex = 34;
            O.Formula = texParser.ToUnicodeString("O");
            O.Name = "Atomic Oxygen";
            O.CASNumber = (CASRegistryNumber)"17778-80-2";
            molecules.Add(O);

            // Chlorine nitrate, index 35, two records; "ClONO_2" carries one subscript at the end.
            Dictionary<uint, IsotopologueInfo> clonoIsotopologue = new Dictionary<uint, IsotopologueInfo>();
            clonoIsotopologue.Add(1, new IsotopologueInfo(5646, 0.74957, 4788400.0, 12.0, 96.956672));
            clonoIsotopologue.Add(2, new IsotopologueInfo(7646, 0.239694, 4910200.0, 12.0, 98.953723));
            MoleculeInfo clono = new MoleculeInfo(clonoIsotopologue);
            clono.HITRANIndex = 35;
            clono.Formula = texParser.ToUnicodeString("ClONO_2");
            clono.Name = "Chlorine nitrate";
            clono.CASNumber = (CASRegistryNumber)"14545-72-3";
            molecules.Add(clono);

            // This dictionary variable name differs only in its final s from the one used at index
            // 8, so they are separate objects. The formula string contains "+", which is passed to
            // the parser as written.
            Dictionary<uint, IsotopologueInfo> noIsotopologue = new Dictionary<uint, IsotopologueInfo>();
            noIsotopologue.Add(1, new IsotopologueInfo(46, 0.993974, 311.68, 3.0, 29.997989));
            MoleculeInfo NO = new MoleculeInfo(noIsotopologue);
            // Index 36 keeps this entry separate from nitric oxide at index 8, even though their
            // key-1 records start with the same literal, 46.
            NO.HITRANIndex = 36;
            NO.Formula = texParser.ToUnicodeString("NO+");
            NO.Name = "Nitrosyl ion";
            NO.CASNumber = (CASRegistryNumber)"14452-93-8";
            molecules.Add(NO);

            // Hypobromous acid, index 37, two records.
            Dictionary<uint, IsotopologueInfo> hobrIsotopologues = new Dictionary<uint, IsotopologueInfo>();
            hobrIsotopologues.Add(1, new IsotopologueInfo(169, 0.505579, 28339.0, 8.0, 95.921076));
            hobrIsotopologues.Add(2, new IsotopologueInfo(161, 0.491894, 28238.0, 8.0, 97.919027));
            MoleculeInfo hobr = new MoleculeInfo(hobrIsotopologues);
            hobr.HITRANIndex = 37;
            hobr.Formula = texParser.ToUnicodeString("HOBr");
            hobr.Name = "Hypobromous acid";
            hobr.CASNumber = (CASRegistryNumber)"13517-11-8";
            molecules.Add(hobr);

            // Ethylene, index 38, two records.
            Dictionary<uint, IsotopologueInfo> c2h4Isotopologues = new Dictionary<uint, IsotopologueInfo>();
            c2h4Isotopologues.Add(1, new IsotopologueInfo(221, 0.977294, 11041.0, 1.0, 28.0313));
            c2h4Isotopologues.Add(2, new IsotopologueInfo(231, 0.0219595, 45197.0, 2.0, 29.034655));
            MoleculeInfo c2h4 = new MoleculeInfo(c2h4Isotopologues);
            c2h4.HITRANIndex = 38;
            c2h4.Formula = texParser.ToUnicodeString("C_2H_4");
            c2h4.Name = "Ethylene";
            c2h4.CASNumber = (CASRegistryNumber)"74-85-1";
            molecules.Add(c2h4);

            // Methanol, index 39, one record.
            Dictionary<uint, IsotopologueInfo> ch3ohIsotopologues = new Dictionary<uint, IsotopologueInfo>();
            ch3ohIsotopologues.Add(1, new IsotopologueInfo(2161, 0.98593, 35314.0, 2.0, 32.026215));
            MoleculeInfo ch3oh = new MoleculeInfo(ch3ohIsotopologues);
            ch3oh.HITRANIndex = 39;
            ch3oh.Formula = texParser.ToUnicodeString("CH_3OH");
            ch3oh.Name = "Methyl Alcohol";
            ch3oh.CASNumber = (CASRegistryNumber)"67-56-1";
            molecules.Add(ch3oh);

            // Bromomethane, index 40, two records.
            Dictionary<uint, IsotopologueInfo> ch3brIsotopologues = new Dictionary<uint, IsotopologueInfo>();
            ch3brIsotopologues.Add(1, new IsotopologueInfo(219, 0.500995, 83051.0, 4.0, 93.941811));
            ch3brIsotopologues.Add(2, new IsotopologueInfo(211, 0.487433, 83395.0, 4.0, 95.939764));
            MoleculeInfo ch3br = new MoleculeInfo(ch3brIsotopologues);
            ch3br.HITRANIndex = 40;
            ch3br.Formula = texParser.ToUnicodeString("CH_3Br");
            ch3br.Name = "Bromomethane";
            ch3br.CASNumber = (CASRegistryNumber)"74-83-9";
            molecules.Add(ch3br);

            // Acetonitrile, index 41, one record.
            Dictionary<uint, IsotopologueInfo> ch3cnIsotopologues = new Dictionary<uint, IsotopologueInfo>();
            ch3cnIsotopologues.Add(1, new IsotopologueInfo(2124, 0.973866, 88671.0, 3.0, 41.026549));
            MoleculeInfo ch3cn = new MoleculeInfo(ch3cnIsotopologues);
            ch3cn.HITRANIndex = 41;
            ch3cn.Formula = texParser.ToUnicodeString("CH_3CN");
            ch3cn.Name = "Acetonitrile";
            ch3cn.CASNumber = (CASRegistryNumber)"75-05-8";
            molecules.Add(ch3cn);

            // Tetrafluoromethane, index 42; Name is free text and here includes an extra label in
            // parentheses, which is stored as written.
            Dictionary<uint, IsotopologueInfo> cf4Isotopologues = new Dictionary<uint, IsotopologueInfo>();
            cf4Isotopologues.Add(1, new IsotopologueInfo(29, 0.98889, 121270.0, 1.0, 87.993616));
            MoleculeInfo cf4 = new MoleculeInfo(cf4Isotopologues);
            cf4.HITRANIndex = 42;
            cf4.Formula = texParser.ToUnicodeString("CF_4");
            cf4.Name = "Tetrafluoromethane (CFC-14)";
            cf4.CASNumber = (CASRegistryNumber)"75-73-0";
            molecules.Add(cf4);

            // Diacetylene, index 43; its Name also carries a parenthesised alternative.
            Dictionary<uint, IsotopologueInfo> c4h2Isotopologues = new Dictionary<uint, IsotopologueInfo>();
            c4h2Isotopologues.Add(1, new IsotopologueInfo(2211, 0.955998, 9818.0, 1.0, 50.01565));
            MoleculeInfo c4h2 = new MoleculeInfo(c4h2Isotopologues);
            c4h2.HITRANIndex = 43;
            c4h2.Formula = texParser.ToUnicodeString("C_4H_2");
            c4h2.Name = "Diacetylene (1,3-Butadiyne)";
            c4h2.CASNumber = (CASRegistryNumber)"460-12-8";
            molecules.Add(c4h2);

            // Cyanoacetylene, index 44, one record.
            Dictionary<uint, IsotopologueInfo> hc3nIsotopologues = new Dictionary<uint, IsotopologueInfo>();
            hc3nIsotopologues.Add(1, new IsotopologueInfo(1224, 0.963346, 24785.0, 6.0, 51.010899));
            MoleculeInfo hc3n = new MoleculeInfo(hc3nIsotopologues);
            hc3n.HITRANIndex = 44;
            hc3n.Formula = texParser.ToUnicodeString("HC_3N");
            hc3n.Name = "Cyanoacetylene (Propiolonitrile)";
            hc3n.CASNumber = (CASRegistryNumber)"1070-71-9";
            molecules.Add(hc3n);

            // Hydrogen, index 45, two records.
            Dictionary<uint, IsotopologueInfo> h2Isotopologues = new Dictionary<uint, IsotopologueInfo>();
            h2Isotopologues.Add(1, new IsotopologueInfo(11, 0.999688, 7.6724, 1.0, 2.01565));
            h2Isotopologues.Add(2, new IsotopologueInfo(12, 0.000311432, 29.879, 6.0, 3.021825));
            MoleculeInfo h2 = new MoleculeInfo(h2Isotopologues);
            h2.HITRANIndex = 45;
            h2.Formula = texParser.ToUnicodeString("H_2");
            h2.Name = "Hydrogen";
            h2.CASNumber = (CASRegistryNumber)"1333-74-0";
            molecules.Add(h2);

            // Carbon monosulfide, stored under the locals cs and CS at index 46, with four
            // records.
            Dictionary<uint, IsotopologueInfo> cs = new Dictionary<uint, IsotopologueInfo>();
            cs.Add(1, new IsotopologueInfo(22, 0.939624, 253.62, 1.0, 43.971036));
            cs.Add(2, new IsotopologueInfo(24, 0.0416817, 257.77, 1.0, 45.966787));
            cs.Add(3, new IsotopologueInfo(32, 0.0105565, 537.5, 2.0, 44.974368));
            cs.Add(4, new IsotopologueInfo(23, 0.00741668, 1023.0, 4.0, 44.970399));
            MoleculeInfo CS = new MoleculeInfo(cs);
            CS.HITRANIndex = 46;
            CS.Formula = texParser.ToUnicodeString("CS");
            CS.Name = "Carbon monosulfide";
            CS.CASNumber = (CASRegistryNumber)"2944-05-0";
            molecules.Add(CS);

            // This is the last block: after this append Count is 47, the highest index the lookup
            // guards accept. A molecule added later must be appended after this one with
            // HITRANIndex 48.
            Dictionary<uint, IsotopologueInfo> so3 = new Dictionary<uint, IsotopologueInfo>();
            so3.Add(1, new IsotopologueInfo(26, 0.9434, 7963.8, 1.0, 79.95682));
            MoleculeInfo SO3 = new MoleculeInfo(so3);
            // Index 47 equals the final list position plus one, which keeps the position rule true
            // for the whole table.
            SO3.HITRANIndex = 47;
            SO3.Formula = texParser.ToUnicodeString("SO_3");
            SO3.Name = "Sulfur trioxide";
            SO3.CASNumber = (CASRegistryNumber)"7446-11-9";
            molecules.Add(SO3);
            
        }
    }
}
