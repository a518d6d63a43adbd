/*
 * Edits the reference-spectrum calculation parameters that are bound to the window as its
 * DataContext, and stores them between sessions as XML. The constructor binds the parameters
 * passed in and then hands the dialog to DialogConfiguration.Load. Configuration turns those same
 * bound parameters into XML and back, always reading and writing them through DataContext. Start
 * saves the current values through DialogConfiguration.Save and closes with a true result. Cancel
 * closes with false. Choosing an output type shows the optical path-length fields only for output
 * types other than cross sections.
 */
using FTSUserInterface.Controls;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using RalleLin;
using RalleLin.XML;
using DialogConfiguration = FTSUserInterface.DialogConfiguration;
using IConfigurableComponent = FTSUserInterface.IConfigurableComponent;

namespace FTSUserInterface.Dialogs.Spectroscopy
{
    [SuppressMessage( "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Interfacing controls maintain high coupling." )]
    public partial class ReferenceCalculationSetupDialog : Window, IConfigurableComponent
    {
        /// <summary>
        /// Element names used in the saved XML. The setter finds values only under these exact
        /// names, so renaming one makes earlier saved configurations lose that value.
        /// </summary>
        private const string XML_Pressure = "Pressure";
        private const string XML_PartialPressure = "PartialPressure";
        private const string XML_Temperature = "TemperatureInKelvins";
        private const string XML_Resolution = "WavenumberResolution";
        private const string XML_PathLength = "opticalPathLength_cm";
        private const string XML_OutputType = "outputSpectrumType";
        private const string XML_Range = "Range";

        /// <summary>
        /// DataContext is assigned before DialogConfiguration.Load because Configuration gets and
        /// sets the parameters only through DataContext.
        /// </summary>
        public ReferenceCalculationSetupDialog( ReferenceCalculationParameters parameters )
        {
            InitializeComponent();
            DataContext = parameters;

            DialogConfiguration.Load( this );

            PartialPressureLabel.Content = "Partial Pressure of " + parameters.Reference.Name;
        }

        /// <summary>
        /// Each get builds a new element named after the runtime type name. PhysicalValue and range
        /// values write their own child elements, while the scalar settings are added directly.
        /// </summary>
        public XElement Configuration
        {
            get
            {
                var extendedConfiguration = new RalleLin.XML.DialogConfiguration( GetType().Name );
                ReferenceCalculationParameters calculationSettings = CalculationParameters;

                extendedConfiguration.Add( calculationSettings.Pressure.Serialize( XML_Pressure ) );
                extendedConfiguration.Add( calculationSettings.PartialPressure.Serialize( XML_PartialPressure ) );
                extendedConfiguration.Add( calculationSettings.Range.Serialize( XML_Range ) );
                extendedConfiguration.Add( XML_Temperature, calculationSettings.Temperature );
                extendedConfiguration.Add( XML_Resolution, calculationSettings.WavenumberResolution );
                extendedConfiguration.Add( XML_PathLength, calculationSettings.OpticalPathLength );
                // The output type is stored as its integer value and cast back in the setter, so
                // renumbering SpectrumType would change what saved files mean.
                extendedConfiguration.Add( XML_OutputType, (int)calculationSettings.OutputSpectrumType );

                return extendedConfiguration;
            }
            set
            {
                // A null configuration leaves the bound parameters as they are.
                if ( value == null )
                {
                    return;
                }

                // Every element is optional, and a missing one keeps the current value. An
                // ArgumentException from any read stops the remaining reads and skips the
                // rebinding below, with no message shown.
                try
                {
                    var extendedConfiguration = new RalleLin.XML.DialogConfiguration( value );
                    ReferenceCalculationParameters calculationSettings = CalculationParameters;

                    if ( extendedConfiguration.ContainsValue( XML_Pressure ) )
                    {
                        calculationSettings.Pressure = extendedConfiguration.GetValue<PhysicalValue>( XML_Pressure );
                    }

                    if ( extendedConfiguration.ContainsValue( XML_PartialPressure ) )
                    {
                        calculationSettings.PartialPressure = extendedConfiguration.GetValue<PhysicalValue>( XML_PartialPressure );
                    }

                    if ( extendedConfiguration.ContainsValue( XML_Temperature ) )
                    {
                        calculationSettings.Temperature = extendedConfiguration.GetValue<double>( XML_Temperature );
                    }

                    if ( extendedConfiguration.ContainsValue( XML_Resolution ) )
                    {
                        calculationSettings.WavenumberResolution = extendedConfiguration.GetValue<double>( XML_Resolution );
                    }

                    if ( extendedConfiguration.ContainsValue( XML_PathLength ) )
                    {
                        calculationSettings.OpticalPathLength = extendedConfiguration.GetValue<double>( XML_PathLength );
                    }

                    if ( extendedConfiguration.ContainsValue( XML_Range ) )
                    {
                        calculationSettings.Range = extendedConfiguration.GetValue<XAxisRange>( XML_Range );
                    }
                    if ( extendedConfiguration.ContainsValue( XML_OutputType ) )
                    {
                        calculationSettings.OutputSpectrumType = (SpectrumType)extendedConfiguration.GetValue<int>( XML_OutputType );
                    }

                    // Clearing and reassigning DataContext rebinds the controls to the updated parameters.
                    CalculationParameters = null;
                    CalculationParameters = calculationSettings;
                }
                catch ( ArgumentException )
                {
                    //Silent failure, does not need to be reported to user.
                }
            }
        }

        /// <summary>
        /// A typed view of DataContext; the cast throws if DataContext holds some other type.
        /// </summary>
        public ReferenceCalculationParameters CalculationParameters
        {
            get
            {
                return (ReferenceCalculationParameters)DataContext;
            }
            set
            {
                DataContext = value;
            }
        }

        private void Start_Click( object sender, RoutedEventArgs e )
        {
            // The configuration is saved before closing, so the values used for this run become
            // the defaults next time.
            DialogConfiguration.Save( this );

            DialogResult = true;
            Close();
        }

        private void Cancel_Click( object sender, RoutedEventArgs e )
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Returns when no parameters are bound yet, which can happen while InitializeComponent
        /// runs before the constructor sets DataContext.
        /// </summary>
        private void OutputTypeComboBox_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            if ( CalculationParameters == null )
            {
                return;
            }

            // Hidden, unlike Collapsed, keeps the space of the path-length row, so the surrounding
            // layout does not shift when the output type changes.
            Visibility layoutVisibility = CalculationParameters.OutputSpectrumType == SpectrumType.CrossSection ? Visibility.Hidden : Visibility.Visible;

            PathLengthLabel.Visibility = layoutVisibility;
            PathLengthInput.Visibility = layoutVisibility;
            PathLengthInputUnit.Visibility = layoutVisibility;
        }
    }
}
