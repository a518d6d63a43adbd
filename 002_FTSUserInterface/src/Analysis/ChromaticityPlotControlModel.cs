using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using FTSUserInterface.Colors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// This class is for binding data to the corresponding UI element, i.e for the color space chromaticity plot
    /// </summary>
    internal sealed class ChromaticityPlotControlModel : Dialogs.NotifyPropertyChangeBase, IChromaticityPlotControl
    {
        /// <summary>
        /// The measured point, in the units of the current plot axes.
        /// </summary>
        PointF selectedColor;
        ColorSpace _selectedColorSpace;

        /// <summary>
        /// The current CIE plot in use.
        /// </summary>
        CIE19XXPlot cie19xxPlot;

        /// <summary>
        /// Create a new instance of the class <see cref="ChromaticityPlotControlModel"/>
        /// </summary>
        public ChromaticityPlotControlModel()
        {
            // The plot object must exist before SelectedColorSpace is set, because its setter
            // redraws using it.
            cie19xxPlot = new CIE1931Plot();
            XgridOffset = cie19xxPlot.XAxisOffset;
            YgridOffsetTop = cie19xxPlot.YAxisOffset;
            SelectedColorSpace = ColorSpace.CIE1931;      }
        /// <summary>
        /// Update all the visualisation elements. (Only for this color view model)
        /// </summary>
        /// <remarks>
        /// The visualisation will be updated if there is any change in canvas width, Canvas height and Color Space is changed
        /// The result from this function are the values for: ColorImageSource, EllipseX, EllipeY, Vertical line coordinates, Horizontal line coordinates, 
        /// BackgroundImageWidth, BackgroundImageHeight (keeping a buffer from right of the canvas), 
        /// Buffer left and right of the Canvas element: XgridOffset, YgridHeight, YgridHeightMax06, YgridHeightMax09, YgridOffsetTop, 
        /// XgridHeight, XgridWidthMax07, XgridWidth, 
        /// </remarks>
        private void UpdatePlot()
        {
            // Order matters: SetXandYaxis replaces cie19xxPlot, which DrawOnCanvas and the ellipse
            // position then use.
            SetBackgroundImage();
            SetXandYaxis();
            DrawOnCanvas();
            UpdateEllipsePosition();
        }

        /// <summary>
        /// Get or set the active color space CIE plot
        /// </summary>
        public ColorSpace SelectedColorSpace
        {
            get { return _selectedColorSpace; }
            set
            {
                // Every assignment redraws, even when the value is the same.
                _selectedColorSpace = value;
                UpdatePlot();
            }
        }

        /// <summary>
        /// Setting an image source that will be presented in the ColorAnalysisResultView
        /// </summary>
        private BitmapImage _ColorImageSource;
        public BitmapImage ColorImageSource
        {
            get { return _ColorImageSource; }
            // No change notice here; SetBackgroundImage raises it after each rebuild.
            set { _ColorImageSource = value;
            }
        }

        /// <summary>
        /// Convert the background image from a Bitmap to a BitmapImage.
        /// </summary>
        /// <param name="myBmp"></param>
        /// <returns></returns>
        private static BitmapImage ConvertToBitmapImage(Bitmap myBmp)
        {
            using (var memory = new MemoryStream())
            {
                myBmp.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                // Rewind the stream, or the decoder would start reading at the end.
                memory.Position = 0;
                var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memory;
                // OnLoad decodes the image right away, so the BitmapImage still works after the
                // using block disposes the stream.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                return bitmapImage;
            }
        }

        /// <summary>
        /// Set and get the background image width. With a buffer on the right
        /// </summary>
        private double _BackgroundImageWidth;
        public double BackgroundImageWidth
        {
            get { return _BackgroundImageWidth;}
            set { _BackgroundImageWidth = value;
            NotifyPropertyChanged("BackgroundImageWidth");
            }
        }

        /// <summary>
        /// Set and get the background image height. With a buffer on the bottom
        /// </summary>
        private double _BackgroundImageHeight;
        public double BackgroundImageHeight
        {
            get { return _BackgroundImageHeight; }
            set { _BackgroundImageHeight = value;
            NotifyPropertyChanged("BackgroundImageHeight");
            }
        }

        /// <summary>
        /// Setting the background image depending on which color space is used
        /// </summary>
        private void SetBackgroundImage()
        {
            switch (SelectedColorSpace)
            {
                case ColorSpace.CIE1931:
                    // An unknown color space keeps the previous image and sends no notice.
                    Create1931Bitmap();
                    NotifyPropertyChanged("ColorImageSource");
                    break;
                case ColorSpace.CIE1960:
                    Create1960Bitmap();
                    NotifyPropertyChanged("ColorImageSource");
                    break;
                case ColorSpace.CIE1976:
                    Create1976Bitmap();
                    NotifyPropertyChanged("ColorImageSource");
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Uploads and convert to BitmapImage for CIE 1931.
        /// </summary>
        private void Create1931Bitmap()        {
            using (Bitmap firstBitmap = new Bitmap(Properties.Resources.CIE1931))
            {
                ColorImageSource = ConvertToBitmapImage(firstBitmap);
            }
        }
        /// <summary>
        /// Uploads and convert to BitmapImage for CIE 1960.
        /// </summary>
        private void Create1960Bitmap()
        {
            using (Bitmap firstBitmap = new Bitmap(Properties.Resources.CIE1960))
            {
                ColorImageSource = ConvertToBitmapImage(firstBitmap);
            }
        }
        /// <summary>
        /// Uploads and convert to BitmapImage for CIE 1976.
        /// </summary>
        private void Create1976Bitmap()
        {
            using (Bitmap firstBitmap = new Bitmap(Properties.Resources.CIE1976))
            {
                ColorImageSource = ConvertToBitmapImage(firstBitmap);
            }
        }

        /// <summary>
        /// Update the ellipse position when there is a change with canvas widht, height and selected point.
        /// </summary>
        private void UpdateEllipsePosition()
        {
            // Scales from axis units to pixels. The offsets 8 and 9 move the 16-pixel ellipse so
            // its centre is near the point. For example, a width of 605, MaxXAxis 0.8 and X 0.3
            // give 605/0.8*0.3-8 ≈ 218.9.
            EllipseXAxis = (CanvasActualWidth / cie19xxPlot.MaxXAxis) * selectedColor.X - 8;
            // Y is flipped here; the bottom of the canvas matches Y = 0.
            EllipseYAxis = CanvasActualHeight - (CanvasActualHeight / cie19xxPlot.MaxYAxis) * selectedColor.Y - 9;
        }

        /// <summary>
        /// Setting the selected point that is out from the camera (where the specturm locks)
        /// </summary>
        public PointF SelectedPoint
        {
            get
            {
                // PointF is a value type, so the getter already returns a copy.
                PointF xAx = selectedColor;
                PointF color = new PointF(xAx.X, xAx.Y);
                return color;
            }
            set
            {
                selectedColor = value;
                // Only the marker moves; the background and grid are not redrawn.
                UpdateEllipsePosition();
            }
        }

        /// <summary>
        /// Set and get the X axis values.
        /// </summary>
        private double _EllipseXAxis;
        public double EllipseXAxis
        {
            get { return _EllipseXAxis; }
            set { _EllipseXAxis = value;
            NotifyPropertyChanged("EllipseXAxis");
            }
        }
        /// <summary>
        /// Set and get the Y axis values.
        /// </summary>
        private double _EllipseYAxis;
        public double EllipseYAxis
        {
            get { return _EllipseYAxis; }
            set { _EllipseYAxis = value;
            NotifyPropertyChanged("EllipseYAxis");
            }
        }

        /// <summary>
        /// Setting the canvas source where the lines and digits will be draw.
        /// </summary>
        private Canvas _canvasSource;
        public Canvas CanvasSource
        {
            get { return _canvasSource; }
            set
            {
                _canvasSource = value;
                NotifyPropertyChanged("CanvasSource");
            }
        }

        /// <summary>
        /// Draw all line and digits in the canvas, i.e get a canvas with all content
        /// and setting it as a CanvasSource
        /// </summary>
        private void DrawOnCanvas() {
            if (_canvasSource != null) {
                // The old children are cleared even though a new canvas replaces it, so a
                // presenter still showing the old canvas goes blank.
                _canvasSource.Children.Clear();
            }

            Canvas tmpCanvas = new Canvas();
            if (cie19xxPlot.NrOfVerticalLines > 0) {
                foreach (Line line in CreateVerticalLines()) {
                    tmpCanvas.Children.Add(line);
                }
            }

            if (cie19xxPlot.NrOfHorizontalLines > 0) {
                foreach (Line line in CreateHorizontalLines()) {
                    tmpCanvas.Children.Add(line);
                }
            }

            if (cie19xxPlot.getCIE19XXNmPlot() != null) {
                foreach (TextBlock numb in AddGamutNumbers()) {
                    tmpCanvas.Children.Add(numb);
                }
            }
            // The gray curve is added last so it is drawn on top of the grid and labels.
            tmpCanvas.Children.Add(AddWhiteLineToCanvas());

            if (tmpCanvas != null)
            {
                _canvasSource = tmpCanvas;
            }
            NotifyPropertyChanged("CanvasSource");
        }

        /// <summary>
        /// Set and get the canvas width.
        /// </summary>
        private double _canvasWidth;
        public double CanvasActualWidth
        {
            get { return _canvasWidth; }
            set { _canvasWidth = value;
            // Only a width change redraws; setting the height alone does not. That is why the view
            // sets height before width.
            UpdatePlot();
            }
        }

        /// <summary>
        /// Create the vertical lines.
        /// </summary>
        /// <returns></returns>
        private Line[] CreateVerticalLines()
        {
            // The plot object receives the full canvas width and uses it to work out the spacing
            // between lines.
            cie19xxPlot.DistanceBetweenVerticalLines = _canvasWidth;
            Line[] lineArray = new Line[cie19xxPlot.NrOfVerticalLines];
            for (int j = 0; j < cie19xxPlot.NrOfVerticalLines; j++)
            {
                Line line = new Line();
                line.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x00, 0x00, 0x00)); // Black Intensity 00
                line.StrokeThickness = 0.5;
                line.StrokeDashArray = new DoubleCollection { 4, 4 };
                // The first line is one spacing in from the left edge, so no line sits at 0.
                line.X1 = cie19xxPlot.DistanceBetweenVerticalLines + (cie19xxPlot.DistanceBetweenVerticalLines * j);
                line.Y1 = 0;
                line.X2 = cie19xxPlot.DistanceBetweenVerticalLines + (cie19xxPlot.DistanceBetweenVerticalLines * j);
                line.Y2 = CanvasActualHeight;
                lineArray[j] = line;
            }
            return lineArray;
        }

        /// <summary>
        /// Create the horizontal lines.
        /// </summary>
        /// <returns></returns>
        private Line[] CreateHorizontalLines()
        {
            cie19xxPlot.DistanceBetweenHorizontalLines = _canvasHeight;
            Line[] lineArray = new Line[cie19xxPlot.NrOfHorizontalLines];
            for (int j = 0; j < cie19xxPlot.NrOfHorizontalLines; j++)
            {
                Line line = new Line();
                line.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x00, 0x00, 0x00)); // Black Intensity 00
                line.StrokeThickness = 0.5;
                line.StrokeDashArray = new DoubleCollection { 4, 4 };
                line.X1 = 0;
                line.Y1 = cie19xxPlot.DistanceBetweenHorizontalLines + (j * cie19xxPlot.DistanceBetweenHorizontalLines);
                line.X2 = CanvasActualWidth;
                line.Y2 = cie19xxPlot.DistanceBetweenHorizontalLines + (j * cie19xxPlot.DistanceBetweenHorizontalLines);
                lineArray[j] = line;
            }
            return lineArray;
        }

        /// <summary>
        /// Set and get the canvas height.
        /// </summary>
        private double _canvasHeight;
        public double CanvasActualHeight
        {
            get { return _canvasHeight; }
            set { _canvasHeight = value;
            }
        }

        /// <summary>
        /// Set and get the height of the Ygrid
        /// </summary>
        private double _YgridHeight;
        public double YgridHeight
        {
            get { return _YgridHeight; }
            set
            {
                // The value given is the canvas height. The grid cell height comes from it after
                // subtracting the top offset and a 7-pixel margin, divided by the number of lines.
                // For example, (605-40-7)/9 = 62.
                _YgridHeight = (value - YgridOffsetTop - 7) / cie19xxPlot.NrOfHorizontalLines;
                NotifyPropertyChanged("YgridHeight");
            }
        }
        /// <summary>
        /// Set and get the heigt of the YgridHeat, for the wavelength 650-665
        /// </summary>
        private double _YgridHeightMax06;
        public double YgridHeightMax06
        {
            get { return _YgridHeightMax06; }
            set { _YgridHeightMax06 = value;
            NotifyPropertyChanged("YgridHeightMax06");
            }
        }
        /// <summary>
        /// Set and get the heigt of the YgridHeat, for the wavelength 670-675 and 6780
        /// </summary>
        private double _YgridHeightMax09;
        public double YgridHeightMax09
        {
            get { return _YgridHeightMax09; }
            set { _YgridHeightMax09 = value;
            NotifyPropertyChanged("YgridHeightMax09");
            }
        }
        /// <summary>
        /// Set and get the y-grid offset Top.
        /// </summary>
        private double _YgridOffsetTop;
        public double YgridOffsetTop
        {
            get { return _YgridOffsetTop; }
            set { _YgridOffsetTop = value;
            NotifyPropertyChanged("YgridOffsetTop");
            }
        }

        /// <summary>
        /// Set and get x grid width for max07.
        /// </summary>
        private double _XgridWidthMax07;
        public double XgridWidthMax07
        {
            get { return _XgridWidthMax07; }
            set { _XgridWidthMax07 = value;
            NotifyPropertyChanged("XgridWidthMax07");
            }
        }
        /// <summary>
        /// Set and get x grid width.
        /// </summary>
        private double _XgridWidth;
        public double XgridWidth
        {
            get { return _XgridWidth; }
            // The same rule as YgridHeight, with a 10-pixel right margin taken away.
            set { _XgridWidth = ((value - XgridOffset-10) / cie19xxPlot.NrOfVerticalLines); 
            NotifyPropertyChanged("XgridWidth");
            }
        }
        /// <summary>
        /// Add the gamut numbers
        /// </summary>
        ///  The height and width are scaled according to amount of CIE.
        ///
        /// <returns></returns>
        private TextBlock[] AddGamutNumbers()
        {
            // The width and height factors swap between 1931 and the other spaces, so the label
            // positions follow each plot's own axis convention.
            double tmpValueYAxis = CanvasActualWidth / cie19xxPlot.MaxYAxis;
            double tmpValueXAxis = CanvasActualHeight / cie19xxPlot.MaxXAxis;
            if (SelectedColorSpace == ColorSpace.CIE1931)
            {
                tmpValueYAxis = CanvasActualWidth / cie19xxPlot.MaxXAxis;
                tmpValueXAxis = CanvasActualHeight / cie19xxPlot.MaxYAxis;
            }
            CIE19XXNmPlot[] nmNumber = cie19xxPlot.getCIE19XXNmPlot();
            TextBlock[] textBlock = new TextBlock[nmNumber.Count()];
            for (int j = 0; j < nmNumber.Count(); j++)
            {
                TextBlock tmpText = new TextBlock();
                tmpText.FontSize = 16;
                tmpText.Foreground = System.Windows.Media.Brushes.DarkRed;
                tmpText.Text = nmNumber[j].Nm.ToString();
                Canvas.SetLeft(tmpText, (nmNumber[j].NmXposition * tmpValueYAxis));
                Canvas.SetTop(tmpText, (nmNumber[j].NmYposition * tmpValueXAxis));
                textBlock[j] = tmpText;
            }
            return textBlock;
        }
        /// <summary>
        /// Set and get x grid offset
        /// </summary>
        private double _XgridOffset;
        public double XgridOffset
        {
            get { return _XgridOffset; }
            set { _XgridOffset = value; 
            NotifyPropertyChanged("XgridOffset");
            }
        }
        /// <summary>
        /// Setting the distance for the y axis
        /// </summary>
        /// <remarks>
        /// The distance is setting differently depending on if it is a max number 0,6, 0,9 or 
        /// to set it to its default values
        /// </remarks>
        private void SetXandYaxis() {
            switch (SelectedColorSpace)
            {
                case ColorSpace.CIE1931:
                    // A new plot object is created on every redraw, so any spacing set on the old
                    // one is dropped.
                    cie19xxPlot = new CIE1931Plot();
                    XgridOffset = cie19xxPlot.XAxisOffset;
                    YgridOffsetTop = cie19xxPlot.YAxisOffset;
                    SetNewValues();
                    // Only 1931 uses both capped heights and the capped width; 1976 uses only
                    // Max06, and 1960 uses none.
                    YgridHeightMax06 = YgridHeight;
                    YgridHeightMax09 = YgridHeight;
                    XgridWidthMax07 = XgridWidth;
                    break;
                case ColorSpace.CIE1960:
                    cie19xxPlot = new CIE1960Plot();
                    XgridOffset = cie19xxPlot.XAxisOffset;
                    YgridOffsetTop = cie19xxPlot.YAxisOffset;
                    SetNewValues();
                    YgridHeightMax06 = 0;
                    YgridHeightMax09 = 0;
                    XgridWidthMax07 = 0;
                    break;
                case ColorSpace.CIE1976:
                    cie19xxPlot = new CIE1976Plot();
                    XgridOffset = cie19xxPlot.XAxisOffset;
                    YgridOffsetTop = cie19xxPlot.YAxisOffset;
                    SetNewValues();
                    YgridHeightMax06 = YgridHeight;
                    YgridHeightMax09 = 0;
                    XgridWidthMax07 = 0;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Sets and get the new values for the background image height and width, Y grid height and X grid width.
        /// </summary>
        private void SetNewValues()
        {
            // Before the first layout the size is 0, so the grid values keep their earlier values
            // and the divisions are avoided.
            if ((_canvasWidth > 0) && (_canvasHeight > 0))
            {
                BackgroundImageWidth = _canvasWidth - cie19xxPlot.BackgroundImageOffsetWidth;
                BackgroundImageHeight = _canvasHeight - cie19xxPlot.BackgroundImageOffsetHeight;
                YgridHeight = _canvasHeight;
                XgridWidth = _canvasWidth;
            }
        }

        private System.Windows.Shapes.Path AddWhiteLineToCanvas()
        {
            //Curve points
            System.Windows.Point[] curvePoints = cie19xxPlot.getGrayLinePoint();

            // Create a figure that will start at the first point.
            PathFigure myPathFigure = new PathFigure();
            // The plot must give at least four points: a start point and three points for one
            // cubic Bezier segment.
            myPathFigure.StartPoint = new System.Windows.Point(curvePoints[0].X, curvePoints[0].Y);

            PolyBezierSegment crv = new PolyBezierSegment();
            for (int i = 1; i <= 3; i++)
            {
                crv.Points.Add(new System.Windows.Point(curvePoints[i].X, curvePoints[i].Y));
            }

            // Add the bezier segment
            var segments = new PathSegmentCollection();
            segments.Add(crv);

            // Create a figures.
            myPathFigure.Segments = segments;
            var figures = new PathFigureCollection();
            figures.Add(myPathFigure);

            // Create a drawing.
            PathGeometry myPathGeometry = new PathGeometry();
            myPathGeometry.Figures = figures;
            System.Windows.Shapes.Path path = new System.Windows.Shapes.Path()
            {
                Stroke = new SolidColorBrush(System.Windows.Media.Brushes.Gray.Color),
                StrokeThickness = 2,
                Height = cie19xxPlot.GrayLineHeight,
                Width = cie19xxPlot.GrayLineWidth,
                Stretch = System.Windows.Media.Stretch.Fill,
                Data = myPathGeometry
            };
            Canvas.SetLeft(path, cie19xxPlot.GrayLineCanvasLeft);
            Canvas.SetTop(path, cie19xxPlot.GrayLineCanvasTop);
            return path;
        }


    }
}
