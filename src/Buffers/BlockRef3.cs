/*
 * Gives another value-type wrapper over a BlockView2, with a public view field and a read-only
 * indexer. It can be built from a byte pointer, a buffer, a view or a BlockHandle2, and turned
 * back into a byte pointer with ToSpan. FromBuffer goes through a BlockHandle2 and takes its view,
 * which gives the same result as the buffer constructor. Equality compares only the buffer
 * pointers of the two views.
 */
namespace Buffers
{
	internal struct BlockRef3
	{
		/// <summary>
		/// Public and unchecked; AreEqual, ToSpan and the indexer all read its Buffer, so a null
		/// view throws NullReferenceException there.
		/// </summary>
		public BlockView2 block;

		public BlockRef3(BytePointer pointer)
		{
			// The byte pointer is first turned into a BufferPointer, because BlockView2 only
			// accepts that type.
			BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer);
			block = new BlockView2(buffer);
		}
		public BlockRef3(BufferPointer buffer)
		{
			block = new BlockView2(buffer);
		}
		public BlockRef3(BlockView2 source)
		{
			block = source;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public static BlockRef3 FromHandle(BlockHandle2 handle)
		{
			BlockRef3 reference = new BlockRef3(handle.ReadView());
			BlockRef3 result = reference;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BlockRef3 FromView(BlockView2 source)
		{
			BlockRef3 reference = new BlockRef3(source);
			BlockRef3 result = reference;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BlockRef3 FromSpan(BytePointer pointer)
		{
			BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer);
			BlockRef3 reference = new BlockRef3(buffer);
			BlockRef3 result = reference;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BlockRef3 FromBuffer(BufferPointer buffer)
		{
			BlockHandle2 handle = new BlockHandle2(buffer);
			// The handle exists only for the duration of this call; its view becomes this
			// reference's view.
			BlockRef3 result = FromHandle(handle);
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BytePointer ToSpan(BlockRef3 reference)
		{
			BytePointer pointer = BlockView2.ToBytePointer(reference.block);
			return pointer;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public BlockView2 GetView()
		{
			BlockView2 result = block;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool AreEqual(BlockRef3 left, BlockRef3 right)
		{
			// Unlike BlockHandle2.AreEqual there is no null branch, so both views must be set.
			BufferPointer rightBuffer = BlockView2.ToBuffer(right.block);
			BufferPointer leftBuffer = BlockView2.ToBuffer(left.block);
			bool result = BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool AreNotEqual(BlockRef3 left, BlockRef3 right)
		{
			int flag;
			// Always the negation of AreEqual.
			if (!AreEqual(left, right))
			{
				flag = 1;
			}
			else flag = 0;
			bool result = flag != 0;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BlockView2 ToView(BlockRef3 reference)
		{
			BlockView2 result = reference.block;
			return result;
		}
		[System.Runtime.CompilerServices.IndexerName("Item")]
		public BlockView2 this[int index]
		{
			get
			{
				// Uses the same element arithmetic as BlockHandle2: index 2 lies 32 bytes past the
				// view's buffer. There is no setter, so an element can only be changed through the
				// view that is returned.
				BufferPointer element = BufferPointer.Add(ref block.Buffer, (int)BlockView2.Size() * index);
				BlockView2 entry = new BlockView2(element);
				BlockView2 result = (BlockView2)(App.Bytes.ByteSearch.PassThrough(entry));
				return result;
			}
		}
	}
}
