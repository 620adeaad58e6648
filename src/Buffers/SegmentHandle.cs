using System.Runtime.CompilerServices;

namespace Buffers
{
	/// <summary>
	/// Read-only reference to a SegmentRecord (source side of ByteSearch.CopyTableInfo).
	/// </summary>
	internal struct SegmentHandle
	{
		private SegmentRecord record;

		public SegmentHandle(SegmentRecord record)
		{
			this.record = record;
		}

		[SpecialName]
		public static SegmentHandle FromArray(SegmentArray array)
		{
			SegmentHandle reference = new SegmentHandle(SegmentArray.GetSegmentsField(array));
			return reference;
		}

		[SpecialName]
		public static SegmentHandle FromSegment(SegmentRecord record)
		{
			SegmentHandle reference = new SegmentHandle(record);
			return reference;
		}

		/// <summary>
		/// Two references differ unless they view the same bytes (same storage and offset).
		/// </summary>
		[SpecialName]
		public static bool IsNotEqual(SegmentHandle left, SegmentHandle right)
		{
			BufferPointer leftBuffer = left.record == null ? BufferPointer.FromValue(null) : left.record.Buffer;
			BufferPointer rightBuffer = right.record == null ? BufferPointer.FromValue(null) : right.record.Buffer;
			bool result = !BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			return result;
		}

		[SpecialName]
		public static SegmentRecord GetSegmentValue(SegmentHandle reference)
		{
			SegmentRecord result = reference.record;
			return result;
		}

		public SegmentRecord GetSegment()
		{
			SegmentRecord result = this.record;
			return result;
		}
	}

	/// <summary>
	/// Writable view of a SegmentRecord (target side of ByteSearch.CopyTableInfo).
	/// </summary>
	internal struct SegmentArray
	{
		private SegmentRecord record;

		public SegmentArray(SegmentRecord record)
		{
			this.record = record;
		}

		[SpecialName]
		public static SegmentArray FromSegment(SegmentRecord record)
		{
			SegmentArray array = new SegmentArray(record);
			return array;
		}

		[SpecialName]
		public static SegmentRecord GetSegmentsField(SegmentArray array)
		{
			SegmentRecord result = array.record;
			return result;
		}

		public SegmentRecord GetFirstSegment()
		{
			SegmentRecord result = this.record;
			return result;
		}
	}
}
