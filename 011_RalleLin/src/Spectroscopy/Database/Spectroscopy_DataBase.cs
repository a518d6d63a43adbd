#region namespaces directives

using System;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text;
using RalleLin.FileIO;

#endregion

namespace RalleLin.Spectroscopy.Database
{
  /// <summary>
  /// This class is responsible of populating a reference database with references.
  /// </summary>
  public class ReferenceDatabaseLoader
  {


    ReferenceFactory _factory;

    IReferenceDatabaseIO _referenceIO;
    ReferenceDatabase _destination;
    /// <summary>
    /// Constructs a loader with a database reader.
    /// </summary>
    /// <param name="databaseReader">Bearer of Reference data</param>
    public ReferenceDatabaseLoader(IReferenceDatabaseIO databaseReader)
    {
      _referenceIO = databaseReader;
      _factory = new ReferenceFactory();
    }

    /// <summary>
    /// Sets the factory to use when creating reference objects.
    /// The default is to use a base ReferenceFactory.
    /// </summary>
    /// <param name="factory">The factory to construct references with.</param>
    public void SetFactory(ReferenceFactory factory)
    {
      _factory = factory;
    }

	/// <summary>
    /// Loads a database with references.
    /// </summary>
    /// <param name="database">The data base to fill with references.</param>
    /// <param name="userAdded">Indicates whether the loaded references are user added.</param>
    public void Load(ReferenceDatabase database, bool userAdded)
    {
      if (database == null)
        throw new ArgumentNullException("database", "The reference database to load must not be null.");

      string fileName = _referenceIO.ReferenceDirectory + _referenceIO.FileNameOfDatabaseMetadataFile;
      // The metadata file is opened for exclusive access, so opening it fails while another handle
      // is open on it.
      using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
      {
        Load(database, fs, userAdded);
      }
    }

    /// <summary>
    /// Loads a database with references.
    /// </summary>
    /// <param name="database">The data base to fill with references.</param>
    /// <param name="ioStream">The IO stream to read the meta data from.</param>
    /// <param name="userAdded">Indicates whether the loaded references are user added.</param>
    public void Load(ReferenceDatabase database, Stream ioStream, bool userAdded)
    {
      if (database == null)
        throw new ArgumentNullException("database", "The reference database to load must not be null.");

      _destination = database;
      
      // If the reference directory is missing, nothing is loaded and the database is left as it
      // was.
      if(!_referenceIO.ReferenceDirectoryExists())
        return;
      
      try
      {
        using (XmlReader reader = CreateXMLReader(ioStream))
        {
          XElement metaData = XElement.Load(reader);

          // Any exception, including one from a single bad entry, ends the load. References
          // inserted before the failure stay in the database.
          foreach (XElement item in metaData.Elements(ReferenceDatabase.XmlItemEntry))
          {
            // An entry is loaded when the file named in its FileName tag, or else in its File tag,
            // exists. Entries whose file is missing are skipped without notice.
            if (ItemContainsFileNameInTag(item, "FileName"))
              CreateAndInsertReference(item, userAdded);
            else if (ItemContainsFileNameInTag(item, "File"))
              CreateAndInsertReference(item, userAdded);
          }
        }
      }
      catch (Exception)
      {
        //Unable to read meta xml metadata. This is either due to that the file is corrupt.
        //or that we are trying to load a version 3.30 xml file. The latter is expected to happen.
      }
    }

    private XmlReader CreateXMLReader(Stream ioStream)
    {
      // CloseInput means the reader disposes the stream as well.
      return XmlReader.Create(ioStream, new XmlReaderSettings() { CloseInput = true });
    }

    private bool ItemContainsFileNameInTag(XElement item, string tag)
    {
      XElement tagElement = item.Element(tag);

      return (tagElement != null) && _referenceIO.FileExists(tagElement.Value);
    }
    private void CreateAndInsertReference(XElement item, bool userAdded)
    {
      // The factory may return null for an entry, which is then skipped.
      IReference reference = _factory.CreateReference(item, _referenceIO.ReferenceDirectory);
      if (reference != null)
      {
        reference.IsUserAdded = userAdded;
        XAttribute categoryAttribute = item.Attribute("Category");
        // An entry whose category is missing or fails DatabasePath.IsValid is inserted without a
        // category.
        if ((categoryAttribute != null) && DatabasePath.IsValid(categoryAttribute.Value))
        {
          //The reference belongs to a category
          _destination.InsertReference(reference, categoryAttribute.Value);
        }
        else
        {
          //The reference has no category
          _destination.InsertReference(reference);
        }
      }
    }
  }
}								 

namespace RalleLin.Spectroscopy.Database
{
  #region namespace directives

  using System;
  using System.IO;

  #endregion

  public class UserReferenceDatabaseIO : IReferenceDatabaseIO
  {
    /// <summary>
    /// Default constructor
    /// </summary>
    public UserReferenceDatabaseIO()
    {
    }
    /// <summary>
    /// Check if a file with the name given exists in the reference directory.
    /// </summary>
    /// <param name="fileName">The name of the file to exist.</param>
    /// <returns>true if it exists, otherwise false.</returns>
    public virtual bool FileExists(string fileName)
    {
      if (String.IsNullOrEmpty(fileName))
        return false;
      // A name that already contains the reference directory is treated as a full path. Any other
      // name is taken as relative to that directory.
      if (fileName.Contains(this.ReferenceDirectory))
        return File.Exists(fileName);
      return File.Exists(this.ReferenceDirectory + fileName);
    }

    public virtual bool ReferenceDirectoryExists()
    {
      return Directory.Exists(this.ReferenceDirectory);
    }

    public virtual void CreateReferenceDirectory()
    {
      if (!Directory.Exists(this.ReferenceDirectory))
      {
        Directory.CreateDirectory(ReferenceDirectory);
      }
    }

