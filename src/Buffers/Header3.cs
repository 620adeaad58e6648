using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Fixed part of an $INDEX_ROOT value; the index node header follows it.
	/// </summary>
	internal class Header3
	{
		private static uint size = 16u;
		public static uint RecordSize() { uint result = Header3.size; return result; }
	}
}
