/*
 * Keeps a threshold number box and its unit label in step with a threshold value held outside the
 * controller. Reads go through the ThresholdGetter passed in, while writes are announced through
 * OnThresholdChanged rather than stored. Every read and every outgoing value passes through
 * MakeSanityCheckOfThreshold. The box may show the value with an SI prefix, and the prefix orders
 * recorded at display time scale typed values back. A button that copies a level marker's position
 * is enabled only while a registered display has an enabled level marker.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Formatting;
using RalleLin.UserInterface;

using System.Diagnostics.CodeAnalysis;
namespace FTSGUIController
{
    [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1633:FileMustHaveHeader", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    internal class ThresholdSelectorController : IDisplayAwareController
    {
        /// <summary>
        /// This event is raised when the user changes the threshold settings.
        /// </summary>
        public event ThresholdChangedNotification OnThresholdChanged;

        /// <summary>
        /// The getter sanitizes on every read, so callers never get NaN, infinity or a null unit
        /// from this property.
        /// </summary>
        public PhysicalValue CurrentThreshold
        {
            get
            {
                PhysicalValue value = m_GetThresholdValue();
                GC.KeepAlive(this);
                return MakeSanityCheckOfThreshold(value);
            }

            set
            {
                // The setter stores nothing: it only sanitizes and raises OnThresholdChanged.
                // Later reads reflect the change only if the listener updates what the getter
                // returns.
                value = MakeSanityCheckOfThreshold(value);
                ThresholdChangedNotification h = OnThresholdChanged;
                if (null != h)
                {
                    h((PhysicalValue)(value));
                }
            }
        }

        public ThresholdSelectorController(ThresholdGetter thresholdGetter)
        {
            m_updatingInterface = false;
            m_GetThresholdValue = thresholdGetter;
            // A zero value with a null unit differs from any sanitized threshold, whose unit is
            // set, so the first UpdateDisplayedThreshold sees a change.
            PhysicalValue value = new PhysicalValue(0, (Unit)null);
            m_lastDisplayedThresholdValue = value;
            // The handler is kept in a field so that the same delegate instance can be detached
            // and reattached around programmatic updates of the box.
            m_updateNudEvent = nud_Threshold_ValueChanged;
        }

        public void RegisterThresholdSelector(System.Windows.Forms.NumericUpDown thresholdSelector)
        {
            m_nud_Threshold = thresholdSelector;
            // The box accepts ±1,000,000 with five decimal places. The value written there is
            // already scaled by the chosen SI prefix.
            m_nud_Threshold.Minimum = (decimal)-1000000.0;
            m_nud_Threshold.Maximum = (decimal)1000000.0;
            m_nud_Threshold.DecimalPlaces = 5;
            m_nud_Threshold.ValueChanged += m_updateNudEvent;
            GC.KeepAlive(this);
        }

        public void RegisterThresholdUnitLabel(System.Windows.Forms.Label thresholdUnitLabel)
        {
            m_lbl_ThresholdUnit = thresholdUnitLabel;
        }

        public void RegisterGetThresholdFromMarkerButton(System.Windows.Forms.Button getThresholdFromMarkerButton)
        {
            m_btnGetThresholdFromMarker = getThresholdFromMarkerButton;
            m_btnGetThresholdFromMarker.Click += btnGetThresholdFromMarker_Click;
            UpdateGetThresholdFromMarkerButton();
        }

        public virtual void RegisterDisplay(IDisplay display)
        {
            m_display = display;
            {
                m_display.OnLevelMarkerMove += OnLevelMarkerMoved;
            }

            UpdateGetThresholdFromMarkerButton();
        }

        public void UpdateDisplayedThreshold()
        {
            PhysicalValue value = CurrentThreshold;
            // Skips all UI work when neither the number nor the unit has changed since the last
            // refresh.
            if (value.value != m_lastDisplayedThresholdValue.value || value.unit != m_lastDisplayedThresholdValue.unit)
            {
                m_lastDisplayedThresholdValue = value;
                double newValue = value.value;
                string unitText = string.Concat("[", value.unit.ToString(), "]");
                // For units that take SI prefixes, a prefix is chosen for the value and the number
                // is scaled to it. The unit's own order and the chosen order are kept so that
                // nud_Threshold_ValueChanged can undo the scaling.
                if (value.unit.CanUseSIPrefix())
                {
                    m_thresholdInputPrefixOrder = value.unit.PrefixOrder();
                    m_thresholdPrefixOrder = NumberFormat.GetSuitablePrefixOrder(value.value, value.unit.PrefixOrder());
                    newValue = NumberFormat.ScaleValueToNewPrefixOrder(value.value, value.unit, m_thresholdPrefixOrder);
                    unitText = string.Concat(string.Concat("[", Unit.GetSIPrefix(m_thresholdPrefixOrder)), value.unit.ToStringWithoutPrefix(), "]");
                }
                else
                {
                    // Without prefixes both orders are 0, so typed values are used unscaled (10^0
                    // = 1).
                    m_thresholdInputPrefixOrder = 0;
                    m_thresholdPrefixOrder = 0;
                }

                // Detaching the handler stops this programmatic write from being taken as user
                // input and raising another threshold change.
                m_nud_Threshold.ValueChanged -= m_updateNudEvent;
                try
                {
                    decimal newValue_decimal = (decimal)newValue;
                    WinFormUtil.SetValueOfNud(m_nud_Threshold, newValue_decimal);
                }
                catch (System.OverflowException)
                {
                    // A number outside decimal range shows as 0 in the box.
                    WinFormUtil.SetValueOfNud(m_nud_Threshold, 0m);
                }

                m_nud_Threshold.ValueChanged += m_updateNudEvent;
                if (null != unitText)
                {
                    System.Windows.Forms.Label ui_lbl_ThresholdUnit = m_lbl_ThresholdUnit;
                    // The label is optional and is only rewritten when its text differs.
                    if (null != ui_lbl_ThresholdUnit && !unitText.Equals(ui_lbl_ThresholdUnit.Text))
                    {
                        m_lbl_ThresholdUnit.Text = unitText;
                    }
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Builds the bracketed unit text from the second element that FormatValueSeparateUnit
        /// returns for the current threshold.
        /// </summary>
        public string GetDisplayUnit()
        {
            PhysicalValue value = CurrentThreshold;
            string[] form = NumberFormat.FormatValueSeparateUnit(value.value, value.unit);
            string r = string.Concat("[" + form[1], "]");
            GC.KeepAlive(this);
            return r;
        }

        private System.Windows.Forms.NumericUpDown m_nud_Threshold;

        private System.Windows.Forms.Label m_lbl_ThresholdUnit;
        private System.Windows.Forms.Button m_btnGetThresholdFromMarker;
        private bool m_updatingInterface;
        private PhysicalValue m_lastDisplayedThresholdValue;
        private IDisplay m_display;
        private int m_thresholdInputPrefixOrder;
        private int m_thresholdPrefixOrder;
        private ThresholdGetter m_GetThresholdValue;
        private System.EventHandler m_updateNudEvent;

        /// <summary>
        /// <para>Min allowed threshold corresponds to a physically measureable</para>
        /// <para>threshold.</para>
        /// </summary>
        private const double s_minAllowedThreshold_mW = 2e-12;

        /// <summary>
        /// String representation of an opening bracket.
        /// </summary>
        private const string strOpeningBracket = "[";

        /// <summary>
        /// String representation of a closing bracket.
        /// </summary>
        private const string strClosingBracket = "]";

        /// <summary>
        /// NaN or infinity becomes 0 and a null unit becomes NoUnit before conversion. The
        /// conversion and the lower bound below therefore work on a finite value that has a unit.
        /// </summary>
        private PhysicalValue MakeSanityCheckOfThreshold(PhysicalValue value)
        {
            if (double.IsInfinity(value.value) || double.IsNaN(value.value))
            {
                value.value = 0;
            }

            if ((Unit)null == value.unit)
            {
                value.unit = (Unit)new NoUnit();
            }

            value = ConvertToUnitOfDisplay(value);
            // The lower bound is applied after conversion to the display unit, and only when that
            // unit compares equal to 32773. For example, 1e-15 is raised to 2e-12.
            if (32773 == value.unit && value.value < s_minAllowedThreshold_mW)
            {
                value.value = s_minAllowedThreshold_mW;
            }

            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// Without a registered display, the value is returned unchanged.
        /// </summary>
        private PhysicalValue ConvertToUnitOfDisplay(PhysicalValue value)
        {
            IDisplay display = m_display;
            if (null != display)
            {
                IDisplay ui_display = m_display;
                AxisScaling scaling = ui_display.GetYAxisScaling();
                AxisPowerMode mode = ui_display.GetYAxisPowerMode();
                // Asks for the unit that matches the value's unit under the display's current
                // y-axis scaling and power mode. The value is converted only when that unit
                // exists, differs from the current one and is reachable by conversion; otherwise
                // it is returned as is.
                Unit unitOfDisplay = UnitConversions.GetEquivalentUnit(value.unit, scaling, mode);
                if ((Unit)null != unitOfDisplay && value.unit != unitOfDisplay && value.unit.CanConvertTo(unitOfDisplay))
                {
                    PhysicalValue result = unitOfDisplay.ConvertValueTo(value, double.MaxValue);
                    GC.KeepAlive(this);
                    return result;
                }
            }

            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// The button is optional. When present, it is enabled only if a display is registered and
        /// that display reports at least one enabled level marker. This runs when the button or the
        /// display is registered and on each level marker move.
        /// </summary>
        private void UpdateGetThresholdFromMarkerButton()
        {
            System.Windows.Forms.Button ui_btnGetThresholdFromMarker = m_btnGetThresholdFromMarker;
            if (null != ui_btnGetThresholdFromMarker)
            {
                IDisplay d = m_display;
                if (null == d)
                {
                    ui_btnGetThresholdFromMarker.Enabled = false;
                    GC.KeepAlive(this);
                }
                else
                {
                    IMarker[] activeMarkers = d.LevelMarkers().GetEnabledMarkers();
                    bool markerIsEnabled = activeMarkers != null && activeMarkers.Length > 0;
                    m_btnGetThresholdFromMarker.Enabled = markerIsEnabled;
                    GC.KeepAlive(this);
                }
            }
        }

        private void btnGetThresholdFromMarker_Click(object sender, EventArgs e)
        {
            // Uses markers[0], so it relies on the button having been disabled when no level
            // marker is enabled. The position is paired with the current threshold unit.
            IMarker[] markers = m_display.LevelMarkers().GetEnabledMarkers();
            PhysicalValue value = CurrentThreshold;
            PhysicalValue newValue = MakeSanityCheckOfThreshold(new PhysicalValue(markers[0].Position, value.unit));
            ThresholdChangedNotification h = OnThresholdChanged;
            if (null != h)
            {
                h((PhysicalValue)(newValue));
            }

            // Refreshes the box and label from the getter, which shows the new value only if the
            // listener has applied it.
            UpdateDisplayedThreshold();
        }

        private void nud_Threshold_ValueChanged(object sender, EventArgs e)
        {
            if (!m_updatingInterface)
            {
                PhysicalValue currentValue = CurrentThreshold;
                double newValue = (double)m_nud_Threshold.Value;
                // Undoes the display scaling. If the unit's own prefix order is 0 and the chosen
                // order was -3, a typed 3 becomes 10^(-3-0) × 3 = 0.003 in the threshold unit.
                newValue = Math.Pow(10, m_thresholdPrefixOrder - m_thresholdInputPrefixOrder) * newValue;
                PhysicalValue newThreshold = MakeSanityCheckOfThreshold(new PhysicalValue(newValue, currentValue.unit));
                ThresholdChangedNotification h = OnThresholdChanged;
                if (null != h)
                {
                    h((PhysicalValue)(newThreshold));
                }

                UpdateDisplayedThreshold();
            }
        }

        private void OnLevelMarkerMoved(object sender, EventArgs e)
        {
            UpdateGetThresholdFromMarkerButton();
        }
    }
}
