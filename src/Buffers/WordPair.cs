/*
 * Reads and writes two ushorts packed into 4 bytes of a BufferPointer, at offsets 0 and 2. The
 * layout matches ShortPair. Each access rebuilds a ShortCursor from Buffer plus the offset, so no
 * value is kept in the object. WordPairArray and WordPairView step Size() bytes between pairs.
 */
using System;

namespace Buffers
{
	internal class WordPair
	{
		/// <summary>
		/// Position of the pair's first byte. First sits here and Second 2 bytes later.
		/// </summary>
		public BufferPointer Buffer;

		public ushort First
		{
			get
			{
				BufferPointer position = BufferPointer.Add(ref Buffer, 0);
				ShortCursor cursor = ShortCursor.FromBuffer(ref position);
				return ShortCursor.ToReader(ref cursor).Read();
			}
			set
			{
				BufferPointer position = BufferPointer.Add(ref Buffer, 0);
				ShortCursor cursor = ShortCursor.FromBuffer(ref position);
				ShortCursor.ToReader(ref cursor).Write(value);
			}
		}

		public ushort Second
		{
			get
			{
				BufferPointer position = BufferPointer.Add(ref Buffer, 2);
				ShortCursor cursor = ShortCursor.FromBuffer(ref position);
				return ShortCursor.ToReader(ref cursor).Read();
			}
			set
			{
				BufferPointer position = BufferPointer.Add(ref Buffer, 2);
				ShortCursor cursor = ShortCursor.FromBuffer(ref position);
				ShortCursor.ToReader(ref cursor).Write(value);
			}
		}

		public WordPair(WordPair source)
		{
			// Reads and writes through source's Buffer rather than allocating; use CopyFrom to
			// duplicate the bytes.
			Buffer = source.Buffer;
		}

		public WordPair(BufferPointer buffer)
		{
			Buffer = buffer;
		}

		public WordPair()
		{
			// Allocates a fresh zero-filled array of Size() bytes at position 0.
			Buffer = new BufferPointer(new ByteArrayMemory(new byte[(int)Size()]), 0);
		}

		public static WordPair Identity(WordPair pair)
		{
			return pair;
		}

		public static BytePointer GetBytes(WordPair pair)
		{
			return BufferPointer.ToBytePointer(ref pair.Buffer);
		}

		public static BufferPointer GetBuffer(WordPair pair)
		{
			return pair.Buffer;
		}

		public WordPair CopyFrom(WordPair source)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref source.Buffer);
			// Copies Size() bytes from source's position into this pair's position, then returns
			// this for chaining.
			BufferPointer.CopyFromBytes(ref bytes, ref Buffer, (int)Size());
			return this;
		}

		public static uint Size()
		{
			// 4 is two 2-byte fields; for example, pair 3 of an array starts at offset 12.
			return 4u;
		}
	}
}
