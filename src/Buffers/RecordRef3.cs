/*
 * Gives another value-type wrapper over a RecordView5, with a public view field and a read-only
 * indexer. It is built from a byte pointer, buffer, view or RecordHandle6, and turned back into a
 * byte pointer with ToSpan. FromBuffer goes through a temporary RecordHandle6 and ends with the
 * same view the buffer constructor would make. Equality compares the two views' buffer pointers.
 */
namespace Buffers
{
	internal struct RecordRef3
	{
		/// <summary>
		/// Public and unchecked; AreEqual, ToSpan and the indexer read its Buffer, so a null view
		/// throws NullReferenceException.
		/// </summary>
		public RecordView5 view;

		public RecordRef3(BytePointer pointer)
		{
			// A byte pointer must be turned into a BufferPointer before RecordView5 can wrap it.
			BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer);
			view = new RecordView5(buffer);
		}
		public RecordRef3(BufferPointer buffer)
		{
			view = new RecordView5(buffer);
		}
		public RecordRef3(RecordView5 source)
		{
			view = source;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public static RecordRef3 FromHandle(RecordHandle6 handle)
		{
			RecordRef3 reference = new RecordRef3(handle.ReadRecord());
			RecordRef3 result = reference;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static RecordRef3 FromRecord(RecordView5 source)
		{
			RecordRef3 reference = new RecordRef3(source);
			RecordRef3 result = reference;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static RecordRef3 FromSpan(BytePointer pointer)
		{
			BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer);
			RecordRef3 reference = new RecordRef3(buffer);
			RecordRef3 result = reference;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static RecordRef3 FromBuffer(BufferPointer buffer)
		{
			RecordHandle6 handle = new RecordHandle6(buffer);
			// Equivalent to new RecordRef3(buffer): the handle's ReadRecord returns the view it
			// was just given.
			RecordRef3 result = FromHandle(handle);
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BytePointer ToSpan(RecordRef3 reference)
		{
			BytePointer pointer = RecordView5.ToBytePointer(reference.view);
			return pointer;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public RecordView5 GetRecord()
		{
			RecordView5 result = view;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool AreEqual(RecordRef3 left, RecordRef3 right)
		{
			// There is no null branch here, unlike RecordHandle6.AreEqual, so both views must
			// exist.
			BufferPointer rightBuffer = RecordView5.ToBuffer(right.view);
			BufferPointer leftBuffer = RecordView5.ToBuffer(left.view);
			bool result = BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool AreNotEqual(RecordRef3 left, RecordRef3 right)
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
		public static RecordView5 ToRecord(RecordRef3 reference)
		{
			RecordView5 result = reference.view;
			return result;
		}
		[System.Runtime.CompilerServices.IndexerName("Item")]
		public RecordView5 this[int index]
		{
			get
			{
				// Index 1 lies 96 bytes past the view's buffer. Without a setter, changes go
				// through the properties of the returned view.
				BufferPointer element = BufferPointer.Add(ref view.Buffer, (int)RecordView5.Size() * index);
				RecordView5 entry = new RecordView5(element);
				RecordView5 result = (RecordView5)(App.Bytes.ByteSearch.PassThrough(entry));
				return result;
			}
		}
	}
}
