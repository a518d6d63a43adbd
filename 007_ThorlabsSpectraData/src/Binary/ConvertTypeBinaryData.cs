/*
 * Maps byte, short and ushort to the one-byte type codes 0, 1 and 2 used in the binary records,
 * and back again; any other type or code throws NotImplementedException.
 */
using System;

namespace Thorlabs.SpectraData.Binary
{
	public static class ConvertTypeBinaryData
	{
		public static byte GetTypeBinaryData(Type dataType)
		{
			if (dataType.Equals(typeof(byte)))
			{
				return 0x00;
			}

			if (dataType.Equals(typeof(short)))
			{
				return 0x01;
			}

			if (dataType.Equals(typeof(ushort)))
			{
				return 0x02;
			}

			throw new NotImplementedException("For type: " + dataType.FullName);
		}

		public static Type ParseTypeBinaryData(byte dataType)
		{
			switch (dataType)
			{
				case 0x00:
					{
						return typeof(byte);
					}
				case 0x01:
					{
						return typeof(short);
					}
				case 0x02:
					{
						return typeof(ushort);
					}
				default:
					throw new NotImplementedException("For type number: " + dataType);
			}
		}
	}
}