    /// <summary>
    /// Gets the directory to write the custom reference database to.
    /// Method considers platform and environment when determining the path.
    /// </summary>
    public virtual string ReferenceDirectory
    {
      // The path ends with a backslash, so file names are joined to it by plain concatenation.
      get { return ApplicationData.GetApplicationDataFolder() + @"ReferenceDatabase\"; }
    }

    /// <summary>
    /// Gets the filename for the file where the meta data for the references are stored.
    /// </summary>
    public virtual string FileNameOfDatabaseMetadataFile
    {
      get { return "UserReferences.xml"; }
    }
  }
}

namespace RalleLin.Spectroscopy.Database
{
  #region namespace directives

  using System.IO;
  using System;
  using System.Xml;
  using System.Xml.Linq;
  using System.Text;

  #endregion

  public class UserReferenceDatabaseWriter
  {
    /// <summary>
    /// Class that keeps track of where the user reference database is placed.
    /// </summary>
    UserReferenceDatabaseIO userRefIO;

    /// <summary>
    /// Constructs a UserReferenceDatabaseWriter
    /// </summary>
    public UserReferenceDatabaseWriter() 
    {
      userRefIO = new UserReferenceDatabaseIO();
    }
    /// <summary>
    /// Sets which UserReferenceDatabaseIO the writer uses to determine where to write.
    /// </summary>
    /// <param name="databaseReader">The destination of writing.</param>
    public void SetDatabaseIO(UserReferenceDatabaseIO databaseReader)
    {     
      userRefIO = databaseReader;
    }

    /// <summary>
    /// Writes the user reference that the writer is set to write to disk. 
    /// If the reference directory does not exist it is created.
    /// </summary>
    /// <param name="database">The database to write to disk</param>
    public void Write(IReferenceDatabase database)
    {
      String fileName = userRefIO.ReferenceDirectory + userRefIO.FileNameOfDatabaseMetadataFile;
      if (!Directory.Exists(userRefIO.ReferenceDirectory))
      {
        Directory.CreateDirectory(userRefIO.ReferenceDirectory);
        // If the directory still does not exist after creation, the write is abandoned without an
        // error.
        if (!Directory.Exists(userRefIO.ReferenceDirectory))
            return;
      }
      byte[] metaData;
      using (MemoryStream buffer = new MemoryStream())
      {
        Write(database, buffer);
        metaData = buffer.ToArray();
      }
      using (FileStream metaStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
      {
        metaStream.Write(metaData, 0, metaData.Length);
      }
    }
    private void Write(IReferenceDatabase database, Stream ioStream)
    {
      // Spectra are saved first because saving sets each reference's FileName, and the metadata
      // written next includes those names.
      SaveUnsavedReferences(database);
      SaveDatabaseMetaData(database, ioStream);
    }

    #region Settings
    /// <summary>
    /// Creates an xml writer for writing the reference database meta data.
    /// </summary>
    /// <param name="ioStream">The destination of the xml.</param>
    /// <returns>A XMLWriter to write to the stream.</returns>
    private XmlWriter CreateXMLWriter(Stream ioStream)
    {
      XmlWriterSettings settings = new XmlWriterSettings();

      settings.Indent = true;
      settings.Encoding = Encoding.UTF8;
      // CloseOutput means disposing the writer also closes the stream it writes to.
      settings.CloseOutput = true;
      return XmlWriter.Create(ioStream, settings);
    }
    #endregion
    #region Save to file
    private void MakeSureReferenceDirectoryExists()
    {
      if (!Directory.Exists(userRefIO.ReferenceDirectory))
          Directory.CreateDirectory(userRefIO.ReferenceDirectory);
    }

    private void SaveUnsavedReferences(IReferenceDatabase database)
    {
      SpectrumFileFormat fileFormat = SpectrumFileFormat.ThorlabsSPF2;
      MakeSureReferenceDirectoryExists();
      foreach (IReference reference in database)
      {
        // A user-added reference counts as saved only when its file name lies inside the reference
        // directory and the file exists. Anything else is written again under a new name.
        if (reference.IsUserAdded && !IsSaved(reference))
        {
          RalleLin.Data.SpectrumBase spectrum = reference as RalleLin.Data.SpectrumBase;
          // References that are not spectra, or that are empty, are left without a file.
          if (spectrum != null && spectrum.Length > 0)
          {
            String fileName = GetRandomFileNameForReference(fileFormat);
            spectrum.Save(fileName, fileFormat);
            reference.FileName = fileName;
          }
        }
      }
    }


    private void SaveDatabaseMetaData(IReferenceDatabase database, Stream ioStream)
    {
      XElement metaData = database.DatabaseMetadata;
      using (XmlWriter writer = CreateXMLWriter(ioStream))
        metaData.WriteTo(writer);
    }


    private bool IsSaved(IReference reference)
    {
      // Names shorter than 3 characters are treated as unset.
      if (reference.FileName == null || reference.FileName.Length < 3)
        return false;

      string refDir = userRefIO.ReferenceDirectory;

      return (reference.FileName.Contains(refDir) && File.Exists(reference.FileName));
    }

    private string GetRandomFileNameForReference(SpectrumFileFormat fileFormat)
    {
      string fileName = null;
      // New random names are drawn until one is not already in use on disk.
      do
      {
        fileName = RalleLin.FileIO.FileSystem.FormatFileName(userRefIO.ReferenceDirectory + Path.GetRandomFileName(), fileFormat);
      } while (File.Exists(fileName));
      return fileName;
    }
    #endregion
  }
}								 

namespace RalleLin.Spectroscopy.Database
{
  #region namespaces

  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;

  #endregion

  /// <summary>
  /// This is an enumerator of an reference category. The RefrenceDatabaseCategory will return this.
  /// </summary>
  internal sealed class ReferenceEnumerator : IEnumerator
  {
    /// <summary> 
    /// The List IEnumerator 
    /// </summary>
    IEnumerator<IReference> m_references;

    List<IReference> m_list;

