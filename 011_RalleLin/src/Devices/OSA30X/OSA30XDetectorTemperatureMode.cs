/*
 * Gives the detector temperature setting two entries, Low Temperature and High Temperature, each
 * tied to its DetectorTemperatureModes value and added in that order.
 */
namespace RalleLin.Devices.OSA30X
{
	using SelteTia;
	using RalleLin.Devices.OSA30X;
	using DortaTo;

	internal class OSA30XDetectorTemperatureMode : OSADetectorTemperatureMode
	{
		public static readonly string LowMode = "Low Temperature";
		public static readonly string HighMode = "High Temperature";

		public OSA30XDetectorTemperatureMode(IDeviceInterface deviceInterface, OSA owner, ushort channelIndex)
			: base(deviceInterface, owner, channelIndex)
		{
			SingleDeviceMode SingleCalibrationOne = new SingleDeviceMode(this, LowMode, (int)DetectorTemperatureModes.Low);
			SingleDeviceMode SingleCalibrationTwo = new SingleDeviceMode(this, HighMode, (int)DetectorTemperatureModes.High);
			m_modes.Add(SingleCalibrationOne);
			m_modes.Add(SingleCalibrationTwo);
		}

		/// <summary>
		/// The cap is High only while Enabled; when the mode is disabled it falls to Low, which
		/// puts High above the maximum.
		/// </summary>
		public override int MaximumValue()
		{
			if (Enabled)
			{
				return (int)DetectorTemperatureModes.High;
			}
			else
			{
				return (int)DetectorTemperatureModes.Low;
			}
		}



	}



}
