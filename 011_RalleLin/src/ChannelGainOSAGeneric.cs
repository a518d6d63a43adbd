using System.Collections.Generic;
using SelteTia;

namespace RalleLin {
	namespace Devices {
		namespace OSAGeneric {
			/// <summary>
			/// Denotes the gain settings of an OSA device channel.
			/// </summary>
			public class ChannelGainOSAGeneric : ChannelGain {

				private IOSAChannelProperties _channelProperties;
				private IChannelInterface _channelInterface;

				/// <summary>
				/// General constructor for a Device gain object.
				/// </summary>
				public ChannelGainOSAGeneric(IChannelInterface channelInterface, IOSAChannelProperties channelProperties) {
					// Both dependencies are checked eagerly so that every later member can
					// dereference them without null checks.
					if (channelInterface == null) {
						throw new System.ArgumentNullException(nameof(channelInterface), "Cannot create a Device gain object from a null device interface.");
					}
					if (channelProperties == null) {
						throw new System.ArgumentNullException(nameof(channelProperties), "Cannot create a Device gain object from a null device property object.");
					}
					_channelInterface = channelInterface;
					_channelProperties = channelProperties;
				}

				/// <summary>
				/// Gets or sets the automatic gain state.
				/// </summary>
				public bool Automatic {
					get {
						// Every access goes to the device settings; nothing is cached in this
						// object.
						return _channelInterface.AcquisitionSettings.AutomaticGain;
					}
					set {
						_channelInterface.AcquisitionSettings.AutomaticGain = value;
					}
				}

				/// <summary>
				/// Gets the allowed gain levels.
				/// </summary>
				/// <returns>An array containing the indices of the allowed gain levels.</returns>
				public virtual IReadOnlyCollection<int> ListAllowedGainLevels() {
					return _channelProperties.ListAvailableGainIndices();
				}

				/// <summary>
				/// Index of the current gain level in the array of allowed gain levels.
				/// </summary>
				public int CurrentGain {
					get {
						// This is an index into the allowed gain levels, not an amplification
						// value; use AmplificationAtGainLevel to convert it.
						return _channelInterface.AcquisitionSettings.CurrentGainIndex;
					}
					set {
						_channelInterface.AcquisitionSettings.CurrentGainIndex = value;
					}
				}

				/// <summary>
				/// Gets the amplification (gain level) for the specified level index.
				/// </summary>
				/// <param name="level">The level index in question.</param>
				/// <returns>The amplification [S/N] of the device at the queried level index. 
				/// If an index is provided that falls outside the acceptable range, 0 is returned.</returns>
				public virtual double AmplificationAtGainLevel(int level) {
					IReadOnlyList<double> levels = _channelProperties.ListAvailableGainLevels();
					// An out-of-range index returns 0 rather than throwing, so callers cannot tell
					// a bad index from a zero gain.
					if (level < 0 || level >= levels.Count) {
						return 0;
					}
					return levels[level];
				}

				/// <summary>
				/// Gets the selected gain levels, i.e., the gain levels used in automatic gain selection.
				/// </summary>
				/// <returns>The amplifications [S/N] of the device corresponding to each gain level index the device offers.</returns>
				public virtual IReadOnlyList<double> LoadAllowedGainLevels() {
					// Returns the list used for automatic selection, not the full list from
					// ListAllGainLevels.
					return _channelProperties.ListAvailableGainLevels();
				}

				/// <summary>
				/// Gets the available gain levels, i.e., all gain levels the device is capable of supporting including potentially not used.
				/// </summary>
				/// <returns>The amplifications [S/N] of the device corresponding to each gain level index the device offers.</returns>
				public virtual IReadOnlyList<double> LoadAvailableGainLevels() {
					return _channelProperties.ListAllGainLevels();
				}
			}
		}
	}
}
