/*
 * Maps named fields onto a 96-byte record held in a BufferPointer. Each property adds its offset
 * to Buffer on every call, then reads or writes 1, 2, 4 or 8 bytes there through a reader of
 * matching width. Offsets run without gaps from 0 to 96, so layout changes shift every later
 * field. Three 8-byte PairView slots at 32, 40 and 48 are read as views over the record and
 * written by copying bytes in. Payload exposes the 8-byte region at 22 as a pointer.
 */
namespace Buffers
{
	internal class RecordView5
	{
		public BufferPointer Buffer;

		/// <summary>
		/// Two-byte fields go through ShortCursor; FirstWord and SecondWord fill offsets 0 to 3.
		/// </summary>
		public ushort FirstWord
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 0);
				ShortCursor cursor = ShortCursor.FromBuffer(ref field);
				ushort result = ShortCursor.ToReader(ref cursor).Read();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 0);
				ShortCursor cursor = ShortCursor.FromBuffer(ref field);
				ShortCursor.ToReader(ref cursor).Write(value);
			}
		}
		public ushort SecondWord
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 2);
				ShortCursor cursor = ShortCursor.FromBuffer(ref field);
				ushort result = ShortCursor.ToReader(ref cursor).Read();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 2);
				ShortCursor cursor = ShortCursor.FromBuffer(ref field);
				ShortCursor.ToReader(ref cursor).Write(value);
			}
		}
		/// <summary>
		/// Single bytes are read directly through the BufferPointer reader; Tag and Kind occupy
		/// offsets 4 and 5.
		/// </summary>
		public byte Tag
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 4);
				byte result = BufferPointer.ToReader(ref field).ReadByte();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 4);
				BufferPointer.ToReader(ref field).WriteByte(value);
			}
		}
		public byte Kind
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 5);
				byte result = BufferPointer.ToReader(ref field).ReadByte();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 5);
				BufferPointer.ToReader(ref field).WriteByte(value);
			}
		}
		/// <summary>
		/// At offset 6, this word brings the record to offset 8, where the uint fields at 8, 12 and
		/// 16 begin.
		/// </summary>
		public ushort ThirdWord
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 6);
				ShortCursor cursor = ShortCursor.FromBuffer(ref field);
				ushort result = ShortCursor.ToReader(ref cursor).Read();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 6);
				ShortCursor cursor = ShortCursor.FromBuffer(ref field);
				ShortCursor.ToReader(ref cursor).Write(value);
			}
		}
		public uint Timestamp
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 8);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref field);
				uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 8);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref field);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}
		public uint Checksum
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 12);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref field);
				uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 12);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref field);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}
		public uint Length
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 16);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref field);
				uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 16);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref field);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}
		/// <summary>
		/// Count takes offsets 20 and 21, ending just before Payload.
		/// </summary>
		public ushort Count
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 20);
				ShortCursor cursor = ShortCursor.FromBuffer(ref field);
				ushort result = ShortCursor.ToReader(ref cursor).Read();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 20);
				ShortCursor cursor = ShortCursor.FromBuffer(ref field);
				ShortCursor.ToReader(ref cursor).Write(value);
			}
		}
		/// <summary>
		/// Returns the position 22 bytes in rather than a value. Nothing here limits how far a
		/// caller reads from it, but the next field starts at 30, so 8 bytes belong to it. Writes
		/// through the returned pointer change the record itself.
		/// </summary>
		public BufferPointer Payload
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 22);
				BufferPointer result = field;
				return result;
			}
		}
		/// <summary>
		/// Fills offsets 30 and 31, between Payload and the first pair slot at 32.
		/// </summary>
		public ushort Extra
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 30);
				ShortCursor cursor = ShortCursor.FromBuffer(ref field);
				ushort result = ShortCursor.ToReader(ref cursor).Read();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 30);
				ShortCursor cursor = ShortCursor.FromBuffer(ref field);
				ShortCursor.ToReader(ref cursor).Write(value);
			}
		}

		/// <summary>
		/// Hands back a view over offsets 32 to 39 of this record rather than a copy, so setting
		/// First or Second on it changes the record.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void ReadLink(ref PairView link)
		{
			BufferPointer field = BufferPointer.Add(ref Buffer, 32);
			PairView result = new PairView(field);
			link = result;
		}
		/// <summary>
		/// Copies link's 8 bytes into offsets 32 to 39. Later changes to link do not reach the
		/// record, unless link came from ReadLink and already views those bytes.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void WriteLink(PairView link)
		{
			PairView target = new PairView(BufferPointer.Add(ref Buffer, 32));
			target.CopyFrom(link);
		}
		/// <summary>
		/// Same pattern as ReadLink, over offsets 40 to 47.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void ReadParent(ref PairView parent)
		{
			BufferPointer field = BufferPointer.Add(ref Buffer, 40);
			PairView result = new PairView(field);
			parent = result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void WriteParent(PairView parent)
		{
			// Copies parent's 8 bytes into offsets 40 to 47 through a temporary view over the
			// record.
			PairView target = new PairView(BufferPointer.Add(ref Buffer, 40));
			target.CopyFrom(parent);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void ReadTail(ref PairView tail)
		{
			// Same pattern as ReadLink, over offsets 48 to 55, the last pair slot.
			BufferPointer field = BufferPointer.Add(ref Buffer, 48);
			PairView result = new PairView(field);
			tail = result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void WriteTail(PairView tail)
		{
			// Copies tail's 8 bytes into offsets 48 to 55.
			PairView target = new PairView(BufferPointer.Add(ref Buffer, 48));
			target.CopyFrom(tail);
		}

		/// <summary>
		/// Eight-byte fields go through BufferCursor; Stamp and Serial fill offsets 56 to 71.
		/// </summary>
		public ulong Stamp
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 56);
				BufferCursor cursor = BufferCursor.FromPointer(ref field);
				ulong result = BufferCursor.ToReader(ref cursor).ReadValue();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 56);
				BufferCursor cursor = BufferCursor.FromPointer(ref field);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}
		public ulong Serial
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 64);
				BufferCursor cursor = BufferCursor.FromPointer(ref field);
				ulong result = BufferCursor.ToReader(ref cursor).ReadValue();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 64);
				BufferCursor cursor = BufferCursor.FromPointer(ref field);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}
		/// <summary>
		/// Offset and Extent are plain uints at 72 and 76. No relation between them, or between
		/// either one and Size(), is checked here.
		/// </summary>
		public uint Offset
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 72);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref field);
				uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 72);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref field);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}
		public uint Extent
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 76);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref field);
				uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 76);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref field);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}
		/// <summary>
		/// Mode takes offsets 80 and 81; the byte fields Flag and Status follow at 82 and 83.
		/// </summary>
		public ushort Mode
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 80);
				ShortCursor cursor = ShortCursor.FromBuffer(ref field);
				ushort result = ShortCursor.ToReader(ref cursor).Read();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 80);
				ShortCursor cursor = ShortCursor.FromBuffer(ref field);
				ShortCursor.ToReader(ref cursor).Write(value);
			}
		}
		public byte Flag
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 82);
				byte result = BufferPointer.ToReader(ref field).ReadByte();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 82);
				BufferPointer.ToReader(ref field).WriteByte(value);
			}
		}
		public byte Status
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 83);
				byte result = BufferPointer.ToReader(ref field).ReadByte();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 83);
				BufferPointer.ToReader(ref field).WriteByte(value);
			}
		}
		/// <summary>
		/// Bits starts at 84, right after the two single-byte fields.
		/// </summary>
		public uint Bits
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 84);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref field);
				uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 84);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref field);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}
		/// <summary>
		/// Group and Rank fill offsets 88 to 91.
		/// </summary>
		public ushort Group
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 88);
				ShortCursor cursor = ShortCursor.FromBuffer(ref field);
				ushort result = ShortCursor.ToReader(ref cursor).Read();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 88);
				ShortCursor cursor = ShortCursor.FromBuffer(ref field);
				ShortCursor.ToReader(ref cursor).Write(value);
			}
		}
		public ushort Rank
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 90);
				ShortCursor cursor = ShortCursor.FromBuffer(ref field);
				ushort result = ShortCursor.ToReader(ref cursor).Read();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 90);
				ShortCursor cursor = ShortCursor.FromBuffer(ref field);
				ShortCursor.ToReader(ref cursor).Write(value);
			}
		}
		/// <summary>
		/// The last field: 92 plus 4 bytes gives the 96 returned by Size(). Widening any field
		/// means moving every later offset and updating Size().
		/// </summary>
		public uint Hash
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 92);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref field);
				uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 92);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref field);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}

		public RecordView5(RecordView5 other)
		{
			// Takes the other view's buffer position and allocates nothing, unlike the
			// parameterless constructor.
			Buffer = other.Buffer;
		}
		public RecordView5(BufferPointer buffer)
		{
			Buffer = buffer;
		}
		public RecordView5()
		{
			// Allocates a zero-filled 96-byte record, so every numeric field reads 0 until it is
			// set.
			BufferPointer buffer = new BufferPointer(new ByteArrayMemory(new byte[Size()]), 0);
			Buffer = buffer;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public static RecordView5 Identity(RecordView5 view)
		{
			RecordView5 result = view;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BytePointer ToBytePointer(RecordView5 view)
		{
			BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer);
			BytePointer result = pointer;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BufferPointer ToBuffer(RecordView5 view)
		{
			BufferPointer result = view.Buffer;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public RecordView5 CopyFrom(RecordView5 source)
		{
			BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer);
			// Copies all 96 bytes from source's position, including the three pair slots and the
			// Payload region, and returns this.
			BufferPointer.CopyFromBytes(ref pointer, ref Buffer, (int)Size());
			RecordView5 result = this;
			return result;
		}

		public static uint Size()
		{
			// Used as the length for allocation and CopyFrom, and as the array stride in
			// RecordHandle6 and RecordRef3.
			uint size = 96u;
			uint result = size;
			return result;
		}
	}
}
