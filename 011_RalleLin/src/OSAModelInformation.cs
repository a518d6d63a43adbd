namespace RalleLin {
	namespace Devices {

		/// <summary>
		/// The dual purpose of this class is to specify the Thorlabs model names as recorded within
		/// OSA devices as well as look up potential model types.
		/// </summary>
		public abstract class OSAModelInformation {
			/// <summary>
			/// Builds a fresh array on every call, so callers may modify the result without
			/// affecting later lookups.
			/// </summary>
			private static DeviceModel[] NonVirtualOSAs() {
				return new DeviceModel[] {
					new DeviceModel("OSA201",    SelteTia.InstrumentModel.DEVICE_MODEL_OSA201,    new XAxisRange(350, 1000, Unit.nmVac), false, Series.OSA200),
					new DeviceModel("OSA201B",   SelteTia.InstrumentModel.DEVICE_MODEL_OSA201B,   new XAxisRange(350, 1000, Unit.nmVac), false, Series.OSA200),
					new DeviceModel("OSA201C",   SelteTia.InstrumentModel.DEVICE_MODEL_OSA201C,   new XAxisRange(350, 1100, Unit.nmVac), false, Series.OSA200),
					new DeviceModel("OSA202",    SelteTia.InstrumentModel.DEVICE_MODEL_OSA202,    new XAxisRange(600, 1700, Unit.nmVac), false, Series.OSA200),
					new DeviceModel("OSA202C",   SelteTia.InstrumentModel.DEVICE_MODEL_OSA202C,   new XAxisRange(600, 1700, Unit.nmVac), false, Series.OSA200),
					new DeviceModel("OSA203",    SelteTia.InstrumentModel.DEVICE_MODEL_OSA203,    new XAxisRange(1000, 2500, Unit.nmVac), false, Series.OSA200),
					new DeviceModel("OSA203B",   SelteTia.InstrumentModel.DEVICE_MODEL_OSA203B,   new XAxisRange(1000, 2600, Unit.nmVac), false, Series.OSA200),
					new DeviceModel("OSA203C",   SelteTia.InstrumentModel.DEVICE_MODEL_OSA203C,   new XAxisRange(1000, 2600, Unit.nmVac), false, Series.OSA200),
					new DeviceModel("OSA205",    SelteTia.InstrumentModel.DEVICE_MODEL_OSA205,    new XAxisRange(1000, 5600, Unit.nmVac), false, Series.OSA200),
					new DeviceModel("OSA205C",   SelteTia.InstrumentModel.DEVICE_MODEL_OSA205C,   new XAxisRange(1000, 5600, Unit.nmVac), false, Series.OSA200),
					new DeviceModel("OSA206",    SelteTia.InstrumentModel.DEVICE_MODEL_OSA206,    new XAxisRange(3300, 8000, Unit.nmVac), false, Series.OSA200),
					new DeviceModel("OSA206C",   SelteTia.InstrumentModel.DEVICE_MODEL_OSA206C,   new XAxisRange(3300, 8000, Unit.nmVac), false, Series.OSA200),
					new DeviceModel("OSA207",    SelteTia.InstrumentModel.DEVICE_MODEL_OSA207,    new XAxisRange(1000, 12000, Unit.nmVac), false, Series.OSA200),
					new DeviceModel("OSA207C",   SelteTia.InstrumentModel.DEVICE_MODEL_OSA207C,   new XAxisRange(1000, 12000, Unit.nmVac), false, Series.OSA200),
					new DeviceModel("OSA212C",   SelteTia.InstrumentModel.DEVICE_MODEL_OSA212C,   new XAxisRange(350, 1700, Unit.nmVac), false, Series.OSA200),
					new DeviceModel("Redstone302", SelteTia.InstrumentModel.DEVICE_MODEL_REDSTONE_302, new XAxisRange(250, 2500, Unit.nmVac), false, Series.OSA300),
					new DeviceModel("Redstone305", SelteTia.InstrumentModel.DEVICE_MODEL_REDSTONE_305, new XAxisRange(1000, 5600, Unit.nmVac), false, Series.OSA300),
				};
			}
			/// <summary>
			/// Virtual entries mirror physical models with the same wavelength ranges but carry the
			/// virtual flag set to true; there are no virtual OSA206, OSA207 or OSA212C entries.
			/// </summary>
			private static DeviceModel[] VirtualOSAs() {
				return new DeviceModel[] {
					new DeviceModel("Virtual OSA201", SelteTia.InstrumentModel.DEVICE_MODEL_VIRTUAL_OSA201, new XAxisRange(350, 1000, Unit.nmVac), true, Series.OSA200),
					new DeviceModel("Virtual OSA201C", SelteTia.InstrumentModel.DEVICE_MODEL_VIRTUAL_OSA201C, new XAxisRange(350, 1100, Unit.nmVac), true, Series.OSA200),
					new DeviceModel("Virtual OSA202", SelteTia.InstrumentModel.DEVICE_MODEL_VIRTUAL_OSA202, new XAxisRange(600, 1700, Unit.nmVac), true, Series.OSA200),
					new DeviceModel("Virtual OSA202C", SelteTia.InstrumentModel.DEVICE_MODEL_VIRTUAL_OSA202C, new XAxisRange(600, 1700, Unit.nmVac), true, Series.OSA200),
					new DeviceModel("Virtual OSA203", SelteTia.InstrumentModel.DEVICE_MODEL_VIRTUAL_OSA203, new XAxisRange(1000, 2500, Unit.nmVac), true, Series.OSA200),
					new DeviceModel("Virtual OSA203B", SelteTia.InstrumentModel.DEVICE_MODEL_VIRTUAL_OSA203B, new XAxisRange(1000, 2600, Unit.nmVac), true, Series.OSA200),
					new DeviceModel("Virtual OSA203C", SelteTia.InstrumentModel.DEVICE_MODEL_VIRTUAL_OSA203C, new XAxisRange(1000, 2600, Unit.nmVac), true, Series.OSA200),
					new DeviceModel("Virtual OSA205", SelteTia.InstrumentModel.DEVICE_MODEL_VIRTUAL_OSA205, new XAxisRange(1000, 5600, Unit.nmVac), true, Series.OSA200),
					new DeviceModel("Virtual OSA205C", SelteTia.InstrumentModel.DEVICE_MODEL_VIRTUAL_OSA205C, new XAxisRange(1000, 5600, Unit.nmVac), true, Series.OSA200),
					new DeviceModel("Virtual Redstone302", SelteTia.InstrumentModel.DEVICE_MODEL_VIRTUAL_REDSTONE_302, new XAxisRange(250, 2500, Unit.nmVac), true, Series.OSA300),
					new DeviceModel("Virtual Redstone305", SelteTia.InstrumentModel.DEVICE_MODEL_VIRTUAL_REDSTONE_305, new XAxisRange(1000, 5600, Unit.nmVac), true, Series.OSA300),
				};
			}

			/// <summary>
			/// List all OSA models as an array
			/// </summary>
			public static System.Collections.Generic.IEnumerable<DeviceModel> ListAllOSAModels(bool includeVirtual) {
				// Physical models always come before virtual ones, so an index into the result
				// stays stable for physical models whether or not virtual ones are included.
				if (includeVirtual) {
					var list = new System.Collections.Generic.List<DeviceModel>();
					list.AddRange(NonVirtualOSAs());
					list.AddRange(VirtualOSAs());
					return list.ToArray();
				} else {
					return NonVirtualOSAs();
				}
			}

			/// <summary>
			/// Provide the name of the OSA device for the specified device type
			/// </summary>
			public static string TypeToString(SelteTia.InstrumentModel model) {
				// An unknown model does not throw; it yields the name of the fallback entry built
				// in Create.
				return Create(model).ToString();
			}

			/// <summary>
			/// Get the OSA device series (e.g. OSA200, OSA300) as a user-friendly human-readable string.
			/// </summary>
			/// <param name="uSeries">The ushort type of the OSA series to get as a string.</param>
			/// <returns>The user-friendly base string indicating the OSA device  series.</returns>
			public static string GetSeriesAsString(ushort uSeries) {
				// Any ushort casts without error; values outside the two known series fall through
				// to the unknown string.
				Series series = (Series)uSeries;
				if (series == Series.OSA200) {
					return "OSA20X";
				} else if (series == Series.OSA300) {
					return "OSA30X";
				} else {
					return "Unknown Device";
				}
			}

			/// <summary>
			/// Get the OSA device series (e.g. OSA200, OSA300) as a Series type.
			/// </summary>
			/// <param name="strSeries">A string type of the OSA series to get as a Series enumeration.</param>
			/// <returns>The Series type indicating the OSA device series.</returns>
			public static Series GetSeriesStringAsSeries(string strSeries) {
				// Comparison is exact and case-sensitive, so only the strings produced by
				// GetSeriesAsString round-trip.
				if (strSeries == "OSA20X") {
					return Series.OSA200;
				} else if (strSeries == "OSA30X") {
					return Series.OSA300;
				} else {
					return Series.UnknownSeries;
				}
			}

			/// <summary>
			/// Linear search over freshly built arrays; the first matching entry wins, physical
			/// models before virtual ones.
			/// </summary>
			private static DeviceModel Create(SelteTia.InstrumentModel model) {
				foreach (var d in NonVirtualOSAs()) {
					if (model == d.GetInstrumentType()) {
						return d;
					}
				}

				foreach (var d in VirtualOSAs()) {
					if (model == d.GetInstrumentType()) {
						return d;
					}
				}

				// Fallback has a zero-width range from 0 to 0 nm and uses the constructor without
				// a series argument.
				return new DeviceModel("Unknown Device", new XAxisRange(0, 0, Unit.nmVac), false);
			}
		}
	}
}
