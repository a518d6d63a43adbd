using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Permissions;
using System.Collections.Generic;

namespace LinePlot
{


    /// <summary>
    /// Defines the display state of the legend for trace traces. It displays in real time the trace color and the trace label text.
    /// </summary>
    public partial class Legend : IMessageFilter
    {
        #region Members
        [CategoryAttribute("Action")]
        public LegendSave LegendSaveEvent = null;
        [CategoryAttribute("Action")]
        public LegendCancel LegendCancelEvent = null;
        [CategoryAttribute("Action")]
        public LegendResized LegendResizedEvent = null;
        #endregion

        #region Private members
        private string m_lastEditedLabelText;
        private int m_lastEditedTraceIndex;
        #endregion
        //////////////////////////////////////////////////////////////////////
        #region Public members
        public bool Enabled = false;
        public PointF CurrentLocation = new PointF(0, 0);

        public Color BackgroundColor = Color.White;
        public Color BackgroundColorWhenEdit = Color.LightGray;
        public double MarginSpace = 2;

        public enum CursorLocation
        {
            Outside,
            Inside,
            TopLeftCorner,
            TopRightCorner,
            BottomLeftCorner,
            BottomRightCorner,
        }

        private CursorLocation m_currentCursorLocation = CursorLocation.Outside;

        public List<LegendDisplayInfo> Elements = new List<LegendDisplayInfo>();
        public static float LegendMinFontSizeInPoints = 10f;
        public static float LegendMaxFontSizeInPoints = 20f;
        private System.Drawing.Font m_legendFont = null;
        private float m_legendFontSizePointsTarget = 0;
        private static float LegendMinHeightInFractions = 0.075f;
        private static float LegendMaxHeightInFractions = 0.75f;
        private static uint CornerSizeInPixels = 18;
        private bool m_isResized = false;
        private bool m_isInResizeMode = false;
        private TextBox m_editTextBox;
        private SizeF m_currentLegendSize = new SizeF(0.01f, 0.01f);
        private SizeF m_originalLegendSize;

        #endregion

        //////////////////////////////////////////////////////////////////////

        public Legend()
        {
            Enabled = false;

            m_editTextBox = new TextBox();
            m_editTextBox.ImeMode = ImeMode.On;
            m_editTextBox.Width = 200;
            m_editTextBox.Height = 75;
            m_editTextBox.Text = string.Empty;
            m_editTextBox.Visible = false;
            m_editTextBox.KeyDown += OnLegendEditBoxKeyDown;

            m_isInResizeMode = false;
            m_legendFontSizePointsTarget = 0;
        }

        //////////////////////////////////////////////////////////////////////
        #region Public accessor methods
        public string LastEditedLabelText { get => m_lastEditedLabelText; set => m_lastEditedLabelText = value; }
        public int LastEditedTraceIndex { get => m_lastEditedTraceIndex; set => m_lastEditedTraceIndex = value; }

        //! returns true if at least one of the members of the legend is currently in edit mode
        public bool EditMode
        {
            get
            {
                foreach (LegendDisplayInfo element in Elements)
                {
                    if (element.EditMode) return true;
                }

                return false;
            }
        }

        public TextBox EditTextBox { get => m_editTextBox; }
      
        public Font LegendFont
        {
            get
            {
                // On first use the font is built from the target, raised to the minimum only;
                // later reads clamp the target into the min/max range and rebuild the font when
                // its size differs.
                if (null == m_legendFont)
                {
                    var resizeTarget = m_legendFontSizePointsTarget;
                    if(resizeTarget < LegendMinFontSizeInPoints)
                    {
                        resizeTarget = LegendMinFontSizeInPoints;
                    }
                    m_legendFont = new Font(FontFamily.GenericSansSerif, resizeTarget, FontStyle.Regular, GraphicsUnit.Point);
                }
                else if((LegendMinFontSizeInPoints <= m_legendFontSizePointsTarget) && (LegendMaxFontSizeInPoints >= m_legendFontSizePointsTarget) &&
                    (m_legendFontSizePointsTarget != m_legendFont.SizeInPoints))
                {
                    ResizeLegendFontSizePoints(m_legendFontSizePointsTarget);
                }
                else if (LegendMinFontSizeInPoints > m_legendFontSizePointsTarget)
                {
                    ResizeLegendFontSizePoints(LegendMinFontSizeInPoints);
                }
                else if (LegendMaxFontSizeInPoints < m_legendFontSizePointsTarget)
                {
                    ResizeLegendFontSizePoints(LegendMaxFontSizeInPoints);
                }

                return m_legendFont;
            }
        }

