/*
 * Cursor over a VolumeInfo array: the array reference plus an Offset, with conversion from a boxed
 * value, by-reference access to the current element, identity comparisons and offset arithmetic.
 * Since VolumeInfo stores its on-demand buffers in its own fields, reaching an element through
 * First rather than a copy keeps those buffers in the array.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Buffers;

internal struct VolumeCursor
{
	public VolumeInfo[] Volumes;

	public int Offset;

	public VolumeCursor(VolumeInfo[] volumes)
	{
		Volumes = volumes;
		Offset = 0;
	}

	public VolumeCursor(VolumeInfo[] volumes, int offset)
	{
		Volumes = volumes;
		Offset = offset;
	}

	/// <summary>
	/// The uint count is cast to int before allocating; a negative result or a failed allocation is
	/// caught and Volumes is set to null.
	/// </summary>
	public VolumeCursor(uint count)
	{
		try
		{
			Volumes = new VolumeInfo[(int)count];
		}
		catch (Exception)
		{
			Volumes = null;
		}
		Offset = 0;
	}

	[SpecialName]
	public static VolumeCursor FromObject(ValueType value)
	{
		VolumeCursor result;
		if (object.ReferenceEquals(value, null))
		{
			result = default(VolumeCursor);
		}
		else
		{
			VolumeCursor source = (VolumeCursor)value;
			result = new VolumeCursor(source.Volumes, source.Offset);
		}
		return result;
	}

	/// <summary>
	/// Throws when Volumes is null or Offset is outside it.
	/// </summary>
	[SpecialName]
	public static ref VolumeInfo First(ref VolumeCursor cursor)
	{
		// The element at the cursor's Offset.
		return ref cursor.Volumes[cursor.Offset];
	}

	/// <summary>
	/// One side null: equal only if the other side's Volumes is null. Both present: same array
	/// instance and same Offset.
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
			result = object.ReferenceEquals(((VolumeCursor)right).Volumes, null);
		}
		else if (object.ReferenceEquals(right, null))
		{
			result = object.ReferenceEquals(((VolumeCursor)left).Volumes, null);
		}
		else
		{
			int flag;
			if (object.ReferenceEquals(((VolumeCursor)left).Volumes, ((VolumeCursor)right).Volumes) &&
			    ((VolumeCursor)left).Offset == ((VolumeCursor)right).Offset)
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
	public static bool IsSameCursor(ref VolumeCursor left, ref VolumeCursor right)
	{
		int flag;
		if (object.ReferenceEquals(left.Volumes, right.Volumes) && left.Offset == right.Offset)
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
	/// True whenever the arrays differ by reference or the Offsets differ, even if contents match.
	/// </summary>
	[SpecialName]
	[return: MarshalAs(UnmanagedType.U1)]
	public static bool IsDifferentCursor(ref VolumeCursor left, ref VolumeCursor right)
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
	/// Offset 1 with step 2 yields a new cursor at 3 on the same Volumes.
	/// </summary>
	[SpecialName]
	public static VolumeCursor Advance(ref VolumeCursor cursor, int step)
	{
		VolumeCursor result = new VolumeCursor(cursor.Volumes, cursor.Offset + step);
		return new VolumeCursor(result.Volumes, result.Offset);
	}
}
