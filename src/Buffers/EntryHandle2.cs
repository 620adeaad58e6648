using System.Runtime.CompilerServices;

namespace Buffers
{
	/// <summary>
	/// Read-only reference to an EntryRecord3 (source side of ByteSearch.CopyEntryInfo).
	/// </summary>
	internal struct EntryHandle2
	{
		private EntryRecord3 record;

		public EntryHandle2(EntryRecord3 record)
		{
			this.record = record;
		}

		[SpecialName]
		public static EntryHandle2 FromArray(EntryArray array)
		{
			EntryHandle2 reference = new EntryHandle2(EntryArray.GetRecords(array));
			return reference;
		}

		[SpecialName]
		public static EntryHandle2 FromRecord(EntryRecord3 record)
		{
			EntryHandle2 reference = new EntryHandle2(record);
			return reference;
		}

		/// <summary>
		/// Two references differ unless they view the same bytes (same storage and offset).
		/// </summary>
		[SpecialName]
		public static bool IsNotEqual(EntryHandle2 left, EntryHandle2 right)
		{
			BufferPointer leftBuffer = left.record == null ? BufferPointer.FromValue(null) : left.record.Buffer;
			BufferPointer rightBuffer = right.record == null ? BufferPointer.FromValue(null) : right.record.Buffer;
			bool result = !BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			return result;
		}

		[SpecialName]
		public static EntryRecord3 GetRecordField(EntryHandle2 reference)
		{
			EntryRecord3 result = reference.record;
			return result;
		}

		public EntryRecord3 GetRecord()
		{
			EntryRecord3 result = this.record;
			return result;
		}
	}
}