        public double LegendFontSizePointsTarget
        {
            get
            {
                return m_legendFontSizePointsTarget;
            }
        }

        public SizeF CurrentSize
        {
            get
            {
                return m_currentLegendSize;
            }
            set
            {
                m_currentLegendSize = value;
            }
        }

        public bool IsInResizeMode
        {
            get
            {
                return m_isInResizeMode;
            }
            set
            {
                m_isInResizeMode = value;
            }
        }

        public bool IsResized
        {
            get
            {
                return m_isResized;
            }
            set
            {
                m_isResized = value;
            }
        }

        public bool IsCursorInCorner
        {
            get
            {
                switch (m_currentCursorLocation)
                {
                    case CursorLocation.TopLeftCorner:
                    case CursorLocation.BottomLeftCorner:
                    case CursorLocation.TopRightCorner:
                    case CursorLocation.BottomRightCorner:
                        {
                            return true;
                        }
                    default:
                        return false;
                }
            }
        }

        public CursorLocation CurrentCursorLocation
        {
            get
            {
                return m_currentCursorLocation;
            }
            set
            {
                m_currentCursorLocation = value;
            }
        }
        #endregion
        #region Public helper methods

        //! returns the screen rectangle of the legend rendered into the plot area of the specified width and height
        public RectangleF GetScreenRect(uint plotWidth, uint plotHeight)
        {
            // Location and size are stored as fractions of the plot, so they scale with it, e.g. X
            // 0.25 on an 800 px plot gives 200 px.
            float legendXpos = (float)(CurrentLocation.X * plotWidth);
            float legendYpos = (float)(CurrentLocation.Y * plotHeight);
            float legendWidth = (float)(m_currentLegendSize.Width * plotWidth);
            float legendHeight = (float)(m_currentLegendSize.Height * plotHeight);
            return new RectangleF(legendXpos, legendYpos, legendWidth, legendHeight);
        }

        public Rectangle GetBottomRightCornerRect(RectangleF legendRect, uint cornerSizePixels)
        {
            Rectangle bottomRightCornerRect = new Rectangle();
            // Each corner square sits inside the legend rectangle, so a legend smaller than the
            // corner size gives overlapping squares.
            bottomRightCornerRect.X = (int)(legendRect.Width + legendRect.X - cornerSizePixels);
            bottomRightCornerRect.Y = (int)(legendRect.Height + legendRect.Y - cornerSizePixels);
            bottomRightCornerRect.Width = (int)cornerSizePixels;
            bottomRightCornerRect.Height = (int)cornerSizePixels;
            return bottomRightCornerRect;
        }

        public Rectangle GetTopLeftCornerRect(RectangleF legendRect, uint cornerSizePixels)
        {
            Rectangle topLeftCornerRect = new Rectangle();
            topLeftCornerRect.X = (int)(legendRect.X);
            topLeftCornerRect.Y = (int)(legendRect.Y);
            topLeftCornerRect.Width = (int)cornerSizePixels;
            topLeftCornerRect.Height = (int)cornerSizePixels;
            return topLeftCornerRect;
        }

