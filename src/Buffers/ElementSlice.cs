using System;

namespace Buffers
{
	/// <summary>
	/// Array of Element with a start offset. The null segment has Items null: build it with
	/// FromValueType(null) and test it with Equal(x, null).
	/// </summary>
	internal struct ElementSlice
	{
		public Element[] Items;
		public int Offset;
		public ElementSlice(Element[] items, int offset)
		{
			this.Items = items;
			this.Offset = offset;
		}
		/// <summary>
		/// Allocates count elements, each filled with a new one; a failed allocation leaves Items null.
		/// </summary>
		public ElementSlice(uint count)
		{
			try
			{
				this.Items = new Element[(int)count];
				for (uint index = 0; index < count; index++)
					this.Items[(int)index] = new Element();
			}
			catch
			{
				this.Items = null;
			}
			this.Offset = 0;
		}
		public static ElementSlice FromValueType(ValueType value)
		{
			if (value == null)
			{
				ElementSlice empty = new ElementSlice();
				return empty;
			}
			ElementSlice copy = new ElementSlice(((ElementSlice)value).Items, ((ElementSlice)value).Offset);
			return copy;
		}
		/// <summary>
		/// A null box stands for the null segment; two segments are equal when they share Items
		/// and Offset.
		/// </summary>
		public static bool Equal(ValueType left, ValueType right)
		{
			if (left == null && right == null)
				return true;
			if (left == null)
				return ((ElementSlice)right).Items == null;
			if (right == null)
				return ((ElementSlice)left).Items == null;
			return ((ElementSlice)left).Items == ((ElementSlice)right).Items && ((ElementSlice)left).Offset == ((ElementSlice)right).Offset;
		}
		public static bool NotEqual(ValueType left, ValueType right)
		{
			return !Equal(left, right);
		}
	}
}
