/*
 * Wraps a RecordView5 in a value type so that 96-byte records can be compared by buffer position
 * and indexed as a contiguous array. Handles are built from a view or a buffer and turned back
 * with ToBuffer or ToRecord. RecordRef3.FromHandle reads the wrapped view through ReadRecord.
 * Equality compares only buffer pointers, and a missing view is compared as the pointer made from
 * a null value.
 */
namespace Buffers
{
	internal struct RecordHandle6
	{
		/// <summary>
		/// Null in a default handle; only AreEqual checks for that.
		/// </summary>
		private RecordView5 view;

		public RecordHandle6(BufferPointer buffer)
		{
			view = new RecordView5(buffer);
		}
		public RecordHandle6(RecordView5 source)
		{
			view = source;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public static RecordHandle6 FromRecord(RecordView5 source)
		{
			RecordHandle6 handle = new RecordHandle6(source);
			RecordHandle6 result = handle;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static RecordHandle6 FromBuffer(BufferPointer buffer)
		{
			RecordHandle6 handle = new RecordHandle6(buffer);
			RecordHandle6 result = handle;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BufferPointer ToBuffer(RecordHandle6 handle)
		{
			BufferPointer buffer = RecordView5.ToBuffer(handle.view);
			return buffer;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public RecordView5 GetRecord()
		{
			RecordView5 result = view;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public RecordView5 ReadRecord()
		{
			RecordView5 result = view;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool AreEqual(RecordHandle6 left, RecordHandle6 right)
		{
			bool result;
			// Two handles without a view are equal without any buffer being read.
			if (left.view == null && right.view == null)
			{
				result = true;
			}
			else if (left.view == null)
			{
				BufferPointer rightBuffer = ToBuffer(right);
				// The side without a view is compared as the pointer built from a null value, so a
				// null handle equals a non-null one only if BufferPointer.AreEqual says so.
				BufferPointer empty = BufferPointer.FromValue((System.ValueType)null);
				result = BufferPointer.AreEqual(ref empty, ref rightBuffer);
			}
			else if (right.view == null)
			{
				BufferPointer empty = BufferPointer.FromValue((System.ValueType)null);
				BufferPointer leftBuffer = ToBuffer(left);
				result = BufferPointer.AreEqual(ref leftBuffer, ref empty);
			}
			else
			{
				BufferPointer rightBuffer = ToBuffer(right);
				BufferPointer leftBuffer = ToBuffer(left);
				result = BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			}
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool AreNotEqual(RecordHandle6 left, RecordHandle6 right)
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
		public static RecordView5 ToRecord(RecordHandle6 handle)
		{
			RecordView5 result = handle.view;
			return result;
		}
		[System.Runtime.CompilerServices.IndexerName("Item")]
		public RecordView5 this[int index]
		{
			get
			{
				// Records are 96 bytes apart, so index 2 lies 192 bytes past the view's buffer.
				// The index is neither checked nor guarded against int overflow in the
				// multiplication.
				BufferPointer element = BufferPointer.Add(ref view.Buffer, (int)RecordView5.Size() * index);
				RecordView5 entry = new RecordView5(element);
				RecordView5 result = (RecordView5)(App.Bytes.ByteSearch.PassThrough(entry));
				return result;
			}
			set
			{
				// Copies all 96 bytes of value into the slot, including its pair slots and Payload
				// region.
				BufferPointer element = BufferPointer.Add(ref view.Buffer, (int)RecordView5.Size() * index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Buffer);
				BufferPointer.CopyFromBytes(ref source, ref element, (int)RecordView5.Size());
			}
		}
	}
}
