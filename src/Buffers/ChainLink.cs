namespace Buffers
{
	/// <summary>
	/// State of the metadata probe in ByteSearch.VhdVmdkDescriptor.cs (CreateBuffer / ClearBuffer / LoadMetadata):
	/// the index frame it would read and its rank. That probe always ends with -216.
	/// </summary>
	internal class ChainLink
	{
		public Frame3 Payload;
		public uint Rank;

		public ChainLink CopyFrom(ChainLink source)
		{
			this.Payload = source.Payload;
			this.Rank = source.Rank;
			ChainLink self = this;
			return self;
		}
	}
}
