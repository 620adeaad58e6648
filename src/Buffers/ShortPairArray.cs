/*
 * Indexes consecutive 4-byte ShortPair values starting at Pairs. Construction mirrors the other
 * array types: FromBuffer goes through ShortPairView2.ReadPair, which returns the pair the view
 * built over that buffer. ContentEquals differs from the other array types. It handles null pairs
 * itself and compares raw bytes with BytePointer.Compare instead of BufferPointer.AreEqual.
 */
using System;
using App.Bytes;

namespace Buffers
{
	internal partial struct ShortPairArray
	{
		/// <summary>
		/// Pair 0. A default struct leaves it null; ContentEquals handles that case, but the
		/// indexer and ToBytes throw NullReferenceException.
		/// </summary>
		public ShortPair Pairs;

		public ShortPairArray(BytePointer bytes)
		{
			Pairs = new ShortPair(BufferPointer.FromBytePointer(ref bytes));
		}

		public ShortPairArray(BufferPointer buffer)
		{
			Pairs = new ShortPair(buffer);
		}

		public ShortPairArray(ShortPair pair)
		{
			Pairs = pair;
		}

		public static ShortPairArray FromView(ShortPairView2 view)
		{
			ShortPairArray result;
			result = new ShortPairArray(view.ReadPair());
			return result;
		}

		public static ShortPairArray FromPair(ShortPair pair)
		{
			ShortPairArray result;
			result = new ShortPairArray(pair);
			return result;
		}

		public static ShortPairArray FromBytes(BytePointer bytes)
		{
			return new ShortPairArray(BufferPointer.FromBytePointer(ref bytes));
		}

		public static ShortPairArray FromBuffer(BufferPointer buffer)
		{
			return FromView(new ShortPairView2(buffer));
		}

		public static BytePointer ToBytes(ShortPairArray array)
		{
			return ShortPair.GetBytes(array.Pairs);
		}

		public ShortPair GetPair()
		{
			return Pairs;
		}

		/// <summary>
		/// Two arrays without pairs are equal; otherwise the first ShortPair.Size() bytes of both
		/// buffers are compared.
		/// </summary>
		public static bool ContentEquals(ShortPairArray left, ShortPairArray right)
		{
			if (left.Pairs == null || right.Pairs == null)
			{
				// This branch is reached when at least one side is null: both null gives true,
				// exactly one null gives false.
				return left.Pairs == null && right.Pairs == null;
			}
			BytePointer leftBytes = ShortPair.GetBytes(left.Pairs);
			BytePointer rightBytes = ShortPair.GetBytes(right.Pairs);
			// A Compare result of 0 counts as equal. Only 4 bytes are given to Compare, so pairs
			// after the first do not affect the outcome.
			return BytePointer.Compare(ref leftBytes, ref rightBytes, (int)ShortPair.Size()) == 0;
		}

		/// <summary>
		/// The negation is named NotEquals here, not ContentNotEquals as in the sibling array and
		/// view types.
		/// </summary>
		public static bool NotEquals(ShortPairArray left, ShortPairArray right)
		{
			return !ContentEquals(left, right);
		}

		public static ShortPair PairOf(ShortPairArray array)
		{
			ShortPair result;
			result = array.Pairs;
			return result;
		}

		public ShortPair this[int index]
		{
			get
			{
				// Pair index starts Size() * index bytes past Pairs; for example, index 5 starts
				// at offset 20. The offset is not checked, so the caller must keep index inside
				// the memory.
				return (ShortPair)ByteSearch.PassThrough(new ShortPair(BufferPointer.Add(ref Pairs.Buffer, (int)ShortPair.Size() * index)));
			}
		}
	}
}