    /// <summary>
    /// This is an enumerator of an reference category. The RefrenceDatabaseCategory will return this.
    /// </summary>
    /// <param name="category">Then category that the returned enumerator will enumerate.</param>
    public ReferenceEnumerator(ReferenceDatabaseCategory category)
    {
      m_list = new List<IReference>();
      // The references are collected once, depth-first, when the enumerator is created. Later
      // changes to the category are not seen by it.
      ListAllReferences(category, ref m_list);
      m_references = m_list.GetEnumerator();
    }

    /// <summary>
    /// Help function to recursively find all references that are in subcategories in the given category.
    /// </summary>
    /// <param name="category">The category to find references in.</param>
    /// <param name="referenceList">The returned reference list.</param>
    private void ListAllReferences(ReferenceDatabaseCategory category, ref List<IReference> referenceList)
    {
          foreach (IReferenceDatabaseItem item in category.ListAll())
          {
            if (item.IsCategory)
            {
              ListAllReferences(item as ReferenceDatabaseCategory, ref referenceList);
            }
            else
            {
              // An item that is not a category is assumed to be a ReferenceDatabaseEntry.
              referenceList.Add((item as ReferenceDatabaseEntry).Reference);
            }
          }
    }

    #region IEnumerator Members

    /// <summary>
    /// Gets the current element pointed at by the enumerator.
    /// </summary>
    public object Current
    {
      get { return m_references.Current; }
    }

    /// <summary>
    /// Moves the enumerator to the next item in the list.
    /// </summary>
    /// <returns> returns false if there is no next item.</returns>
    public bool MoveNext()
    {
      return m_references.MoveNext();
    }

    /// <summary>
    /// Places the enumerator in its initial position.
    /// </summary>
    public void Reset()
    {
	  m_references.Reset();
    }
	  #endregion
  }
}

namespace RalleLin.Spectroscopy.Baseline
{
  #region namespaces

  using System;
  using System.Collections.Generic;
  using DortaTo;
  using RalleLin.FileIO;
  using RalleLin.MathFunctions;
  using RalleLin.Data;

  #endregion

  /// <summary>
  /// Concrete Baseline Correction class. Utilize by Base Correction data when pressing a button to retrieve a subtractable object.
  /// </summary>
  public class BaselineCorrectionUsingPolynomial : IBaselineCorrection
  {
    public BaselineCorrectionUsingPolynomial()
    {     
    }
    public override string ToString()
    {
        return "Polynomial";
    }

    public virtual string Explanation()
    {
        return "Here is a polynomial of the selected order fitted through the input Trace";
    }

    /// <summary>
    /// Gets or sets the polynomial order.
    /// </summary>
    public uint PolynomialOrder { get; set; }

    /// <summary>
    /// Calculate the baseline trace for a given input measurement.
    /// </summary>
    /// <param name="input"> The inputTrace to calculate the baseline from. </param>
    /// <returns>The polynomial that approximates the baseline of the input</returns>
    public virtual ITraceData CalculateBaseline(RalleLin.Data.TraceDataWithArray input)
    {
      if (input == null)
        throw new ArgumentNullException("input", "The trace to calculate the baseline of must not be null.");

            SpectrumBase spectrum = input.GetDisplayedSpectrum() as SpectrumBase;
            // The fit always covers the full X range of the displayed spectrum.
            XAxisRange fitInterval = new XAxisRange(spectrum.XMin, spectrum.XMax, spectrum.xAxisUnit);

      FunctionFit fitter = new FunctionFit();
      // A PolynomialOrder above int.MaxValue would wrap when cast to int.
      ModelFunction_Polynomial function = new ModelFunction_Polynomial((int)PolynomialOrder);

      fitter.SetModelFunction(function);

            return new TraceDataFunction(fitter.DoFit(spectrum, fitInterval).Result.GenerateFunction());
    }
  }
}

namespace RalleLin.Spectroscopy.Baseline
{
  #region namespaces

  using RalleLin.Data;

  #endregion

  /// <summary> 
  /// <para>Baseline calculation abstract base class that uses a polynomial on some limiting data points. </para>
  /// </summary>
  /// <remarks>
  /// Internally this class uses the fact that eventual subclasses tell if the source data is below or above the calculated baseline polynomial.
  /// <remarks/>
  public abstract class BaselineCorrectionUsingPolynomialWithLimit : BaselineCorrectionUsingPolynomial
  {
    /// <summary>
    /// The minimum number of points in the trace data where IsBetterValue is true.
    /// This is used to decide when to stop the iterative algorithm.
    /// </summary>
    uint MinRemainingPoints;

    /// <summary>
    /// If the input value is better (according to each of this method sub classes rule) than the model value.
    /// </summary>
    /// <param name="baselineValue">The baseline point.</param>
    /// <param name="inputValue">The input point.</param>
    /// <returns>If the input value is better than the model value.</returns>
    protected abstract bool IsBetterValue(double baselineValue, double inputValue);

    /// <summary>
    /// Set a limit to the minimum number of points that is used when calculating the baseline.
    /// </summary>
    /// <param name="value">The minimum number of points used when calculating the baseline. </param>
    protected void SetMinimumNumberOfPoints(uint value)
    {
      MinRemainingPoints = value;
    }

