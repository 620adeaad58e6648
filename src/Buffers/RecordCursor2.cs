/*
 * Holds a Record10 array and an Offset into it, so a record position can be passed, compared and
 * moved without copying records; equality is by array identity plus Offset.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Buffers;

internal struct RecordCursor2
{
	public Record10[] Records;

	public int Offset;

	public RecordCursor2(Record10[] records)
	{
		Records = records;
		Offset = 0;
	}

	public RecordCursor2(Record10[] records, int offset)
	{
		Records = records;
		Offset = offset;
	}

	/// <summary>
	/// Zero gives an empty array; a count whose int cast is negative, or any allocation exception,
	/// leaves Records null rather than throwing.
	/// </summary>
	public RecordCursor2(uint count)
	{
		try
		{
			Records = new Record10[(int)count];
		}
		catch (Exception)
		{
			Records = null;
		}
		Offset = 0;
	}

	/// <summary>
	/// Unboxes value and copies its two fields; a boxed null becomes default (Records null, Offset
	/// 0), and a box of another type throws.
	/// </summary>
	[SpecialName]
	public static RecordCursor2 FromObject(ValueType value)
	{
		RecordCursor2 result;
		if (object.ReferenceEquals(value, null))
		{
			result = default(RecordCursor2);
		}
		else
		{
			RecordCursor2 source = (RecordCursor2)value;
			result = new RecordCursor2(source.Records, source.Offset);
		}
		return result;
	}

	/// <summary>
	/// Returns a reference into Records, so assigning through it changes the record seen by every
	/// cursor sharing that array.
	/// </summary>
	[SpecialName]
	public static ref Record10 First(ref RecordCursor2 cursor)
	{
		return ref cursor.Records[cursor.Offset];
	}

	/// <summary>
	/// Boxed comparison: a cursor with null Records and Offset 3 still equals null here, since
	/// Offset is ignored when either side is null.
	/// </summary>
	[SpecialName]
	[return: MarshalAs(UnmanagedType.U1)]
	public static bool IsSameCursor(ValueType left, ValueType right)
	{
		bool result;
		if (object.ReferenceEquals(left, null) && object.ReferenceEquals(right, null))
		{
			result = true;
		}
		else if (object.ReferenceEquals(left, null))
		{
			result = object.ReferenceEquals(((RecordCursor2)right).Records, null);
		}
		else if (object.ReferenceEquals(right, null))
		{
			result = object.ReferenceEquals(((RecordCursor2)left).Records, null);
		}
		else
		{
			int flag;
			if (object.ReferenceEquals(((RecordCursor2)left).Records, ((RecordCursor2)right).Records) &&
			    ((RecordCursor2)left).Offset == ((RecordCursor2)right).Offset)
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			result = (uint)flag > 0u;
		}
		return result;
	}

	[SpecialName]
	[return: MarshalAs(UnmanagedType.U1)]
	public static bool IsSameCursor(ref RecordCursor2 left, ref RecordCursor2 right)
	{
		int flag;
		if (object.ReferenceEquals(left.Records, right.Records) && left.Offset == right.Offset)
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		return (uint)flag > 0u;
	}

	[SpecialName]
	[return: MarshalAs(UnmanagedType.U1)]
	public static bool IsDifferentCursor(ValueType left, ValueType right)
	{
		int flag;
		if (!IsSameCursor(left, right))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		return (uint)flag > 0u;
	}

	[SpecialName]
	[return: MarshalAs(UnmanagedType.U1)]
	public static bool IsDifferentCursor(ref RecordCursor2 left, ref RecordCursor2 right)
	{
		int flag;
		if (!IsSameCursor(ref left, ref right))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		return (uint)flag > 0u;
	}

	/// <summary>
	/// Builds the result from cursor.Offset + step with no range check; the original cursor keeps
	/// its Offset.
	/// </summary>
	[SpecialName]
	public static RecordCursor2 Advance(ref RecordCursor2 cursor, int step)
	{
		RecordCursor2 result = new RecordCursor2(cursor.Records, cursor.Offset + step);
		return new RecordCursor2(result.Records, result.Offset);
	}
}
