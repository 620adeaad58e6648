/*
 * Pairs a Slot5 array with an index so a position in a shared array can be passed around, compared
 * and moved. The array is held by reference, so cursors derived from one another read and write
 * the same elements.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Buffers;

internal struct ArrayCursor
{
	public Slot5[] Items;

	public int Offset;

	public ArrayCursor(Slot5[] items)
	{
		Items = items;
		Offset = 0;
	}

	public ArrayCursor(Slot5[] items, int offset)
	{
		Items = items;
		Offset = offset;
	}

	/// <summary>
	/// A count above int.MaxValue wraps negative under the cast and the allocation throws; that, or
	/// any other allocation failure, leaves Items null instead of propagating.
	/// </summary>
	public ArrayCursor(uint count)
	{
		try
		{
			Items = new Slot5[(int)count];
		}
		catch (Exception)
		{
			Items = null;
		}
		Offset = 0;
	}

	/// <summary>
	/// A boxed null yields the default cursor (null Items, Offset 0); any other box must hold an
	/// ArrayCursor or the unbox throws.
	/// </summary>
	[SpecialName]
	public static ArrayCursor FromObject(ValueType value)
	{
		ArrayCursor result;
		if (object.ReferenceEquals(value, null))
		{
			result = default(ArrayCursor);
		}
		else
		{
			ArrayCursor source = (ArrayCursor)value;
			result = new ArrayCursor(source.Items, source.Offset);
		}
		return result;
	}

	[SpecialName]
	public static ref Slot5 First(ref ArrayCursor cursor)
	{
		// Returns the slot at Offset.
		return ref cursor.Items[cursor.Offset];
	}

	/// <summary>
	/// A null argument matches a cursor whose Items is null, whatever its Offset; otherwise
	/// equality means the same array instance and the same Offset, never equal element contents.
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
			result = object.ReferenceEquals(((ArrayCursor)right).Items, null);
		}
		else if (object.ReferenceEquals(right, null))
		{
			result = object.ReferenceEquals(((ArrayCursor)left).Items, null);
		}
		else
		{
			int flag;
			if (object.ReferenceEquals(((ArrayCursor)left).Items, ((ArrayCursor)right).Items) &&
			    ((ArrayCursor)left).Offset == ((ArrayCursor)right).Offset)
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
	public static bool IsSameCursor(ref ArrayCursor left, ref ArrayCursor right)
	{
		int flag;
		if (object.ReferenceEquals(left.Items, right.Items) && left.Offset == right.Offset)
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
	public static bool IsDifferentCursor(ref ArrayCursor left, ref ArrayCursor right)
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
	/// Leaves the passed cursor untouched and does no bounds check: Offset 2 with step -3 gives
	/// Offset -1, which fails only when First dereferences it.
	/// </summary>
	[SpecialName]
	public static ArrayCursor Advance(ref ArrayCursor cursor, int step)
	{
		ArrayCursor result = new ArrayCursor(cursor.Items, cursor.Offset + step);
		return new ArrayCursor(result.Items, result.Offset);
	}
}
