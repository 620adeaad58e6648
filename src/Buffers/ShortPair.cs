/*
 * Reads and writes two ushorts packed into 4 bytes of a BufferPointer, at offsets 0 and 2. Nothing
 * is kept in the object. Each access builds a ShortCursor over Buffer plus the field's offset, and
 * ShortPairArray and ShortPairView2 step Size() bytes to reach later pairs.
 */
using System;

namespace Buffers
{
	internal class ShortPair
	{
		/// <summary>
		/// Position of the pair's first byte. First is read at this position and Second 2 bytes
		/// after it.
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

		public ShortPair(ShortPair source)
		{
			// Reads and writes through source's Buffer rather than a new allocation; CopyFrom is
			// what duplicates the bytes.
			Buffer = source.Buffer;
		}

		public ShortPair(BufferPointer buffer)
		{
			Buffer = buffer;
		}

		public ShortPair()
		{
			// Allocates a fresh zero-filled array of Size() bytes at position 0.
			Buffer = new BufferPointer(new ByteArrayMemory(new byte[(int)Size()]), 0);
		}

		public static ShortPair Identity(ShortPair pair)
		{
			return pair;
		}

		public static BytePointer GetBytes(ShortPair pair)
		{
			return BufferPointer.ToBytePointer(ref pair.Buffer);
		}

		public static BufferPointer GetBuffer(ShortPair pair)
		{
			return pair.Buffer;
		}

		public ShortPair CopyFrom(ShortPair source)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref source.Buffer);
			// Copies Size() bytes from source's position into this pair's position, then returns
			// this so calls can be chained.
			BufferPointer.CopyFromBytes(ref bytes, ref Buffer, (int)Size());
			return this;
		}

		public static uint Size()
		{
			// 4 is two 2-byte ushorts. Array and view indexers multiply it by the index, so pair 3
			// starts at offset 12.
			return 4u;
		}
	}
}
