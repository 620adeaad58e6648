/*
 * Wraps one ShortPair and indexes the consecutive 4-byte pairs that follow it. The getter
 * positions a ShortPair on a slot, and the setter copies a whole pair into a slot. The pair stays
 * private, and ContentEquals accepts a null pair on either side by comparing the other side with
 * BufferPointer.FromValue(null).
 */
using System;
using App.Bytes;

namespace Buffers
{
	internal struct ShortPairView2
	{
		private ShortPair pair;

		public ShortPairView2(BufferPointer buffer)
		{
			pair = new ShortPair(buffer);
		}

		public ShortPairView2(ShortPair source)
		{
			pair = source;
		}

		public static ShortPairView2 WrapPair(ShortPair source)
		{
			ShortPairView2 result;
			result = new ShortPairView2(source);
			return result;
		}

		public static ShortPairView2 WrapBuffer(BufferPointer buffer)
		{
			ShortPairView2 result;
			result = new ShortPairView2(buffer);
			return result;
		}

		public static BufferPointer UnwrapBuffer(ShortPairView2 view)
		{
			return ShortPair.GetBuffer(view.pair);
		}

		public ShortPair GetPair()
		{
			return pair;
		}

		public ShortPair ReadPair()
		{
			return pair;
		}

		public static bool ContentEquals(ShortPairView2 left, ShortPairView2 right)
		{
			// Both sides null are equal without reading any buffer. The branches below keep left's
			// buffer as AreEqual's first argument.
			if (left.pair == null && right.pair == null)
			{
				return true;
			}
			if (left.pair == null)
			{
				BufferPointer other = UnwrapBuffer(right);
				BufferPointer empty = BufferPointer.FromValue(null);
				return BufferPointer.AreEqual(ref empty, ref other);
			}
			if (right.pair == null)
			{
				BufferPointer empty = BufferPointer.FromValue(null);
				BufferPointer own = UnwrapBuffer(left);
				return BufferPointer.AreEqual(ref own, ref empty);
			}
			BufferPointer rightBuffer = UnwrapBuffer(right);
			BufferPointer leftBuffer = UnwrapBuffer(left);
			return BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
		}

		public static bool ContentNotEquals(ShortPairView2 left, ShortPairView2 right)
		{
			return !ContentEquals(left, right);
		}

		public static ShortPair PairOf(ShortPairView2 view)
		{
			ShortPair result;
			result = view.pair;
			return result;
		}

		public ShortPair this[int index]
		{
			get
			{
				// The getter uses a 4-byte stride, so index 2 starts 8 bytes after the wrapped
				// pair.
				return (ShortPair)ByteSearch.PassThrough(new ShortPair(BufferPointer.Add(ref pair.Buffer, (int)ShortPair.Size() * index)));
			}
			set
			{
				// Slot 0 is the wrapped pair itself, so assigning to index 0 overwrites it.
				BufferPointer target = BufferPointer.Add(ref pair.Buffer, (int)ShortPair.Size() * index);
				// A null value throws here, before the target slot is written.
				BytePointer source = BufferPointer.ToBytePointer(ref value.Buffer);
				// Exactly Size() bytes are copied, so adjacent pairs keep their contents.
				BufferPointer.CopyFromBytes(
					ref source,
					ref target,
					(int)ShortPair.Size()
				);
			}
		}
	}
}
