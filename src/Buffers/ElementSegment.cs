using System;

namespace Buffers
{
	/// <summary>
	/// Array of Descriptor3 with a start offset. The null segment has Items null: build it with
	/// Clone(null) and test it with IsEqual(x, null).
	/// </summary>
	internal struct ElementSegment
	{
		public Descriptor3[] Items;
		public int Offset;
		public ElementSegment(Descriptor3[] items, int offset)
		{
			this.Items = items;
			this.Offset = offset;
		}
		/// <summary>
		/// Allocates count elements; a failed allocation leaves Items null.
		/// </summary>
		public ElementSegment(uint count)
		{
			try
			{
				this.Items = new Descriptor3[(int)count];
			}
			catch
			{
				this.Items = null;
			}
			this.Offset = 0;
		}
		public static ElementSegment Clone(ValueType value)
		{
			if (value == null)
			{
				ElementSegment empty = new ElementSegment();
				return empty;
			}
			ElementSegment copy = new ElementSegment(((ElementSegment)value).Items, ((ElementSegment)value).Offset);
			return copy;
		}
		/// <summary>
		/// A null box stands for the null segment; two segments are equal when they share Items
		/// and Offset.
		/// </summary>
		public static bool IsEqual(ValueType left, ValueType right)
		{
			if (left == null && right == null)
				return true;
			if (left == null)
				return ((ElementSegment)right).Items == null;
			if (right == null)
				return ((ElementSegment)left).Items == null;
			return ((ElementSegment)left).Items == ((ElementSegment)right).Items && ((ElementSegment)left).Offset == ((ElementSegment)right).Offset;
		}
		public static bool IsNotEqual(ValueType left, ValueType right)
		{
			return !IsEqual(left, right);
		}
	}
}
