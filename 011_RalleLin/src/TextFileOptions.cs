using System;
using Root = RalleLin.FileIO.FileSystem;

namespace RalleLin
{
  /// <summary>
  ///   Helper struct to include all necessary settings for reading / writing to text files
  /// </summary>
  public struct TextFileOptions : IEquatable<TextFileOptions>
  {
    private string columnSeparator;
    private string newLineSeparator;

    /// <summary>
    ///   Constructor where the user can specify the special character for cloumn seperator and newline 
    /// </summary>
    /// <param name="colSeparator"></param>
    /// <param name="newLine"></param>
    public TextFileOptions(string colSeparator, string newLine)
    {
      columnSeparator = colSeparator;
      newLineSeparator = newLine;
    }

    /// <summary>
    ///   Constructor to initialize the TextFileOptions to their default values. Specifically default
    ///   assignes: separator = ';' and newline = the windows' default \r\n
    /// </summary>
    /// <returns></returns>
    public static TextFileOptions Default()
    {
      // Default is ';' columns with Windows line endings.
      return new TextFileOptions(";", Root.NewLineWindows);
    }

    /// <summary>
    ///   Column separator character in text files, i.e. ; or ,
    /// </summary>
    public string ColumnSeparator
    {
      get { return columnSeparator; }
      set { columnSeparator = value; }
    }

    /// <summary>
    ///   Separator character for a new line
    /// </summary>
    public string NewLine
    {
      get { return newLineSeparator; }
      set { newLineSeparator = value; }
    }

    /// <summary>
    ///   Verifies that the text file options are valid. Else, an exception is thrown.
    /// </summary>
    public void Verify()
    {
      if (columnSeparator == null)
        throw new InvalidOperationException("Null is not a valid column separator character.");
      // The column separator must be exactly one character.
      if (columnSeparator.Length != 1)
        throw new InvalidOperationException(String.Format("{0:S} is not a valid column separator character", columnSeparator));
      if (newLineSeparator == null)
        throw new InvalidOperationException("Null is not a valid new line character.");
      // Newline must be one or two characters, e.g. "\n" or "\r\n".
      if (newLineSeparator.Length < 1 || newLineSeparator.Length > 2)
        throw new InvalidOperationException(String.Format("{0:S} is not a valid new line character", newLineSeparator));
    }
    
       /// <summary>
    /// Comparing TexFileOptions to other TextFileOptions 
    /// </summary>
    /// <param name="obj"></param>
    /// <returns> <c>true</c> if columns and newLineSeparators are equal, <c>false</c> otherwise</returns>
    public override bool Equals(object obj)
    {
        if (obj == null || !(obj is TextFileOptions))
        {
            return false;
        }
        TextFileOptions compTextFileOpt = (TextFileOptions)obj;
        return Equals(compTextFileOpt);
    }


    /// <summary>
    /// Really compare TexFileOptions to other TextFileOptions
    /// </summary>
    /// <param name="other"></param>
    /// <returns> <c>true</c> if columns and newLineSeparators are equal, <c>false</c> otherwise</returns>
    public bool Equals(TextFileOptions other)
    {
      // Throws NullReferenceException if this instance's separators are null, e.g. on a
      // default-constructed struct.
      return this.columnSeparator.Equals(other.columnSeparator) && this.newLineSeparator.Equals(other.newLineSeparator);
    }

    public static bool operator == (TextFileOptions left, TextFileOptions right)
    {
        return left.Equals(right);
    }

    public static bool operator != (TextFileOptions left, TextFileOptions right)
    {
        return !left.Equals(right);
    }

    public override int GetHashCode()
    {
        // Computed as 437·hash(col) + hash(newline); unchecked overflow just wraps around.
        return 19 * columnSeparator.GetHashCode() * 23 +  newLineSeparator.GetHashCode();
    }
  }
}
