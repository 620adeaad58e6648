using System.Runtime.CompilerServices;

namespace Buffers
{
	/// <summary>
	/// Reads the first sector of a file as a VMDK sparse extent header, sharing the sector's bytes.
	/// </summary>
	internal struct BootSectorReader
	{
		private HeaderBuffer header;

		public BootSectorReader(BufferPointer sector)
		{
			this.header = new HeaderBuffer(sector);
		}

		[SpecialName]
		public static BootSectorReader FromBuffer(BufferPointer sector)
		{
			BootSectorReader reader = new BootSectorReader(sector);
			return reader;
		}

		public HeaderBuffer GetHeader()
		{
			HeaderBuffer result = this.header;
			return result;
		}
	}
}
