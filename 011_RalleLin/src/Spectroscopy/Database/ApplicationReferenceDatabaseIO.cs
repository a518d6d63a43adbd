using System;
using System.Linq;
using System.IO;

namespace RalleLin.Spectroscopy.Database
{
    /// <summary>
    /// Class that handles the IO for reference spectra in the HITRAN directory
    /// below the base directory of the application
    /// </summary>
    public class ApplicationReferenceDatabaseIO : IReferenceDatabaseIO
    {
        /// <summary>
        /// Initializes a new instance of the ApplicationReferenceDatabaseIO
        /// </summary>
		public ApplicationReferenceDatabaseIO()
		{
		}
		
		/// <returns>true only if fileName exists in reference directory</returns>
		public virtual bool FileExists(string fileName)
		{
            // Null or empty names never count as present.
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            // A name that already contains the reference directory is treated as a full path and
            // not prefixed again.
            if (fileName.Contains(ReferenceDirectory))
            {
                return File.Exists(fileName);
            }
            
			return File.Exists(ReferenceDirectory + fileName);
		}
		
		public virtual bool ReferenceDirectoryExists()
		{
		return Directory.Exists(ReferenceDirectory);

		}
		
		public virtual string ReferenceDirectory
		{
			get
			{
		// Relies on BaseDirectory ending with a separator, so the result is the HITRAN folder with
		// a trailing backslash.
		return AppDomain.CurrentDomain.BaseDirectory + @"HITRAN\";
			
			}
		}
		
		/// <returns>the database metadata file</returns>
		public virtual string FileNameOfDatabaseMetadataFile
		{
			get
			{
            return "HITRAN.xml";
			}
		}
	}
}