        public Rectangle GetTopRightCornerRect(RectangleF legendRect, uint cornerSizePixels)
        {
            Rectangle topRightCornerRect = new Rectangle();
            topRightCornerRect.X = (int)(legendRect.Width + legendRect.X - cornerSizePixels);
            topRightCornerRect.Y = (int)(legendRect.Y);
            topRightCornerRect.Width = (int)cornerSizePixels;
            topRightCornerRect.Height = (int)cornerSizePixels;
            return topRightCornerRect;
        }

        public Rectangle GetBottomLeftCornerRect(RectangleF legendRect, uint cornerSizePixels)
        {
            Rectangle bottomLeftCornerRect = new Rectangle();
            bottomLeftCornerRect.X = (int)(legendRect.X);
            bottomLeftCornerRect.Y = (int)(legendRect.Height + legendRect.Y - cornerSizePixels);
            bottomLeftCornerRect.Width = (int)cornerSizePixels;
            bottomLeftCornerRect.Height = (int)cornerSizePixels;
            return bottomLeftCornerRect;
        }

        //! helper function that checks if this legend is empty or not
        public bool IsEmpty()
        {
            return ((Elements == null) || (0 == Elements.Count));
        }

        public void RegisterData(ICollection<DisplayedLegendInfo> info)
        {
            if (null != info)
            {
                // When the count is unchanged, existing elements are updated in place so their
                // edit state and label backup survive a refresh.
                if (Elements.Count != info.Count) //only recreate the whole legend if the elements amount has changed
                {
                    Elements = new List<LegendDisplayInfo>();
                    LegendDisplayInfo legendDisplayInfo;
                    foreach (DisplayedLegendInfo entry in info)
                    {
                        legendDisplayInfo = new LegendDisplayInfo();
                        legendDisplayInfo.Color = entry.color;
                        legendDisplayInfo.LabelText = entry.label;
                        legendDisplayInfo.LabelPlaceholderText = entry.placeholderLabel;
                        legendDisplayInfo.TraceIdentifyer = entry.identifyer;
                        // A null letter leaves any earlier letter in place rather than clearing
                        // it.
                        if (entry.letter != null)
                        {
                            legendDisplayInfo.TraceLetter = entry.letter;
                        }
                        Elements.Add(legendDisplayInfo);
                    }
                    return;
                }
                else
                {
                    var i = 0;
                    LegendDisplayInfo selectedElement;
                    foreach (DisplayedLegendInfo entry in info)
                    {
                        selectedElement = Elements[i];
                        selectedElement.Color = entry.color;
                        selectedElement.LabelText = entry.label;
                        selectedElement.LabelPlaceholderText = entry.placeholderLabel;
                        selectedElement.TraceIdentifyer = entry.identifyer;
                        if (entry.letter != null)
                        {
                            selectedElement.TraceLetter = entry.letter;
                        }
                        ++i;
                    }
                    return;
                }
            }
        }

        //! this toggles the edit mode for the legend display info on the provided location    
        public void ToggleEdit(uint selectedXPos, uint selectedYPos, uint plotWidth, uint plotHeight)
        {
            //! helper variable that saves the new bool value
            bool newEditModeValue = false;
            LegendDisplayInfo selectedLegendDisplayInfo = FindSelectedLegendDisplayInfo(selectedXPos, selectedYPos, plotWidth, plotHeight);

            //if the selected legend info pointer is null, this just means that the click was done outside of any legend info but still over the legend so don't do anything
            if (null != selectedLegendDisplayInfo)
            {
                //get the current edit mode value, and toggle it
                newEditModeValue = !selectedLegendDisplayInfo.EditMode;

                //if we are entering the edit mode, and one other element is already in edit mode, exit it
                if (newEditModeValue == true)
                {
                    // Ending any other edit first keeps at most one element in edit mode, and it
                    // also removes this filter so the add below registers it once.
                    StopEditMode();
                }
                //set the new edit mode value
                selectedLegendDisplayInfo.EditMode = newEditModeValue;
                if (newEditModeValue)
                {
                    // The message filter lets a click outside the edit box commit the label;
                    // StopEditMode removes it again.
                    Application.AddMessageFilter(this);
                }
            }
        }

