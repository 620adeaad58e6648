using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Grain marker of a compressed (streamOptimized) sparse extent: the grain's sector and the size
	/// of the zlib data that follows.
	/// </summary>
	internal class DirectoryBlock
	{
		public BufferPointer Buffer;
		/// <summary>
		/// First sector of the grain on the extent.
		/// </summary>
		public ulong Sector { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 0
		/// <summary>
		/// Compressed bytes that follow the marker.
		/// </summary>
		public uint DataSize { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 8

		private static uint recordSize = 12u;
		public static uint Size() { uint size = DirectoryBlock.recordSize; return size; }
		public DirectoryBlock()
		{
			BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)DirectoryBlock.Size()]), 0);
			this.Buffer = buffer;
		}
		/// <summary>
		/// Returns the same record, not a copy.
		/// </summary>
		public static DirectoryBlock Wrap(DirectoryBlock source) { DirectoryBlock result = source; return result; }
		public static BufferPointer ToBuffer(DirectoryBlock record) { BufferPointer buffer = record.Buffer; return buffer; }
	}
}
