namespace Buffers
{
	/// <summary>
	/// Write-side handle over one DmaDescriptor, the target of the copy helpers.
	/// </summary>
	internal class DescriptorArray
	{
		public DmaDescriptor Item;

		public DescriptorArray(DmaDescriptor item) { this.Item = item; }
		public static DescriptorArray Convert(DmaDescriptor item) { DescriptorArray result = new DescriptorArray(item); return result; }
		public static DmaDescriptor ExtractBlock(DescriptorArray target) { DmaDescriptor item = target.Item; return item; }
		public DmaDescriptor GetBlock() { DmaDescriptor item = this.Item; return item; }
	}
}
