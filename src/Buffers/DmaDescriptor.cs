using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// A VDI geometry record (16 bytes): cylinders at 0, heads at 4, sectors per track at 8, sector
	/// size at 12.
	/// </summary>
	internal class DmaDescriptor
	{
		public BufferPointer Data;
		public uint Flags { get { BufferPointer field = BufferPointer.Add(ref this.Data, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Data, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 0
		public uint Size { get { BufferPointer field = BufferPointer.Add(ref this.Data, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Data, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 4
		public uint SourceAddress { get { BufferPointer field = BufferPointer.Add(ref this.Data, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Data, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 8
		public uint TargetAddress { get { BufferPointer field = BufferPointer.Add(ref this.Data, 12); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Data, 12); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 12

		private static uint recordSize = 16u;
		public static uint RecordSize() { uint size = DmaDescriptor.recordSize; return size; }
		public DmaDescriptor(DmaDescriptor source) { this.Data = source.Data; }
		public DmaDescriptor(BufferPointer buffer) { this.Data = buffer; }
		public DmaDescriptor()
		{
			BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)DmaDescriptor.RecordSize()]), 0);
			this.Data = buffer;
		}
		public DmaDescriptor CopyFrom(DmaDescriptor source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Data); BufferPointer.CopyFromBytes(ref pointer, ref this.Data, (int)RecordSize()); DmaDescriptor self = this; return self; }
		public static implicit operator BytePointer(DmaDescriptor source) { BytePointer bytes = BufferPointer.ToBytePointer(ref source.Data); return bytes; }
		public static DmaDescriptor Wrap(DmaDescriptor source) { DmaDescriptor result = source; return result; }
	}
}
