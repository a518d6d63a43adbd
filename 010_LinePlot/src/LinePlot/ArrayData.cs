using System;
using System.Collections.Generic;
using System.Drawing;

namespace LinePlot
{
    /// <summary>
    /// Main class to keep track of graph data to display.
    /// </summary>
    internal partial class ArrayData : DisplayData, IDisposable
    {
        /// <summary>
        /// Contains the data.
        /// </summary>
        public NativeDisplayData[] DisplayedData; // my main data.. references an array of NativeDisplayData objects
        private PlotProperties m_plotProperties;
        // Used to fade out oldest data.
        private Dictionary<int, Color> m_colorOfTraces;
        /// <summary>
        /// Fixed at 26 entries, matching DisplayedData and the loop bounds in Clear and
        /// HideTraceNotShow.
        /// </summary>
        private bool[] m_isDisplayed; // max 26 channels to display.
        /// <summary>
        /// Array holding a constant fading out procedure.
        /// </summary>
        public LinkedList<LinkedList<NativeDisplayData>> FadeOutData;

        /// <summary>
        /// Creates a new ArrayData object.
        /// </summary>
        /// <param name="properties">Contains properties associated with data.</param>
        public ArrayData(PlotProperties properties)
        {
            // Every loop over traces assumes 26 slots; changing this size means changing the
            // literal 26 elsewhere too.
            DisplayedData = new NativeDisplayData[26];
            m_colorOfTraces = new Dictionary<int, Color>();
            m_isDisplayed = new bool[26];
            FadeOutData = null;
            m_plotProperties = properties;
        }

        private void CleanUp()
        {
            //Dispose calls Clear, sets NumberOfChannels to 0, and initializes all display data to null.
            this.Clear();
            // Clear must run before these are nulled, since it walks DisplayedData; after this any
            // call that indexes DisplayedData throws.
            DisplayedData = null;
            m_isDisplayed = null;

            //Dispose of all of the other data, then set to null - done in in ClearHistory
            FadeOutData = null;
        }

        #region Management Functions

        /// <summary>
        /// Function needed for MPC++ compliance.
        /// </summary>
        ~ArrayData()
        {
            // Managed NativeDisplayData objects are not disposed from the finalizer thread,
            // since callers may still hold them.
            Dispose(false);
        }

        /// <summary>
        /// Return access to display data.
        /// </summary>
        /// <param name="channel">Index to data of interest.</param>
        /// <returns>Data.</returns>
        public virtual IDisplayData GetDisplayedData(uint channel)
        {
            return DisplayedData[channel];
        }


        /// <summary>
        /// Clear my buffers but do not destroy
        /// </summary>
        public override void Clear()
        {
            // Every slot is visited rather than stopping at the first null, because slots may be
            // filled with gaps.
            for (uint i = 0; i < 26; i++)
            {
                if (null != DisplayedData[i])
                {
                    DisplayedData[i].Dispose();
                }
                DisplayedData[i] = null;
            }
            NumberOfChannels = 0;


            // Clearing the current traces also drops all faded history, so the next fade-out
            // restarts from one copy per trace.
            ClearHistory();
        }

        /// <summary>
        /// Clears historical data.
        /// </summary>
        public virtual void ClearHistory()
        {
            // Clear old data
            // If an array has been filled with data.
            if (null != FadeOutData && FadeOutData.Count > 0)
            {
                // Iterate over lists, freeing up NativeDisplayData objects, as well as freeing
                // the cache directories behind them.
                while (FadeOutData.Count > 0)
                {
                    LinkedList<NativeDisplayData> list = FadeOutData.First.Value;
                    while (list.Count > 0)
                    {
                        // Only entries that own a copy of their data are disposed here; any other
                        // entry is just unlinked.
                        NativeDisplayData_DataOwner currentOwner = list.First.Value as NativeDisplayData_DataOwner;
                        if (null != currentOwner)
                        {
                            currentOwner.Dispose();
                        }
                        list.RemoveFirst();
                    } // end while


                    // dispose of the whole list.. some lists were a list of dictionaries.
                    IDisposable disposableList = list as IDisposable;
                    if (null != disposableList) disposableList.Dispose(); // dispose of each list.

                    // /dispose of the lists themselves
                    FadeOutData.RemoveFirst();
                } // end while
            } // end if

            // removes all references to the lists..
            FadeOutData = null;
        }

        #endregion

        #region Traces and Colors

