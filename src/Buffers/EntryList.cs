using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Header of an MFT file record ("FILE").
	/// </summary>
	internal class EntryList
	{
		public BufferPointer Buffer;
		public BufferPointer Signature { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); return field; } } // offset = 0
		public ushort UpdateSequenceOffset { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 4
		public ushort UpdateSequenceCount { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 6); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 6); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 6
		public ulong LogSequenceNumber { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 8
		public ushort SequenceNumber { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 16
		public ushort LinkCount { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 18); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 18); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 18
		public ushort FirstAttributeOffset { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 20); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 20); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 20
		/// <summary>
		/// 1: in use, 2: directory.
		/// </summary>
		public ushort RecordFlags { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 22); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 22); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 22
		public uint UsedSize { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 24); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 24); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 24
		public uint AllocatedSize { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 28); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 28); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 28
		public ulong BaseRecord { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 32); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 32); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 32
		public ushort NextAttributeId { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 40); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 40); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 40
		private static uint size = 48u;
		public static uint RecordSize() { uint result = EntryList.size; return result; }
		public EntryList(EntryList source) { this.Buffer = source.Buffer; }
		public EntryList(BufferPointer buffer) { this.Buffer = buffer; }
		public EntryList() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)RecordSize()]), 0); this.Buffer = buffer; }
		public static EntryList Clone(EntryList source) { return source; }
		public static BytePointer ToBytePointer(EntryList view) { BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer); return pointer; }
		public static BufferPointer ToBuffer(EntryList view) { BufferPointer buffer = view.Buffer; return buffer; }
		public static EntryList FromGraph(BytePointer pointer) { BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer); EntryList view = new EntryList(buffer); return view; }
		public static BytePointer ToGraph(EntryList view) { BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer); return pointer; }
		/// <summary>
		/// The view itself: its fields are read in place.
		/// </summary>
		public EntryList GetRecord() { EntryList self = this; return self; }
		public EntryList CopyFrom(EntryList source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)RecordSize()); EntryList self = this; return self; }
	}
}
