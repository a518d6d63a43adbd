  using System;
  
  namespace FTSUserInterface.Network
  {
      /// <summary>
      /// Utility class for doing various operations on software-version-strings. It can compare an existing
      /// version against another version (assuming both versions are valid). Where the purpose
      /// is to determine which version is newer/newest. It can also parse version numbers and expose the
      /// actual numbers found within a string (assuming no garbling of characters etc has occurred).
      /// </summary>
      internal static class SoftwareVersionManagement
      {
          /// <summary>
          /// Returns true if version-string 1 is considered to represent a newer version of
          /// the software than version-string-2. This method compares every number of the
          /// versions and see if the resulting numbers for version 1 is higher than 
          /// for version 2.
          /// </summary>
          /// <param name="version1">The version-string of the version to test.</param>
          /// <param name="version2">The version-string of the version that the first version should be compared against.</param>
          /// <returns>True if version 1 is higher than version 2.</returns>
          public static bool IsHigherVersion(string version1, string version2)
          {
              // Unparseable versions become empty arrays. Any non-empty version is then higher
              // than them, and two empty ones compare as not higher.
              int[] vers1 = GetVersionNumbers(version1);
              int[] vers2 = GetVersionNumbers(version2);
              // Only the common prefix is compared, then the longer version wins. For example,
              // "1.2.1" beats "1.2", "1.2.0" also beats "1.2", and equal versions return false.
              int minLen = Math.Min(vers1.Length, vers2.Length);
              for (int i = 0; i < minLen; i++)
              {
                  if (vers1[i] > vers2[i])
                  {
                      return true;
                  }
                  else if (vers1[i] < vers2[i])
                  {
                      return false;
                  }
              }
              return vers1.Length > vers2.Length;
          }
  
          /// <summary>
          /// Return all version numbers found within the provided version-string. Version strings must be
          /// on the format x.y.z where x,y and z are all numbers. Versions not following this pattern will
          /// return an empty array.
          /// </summary>
          /// <param name="str">The string containing the version-string.</param>
          /// <returns>A set of integers representing each level of versions correctly parsed from the string.</returns>
          public static int[] GetVersionNumbers(string str)
          {
              if(string.IsNullOrWhiteSpace(str))
              {
                  return new int[0];
              }
              try
              {
                  // Commas count as dots, so "1,2,3" gives [1, 2, 3]. A non-numeric or empty part
                  // such as "1..2" or "1.2b" gives an empty array. A part too large for int throws
                  // OverflowException, which is not caught here.
                  string[] pieces = str.Replace(',', '.').Split('.');
                  int[] versionNumbers = new int[pieces.Length];
                  for (int i = 0; i < pieces.Length; i++)
                  {
                      versionNumbers[i] = int.Parse(pieces[i]);
                  }
                  return versionNumbers;
              }
              catch(FormatException)
              {
                  return new int[0];
              }
          }
      }
  }
