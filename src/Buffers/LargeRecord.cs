using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Parallels image header (64 bytes): signature at 0, heads at 20, cylinders at 24, sectors per
	/// block at 28, map entries at 32, total sectors at 36 (low word), data start in sectors at 48.
	/// </summary>
	internal class LargeRecord
	{
		public BufferPointer Buffer;
		public BufferPointer Head { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); return field; } } // offset = 0
		public uint SecondSlot { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 20); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 20); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 20
		public uint ThirdSlot { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 24); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 24); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 24
		public uint FourthSlot { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 28); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 28); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 28
		public uint FifthSlot { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 32); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 32); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 32
		public uint SixthSlot { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 36); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 36); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 36
		public uint NinthSlot { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 48); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 48); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 48

		private static uint recordSize = 64u;
		public static uint BlockSize() { uint size = LargeRecord.recordSize; return size; }
		public LargeRecord(LargeRecord source) { this.Buffer = source.Buffer; }
		public LargeRecord(BufferPointer buffer) { this.Buffer = buffer; }
		public LargeRecord()
		{
			BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)LargeRecord.BlockSize()]), 0);
			this.Buffer = buffer;
		}
		public LargeRecord CopyFrom(LargeRecord source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)BlockSize()); LargeRecord self = this; return self; }
		public static LargeRecord Identity(LargeRecord source) { LargeRecord result = source; return result; }
		public static BytePointer ToBytePointer(LargeRecord record) { BytePointer pointer = BufferPointer.ToBytePointer(ref record.Buffer); return pointer; }
		public static BufferPointer ToBufferPointer(LargeRecord record) { BufferPointer buffer = record.Buffer; return buffer; }
	}
}
