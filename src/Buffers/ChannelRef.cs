namespace Buffers
{
	/// <summary>
	/// Read-side handle over one ChannelConfig, used by the copy helpers; two handles are equal when they
	/// view the same bytes.
	/// </summary>
	internal class ChannelRef
	{
		public ChannelConfig Item;

		public ChannelRef(ChannelConfig item) { this.Item = item; }
		public static ChannelRef Convert(ChannelConfig item) { ChannelRef result = new ChannelRef(item); return result; }
		public static ChannelRef Convert(ChannelArray array) { ChannelRef result = new ChannelRef(array.Item); return result; }
		public static ChannelConfig ExtractRecord(ChannelRef source) { ChannelConfig item = source.Item; return item; }
		public ChannelConfig GetRecord() { ChannelConfig item = this.Item; return item; }
		public static bool IsNotEqual(ChannelRef left, ChannelRef right)
		{
			BytePointer leftBytes = left.Item;
			BytePointer rightBytes = right.Item;
			return !BytePointer.AreEqual(ref leftBytes, ref rightBytes);
		}
	}
}
