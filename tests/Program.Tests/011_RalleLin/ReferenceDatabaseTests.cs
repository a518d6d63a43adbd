/*
 * Checks that a reference built by ReferenceFactory from a stored XML item still has MoleculeIndex
 * 5 in its MetaDescription, using an empty line file in a throwaway temporary directory.
 */
using System.IO;
using System.Xml.Linq;
using RalleLin.Spectroscopy;
using Xunit;

namespace Program.Tests.RalleLinTests
{
    [Collection("RalleLin")]
    public class ReferenceDatabaseTests
    {
        /// <summary>
        /// A stored HITRAN reference of carbon monoxide is read back and stored again before its
        /// lines are loaded; it stays tied to its molecule.
        /// </summary>
        [Fact]
        public void HitranReferenceKeepsItsMoleculeWhenStoredAgainBeforeLoading()
        {
            // The trailing separator is needed because the file name is appended to this string
            // directly and the same string is passed to the factory as its directory.
            string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(directory);
            try
            {
                // The File element names this empty file, so the referenced file exists in the
                // directory the factory gets even though it has no lines.
                File.WriteAllText(directory + "co.par", string.Empty);
                var stored = new XElement("Item",
                    new XElement("Name", "Carbon monoxide"),
                    new XElement("File", "co.par"),
                    new XElement("Source", "HITRAN"),
                    new XElement("MinWavenumber", 3),
                    new XElement("MaxWavenumber", 8465),
                    new XElement("MolecularWeight", 28.01),
                    new XElement("LineNum", 1000),
                    new XElement("MoleculeIndex", 5));

                IReference reference = new ReferenceFactory().CreateReference(stored, directory);

                // The null-conditional makes a missing MoleculeIndex compare as null and fail the
                // assertion instead of throwing.
                Assert.Equal("5", reference.MetaDescription.Element("MoleculeIndex")?.Value);
            }
            finally
            {
                // Deleting recursively in finally removes the directory and its file even when the
                // assertion fails.
                Directory.Delete(directory, true);
            }
        }
    }
}
