/*
 * Wraps an array of ChunkSlot records plus a start index, so a list can be a view that begins
 * partway into a shared array. Lists are compared by array identity and start, not by contents. A
 * boxed null and an Items of null both stand for an empty list, which BlockFileItem.GetChildCount
 * uses as a probe and to detect a failed allocation. ChunkSlot gives each record a buffer that is
 * created lazily.
 */
using System;

namespace Buffers {
internal struct ChunkList3 {
	public ChunkSlot[] Items;
	public int Start;
	public ChunkList3(ChunkSlot[] items){
		this.Items = items;
		this.Start = 0;
	}
	public ChunkList3(ChunkSlot[] items,int start){
		this.Items = items;
		this.Start = start;
	}
	/// <summary>
	/// Any exception from the allocation leaves Items null; a count above int.MaxValue casts to a
	/// negative length, which throws and ends up here too.
	/// </summary>
	public ChunkList3(uint count){
		try {
			this.Items = new ChunkSlot[(int)count];
		} catch (System.Exception) {
			this.Items = null;
		}
		this.Start = 0;
	}
	public static ChunkList3 FromBoxed(System.ValueType boxed){
		if (Object.ReferenceEquals(boxed, null)) {
			ChunkList3 list = new ChunkList3();
			return list;
		} else {
			ChunkList3 list = new ChunkList3(((ChunkList3)boxed).Items,((ChunkList3)boxed).Start);
			return list;
		}
	}
	/// <summary>
	/// Returns the list's first element, at index Start of the array.
	/// </summary>
	public static ref ChunkSlot FirstItem(ref ChunkList3 list){
		return ref list.Items[list.Start];
	}
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public static bool IsSameListBoxed(System.ValueType left,System.ValueType right)
	{
		// A null side matches a list whose Items is null, so IsSameListBoxed(list, null) is true
		// after a failed allocation.
		if (Object.ReferenceEquals(left, null) && Object.ReferenceEquals(right, null)) {
			return true;
		} else if (Object.ReferenceEquals(right, null)) {
			return Object.ReferenceEquals(((ChunkList3)left).Items, null);
		} else if (Object.ReferenceEquals(left, null)) {
			return Object.ReferenceEquals(((ChunkList3)right).Items, null);
		} else {
			return Object.ReferenceEquals(((ChunkList3)left).Items, ((ChunkList3)right).Items) && ((ChunkList3)left).Start == ((ChunkList3)right).Start;
		}
	}
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public static bool IsSameList(
		ref ChunkList3 left,
		ref ChunkList3 right
	)
	{
		bool same = (Object.ReferenceEquals(left.Items, right.Items)) && left.Start == right.Start;
		return same;
	}
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public static bool IsDifferentListBoxed(System.ValueType left,System.ValueType right)
	{
		return (!(IsSameListBoxed(left,right)));
	}
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public static bool IsDifferentList(
		ref ChunkList3 left,
		ref ChunkList3 right
	)
	{
		bool different = (!(IsSameList(ref left,ref right)));
		return different;
	}
	public static ChunkList3 Slice(ref ChunkList3 list,int offset){
		// There is no bounds check: Start 2 with offset 3 gives Start 5 on the same array.
		ChunkList3 slice = new ChunkList3(list.Items,list.Start + offset);
		return slice;
	}
}
struct ChunkSlot {
	public ushort Tag;
	public NativeString Header;
	public BufferPointer Data;
	public ulong Position;
	public ulong Total;
	public uint Low;
	public uint Mid;
	public uint Mode;
	public uint Limit;
	public BufferPointer Buffer {
		get{
			BufferPointer created;
			// When Data equals null, a buffer of size 256 is made and stored; on a struct, that
			// store persists only when the getter runs on a variable, not on a copy.
			if (BufferPointer.AreEqual((System.ValueType)this.Data, null)) {
				created = new BufferPointer(256u);
				this.Data = created;
			}
			BufferPointer current=this.Data;
			return current;
		}
	}
}
}
