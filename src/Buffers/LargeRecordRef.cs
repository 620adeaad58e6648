using System.Runtime.CompilerServices;

namespace Buffers
{
	/// <summary>
	/// Read-only reference to the first words of a Segment5 record (source side of ByteSearch.CopyMapInfo).
	/// </summary>
	internal struct LargeRecordRef
	{
		private Segment5 record;

		public LargeRecordRef(Segment5 record)
		{
			this.record = record;
		}

		[SpecialName]
		public static LargeRecordRef Convert(LargeRecordHandle array)
		{
			LargeRecordRef reference = new LargeRecordRef(LargeRecordHandle.ToRecord(array));
			return reference;
		}

		[SpecialName]
		public static LargeRecordRef FromRecord(Segment5 record)
		{
			LargeRecordRef reference = new LargeRecordRef(record);
			return reference;
		}

		/// <summary>
		/// Two references differ unless they view the same bytes (same storage and offset).
		/// </summary>
		[SpecialName]
		public static bool NotEqual(LargeRecordRef left, LargeRecordRef right)
		{
			BufferPointer leftBuffer = left.record == null ? BufferPointer.FromValue(null) : left.record.Buffer;
			BufferPointer rightBuffer = right.record == null ? BufferPointer.FromValue(null) : right.record.Buffer;
			bool result = !BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			return result;
		}

		[SpecialName]
		public static Segment5 ToRecord(LargeRecordRef reference)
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
	/// Writable view of the first words of a Segment5 record (target side of ByteSearch.CopyMapInfo).
	/// </summary>
	internal struct LargeRecordHandle
	{
		private Segment5 record;

		public LargeRecordHandle(Segment5 record)
		{
			this.record = record;
		}

		[SpecialName]
		public static LargeRecordHandle FromRecord(Segment5 record)
		{
			LargeRecordHandle array = new LargeRecordHandle(record);
			return array;
		}

		[SpecialName]
		public static Segment5 ToRecord(LargeRecordHandle array)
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