        /// <summary>
        /// Set the color to the associated channel.
        /// </summary>
        /// <param name="channel">Index to data of interest.</param>
        /// <param name="c">Desired color.</param>
        public override void SetColor(uint channel, Color c)
        {
            // Throws if the slot is empty, unlike GetColor, which falls back to red.
            DisplayedData[channel].m_color = c;
        }

        /// <summary>
        /// Get the color associated with the graph data.
        /// </summary>
        /// <param name="channel">Index to the data of interest.</param>
        /// <returns>Whether or not the data is being displayed.</returns>
        public override Color GetColor(uint channel)
        {
            NativeDisplayData currentDisplayData = DisplayedData[channel];
            if (null != currentDisplayData)
            {
                return currentDisplayData.m_color;
            }
            // An empty slot reports red, so CheckColors may test a colour for a trace that does
            // not exist.
            Color defaultRed = Color.Red;
            /// keep array alive until now
            /// attempted to fix a bug that only appeared in Release mode that pertained to accesing
            /// a disposed object within the NativeDisplayData object.
            GC.KeepAlive(this);
            return defaultRed;
        }

        /// <summary>
        /// Checks whether a given trace is displayed or not.
        /// </summary>
        /// <param name="channel">Index of target trace.</param>
        /// <returns>Whether or not the trace is displayed.</returns>
        public bool IsDisplayed(uint channel)
        {
            return m_isDisplayed[channel];
        }