        //! This is used to stop the edit legend label if there is one element in edit mode
        public void StopEditMode()
        {
            // The filter is removed even when nothing is being edited, so this is safe to call at
            // any time.
            Application.RemoveMessageFilter(this);
            LegendDisplayInfo editElement = FindTheLegendDisplayInfoInEditMode();
            //null means that no element is in edit mode
            if (null != editElement)
            {
                editElement.EditMode = false;
                editElement.EditStarted = false;
                // The index and text are recorded before save or cancel events fire, so handlers
                // can read them; on cancel the stored text is the unchanged label.
                m_lastEditedTraceIndex = (int)editElement.TraceIdentifyer;
                m_lastEditedLabelText = editElement.LabelText;
            }
        }

        public void Resize(float newXPos, float newYPos, float newWidth, float newHeight, bool autoSizeFont)
        {
            // Ratio of requested to current height in plot fractions, e.g. 0.3 / 0.2 = 1.5; a
            // current height of zero gives an infinite or NaN ratio.
            float legendHeightRatio = (float)(newHeight / m_currentLegendSize.Height);
            // Reading LegendFont here can itself rebuild the cached font toward the current target
            // before the candidate is computed.
            float newSizeCandidate = (float)(LegendFont.Size * legendHeightRatio);
            //check only the height, because the legend will not be higher than the original legend.
            bool isResizeFactorValid = IsResizeFactorValid(legendHeightRatio);
            if (autoSizeFont && isResizeFactorValid)
            {
                // The target is floored at 0.01 so the font size never reaches zero or below; the
                // LegendFont getter then clamps it into the min/max point range.
                m_legendFontSizePointsTarget = Math.Max(0.01f, newSizeCandidate);
            }

            if (isResizeFactorValid)
            {
                SizeF changedSize = new SizeF(newWidth, newHeight);
                m_currentLegendSize = changedSize;
                if (newXPos < 0) //ensure the resized legend doesnt get out of the screen when using the SW corner
                {
                    newXPos = 0;
                }
                else if (newXPos > 1) //ensure the resized legend doesnt get out of the screen when using the NE corner
                {
                    newXPos = 1 - newWidth;
                }


                if (newYPos < 0) //ensure the resized legend doesnt get out of the screen when using the NW corner
                {
                    newYPos = 0;
                }
                else if (newYPos > 1) //ensure the resized legend doesnt get out of the screen when using the SE corner
                {
                    newYPos = 1 - newHeight;
                }
                CurrentLocation.X = newXPos;
                CurrentLocation.Y = newYPos;
                // The resized event fires only after size and location are both committed, and
                // reports the font size in points that will be drawn.
                m_isResized = true;
                if ( LegendResizedEvent != null )
                {
                    LegendResizedEvent( LegendFont.SizeInPoints );
                }
            }
        }

