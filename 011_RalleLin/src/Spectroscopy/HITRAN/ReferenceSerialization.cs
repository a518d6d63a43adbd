/*
 * Translates a HITRAN reference's descriptive fields to and from an XML entry element. The static
 * Serialize writes one child element per field. An instance wraps an existing element: its
 * constructor looks up each child once, IsValidSerialization reports whether every required child
 * exists, and the getters parse the cached elements on demand. Numeric getters fall back to 0 when
 * the text cannot be parsed, so 0 stands for an unreadable value as well as for a zero value.
 * Check IsValidSerialization before using the getters, since most of them dereference their
 * element without a null check.
 */
using System;
using System.Linq;

using System.Xml.Linq;
using System.Globalization;

namespace RalleLin.Spectroscopy.HITRAN
{
    /// <summary>
    /// Serialization and Deserialization of the description part of the Database Entry for a HITRAN Reference
    /// 
    /// Mainly a translation between XML and HITRANReferenceSpectrum...
    /// </summary>
    internal sealed class ReferenceSerialization
    {
        /// <summary>
        /// The same names are used for writing and reading, so changing one alters the stored
        /// format and stops existing entries from being found.
        /// </summary>
        private const string XML_Name = "Name";
        private const string XML_File = "File";
        private const string XML_Source = "Source";

        private const string XML_MinWavenumber = "MinWavenumber";
        private const string XML_MaxWavenumber = "MaxWavenumber";
        private const string XML_MolecularWeight = "MolecularWeight";
        private const string XML_LineNum = "LineNum";
        private const string XML_MoleculeIndex = "MoleculeIndex";
        private const string XML_MoleculeInfo = "MoleculeInfo";

        private const NumberStyles NumberStyle = NumberStyles.Float;

        #region serialize to XML Element

        /// <summary>
        /// Convert the given reference spectrum to XML
        /// </summary>
        /// <param name="reference">the reference to create a database entry for.</param>
        /// <returns>XML Element</returns>
        public static XElement Serialize(HITRANReferenceSpectrum reference)
        {
            // The root element is named by ReferenceDatabase.XmlItemEntry, and the description
            // children are added below it.
            XElement result = new XElement(ReferenceDatabase.XmlItemEntry);

            result.Add(new XElement(XML_Name, reference.Name));
            result.Add(new XElement(XML_File, RalleLin.FileIO.FileSystem.GetFileName(reference.FileName)));
            result.Add(new XElement(XML_Source, reference.Source));

            // XElement turns numbers into text with culture-independent XML formatting, which the
            // invariant-culture parsing in the getters reads back.
            result.Add(new XElement(XML_MinWavenumber, reference.MinimumWavenumber));
            result.Add(new XElement(XML_MaxWavenumber, reference.MaximumWavenumber));
            result.Add(new XElement(XML_MolecularWeight, reference.MolecularWeight));
            result.Add(new XElement(XML_LineNum, reference.NumberOfLines));

            // A HITRAN molecule number above 0 is stored on its own; otherwise the full chemical
            // information is embedded. MoleculeIndex reads the number back from either form.
            if (reference.HITRANMoleculeNumber > 0)
            {
                result.Add(new XElement(XML_MoleculeIndex, reference.HITRANMoleculeNumber));
            }
            else
            {
                result.Add(new XElement(reference.ChemicalInformation.Serialization));
            }

            return result;
        }

        #endregion

        #region XML Handling

        // The XElements for the HITRAN reference, for easier handling and for easier extension
        // in the furure...
        private XElement nameElement;
        private XElement fileElement;
        private XElement sourceElement;

        private XElement minWnrElement;
        private XElement maxWnrElement;
        private XElement weightElement;
        private XElement lineNumElement;
        private XElement indexElement;
        private XElement moleculeInfoElement;

