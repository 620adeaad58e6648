/*
 * Gives typed access to a 10-byte record in a BufferPointer: a ulong key at offset 0, a flags byte
 * at 8 and a payload position at 9. Each accessor recomputes its position from Buffer, so values
 * live only in that memory. RecordArray3 and RecordView6 step Size() bytes between records.
 */
using System;

namespace Buffers
{
	internal class Record9
	{
		public BufferPointer Buffer;

		public ulong Key
		{
			get
			{
				BufferPointer position = BufferPointer.Add(ref Buffer, 0);
				BufferCursor cursor = BufferCursor.FromPointer(ref position);
				return BufferCursor.ToReader(ref cursor).ReadValue();
			}
			set
			{
				BufferPointer position = BufferPointer.Add(ref Buffer, 0);
				BufferCursor cursor = BufferCursor.FromPointer(ref position);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}

		public byte Flags
		{
			get
			{
				BufferPointer position = BufferPointer.Add(ref Buffer, 8);
				// Flags is a single byte, so it is read through the pointer's own reader instead
				// of a typed cursor.
				return BufferPointer.ToReader(ref position).ReadByte();
			}
			set
			{
				BufferPointer position = BufferPointer.Add(ref Buffer, 8);
				BufferPointer.ToReader(ref position).WriteByte(value);
			}
		}

		public BufferPointer Payload
		{
			get
			{
				// Only a position is returned, with no length. By Size(), one byte at offset 9
				// belongs to this record; in an array, bytes read past it belong to the next
				// record.
				return BufferPointer.Add(ref Buffer, 9);
			}
		}

		public Record9(Record9 source)
		{
			Buffer = source.Buffer;
		}

		public Record9(BufferPointer buffer)
		{
			Buffer = buffer;
		}

		public Record9()
		{
			// Allocates a fresh zero-filled array of Size() bytes, which covers Key, Flags and the
			// payload byte.
			Buffer = new BufferPointer(new ByteArrayMemory(new byte[(int)Size()]), 0);
		}

		public static Record9 Identity(Record9 record)
		{
			return record;
		}

		public static BytePointer GetBytes(Record9 record)
		{
			return BufferPointer.ToBytePointer(ref record.Buffer);
		}

		public static BufferPointer GetBuffer(Record9 record)
		{
			return record.Buffer;
		}

		public Record9 CopyFrom(Record9 source)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref source.Buffer);
			// Copies Size() bytes, which is offsets 0 through 9, from source into this record's
			// position, then returns this.
			BufferPointer.CopyFromBytes(ref bytes, ref Buffer, (int)Size());
			return this;
		}

		public static uint Size()
		{
			return 10u;
		}
	}
}
