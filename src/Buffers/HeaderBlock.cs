using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// NTFS boot sector (512 bytes). BytesPerSector and SectorsPerCluster are read through
	/// ReadHeader; the other names follow the callers.
	/// </summary>
	internal class HeaderBlock
	{
		public BufferPointer Buffer;
		/// <summary>
		/// OEM id, "NTFS    " on an NTFS volume.
		/// </summary>
		public BufferPointer FlagSegment { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 3); return field; } } // offset = 3
		public ushort BytesPerSector { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 11); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 11); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 11
		public byte SectorsPerCluster { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 13); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 13); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 13
		public byte MediaDescriptor { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 21); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 21); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 21
		/// <summary>
		/// Total sector count of the volume.
		/// </summary>
		public ulong SequenceNumber { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 40); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 40); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 40
		/// <summary>
		/// Cluster number of $MFT.
		/// </summary>
		public ulong ChecksumValue { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 48); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 48); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 48
		public ulong MirrorCluster { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 56); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 56); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 56
		/// <summary>
		/// Clusters per MFT record; a negative value n means 2^-n bytes.
		/// </summary>
		public byte Flags { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 64); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 64); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 64
		public byte IndexBlockClusters { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 68); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 68); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 68
		public ulong SerialNumber { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 72); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 72); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 72
		public ushort TerminatorMark { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 510); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 510); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 510
		private static uint size = 512u;
		public static uint BlockSize() { uint result = HeaderBlock.size; return result; }
		public HeaderBlock(HeaderBlock source) { this.Buffer = source.Buffer; }
		public HeaderBlock(BufferPointer buffer) { this.Buffer = buffer; }
		public HeaderBlock() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)BlockSize()]), 0); this.Buffer = buffer; }
		public static HeaderBlock Clone(HeaderBlock source) { return source; }
		public static BytePointer ToBytePointer(HeaderBlock view) { BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer); return pointer; }
		public static BufferPointer ToBuffer(HeaderBlock view) { BufferPointer buffer = view.Buffer; return buffer; }
		public HeaderBlock CopyFrom(HeaderBlock source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)BlockSize()); HeaderBlock self = this; return self; }
		/// <summary>
		/// Copies the sector size and the sectors per cluster into header.
		/// </summary>
		public void ReadHeader(ref HeaderRecord header) { header.RecordKind = this.BytesPerSector; header.Level = this.SectorsPerCluster; }
	}
}
