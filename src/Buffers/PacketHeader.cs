using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// The 16-byte common attribute header; its size is where the resident or non-resident
	/// part starts.
	/// </summary>
	internal class PacketHeader
	{
		public BufferPointer Data;
		private static uint size = 16u;
		public static uint HeaderSize() { uint result = PacketHeader.size; return result; }
		public PacketHeader(BufferPointer buffer) { this.Data = buffer; }
		public static BufferPointer ToBuffer(PacketHeader view) { BufferPointer buffer = view.Data; return buffer; }
	}
}
