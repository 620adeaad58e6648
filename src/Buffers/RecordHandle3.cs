/*
 * Two value-type handles around one Record6 reference. They can be built from spans, memory or a
 * record, compared by their memory, and indexed as packed 24-byte records. RecordHandle3 has a
 * read-only indexer and a DataEquals with no empty-handle branch. RecordPointer handles empty
 * sides, and its indexer can also copy a record into a slot.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using App.Bytes;

namespace Buffers
{
	internal struct RecordHandle3
	{
		public Record6 Record;
		public RecordHandle3(BytePointer span)
		{
			BufferPointer pointer = BufferPointer.FromBytePointer(ref span);
			Record = new Record6(pointer);
		}
		public RecordHandle3(BufferPointer memory)
		{
			Record = new Record6(memory);
		}
		public RecordHandle3(Record6 record)
		{
			Record = record;
		}
		[SpecialName]
		public static RecordHandle3 FromPointer(RecordPointer pointer)
		{
			// GetRecord returns the pointer's own reference, so the two structs then share one
			// Record6 object.
			RecordHandle3 handle = new RecordHandle3(pointer.GetRecord());
			return handle;
		}
		[SpecialName]
		public static RecordHandle3 FromRecord(Record6 record)
		{
			RecordHandle3 handle = new RecordHandle3(record);
			return handle;
		}
		[SpecialName]
		public static RecordHandle3 FromSpan(BytePointer span)
		{
			BufferPointer pointer = BufferPointer.FromBytePointer(ref span);
			RecordHandle3 handle = new RecordHandle3(pointer);
			return handle;
		}
		[SpecialName]
		public static RecordHandle3 FromMemory(BufferPointer memory)
		{
			RecordPointer pointer = new RecordPointer(memory);
			RecordHandle3 handle = FromPointer(pointer);
			return handle;
		}
		[SpecialName]
		public static BytePointer ToSpan(RecordHandle3 handle)
		{
			BytePointer span = Record6.ToSpan(handle.Record);
			return span;
		}
		[SpecialName]
		public Record6 GetRecord()
		{
			Record6 record = Record;
			return record;
		}
		/// <summary>
		/// There is no empty-handle branch here. If either Record is null, Record6.ToMemory
		/// dereferences it and throws NullReferenceException.
		/// </summary>
		[SpecialName]
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool DataEquals(RecordHandle3 left, RecordHandle3 right)
		{
			BufferPointer rightMemory = Record6.ToMemory(right.Record);
			BufferPointer leftMemory = Record6.ToMemory(left.Record);
			bool equal = BufferPointer.AreEqual(ref leftMemory, ref rightMemory);
			return equal;
		}
		[SpecialName]
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool DataNotEquals(RecordHandle3 left, RecordHandle3 right)
		{
			bool notEqual = !DataEquals(left, right);
			return notEqual;
		}
		[SpecialName]
		public static Record6 RecordOf(RecordHandle3 handle)
		{
			Record6 record = handle.Record;
			return record;
		}
		/// <summary>
		/// Read-only: item index starts RecordSize * index bytes past Record.Data, so index 3 is at
		/// 72. A null Record throws.
		/// </summary>
		[IndexerName("RecordAt")]
		public Record6 this[int index]
		{
			get
			{
				Record6 record = new Record6(BufferPointer.Add(ref Record.Data, (int)Record6.RecordSize() * index));
				Record6 result = (Record6)ByteSearch.PassThrough(record);
				return result;
			}
		}
	}
	internal struct RecordPointer
	{
		private Record6 record;
		public RecordPointer(BufferPointer memory)
		{
			record = new Record6(memory);
		}
		public RecordPointer(Record6 record)
		{
			this.record = record;
		}
		[SpecialName]
		public static RecordPointer FromRecord(Record6 record)
		{
			RecordPointer pointer = new RecordPointer(record);
			return pointer;
		}
		[SpecialName]
		public static RecordPointer FromMemory(BufferPointer memory)
		{
			RecordPointer pointer = new RecordPointer(memory);
			return pointer;
		}
		[SpecialName]
		public static BufferPointer ToMemory(RecordPointer pointer)
		{
			BufferPointer memory = Record6.ToMemory(pointer.record);
			return memory;
		}
		/// <summary>
		/// GetRecordCopy and GetRecord both return the stored reference itself.
		/// </summary>
		[SpecialName]
		public Record6 GetRecordCopy()
		{
			Record6 result = record;
			return result;
		}
		[SpecialName]
		public Record6 GetRecord()
		{
			Record6 result = record;
			return result;
		}
		/// <summary>
		/// Two empty pointers are equal without touching memory. An empty side on its own is
		/// compared as BufferPointer.FromValue(null).
		/// </summary>
		[SpecialName]
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool DataEquals(RecordPointer left, RecordPointer right)
		{
			bool equal;
			if (left.record == null && right.record == null)
			{
				equal = true;
			}
			else if (left.record == null)
			{
				BufferPointer rightMemory = ToMemory(right);
				BufferPointer nullMemory = BufferPointer.FromValue((ValueType)null);
				equal = BufferPointer.AreEqual(ref nullMemory, ref rightMemory);
			}
			else if (right.record == null)
			{
				BufferPointer nullMemory = BufferPointer.FromValue((ValueType)null);
				BufferPointer leftMemory = ToMemory(left);
				equal = BufferPointer.AreEqual(ref leftMemory, ref nullMemory);
			}
			else
			{
				BufferPointer rightMemory = ToMemory(right);
				BufferPointer leftMemory = ToMemory(left);
				equal = BufferPointer.AreEqual(ref leftMemory, ref rightMemory);
			}
			return equal;
		}
		[SpecialName]
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool DataNotEquals(RecordPointer left, RecordPointer right)
		{
			bool notEqual = !DataEquals(left, right);
			return notEqual;
		}
		[SpecialName]
		public static Record6 RecordOf(RecordPointer pointer)
		{
			Record6 result = pointer.record;
			return result;
		}
		[IndexerName("RecordAt")]
		public Record6 this[int index]
		{
			get
			{
				Record6 item = new Record6(BufferPointer.Add(ref record.Data, (int)Record6.RecordSize() * index));
				Record6 result = (Record6)ByteSearch.PassThrough(item);
				return result;
			}
			// Copies 24 bytes from value into slot index. With index 0 this overwrites the record
			// the pointer wraps.
			set
			{
				BufferPointer target = BufferPointer.Add(ref record.Data, (int)Record6.RecordSize() * index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Data);
				BufferPointer.CopyFromBytes(ref source, ref target, (int)Record6.RecordSize());
			}
		}
	}
}
