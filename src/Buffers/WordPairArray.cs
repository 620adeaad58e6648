/*
 * Treats the memory at a WordPair's buffer as a run of consecutive 4-byte pairs and returns a
 * WordPair for any element. Each constructor and factory leaves one WordPair in Pairs over the
 * given position. FromBuffer passes through WordPairView.ReadPair, which returns the pair the view
 * built over that same buffer.
 */
using System;
using App.Bytes;

namespace Buffers
{
	internal struct WordPairArray
	{
		/// <summary>
		/// Pair 0 of the run. A default WordPairArray leaves it null, and then the indexer, ToBytes
		/// and ContentEquals throw NullReferenceException.
		/// </summary>
		public WordPair Pairs;

		public WordPairArray(BytePointer bytes)
		{
			Pairs = new WordPair(BufferPointer.FromBytePointer(ref bytes));
		}

		public WordPairArray(BufferPointer buffer)
		{
			Pairs = new WordPair(buffer);
		}

		public WordPairArray(WordPair pair)
		{
			Pairs = pair;
		}

		public static WordPairArray FromView(WordPairView view)
		{
			WordPairArray result;
			result = new WordPairArray(view.ReadPair());
			return result;
		}

		public static WordPairArray FromPair(WordPair pair)
		{
			WordPairArray result;
			result = new WordPairArray(pair);
			return result;
		}

		public static WordPairArray FromBytes(BytePointer bytes)
		{
			return new WordPairArray(BufferPointer.FromBytePointer(ref bytes));
		}

		public static WordPairArray FromBuffer(BufferPointer buffer)
		{
			return FromView(new WordPairView(buffer));
		}

		public static BytePointer ToBytes(WordPairArray array)
		{
			return WordPair.GetBytes(array.Pairs);
		}

		public WordPair GetPair()
		{
			return Pairs;
		}

		public static bool ContentEquals(WordPairArray left, WordPairArray right)
		{
			BufferPointer rightBuffer = WordPair.GetBuffer(right.Pairs);
			BufferPointer leftBuffer = WordPair.GetBuffer(left.Pairs);
			// Unlike ShortPairArray, this compares through BufferPointer.AreEqual with no null
			// check; left's buffer is passed first.
			return BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
		}

		public static bool ContentNotEquals(WordPairArray left, WordPairArray right)
		{
			return !ContentEquals(left, right);
		}

		public static WordPair PairOf(WordPairArray array)
		{
			WordPair result;
			result = array.Pairs;
			return result;
		}

		public WordPair this[int index]
		{
			get
			{
				// Pair index starts Size() * index bytes past Pairs; for example, index 5 starts
				// at offset 20. The offset is not checked, so the caller must keep index inside
				// the memory.
				return (WordPair)ByteSearch.PassThrough(new WordPair(BufferPointer.Add(ref Pairs.Buffer, (int)WordPair.Size() * index)));
			}
		}
	}
}
