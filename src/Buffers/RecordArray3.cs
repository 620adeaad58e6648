/*
 * Treats the memory at a Record9's buffer as a run of consecutive 10-byte records and returns a
 * Record9 for any element. Every constructor and factory leaves one Record9 in Cursor over the
 * given position. FromBuffer routes through RecordView6.ReadRecord, which returns the record the
 * view built over that same buffer.
 */
using System;
using App.Bytes;

namespace Buffers
{
	internal struct RecordArray3
	{
		/// <summary>
		/// Record 0 of the run. A default RecordArray3 leaves it null, and then the indexer,
		/// ToBytes and ContentEquals throw NullReferenceException.
		/// </summary>
		public Record9 Cursor;

		public RecordArray3(BytePointer bytes)
		{
			Cursor = new Record9(BufferPointer.FromBytePointer(ref bytes));
		}

		public RecordArray3(BufferPointer buffer)
		{
			Cursor = new Record9(buffer);
		}

		public RecordArray3(Record9 record)
		{
			Cursor = record;
		}

		public static RecordArray3 FromView(RecordView6 view)
		{
			RecordArray3 result;
			result = new RecordArray3(view.ReadRecord());
			return result;
		}

		public static RecordArray3 FromRecord(Record9 record)
		{
			RecordArray3 result;
			result = new RecordArray3(record);
			return result;
		}

		public static RecordArray3 FromBytes(BytePointer bytes)
		{
			return new RecordArray3(BufferPointer.FromBytePointer(ref bytes));
		}

		public static RecordArray3 FromBuffer(BufferPointer buffer)
		{
			return FromView(new RecordView6(buffer));
		}

		public static BytePointer ToBytes(RecordArray3 array)
		{
			return Record9.GetBytes(array.Cursor);
		}

		public Record9 GetRecord()
		{
			return Cursor;
		}

		public static bool ContentEquals(RecordArray3 left, RecordArray3 right)
		{
			BufferPointer rightBuffer = Record9.GetBuffer(right.Cursor);
			BufferPointer leftBuffer = Record9.GetBuffer(left.Cursor);
			// Left's buffer is passed first, the same order RecordView6 uses.
			return BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
		}

		public static bool ContentNotEquals(RecordArray3 left, RecordArray3 right)
		{
			return !ContentEquals(left, right);
		}

		public static Record9 ToRecord(RecordArray3 array)
		{
			Record9 result;
			result = array.Cursor;
			return result;
		}

		public Record9 this[int index]
		{
			get
			{
				// Record index starts Size() * index bytes past Cursor; for example, index 4
				// starts 40 bytes in. The caller must keep index inside the memory behind Cursor,
				// because the offset is not checked here.
				return (Record9)ByteSearch.PassThrough(new Record9(BufferPointer.Add(ref Cursor.Buffer, (int)Record9.Size() * index)));
			}
		}
	}
}
