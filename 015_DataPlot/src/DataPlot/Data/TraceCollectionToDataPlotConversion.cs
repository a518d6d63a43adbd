/*
 * Builds plot input from trace collections. It takes per-view collections from a data collection,
 * or one collection for every view. From these it produces legend entries for visible, non-empty
 * traces of a view. Label and placeholder text depend on the LegendShowOption, and for comments
 * also on the stored user level. It also lists visible modifiable-function traces and keeps a
 * -1-padded array of hidden trace indices. It owns an unmanaged float buffer, which is freed by
 * Dispose or by the finalizer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using RalleLin;
using RalleLin.Settings;
using RalleLin.Data;
using LinePlot;

using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;



namespace DataPlot.Data {
	public partial class TraceCollectionToDataPlotConversion : IDisposable {
		ITraceCollection m_spectrumTraces;
		ITraceCollection m_interferogramTraces;
		ITraceCollection m_rawInterferogramTraces;
		ITraceCollection m_rawSpectrumTraces;
    ITraceCollection m_oscilloscopeSamplingTraces;
    RalleLin.UserInterface.InterferogramAndSpectrumMatch m_spectrumLocator;
		/// <summary>
		/// Set only by the constructor that takes an IDataCollection.
		/// </summary>
		Unit xAxisUnit; // display unit
		Unit yAxisUnit; // display unit
		/// <summary>
		/// Stored by the four-argument GetDataForPlot_Legends and read by GetPlaceholderComment;
		/// until that overload has been called it holds the enum's default.
		/// </summary>
		UserExperienceLevel userLevel;

		/// <summary>
		/// An unmanaged buffer of MAX_CAPACITY * 2 floats, allocated in each constructor and
		/// released once in DisposeNative.
		/// </summary>
		unsafe float* m_xValueLimits;

    /// <summary>
    /// Created on first use by SaveHiddenTraceIndex. Entries from nrOfNotShowTraces onward hold -1.
    /// </summary>
    int[] notShownTraces;
    int nrOfNotShowTraces;

    public unsafe TraceCollectionToDataPlotConversion(IDataCollection data) {

			m_spectrumTraces = data.GetTracesInView(DisplayView.Spectrum);
			m_interferogramTraces = data.GetTracesInView(DisplayView.Interferogram);
			m_oscilloscopeSamplingTraces = data.GetTracesInView(DisplayView.OscilloscopeSampling);

			m_rawInterferogramTraces = data.GetTracesInView(DisplayView.RawInterferogram);
			m_rawSpectrumTraces = data.GetTracesInView(DisplayView.RawSpectrum);
			m_spectrumLocator = new RalleLin.UserInterface.InterferogramAndSpectrumMatch();
			m_xValueLimits = (float*)Marshal.AllocHGlobal((int)(TraceCollection.MAX_CAPACITY * 2 * sizeof(float))).ToPointer();

      xAxisUnit = data.Settings.xAxisUnit;
      yAxisUnit = data.Settings.PrimaryYAxisUnit;
    }

    /// <summary>
    /// Single-collection mode: with m_interferogramTraces null, GetTraceCollection returns this
    /// collection for every view, and the display units keep their defaults.
    /// </summary>
    public unsafe TraceCollectionToDataPlotConversion(ITraceCollection traces) {
      m_spectrumTraces = traces;
      m_interferogramTraces = null;
      m_rawInterferogramTraces = null;
			m_oscilloscopeSamplingTraces = null;
			m_rawSpectrumTraces = null;
			m_spectrumLocator = new RalleLin.UserInterface.InterferogramAndSpectrumMatch();
			m_xValueLimits = (float*)Marshal.AllocHGlobal((int)(TraceCollection.MAX_CAPACITY * 2 * sizeof(float))).ToPointer();

    }

    /// <summary>
    /// Nulling the pointer after freeing makes a later call from the finalizer or a second Dispose
    /// skip the free.
    /// </summary>
    private unsafe void DisposeNative() {
			if (m_xValueLimits != null) {
				Marshal.FreeHGlobal((IntPtr)m_xValueLimits);
				m_xValueLimits = null;
			}
      m_spectrumTraces = null;
      m_interferogramTraces = null;
			m_oscilloscopeSamplingTraces = null;
			m_rawInterferogramTraces = null;
			m_rawSpectrumTraces = null;
			notShownTraces = null;
		}

		/// <summary>
		/// Frees the native buffer when Dispose was never called.
		/// </summary>
		~TraceCollectionToDataPlotConversion() {
				DisposeNative();
		}


		public List<DisplayedLegendInfo> GetDataForPlot_Legends( DisplayView dataToShow, LegendShowOption legendOption, [MarshalAs(UnmanagedType.U1)] bool includeTraceLetter) {
			ITraceCollection traces = this.GetTraceCollection(dataToShow);

			List<DisplayedLegendInfo> dataForPlot = new List<DisplayedLegendInfo>();
			ushort tracesToShow = 0;

			foreach(ITrace trace in traces) {
				if (trace.Show && !(trace.data.IsEmpty())) {
					// Function traces bypass the view filter and appear in every view's legend;
					// other traces must match the view's data kind.
					if (!(trace.data is TraceDataFunction) && !(IsDisplayedInView(trace, dataToShow))) {
						continue;
					}

					DisplayedLegendInfo legendInfo = new DisplayedLegendInfo();
					System.Drawing.Color newColor = trace.Color;
					legendInfo.color = newColor;
					legendInfo.label = GetLegendText(trace, legendOption);
					legendInfo.placeholderLabel = GetLegendPlaceholderText(trace, legendOption);
					// The identifier carries the trace index so a legend entry can be matched back
					// to its trace.
					legendInfo.identifyer = (uint)trace.Index;
          if (includeTraceLetter) {
						legendInfo.letter = Trace.GetLetterStringFromIndex((uint)trace.Index, dataToShow);
					}

					dataForPlot.Add(legendInfo);
					tracesToShow++;
				}
			}

			return dataForPlot;

		}

		public List<DisplayedLegendInfo> GetDataForPlot_Legends(UserExperienceLevel userLevel, DisplayView specToShow, LegendShowOption legendOption, [MarshalAs(UnmanagedType.U1)] bool includeTraceLetter) {
			// userLevel persists for later calls of the three-argument overload.
			this.userLevel = userLevel;
			return GetDataForPlot_Legends(specToShow, legendOption, includeTraceLetter);

		}

		public LinkedList<Trace> GetModifiableTraces(DisplayView specToShow) {
			ITraceCollection traces = this.GetTraceCollection(specToShow);

			LinkedList<Trace> traceList = new LinkedList<Trace>();

			for (int i = 0; i < traces.Number; i++) {
				// Only shown traces whose data is a TraceDataModifiableFunction are listed, in
				// collection order.
				if (traces[i].Show && (traces.GetTrace(i).data as TraceDataModifiableFunction) != null) {
                    traceList.AddLast(traces.GetTrace(i) as Trace);
				}
			}

			return traceList;

		}

		/// <summary>
		/// Returns null when nothing has been recorded; otherwise it returns the whole MAX_CAPACITY
		/// array, with the recorded indices first and -1 after them.
		/// </summary>
		public int[] NrOfNotShowTraces() {
			// Returns an array with the indices of traces that are generated because of modifiable / unmodifiable functions but should not be shown

			if (nrOfNotShowTraces > 0) {
				return notShownTraces;
			}
			else {
				return null;
			}
		}

		public void  ResetNotShownTraces() {
			// Requires the array to exist (SaveHiddenTraceIndex creates it). The loop stops at the
			// first -1, relying on entries being filled front to back, and it does not change
			// nrOfNotShowTraces.
			for (int i = 0; i < TraceCollection.MAX_CAPACITY; i++) {
				if (notShownTraces[i] == -1) {
					break;
				}
				notShownTraces[i] = -1;
			}
		}

		#region private methods

		private ITraceCollection GetTraceCollection(DisplayView view) {
			ITraceCollection currentTraces;

      // The null check comes first so that single-collection mode ignores the view; otherwise an
      // unknown view throws ArgumentException.
      if (m_interferogramTraces == null) {
        currentTraces = m_spectrumTraces;
      }
      else if (view == DisplayView.Spectrum) {
				currentTraces = m_spectrumTraces;
			} else if (view == DisplayView.Interferogram) {
				currentTraces = m_interferogramTraces;
			} else if (view == DisplayView.RawInterferogram) {
				currentTraces = m_rawInterferogramTraces;
			} else if (view == DisplayView.OscilloscopeSampling) {
				currentTraces = m_oscilloscopeSamplingTraces;
			} else if (view == DisplayView.RawSpectrum) {
				currentTraces = m_rawSpectrumTraces;
			} else {
				throw new ArgumentException("Invalid display view", "view");
			}
			return currentTraces;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsDisplayedInView(ITrace trace, DisplayView view) {
			// True only when the trace's data kind matches the requested view.
			if (((view == DisplayView.Interferogram) && (trace.data.IsInterferogram() == true)) ||
					((view == DisplayView.Spectrum) && (trace.data.IsSpectrum() == true)) ||
					((view == DisplayView.RawInterferogram) && (trace.data.IsRawInterferogram() == true)) ||
					((view == DisplayView.RawSpectrum) && (trace.data.IsRawSpectrum() == true)) ||
					(view == DisplayView.OscilloscopeSampling && trace.data.IsOscilloscopeSampling())
				) {
				return true;
			} else {
				return false;
			}
		}

		private string GetLegendText(ITrace trace, LegendShowOption option) {

			// Any option outside the five cases yields an empty string.
			switch (option) {
				case LegendShowOption.Name:
					return trace.data.Name;
				case LegendShowOption.Comment:
					return trace.data.Comment;
				case LegendShowOption.FileName:
					return trace.data.FileName;
				case LegendShowOption.SensitivityMode:
					return GetSensitivityString(trace);
				case LegendShowOption.ResolutionMode:
					return GetResolutionString(trace);
			}



			return string.Empty;
		}

		private string GetLegendPlaceholderText(ITrace trace, LegendShowOption option) {

			switch (option) {
				case LegendShowOption.Name:
					return GetPlaceholderName(trace);
				case LegendShowOption.Comment:
					return GetPlaceholderComment(trace);
				case LegendShowOption.FileName:
					return "Not Saved File";
				case LegendShowOption.SensitivityMode:
					return "N/A";
				case LegendShowOption.ResolutionMode:
					return "N/A";
			}



			return string.Empty;
		}

		private string GetName(ITrace trace) {
			return trace.data.Name;
		}

		/// <summary>
		/// In the interferogram view the placeholder names the matching spectrum trace only if one
		/// is found and neither trace uses a "Hold" update option. The raw views need only a match.
		/// Otherwise it falls back to ShownLabel, then to LastRealTimeUpdateOption, and finally to
		/// "No Name".
		/// </summary>
		private string GetPlaceholderName(ITrace trace) {
      if (DisplayView.Interferogram == trace.DisplayedInView) {

				ITrace associatedSpectrum = m_spectrumLocator.IdentifyCorrespondingSpectrumTrace(trace, m_spectrumTraces);
				if (null != associatedSpectrum &&
					!(trace.GetUpdateOptionString().Contains("Hold")) &&
					!(associatedSpectrum.GetUpdateOptionString().Contains("Hold"))
				) {

					// The letter is taken in the Spectrum view so it matches the spectrum trace's
					// own legend letter.
					return string.Format("Interferogram of Trace {0:S}", Trace.GetLetterStringFromIndex((uint)associatedSpectrum.Index, DisplayView.Spectrum));
				}
			} else if (DisplayView.RawInterferogram == trace.DisplayedInView) {
				ITrace associatedSpectrum = m_spectrumLocator.IdentifyCorrespondingSpectrumTrace(trace, m_spectrumTraces);
				if (null != associatedSpectrum) {
					return string.Format("Raw Interferogram of Trace {0:S}", Trace.GetLetterStringFromIndex((uint)associatedSpectrum.Index, DisplayView.RawInterferogram));
				}
			} else if (DisplayView.RawSpectrum == trace.DisplayedInView) {

				ITrace associatedSpectrum = m_spectrumLocator.IdentifyCorrespondingSpectrumTrace(trace, m_spectrumTraces);
				if (null != associatedSpectrum) {
					return string.Format("Raw Spectrum of Trace {0:S}", Trace.GetLetterStringFromIndex((uint)associatedSpectrum.Index, DisplayView.RawSpectrum));
				}
			}

			if (null != trace.data.LastRealTimeUpdateOption && trace.data.LastRealTimeUpdateOption.Length > 0) {
				if (null != trace.data.ShownLabel) {
					return trace.data.ShownLabel;
				} else {
					return trace.data.LastRealTimeUpdateOption;
				}
			} else {
				return "No Name";
			}
		}

		private string GetComment(ITrace trace) {
			return trace.data.Comment;
		}

		private string GetPlaceholderComment(ITrace trace) {
			// returns a string of for example "Interferogram of Trace B"

			if (trace.DisplayedInView == DisplayView.Interferogram || trace.DisplayedInView == DisplayView.RawInterferogram || trace.DisplayedInView == DisplayView.RawSpectrum) {

				ITrace associatedSpectrum = m_spectrumLocator.IdentifyCorrespondingSpectrumTrace(trace, m_spectrumTraces);
				if (null != associatedSpectrum &&
					!(trace.GetUpdateOptionString().Contains("Hold")) &&
					!(associatedSpectrum.GetUpdateOptionString().Contains("Hold"))
				) {

					return string.Format("Interferogram of Trace {0:S}", Trace.GetLetterStringFromIndex((uint)associatedSpectrum.Index, DisplayView.Spectrum));
				}
			}

			if (null != trace.data.LastRealTimeUpdateOption && trace.data.LastRealTimeUpdateOption.Length > 0) {

				string postfix;
				string prefix;

				// Basic users get a shortened text. With update "Live (Avg: 4)" and no "Fixed"
				// option, "(" is at 5 and ":" at 9, so Substring(6, 3) gives "Write(Avg)". With
				// update "Live" it gives "Write Live".
				if (this.userLevel == UserExperienceLevel.Basic) {

					string update = trace.data.LastRealTimeUpdateOption;

					if (trace.GetUpdateOptionString().Contains("Fixed")) {
						prefix = "Fixed";
					} else {
						prefix = "Write";
					}

					int beginBracketPos = update.IndexOf("(");
					int firstSpacePos = update.IndexOf(":");
					// When either character is missing, or the ":" comes before the "(", the
					// full text is used.
					if (beginBracketPos >= 0 && firstSpacePos > beginBracketPos) {
						postfix = string.Format("{0}({1})", prefix, update.Substring(beginBracketPos + 1, firstSpacePos - beginBracketPos - 1));
					} else {
						postfix = string.Format("{0} {1}", prefix, update);
					}

				} else {
					postfix = trace.data.LastRealTimeUpdateOption;
				}

				return postfix;
			} else {
				return "No Comment";
			}
		}

		private string GetFileName(ITrace trace) {
			return trace.data.FileName;
		}

		private string GetPlaceholderFileName(ITrace trace) {
			return "Not Saved File";
		}

		private string GetSensitivityString(ITrace trace) {
			// for "Sensitivity" only IFTSpectrum can be asked, in that case no computation required

			TraceDataWithArray td = trace.data as TraceDataWithArray;
			// Only array-backed data whose spectrum is an FTSpectrum has a sensitivity mode;
			// anything else reads "N/A".
			if (td == null) {
				return "N/A";
			}

			FTSpectrum specTemp = td.GetSpectrum() as FTSpectrum;
			if (specTemp == null) {
				return "N/A";
			}

			return specTemp.SensitivityMode.ToString();
		}

		private string GetResolutionString(ITrace trace) {

			TraceDataWithArray td = trace.data as TraceDataWithArray;
			// The same "N/A" rule as GetSensitivityString applies to the resolution mode.
			if (td == null) {
				return "N/A";
			}

			FTSpectrum specTemp = td.GetSpectrum() as FTSpectrum;
			if (specTemp == null) {
				return "N/A";
			}

			return specTemp.ResolutionMode.ToString();
		}

		private void SaveHiddenTraceIndex(ITrace trace) {
			if (notShownTraces == null) {
				notShownTraces = new int[TraceCollection.MAX_CAPACITY];
				ResetNotShownTraces();// After this, each entry is -1
			}

			// Only add trace index if not set already
			bool indexAlreadyExist = false;
			// The whole array is scanned for a duplicate, including the -1 padding; a trace with
			// index -1 would therefore count as already present.
			for (int j = 0; j < TraceCollection.MAX_CAPACITY; j++) {
				if (notShownTraces[j] == trace.Index) {
					indexAlreadyExist = true;
				}
			}

			if (!indexAlreadyExist) {
				// Once MAX_CAPACITY indices are recorded, further indices are dropped without
				// notice.
				if (nrOfNotShowTraces < TraceCollection.MAX_CAPACITY) {
					notShownTraces[nrOfNotShowTraces++] = trace.Index;
				}
			}
		}

		#endregion

		#region IDisposable Members

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            // Both branches free the same resources, because DisposeNative releases only the
            // native buffer and drops references.
            if (disposing) {
                // free any managed resources here
                DisposeNative();
            } else {
                // free only unmanaged resources here
                DisposeNative();
            }
        }

		public void Dispose() {
			Dispose(true);    // call protected Dispose routine
			// The native buffer is already freed, so the finalizer is no longer needed.
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