        //! This is used to find the location of the cursor relative to the provided legend
        public CursorLocation GetCursorLocation(uint cursorXpos, uint cursorYpos, uint plotWidth, uint plotHeight)
        {
            CursorLocation curLocation = CursorLocation.Outside;

            Rectangle legendRect = Rectangle.Round(GetScreenRect(plotWidth, plotHeight));
           

            if (IsPositionInsideRectangle(cursorXpos, cursorYpos, legendRect))
            {
                curLocation = CursorLocation.Inside;
                Rectangle bottomRightCornerRect = GetBottomRightCornerRect(legendRect, CornerSizeInPixels);
                Rectangle bottomLeftCornerRect = GetBottomLeftCornerRect(legendRect, CornerSizeInPixels);
                Rectangle topLeftCornerRect = GetTopLeftCornerRect(legendRect, CornerSizeInPixels);
                Rectangle topRightCornerRect = GetTopRightCornerRect(legendRect, CornerSizeInPixels);

                //is it on the bottom right corner?
                if (IsPositionInsideRectangle(cursorXpos, cursorYpos, bottomRightCornerRect))
                {
                    curLocation = CursorLocation.BottomRightCorner;
                }
                    //maybe a top left corner?
                else if (IsPositionInsideRectangle(cursorXpos, cursorYpos, topLeftCornerRect))
                {
                    curLocation = CursorLocation.TopLeftCorner;
                }
                    //maybe a top right corner?
                else if (IsPositionInsideRectangle(cursorXpos, cursorYpos, topRightCornerRect))
                {
                    curLocation = CursorLocation.TopRightCorner;
                }
                    //maybe a bottom left corner?
                else if (IsPositionInsideRectangle(cursorXpos, cursorYpos, bottomLeftCornerRect))
                {
                    curLocation = CursorLocation.BottomLeftCorner;
                }
            }

            // The result is cached so IsCursorInCorner reflects the last hit test.
            m_currentCursorLocation = curLocation;
            return curLocation;
        }
        #endregion
        //! this is used from intercepting the windows messages for the current process, and processes only keyboard and mouse messages
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public virtual bool PreFilterMessage(ref Message message)
        {
            // Only a left click while a label is being edited is handled; all messages are passed
            // on because this always returns false.
            if (EditMode && message.Msg == (int)Win32.WM_LBUTTONDOWN)
            {
                // Clicks inside the edit box must reach it so the caret can move without ending
                // the edit.
                if (IsMouseInsideControl(EditTextBox))
                {
                    return false;
                }
                // A click anywhere else saves the edit exactly as pressing Enter would.
                OnLegendEditBoxKeyDown(this, new KeyEventArgs(Keys.Return));
            }

            return false;
        }

        public void SetLegendFontSizePoints(float fontSizeInPoints)
        {
            m_legendFontSizePointsTarget = fontSizeInPoints;
        }
        #region Private helper methods
        public void RestoreLegendFontSizePoints(float fontSizeInPoints)
        {
            //set the target, and when the legend is drawn into the image, then compare the actual font size. Resize if necessary.
            m_legendFontSizePointsTarget = fontSizeInPoints;
        }

        public bool IsResizeFactorValid(float resizeFactor)
        {
            // The font limits are checked against the target, which Resize updates only after
            // this call.
            if ((m_legendFontSizePointsTarget * resizeFactor < LegendMinFontSizeInPoints) || (m_legendFontSizePointsTarget * resizeFactor > LegendMaxFontSizeInPoints)) //prevent small values when using the bottom corner to resize
            {
                return false;
            }
            else if (m_currentLegendSize.Height * resizeFactor > LegendMaxHeightInFractions)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private void ResizeLegendFontSizePoints(float fontSizeInPoints)
        {
            // A new Font is made only when the size actually changes, keeping the name, style and
            // charset of the current one.
            if ((m_legendFont != null) && (m_legendFont.SizeInPoints != fontSizeInPoints))
            { 
                m_legendFont = new System.Drawing.Font(m_legendFont.Name, fontSizeInPoints, m_legendFont.Style, GraphicsUnit.Point,
                                                           m_legendFont.GdiCharSet, m_legendFont.GdiVerticalFont);
            }
        }

        private void OnLegendEditBoxKeyDown(Object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return) //Enter key has been pressed: Save the label text
            {
                LegendDisplayInfo element = FindTheLegendDisplayInfoInEditMode();

                if (element != null)
                {
                    // Enter copies the edit box text into the element before edit mode ends; the
                    // save event fires even when nothing was being edited.
                    element.LabelText = EditTextBox.Text;
                    StopEditMode();
                }

                if ( LegendSaveEvent != null )
                    LegendSaveEvent();
            }
            else if (e.KeyCode == Keys.Escape) //Escape key has been pressed: Discard the label text
            {
                // Escape ends editing without copying the edit box text, so the label keeps its
                // previous value.
                LegendDisplayInfo element = FindTheLegendDisplayInfoInEditMode();

                if (element != null)
                {
                    StopEditMode();
                }

                if (LegendCancelEvent != null )
                    LegendCancelEvent();
            }
        }

