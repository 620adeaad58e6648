/*
 * Abstract writable byte store on top of ByteSource. Subclasses supply the fixed-width setters,
 * and the block copy and stream read here are built on SetByte alone.
 */
using System.Runtime.CompilerServices;

namespace Buffers
{
	internal abstract class MemoryStore : ByteSource
	{
		public abstract void SetByte(int offset, byte value);
		public abstract void SetUInt16(int offset, ushort value);
		public abstract void SetUInt32(int offset, uint value);
		public abstract void SetUInt64(int offset, ulong value);
		public virtual void CopyBytes(int offset, ByteSource source, int sourceOffset, int count)
		{
			// The copy direction protects overlapping ranges in one store: with offset 2,
			// sourceOffset 0 and count 4, the backward loop writes byte 5 from byte 3 before byte
			// 3 is overwritten.
			if (offset < sourceOffset)
			{
				for (int index = 0; index < count; index++)
				{
					SetByte(offset + index, source.GetByte(sourceOffset + index));
				}
			}
			else
			{
				for (int index = count - 1; index >= 0; index--)
				{
					SetByte(offset + index, source.GetByte(sourceOffset + index));
				}
			}
		}
		public virtual int ReadFrom(System.IO.Stream stream, int offset, int count)
		{
			for (int index = 0; index < count; index++)
			{
				int read = stream.ReadByte();
				if (read == -1)
				{
					return index;
				}
				SetByte(offset + index, (byte)read);
			}
			return count;
		}
		public MemoryStore()
		{
		}
	}
}
