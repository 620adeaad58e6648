/*
 * Gives indexed access to a FileState array starting at Offset, so index 0 means Sectors[Offset].
 * Unlike the sibling cursors it fills every slot on creation and has no First; writes through the
 * indexer hand the value to the existing element's LinkTo instead of replacing it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Buffers;

internal struct SectorCursor
{
	public FileState[] Sectors;

	public int Offset;

	public SectorCursor(FileState[] sectors, int offset)
	{
		Sectors = sectors;
		Offset = offset;
	}

	/// <summary>
	/// Each slot gets its own new FileState; if the cast, the allocation or any constructor throws,
	/// the partly filled array is dropped and Sectors is null.
	/// </summary>
	public SectorCursor(uint count)
	{
		try
		{
			Sectors = new FileState[(int)count];
			for (uint index = 0u; index < count; index++)
			{
				Sectors[(int)index] = new FileState();
			}
		}
		catch (Exception)
		{
			Sectors = null;
		}
		Offset = 0;
	}

	/// <summary>
	/// A boxed null gives default(SectorCursor) with null Sectors; otherwise the array reference
	/// and Offset are copied.
	/// </summary>
	[SpecialName]
	public static SectorCursor FromObject(ValueType value)
	{
		SectorCursor result;
		if (object.ReferenceEquals(value, null))
		{
			result = default(SectorCursor);
		}
		else
		{
			SectorCursor source = (SectorCursor)value;
			result = new SectorCursor(source.Sectors, source.Offset);
		}
		return result;
	}

	/// <summary>
	/// Equal when both boxes are null, when one is null and the other has null Sectors, or when
	/// both share the Sectors instance and Offset.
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
			result = object.ReferenceEquals(((SectorCursor)right).Sectors, null);
		}
		else if (object.ReferenceEquals(right, null))
		{
			result = object.ReferenceEquals(((SectorCursor)left).Sectors, null);
		}
		else
		{
			int flag;
			if (object.ReferenceEquals(((SectorCursor)left).Sectors, ((SectorCursor)right).Sectors) &&
			    ((SectorCursor)left).Offset == ((SectorCursor)right).Offset)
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
	public static bool IsSameCursor(ref SectorCursor left, ref SectorCursor right)
	{
		int flag;
		if (object.ReferenceEquals(left.Sectors, right.Sectors) && left.Offset == right.Offset)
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
	public static bool IsDifferentCursor(ref SectorCursor left, ref SectorCursor right)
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
	/// Offset 4 with step -4 gives 0; the passed cursor is not changed.
	/// </summary>
	[SpecialName]
	public static SectorCursor Advance(ref SectorCursor cursor, int step)
	{
		SectorCursor result = new SectorCursor(cursor.Sectors, cursor.Offset + step);
		return new SectorCursor(result.Sectors, result.Offset);
	}

	/// <summary>
	/// The index is relative: with Offset 4, this[2] reads Sectors[6], and only the array's own
	/// bounds check applies.
	/// </summary>
	public FileState this[int index]
	{
		get
		{
			FileState result = Sectors[Offset + index];
			return result;
		}
		set
		{
			Sectors[Offset + index].LinkTo(value);
		}
	}
}
