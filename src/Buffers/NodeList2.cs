using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Value of a $FILE_NAME attribute, also the key of a directory index entry. Times are
	/// FILETIME values.
	/// </summary>
	internal class NodeList2
	{
		public BufferPointer Buffer;
		public ulong CreationTime { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } } // offset = 8
		public ulong ModificationTime { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } } // offset = 16
		public ulong AccessTime { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 32); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } } // offset = 32
		public ulong DataSize { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 48); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } } // offset = 48
		public uint FileAttributes { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 56); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } } // offset = 56
		/// <summary>
		/// Name length in UTF-16 units.
		/// </summary>
		public byte NameLength { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 64); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } } // offset = 64
		/// <summary>
		/// 0 POSIX, 1 Win32, 2 DOS, 3 Win32 and DOS.
		/// </summary>
		public byte Namespace { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 65); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } } // offset = 65
		public BufferPointer NameBuffer { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 66); return field; } } // offset = 66
		private static uint size = 66u;
		public static uint RecordSize() { uint result = NodeList2.size; return result; }
		public NodeList2(BufferPointer buffer) { this.Buffer = buffer; }
		public static NodeList2 FromGraph(BytePointer pointer) { BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer); NodeList2 view = new NodeList2(buffer); return view; }
		/// <summary>
		/// The view itself: its fields are read in place.
		/// </summary>
		public NodeList2 GetNode() { NodeList2 self = this; return self; }
	}
}
