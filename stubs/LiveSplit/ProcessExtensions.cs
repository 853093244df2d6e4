// Stands in for LiveSplit's process helpers.
using System.Diagnostics;
using System.IO;

namespace UnityASLGen.LiveSplit
{
	public static class ProcessExtensions
	{
		/// <summary>
		/// Reads the bitness from the main module's PE or ELF header.
		/// </summary>
		public static bool Is64Bit(this Process process)
		{
			using (var reader = new BinaryReader(File.OpenRead(process.MainModule.FileName)))
			{
				if (reader.ReadUInt32() == 0x464C457F)
					return reader.ReadByte() == 2;
				reader.BaseStream.Position = 0x3C;
				reader.BaseStream.Position = reader.ReadInt32() + 4;
				var machine = reader.ReadUInt16();
				return machine == 0x8664 || machine == 0xAA64;
			}
		}
	}
}
