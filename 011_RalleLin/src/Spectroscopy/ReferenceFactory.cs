using System;
using System.Xml.Linq;

using RalleLin.FileIO;

namespace RalleLin.Spectroscopy
{
    // THIS CLASS IS FOR CREATING THE REFERENCE SPECTRA BECAUSE EVERY REFERENCE SPECTRUM NEEDS A DIRECTORY
    // THE REFERENCE SPECTRUM NEEDS A DIRECTORY BECAUSE THE HITRAN SPECTRUM STORE THEIR RAW UNLOADED DATA IN SEVERAL FILES
    public class ReferenceFactory
	{
		private HITRANMetadata hitranAdditionalData;

		// this class provides the function for creating new reference spectra
		public ReferenceFactory()
		{
			hitranAdditionalData = new HITRANMetadata();
		}

		// this function first creates the correct reference object then it loads the data from xm@
		public virtual IReference CreateReference(XElement referenceDescription, string directory)
		{
			if (referenceDescription == null)
			{
				throw new ArgumentNullException("referenceDescription", "Attempted to create a reference from a null XML description.");
			}

			XElement typeElement = referenceDescription.Element("Type");

			if (typeElement == null)
			{
				// A description without a Type element is taken as a HITRAN line-data spectrum,
				// which needs the directory and the shared metadata.
				return HITRANReferenceSpectrum.CreateFromDescription(referenceDescription, new FileSystem(), directory, hitranAdditionalData);
			}

			IReference reference = CreateReference(typeElement.Value);
		    try
		    {
                if (reference == null)
                {
                    return null;
                }

				// The MetaDescription setter throws ArgumentException on missing or unparsable
				// required fields, and that turns into a null result here.
				reference.MetaDescription = referenceDescription;
				return reference;
		    }
            catch (ArgumentException)
		    {
		        return null;
		    }
		}

		
        /// <summary>
        /// Older stored type names are rewritten to current ones before matching. For example
        /// "FTSSpectroscopy.Reference_Absorbance" becomes
        /// "RalleLin.Spectroscopy.AbsorbanceReference". Unknown names give null.
        /// </summary>
        private static IReference CreateReference(string typeStr)
		{
			if (String.IsNullOrEmpty(typeStr))
			{
				return null;
			}

			// Order matters here, because "FTSSpectroscopy" has to be replaced before the shorter
			// prefix could change it.
			typeStr = typeStr.Replace("FTSCommon", "RalleLin");
			typeStr = typeStr.Replace("FTSSpectroscopy", "RalleLin.Spectroscopy");
			typeStr = typeStr.Replace("Reference_Absorbance", "AbsorbanceReference");
			typeStr = typeStr.Replace("Reference_Transmittance", "TransmittanceReference");
			typeStr = typeStr.Replace("Reference_CrossSection", "CrossSection");
			typeStr = typeStr.Replace("Reference_General", "GeneralReference");

			if (typeStr.Equals(typeof(AbsorbanceReference).ToString()))
			{
				return new AbsorbanceReference();
			}
			
			if (typeStr.Equals(typeof(TransmittanceReference).ToString()))
			{
				return new TransmittanceReference();
			}

			if (typeStr.Equals(typeof(CrossSection).ToString()))
			{
				return new CrossSection();
			}

			if (typeStr.Equals(typeof(GeneralReference).ToString()))
			{
				return new GeneralReference();
			}

			return null;
		}
	}
}
