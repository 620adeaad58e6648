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
		public ushort UpdateSequenceOffset { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } } // offset = 4
		public ushort UpdateSequenceCount { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 6); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } } // offset = 6
		public ushort FirstAttributeOffset { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 20); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } } // offset = 20
		private static uint size = 48u;
		public static uint RecordSize() { uint result = EntryList.size; return result; }
		public EntryList(BufferPointer buffer) { this.Buffer = buffer; }
		public static EntryList FromGraph(BytePointer pointer) { BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer); EntryList view = new EntryList(buffer); return view; }
		/// <summary>
		/// The view itself: its fields are read in place.
		/// </summary>
		public EntryList GetRecord() { EntryList self = this; return self; }
	}
}
