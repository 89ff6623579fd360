/*
 * Holds one archive entry's bytes, name, modification time and CRC; ToString shows name and
 * hexadecimal CRC.
 */
using System;

namespace Paratext.Base
{

	public class ZipMember
	{
		public byte[] Data { get; set; }
		public String FileName { get; set; }
		public DateTime ModificationDateTime { get; set; }
		public uint CRC { get; set; }
		
		public override string ToString()
		{
			return String.Format("{0}({1:X})", FileName, CRC);
		}
	}
}