    /// <summary>
    /// Calculate the baseline trace for a given input measurement.
    /// </summary>
    /// <param name="input"> The inputTrace to calculate the baseline from. </param>
    /// <returns>The calculated baseline.</returns>
    public override ITraceData CalculateBaseline(RalleLin.Data.TraceDataWithArray input)
    {
      if (input == null)
        throw new System.ArgumentNullException("input", "The trace to calculate the baseline of must not be null.");

      //First estimate the baseline model
      ITraceData baselineModel = base.CalculateBaseline(input);
      SpectrumBase inputSpectrum = input.GetDisplayedSpectrum() as SpectrumBase;

      //Initialize a temporal work trace
      TraceData_Spectrum workTrace = new TraceData_Spectrum(inputSpectrum.Length, true);
      SpectrumBase workSpectrum = workTrace.GetSpectrum() as SpectrumBase;
      workSpectrum.xValueFormat = ValueFormat.Array;
 
      uint numberOfPointsInSpectrum = inputSpectrum.Length;

      //Iterate until suitable estimate of baseline has been retrieved
      while (true)
      {
        //Find all points that are better than the baseline and copy them to the work trace
        workSpectrum.Length = 0;
        // Each pass rebuilds the work spectrum from the full input, not from the previous work
        // set, so a point dropped earlier can come back if the new model passes it.
        for (int i = 0; i < inputSpectrum.Length; ++i)
        {
          double xi = inputSpectrum.GetXAtIndex(i);
          double baselineValue = baselineModel.GetValueAtX(xi);
          double inputValue = inputSpectrum.GetValueAtX(xi);
          // The subclass decides which side of the model counts as better. Below keeps points
          // under the model, Above keeps points over it.
          if (IsBetterValue(baselineValue, inputValue))
          {
            //The input point is better, copy it to the work trace
            int newIndex = (int)workSpectrum.Length;
            workSpectrum.Length++;
            workSpectrum.X[newIndex] = (float)xi;
            workSpectrum.Value[newIndex] = (float)inputSpectrum.GetValueAtX(xi);
          }
        }

        //Check if the workTrace can be retrieved, if not we need more input points as limits
        if (workSpectrum.Length < MinRemainingPoints)
          break;
        //Check if the number of points haven't not decreased during the iteration, if it hasn't decreased we have reached the input data and are done here
        if (workSpectrum.Length >= numberOfPointsInSpectrum)
          break;
        //We store the number of points in order to know when to stop
        numberOfPointsInSpectrum = workSpectrum.Length;

        //The new input to the baseline calculation is the workspace, generate x-axis unit and XMin XMax data for it
        workSpectrum.xAxisUnit = inputSpectrum.xAxisUnit;
        // The work spectrum now holds only the points kept in this pass, in input order, so its
        // first and last X give the range for the next fit.
        workSpectrum.XMin = workSpectrum.GetXAtIndex(0);
        workSpectrum.XMax = workSpectrum.GetXAtIndex(workSpectrum.Length - 1);

        //Recalculate the model
        baselineModel = base.CalculateBaseline(workTrace);
      }

      // Later fits cover only the range of the kept points, so the function's range is widened
      // back to the full input range for display. A model that is not a TraceDataFunction is
      // returned with the range it already has.
      TraceDataFunction modelFunction = baselineModel as TraceDataFunction;
      if (modelFunction != null)
      {
        // Support setting the min and max property for the function since we want to display
        // the original full range baseline.
        modelFunction.SetXMin(inputSpectrum.XMin);
        modelFunction.SetXMax(inputSpectrum.XMax);
      }

      return baselineModel;
    }
  }
}

namespace RalleLin.Spectroscopy.Baseline
{
  #region namespace
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using RalleLin.Data;
  #endregion

  public class BaselineCorrectionUsingPolynomialBelow : BaselineCorrectionUsingPolynomialWithLimit
  {
    public BaselineCorrectionUsingPolynomialBelow()
      : base()
    {
      // The iterative fit stops once fewer than 10 points remain below the model.
      SetMinimumNumberOfPoints(10);
    }

    public override string Explanation()
    {
        return "Here is a polynomial of the selected order fitted through to the input Trace so that at most (polynomialOrder + 1) data points are located below the polynomial.";
    }

    public override string ToString()
    {
        return "Polynomial Below";
    }

    protected override bool IsBetterValue(double baselineValue, double inputValue)
    {
      return (baselineValue > inputValue);
    }
  }
}

namespace RalleLin.Spectroscopy.Baseline
{
  #region namespaces
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using RalleLin.Data;
  #endregion

  public class BaselineCorrectionUsingPolynomialAbove : BaselineCorrectionUsingPolynomialWithLimit
  {
    public BaselineCorrectionUsingPolynomialAbove()
      : base()
    {
      // The iterative fit stops once fewer than 10 points remain above the model.
      SetMinimumNumberOfPoints(10);
    }

    public override string Explanation()
    {
        return "Here is a polynomial of the selected order fitted through to the input Trace so that at most (polynomialOrder + 1) data points are located above the polynomial.";
    }

    public override string ToString()
    {
        return "Polynomial Above";
    }

    protected override bool IsBetterValue(double baselineValue, double inputValue)
    {
      return (baselineValue < inputValue);
    }
  }
}

namespace RalleLin.Spectroscopy.Baseline
{
  #region namespaces

  using System;
  using System.Collections.Generic;
  using DortaTo;
  using RalleLin.Data;
  using RalleLin.MathFunctions;
  using RalleLin.FileIO;
  #endregion

  public class BaselineCorrectionUsingSpline : IBaselineCorrection
  {
    private TraceDataModifiableFunction spline;
    private int hashOfInputTrace;
    private uint numberOfPointsInSpline;
    private uint numberOfBaselinePoints;

    #region constructors
    /// <summary>
    /// Creates a BaseLineCorrectionUsingSpline object.    
    /// </summary>
    public BaselineCorrectionUsingSpline()
    {
      spline = null;
      numberOfBaselinePoints = 16;
    }
    #endregion

    public virtual ITraceData CalculateBaseline(RalleLin.Data.TraceDataWithArray input)
    {
      if (input == null)
        throw new ArgumentNullException("input", "The trace to calculate the baseline of must not be null.");
      
      // The spline is rebuilt only when there is none yet, when the input object's hash code
      // differs from the cached one, or when the point count changed since the last build.
      // Otherwise the same instance is returned, so points the user has dragged on it are kept.
      if (spline == null || hashOfInputTrace != input.GetHashCode() || numberOfBaselinePoints != numberOfPointsInSpline)
      {
	 GenerateSpline(input);
         // The hash and the count are stored only after a successful build, so a failed build
         // leaves the cache marked as stale.
         hashOfInputTrace = input.GetHashCode();
	 numberOfPointsInSpline = numberOfBaselinePoints;
      }

      return spline;
    }

    public uint NumberOfBasePoints
    {
      get { return numberOfBaselinePoints; }
      // At least 3 points are enforced: the two end points plus one interior median point. This
      // also keeps the divisor (N - 1) in the spacing above zero.
      set { numberOfBaselinePoints = Math.Max(3, value); }
    }

