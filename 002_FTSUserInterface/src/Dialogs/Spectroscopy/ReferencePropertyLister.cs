/*
 * Produces the rows shown in a property list for a selected reference. Create picks a lister from
 * the reference's runtime type, and that lister's ListProperties builds a new collection in a
 * fixed order from the shared helpers. Name and Comment rows are editable, bound by reflection to
 * properties of the reference itself. The other rows are display strings formatted through
 * NumberFormat with their unit.
 */
using System;
using System.Collections.ObjectModel;
using FTSUserInterface.Dialogs.Components;
using RalleLin;
using RalleLin.Data;
using RalleLin.Formatting;
using RalleLin.Spectroscopy;

namespace FTSUserInterface.Dialogs.Spectroscopy
{
    internal abstract class ReferencePropertyLister
    {
        /// <summary>
        /// The tests run in order and the first match wins, so a reference passing several of them
        /// gets the earliest lister. Any other reference falls back to
        /// GeneralReferencePropertyLister.
        /// </summary>
        public static ReferencePropertyLister Create(IReference reference)
        {
            if (reference is HITRANReferenceSpectrum)
            {
                return new HITRANReferencePropertyLister(reference as HITRANReferenceSpectrum);
            }
            else if (reference is ReferenceWithAbsorptionInPath)
            {
                return new ReferenceWithAbsorptionInPathPropertyLister(reference as ReferenceWithAbsorptionInPath);
            }
            else if (reference is CrossSection)
            {
                return new CrossSectionPropertyLister(reference as CrossSection);
            }
            else
            {
                return new GeneralReferencePropertyLister(reference);
            }
        }

        public abstract ObservableCollection<ItemProperty> ListProperties();

        /// <summary>
        /// Looks up "Name" on the runtime type, so the editable row edits the Name property of the
        /// concrete class.
        /// </summary>
        protected static ItemProperty Name(IReference reference)
        {
            return new EditableItemProperty(reference,
                                reference.GetType().GetProperty("Name"));
        }

        protected static ItemProperty Comment(SpectrumBase reference)
        {
            return new EditableItemProperty(reference,
                                    reference.GetType().GetProperty("Comment"));
        }
        protected static void AddChemicalInfo(ObservableCollection<ItemProperty> properties, IReference reference)
        {
            properties.Add(new ItemProperty() { Name = "Formula", Value = reference.ChemicalInformation.Formula });
            properties.Add(new ItemProperty() { Name = "CAS Registry Number", Value = reference.ChemicalInformation.CASNumber.ToString() });
        }
        protected static void AddWavelengthRange(ObservableCollection<ItemProperty> properties, IReference reference)
        {
            // The stored range is in wavenumbers and is converted to vacuum nanometers. Because
            // wavelength is the reciprocal of wavenumber the ends swap: 1000 to 2000 cm⁻¹ becomes
            // 10000 to 5000 nm. The rows below take LowValue() and HighValue() of the converted
            // range.
            XAxisRange wavelengthRange = new NanometersVacuum().ConvertValueTo(new XAxisRange(reference.MinimumWavenumber, reference.MaximumWavenumber, new Wavenumbers()), double.MaxValue);

            properties.Add(new ItemProperty() { Name = "Min. Wavelength", Value = NumberFormat.FormatValue(wavelengthRange.LowValue()) });
            properties.Add(new ItemProperty() { Name = "Max. Wavelength", Value = NumberFormat.FormatValue(wavelengthRange.HighValue()) });
        }
        protected static void AddUnitProperties(ObservableCollection<ItemProperty> properties, SpectrumBase reference)
        {
            // ReferenceTypeName is reached through IReference, so the reference passed must
            // implement it as well as derive from SpectrumBase.
            properties.Add(new UnitItemProperty() { Name = "Type", Value = (reference as IReference).ReferenceTypeName });
            properties.Add(new UnitItemProperty() { Name = "Unit", Value = reference.yAxisUnit.ToString() });
        }
        protected static void AddEnvironment(ObservableCollection<ItemProperty> properties, SpectrumBase reference)
        {
            properties.Add(new ItemProperty() { Name = "Temperature", Value = NumberFormat.FormatValue(reference.Temperature, new DegreesCelsius()) });
            properties.Add(new ItemProperty() { Name = "Pressure", Value = NumberFormat.FormatValue(reference.Pressure, new HectoPascals()) });
        }
        protected static void AddResolution(ObservableCollection<ItemProperty> properties, SpectrumBase reference)
        {
            properties.Add(new ItemProperty() { Name = "Resolution", Value = NumberFormat.FormatValue(reference.Resolution, new Wavenumbers()) });
        }
    }
    internal sealed class GeneralReferencePropertyLister : ReferencePropertyLister
    {
        public GeneralReferencePropertyLister(IReference referenceSpectrum)
        {
            reference = referenceSpectrum;
        }

