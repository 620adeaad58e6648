using System;
using System.Runtime.CompilerServices;

namespace Buffers
{
	/// <summary>
	/// The flat extents of a VMDK disk (Writer.Sectors), one StreamState each.
	/// Items is the backing array and Offset the element position; a null Items is the empty
	/// slice.
	/// </summary>
	internal struct SectorList
	{
		public StreamState[] Items;
		public int Offset;

		public SectorList(StreamState[] items, int offset)
		{
			this.Items = items;
			this.Offset = offset;
		}

		/// <summary>
		/// Allocates count fresh elements; if allocation fails Items stays null.
		/// </summary>
		public SectorList(uint count)
		{
			try
			{
				this.Items = new StreamState[checked((int)count)];
				for (uint index = 0u; index < count; index++)
				{
					this.Items[(int)index] = new StreamState();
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
		public static SectorList Convert(ValueType boxed)
		{
			SectorList result;
			if (boxed != null)
			{
				result = new SectorList(((SectorList)boxed).Items, ((SectorList)boxed).Offset);
			}
			else
			{
				result = new SectorList();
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
				result = ((SectorList)left).Items == null;
			}
			else if (left == null)
			{
				result = ((SectorList)right).Items == null;
			}
			else
			{
				result = ((SectorList)left).Items == ((SectorList)right).Items && ((SectorList)left).Offset == ((SectorList)right).Offset;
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
		public StreamState this[int index]
		{
			get
			{
				StreamState item = this.Items[this.Offset + index];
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
