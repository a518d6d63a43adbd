using FTSUserInterface.Controls;
using System.Windows;
using System.Windows.Controls;
using RalleLin;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// User interface control displaying the range interval on which analysis takes place.
    /// </summary>
    public partial class AnalysisRangeControl : UserControl
    {
        /// <summary>
        /// The DependencyProperty for the LowValue dependency property.
        /// </summary>
        public static readonly DependencyProperty LowValueProperty =
            DependencyProperty.Register("LowValue",
            typeof(double),
            typeof(AnalysisRangeControl),
            new PropertyMetadata(double.NegativeInfinity, OnLowValueChanged, CoerceNewValue));

        /// <summary>
        /// The DependencyProperty for the HighValue dependency property.
        /// </summary>
        public static readonly DependencyProperty HighValueProperty =
            DependencyProperty.Register("HighValue",
            typeof(double),
            typeof(AnalysisRangeControl),
            new PropertyMetadata(double.PositiveInfinity, OnHighValueChanged, CoerceNewValue));

        /// <summary>
        /// The view model is created in the constructor and never replaced, so the static callbacks
        /// below can always reach it through the owning control.
        /// </summary>
        private AnalysisRangeControlViewModel _viewModel;

        /// <summary>
        /// Creates a new AnalysisRangeControl.
        /// </summary>
        public AnalysisRangeControl()
        {
            InitializeComponent();
            // Created before DataContext is set and before any dependency property can change,
            // because the coerce and change callbacks dereference it.
            _viewModel = new AnalysisRangeControlViewModel();

            SizeChanged += AnalysisRangeControl_SizeChanged;
            DataContext = _viewModel;
            DisplayRangeButton.Visibility = Visibility.Visible;
            MarkerButton.Visibility = Visibility.Visible;
            AutoRangeButton.Visibility = Visibility.Visible;
            MarkerCheckbox.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Sets all buttons to visible or collapsed, depending on the given flag.
        /// </summary>
        /// <param name="hideButtons">True to collapse all buttons so they are invisible and not in the layout. False to 
        /// make buttons visible.</param>
        public void SetVisibilityButtons(bool hideButtons)
        {
            // Collapsed rather than Hidden, so the hidden buttons and the label free their
            // Auto-width grid columns.
            if(hideButtons)
            { //Hide AnalysisRangeButtons
                DisplayRangeButton.Visibility = Visibility.Collapsed;
                MarkerButton.Visibility = Visibility.Collapsed;
                AutoRangeButton.Visibility = Visibility.Collapsed;
                MarkerCheckbox.Visibility = Visibility.Collapsed;
                LabelName.Visibility = Visibility.Collapsed;
            }
            else
            {  //Show AnalysisRangeButtons
                DisplayRangeButton.Visibility = Visibility.Visible;
                MarkerButton.Visibility = Visibility.Visible;
                AutoRangeButton.Visibility = Visibility.Visible;
                MarkerCheckbox.Visibility = Visibility.Visible;
                LabelName.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Gets the view model. Use this to register displays to the control.
        /// </summary>
        public IAnalysisRangeController ViewModel
        {
            get
            {
                return _viewModel;
            }
        }

        /// <summary>
        /// Gets or sets the analyzed range in its unit.
        /// </summary>
        public double LowValue
        {
            get { return (double)GetValue(LowValueProperty); }
            set { SetValue(LowValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the analyzed range in its unit.
        /// </summary>
        public double HighValue
        {
            get { return (double)GetValue(HighValueProperty); }
            set { SetValue(HighValueProperty, value); }
        }

        /// <summary>
        /// Updates the appearance of the control if the range unit changes.
        /// </summary>
        /// <param name="newUnit">The new unit.</param>
        public void SetUnit(Unit newUnit, double excitationWavelength)
        {
            _viewModel.SetUnit(newUnit, excitationWavelength);
        }

        /// <summary>
        /// Every change of LowValue, including the one from coercion, is passed on to the view
        /// model so that both hold the same low edge.
        /// </summary>
        private static void OnLowValueChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            double newValue = (double)e.NewValue;
            (element as AnalysisRangeControl)._viewModel.UpdateLowValue(newValue);
        }

        /// <summary>
        /// Mirrors OnLowValueChanged for the high edge of the range.
        /// </summary>
        private static void OnHighValueChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            double newValue = (double)e.NewValue;
            (element as AnalysisRangeControl)._viewModel.UpdateHighValue(newValue);
        }

        /// <summary>
        /// Both properties share one coercion, which the view model decides. The defaults of
        /// negative and positive infinity therefore also pass through it.
        /// </summary>
        private static object CoerceNewValue(DependencyObject d, object baseValue)
        {
            double newValueInPlot = (double)baseValue;
            return (d as AnalysisRangeControl)._viewModel.CoerceNewValue(newValueInPlot);
        }

        private void AnalysisRangeControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
    }
}
