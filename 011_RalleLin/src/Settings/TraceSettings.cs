/*
 * Keeps a display color for each trace, with the color list resized whenever the trace count
 * changes, and writes that state to and from a Traces XML element. New or grown entries take
 * SoftwareSettings default colors, and DeSerialize applies TraceNum before any colors so that
 * index checks use the restored count.
 */
namespace RalleLin.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Xml.Linq;
    using RalleLin.XML;
    
    public class TraceSettings : UserSettingsElement, ICloneable
    {
        #region Private fields

        private List<System.Drawing.Color> traceColors;
        private int numberOfTraces;

        #endregion

        /// <summary>
        /// Copies the other instance's count and colors into a new list, so the two objects do not
        /// share a list afterwards.
        /// </summary>
        protected void SetTo(TraceSettings other)
        {
            this.traceColors = new List<System.Drawing.Color>(other.numberOfTraces);
            for (int i = 0; i < other.Number; ++i)
            {
                this.traceColors.Add(other.traceColors[i]);
            }
            
            this.numberOfTraces = other.numberOfTraces;
        }

        public TraceSettings()
        {
            this.traceColors = new List<System.Drawing.Color>((int)SoftwareSettings.DefaultNumberOfTraces);
            this.numberOfTraces = (int)SoftwareSettings.DefaultNumberOfTraces;
            for (long i = 0; i < SoftwareSettings.DefaultNumberOfTraces; ++i)
            {
                this.traceColors.Add(SoftwareSettings.GetDefaultTraceColor((int)i));
            }
        }

        public object Clone()
        {
            // The default colors built here are replaced at once by SetTo, which also takes over
            // the source's count.
            TraceSettings ret = new TraceSettings();
            ret.SetTo(this);
            return ret;
        }

        #region Serialization/Deserialization

        public string SerializedName()
        {
            return "Traces";   
        }

        /// <summary>
        /// Writes one Trace element per trace, and none when Number is zero, because the loop
        /// checks the index before each pass.
        /// </summary>
        public XElement Serialize()
        {
            XElement serialization = new XElement(this.SerializedName());

            // Walking down from the last index while adding each element at the front leaves them
            // in ascending order; TraceNum goes in last at the front so it precedes them. For
            // Number 3 the output is TraceNum, Trace 0, Trace 1, Trace 2.
            int i = this.Number - 1;
            while (i >= 0)
            {
                XElement trace = new XElement("Trace");
                trace.SetAttributeValue("Index", i.ToString("D", CultureInfo.InvariantCulture));
                // Colors are stored as the signed decimal of ToArgb, so opaque red is written as
                // -65536.
                trace.Add(new XElement("Color", this.TraceColor(i).ToArgb().ToString("D", CultureInfo.InvariantCulture)));
                serialization.AddFirst(trace);
                --i;
            }

            serialization.AddFirst(new XElement("TraceNum", this.Number.ToString("D", CultureInfo.InvariantCulture)));

            return serialization;
        }

        public void DeSerialize(XElement serialization)
        {
            // A null element leaves the settings unchanged; a missing TraceNum keeps the current
            // count.
            if (serialization != null)
            {
                XElementParser parser = new XElementParser(serialization);

                uint traceNum = SoftwareSettings.DefaultNumberOfTraces;
                if (parser.TryGetUInt32Element("TraceNum", out traceNum))
                {
                    this.Number = (int)traceNum;
                }

                foreach (XElement e in serialization.Elements("Trace"))
                {
                    if (e.Attribute("Index") != null)
                    {
                        uint idx = 0;
                        // Trace elements without a parsable non-negative Index, or with an index
                        // at or past Number, are skipped, and if an index repeats, the later
                        // element's color wins.
                        if (uint.TryParse(e.Attribute("Index").Value.ToString(), out idx) && idx < this.Number)
                        {
                            XElementParser ep = new XElementParser(e);

                            System.Drawing.Color color = new System.Drawing.Color();

                            if (ep.TryGetColor("Color", out color))
                            {
                                this.SetColorOfTrace((int)idx, color);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        public int Number
        {
            get
            {
                return this.numberOfTraces;
            }
            set
            {
                // Assigning the same count keeps the list as is; otherwise the first min(old, new)
                // colors carry over and new slots get defaults. Going from 4 to 6 keeps colors 0
                // to 3 and adds defaults for 4 and 5; going from 6 to 2 keeps 0 and 1.
                if (value != this.numberOfTraces)
                {
                    int oldNum_Traces = this.numberOfTraces;

                    this.numberOfTraces = value;

                    // Create a new trace color list
                    List<System.Drawing.Color> newList = new List<System.Drawing.Color>(this.numberOfTraces);

                    // Copy over the old colors.
                    for (int i = 0; i < Math.Min(oldNum_Traces, value); ++i)
                    {
                        newList.Add(this.traceColors[i]);
                    }

                    // Fill in the rest wth default colors.
                    for (int i = Math.Min(oldNum_Traces, value); i < value; ++i)
                    {
                        newList.Add(SoftwareSettings.GetDefaultTraceColor(i));
                    }

                    // Store the new list
                    this.traceColors = newList;
                }
            }
        }

        public System.Drawing.Color TraceColor(int traceIndex)
        {
            // Only the upper bound is checked here; a negative index reaches the list indexer,
            // which throws ArgumentOutOfRangeException itself.
            if (traceIndex >= this.numberOfTraces)
            {
                throw new ArgumentOutOfRangeException(
                    "Attempted to retrieve the color of trace number '" + traceIndex.ToString() + "' but only " + this.numberOfTraces.ToString() + " traces are defined."
                    );
            }

            return this.traceColors[traceIndex];
        }

        public void SetColorOfTrace(int traceIndex, System.Drawing.Color newColor)
        {
            if (traceIndex >= this.numberOfTraces)
            {
                throw new ArgumentOutOfRangeException(
                    "Attempted to set the color of trace number '" + traceIndex.ToString() + "' but only " + this.numberOfTraces.ToString() + " traces are defined."
                    );
            }

            this.traceColors[traceIndex] = newColor;
        }

        public IList<System.Drawing.Color> TraceColors()
        {
            // Returns the live list rather than a copy, so edits through it change these settings;
            // adding or removing items would leave it out of step with Number.
            return this.traceColors;
        }
    }
}
