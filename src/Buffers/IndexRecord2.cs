using System.Runtime.CompilerServices;

namespace Buffers
{
	/// <summary>
	/// Reference to a Segment5 index record, as ByteSearch.ApplyIndex reads it.
	/// </summary>
	internal struct IndexRecord2
	{
		private Segment5 segment;

		public IndexRecord2(Segment5 segment)
		{
			this.segment = segment;
		}

		[SpecialName]
		public static IndexRecord2 Convert(Segment5 segment)
		{
			IndexRecord2 record = new IndexRecord2(segment);
			return record;
		}

		public Segment5 GetSegment()
		{
			Segment5 result = this.segment;
			return result;
		}
	}
}