        //! this utility function returns the LegendDisplayInfo structure that is currently selected, or null if none is
        private LegendDisplayInfo FindSelectedLegendDisplayInfo(uint index)
        {
            if (Elements.Count > index)
            {
                return Elements[(int)index];
            }
            else return null;
        }
        //! this utility function accepts the screen coordinates of the legend and computes the item index that is higher from the provided coords
        private LegendDisplayInfo FindSelectedLegendDisplayInfo(uint selectedXPos, uint mouseYPos, uint plotWidth, uint plotHeight)
        {
            RectangleF legendRect = GetScreenRect(plotWidth, plotHeight);

            if (!IsPositionInsideRectangle(selectedXPos, mouseYPos, legendRect))
            {
                // Callers must only pass positions inside the legend; the same strict bounds test
                // as cursor hit testing is applied.
                throw new Exception("WARNING! Position is outside the legend! For some reason you have called the function: Legend::FindSelectedLegendDisplayInfo(), but the position specified is outside the legend area.");
            }
            // Row height is the legend height split evenly and floored, e.g. 100 px over 3 rows
            // gives 33 px, so a click at Y offset 70 picks row 2.
            float internalYPosition = (float)(mouseYPos - legendRect.Y);
            // With no elements this divides by zero, and a legend shorter than its row count gives
            // a zero row height.
            float singleItemLegendHeight = (float)Math.Floor(legendRect.Height / Elements.Count);
            uint itemIndex = (uint)Math.Floor(internalYPosition / singleItemLegendHeight);
            // An index past the last row, which flooring can produce near the bottom edge, yields
            // null rather than an exception.
            return FindSelectedLegendDisplayInfo(itemIndex);
        }

        // this function returns the legend display info that is currently in edit mode, or null if none is
        private LegendDisplayInfo FindTheLegendDisplayInfoInEditMode()
        {
            foreach (LegendDisplayInfo element in Elements)
            {
                if (element.EditMode)
                {
                    return element;
                }
            }
            return null;
        }
        private bool IsPositionInsideRectangle(uint positionX, uint positionY, RectangleF rectangleArea)
        {
            //is the Y position between the top and bottom bounds:
            if ((positionY > rectangleArea.Top) && (positionY < rectangleArea.Bottom))
            {
                //if so, is the X position between the left and right bounds:
                if ((positionX > rectangleArea.Left) && (positionX < rectangleArea.Right))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion //! private helper methods

        //! display state of a single trace entry of the legend
        public class LegendDisplayInfo
        {
            private string m_traceLetter;
            private uint m_traceIdentifyer;
            private string m_labelText;
            private string m_labelPlaceholderText;
            private string m_labelTextBackup;
            private Color m_color;
            private bool m_editStarted;
            private bool m_isEditMode;

            public LegendDisplayInfo()
            {
            }

            public string TraceLetter { get => m_traceLetter; set => m_traceLetter = value; }
            public uint TraceIdentifyer { get => m_traceIdentifyer; set => m_traceIdentifyer = value; }
            public string LabelText { get => m_labelText; set => m_labelText = value; }
            public string LabelPlaceholderText { get => m_labelPlaceholderText; set => m_labelPlaceholderText = value; }
            public string LabelTextBackup { get => m_labelTextBackup; set => m_labelTextBackup = value; }
            public Color Color { get => m_color; set => m_color = value; }
            public bool EditStarted { get => m_editStarted; set => m_editStarted = value; }

            //! entering the edit mode keeps a backup of the current label text
            public bool EditMode
            {
                get
                {
                    return m_isEditMode;
                }
                set
                {
                    m_isEditMode = value;
                    // Only entering edit mode overwrites the backup; leaving it keeps the text
                    // from when editing began.
                    if (value)
                    {
                        m_labelTextBackup = m_labelText;
                    }
                }
            }
        }
    }
} //namespace LinePlot
