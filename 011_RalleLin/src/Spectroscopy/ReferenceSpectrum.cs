/*
 * Provides a shared base for reference spectra built on SpectrumBase, with a metadata XML round
 * trip and delayed loading of the data points. Setting MetaDescription fills names, ranges, units
 * and conditions and marks the spectrum as delay-loaded. Load later reads the first spectrum from
 * FileName and puts the metadata back afterwards, and CreateTrace calls Load on demand before
 * wrapping the data. Name and Comment changes raise PropertyChanged, which ReferenceDatabase
 * forwards. ReferenceWithAbsorptionInPath adds path length and partial pressure to the same XML,
 * and HITRANSpectrumLine holds one spectral line's parameters.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;

using System.Runtime.CompilerServices;

using RalleLin.Data;
using RalleLin;
using SelteTia;

namespace RalleLin.Spectroscopy
{
    public abstract class ReferenceSpectrum : SpectrumBase, IReference, INotifyPropertyChanged
    {
#region Member variables
		/// <summary>
		/// Path that Load reads the data points from.
		/// </summary>
		protected string m_fileName;
		/// <summary>
		/// Set to true by every constructor here; ReferenceDatabase only serializes references
		/// where this is true.
		/// </summary>
		protected bool m_userAdded;
		protected MoleculeInfo m_moleculeInfo;
#endregion // Member variables

#region Constructors
		/// <summary>
		/// Not delay-loaded, so IsLoaded depends only on whether spectralData has points.
		/// </summary>
		protected ReferenceSpectrum() : base(100, false, false)
		{
			m_fileName = string.Empty;
			IsDelayLoaded = false;
			m_userAdded = true;
		}

		/// <summary>
		/// Flags the spectrum as delay-loaded, so IsLoaded stays false until Load succeeds.
		/// </summary>
		protected ReferenceSpectrum(uint length) : base(length, true, false)
		{
			m_fileName = string.Empty;
			IsDelayLoaded = true;
			m_userAdded = true;
		}

		protected ReferenceSpectrum(SpectrumBase contents) : base(contents.Length, contents.xValueFormat == ValueFormat.Array, contents.phiValueFormat != PhiValueFormat.None)
		{
			if (contents == null)
			{
				throw new ArgumentNullException("contents", "Cannot create a reference spectrum out of a null spectrum.");
			}

			// Copies everything from contents, then fills in a placeholder name when none came
			// across and turns a null FileName into empty.
			contents.CopyTo(this);
			m_userAdded = true;
			if (string.IsNullOrEmpty(spectralData.Name))
			{
				spectralData.Name = "Name Not Set";
			}

			if (string.IsNullOrEmpty(FileName))
			{
				FileName = string.Empty;
			}
		}

		protected ReferenceSpectrum(SpectrumStruct contents) : base(contents)
		{
			m_userAdded = true;
			if (string.IsNullOrEmpty(spectralData.Name))
			{
				spectralData.Name = "Name Not Set";
			}

			if (string.IsNullOrEmpty(FileName))
			{
				FileName = string.Empty;
			}
		}

	    /// <summary>
	    /// Stores x as wavenumbers and y as unitless, each point narrowed to float; y must have at
	    /// least as many elements as x. The range comes from the first and last x rather than a
	    /// search, so x = {4000, 400} gives x_min 4000 and x_max 400.
	    /// </summary>
	    protected ReferenceSpectrum(double[] x, double[] y) : base((uint)x.Length, true, false)
		{
			if (x == null)
			{
				throw new ArgumentNullException("x", "Cannot create a reference spectrum out of a null array.");
			}

			if (y == null)
			{
				throw new ArgumentNullException("y", "Cannot create a reference spectrum out of a null array.");
			}

			spectralData.XAxisUnit = (int)new Wavenumbers();
			spectralData.SetXAxisFormatToArray();
			spectralData.Length = (uint)x.Length;
			for (int pointIndex = 0; pointIndex < x.Length; pointIndex++)
			{
				spectralData.X[pointIndex] = (float)x[pointIndex];
				spectralData.Value[pointIndex] = (float)y[pointIndex];
			}

			spectralData.YAxisUnit = (int)new NoUnit();
			spectralData.x_min = (float)x[0];
			spectralData.x_max = (float)x[x.Length - 1];
			spectralData.x_minWnr = spectralData.x_min;
			spectralData.x_maxWnr = spectralData.x_max;

			IsDelayLoaded = false;

			m_userAdded = true;
		}
#endregion // Constructors

#region Accessors
		public abstract string ReferenceTypeName
		{
			get;
		}

		public virtual MoleculeInfo ChemicalInformation
		{
			get
			{
				return m_moleculeInfo;
			}
			set
			{
				m_moleculeInfo = value;
			}
		}

		public string FileName
		{
			get
			{
				return m_fileName;
			}
			set
			{
				m_fileName = value;
			}
		}

		/// <summary>
		/// Controls whether ReferenceDatabase writes this reference into its metadata XML.
		/// </summary>
		public virtual bool IsUserAdded
		{
			get
			{
				return m_userAdded;
			}
			set
			{
				m_userAdded = value;
			}
		}

		/// <summary>
		/// Comes from x_minWnr, which the MetaDescription setter fills before any data is loaded.
		/// </summary>
		public virtual double MinimumWavenumber
		{
			get
			{
				return spectralData.x_minWnr;
			}
		}

		public virtual double MaximumWavenumber
		{
			get
			{
				return spectralData.x_maxWnr;
			}
		}
		/// <summary>
		/// Raises PropertyChanged("Name"); the MetaDescription setter writes base.Name directly, so
		/// deserialization raises no event.
		/// </summary>
		public override string Name 
		{
			get { return base.Name; }
			set 
			{ 
				base.Name = value; 
				NotifyPropertyChanged();
			}
		}

		public override string Comment 
		{
			get { return base.Comment; }
			set 
			{ 
				base.Comment = value;
				NotifyPropertyChanged();
			}
		}
#endregion // Accessors

#region Reference database manipulation routines
		public virtual bool IsLoaded
		{
			get
			{
				// True only when the data has been read (not delay-loaded) and holds at least one
				// point.
				return !IsDelayLoaded && !IsEmpty();
			}
		}

		public virtual bool Load()
		{
			return Load(new FileIOInterface());
		}


		/// <summary>
		/// Each failed precondition throws rather than returning false, so true is the only value
		/// ever returned.
		/// </summary>
		public virtual bool Load(IFileIO fileIO)
		{
			if (fileIO == null)
			{
				throw new ArgumentNullException(nameof(fileIO), "Load called on " + this.GetType().ToString() + " but the file reader is null");
			}

			if (m_fileName == null)
			{
				throw new InvalidOperationException("Load called on " + this.GetType().ToString() + " but the file name is null");
			}

			if (!File.Exists(m_fileName))
			{
				throw new InvalidOperationException(string.Format("Load called on " + this.GetType().ToString() + " but no file with set file name '{0:S}' exists.", m_fileName));
			}

			if (fileIO.CountSpectraInFile(m_fileName) < 1)
			{
				throw new FileLoadException("Requested spectrum number does not exist in file");
			}

			// Pull out the metadata the hitran reference sets because the file provides its own side channel of metadata
			// which will wipe out what we have.
			XElement currentMetaDescription = MetaDescription;

			// Reads spectrum index 0 into a temporary that the using block disposes; spectralData
			// is resized to its layout before the copy.
			using (TraceSpectrumStruct traceSpectrum = new TraceSpectrumStruct(0))
			{
				if (fileIO.ReadSpectrum(traceSpectrum, m_fileName, 0).Failure)
				{
					throw new FileLoadException("Error reading spectrum file");
				}

				this.Allocate(traceSpectrum.Length, traceSpectrum.XAxisValuesInArray, traceSpectrum.PhiValuesInArray);
				traceSpectrum.CopyTo(spectralData);
			}			

			// Restore the metadata which was just overwritten.
			MetaDescription = currentMetaDescription; 
			// Restoring MetaDescription sets IsDelayLoaded back to true, so this reset must come
			// after it.
			IsDelayLoaded = false;
			return true;
		}

		protected bool IsDelayLoaded
		{
			get;
			set;
		}

		protected bool IsEmpty()
		{
			return spectralData.Length == 0;
		}

		/// <summary>
		/// XML element names shared with subclasses; the getter and setter below must use the same
		/// ones for a round trip to work.
		/// </summary>
		protected static readonly string XmlYAxisUnit = "YAxisUnit";
		protected static readonly string XmlXAxisUnit = "XAxisUnit";
		protected static readonly string XmlName = "Name";
		protected static readonly string XmlFileName = "FileName";
		protected static readonly string XmlSource = "Source";
		protected static readonly string XmlMinWavenumber = "MinWavenumber";
		protected static readonly string XmlMaxWavenumber = "MaxWavenumber";
		protected static readonly string XmlTemperature = "Temperature";
		protected static readonly string XmlPressure = "Pressure";
		protected static readonly string XmlComment = "Comment";
		protected static readonly string XmlResolution = "Resolution";
		protected static readonly string XmlType = "Type";

		/// <summary>
		/// The getter builds an Item element. Type holds the full runtime type name, which
		/// ReferenceFactory compares against when reading the XML back.
		/// </summary>
		public virtual XElement MetaDescription
		{
			get
			{
				XElement description = new XElement(ReferenceDatabase.XmlItemEntry);
				// Invariant culture keeps "." as the decimal separator, matching the invariant
				// parsing in the setter.
				string resolutionStr = Resolution.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);

				description.Add(new XElement(XmlName, Name));
				description.Add(new XElement(XmlFileName, FileName));
				description.Add(new XElement(XmlSource, Source));
				description.Add(new XElement(XmlMinWavenumber, MinimumWavenumber));
				description.Add(new XElement(XmlMaxWavenumber, MaximumWavenumber));
				description.Add(new XElement(XmlTemperature, Temperature));
				description.Add(new XElement(XmlPressure, Pressure));
				description.Add(new XElement(XmlComment, Comment));
				description.Add(new XElement(XmlResolution, resolutionStr));

				description.Add(new XElement(XmlXAxisUnit, xAxisUnit.ToInt()));
				description.Add(new XElement(XmlYAxisUnit, yAxisUnit.ToInt()));

				description.Add(new XElement(XmlType, GetType().ToString()));

				description.Add(new XElement(ChemicalInformation.Serialization));
				return description;
			}

			// Name, FileName, Source and both wavenumbers are required, and a missing one or an
			// unparsable wavenumber throws. Temperature, pressure, units, comment and resolution
			// are applied only when present and parsable, and are otherwise left unchanged.
			set
			{
				if (value == null)
				{
					return;
				}
				System.Globalization.NumberFormatInfo provider = System.Globalization.CultureInfo.InvariantCulture.NumberFormat;
				System.Globalization.NumberStyles style = System.Globalization.NumberStyles.Float;

				XElement xAxisUnit = value.Element(XmlXAxisUnit);
				XElement yAxisUnit = value.Element(XmlYAxisUnit);
				XElement nameElement = value.Element(XmlName);
				XElement fileElement = value.Element(XmlFileName);
				XElement sourceElement = value.Element(XmlSource);
				XElement minWavenumberElement = value.Element(XmlMinWavenumber);
				XElement maxWavenumberElement = value.Element(XmlMaxWavenumber);
				XElement temperatureElement = value.Element(XmlTemperature);
				XElement pressureElement = value.Element(XmlPressure);
				XElement commentElement = value.Element(XmlComment);
				XElement resolutionElement = value.Element(XmlResolution);

				if (nameElement == null || fileElement == null || sourceElement == null || minWavenumberElement == null || maxWavenumberElement == null)
				{
					throw new ArgumentException("Missing elements in XML description provided to ReferenceSpectrum.CreateFromXM@");
				}

				double minWavenumber;
				if (!double.TryParse(minWavenumberElement.Value, style, provider, out minWavenumber))
				{
					throw new ArgumentException("Could not parse minimum wavenumber value in XML provided to ReferenceSpectrum.CreateFromXM@");
				}

				double maxWavenumber;
				if (!double.TryParse(maxWavenumberElement.Value, style, provider, out maxWavenumber))
				{
					throw new ArgumentException("Could not parse maximum wavenumber value in XML provided to ReferenceSpectrum.CreateFromXM@");
				}

				m_fileName = fileElement.Value;
				// Writes base.Name and base.Comment, not the overriding properties, so no
				// PropertyChanged fires during deserialization.
				base.Name = nameElement.Value;
				Source = sourceElement.Value;
				spectralData.x_minWnr = (float)minWavenumber;
				spectralData.x_maxWnr = (float)maxWavenumber;

				double temperature = 0;
				double pressure = 0;
				int unitCode = 0;
				if (temperatureElement != null && double.TryParse(temperatureElement.Value, style, provider, out temperature))
				{
					spectralData.air_temp = (float)temperature;
				}

				if (pressureElement != null && double.TryParse(pressureElement.Value, style, provider, out pressure))
				{
					spectralData.air_press = (float)pressure;
				}

				if (yAxisUnit != null && int.TryParse(yAxisUnit.Value, style, provider, out unitCode))
				{
					spectralData.YAxisUnit = unitCode;
				}

				// When wavenumbers convert to the stored x unit, x_min and x_max are derived from
				// the wavenumber range using the excitation wavelength; otherwise they keep their
				// previous values.
				if (xAxisUnit != null && int.TryParse(xAxisUnit.Value, style, provider, out unitCode))
				{
					spectralData.XAxisUnit = unitCode;

					Wavenumbers wavenumbers = new Wavenumbers();
					if (wavenumbers.CanConvertTo((Unit)spectralData.XAxisUnit))
					{
						XAxisRange rangeInWavenumbers = new XAxisRange(spectralData.x_minWnr, spectralData.x_maxWnr, wavenumbers);
						XAxisRange rangeInXAxisUnits = ((Unit)spectralData.XAxisUnit).ConvertValueTo(rangeInWavenumbers, spectralData.excitationWavelength_nm);

						spectralData.x_min = (float)rangeInXAxisUnits.Low;
						spectralData.x_max = (float)rangeInXAxisUnits.High;
					}
				}

				if (commentElement != null)
				{
					base.Comment = commentElement.Value;
				}

				double res = 0;
				if (resolutionElement != null && double.TryParse(resolutionElement.Value, style, provider, out res))
				{
					spectralData.resolution = (float)res;
				}

				// A MoleculeInfo element that its constructor rejects with ArgumentException is
				// ignored, and the previous chemical information stays.
				XElement moleculeInformation = value.Element("MoleculeInfo");
				if (moleculeInformation != null)
				{
					try
					{
						ChemicalInformation = new MoleculeInfo(moleculeInformation);
					}
					catch (ArgumentException) {}
				}
				// Metadata alone carries no data points, so the spectrum is marked to be read from
				// FileName later.
				IsDelayLoaded = true;
			}
		}


		/// <summary>
		/// Loads on demand and then reapplies Name and Comment through their setters, which raises
		/// PropertyChanged for both; exceptions from Load propagate.
		/// </summary>
		public TraceData_Spectrum CreateTrace()
		{
			if (!IsLoaded)
			{
				string name = Name;
				string comment = Comment;
				Load();
				Name = name;
				Comment = comment;
			}
			TraceData_Spectrum trace = new TraceData_Spectrum();
			trace.SetData(this);
			return trace;
		}
#endregion // Reference database manipulation routines

		// INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		// This method is called by the Set accessor of each property.
		// The CallerMemberName attribute that is applied to the optional propertyName
		// parameter causes the property name of the caller to be substituted as an argument.
		protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
		{
			// Only Name and Comment call this; the other setters raise nothing.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
    };

	/// <summary>
	/// Adds the absorption path length in centimetres and the partial pressure in hectopascals;
	/// both start at 0 in every constructor.
	/// </summary>
	public abstract class ReferenceWithAbsorptionInPath : ReferenceSpectrum
	{
		protected ReferenceWithAbsorptionInPath()
		{
			PathLength_cm = 0;
			PartialPressure_hPa = 0;
		}

		protected ReferenceWithAbsorptionInPath(uint length) : base(length)
		{
			PathLength_cm = 0;
			PartialPressure_hPa = 0;
		}

		protected ReferenceWithAbsorptionInPath(SpectrumBase contents) : base(contents)
		{
			PathLength_cm = 0;
			PartialPressure_hPa = 0;
		}

		protected ReferenceWithAbsorptionInPath(double[] x, double[] y) : base(x, y)
		{
			PathLength_cm = 0;
			PartialPressure_hPa = 0;
		}

		public double PathLength_cm
		{
			get;
			set;
		}


		public double PartialPressure_hPa
		{
			get;
			set;
		}

		private static readonly string XMLPathLength_cm = "PathLength";
		private static readonly string XMLPartialPressure = "PartialPressure";

		/// <summary>
		/// The two extra elements are appended after the base elements.
		/// </summary>
		public override XElement MetaDescription
		{
			get
			{
				XElement description = base.MetaDescription;
				description.Add(new XElement(XMLPathLength_cm, PathLength_cm));
				description.Add(new XElement(XMLPartialPressure, PartialPressure_hPa));
				return description;
			}
			
			set
			{
				if (value == null)
				{
					return;
				}

				// The base setter runs first: it throws on missing required elements before these
				// are read, and it marks the spectrum delay-loaded. Unlike the optional base
				// fields, an unparsable path length or partial pressure throws here.
				base.MetaDescription = value;
				System.Globalization.NumberFormatInfo provider = System.Globalization.CultureInfo.InvariantCulture.NumberFormat;
				System.Globalization.NumberStyles style = System.Globalization.NumberStyles.Float;

				XElement pathLengthElement = value.Element(XMLPathLength_cm);
				if (pathLengthElement != null)
				{
					double cm;
					if (!double.TryParse(pathLengthElement.Value, style, provider, out cm))
					{
						throw new ArgumentException("Could not parse path length value in XML provided to Reference_Transmittance");
					}
					PathLength_cm = cm;
				}

				XElement partialPressureElement = value.Element(XMLPartialPressure);
				if (partialPressureElement != null)
				{
					double partialPressure;
					if (!double.TryParse(partialPressureElement.Value, style, provider, out partialPressure))
					{
						throw new ArgumentException("Could not parse partial pressure value in XML provided to Reference_Transmittance");
					}
					PartialPressure_hPa = partialPressure;
				}
			}
		}
	}

	/// <summary>
	/// A plain record of one spectral line's parameters with no validation; as a struct it is
	/// copied on assignment.
	/// </summary>
	public struct HITRANSpectrumLine
	{
		public uint MoleculeNumber
		{
			get;
			set;
		}

		public uint IsotopologueNumber
		{
			get;
			set;
		}

		public double Wavenumber
		{
			get;
			set;
		}

		public double LineStrength
		{
			get;
			set;
		}

		public double LowerEnergyLevel
		{
			get;
			set;
		}

		public double AirBroadenedHalfWidth
		{
			get;
			set;
		}

		public double SelfBroadenedHalfWidth
		{
			get;
			set;
		}

		public double AirBroadeningCoefficient
		{
			get;
			set;
		}

		public double AirBroadenedPressureShift
		{
			get;
			set;
		}
	}
}
