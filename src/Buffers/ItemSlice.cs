using System;
using System.Runtime.CompilerServices;

namespace Buffers
{
	/// <summary>
	/// The sparse extents of a VMDK disk (Writer.Items), one FileHandle each.
	/// Items is the backing array and Offset the element position; a null Items is the empty
	/// slice.
	/// </summary>
	internal struct ItemSlice
	{
		public FileHandle[] Items;
		public int Offset;

		public ItemSlice(FileHandle[] items, int offset)
		{
			this.Items = items;
			this.Offset = offset;
		}

		/// <summary>
		/// Allocates count fresh elements; if allocation fails Items stays null.
		/// </summary>
		public ItemSlice(uint count)
		{
			try
			{
				this.Items = new FileHandle[checked((int)count)];
				for (uint index = 0u; index < count; index++)
				{
					this.Items[(int)index] = new FileHandle();
				}
			}
			catch (Exception)
			{
				this.Items = null;
			}
			this.Offset = 0;
		}

		/// <summary>
		/// A null box becomes the empty slice.
		/// </summary>
		[SpecialName]
		public static ItemSlice Convert(ValueType boxed)
		{
			ItemSlice result;
			if (boxed != null)
			{
				result = new ItemSlice(((ItemSlice)boxed).Items, ((ItemSlice)boxed).Offset);
			}
			else
			{
				result = new ItemSlice();
			}
			return result;
		}

		/// <summary>
		/// Identity, not content: the same array and Offset. A null argument equals a slice whose
		/// Items is null.
		/// </summary>
		[SpecialName]
		public static bool IsEqual(ValueType left, ValueType right)
		{
			bool result;
			if (left == null && right == null)
			{
				result = true;
			}
			else if (right == null)
			{
				result = ((ItemSlice)left).Items == null;
			}
			else if (left == null)
			{
				result = ((ItemSlice)right).Items == null;
			}
			else
			{
				result = ((ItemSlice)left).Items == ((ItemSlice)right).Items && ((ItemSlice)left).Offset == ((ItemSlice)right).Offset;
			}
			return result;
		}

		[SpecialName]
		public static bool NotEqual(ValueType left, ValueType right)
		{
			bool result = !IsEqual(left, right);
			return result;
		}

		[IndexerName("Item")]
		public FileHandle this[int index]
		{
			get
			{
				FileHandle item = this.Items[this.Offset + index];
				return item;
			}
			set
			{
				// Copies into the existing element; it does not replace it.
				this.Items[this.Offset + index].CopyFrom(value);
			}
		}
	}
}
