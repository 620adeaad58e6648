using System;

namespace Buffers
{
	/// <summary>
	/// A view into a shared BlockRecord array starting at Offset. A span whose Items is null is the
	/// empty pointer; copies of the struct share Items.
	/// </summary>
	internal struct BlockSpan
	{
		public BlockRecord[] Items;
		public int Offset;

		public BlockSpan(BlockRecord[] items, int offset)
		{
			this.Items = items;
			this.Offset = offset;
		}

		/// <summary>
		/// Allocates count fresh records. If allocation fails, Items stays null.
		/// </summary>
		public BlockSpan(uint count)
		{
			try
			{
				this.Items = new BlockRecord[(int)count];
				for (uint i = 0; i < count; i++)
					this.Items[(int)i] = new BlockRecord();
			}
			catch (Exception)
			{
				this.Items = null;
			}
			this.Offset = 0;
		}

		public static BlockSpan FromValue(ValueType value)
		{
			BlockSpan result;
			if (ReferenceEquals(value, null))
			{
				result = default(BlockSpan);
			}
			else
			{
				result = new BlockSpan(((BlockSpan)value).Items, ((BlockSpan)value).Offset);
			}
			return result;
		}

		/// <summary>
		/// A null argument equals a span whose Items is null. Otherwise equality means the same
		/// array instance and the same Offset.
		/// </summary>
		public static bool AreEqual(ValueType left, ValueType right)
		{
			bool result;
			if (ReferenceEquals(left, null) && ReferenceEquals(right, null))
			{
				result = true;
			}
			else if (ReferenceEquals(left, null))
			{
				result = ReferenceEquals(((BlockSpan)right).Items, null);
			}
			else if (ReferenceEquals(right, null))
			{
				result = ReferenceEquals(((BlockSpan)left).Items, null);
			}
			else
			{
				result = ReferenceEquals(((BlockSpan)left).Items, ((BlockSpan)right).Items) && ((BlockSpan)left).Offset == ((BlockSpan)right).Offset;
			}
			return result;
		}

		public static bool AreNotEqual(ValueType left, ValueType right)
		{
			return !AreEqual(left, right);
		}

		public BlockRecord this[int index]
		{
			get
			{
				return Items[this.Offset + index];
			}
		}
	}
}
