/*
 * Tracks a position inside a Cell array as array plus Offset, letting callers build a cursor from
 * a count or an existing array, reach the current Cell by reference, compare two positions and
 * derive shifted ones. None of these members checks Offset against the array length itself.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Buffers;

internal struct NodeCursor
{
	public Cell[] Cells;

	public int Offset;

	public NodeCursor(Cell[] cells)
	{
		Cells = cells;
		Offset = 0;
	}

	public NodeCursor(Cell[] cells, int offset)
	{
		Cells = cells;
		Offset = offset;
	}

	/// <summary>
	/// Failure of the array allocation, including from a count that wraps negative in the int cast,
	/// is caught and leaves Cells null with Offset 0.
	/// </summary>
	public NodeCursor(uint count)
	{
		try
		{
			Cells = new Cell[(int)count];
		}
		catch (Exception)
		{
			Cells = null;
		}
		Offset = 0;
	}

	[SpecialName]
	public static NodeCursor FromObject(ValueType value)
	{
		NodeCursor result;
		if (object.ReferenceEquals(value, null))
		{
			result = default(NodeCursor);
		}
		else
		{
			NodeCursor source = (NodeCursor)value;
			result = new NodeCursor(source.Cells, source.Offset);
		}
		return result;
	}

	/// <summary>
	/// Indexes Cells at Offset, so a null array or an out-of-range Offset throws here.
	/// </summary>
	[SpecialName]
	public static ref Cell First(ref NodeCursor cursor)
	{
		return ref cursor.Cells[cursor.Offset];
	}

	/// <summary>
	/// Two boxed nulls are equal; one boxed null equals a cursor with null Cells; otherwise the
	/// same Cells instance and the same Offset are required.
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
			result = object.ReferenceEquals(((NodeCursor)right).Cells, null);
		}
		else if (object.ReferenceEquals(right, null))
		{
			result = object.ReferenceEquals(((NodeCursor)left).Cells, null);
		}
		else
		{
			int flag;
			if (object.ReferenceEquals(((NodeCursor)left).Cells, ((NodeCursor)right).Cells) &&
			    ((NodeCursor)left).Offset == ((NodeCursor)right).Offset)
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
	public static bool IsSameCursor(ref NodeCursor left, ref NodeCursor right)
	{
		int flag;
		if (object.ReferenceEquals(left.Cells, right.Cells) && left.Offset == right.Offset)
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
	public static bool IsDifferentCursor(ref NodeCursor left, ref NodeCursor right)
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
	/// Offset 7 with step 3 gives a new cursor at 10 over the same Cells; the argument is not
	/// modified.
	/// </summary>
	[SpecialName]
	public static NodeCursor Advance(ref NodeCursor cursor, int step)
	{
		NodeCursor result = new NodeCursor(cursor.Cells, cursor.Offset + step);
		return new NodeCursor(result.Cells, result.Offset);
	}
}
