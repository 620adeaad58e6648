using System.Runtime.CompilerServices;

namespace Buffers
{
	/// <summary>
	/// Read-only reference to a Segment5 index record (source side of ByteSearch.CopyIndexInfo).
	/// </summary>
	internal struct RecordRef2
	{
		private Segment5 record;

		public RecordRef2(Segment5 record)
		{
			this.record = record;
		}

		[SpecialName]
		public static RecordRef2 Convert(RecordHandle5 array)
		{
			RecordRef2 reference = new RecordRef2(RecordHandle5.ToRecord(array));
			return reference;
		}

		[SpecialName]
		public static RecordRef2 FromRecord(Segment5 record)
		{
			RecordRef2 reference = new RecordRef2(record);
			return reference;
		}

		/// <summary>
		/// Two references differ unless they view the same bytes (same storage and offset).
		/// </summary>
		[SpecialName]
		public static bool NotEqual(RecordRef2 left, RecordRef2 right)
		{
			BufferPointer leftBuffer = left.record == null ? BufferPointer.FromValue(null) : left.record.Buffer;
			BufferPointer rightBuffer = right.record == null ? BufferPointer.FromValue(null) : right.record.Buffer;
			bool result = !BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			return result;
		}

		[SpecialName]
		public static Segment5 ToRecord(RecordRef2 reference)
		{
			Segment5 result = reference.record;
			return result;
		}

		public Segment5 GetRecord()
		{
			Segment5 result = this.record;
			return result;
		}
	}

	/// <summary>
	/// Writable view of a Segment5 index record (target side of ByteSearch.CopyIndexInfo).
	/// </summary>
	internal struct RecordHandle5
	{
		private Segment5 record;

		public RecordHandle5(Segment5 record)
		{
			this.record = record;
		}

		[SpecialName]
		public static RecordHandle5 FromRecord(Segment5 record)
		{
			RecordHandle5 array = new RecordHandle5(record);
			return array;
		}

		[SpecialName]
		public static Segment5 ToRecord(RecordHandle5 array)
		{
			Segment5 result = array.record;
			return result;
		}

		public Segment5 GetRecord()
		{
			Segment5 result = this.record;
			return result;
		}
	}
}