        /// <summary>
        /// Fading methods
        /// </summary>
        /// <param name="notShownTraces"></param>
        public void HideTraceNotShow(int[] notShownTraces)
        {
            // notShownTraces array will have -1 for every spot after
            // the last trace number
            // Loop waiting for -1
            int i = 0;
            // The list ends at the first -1 or after 26 entries; an array shorter than 26 with no
            // -1 throws.
            while (i < 26 && notShownTraces[i] != -1)
            {
                if (FadeOutData == null) return;

                // Grab fadeout data
                foreach (LinkedList<NativeDisplayData> eachTrace in FadeOutData)
                {
                    // Assumes no fade-out list is empty; First would be null and this would throw.
                    if (eachTrace.First.Value.m_identifier == notShownTraces[i])
                    {
                        // Loop through fadeout data (<linkedlist> that has all the old data)
                        foreach (NativeDisplayData item in eachTrace)
                        {
                            // Alpha 0 hides every historical copy of the trace; a later
                            // FadeOutOldData call resets alpha and makes them visible again.
                            Color newColor = Color.FromArgb(0, item.m_color);
                            item.m_color = newColor;
                        }
                    }
                }
                i++;
            }
            /// keep array alive until now
            /// attempted to fix a bug that only appeared in Release mode that pertained to accesing
            /// a disposed object within the NativeDisplayData object.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds the latest data to the 'fade out data' data structure in order to populate those arrays
        /// with new data for plotting.
        /// </summary>
        /// <param name="traceIndentifier">Which trace </param>
        /// <param name="traceColor"></param>
        private void AddCurrentlyDisplayedDataToFadeOutData(int traceIndentifier, Color traceColor)
        {
            if (FadeOutData == null)
                FadeOutData = new LinkedList<LinkedList<NativeDisplayData>>();

            // Find the current trace in the disaplyed data.
            int traceCount;
            NativeDisplayData currentTrace;
            NativeDisplayData_DataOwner currentTraceOwner;
            bool foundTrace = false;

            // -1 means the identifier is not among the current traces, and then nothing is
            // recorded.
            traceCount = FindIndexOfTraceInDisplayedData(traceIndentifier);
            if (traceCount != -1)
            {

                // try to find it in our current fading out array.
                foreach (LinkedList<NativeDisplayData> traces in FadeOutData)
                {
                    // Need to check for identifier here too or else it will show repeat traces upon change.
                    if (traces.First.Value.m_identifier == traceIndentifier)
                    {
                        // only add if data exists..
                        if (null != DisplayedData[traceCount])
                        {
                            currentTrace = DisplayedData[traceCount];
                            // A copy is stored so the history keeps its data after the live slot
                            // is replaced or disposed.
                            currentTraceOwner = new NativeDisplayData_DataOwner(currentTrace); // copy the current trace info into dedicated data
                            currentTraceOwner.m_color = traceColor;
                            traces.AddLast(currentTraceOwner); // add it to new list.
                            foundTrace = true;
                            // fixed bug that was in here.. should check if it meets fadeout speed requirement and if it does, dispose of and remove
                            // the old data.
                            if (traces.Count > m_plotProperties.FadeOutSpeed)
                            {
                                // Drops the oldest copies from the front until at most
                                // FadeOutSpeed remain; with FadeOutSpeed 3 and 5 entries, two are
                                // removed.
                                do
                                {
                                    // NativeDisplayDataSmoothed destructor deletes the directory associated with each sample.
                                    NativeDisplayData temp = traces.First.Value;
                                    if (null != temp)
                                    {
                                        temp.Dispose();
                                    }
                                    traces.RemoveFirst();
                                } while (traces.Count > m_plotProperties.FadeOutSpeed);
                                //keep the number of traces <= fadeout speed  
                            }

                        }
                    }
                }

                // if we can't find it, create a new trace for it.
                if (!foundTrace)
                {
                    LinkedList<NativeDisplayData> newTrace;
                    NativeDisplayData_DataOwner newTraceNativeDisplay;

                    // make sure data exists in displayed data
                    if (null != DisplayedData[traceCount])
                    {
                        newTrace = new LinkedList<NativeDisplayData>();
                        newTraceNativeDisplay = new NativeDisplayData_DataOwner(DisplayedData[traceCount]);
                        newTraceNativeDisplay.m_color = traceColor;

                        newTrace.AddLast(newTraceNativeDisplay);
                        // A new trace gets its own history list, starting with one copy.
                        FadeOutData.AddLast(newTrace);
                    }
                }
                /// keep array alive until now
                /// attempted to fix a bug that only appeared in Release mode that pertained to accesing
                /// a disposed object within the NativeDisplayData object.
                GC.KeepAlive(this);
            }
        }

        private int FindIndexOfTraceInDisplayedData(int traceIndentifier)
        {
            int i = 0;
            NativeDisplayData currentData;
            int len = DisplayedData.Length;

            for (; i < len; i++)
            {
                currentData = DisplayedData[i];
                // The search stops at the first empty slot, so a trace stored after a gap is never
                // found.
                if (null == currentData) break;
                if (currentData.m_identifier == traceIndentifier)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Function to make the colors in the fadeOutData dim more and more.
        /// </summary>
        private void FadeOutOldData()
        {
            NativeDisplayData displayedData;
            int highestAlpha;
            int currentAlpha;
            Color traceColor;
            Color displayColor;
            foreach (LinkedList<NativeDisplayData> tracesList in FadeOutData)
            {
                // The newest entry sits last and gets alpha 210; each older one is 15 lower. With
                // 4 entries the alphas are 165, 180, 195, 210.
                highestAlpha = tracesList.Count - 1;
                currentAlpha = highestAlpha * 15;
                foreach (NativeDisplayData data in tracesList)
                {
                    displayedData = data;
                    if (null == displayedData) continue;
                    if (highestAlpha >= 0)
                    {
                        // A colour stored in m_colorOfTraces overrides the entry's own colour, so
                        // the fade always starts from the trace's base RGB.
                        if (m_colorOfTraces.ContainsKey(displayedData.m_identifier))
                            traceColor = m_colorOfTraces[displayedData.m_identifier];
                        else
                            traceColor = displayedData.m_color;
                        // Alpha goes below 0 once a list holds more than 15 entries (210 - 15*15 =
                        // -15), and FromArgb then throws, so FadeOutSpeed must stay at 15 or less.
                        displayColor = System.Drawing.Color.FromArgb((210 - currentAlpha), traceColor.R, traceColor.G, traceColor.B);
                        displayedData.m_color = displayColor;
                        highestAlpha -= 1;
                        currentAlpha -= 15;

                    } // end if
                } // end foreach
            } // end foreach
            /// keep array alive until now
            /// attempted to fix a bug that only appeared in Release mode that pertained to accesing
            /// a disposed object within the NativeDisplayData object.
            GC.KeepAlive(this);
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Function for MPC++ compliance.
        /// </summary>
        /// <param name="disposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the traces; the finalizer leaves managed objects
            // to their own finalizers.
            if (disposing)
            {
                CleanUp();
            }
            else
            {
            }
        }

        /// <summary>
        /// Disposes of data to prevent memory leakage.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // After an explicit dispose the finalizer is skipped, so CleanUp is not run a second
            // time on nulled arrays.
            GC.SuppressFinalize(this);
            /// keep array alive until now
            /// attempted to fix a bug that only appeared in Release mode that pertained to accesing
            /// a disposed object within the NativeDisplayData object.
            GC.KeepAlive(this);
        }
        #endregion
    }
}
