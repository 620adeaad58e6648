using System.Runtime.CompilerServices;

namespace Buffers
{
	/// <summary>
	/// Reference to a VMDK sparse extent header, as ByteSearch.IsValidBootSector checks it. It is
	/// made from the header of an open extent or from a BootSectorReader over a read sector.
	/// </summary>
	internal struct BootSector2
	{
		private HeaderBuffer header;

		public BootSector2(HeaderBuffer header)
		{
			this.header = header;
		}

		[SpecialName]
		public static BootSector2 From(HeaderBuffer header)
		{
			BootSector2 sector = new BootSector2(header);
			return sector;
		}

		[SpecialName]
		public static BootSector2 From(BootSectorReader reader)
		{
			BootSector2 sector = new BootSector2(reader.GetHeader());
			return sector;
		}

		public HeaderBuffer GetHeader()
		{
			HeaderBuffer result = this.header;
			return result;
		}
	}
}
