using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Common header of an MFT attribute. SequenceNumber is the attribute type (0x10, 0x30,
	/// 0x80, ...; 0xFFFFFFFF ends the list), Checksum the attribute length, Flags the non-resident flag.
	/// </summary>
	internal class SlotList
	{
		public BufferPointer Buffer;
		public uint SequenceNumber { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 0
		public uint Checksum { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 4
		public byte Flags { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 8
		public byte NameLength { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 9); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 9); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 9
		public ushort NameOffset { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 10); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 10); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 10
		/// <summary>
		/// 0x0001 compressed, 0x4000 encrypted, 0x8000 sparse.
		/// </summary>
		public ushort AttributeFlags { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 12
		public ushort AttributeId { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 14); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 14); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 14
		private static uint size = 16u;
		public static uint HeaderSize() { uint result = SlotList.size; return result; }
		public SlotList(SlotList source) { this.Buffer = source.Buffer; }
		public SlotList(BufferPointer buffer) { this.Buffer = buffer; }
		public SlotList() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)HeaderSize()]), 0); this.Buffer = buffer; }
		public static SlotList Clone(SlotList source) { return source; }
		public static BytePointer ToBytePointer(SlotList view) { BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer); return pointer; }
		public static BufferPointer ToBuffer(SlotList view) { BufferPointer buffer = view.Buffer; return buffer; }
		public static SlotList FromGraph(BytePointer pointer) { BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer); SlotList view = new SlotList(buffer); return view; }
		public static BytePointer ToGraph(SlotList view) { BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer); return pointer; }
		/// <summary>
		/// The view itself: its fields are read in place.
		/// </summary>
		public SlotList GetSlot() { SlotList self = this; return self; }
		public SlotList CopyFrom(SlotList source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)HeaderSize()); SlotList self = this; return self; }
	}
}
