/*
 * Draws a trace's letter label in the trace's colour and dims it when the trace is hidden.
 * TraceLabelColor and TraceIsShown share one change callback, which rebuilds both brushes. Each
 * brush uses an alpha of 255 when the trace is shown or 128 when it is hidden. The callback picks
 * white or black text to contrast with the background colour.
 */
namespace FTSUserInterface.Controls
{
    using System.Windows;
    using System.Windows.Media;
    using MessageBox=System.Windows.MessageBox;

    /// <summary>
    /// Interaction logic for TraceLabelLetter.xaml
    /// </summary>
    public partial class TraceLabelLetter
    {

        /// <summary>
        ///     Initializes a new instance of the TraceLabelLetter class.
        /// </summary>
        public TraceLabelLetter()
        {
            InitializeComponent();
        }

        #region Dependency properties

        public static readonly DependencyProperty LetterProperty =
            DependencyProperty.Register(
                "Letter",
                typeof(string),
                typeof(TraceLabelLetter),
                new PropertyMetadata("A")
            );

        /// <summary>
        /// Keeps the system control colour until TraceLabelColor or TraceIsShown is set to a
        /// different value, because property-changed callbacks do not run for default values; the
        /// same holds for the foreground brush.
        /// </summary>
        public static readonly DependencyProperty TraceLabelBackgroundBrushProperty =
            DependencyProperty.Register(
                "TraceLabelBackgroundBrush",
                typeof(Brush),
                typeof(TraceLabelLetter),
                new PropertyMetadata(SystemColors.ControlBrush)
            );

        public static readonly DependencyProperty TraceLabelForegroundBrushProperty =
            DependencyProperty.Register(
                "TraceLabelForegroundBrush",
                typeof(Brush),
                typeof(TraceLabelLetter),
                new PropertyMetadata(SystemColors.ControlTextBrush)
            );

        public static readonly DependencyProperty TraceIsShownProperty =
            DependencyProperty.Register(
                "TraceIsShown",
                typeof(bool),
                typeof(TraceLabelLetter),
                new PropertyMetadata(true, OnTraceLabelColorChange)
            );

        /// <summary>
        /// Property for the color of the trace.
        /// </summary>
        public static readonly DependencyProperty TraceLabelColorProperty =
            DependencyProperty.Register(
                "TraceLabelColor",
                typeof(System.Drawing.Color),
                typeof(TraceLabelLetter),
                new PropertyMetadata(System.Drawing.Color.Magenta, OnTraceLabelColorChange)
            );

        public string Letter
        {
            get { return (string)GetValue(LetterProperty); }
            set { SetValue(LetterProperty, value); }
        }
        public System.Drawing.Color TraceLabelColor
        {
            get { return (System.Drawing.Color)GetValue(TraceLabelColorProperty); }
            set { SetValue(TraceLabelColorProperty, value); }
        }
        public Brush TraceLabelBackgroundBrush
        {
            get { return (Brush)GetValue(TraceLabelBackgroundBrushProperty); }
            set { SetValue(TraceLabelBackgroundBrushProperty, value); }
        }
        public Brush TraceLabelForegroundBrush
        {
            get { return (Brush)GetValue(TraceLabelForegroundBrushProperty); }
           // Only this class sets the brush, from OnTraceLabelColorChange.
           private set { SetValue(TraceLabelForegroundBrushProperty, value); }
        }
        public bool TraceIsShown
        {
            get { return (bool)GetValue(TraceIsShownProperty); }
            set { SetValue(TraceIsShownProperty, value); }
        }
        #endregion // Dependency properties

        private static void OnTraceLabelColorChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {            
            var label = source as TraceLabelLetter;
            var traceColor = label.TraceLabelColor;
            var traceTransparency = label.TraceTransparency;

            // White text (255) only when red and green are both under 150, otherwise black; blue
            // is ignored. Magenta (255, 0, 255) gets black text and dark blue (0, 0, 139) gets
            // white.
            var secondColor = 0;
            if (traceColor.R < 150 && traceColor.G < 150)
            {
                secondColor = 255;
            }
            // The alpha of the System.Drawing colour is dropped in favour of TraceTransparency,
            // and both brushes share that alpha.
            label.TraceLabelBackgroundBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(traceTransparency, traceColor.R, traceColor.G, traceColor.B));
            label.TraceLabelForegroundBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(traceTransparency, (byte)secondColor, (byte)secondColor, (byte)secondColor));
        }

        private byte TraceTransparency
        {
            get
            {
                return TraceIsShown ? (byte)255 : (byte)128;
            }
        }
    }
}