        public ReferenceSerialization(XElement description)
        {
            // Element returns the first child with that name, or null when there is none.
            nameElement = description.Element(XML_Name);
            fileElement = description.Element(XML_File);
            sourceElement = description.Element(XML_Source);

            minWnrElement = description.Element(XML_MinWavenumber);
            maxWnrElement = description.Element(XML_MaxWavenumber);
            weightElement = description.Element(XML_MolecularWeight);
            lineNumElement = description.Element(XML_LineNum);
            indexElement = description.Element(XML_MoleculeIndex);
            moleculeInfoElement = description.Element(XML_MoleculeInfo);
        }

        /// <summary>
        /// Determines wether it's possible to use __every__ element..
        /// Validates the input from xml element to see whether one of the required is missing or has the wrong type.
        /// </summary>
        public bool IsValidSerialization
        {
            get
            {
                // Only presence is checked. MoleculeIndex and MoleculeInfo are optional, and an
                // element whose text cannot be parsed still passes and later reads as 0.
                if (nameElement == null || fileElement == null || sourceElement == null
                    || minWnrElement == null || maxWnrElement == null || weightElement == null
                    || lineNumElement == null )
                {
                    return false;
                }

                return true;
            }
        }

        #region Forward XML readings

        /// <summary>
        /// The invariant culture fixes '.' as the decimal separator whatever the user's locale is.
        /// </summary>
        private static NumberFormatInfo NumberFormat { get { return CultureInfo.InvariantCulture.NumberFormat; } }

        /// <summary>
        /// Tries different ways to access the Molecule Index in case of a HITRAN reference.
        /// </summary>
        public UInt32 MoleculeIndex
        {
            get
            {
                // The branches are exclusive, so an index element whose text does not parse
                // returns 0 without trying MoleculeInfo. Any exception while building MoleculeInfo
                // also yields 0.
                UInt32 result = 0; ;
                if (indexElement != null)
                {
                    if (UInt32.TryParse(indexElement.Value, NumberStyle, NumberFormat, out result))
                    {
                        return result;
                    }
                }
                else if (moleculeInfoElement != null)
                {
                    try
                    {
                        MoleculeInfo molecule = new MoleculeInfo(moleculeInfoElement);
                        return molecule.HITRANIndex;
                    }
                    catch (Exception)
                    {
                        return 0;
                    }
                }

                return 0;
            }
        }

        public double MolecularWeight
        {
            get
            {
                double result = 0;
                // Assumes IsValidSerialization is true, because weightElement is used without a
                // null check; text such as "abc" gives 0.
                if (Double.TryParse(weightElement.Value, NumberStyle, NumberFormat, out result))
                {
                    return result;
                }

                return 0;
            }
        }

        public string Name
        {
            get
            {
                // The raw element text is returned unchanged, so an empty element gives an empty
                // name.
                return nameElement.Value;
            }
        }

        public string FileName
        {
            get
            {
                return fileElement.Value;
            }
        }

        public string Source
        {
            get
            {
                return sourceElement.Value;
            }
        }

        public double MinimumWavenumber
        {
            get
            {
                double result = 0; ;
                // Float style with the invariant culture reads " 1.5E3 " as 1500 but rejects a
                // comma decimal such as "1,5", which returns 0.
                if (Double.TryParse(minWnrElement.Value, NumberStyle, NumberFormat, out result))
                {
                    return result;
                }

                return 0;
            }
        }

        public double MaximumWavenumber
        {
            get
            {
                double result = 0;
                if (Double.TryParse(maxWnrElement.Value, NumberStyle, NumberFormat, out result))
                {
                    return result;
                }

                return 0;
            }
        }

        public uint NumberOfLines
        {
            get
            {
                uint result = 0;
                // A count with a zero fraction such as "12.0" parses as 12, while "12.5" or "-3"
                // fails and returns 0.
                if (UInt32.TryParse(lineNumElement.Value, NumberStyle, NumberFormat, out result))
                {
                    return result;
                }

                return 0;
            }
        }

        #endregion
        #endregion
    }
}
