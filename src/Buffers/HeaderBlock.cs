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
		public ushort BytesPerSector { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 11); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } } // offset = 11
		public byte SectorsPerCluster { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 13); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } } // offset = 13
		/// <summary>
		/// Total sector count of the volume.
		/// </summary>
		public ulong SequenceNumber { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 40); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } } // offset = 40
		/// <summary>
		/// Cluster number of $MFT.
		/// </summary>
		public ulong ChecksumValue { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 48); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } } // offset = 48
		/// <summary>
		/// Clusters per MFT record; a negative value n means 2^-n bytes.
		/// </summary>
		public byte Flags { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 64); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } } // offset = 64
		public ushort TerminatorMark { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 510); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } } // offset = 510
		private static uint size = 512u;
		public static uint BlockSize() { uint result = HeaderBlock.size; return result; }
		public HeaderBlock(BufferPointer buffer) { this.Buffer = buffer; }
		public HeaderBlock() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)BlockSize()]), 0); this.Buffer = buffer; }
		public static HeaderBlock Clone(HeaderBlock source) { return source; }
		public static BufferPointer ToBuffer(HeaderBlock view) { BufferPointer buffer = view.Buffer; return buffer; }
		/// <summary>
		/// Copies the sector size and the sectors per cluster into header.
		/// </summary>
		public void ReadHeader(ref HeaderRecord header) { header.RecordKind = this.BytesPerSector; header.Level = this.SectorsPerCluster; }
	}
}
