/*
 * Shows an ORR analysis result as a WPF control, and renders its title into a screenshot. Setup
 * must run before PrintDisplay or GetPosition, because both read the view model that Setup stores
 * and also makes the XAML binding source. PrintDisplay draws only a title strip. GetPosition
 * reports where the view model's own view sits on screen.
 */
using FTSUserInterface.Controls;
using FTSUserInterface.Dialogs.Components;
using FTSUserInterface.MainWindow;
using FTSUserInterface.Printing;
using FTSUserInterface.Properties;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using RalleLin;

namespace FTSUserInterface.Analysis {
    /// <summary>
    /// Interaction logic for ORRView.xaml
    /// </summary>
    public partial class ORRView : System.Windows.Controls.UserControl, IAnalysisResultView, IWindowFormsCompatibleView, IPrintableUserControl{
        /// <summary>
        /// Null until Setup runs. PrintDisplay and GetPosition dereference it without a check.
        /// </summary>
        ORRViewModel _viewModel;

        public IAnalysisArea AnalysisArea { get; set; }

        public System.Windows.FrameworkElement WPFComponent => this;

        public ORRView(){
            InitializeComponent();
            SizeChanged += ORRView_SizeChanged;
        }

        /// <summary>
        /// Rejects a null view model with ArgumentNullException. Otherwise it keeps the model and
        /// makes it the DataContext, so bindings in the XAML resolve against it.
        /// </summary>
        internal void Setup(ORRViewModel viewModel){
            if (viewModel == null) {
                throw new ArgumentNullException("viewModel", "The view model must not be null when setting up ORR analysis view.");
            }
            _viewModel = viewModel;
            DataContext = _viewModel;
        }
        private void ORRView_SizeChanged(object sender, SizeChangedEventArgs e){
        }

        /// <summary>
        /// Builds a white bitmap plotWidth wide and ScreenshotTitleHeight tall, writes the title at
        /// its top-left, and copies it onto g at (1, 1). plotHeight is not used here.
        /// </summary>
        public void PrintDisplay(Graphics g, uint plotWidth, uint plotHeight, ScreenShotOptions screenshotOptions)
        {
            using(var titleBmp = new Bitmap((int)plotWidth, _viewModel.ScreenshotTitleHeight)) {
                using(var titleGraphics = Graphics.FromImage(titleBmp)) {
                    using(var brush = new Font(screenshotOptions.fontFamily, screenshotOptions.titleFontSize)){
                        titleGraphics.Clear(System.Drawing.Color.White);
                        // AnalysisTitle ends with a space, so the letter reads as a separate word,
                        // e.g. "ORR on Spectrum " + "B" gives "ORR on Spectrum B".
                        string text = _viewModel.AnalysisTitle + _viewModel.AnalysisLetter;
                        titleGraphics.DrawString(text, brush, System.Drawing.Brushes.Black, new System.Drawing.Point(0, 0)); 
                        titleGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;  
                        g.DrawImage(titleBmp, 1, 1); //zeichnet die Titlegraphic oben links rein
                    }
                }
            }
        }

        public System.Drawing.Point GetPosition(System.Drawing.Point point, System.Drawing.Size size) {
            // The point and size arguments are ignored. The result is the screen position of the
            // top-left corner of the view model's View, with fractions cut off by the int casts.
            var point1 = _viewModel.View.WPFComponent.PointToScreen(new System.Windows.Point(0, 0));
            return new System.Drawing.Point((int)point1.X, (int)point1.Y);
        }



    }
}