    public virtual string Explanation()
    {
        return "Here are N baseline points spread out evenly over the trace and the local median value determined around each point. \r\n" +
               "The baseline is then calculated as a Cubic Hermite Spline fitted to the locations and local median values of the N baseline points. \r\n" + 
               "The baseline points are displayed in the graph of the dialog and you can drag these around freely to adjust the baseline.\r\n " +
               "The number of points to base the calculation on is available as an option, displayed in the section for correction settings.";
    }

    public override string ToString()
    {
        return "Spline";
    }

    private void GenerateSpline(RalleLin.Data.TraceDataWithArray input)
    {
      RalleLin.Data.SpectrumBase displayedSpectrum = input.GetDisplayedSpectrum() as RalleLin.Data.SpectrumBase;
      // The minimum is enforced again here because the field is set to 16 in the constructor and
      // can only change through the clamped setter. The check keeps the spacing formula valid
      // either way.
      numberOfBaselinePoints = Math.Max(3, numberOfBaselinePoints);

      uint numberOfActualBaselinePoints = 0;
      // Set the X and Value vectors for the baseline we are to generate
      List<double> baselinePointsX = new List<double>();
      List<double> baselinePointsValue = new List<double>();

      // First point is just the first data point in the specturm data
      double xMin = displayedSpectrum.XMin;
      double xMax = displayedSpectrum.XMax;
      // The end points use the raw value at XMin and XMax rather than a median, so the spline
      // passes exactly through the first and last data values.
      baselinePointsX.Add(xMin);
      baselinePointsValue.Add(displayedSpectrum.GetValueAtX(xMin));
      numberOfActualBaselinePoints++;

      // Loop over all the points except the first and last and
      // estimate the local median value around that position.
      for (uint i = 1; i < numberOfBaselinePoints - 1; ++i)
      {
        // Interior points are spaced evenly over the X range. For example, with N = 16, XMin = 400
        // and XMax = 1100, point i = 1 lies at 400 + 700 * 1 / 15, about 446.7.
        double x = xMin + (xMax - xMin) * i / (numberOfBaselinePoints - 1);
        int middleIndex = (int)displayedSpectrum.GetIndexAtX(x);
        // The median is taken over up to 101 samples, 50 on each side of the index nearest to x,
        // clipped at both ends of the array. Near an edge the window is therefore one-sided and
        // smaller.
        int firstIndex = Math.Max(0, middleIndex - 50);
        int lastIndex = Math.Min((int)displayedSpectrum.Length - 1, middleIndex + 50);
        double y = Statistics.CalculateMedian(displayedSpectrum.Value, firstIndex, lastIndex);

        baselinePointsX.Add(x);
        baselinePointsValue.Add(y);
        numberOfActualBaselinePoints++;
      }

      // Finally store the last point
      baselinePointsX.Add(xMax);
      baselinePointsValue.Add(displayedSpectrum.GetValueAtX(xMax));
      numberOfActualBaselinePoints++;

      // Save the base line points in our baseline points spectrum.
      double[] AmountX = new double[numberOfActualBaselinePoints];
      double[] AmountValue = new double[numberOfActualBaselinePoints];
      baselinePointsX.CopyTo(AmountX);
      baselinePointsValue.CopyTo(AmountValue);

      CubicHermiteSpline HermiteSpline = new CubicHermiteSpline();
      HermiteSpline.UpdateData(AmountX, AmountValue);
      spline = new TraceDataModifiableFunction(new Function(HermiteSpline));
      // The spline is built on plain numbers, so the input trace's axis units are reapplied to it.
      spline.ReinterpretXAxisUnit(input.GetXAxisUnit());
      spline.ReinterpretYAxisUnit(input.GetYAxisUnit());
    }
  }
}

namespace RalleLin.Settings
{
  #region namespaces

  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;
  using System.IO;

  using RalleLin.XML;
  using System.Xml.Linq;
  using System.Diagnostics;



  using System.Xml;
  using System.Drawing;
  using System.Windows.Controls;
  using RalleLin.FileIO;
  using RalleLin.AutoSaveData;
  #endregion

  public class AcquisitionSettingsLibrary
  {
    #region properties

    private LinkedList<AcquisitionSettingsLibraryItem> _library;
    private LibraryItemFactory _itemFactory;


    #endregion properties

    #region constructors

    public AcquisitionSettingsLibrary()
    {
      _itemFactory = new LibraryItemFactory();
    }

    public AcquisitionSettingsLibrary(LibraryItemFactory factory)
    {
      _itemFactory = factory;
    }

    #endregion

    #region Public methods
    public void LoadFromDisk()
    {
      LoadLibraryItems(new FileSystem());
    }

    public void LoadFromDisk(IFileSystem f)
    {
      LoadLibraryItems(f);
    }

    public uint Count()
    {
      return((uint) _library.Count);
    }

    public AcquisitionSettingsLibraryItem GetItem(UInt32 elementIndex)
    {
      CheckElementIndexIsLegal(elementIndex);
      // The factory wraps the stored item, so callers receive their own item object rather than
      // the list entry.
      return _itemFactory.NewAcquisitionSettingsLibraryItem(GetElementNumber(elementIndex));
    }
    public SoftwareSettings GetUserSettings(UInt32 elementIndex)
    {
      AcquisitionSettingsLibraryItem item = GetItem(elementIndex);
      if (item == null)
          return null;

      return item.GetGUISettings();
    }

    public void ApplyElement(UInt32 elementIndex, SoftwareSettings uSettings)
    {
      CheckElementIndexIsLegal(elementIndex);
      AcquisitionSettingsLibraryItem element = GetElementNumber(elementIndex);

      element.LoadSettingsFile();

      uSettings.SetTo(element.GetGUISettings());
    }

    public void DeleteElement(UInt32 elementIndex)
    {
      CheckElementIndexIsLegal(elementIndex);
      AcquisitionSettingsLibraryItem element = GetElementNumber(elementIndex);

      // The file is deleted before the entry is removed. If the deletion throws, the entry stays
      // in the library.
      element.DeleteFiles(new FileSystem());
     
      _library.Remove(element);
    }

