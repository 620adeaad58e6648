/*
 * Wraps one Header4 and indexes the consecutive 24-byte headers that follow it. The getter returns
 * a Header4 positioned on a slot, and the setter copies a whole header into a slot. Unlike
 * HeaderArray, it keeps the header private, and its ContentEquals accepts a null header on either
 * side.
 */
using System;
using App.Bytes;

namespace Buffers
{
	internal struct HeaderView
	{
		private Header4 header;

		public HeaderView(BufferPointer buffer)
		{
			header = new Header4(buffer);
		}

		public HeaderView(Header4 source)
		{
			header = source;
		}

		public static HeaderView WrapHeader(Header4 source)
		{
			HeaderView result;
			result = new HeaderView(source);
			return result;
		}

		public static HeaderView WrapBuffer(BufferPointer buffer)
		{
			HeaderView result;
			result = new HeaderView(buffer);
			return result;
		}

		public static BufferPointer UnwrapBuffer(HeaderView view)
		{
			return Header4.GetBuffer(view.header);
		}

		public Header4 GetHeader()
		{
			return header;
		}

		public Header4 ReadHeader()
		{
			return header;
		}

		public static bool ContentEquals(HeaderView left, HeaderView right)
		{
			// Two null sides count as equal without touching any buffer. When only one side is
			// null, that side is compared as BufferPointer.FromValue(null), and left stays
			// AreEqual's first argument.
			if (left.header == null && right.header == null)
			{
				return true;
			}
			if (left.header == null)
			{
				BufferPointer other = UnwrapBuffer(right);
				BufferPointer empty = BufferPointer.FromValue(null);
				return BufferPointer.AreEqual(ref empty, ref other);
			}
			if (right.header == null)
			{
				BufferPointer empty = BufferPointer.FromValue(null);
				BufferPointer own = UnwrapBuffer(left);
				return BufferPointer.AreEqual(ref own, ref empty);
			}
			BufferPointer rightBuffer = UnwrapBuffer(right);
			BufferPointer leftBuffer = UnwrapBuffer(left);
			return BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
		}

		public static bool ContentNotEquals(HeaderView left, HeaderView right)
		{
			return !ContentEquals(left, right);
		}

		public static Header4 HeaderOf(HeaderView view)
		{
			Header4 result;
			result = view.header;
			return result;
		}

		public Header4 this[int index]
		{
			get
			{
				// The getter uses the same Size() * index stride as HeaderArray; for example,
				// index 1 starts 24 bytes after the wrapped header.
				return (Header4)ByteSearch.PassThrough(new Header4(BufferPointer.Add(ref header.Buffer, (int)Header4.Size() * index)));
			}
			set
			{
				// Slot index 0 is the wrapped header itself, so assigning to it overwrites that
				// header's bytes.
				BufferPointer target = BufferPointer.Add(ref header.Buffer, (int)Header4.Size() * index);
				// A null value throws here, before any byte of the target slot is written.
				BytePointer source = BufferPointer.ToBytePointer(ref value.Buffer);
				// Exactly Size() bytes are copied, so the neighbouring slots are left unchanged.
				BufferPointer.CopyFromBytes(
					ref source,
					ref target,
					(int)Header4.Size()
				);
			}
		}
	}
}
