namespace Thorlabs.ManagedDevice.JetiBoardDriver.API {
    /// <summary>
    /// Names of firmware parameters. The inline notes give each value's type and range as the
    /// firmware reports them.
    /// </summary>
    public enum ParameterCommand {
        ADCR = 0,
        ADCV = 1,
        ALLPARA = 2,
        ANCFAC = 3, // '....ancilliryFactor': ushort
        AVER = 4, // '....avAcquisitions': ushort
        BACKUP = 5,
        BAUD = 6,
        BOXCA = 7, // '....BOXCarW': ushort
        CALIBN = 8,
        DATE = 9,
        DEVNUM = 10,
        DIRECT = 11,
        ETH = 12,
        FAULTPI = 13,
        FAST = 14,
        FIT = 15,
        FLAS = 16,
        FORM = 17,
        FUNC = 18, // '....Function' Enum { reject, charging, polymomial, poly, halfgauss, poly2, halfgaussui, ratpoly }
        GAIN = 19, // '....gainMode__': ushort // values set: '0': Off; '1': Gain-1.5; '2': Gain-2; '3': Gain-3; '4': Gain-4; '5': Gain-5; '6': Gain-6
        GPIO = 20,
        LAMPE = 21,
        LAMPP = 22,
        LASERINT = 23,
        LASERLIM = 24,
        MAXTIN = 25, // '....maximalIntTime_': ushort // value from 10000..60000.. '0x7FFE'
        MAXAVER = 26, // '....maxAvaraging_': ushort // up to 255
        OFFCORR = 27, // '....BCGelectrical': boolean(common[used])
        OFFS = 28, // '....BCG': float // DCmode for dark or gain OFF offset level ('....BCG': float), goes into groundcurve
        OVSAMP = 29, // '....oversampling': ushort // 0: None; 1..4; 10:DUAL 1; 11:DUAL 2, 12: DUAL 3
        PDAG = 30,
        PIXBIN = 31, // '....ADBIN': boolean (common[Unused])
        PIXEL = 32, // '....optimeSignalEvaporation': ushort; // Value 0 .. 100
        PIXRAN = 33, // '....pixelMode__': ushort // according to firmware sensor => lower byte=max width/4 => 3694/4=923, according to firmware 2048*0,6
        PONTIM = 34, // '....idlingTime': boolean (Unused)
        PRESC = 35, // '....': boolean (Unused, undocumented) => ....LAMPP_____Key[ '0' == 0 == Power ON, '1' != 0 == Stand-by]
        RESTORE = 36, // '....getFromFlash': ShortActions (callProcedure)
        SAVE = 37, // '....writeToFlash': ShortActions (callProcedure)
        SDEL = 38, // '....triggerDelay': ushort of XXXXX usec (so can be set as "00022", later
        SENS = 39,
        SERN = 40,
        SYNCFREQ = 41,
        SYNCMOD = 42,
        SPNUM = 43,
        TEMPC = 44,
        TIME = 45,
        /// <summary>
        /// TINT is given in milliseconds, where 0 means 100 µs. For example, 0x1388 equals 5000 ms.
        /// </summary>
        TINT = 46, // '....setIntegralTime': ushort // Value in milliseconds: maximum 60.000 or MAXTIN Zeitwert, minimum 1 a.k.a. 0 => 100us // Cfg: 0x1388 => ushort
        TRIG = 47, // '....triggerMode': ushort // 0: Free Running, 1:Software triger, 2:Strobe, 3:Measurement
        TRSL = 48, // '....triggerSlope': boolean => 0: HiLo; 1: LoHi
        WRAN = 49, // '....sensorMode__': ushort // } WIDTH_PIXEL_SENSOR_TOSHIBA = 3648,  WIDTH_PIXEL_SENSOR_SONY = 3694,  WIDTH_PIXEL_SENSOR_HAMAMATSU = 2048
        TROUTDEL = 50,
        MOTOR = 51, // '....motorSetup_': ushort[XX], // variabl array of byte-arguments
        DEFAULT = 52 // '....stringVariable['XYZ 01/18...'],
    }
}
