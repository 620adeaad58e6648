/*
 * ByteBlock is an 8-byte view of eight single-byte flags, built like the other typed views over a
 * BufferPointer. Segment3 bundles an ObjectSegment2 with uint Offset and Length fields.
 * ObjectSegment2 marks a position in an object array as an array reference plus a Start index. It
 * offers comparison by reference, a ref accessor for the item at Start, and Advance to form a
 * later position.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// FlagN sits at offset N for N from 0 to 7, so BlockSize 8 covers every flag with no gaps.
	/// </summary>
	internal class ByteBlock
	{
		public BufferPointer Data;
		public byte Flag0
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
		public byte Flag1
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
		public byte Flag2
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 2);
				byte result = BufferPointer.ToReader(ref pointer).ReadByte();
				return result;
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 2);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
			}
		}
		public byte Flag3
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 3);
				byte result = BufferPointer.ToReader(ref pointer).ReadByte();
				return result;
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 3);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
			}
		}
		public byte Flag4
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 4);
				byte result = BufferPointer.ToReader(ref pointer).ReadByte();
				return result;
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 4);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
			}
		}
		public byte Flag5
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 5);
				byte result = BufferPointer.ToReader(ref pointer).ReadByte();
				return result;
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 5);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
			}
		}
		public byte Flag6
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 6);
				byte result = BufferPointer.ToReader(ref pointer).ReadByte();
				return result;
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 6);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
			}
		}
		public byte Flag7
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 7);
				byte result = BufferPointer.ToReader(ref pointer).ReadByte();
				return result;
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref Data, 7);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
			}
		}
		public ByteBlock(ByteBlock source)
		{
			Data = source.Data;
		}
		public ByteBlock(BufferPointer memory)
		{
			Data = memory;
		}
		/// <summary>
		/// A new block starts with all eight flags at 0 because the new array is zeroed.
		/// </summary>
		public ByteBlock()
		{
			BufferPointer memory = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)BlockSize()]), 0);
			Data = memory;
		}
		/// <summary>
		/// Returns block itself, not a duplicate.
		/// </summary>
		[SpecialName]
		public static ByteBlock Copy(ByteBlock block)
		{
			ByteBlock result = block;
			return result;
		}
		[SpecialName]
		public static BytePointer ToSpan(ByteBlock block)
		{
			BytePointer span = BufferPointer.ToBytePointer(ref block.Data);
			return span;
		}
		[SpecialName]
		public static BufferPointer ToMemory(ByteBlock block)
		{
			BufferPointer memory = block.Data;
			return memory;
		}
		[SpecialName]
		public ByteBlock CopyFrom(ByteBlock source)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref source.Data);
			BufferPointer.CopyFromBytes(ref bytes, ref Data, (int)BlockSize());
			ByteBlock result = this;
			return result;
		}
		public static uint BlockSize()
		{
			uint size = 8u;
			return size;
		}
	}
	internal partial class Segment3
	{
		/// <summary>
		/// Starts as default(ObjectSegment2), with null Items and Start 0, because the constructor
		/// sets nothing. Offset and Length likewise start at 0.
		/// </summary>
		public ObjectSegment2 Buffer;
		public uint Offset;
		public uint Length;
		/// <summary>
		/// Returns source itself; no new Segment3 is made.
		/// </summary>
		[SpecialName]
		public static Segment3 CopyOf(Segment3 source)
		{
			Segment3 result = source;
			return result;
		}
		/// <summary>
		/// Passes source and this to ByteSearch.CopyFieldValues and returns this so the call can
		/// chain. What is carried over is up to that helper.
		/// </summary>
		[SpecialName]
		public Segment3 Link(Segment3 source)
		{
			ByteSearch.CopyFieldValues(CopyOf(source), this);
			Segment3 result = this;
			return result;
		}
		public Segment3()
		{
		}
	}
	/// <summary>
	/// Null Items marks an empty segment. default(ObjectSegment2) is that empty value with Start 0.
	/// </summary>
	internal struct ObjectSegment2
	{
		public object[] Items;
		public int Start;
		public ObjectSegment2(object[] items)
		{
			Items = items;
			Start = 0;
		}
		public ObjectSegment2(object[] items, int start)
		{
			Items = items;
			Start = start;
		}
		/// <summary>
		/// Any exception from the allocation leaves Items null instead of propagating. For a length
		/// of 3000000000, above int.MaxValue, either the int cast or creating an array of the
		/// negative size throws.
		/// </summary>
		public ObjectSegment2(uint length)
		{
			try
			{
				Items = new object[(int)length];
			}
			catch (Exception)
			{
				Items = null;
			}
			Start = 0;
		}
		/// <summary>
		/// Null yields the empty default. Any other value is unboxed and rebuilt from its Items and
		/// Start, and a boxed value of another type throws InvalidCastException.
		/// </summary>
		[SpecialName]
		public static ObjectSegment2 FromValue(ValueType value)
		{
			ObjectSegment2 result;
			if (object.ReferenceEquals(value, null))
			{
				result = default(ObjectSegment2);
			}
			else
			{
				ObjectSegment2 segment = (ObjectSegment2)value;
				result = new ObjectSegment2(segment.Items, segment.Start);
			}
			return result;
		}
		[SpecialName]
		public static ref object ItemRef(ref ObjectSegment2 segment)
		{
			// This returns a ref to Items[Start]. It throws if Items is null or Start is outside the
			// array.
			return ref segment.Items[segment.Start];
		}
		/// <summary>
		/// Positions match only when they share the same array object and the same Start; the items
		/// are never compared. Two nulls are equal, and a null matches only a segment with null
		/// Items, whatever its Start.
		/// </summary>
		[SpecialName]
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool SegmentEquals(ValueType left, ValueType right)
		{
			bool equal;
			if (object.ReferenceEquals(left, null) && object.ReferenceEquals(right, null))
			{
				equal = true;
			}
			else if (object.ReferenceEquals(left, null))
			{
				equal = object.ReferenceEquals(((ObjectSegment2)right).Items, null);
			}
			else if (object.ReferenceEquals(right, null))
			{
				equal = object.ReferenceEquals(((ObjectSegment2)left).Items, null);
			}
			else
			{
				ObjectSegment2 leftSegment = (ObjectSegment2)left;
				ObjectSegment2 rightSegment = (ObjectSegment2)right;
				equal = object.ReferenceEquals(leftSegment.Items, rightSegment.Items) && leftSegment.Start == rightSegment.Start;
			}
			return equal;
		}
		/// <summary>
		/// This by-reference form has no null boxes. Two segments with null Items and equal Start
		/// count as equal.
		/// </summary>
		[SpecialName]
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool SegmentEqualsRef(ref ObjectSegment2 left, ref ObjectSegment2 right)
		{
			bool equal = object.ReferenceEquals(left.Items, right.Items) && left.Start == right.Start;
			return equal;
		}
		[SpecialName]
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool SegmentNotEquals(ValueType left, ValueType right)
		{
			bool notEqual = !SegmentEquals(left, right);
			return notEqual;
		}
		[SpecialName]
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool SegmentNotEqualsRef(ref ObjectSegment2 left, ref ObjectSegment2 right)
		{
			bool notEqual = !SegmentEqualsRef(ref left, ref right);
			return notEqual;
		}
		/// <summary>
		/// Returns a new position count items later, so Start 2 with count 3 gives Start 5, and the
		/// argument is left unchanged. No range is checked here, so a bad position only shows when
		/// ItemRef is used.
		/// </summary>
		[SpecialName]
		public static ObjectSegment2 Advance(ref ObjectSegment2 segment, int count)
		{
			ObjectSegment2 result = new ObjectSegment2(segment.Items, segment.Start + count);
			return result;
		}
	}
}
