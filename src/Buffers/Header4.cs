/*
 * Gives typed read and write access to a 24-byte header held in a BufferPointer: a uint at offset
 * 0, ushorts at 4 and 6, and ulongs at 8 and 16. No field value is kept in the object. Each getter
 * and setter builds a fresh cursor from Buffer plus its fixed offset, so a write goes straight
 * into the underlying memory. HeaderArray and HeaderView reach later headers in a run by stepping
 * Size() bytes per element.
 */
using System;

namespace Buffers
{
	internal partial class Header4
	{
		/// <summary>
		/// Position of this header's first byte. Every property offset and CopyFrom's Size()-byte
		/// copy are measured from here.
		/// </summary>
		public BufferPointer Buffer;

		public uint Version
		{
			get
			{
				BufferPointer position = BufferPointer.Add(ref Buffer, 0);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				return UIntPointer.ToUIntReader(ref cursor).ReadUInt();
			}
			set
			{
				BufferPointer position = BufferPointer.Add(ref Buffer, 0);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
			}
		}

		public ushort Kind
		{
			get
			{
				// Offset 4 follows the 4-byte Version. Length at 6 and Timestamp at 8 continue the
				// packing with no gaps.
				BufferPointer position = BufferPointer.Add(ref Buffer, 4);
				ShortCursor cursor = ShortCursor.FromBuffer(ref position);
				return ShortCursor.ToReader(ref cursor).Read();
			}
			set
			{
				BufferPointer position = BufferPointer.Add(ref Buffer, 4);
				ShortCursor cursor = ShortCursor.FromBuffer(ref position);
				ShortCursor.ToReader(ref cursor).Write(value);
			}
		}

		public ushort Length
		{
			get
			{
				BufferPointer position = BufferPointer.Add(ref Buffer, 6);
				ShortCursor cursor = ShortCursor.FromBuffer(ref position);
				return ShortCursor.ToReader(ref cursor).Read();
			}
			set
			{
				BufferPointer position = BufferPointer.Add(ref Buffer, 6);
				ShortCursor cursor = ShortCursor.FromBuffer(ref position);
				ShortCursor.ToReader(ref cursor).Write(value);
			}
		}

		public ulong Timestamp
		{
			get
			{
				BufferPointer position = BufferPointer.Add(ref Buffer, 8);
				BufferCursor cursor = BufferCursor.FromPointer(ref position);
				return BufferCursor.ToReader(ref cursor).ReadValue();
			}
			set
			{
				BufferPointer position = BufferPointer.Add(ref Buffer, 8);
				BufferCursor cursor = BufferCursor.FromPointer(ref position);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}

		public ulong Checksum
		{
			get
			{
				BufferPointer position = BufferPointer.Add(ref Buffer, 16);
				BufferCursor cursor = BufferCursor.FromPointer(ref position);
				return BufferCursor.ToReader(ref cursor).ReadValue();
			}
			set
			{
				BufferPointer position = BufferPointer.Add(ref Buffer, 16);
				BufferCursor cursor = BufferCursor.FromPointer(ref position);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}

		/// <summary>
		/// 24 is 16, the Checksum offset, plus the 8 bytes of a ulong. The indexers multiply it by
		/// the index, so element 2 starts 48 bytes after element 0.
		/// </summary>
		public static uint Size()
		{
			return 24U;
		}

		public Header4(Header4 source)
		{
			// Reads and writes through source's Buffer rather than a new allocation; CopyFrom is
			// the way to duplicate the bytes themselves.
			Buffer = source.Buffer;
		}

		public Header4(BufferPointer buffer)
		{
			Buffer = buffer;
		}

		public Header4()
		{
			// Allocates a fresh zero-filled array of exactly Size() bytes at position 0, so this
			// header has storage of its own.
			Buffer = new BufferPointer(new ByteArrayMemory(new byte[(int)Size()]), 0);
		}

		public static Header4 Identity(Header4 header)
		{
			return header;
		}

		public static BytePointer GetBytes(Header4 header)
		{
			return BufferPointer.ToBytePointer(ref header.Buffer);
		}

		public static BufferPointer GetBuffer(Header4 header)
		{
			return header.Buffer;
		}

		public Header4 CopyFrom(Header4 source)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref source.Buffer);
			// Copies Size() bytes from source's position into this header's position and leaves
			// source's Buffer untouched. Returning this lets calls be chained.
			BufferPointer.CopyFromBytes(ref bytes, ref Buffer, (int)Size());
			return this;
		}
	}
}
