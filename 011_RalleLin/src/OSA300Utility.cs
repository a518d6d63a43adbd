namespace RalleLin {
	namespace Devices {
		/// <summary>
		/// Provides utility functions for customizing sampling quality for the OSA300 series.
		/// </summary>
		namespace OSA30X {
			/// <summary>
			/// Declares the general utility methods for the OSA xxx series driver.
			/// </summary>
			public static class OSA300Utility {
				/// <summary>
				/// 15 sensitivity modes = 3 motor speeds × 5 sample rates, matching the divisor 5
				/// used below.
				/// </summary>
				public const int NumberOfSensitivityModes = 15;
				public const int NumberOfSampleRateModes = 5;
				public const int NumberOfMotorSpeedModes = 3;
				public const int NumberOfResolutionModes = 6;

				/// <summary>
				/// Retrieves the component motor speed value from within the combined sensitivity mode.
				/// </summary>
				public static OSA30XMotorSpeedValue GetMotorSpeed(int sensitivity) {
					// Integer division by 5 gives the motor speed; for example, sensitivity 13
					// gives 13 / 5 = 2. Inputs are not range-checked.
					return (OSA30XMotorSpeedValue)(sensitivity / 5);
				}

				/// <summary>
				/// Retrieves the component sample rate value from within the combined sensitivity mode.
				/// </summary>
				public static OSA30XSampleRateValue GetSampleRate(int sensitivity) {
					// The remainder gives the sample rate; for example, 13 % 5 = 3. A negative
					// input yields a negative remainder.
					return (OSA30XSampleRateValue)(sensitivity % 5);
				}

				/// <summary>
				/// Retrieves the combined sensitivity index from the motor and sample rate values.
				/// </summary>
				public static int GetSensitivityMode(OSA30XMotorSpeedValue motorSpeed, OSA30XSampleRateValue sampleRate) {
					// Inverse of the two getters: motor speed 2 with sample rate 3 gives 2 * 5 + 3
					// = 13.
					return (int)motorSpeed * 5 + (int)sampleRate;
				}
			}
		}
	}
}
