using System.Drawing;
using System.Xml.Linq;
using RalleLin.XML;

namespace RalleLin.Settings
{
    /// <summary>
    /// <para>
    /// This part of the ecosystem deals with the setup and specification of the various drawn graphs
    /// for use within this program.  
    /// </para>
    /// </summary>
	public class GraphSettings : UserSettingsElement
	{
        #region Public Settings-relevant members

        /// <summary>
        /// Color of the plotting area in all displays.
        /// </summary>
        public Color BackgroundColor;

        /// <summary>
        /// Color of the graph grid lines in all displays.
        /// </summary>
        public Color GridColor;

        /// <summary>
        /// Color of the vertical bar in a distance display when
        /// only one graph displays the distance axis.
        /// </summary>
        public Color VBarColor;

        /// <summary>
        /// Color of the horizontal bar in a distance display when 
        /// only the secondary y axis has the distance unit.
        /// </summary>
        public Color HBarColor;

        /// <summary>
        /// Color of the fixed measurement markers.
        /// </summary>
        public Color FixedMarkerColor;

        /// <summary>
        /// Width of the plotted lines.
        /// </summary>
        public uint LineWidth;

        /// <summary>
        /// Grid density in x direction expressed as the number of spaces between
        /// each different dotted line on the x axis
        /// </summary>
        public int gridDensityX;

        /// <summary>
        /// Grid density in Y direction expressed as the number of spaces
        /// between each different dotted line on the y axis.
        /// </summary>
        public int gridDensityY;

        /// <summary>
        /// Truth value controlling the presence of little tic marks along the 
        /// horizontal axis
        /// </summary>
        public bool tickMarksX;

        /// <summary>
        /// Truth value controlling the presence of little tic marks along the 
        /// vertical axis.
        /// </summary>
        public bool tickMarksY;

        /// <summary>
        /// Legend option to be used for the given graph.
        /// </summary>
        public LegendShowOption LegendOption;

        /// <summary>
        /// Selects whether the x-axis labels are shown for only one primary graph or for each primary graph in case more than one graph is shown.
        /// </summary>
        public int SecondaryXAxisOption = 0;

        /// <summary>
        /// Size of the legend font to go towards the display return.
        /// </summary>
        public float LegendFontSizeInPoints;

        /// <summary>
        /// Truth value controlling whether crosses are drawn at the data points.
        /// </summary>
        public bool ShowDataCrosses;

        /// <summary>
        /// Truth value controlling whether the data is plotted with the 
        /// persistence effect to make order of plotting more clear.
        /// </summary>
        public bool EnableDisplayPersistence;


        /// <summary>
        /// Persistence plotting speed setting.
        /// </summary>
        public uint DisplayPersistenceSpeed;


        /// <summary>
        /// Truth value controlling whether dark room mode is active for these graphs.
        /// </summary>
        public bool DarkRoomModeActive;

        #endregion

        #region Internal Worker Functions

        /// <summary>
        /// <para>
        /// Generic functionality to replicate the data from one instance of this class to 
        /// another instance of the same object.
        /// </para>
        /// </summary>
        /// <param name="other"></param>
        private void SetTo(GraphSettings other)
        {
            // This is a plain field-by-field copy. Colors and numbers are value types, so the
            // clone shares no state with the source.
            BackgroundColor = other.BackgroundColor;
            GridColor = other.GridColor;
            VBarColor = other.VBarColor;
            HBarColor = other.HBarColor;
            FixedMarkerColor = other.FixedMarkerColor;
            LineWidth = other.LineWidth;
            gridDensityX = other.gridDensityX;
            gridDensityY = other.gridDensityY;
            tickMarksX = other.tickMarksX;
            tickMarksY = other.tickMarksY;
            EnableDisplayPersistence = other.EnableDisplayPersistence;
            DisplayPersistenceSpeed = other.DisplayPersistenceSpeed;
            ShowDataCrosses = other.ShowDataCrosses;
            LegendOption = other.LegendOption;
            LegendFontSizeInPoints = other.LegendFontSizeInPoints;
            DarkRoomModeActive = other.DarkRoomModeActive;
            SecondaryXAxisOption = other.SecondaryXAxisOption;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Constructor method - just makes sure the object is in a workable initial state (defaults)
        /// </summary>
        public GraphSettings()
        {
            // These are the defaults for a freshly created settings object. Elements that
            // DeSerialize cannot read keep whatever value is set here.
            BackgroundColor = Color.White;
            GridColor = Color.Gray;
            VBarColor = Color.DarkOliveGreen;
            HBarColor = Color.Brown;
            FixedMarkerColor = Color.Red;
            LineWidth = 2;
            // The X grid uses 50 spaces between lines and the Y grid uses 10.
            gridDensityX = 50;
            gridDensityY = 10;
            tickMarksX = true;
            tickMarksY = true;
            LegendOption = LegendShowOption.Off;
            ShowDataCrosses = false;
            EnableDisplayPersistence = false;
            // The persistence speed defaults to 4, but it only takes effect when
            // EnableDisplayPersistence is true.
            DisplayPersistenceSpeed = 4;
            DarkRoomModeActive = false;
        }


        /// <summary>
        /// <para>
        /// Generic functionality to make sure that something replicates itself through whatever automated
        /// system makes use of this function.  The Settings system will use this to provide internal
        /// copies when values need to be recorded for restoration points.
        /// </para>
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            GraphSettings returnMe = new GraphSettings();
            returnMe.SetTo(this);

            return returnMe;
        }


