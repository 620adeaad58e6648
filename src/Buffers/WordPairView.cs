/*
 * Wraps one WordPair and indexes the consecutive 4-byte pairs that follow it. The getter positions
 * a WordPair on a slot, and the setter copies a whole pair into a slot. The pair stays private,
 * and ContentEquals accepts a null pair on either side.
 */
using System;
using App.Bytes;

namespace Buffers
{
	internal struct WordPairView
	{
		private WordPair pair;

		public WordPairView(BufferPointer buffer)
		{
			pair = new WordPair(buffer);
		}

		public WordPairView(WordPair source)
		{
			pair = source;
		}

		public static WordPairView WrapPair(WordPair source)
		{
			WordPairView result;
			result = new WordPairView(source);
			return result;
		}

		public static WordPairView WrapBuffer(BufferPointer buffer)
		{
			WordPairView result;
			result = new WordPairView(buffer);
			return result;
		}

		public static BufferPointer UnwrapBuffer(WordPairView view)
		{
			return WordPair.GetBuffer(view.pair);
		}

		public WordPair GetPair()
		{
			return pair;
		}

		public WordPair ReadPair()
		{
			return pair;
		}

		public static bool ContentEquals(WordPairView left, WordPairView right)
		{
			// Two null sides are equal without reading any buffer. When exactly one side is null,
			// it is replaced by BufferPointer.FromValue(null), and left stays AreEqual's first
			// argument.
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

		public static bool ContentNotEquals(WordPairView left, WordPairView right)
		{
			return !ContentEquals(left, right);
		}

		public static WordPair PairOf(WordPairView view)
		{
			WordPair result;
			result = view.pair;
			return result;
		}

		public WordPair this[int index]
		{
			get
			{
				// The getter uses a 4-byte stride, so index 2 starts 8 bytes after the wrapped
				// pair.
				return (WordPair)ByteSearch.PassThrough(new WordPair(BufferPointer.Add(ref pair.Buffer, (int)WordPair.Size() * index)));
			}
			set
			{
				// Slot 0 is the wrapped pair itself, so assigning to index 0 overwrites it.
				BufferPointer target = BufferPointer.Add(ref pair.Buffer, (int)WordPair.Size() * index);
				// A null value throws here, before the target slot changes.
				BytePointer source = BufferPointer.ToBytePointer(ref value.Buffer);
				// Exactly Size() bytes are copied, so neighbouring pairs keep their contents.
				BufferPointer.CopyFromBytes(
					ref source,
					ref target,
					(int)WordPair.Size()
				);
			}
		}
	}
}