    public void RenameElement(UInt32 elementIndex, string newDescription)
    {
      CheckElementIndexIsLegal(elementIndex);
      AcquisitionSettingsLibraryItem element = GetElementNumber(elementIndex);

      element.SetDescription(newDescription);
      element.ReSave();
    }
	#endregion
    #region private methods

    private void LoadLibraryItems(IFileSystem fileFinder)
    {
      string libPath = ApplicationData.GetApplicationDataFolder();
      IList<String> itemFiles = fileFinder.GetFiles(libPath, "*" + AcquisitionSettingsLibraryItem.LibraryItemFileEnding);
      // Every load replaces the whole list. Until the first load, _library is null, and the index
      // check then rejects every index.
      _library = new LinkedList<AcquisitionSettingsLibraryItem>();

      foreach (string itemFile in itemFiles)
      {
        // Four characters are cut off, which is the length of ".sml", so the item receives the
        // path without the extension. The extension is added back when the file name is needed.
        AcquisitionSettingsLibraryItem newItem = _itemFactory.NewAcquisitionSettingsLibraryItem(itemFile.Substring(0, itemFile.Length - 4));
        try
        {
          // An item is added to the library only after its settings file has been read. A file
          // that throws while loading is skipped without notice.
          newItem.LoadSettingsFile();
          _library.AddLast(newItem);
        } catch (Exception)
        {
          // An un-openable profile was found in the directory, we just ignore it.
        }
      }
    }

    private AcquisitionSettingsLibraryItem GetElementNumber(UInt32 index)
    {
      UInt32 elementNumber = 0;
      // LinkedList has no indexer, so the item is found by walking the list. This costs O(n) per
      // lookup.
      foreach (AcquisitionSettingsLibraryItem item in _library)
      {
        if (elementNumber == index)
        {
          return item;
        }
        elementNumber++;
      }

      return null;
    }
    private void CheckElementIndexIsLegal(UInt32 elementIndex)
    {
      // An index is legal only when it is below Count. A null library counts as empty.
      if (_library == null || _library.Count <= elementIndex)
        {
          throw new ArgumentException(string.Format("Could not find settings number {0:D}. Illegal index", elementIndex));
        }
    }
    #endregion
  }
}

namespace RalleLin.Settings
{
  #region namespaces

  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;

  using RalleLin.XML;
  using System.Xml.Linq;
  using System.Diagnostics;



  using System.Xml;
  using RalleLin.FileIO;


  #endregion

  public class AcquisitionSettingsLibraryItem
  {
    #region properties

    private string _localFileName;
    private SoftwareSettings _settings;
    private string _description;

    private Nullable<DateTime> _savedTime;

    public static readonly string LibraryItemFileEnding = ".sml";

    #endregion properties

    #region constructors

    public AcquisitionSettingsLibraryItem()
    {
      _localFileName = String.Empty;
      _settings = new SoftwareSettings();
      _savedTime = null;
      _description = string.Empty;
    }

    public AcquisitionSettingsLibraryItem(string fileName)
    {
      _settings = new SoftwareSettings();
      SetFileName(fileName);
      _savedTime = ParseTimeFromFileName(fileName);
    }

    public AcquisitionSettingsLibraryItem(string fileName, SoftwareSettings uSettings)
    {
      SetFileName(fileName);
      // The passed settings are copied, so later changes by the caller do not reach this item.
      _settings = new SoftwareSettings(uSettings);
      _savedTime = ParseTimeFromFileName(fileName);
    }

    public AcquisitionSettingsLibraryItem(AcquisitionSettingsLibraryItem oldItem)
    {
      if (oldItem == null)
      {
        throw new System.ArgumentException("Null object passed as argument to copy constructor of Acquisition Settings Library Item");
      }
      _localFileName = oldItem._localFileName;
      // The copy shares the same SoftwareSettings instance as the original, so changing one item's
      // settings changes the other's.
      _settings = oldItem._settings;
      _savedTime = oldItem._savedTime;
      _description = oldItem._description;
    }

    #endregion constructors

    #region public methods

    public virtual void LoadSettingsFile()
    {
      // A fresh settings object is read, so nothing from earlier settings carries over into the
      // loaded profile.
      _settings = new SoftwareSettings();

      using (UserSettingsFileHandler p = new UserSettingsFileHandler(_settings, GetFullFilename()))
      {
        p.ReadSettings();

        SetDescription(p.GetDescriptionOfLastReadSettings());
		
        // Whatever view was saved, a loaded profile always opens in spectrum view, with the active
        // axis units taken from the spectrum display settings.
        SetToSpectrumMode();
        _savedTime = ParseTimeFromFileName(_localFileName);
      }
    }

    public virtual void ReSave()
    {
      using (UserSettingsFileHandler p = new UserSettingsFileHandler(_settings, GetFullFilename()))
      {
        p.WriteSettings(_description);
      }
    }

    public virtual void DeleteFiles(IFileSystem finder)
    {
      if (finder != null)
      {
        finder.DeleteFile(GetFullFilename());
      }
    }

    public string Description()
    {
      return(_description);
    }

    public virtual void SetDescription(string newDescription)
    {
      if (newDescription == null)
      {
        _description = string.Empty;
      }
      else
      {
        _description = newDescription;
      }
    }

    public string GetSavedTimeStr()
    {
      if (_savedTime == null)
        return "-";
      return _savedTime.ToString();

    }

    public SoftwareSettings GetGUISettings()
    {
      return _settings;
    }

    public bool UsePowerDensityMode()
    {
      return _settings.SpectrumDisplay.YAxisPowerMode == AxisPowerMode.PowerDensity;
    }

    public bool UseLinearDisplayScaling()
    {
      return _settings.yAxisScaling == AxisScaling.Linear;
    }

    public string GetXAxisUnitString()
    {
      return _settings.SpectrumDisplay.XAxisUnit.ToString();
    }
    #endregion public methods

