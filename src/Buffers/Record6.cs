/*
 * Record6 is a 24-byte typed view over a BufferPointer. EntryHandle and EntryPointer are
 * value-type handles around one Entry3 reference; they can be built from spans, memory or an
 * entry, compared, and indexed as packed 40-byte entries. Properties go through the shared Data on
 * every access, so any wrapper over the same memory sees changes at once. EntryHandle.FromMemory
 * goes through an EntryPointer, and only EntryPointer's indexer can store entries.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Layout: Key ulong at 0, Stamp ulong at 8, Size uint at 16 and Weight uint at 20, for the 24
	/// bytes that RecordSize returns. That size is also the stride used by Entry3.Locate and the
	/// record handles.
	/// </summary>
	internal class Record6
	{
		public BufferPointer Data;
		public ulong Key
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 0);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				ulong result = BufferCursor.ToReader(ref cursor).ReadValue();
				return result;
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 0);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}
		public ulong Stamp
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 8);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				ulong result = BufferCursor.ToReader(ref cursor).ReadValue();
				return result;
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 8);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}
		public uint Size
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 16);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				uint result = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return result;
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 16);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
			}
		}
		public uint Weight
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 20);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				uint result = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return result;
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 20);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
			}
		}
		public Record6(Record6 source)
		{
			Data = source.Data;
		}
		public Record6(BufferPointer memory)
		{
			Data = memory;
		}
		/// <summary>
		/// Backs the record with its own zeroed 24-byte array, separate from any Entry3.
		/// </summary>
		public Record6()
		{
			BufferPointer memory = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)RecordSize()]), 0);
			Data = memory;
		}
		/// <summary>
		/// Returns the same instance. CopyFrom is the member that moves bytes between records.
		/// </summary>
		[SpecialName]
		public static Record6 Copy(Record6 record)
		{
			Record6 result = record;
			return result;
		}
		[SpecialName]
		public static BytePointer ToSpan(Record6 record)
		{
			BytePointer span = BufferPointer.ToBytePointer(ref record.Data);
			return span;
		}
		[SpecialName]
		public static BufferPointer ToMemory(Record6 record)
		{
			BufferPointer memory = record.Data;
			return memory;
		}
		/// <summary>
		/// Writes RecordSize bytes from source into this record's current memory and returns this.
		/// Data keeps pointing where it did.
		/// </summary>
		[SpecialName]
		public Record6 CopyFrom(Record6 source)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref source.Data);
			BufferPointer.CopyFromBytes(ref bytes, ref Data, (int)RecordSize());
			Record6 result = this;
			return result;
		}
		public static uint RecordSize()
		{
			uint size = 24u;
			return size;
		}
	}
	internal partial struct EntryHandle
	{
		/// <summary>
		/// A null value marks an empty handle. EntryEquals accepts empty handles, but ToSpan and
		/// the indexer throw NullReferenceException on them.
		/// </summary>
		public Entry3 EntryRef;
		/// <summary>
		/// The span and memory constructors wrap a new Entry3 over those bytes, while the third
		/// constructor keeps the caller's object.
		/// </summary>
		public EntryHandle(BytePointer span)
		{
			BufferPointer pointer = BufferPointer.FromBytePointer(ref span);
			EntryRef = new Entry3(pointer);
		}
		public EntryHandle(BufferPointer memory)
		{
			EntryRef = new Entry3(memory);
		}
		public EntryHandle(Entry3 entry)
		{
			EntryRef = entry;
		}
		/// <summary>
		/// GetEntryCopy returns the pointer's own reference, so the handle and the pointer share
		/// one Entry3 object.
		/// </summary>
		[SpecialName]
		public static EntryHandle FromPointer(EntryPointer pointer)
		{
			EntryHandle handle = new EntryHandle(pointer.GetEntryCopy());
			return handle;
		}
		[SpecialName]
		public static EntryHandle FromEntry(Entry3 entry)
		{
			EntryHandle handle = new EntryHandle(entry);
			return handle;
		}
		[SpecialName]
		public static EntryHandle FromSpan(BytePointer span)
		{
			BufferPointer pointer = BufferPointer.FromBytePointer(ref span);
			EntryHandle handle = new EntryHandle(pointer);
			return handle;
		}
		/// <summary>
		/// Goes through a temporary EntryPointer, which ends the same as new EntryHandle(memory):
		/// one new Entry3 over memory.
		/// </summary>
		[SpecialName]
		public static EntryHandle FromMemory(BufferPointer memory)
		{
			EntryPointer pointer = new EntryPointer(memory);
			EntryHandle handle = FromPointer(pointer);
			return handle;
		}
		[SpecialName]
		public static BytePointer ToSpan(EntryHandle handle)
		{
			BytePointer span = Entry3.ToSpan(handle.EntryRef);
			return span;
		}
		[SpecialName]
		public Entry3 GetEntry()
		{
			Entry3 entry = EntryRef;
			return entry;
		}
		/// <summary>
		/// Equal when neither handle has an entry, or when both entries start at the same byte of
		/// the same buffer.
		/// </summary>
		[SpecialName]
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool EntryEquals(EntryHandle left, EntryHandle right)
		{
			if (left.EntryRef == null && right.EntryRef == null)
			{
				return true;
			}
			// When only one side is empty, that side becomes BytePointer.FromValue(null), and
			// BytePointer.AreEqual decides the result instead of this method returning false.
			BytePointer rightSpan = (right.EntryRef == null) ? BytePointer.FromValue(null) : ToSpan(right);
			BytePointer leftSpan = (left.EntryRef == null) ? BytePointer.FromValue(null) : ToSpan(left);
			return BytePointer.AreEqual(ref leftSpan, ref rightSpan);
		}
		[SpecialName]
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool EntryNotEquals(EntryHandle left, EntryHandle right)
		{
			bool notEqual = !EntryEquals(left, right);
			return notEqual;
		}
		[SpecialName]
		public static Entry3 EntryOf(EntryHandle handle)
		{
			Entry3 entry = handle.EntryRef;
			return entry;
		}
		/// <summary>
		/// Read-only view of entry index in a packed array starting at EntryRef, so index 2 lies at
		/// offset 80. The result is a new Entry3 over that slot, and setting its properties writes
		/// into the buffer.
		/// </summary>
		[IndexerName("EntryAt")]
		public Entry3 this[int index]
		{
			get
			{
				Entry3 entry = new Entry3(BufferPointer.Add(ref EntryRef.Data, (int)Entry3.EntrySize() * index));
				Entry3 result = (Entry3)ByteSearch.PassThrough(entry);
				return result;
			}
		}
	}
	/// <summary>
	/// A handle over one Entry3 reference like EntryHandle, but it compares BufferPointers rather
	/// than BytePointers, and its indexer can also store entries.
	/// </summary>
	internal struct EntryPointer
	{
		private Entry3 entry;
		public EntryPointer(BufferPointer memory)
		{
			entry = new Entry3(memory);
		}
		public EntryPointer(Entry3 entry)
		{
			this.entry = entry;
		}
		[SpecialName]
		public static EntryPointer FromEntry(Entry3 entry)
		{
			EntryPointer pointer = new EntryPointer(entry);
			return pointer;
		}
		[SpecialName]
		public static EntryPointer FromMemory(BufferPointer memory)
		{
			EntryPointer pointer = new EntryPointer(memory);
			return pointer;
		}
		[SpecialName]
		public static BufferPointer ToMemory(EntryPointer pointer)
		{
			BufferPointer memory = Entry3.ToMemory(pointer.entry);
			return memory;
		}
		[SpecialName]
		public Entry3 GetEntry()
		{
			Entry3 result = entry;
			return result;
		}
		[SpecialName]
		public Entry3 GetEntryCopy()
		{
			Entry3 result = entry;
			return result;
		}
		/// <summary>
		/// Two empty pointers are equal. With one empty side, that side is compared as
		/// BufferPointer.FromValue(null); otherwise the two entries' Data values go to AreEqual.
		/// </summary>
		[SpecialName]
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool DataEquals(EntryPointer left, EntryPointer right)
		{
			bool equal;
			if (left.entry == null && right.entry == null)
			{
				equal = true;
			}
			else if (left.entry == null)
			{
				BufferPointer rightMemory = ToMemory(right);
				BufferPointer nullMemory = BufferPointer.FromValue((ValueType)null);
				equal = BufferPointer.AreEqual(ref nullMemory, ref rightMemory);
			}
			else if (right.entry == null)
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
		public static bool DataNotEquals(EntryPointer left, EntryPointer right)
		{
			bool notEqual = !DataEquals(left, right);
			return notEqual;
		}
		[SpecialName]
		public static Entry3 EntryOf(EntryPointer pointer)
		{
			Entry3 result = pointer.entry;
			return result;
		}
		[IndexerName("EntryAt")]
		public Entry3 this[int index]
		{
			get
			{
				Entry3 item = new Entry3(BufferPointer.Add(ref entry.Data, (int)Entry3.EntrySize() * index));
				Entry3 result = (Entry3)ByteSearch.PassThrough(item);
				return result;
			}
			// Copies EntrySize bytes from value into slot index, for example 40 bytes at offset 40
			// for index 1. Value keeps its own memory afterward.
			set
			{
				BufferPointer target = BufferPointer.Add(ref entry.Data, (int)Entry3.EntrySize() * index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Data);
				BufferPointer.CopyFromBytes(ref source, ref target, (int)Entry3.EntrySize());
			}
		}
	}
}
