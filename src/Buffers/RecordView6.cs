/*
 * Wraps one Record9 and indexes the consecutive 10-byte records that follow it. The getter
 * positions a Record9 on a slot, and the setter copies a whole record into a slot. The record
 * stays private, and ContentEquals accepts a null record on either side.
 */
using System;
using App.Bytes;

namespace Buffers
{
	internal struct RecordView6
	{
		private Record9 record;

		public RecordView6(BufferPointer buffer)
		{
			record = new Record9(buffer);
		}

		public RecordView6(Record9 source)
		{
			record = source;
		}

		public static RecordView6 WrapRecord(Record9 source)
		{
			RecordView6 result;
			result = new RecordView6(source);
			return result;
		}

		public static RecordView6 WrapBuffer(BufferPointer buffer)
		{
			RecordView6 result;
			result = new RecordView6(buffer);
			return result;
		}

		public static BufferPointer UnwrapBuffer(RecordView6 view)
		{
			return Record9.GetBuffer(view.record);
		}

		public Record9 GetRecord()
		{
			return record;
		}

		public Record9 ReadRecord()
		{
			return record;
		}

		public static bool ContentEquals(RecordView6 left, RecordView6 right)
		{
			// Two null sides are equal without reading any buffer. When exactly one side is null,
			// that side is replaced by BufferPointer.FromValue(null), and left stays AreEqual's
			// first argument.
			if (left.record == null && right.record == null)
			{
				return true;
			}
			if (left.record == null)
			{
				BufferPointer other = UnwrapBuffer(right);
				BufferPointer empty = BufferPointer.FromValue(null);
				return BufferPointer.AreEqual(ref empty, ref other);
			}
			if (right.record == null)
			{
				BufferPointer empty = BufferPointer.FromValue(null);
				BufferPointer own = UnwrapBuffer(left);
				return BufferPointer.AreEqual(ref own, ref empty);
			}
			BufferPointer rightBuffer = UnwrapBuffer(right);
			BufferPointer leftBuffer = UnwrapBuffer(left);
			return BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
		}

		public static bool ContentNotEquals(RecordView6 left, RecordView6 right)
		{
			return !ContentEquals(left, right);
		}

		public static Record9 RecordOf(RecordView6 view)
		{
			Record9 result;
			result = view.record;
			return result;
		}

		public Record9 this[int index]
		{
			get
			{
				// The getter uses a 10-byte stride, so index 2 starts 20 bytes after the wrapped
				// record.
				return (Record9)ByteSearch.PassThrough(new Record9(BufferPointer.Add(ref record.Buffer, (int)Record9.Size() * index)));
			}
			set
			{
				// Slot 0 is the wrapped record itself, so assigning to it overwrites that record.
				BufferPointer target = BufferPointer.Add(ref record.Buffer, (int)Record9.Size() * index);
				// A null value throws here, before anything in the target slot changes.
				BytePointer source = BufferPointer.ToBytePointer(ref value.Buffer);
				// Exactly Size() bytes are copied, so the neighbouring records are not touched.
				BufferPointer.CopyFromBytes(
					ref source,
					ref target,
					(int)Record9.Size()
				);
			}
		}
	}
}
