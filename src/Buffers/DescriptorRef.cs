namespace Buffers
{
	/// <summary>
	/// Read-side handle over one DmaDescriptor, used by the copy helpers; two handles are equal when they
	/// view the same bytes.
	/// </summary>
	internal class DescriptorRef
	{
		public DmaDescriptor Item;

		public DescriptorRef(DmaDescriptor item) { this.Item = item; }
		public static DescriptorRef Convert(DmaDescriptor item) { DescriptorRef result = new DescriptorRef(item); return result; }
		public static DescriptorRef Convert(DescriptorArray array) { DescriptorRef result = new DescriptorRef(array.Item); return result; }
		public static DmaDescriptor ExtractBlock(DescriptorRef source) { DmaDescriptor item = source.Item; return item; }
		public DmaDescriptor GetBlock() { DmaDescriptor item = this.Item; return item; }
		public static bool IsNotEqual(DescriptorRef left, DescriptorRef right)
		{
			BytePointer leftBytes = left.Item;
			BytePointer rightBytes = right.Item;
			return !BytePointer.AreEqual(ref leftBytes, ref rightBytes);
		}
	}
}
