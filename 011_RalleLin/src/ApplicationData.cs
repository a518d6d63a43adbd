using System;
using System.IO;

namespace RalleLin
{
	/// <summary>
	///	Provides access to the OSA or Thorlabs directory for the user in local application data.
	/// </summary>
	public static class ApplicationData
	{
		/// <summary>
		///		Gets the folder name under application data
		/// </summary>
		/// <returns></returns>
		public static String GetApplicationDataFolder()
		{
            // Path ends with a backslash, so callers can append a file name directly.
            var AppDataPath = String.Format(@"{0}\Thorlabs\OSA\", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)); ;

            if (!Directory.Exists(AppDataPath))
			{
				// Parent folder is created first, then the application folder inside it.
				String thorlabsDirectory = String.Format(@"{0}\Thorlabs\", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
				if (!Directory.Exists(thorlabsDirectory))
				{
					// create it.
					Directory.CreateDirectory(thorlabsDirectory);
				}

				// now create the application specific one.
				Directory.CreateDirectory(AppDataPath);
			}
			return AppDataPath;
		}
	}
}
