using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// ext2 inode; room for the largest inode size read here (256 bytes). NestedAt40 is i_block (15 block numbers, or the ext4 extent tree).
	/// </summary>
	internal class PageHeader
	{
		public BufferPointer Buffer;
		public ushort ShortAt0 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 0
		public uint UIntAt4 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 4
		public uint UIntAt8 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 8
		public uint UIntAt12 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 12
		public uint UIntAt16 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 16
		public uint UIntAt32 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 32); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 32); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 32
		public UIntPointer NestedAt40 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 40); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); return pointer; } } // offset = 40

		private static uint recordSize = 256u;
		public static uint RecordSize() { uint size = PageHeader.recordSize; return size; }
		public PageHeader(PageHeader source) { this.Buffer = source.Buffer; }
		public PageHeader(BufferPointer buffer) { this.Buffer = buffer; }
		public PageHeader() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)PageHeader.RecordSize()]), 0); this.Buffer = buffer; }
		public static PageHeader Identity(PageHeader source) { return source; }
	}
}
