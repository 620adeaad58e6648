using System;

namespace Buffers
{
	/// <summary>
	/// A view into a shared array of 16-byte partition entries (FileHeader) starting at Offset. A
	/// span whose Items is null is the empty pointer, used to count entries without storing them.
	/// </summary>
	internal struct EntrySpan
	{
		public FileHeader[] Items;
		public int Offset;

		public EntrySpan(FileHeader[] items, int offset)
		{
			this.Items = items;
			this.Offset = offset;
		}

		/// <summary>
		/// Allocates count zero-filled entries, each with its own buffer. If allocation fails,
		/// Items stays null.
		/// </summary>
		public EntrySpan(uint count)
		{
			try
			{
				this.Items = new FileHeader[(int)count];
				for (uint i = 0; i < count; i++)
					this.Items[(int)i] = new FileHeader();
			}
			catch (Exception)
			{
				this.Items = null;
			}
			this.Offset = 0;
		}

		public static EntrySpan FromValue(ValueType value)
		{
			EntrySpan result;
			if (ReferenceEquals(value, null))
			{
				result = default(EntrySpan);
			}
			else
			{
				result = new EntrySpan(((EntrySpan)value).Items, ((EntrySpan)value).Offset);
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
				result = ReferenceEquals(((EntrySpan)right).Items, null);
			}
			else if (ReferenceEquals(right, null))
			{
				result = ReferenceEquals(((EntrySpan)left).Items, null);
			}
			else
			{
				result = ReferenceEquals(((EntrySpan)left).Items, ((EntrySpan)right).Items) && ((EntrySpan)left).Offset == ((EntrySpan)right).Offset;
			}
			return result;
		}

		public static bool AreNotEqual(ValueType left, ValueType right)
		{
			return !AreEqual(left, right);
		}

		/// <summary>
		/// The setter copies the 16 bytes of value into the stored entry; it does not replace the
		/// array slot, so an entry read from a sector buffer is not kept as a view of it.
		/// </summary>
		public FileHeader this[int index]
		{
			get
			{
				return Items[this.Offset + index];
			}
			set
			{
				Items[this.Offset + index].CopyFrom(value);
			}
		}
	}
}
