/*
 * Reads and writes two uint values at offsets 0 and 4 of an 8-byte region in a BufferPointer, and
 * can copy a whole region from another view. RecordView5 reads three of its slots as these views
 * and writes them through CopyFrom. PairHandle2 treats a run of these regions as an array.
 */
namespace Buffers
{
	internal class PairView
	{
		public BufferPointer Buffer;

		public uint First
		{
			get
			{
				// First starts at the view's own position.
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
		public uint Second
		{
			get
			{
				// Second begins where First's four bytes end.
				BufferPointer field = BufferPointer.Add(ref Buffer, 4);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref field);
				uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set
			{
				BufferPointer field = BufferPointer.Add(ref Buffer, 4);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref field);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}

		public PairView(PairView other)
		{
			Buffer = other.Buffer;
		}
		public PairView(BufferPointer buffer)
		{
			Buffer = buffer;
		}
		public PairView()
		{
			// A pair made this way owns a fresh zero-filled 8-byte array, so both First and Second
			// read 0.
			BufferPointer buffer = new BufferPointer(new ByteArrayMemory(new byte[Size()]), 0);
			Buffer = buffer;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public static PairView Identity(PairView view)
		{
			PairView result = view;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BytePointer ToBytePointer(PairView view)
		{
			BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer);
			BytePointer result = pointer;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BufferPointer ToBuffer(PairView view)
		{
			BufferPointer result = view.Buffer;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public PairView CopyFrom(PairView source)
		{
			BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer);
			// Copies 8 bytes from source into this view's bytes and returns this. RecordView5's
			// Write methods rely on this to fill a slot in place.
			BufferPointer.CopyFromBytes(ref pointer, ref Buffer, (int)Size());
			PairView result = this;
			return result;
		}

		public static uint Size()
		{
			// Matches the spacing between RecordView5's three pair slots at 32, 40 and 48.
			uint size = 8u;
			uint result = size;
			return result;
		}
	}
}
