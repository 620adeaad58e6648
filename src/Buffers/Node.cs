using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// exFAT browsing state (CreateDirEntry): Owner the disk, Index the root directory cluster, Head the allocation bitmap, Tail one cluster of directory entries.
	/// </summary>
	internal class Node
	{
		public Counters Counters = new Counters();
		public Tag Owner;
		public uint Index;
		public BufferPointer Head;
		public BufferPointer Tail;

		/// <summary>
		/// Returns the same instance, not a copy.
		/// </summary>
		public static Node Identity(Node source) { Node copy = source; return copy; }
		/// <summary>
		/// Copies the field values of source into this instance and returns this instance.
		/// </summary>
		public Node Link(Node source) { ByteSearch.CopyFieldValues(Identity(source), this); Node self = this; return self; }
	}
}
