/*
 * Wraps an array of ExtentEntry records with a start index, so a list can view an array from
 * partway in, and compares lists by array identity and start, not by contents. SegmentHeader
 * groups such a list with size, checksum and other fields, and is the cursor state that
 * BlockFileItem.ExtractEntry creates and releases for each extraction.
 */
using System;

namespace Buffers {
internal struct SegmentList {
	public ExtentEntry[] Items;
	public int Start;
	public SegmentList(ExtentEntry[] items){
		this.Items = items;
		this.Start = 0;
	}
	public SegmentList(ExtentEntry[] items,int start){
		this.Items = items;
		this.Start = start;
	}
	/// <summary>
	/// An allocation failure, or a count over int.MaxValue that casts negative and throws, leaves
	/// Items null instead of propagating.
	/// </summary>
	public SegmentList(uint count){
		try {
			this.Items = new ExtentEntry[(int)count];
		} catch (System.Exception) {
			this.Items = null;
		}
		this.Start = 0;
	}
	/// <summary>
	/// A boxed null gives Items null and Start 0; otherwise the unboxed fields are copied, sharing
	/// the array.
	/// </summary>
	public static SegmentList FromBoxed(System.ValueType boxed){
		if (Object.ReferenceEquals(boxed, null)) {
			SegmentList list = new SegmentList();
			return list;
		} else {
			SegmentList list = new SegmentList(((SegmentList)boxed).Items,((SegmentList)boxed).Start);
			return list;
		}
	}
	/// <summary>
	/// Returns the element at Start.
	/// </summary>
	public static ref ExtentEntry FirstItem(ref SegmentList list){
		return ref list.Items[list.Start];
	}
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public static bool IsSameListBoxed(System.ValueType left,System.ValueType right)
	{
		// A null side matches a list whose Items is null, and two nulls are equal.
		if (Object.ReferenceEquals(left, null) && Object.ReferenceEquals(right, null)) {
			return true;
		} else if (Object.ReferenceEquals(right, null)) {
			return Object.ReferenceEquals(((SegmentList)left).Items, null);
		} else if (Object.ReferenceEquals(left, null)) {
			return Object.ReferenceEquals(((SegmentList)right).Items, null);
		} else {
			return Object.ReferenceEquals(((SegmentList)left).Items, ((SegmentList)right).Items) && ((SegmentList)left).Start == ((SegmentList)right).Start;
		}
	}
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public static bool IsSameList(
		ref SegmentList left,
		ref SegmentList right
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
		ref SegmentList left,
		ref SegmentList right
	)
	{
		bool different = (!(IsSameList(ref left,ref right)));
		return different;
	}
	/// <summary>
	/// There is no bounds check; the slice shares Items, so writes through it show in the original
	/// list.
	/// </summary>
	public static SegmentList Slice(ref SegmentList list,int offset){
		SegmentList slice = new SegmentList(list.Items,list.Start + offset);
		return slice;
	}
}
internal class SegmentHeader {
	public SegmentList Segments;
	public uint Size;
	public uint Checksum;
	public uint Attributes;
	public uint Method;
	public BufferPointer Extra;
	public ulong Stamp;
	/// <summary>
	/// Returns its argument unchanged, so CopyFrom hands source itself to CopyFieldValues and then
	/// returns this.
	/// </summary>
	public static SegmentHeader Duplicate(SegmentHeader source){
		SegmentHeader copy = source;
		return copy;
	}
	public SegmentHeader CopyFrom(SegmentHeader source){
		App.Bytes.ByteSearch.CopyFieldValues(Duplicate(source), this);
		SegmentHeader self = this;
		return self;
	}
}
}
