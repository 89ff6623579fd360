/*
 * Computes a 32-bit CRC over a byte array: the static constructor fills a 256-entry table once,
 * and ByteArrayCRC folds each byte through it, starting from all ones and inverting the result.
 */
namespace Paratext.BackupRestore
{
	public static class CalculateCRC
	{
		static readonly uint[] table;

		static CalculateCRC()
		{
			table = new uint[256];

			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (var k = 8; --k >= 0; )
				{
					if ((c & 1) == 1)
						c = 0xEDB88320 ^ (c >> 1);
					else
						c >>= 1;
				}

				table[n] = c;
			}
		}

		public static uint ByteArrayCRC(byte[] data)
		{
			uint crc = 0xFFFFFFFF;
			int n = 0;
			int remaining = data.Length;
			while (--remaining >= 0)
			{
				crc = (crc >> 8)  ^ table[(int)((crc ^ data[n++]) & 0xff)];
			}

			return ~crc;
		}
	}
}
