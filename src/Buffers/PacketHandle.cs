using System.Runtime.CompilerServices;

namespace Buffers
{
	/// <summary>
	/// Read-only reference to a PacketRecord (source side of ByteSearch.CopyRecordInfo).
	/// </summary>
	internal struct PacketHandle
	{
		private PacketRecord record;

		public PacketHandle(PacketRecord record)
		{
			this.record = record;
		}

		[SpecialName]
		public static PacketHandle FromArray(PacketArray array)
		{
			PacketHandle reference = new PacketHandle(PacketArray.GetPacketsField(array));
			return reference;
		}

		[SpecialName]
		public static PacketHandle FromPacket(PacketRecord record)
		{
			PacketHandle reference = new PacketHandle(record);
			return reference;
		}

		/// <summary>
		/// Two references differ unless they view the same bytes (same storage and offset).
		/// </summary>
		[SpecialName]
		public static bool IsNotEqual(PacketHandle left, PacketHandle right)
		{
			BufferPointer leftBuffer = left.record == null ? BufferPointer.FromValue(null) : left.record.Buffer;
			BufferPointer rightBuffer = right.record == null ? BufferPointer.FromValue(null) : right.record.Buffer;
			bool result = !BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			return result;
		}

		[SpecialName]
		public static PacketRecord GetPacketValue(PacketHandle reference)
		{
			PacketRecord result = reference.record;
			return result;
		}

		public PacketRecord GetPacket()
		{
			PacketRecord result = this.record;
			return result;
		}
	}

	/// <summary>
	/// Writable view of a PacketRecord (target side of ByteSearch.CopyRecordInfo).
	/// </summary>
	internal struct PacketArray
	{
		private PacketRecord record;

		public PacketArray(PacketRecord record)
		{
			this.record = record;
		}

		[SpecialName]
		public static PacketArray FromPacket(PacketRecord record)
		{
			PacketArray array = new PacketArray(record);
			return array;
		}

		[SpecialName]
		public static PacketRecord GetPacketsField(PacketArray array)
		{
			PacketRecord result = array.record;
			return result;
		}

		public PacketRecord GetFirstPacket()
		{
			PacketRecord result = this.record;
			return result;
		}
	}
}
