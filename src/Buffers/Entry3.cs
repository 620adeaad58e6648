/*
 * Typed views over fixed-layout byte records. Each class holds a BufferPointer named Data, and its
 * property gets and sets read and write at fixed byte offsets from it, so wrappers built on the
 * same Data see and change the same bytes. Entry3 is a 40-byte header whose Locate reaches 24-byte
 * Record6 items placed after it. BytePair and FlagPair are 2-byte layouts and Frame2 is an 11-byte
 * layout. PairHandle wraps one BytePair so it can be compared by memory and indexed as an array of
 * pairs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Layout: Tag uint at 0, a 16-byte Body area at 4, Count uint at 20, Ticks ulong at 24 and
	/// Hash ulong at 32, for the 40 bytes that EntrySize returns. The object keeps no field values
	/// of its own.
	/// </summary>
	internal class Entry3
	{
		/// <summary>
		/// Start of this entry's bytes. Every offset below is relative to it, so reassigning Data
		/// moves the view without touching any bytes.
		/// </summary>
		public BufferPointer Data;
		public uint Tag
		{
			get
			{
				// Each access builds a fresh pointer at the field offset and a reader over it.
				// Nothing is cached, so a write made through another wrapper on the same memory
				// shows up at the next get.
				BufferPointer pointer = BufferPointer.Add(ref Data, 0);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				uint result = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return result;
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 0);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
			}
		}
		/// <summary>
		/// Returns a pointer into the entry, not a value: the 16 bytes from offset 4 up to Count at
		/// 20. Writes through it change this entry.
		/// </summary>
		public BufferPointer Body
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 4);
				return pointer;
			}
		}
		public uint Count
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
		/// <summary>
		/// The two ulong fields, 8 bytes apart at 24 and 32, go through BufferCursor. Tag and Count
		/// go through UIntPointer instead.
		/// </summary>
		public ulong Ticks
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 24);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				ulong result = BufferCursor.ToReader(ref cursor).ReadValue();
				return result;
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 24);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}
		public ulong Hash
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 32);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				ulong result = BufferCursor.ToReader(ref cursor).ReadValue();
				return result;
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 32);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}
		/// <summary>
		/// Aims the caller's record at item index of the Record6 array that begins at byte 40,
		/// where the 40-byte header ends. Item n starts at 40 + 24 * n, so index 2 gives offset 88.
		/// The result is a new wrapper over those bytes, which lie outside the EntrySize bytes the
		/// header counts.
		/// </summary>
		[SpecialName]
		public void Locate(ref Record6 record, int index)
		{
			BufferPointer records = BufferPointer.Add(ref Data, 40);
			BufferPointer pointer = BufferPointer.Add(ref records, (int)Record6.RecordSize() * index);
			record = new Record6(pointer);
		}
		/// <summary>
		/// Takes source's Data as is, so both objects read and write the same bytes.
		/// </summary>
		public Entry3(Entry3 source)
		{
			Data = source.Data;
		}
		public Entry3(BufferPointer memory)
		{
			Data = memory;
		}
		/// <summary>
		/// Backs the entry with a new zeroed array of EntrySize bytes at offset 0, so every field
		/// reads as 0 until it is written.
		/// </summary>
		public Entry3()
		{
			BufferPointer memory = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)EntrySize()]), 0);
			Data = memory;
		}
		/// <summary>
		/// Returns the very same instance, not a duplicate, so changes made through the result
		/// appear in entry.
		/// </summary>
		[SpecialName]
		public static Entry3 Copy(Entry3 entry)
		{
			Entry3 result = entry;
			return result;
		}
		[SpecialName]
		public static BytePointer ToSpan(Entry3 entry)
		{
			BytePointer span = BufferPointer.ToBytePointer(ref entry.Data);
			return span;
		}
		[SpecialName]
		public static BufferPointer ToMemory(Entry3 entry)
		{
			BufferPointer memory = entry.Data;
			return memory;
		}
		/// <summary>
		/// Copies EntrySize bytes from source into the memory this entry already points at. Data
		/// itself is not reassigned, and returning this lets calls chain.
		/// </summary>
		[SpecialName]
		public Entry3 CopyFrom(Entry3 source)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref source.Data);
			BufferPointer.CopyFromBytes(ref bytes, ref Data, (int)EntrySize());
			Entry3 result = this;
			return result;
		}
		public static uint EntrySize()
		{
			uint size = 40u;
			return size;
		}
	}
	/// <summary>
	/// Value-type handle around one BytePair reference. A null reference makes the handle empty:
	/// DataEquals accepts empty handles, but the indexer throws NullReferenceException on them.
	/// </summary>
	internal struct PairHandle
	{
		private BytePair pair;
		public PairHandle(BufferPointer memory)
		{
			pair = new BytePair(memory);
		}
		public PairHandle(BytePair pair)
		{
			this.pair = pair;
		}
		[SpecialName]
		public static PairHandle FromPair(BytePair pair)
		{
			PairHandle handle = new PairHandle(pair);
			return handle;
		}
		[SpecialName]
		public static PairHandle FromMemory(BufferPointer memory)
		{
			PairHandle handle = new PairHandle(memory);
			return handle;
		}
		[SpecialName]
		public static BufferPointer ToMemory(PairHandle handle)
		{
			BufferPointer memory = BytePair.ToMemory(handle.pair);
			return memory;
		}
		/// <summary>
		/// GetPair and GetPairCopy both return the same stored BytePair reference.
		/// </summary>
		[SpecialName]
		public BytePair GetPair()
		{
			BytePair result = pair;
			return result;
		}
		[SpecialName]
		public BytePair GetPairCopy()
		{
			BytePair result = pair;
			return result;
		}
		/// <summary>
		/// Two empty handles are equal without touching memory. When only one handle is empty, its
		/// side is replaced by BufferPointer.FromValue(null) and the result is left to
		/// BufferPointer.AreEqual.
		/// </summary>
		[SpecialName]
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool DataEquals(PairHandle left, PairHandle right)
		{
			bool equal;
			if (left.pair == null && right.pair == null)
			{
				equal = true;
			}
			else if (left.pair == null)
			{
				BufferPointer rightMemory = ToMemory(right);
				BufferPointer nullMemory = BufferPointer.FromValue((ValueType)null);
				equal = BufferPointer.AreEqual(ref nullMemory, ref rightMemory);
			}
			else if (right.pair == null)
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
		public static bool DataNotEquals(PairHandle left, PairHandle right)
		{
			bool notEqual = !DataEquals(left, right);
			return notEqual;
		}
		[SpecialName]
		public static BytePair PairOf(PairHandle handle)
		{
			BytePair result = handle.pair;
			return result;
		}
		/// <summary>
		/// Treats the wrapped pair as the first of a packed array of 2-byte pairs, so index 3 maps
		/// to byte 6 from pair.Data. The getter wraps that slot in a new BytePair. The setter
		/// copies PairSize bytes from value into the slot.
		/// </summary>
		[IndexerName("PairAt")]
		public BytePair this[int index]
		{
			get
			{
				BytePair item = new BytePair(BufferPointer.Add(ref pair.Data, (int)BytePair.PairSize() * index));
				BytePair result = (BytePair)ByteSearch.PassThrough(item);
				return result;
			}
			set
			{
				BufferPointer target = BufferPointer.Add(ref pair.Data, (int)BytePair.PairSize() * index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Data);
				BufferPointer.CopyFromBytes(ref source, ref target, (int)BytePair.PairSize());
			}
		}
	}
	/// <summary>
	/// Two single-byte fields, First at offset 0 and Second at 1, for a size of 2.
	/// </summary>
	internal class BytePair
	{
		public BufferPointer Data;
		public byte First
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 0);
				byte result = BufferPointer.ToReader(ref pointer).ReadByte();
				return result;
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 0);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
			}
		}
		public byte Second
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 1);
				byte result = BufferPointer.ToReader(ref pointer).ReadByte();
				return result;
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 1);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
			}
		}
		public BytePair(BytePair source)
		{
			Data = source.Data;
		}
		public BytePair(BufferPointer memory)
		{
			Data = memory;
		}
		public BytePair()
		{
			BufferPointer memory = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)PairSize()]), 0);
			Data = memory;
		}
		[SpecialName]
		public static BytePair Copy(BytePair pair)
		{
			BytePair result = pair;
			return result;
		}
		[SpecialName]
		public static BytePointer ToSpan(BytePair pair)
		{
			BytePointer span = BufferPointer.ToBytePointer(ref pair.Data);
			return span;
		}
		[SpecialName]
		public static BufferPointer ToMemory(BytePair pair)
		{
			BufferPointer memory = pair.Data;
			return memory;
		}
		[SpecialName]
		public BytePair CopyFrom(BytePair source)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref source.Data);
			BufferPointer.CopyFromBytes(ref bytes, ref Data, (int)PairSize());
			BytePair result = this;
			return result;
		}
		public static uint PairSize()
		{
			uint size = 2u;
			return size;
		}
	}
	/// <summary>
	/// 11-byte layout. Head points at the 10 bytes at offsets 0 to 9, and Flag is the single byte
	/// at offset 10.
	/// </summary>
	internal class Frame2
	{
		public BufferPointer Data;
		public BufferPointer Head
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 0);
				return pointer;
			}
		}
		public byte Flag
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 10);
				byte result = BufferPointer.ToReader(ref pointer).ReadByte();
				return result;
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 10);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
			}
		}
		public Frame2(Frame2 source)
		{
			Data = source.Data;
		}
		public Frame2(BufferPointer memory)
		{
			Data = memory;
		}
		public Frame2()
		{
			BufferPointer memory = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)FrameSize()]), 0);
			Data = memory;
		}
		[SpecialName]
		public static Frame2 Copy(Frame2 frame)
		{
			Frame2 result = frame;
			return result;
		}
		[SpecialName]
		public static BytePointer ToSpan(Frame2 frame)
		{
			BytePointer span = BufferPointer.ToBytePointer(ref frame.Data);
			return span;
		}
		[SpecialName]
		public static BufferPointer ToMemory(Frame2 frame)
		{
			BufferPointer memory = frame.Data;
			return memory;
		}
		[SpecialName]
		public Frame2 CopyFrom(Frame2 source)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref source.Data);
			BufferPointer.CopyFromBytes(ref bytes, ref Data, (int)FrameSize());
			Frame2 result = this;
			return result;
		}
		public static uint FrameSize()
		{
			uint size = 11u;
			return size;
		}
	}
	/// <summary>
	/// Same 2-byte layout as BytePair, with First at 0 and Second at 1, but a separate type.
	/// </summary>
	internal class FlagPair
	{
		public BufferPointer Data;
		public byte First
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 0);
				byte result = BufferPointer.ToReader(ref pointer).ReadByte();
				return result;
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 0);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
			}
		}
		public byte Second
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 1);
				byte result = BufferPointer.ToReader(ref pointer).ReadByte();
				return result;
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 1);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
			}
		}
		public FlagPair(FlagPair source)
		{
			Data = source.Data;
		}
		public FlagPair(BufferPointer memory)
		{
			Data = memory;
		}
		public FlagPair()
		{
			BufferPointer memory = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)FlagSize()]), 0);
			Data = memory;
		}
		[SpecialName]
		public static FlagPair Copy(FlagPair pair)
		{
			FlagPair result = pair;
			return result;
		}
		[SpecialName]
		public static BytePointer ToSpan(FlagPair pair)
		{
			BytePointer span = BufferPointer.ToBytePointer(ref pair.Data);
			return span;
		}
		[SpecialName]
		public static BufferPointer ToMemory(FlagPair pair)
		{
			BufferPointer memory = pair.Data;
			return memory;
		}
		[SpecialName]
		public FlagPair CopyFrom(FlagPair source)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref source.Data);
			BufferPointer.CopyFromBytes(ref bytes, ref Data, (int)FlagSize());
			FlagPair result = this;
			return result;
		}
		public static uint FlagSize()
		{
			uint size = 2u;
			return size;
		}
	}
}
