namespace Buffers
{
	/// <summary>
	/// Write-side handle over one ChannelConfig, the target of the copy helpers.
	/// </summary>
	internal class ChannelArray
	{
		public ChannelConfig Item;

		public ChannelArray(ChannelConfig item) { this.Item = item; }
		public static ChannelArray Convert(ChannelConfig item) { ChannelArray result = new ChannelArray(item); return result; }
		public static ChannelConfig ExtractRecord(ChannelArray target) { ChannelConfig item = target.Item; return item; }
		public ChannelConfig GetRecord() { ChannelConfig item = this.Item; return item; }
	}
}
