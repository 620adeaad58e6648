using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Non-resident part of an attribute, 16 bytes into it. RunListOffset counts from the
	/// attribute start.
	/// </summary>
	internal class BlockList
	{
		public BufferPointer Buffer;
		public ulong StartVcn { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } } // offset = 0
		public ulong LastVcn { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } } // offset = 8
		public ushort RunListOffset { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } } // offset = 16
		public ulong AllocatedSize { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 24); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } } // offset = 24
		public ulong DataSize { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 32); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } } // offset = 32
		public ulong InitializedSize { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 40); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } } // offset = 40
		private static uint size = 48u;
		public static uint RecordSize() { uint result = BlockList.size; return result; }
		public BlockList(BufferPointer buffer) { this.Buffer = buffer; }
		public static BlockList FromGraph(BytePointer pointer) { BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer); BlockList view = new BlockList(buffer); return view; }
		public static BytePointer ToGraph(BlockList view) { BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer); return pointer; }
		/// <summary>
		/// The view itself: its fields are read in place.
		/// </summary>
		public BlockList GetBlock() { BlockList self = this; return self; }
	}
}
