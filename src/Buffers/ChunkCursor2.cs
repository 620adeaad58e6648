/*
 * Chunk2 counterpart of the other cursor structs: an array reference plus an index, with helpers
 * to unbox, compare by identity, dereference and shift. Copies share the array, so writes through
 * First are seen by every cursor on it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Buffers;

internal struct ChunkCursor2
{
	public Chunk2[] Chunks;

	public int Offset;

	public ChunkCursor2(Chunk2[] chunks)
	{
		Chunks = chunks;
		Offset = 0;
	}

	public ChunkCursor2(Chunk2[] chunks, int offset)
	{
		Chunks = chunks;
		Offset = offset;
	}

	/// <summary>
	/// The array is sized by casting count to int; if that cast goes negative (2147483648 becomes
	/// -2147483648) or allocation fails, the exception is swallowed and Chunks stays null.
	/// </summary>
	public ChunkCursor2(uint count)
	{
		try
		{
			Chunks = new Chunk2[(int)count];
		}
		catch (Exception)
		{
			Chunks = null;
		}
		Offset = 0;
	}

	[SpecialName]
	public static ChunkCursor2 FromObject(ValueType value)
	{
		ChunkCursor2 result;
		if (object.ReferenceEquals(value, null))
		{
			result = default(ChunkCursor2);
		}
		else
		{
			ChunkCursor2 source = (ChunkCursor2)value;
			result = new ChunkCursor2(source.Chunks, source.Offset);
		}
		return result;
	}

	/// <summary>
	/// Throws on a null Chunks or an Offset outside the array; the returned ref lets callers assign
	/// the element in place.
	/// </summary>
	[SpecialName]
	public static ref Chunk2 First(ref ChunkCursor2 cursor)
	{
		// Refers to the slot at the cursor's current offset.
		return ref cursor.Chunks[cursor.Offset];
	}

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
			result = object.ReferenceEquals(((ChunkCursor2)right).Chunks, null);
		}
		else if (object.ReferenceEquals(right, null))
		{
			result = object.ReferenceEquals(((ChunkCursor2)left).Chunks, null);
		}
		else
		{
			int flag;
			if (object.ReferenceEquals(((ChunkCursor2)left).Chunks, ((ChunkCursor2)right).Chunks) &&
			    ((ChunkCursor2)left).Offset == ((ChunkCursor2)right).Offset)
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

	/// <summary>
	/// Unlike the boxed overload, two cursors with null Chunks are equal only when their Offsets
	/// match too.
	/// </summary>
	[SpecialName]
	[return: MarshalAs(UnmanagedType.U1)]
	public static bool IsSameCursor(ref ChunkCursor2 left, ref ChunkCursor2 right)
	{
		int flag;
		if (object.ReferenceEquals(left.Chunks, right.Chunks) && left.Offset == right.Offset)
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

	/// <summary>
	/// Plain negation of IsSameCursor, so the same identity rules apply.
	/// </summary>
	[SpecialName]
	[return: MarshalAs(UnmanagedType.U1)]
	public static bool IsDifferentCursor(ref ChunkCursor2 left, ref ChunkCursor2 right)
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
	/// Returns a fresh cursor; the ref argument is only read, so cursor.Offset stays as it was.
	/// </summary>
	[SpecialName]
	public static ChunkCursor2 Advance(ref ChunkCursor2 cursor, int step)
	{
		ChunkCursor2 result = new ChunkCursor2(cursor.Chunks, cursor.Offset + step);
		return new ChunkCursor2(result.Chunks, result.Offset);
	}
}