        /// <summary>
        /// <para>
        /// A generic function that allows this object to hand out the name it wishes to be serialized
        /// under.
        /// </para>
        /// </summary>
        /// <returns></returns>
        public virtual string SerializedName() => "GraphSettings";


        /// <summary>
        /// <para>
        /// Allows reflected and reconfigured copies of this data to be regurgitated as structured data via
        /// the XML mechanism of choice.
        /// </para>
        /// </summary>
        /// <returns></returns>
        public virtual XElement Serialize()
        {
            // Colors are stored as a signed 32-bit ARGB integer, so alpha is kept. For example,
            // opaque white is written as -1.
            return new XElement(SerializedName(),
                new XElement("BackgroundColor",
                    BackgroundColor.ToArgb()),
                new XElement("GridColor",
                    GridColor.ToArgb()),
                new XElement("VBarColor",
                    VBarColor.ToArgb()),
                new XElement("HBarColor",
                    HBarColor.ToArgb()),
                new XElement("FixedMarkerColor",
                    FixedMarkerColor.ToArgb()),
                new XElement("LineWidth",
                    LineWidth.ToString("D", System.Globalization.CultureInfo.InvariantCulture)),
                new XElement("GridDensityX",
                    gridDensityX.ToString("D", System.Globalization.CultureInfo.InvariantCulture)),
                new XElement("GridDensityY",
                    gridDensityY.ToString("D", System.Globalization.CultureInfo.InvariantCulture)),
                new XElement("TickMarksX",
                    tickMarksX.ToString()),
                new XElement("TickMarksY",
                    tickMarksY.ToString()),
                new XElement("Persistence",
                    EnableDisplayPersistence.ToString()),
                new XElement("DisplayPersistenceSpeed",
                    DisplayPersistenceSpeed.ToString("D", System.Globalization.CultureInfo.InvariantCulture)),
                new XElement("ShowDataCrosses",
                    ShowDataCrosses.ToString()),
                new XElement("LegendOption",
                    ((int)LegendOption).ToString()),
                new XElement("LegendFontSizeInPoints",
                    LegendFontSizeInPoints.ToString("N", System.Globalization.CultureInfo.InvariantCulture)),
                new XElement("DarkRoomModeActive",
                    DarkRoomModeActive.ToString()),
                new XElement("SecondaryXAxisOption",
                    SecondaryXAxisOption.ToString("D", System.Globalization.CultureInfo.InvariantCulture))
                    
                );
        }

        /// <summary>
        /// <para>
        /// Allows reenactments of previously-serialized versions of this kind of data by pointing at 
        /// existing XML data that is, in fact, 'readable' by the system.
        /// </para>
        /// </summary>
        /// <param name="serialization"></param>
        public virtual void DeSerialize(XElement serialization)
        {
            // The elements are read independently by name, so their order in the file does not
            // matter.
            XElementParser xhookup = new XElementParser(serialization);

            _ = xhookup.TryGetColor("BackgroundColor", out BackgroundColor);
            _ = xhookup.TryGetColor("GridColor", out GridColor);
            _ = xhookup.TryGetColor("VBarColor", out VBarColor);
            _ = xhookup.TryGetColor("HBarColor", out HBarColor);
            _ = xhookup.TryGetColor("FixedMarkerColor", out FixedMarkerColor);
            _ = xhookup.TryGetUInt32Element("LineWidth", out LineWidth);
            _ = xhookup.TryGetInt32Element("GridDensityX", out gridDensityX);
            _ = xhookup.TryGetInt32Element("GridDensityY", out gridDensityY);
            _ = xhookup.TryGetBooleanElement("TickMarksX", out tickMarksX);
            _ = xhookup.TryGetBooleanElement("TickMarksY", out tickMarksY);
            _ = xhookup.TryGetBooleanElement("Persistence", out EnableDisplayPersistence);
            _ = xhookup.TryGetUInt32Element("DisplayPersistenceSpeed", out DisplayPersistenceSpeed);
            _ = xhookup.TryGetBooleanElement("ShowDataCrosses", out ShowDataCrosses);
            _ = xhookup.TryGetBooleanElement("DarkRoomModeActive", out DarkRoomModeActive);
            // Settings saved without it read as 0, which is no secondary x axis.
            _ = xhookup.TryGetInt32Element("SecondaryXAxisOption", out SecondaryXAxisOption);

            // The value is cast only after a successful read. Otherwise the constructor's
            // LegendOption stays in place.
            uint deserializer = 0;
            if(xhookup.TryGetUInt32Element("LegendOption", out deserializer))
            {
                LegendOption = (LegendShowOption) deserializer;
            }

            _ = xhookup.TryGetFloatElement("LegendFontSizeInPoints", out LegendFontSizeInPoints);
        }
        #endregion
    }
}
