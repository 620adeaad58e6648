/*
 * Exposes two ushort values at offsets 0 and 2 of a 4-byte region in a BufferPointer.
 * BlockView2.ReadItem places these regions after its Id, and ShortPairHandle and ShortPairRef
 * index runs of them. Each access adds the offset to Buffer and reads or writes through
 * ShortCursor.
 */
namespace Buffers
{
	internal class ShortPairView
	{
		public BufferPointer Buffer;

		public ushort Low
		{
			get
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 0);
				ShortCursor cursor = ShortCursor.FromBuffer(ref field);
				ushort result = ShortCursor.ToReader(ref cursor).Read();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 0);
				ShortCursor cursor = ShortCursor.FromBuffer(ref field);
				ShortCursor.ToReader(ref cursor).Write(value);
			}
		}
		public ushort High
		{
			get
			{
				// High begins where Low's two bytes end.
				BufferPointer field = BufferPointer.Add(ref Buffer, 2);
				ShortCursor cursor = ShortCursor.FromBuffer(ref field);
				ushort result = ShortCursor.ToReader(ref cursor).Read();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 2);
				ShortCursor cursor = ShortCursor.FromBuffer(ref field);
				ShortCursor.ToReader(ref cursor).Write(value);
			}
		}

		public ShortPairView(ShortPairView other)
		{
			Buffer = other.Buffer;
		}
		public ShortPairView(BufferPointer buffer)
		{
			Buffer = buffer;
		}
		public ShortPairView()
		{
			// Allocates its own zero-filled 4-byte array, so Low and High both read 0.
			BufferPointer buffer = new BufferPointer(new ByteArrayMemory(new byte[Size()]), 0);
			Buffer = buffer;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public static ShortPairView Identity(ShortPairView view)
		{
			ShortPairView result = view;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BytePointer ToBytePointer(ShortPairView view)
		{
			BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer);
			BytePointer result = pointer;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BufferPointer ToBuffer(ShortPairView view)
		{
			BufferPointer result = view.Buffer;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public ShortPairView CopyFrom(ShortPairView source)
		{
			BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer);
			// Copies 4 bytes from source into this view's position and returns this so calls can
			// be chained.
			BufferPointer.CopyFromBytes(ref pointer, ref Buffer, (int)Size());
			ShortPairView result = this;
			return result;
		}

		public static uint Size()
		{
			// Gives the stride used by ShortPairHandle, ShortPairRef and BlockView2.ReadItem.
			uint size = 4u;
			uint result = size;
			return result;
		}
	}
}