    #region private methods

    private bool IsFileNameSet()
    {
      // A name shorter than 3 characters is treated as not set, so GetFullFilename throws for it.
      return (_localFileName != null && !(_localFileName.Length < 3));
    }

    private string GetFullFilename()
    {
      if (!IsFileNameSet())
      {
        throw new InvalidOperationException("File name not set in Acquisition Settings Library Item, cannot retrieve the full file name.");
      }
      return(_localFileName + AcquisitionSettingsLibraryItem.LibraryItemFileEnding);
    }

    private Nullable<DateTime> ParseTimeFromFileName(string fileName)
    {
      // The time is read from the text after the last "Settings_" in the name, as
      // year_month_day_hour_minute with an optional _second. A name without that marker has no
      // saved time.
      int index = fileName.LastIndexOf("Settings_");
      if (index < 0)
      {
        return null;
      }
      try
      {
        // 9 is the length of "Settings_".
        string[] timeString = fileName.Substring(index + 9).Split('_');
        // ushort.Parse rejects negative numbers and text. Any failure, including fewer than five
        // parts or an impossible date, is caught below and gives null.
        int year = ushort.Parse(timeString[0]);
        int month = ushort.Parse(timeString[1]);
        int day = ushort.Parse(timeString[2]);
        int hour = ushort.Parse(timeString[3]);
        int min = ushort.Parse(timeString[4]);
        int sec = 0;
        if (timeString.Length >= 6)
            sec = ushort.Parse(timeString[5]);
        return new DateTime(year, month, day, hour, min, sec);
      }
      catch (Exception)
      {
        return null;
      }
    }

    private void SetFileName(string fileName)
    {
      if (fileName == null )
      {
        throw new ArgumentException("File name passed to Acquisition Settings Library Item was null.");
      }
      if (fileName.EndsWith(AcquisitionSettingsLibraryItem.LibraryItemFileEnding))
      {
        // 4 is the length of LibraryItemFileEnding. Storing the name without the extension lets
        // GetFullFilename add it exactly once.
        _localFileName = fileName.Substring(0, fileName.Length - 4);
      }
      else
      {
        _localFileName = fileName;
      }
    }

    private void SetToSpectrumMode()
    {
      _settings.DisplayView = DisplayView.Spectrum;

      _settings.xAxisUnit = _settings.SpectrumDisplay.XAxisUnit;
      _settings.PrimaryYAxisUnit = _settings.SpectrumDisplay.PrimaryYAxisUnit;
      _settings.SecondaryYAxisUnit = _settings.SpectrumDisplay.SecondaryYAxisUnit;
    }
    #endregion private methods
  }
}

namespace RalleLin.Settings
{
  #region namespaces

  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;

  using RalleLin.XML;
  using System.Xml.Linq;
  using System.Diagnostics;



  using System.Xml;
  using RalleLin.FileIO;
  using RalleLin.Data;
  using RalleLin.MathFunctions;
  using RalleLin.AutoSaveData;
  #endregion

  /// <summary> 
  /// Class for the settings data for the auto save data functions
  /// </summary>
  public class AutoSaveSettings : UserSettingsElement, ICloneable
  {
    List<AutoSaveItem> m_autoSaveItems;

    #region Constructors

    /// <summary>
    /// Standard constructor.
    /// </summary>
    public AutoSaveSettings()
      : base()
    {
      m_autoSaveItems = new List<AutoSaveItem>();
    }
    #endregion

    #region AutoSaveItems
    public void AddItem(AutoSaveItem item)
    {
      // An item is identified by device name, save type and serial. A match replaces the existing
      // entry in place with a clone, while a new item is stored as passed.
      AutoSaveItem exisitingItem = GetItem(item.SourceDevice, item.SourceType, item.SourceSerial);
      if (exisitingItem != null)
      {
        m_autoSaveItems[m_autoSaveItems.IndexOf(exisitingItem)] = (AutoSaveItem)item.Clone();
      }
      else
      {
        m_autoSaveItems.Add(item);
      }
    }
    public AutoSaveItem GetItem(string deviceName, AutoSaveItemType saveType, string deviceSerial)
    {
      foreach(AutoSaveItem item in m_autoSaveItems)
      {
          // Entries with an empty device name, an undefined type or a null serial never match, so
          // they can be present more than once.
          if(!string.IsNullOrEmpty(item.SourceDevice) && item.SourceType != AutoSaveItemType.Unknown &&
                    item.SourceSerial != null)
          {
              if(item.SourceDevice.Equals(deviceName) && item.SourceType == saveType &&
                item.SourceSerial.Equals(deviceSerial))
              {
                 return item;
           }
        }
      }
      return null;
    }



    #region (De)Serialization

    public virtual void DeSerialize(XElement serialization)
    {
      // Deserializing replaces all items. Every child element is read as one AutoSaveItem,
      // whatever its name.
      m_autoSaveItems.Clear();
      foreach(XElement item in serialization.Elements())
      {
          AutoSaveItem itm = new AutoSaveItem();
        itm.DeSerialize(item);
        m_autoSaveItems.Add(itm);
      }
    }

    public virtual string SerializedName()
    {
      return "AutoSaveSettings";
    }

    public virtual XElement Serialize()
    {

      XElement result = new XElement(SerializedName());
      foreach(AutoSaveItem item in m_autoSaveItems)
      {
          // Only items that ask to be serialized are written, so the rest are lost after a save
          // and reload.
          if(item.ShouldBeSerialized)
              result.Add(item.Serialize());
      }
      return result;
    }

    #endregion (De)Serialization

    #endregion

    #region Cloning

    public virtual object Clone()
    {
        //can use this function to access temporary autosave settings after obj.cloning
      AutoSaveSettings clone = new AutoSaveSettings();
      // Each item is cloned and added through AddItem, so items with the same identity collapse
      // into one in the clone.
      clone.SetTo(this);
      return clone;
    }

    #endregion // Cloning

