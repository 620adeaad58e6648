/*
 * Gives typed access to a 16-byte block held in a BufferPointer: a uint Id at offset 0, followed
 * by four-byte ShortPairView items starting at offset 4. Each access adds the field offset to
 * Buffer and reads or writes at that position, so values are never cached in the object.
 */
namespace Buffers
{
	internal class BlockView2
	{
		public BufferPointer Buffer;

		public uint Id
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 0);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref field);
				uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 0);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref field);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void ReadItem(ref ShortPairView item, int index)
		{
			// Items begin after the four-byte Id, and item i sits at 4 + 4 * i. Within 16 bytes
			// only indexes 0 to 2 fit, and the index is not checked.
			BufferPointer items = BufferPointer.Add(ref Buffer, 4);
			BufferPointer element = BufferPointer.Add(ref items, (int)ShortPairView.Size() * index);
			ShortPairView result = new ShortPairView(element);
			// The result is handed back through the ref parameter, replacing whatever view item
			// held before.
			item = result;
		}

		public BlockView2(BlockView2 other)
		{
			Buffer = other.Buffer;
		}
		public BlockView2(BufferPointer buffer)
		{
			Buffer = buffer;
		}
		public BlockView2()
		{
			// Allocates a zero-filled array of exactly Size() bytes and points at its start, so Id
			// reads 0 until it is set.
			BufferPointer buffer = new BufferPointer(new ByteArrayMemory(new byte[Size()]), 0);
			Buffer = buffer;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public static BlockView2 Identity(BlockView2 view)
		{
			BlockView2 result = view;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BytePointer ToBytePointer(BlockView2 view)
		{
			BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer);
			BytePointer result = pointer;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BufferPointer ToBuffer(BlockView2 view)
		{
			BufferPointer result = view.Buffer;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public BlockView2 CopyFrom(BlockView2 source)
		{
			BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer);
			// Copies Size() bytes from source's position into this view's position, then returns
			// this so calls can be chained.
			BufferPointer.CopyFromBytes(ref pointer, ref Buffer, (int)Size());
			BlockView2 result = this;
			return result;
		}

		public static uint Size()
		{
			// Gives the stride used by BlockHandle2 and BlockRef3, and the length used by the
			// allocating constructor and CopyFrom.
			uint size = 16u;
			uint result = size;
			return result;
		}
	}
}