        /// <summary>
        /// Only IReference members are available here, so there are no Comment, unit, environment
        /// or resolution rows. Type is added directly because AddUnitProperties needs a
        /// SpectrumBase.
        /// </summary>
        public override ObservableCollection<ItemProperty> ListProperties()
        {
            ObservableCollection<ItemProperty> properties = new ObservableCollection<ItemProperty>
            {
                ReferencePropertyLister.Name(reference)
            };
            ReferencePropertyLister.AddChemicalInfo(properties, reference);
            properties.Add(new ItemProperty() { Name = "Type", Value = reference.ReferenceTypeName });
            ReferencePropertyLister.AddWavelengthRange(properties, reference);

            return properties;
        }

        private IReference reference;
    }



    internal sealed class HITRANReferencePropertyLister : ReferencePropertyLister
    {
        public HITRANReferencePropertyLister(HITRANReferenceSpectrum hitranReference)
        {
            reference = hitranReference;
        }

        /// <summary>
        /// The name is a read-only row rather than an editable one, and the type is fixed text.
        /// This list has no temperature, pressure or resolution rows and ends with the line count.
        /// </summary>
        public override ObservableCollection<ItemProperty> ListProperties()
        {
            ObservableCollection<ItemProperty> properties = new ObservableCollection<ItemProperty>
            {
                new ItemProperty() { Name = "Name", Value = reference.Name },
                new ItemProperty() { Name = "Type", Value = "HITRAN line-by-line" }
            };
            ReferencePropertyLister.AddChemicalInfo(properties, reference);
            ReferencePropertyLister.AddWavelengthRange(properties, reference);
            properties.Add(new ItemProperty() { Name = "Number of Lines", Value = reference.NumberOfLines.ToString() });

            return properties;
        }

        private HITRANReferenceSpectrum reference;
    }

    internal sealed class CrossSectionPropertyLister : ReferencePropertyLister
    {
        public CrossSectionPropertyLister(CrossSection referenceSpectrum)
        {
            reference = referenceSpectrum;
        }

        /// <summary>
        /// Cross sections get the full set of spectrum rows, with Partial Pressure placed between
        /// the environment rows and Resolution.
        /// </summary>
        public override ObservableCollection<ItemProperty> ListProperties()
        {
            ObservableCollection<ItemProperty> properties = new ObservableCollection<ItemProperty>
            {
                ReferencePropertyLister.Name(reference),
                ReferencePropertyLister.Comment(reference)
            };
            ReferencePropertyLister.AddChemicalInfo(properties, reference);
            ReferencePropertyLister.AddUnitProperties(properties, reference);
            ReferencePropertyLister.AddWavelengthRange(properties, reference);
            ReferencePropertyLister.AddEnvironment(properties, reference);
            properties.Add(new ItemProperty() { Name = "Partial Pressure", Value = NumberFormat.FormatValue(reference.PartialPressure_hPa, new HectoPascals()) });
            ReferencePropertyLister.AddResolution(properties, reference);
            return properties;
        }

        private CrossSection reference;
    }

    internal sealed class ReferenceWithAbsorptionInPathPropertyLister : ReferencePropertyLister
    {
        public ReferenceWithAbsorptionInPathPropertyLister(ReferenceWithAbsorptionInPath absorbingReference)
        {
            reference = absorbingReference;
        }

        /// <summary>
        /// Same rows and order as a cross section, with a Path Length row added after Partial
        /// Pressure.
        /// </summary>
        public override ObservableCollection<ItemProperty> ListProperties()
        {
            ObservableCollection<ItemProperty> properties = new ObservableCollection<ItemProperty>
            {
                ReferencePropertyLister.Name(reference),
                ReferencePropertyLister.Comment(reference)
            };
            ReferencePropertyLister.AddChemicalInfo(properties, reference);
            ReferencePropertyLister.AddUnitProperties(properties, reference);
            ReferencePropertyLister.AddWavelengthRange(properties, reference);
            ReferencePropertyLister.AddEnvironment(properties, reference);
            properties.Add(new ItemProperty() { Name = "Partial Pressure", Value = NumberFormat.FormatValue(reference.PartialPressure_hPa, new HectoPascals()) });
            properties.Add(new ItemProperty() { Name = "Path Length", Value = NumberFormat.FormatValue(reference.PathLength_cm, new Centimeter()) });
            ReferencePropertyLister.AddResolution(properties, reference);
            return properties;
        }

        private ReferenceWithAbsorptionInPath reference;
    }
}