	#region Properties
    /// <summary>
    /// <para>Gets a list of all AutoSaveItems.</para>
    /// </summary>
    public List<AutoSaveItem> AutoSaveItems
    {
      get
      {
        // The live list is returned, and changes to it affect these settings directly.
        return m_autoSaveItems;
      }
    }
    #endregion

    /// <summary>
    /// <para>Returns all activated items.</para>
    /// </summary>
	public List<AutoSaveItem> GetAllActivatedItems()
    {
		List<AutoSaveItem> items = new List<AutoSaveItem>();

      foreach (AutoSaveItem item in m_autoSaveItems)
      {
        if(item.AutoSaveActivated)
            items.Add(item);
      }

      return items;
    }

    
    #region internal methods

    private void SetTo(AutoSaveSettings other)
    {
      foreach (AutoSaveItem item in other.AutoSaveItems)
      {
        AddItem((AutoSaveItem)item.Clone());
      }
    }

    #endregion // internal methods
  }
}

namespace RalleLin.Settings
{ 
  #region namespaces

  using System;
  using System.Xml.Linq;
  using System.Drawing;
  using RalleLin.FileIO;
  using RalleLin.Data;
  using RalleLin.XML;

  #endregion

  /// <summary>
  /// The DisplaySettings class stores data about the x- and y-unit of the trace.
  /// </summary>
  public abstract class DisplaySettings : UserSettingsElement, ICloneable
  {
	private Unit _yAxisUnit;
    private Unit _y2AxisUnit;
    public bool serializeZoomArea;
    protected Unit _xAxisUnit;

    #region protected constructing methods

    /// <summary>
    /// Constructs a new empty DisplaySettings.
    /// </summary>
    protected DisplaySettings()
      : base()
    {
      //Avoid serialization of zoom area by default since it's not commonly used. The zoom settings can be set without serialization
      serializeZoomArea = false;
    }

    #endregion

    #region public proporties 

    /// <summary>
    /// Gets or sets the unit of the y-axis to display the measurement in.
    /// </summary>
    public Unit PrimaryYAxisUnit
    {
      get
      {
        return _yAxisUnit;
      }
      set
      {
        _yAxisUnit = value;
      }
    }

    /// <summary>
    /// Gets or sets the unit of the second order y-axis to display the measurement in.
    /// </summary>
    public Unit SecondaryYAxisUnit
    {
      get
      {
        return _y2AxisUnit;
      }
      set
      {
        _y2AxisUnit = value;
      }
    }

    /// <summary>
    /// The view window for full area.
    /// </summary>
    public RectangleF FullDisplayArea
    {
      get;
      set;
    }

    /// <summary>
    /// The view window for the zoom area.
    /// </summary>
    public RectangleF ZoomArea
    {
      get;
      set;
    }
    /// <summary>
    /// See UserSettingsElement.DeSerialize(XElement)
    /// </summary>
    /// <param name="serialization">See UserSettingsElement.DeSerialize(XElement)</param>
    public virtual void DeSerialize(XElement serialization)
    {
      if (serialization != null)
      {
        XElementParser p = new XElementParser(serialization);

        int unitCategoryValue = 0;
        if (p.TryGetInt32Element("xAxisUnit", out unitCategoryValue))
        {            
	 _xAxisUnit = RalleLin.Unit.Create(unitCategoryValue);
        }
        if (p.TryGetInt32Element("yAxisUnit", out unitCategoryValue))
        {
          _yAxisUnit = RalleLin.Unit.Create(unitCategoryValue);
        }
        if (p.TryGetInt32Element("y2AxisUnit", out unitCategoryValue))
        {
          _y2AxisUnit = RalleLin.Unit.Create(unitCategoryValue);
        }
        
        RectangleF rect;
        if (p.TryGetRectangle("spec_ZoomArea", out rect))
        {
          ZoomArea = rect;
          // Reading a zoom area turns its serialization on, so a zoom that was loaded is also
          // saved again.
          serializeZoomArea = true;
        }
      }
    }

    /// <summary>
    /// Copies all the values of the given other to this
    /// </summary>
    /// <param name="other"></param>
    protected void SetTo(DisplaySettings other)
    {
	  // A null unit in the source leaves this object's current unit unchanged instead of clearing
	  // it.
	  if (other._xAxisUnit != null)
        _xAxisUnit = other._xAxisUnit.Copy();

      if (other._yAxisUnit != null)
        _yAxisUnit = other._yAxisUnit.Copy();

      if (other._y2AxisUnit != null)
        _y2AxisUnit = other._y2AxisUnit.Copy();

      // RectangleF is a value type, so new instances are built from the source's location and
      // size.
      FullDisplayArea = new RectangleF(other.FullDisplayArea.Location, other.FullDisplayArea.Size);
      ZoomArea = new RectangleF(other.ZoomArea.Location, other.ZoomArea.Size);

      serializeZoomArea = other.serializeZoomArea;
    }
    #endregion

    #region public abstract methods

    /// <summary>
    /// Gets or sets the unit of the x-axis to display the measurement in.
    /// </summary>
    public abstract Unit XAxisUnit { get; set; }

    /// <summary>
    /// See ICloneable.Clone()
    /// </summary>
    /// <returns>See ICloneable.Clone()</returns>
    public abstract object Clone();

    /// <summary>
    /// See UserSettingsElement.SerializedName()
    /// </summary>
    /// <returns>See UserSettingsElement.SerializedName()</returns>

    public abstract string SerializedName();



    /// <summary>
    /// See UserSettingsElement.Serialize()
    /// </summary>
    /// <returns>See UserSettingsElement.Serialize()</returns>
    public abstract XElement Serialize();

    #endregion

    #region Protected Help Methods

    /// <summary>
    /// Labels the element as being a DisplaySetting, by adding an attribute "Category" with the value "DisplaySetting".
    /// </summary>
    /// <param name="element">The serialization to label as displaySetting.</param>
    protected static void LabelAsDisplaySetting(ref XElement element)
    {
      element.SetAttributeValue("Category", "DisplaySetting");
    }
	#endregion    
  }
}
