using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Reference over an ext4 extent (NodeRecord) inside an inode's i_block or a tree block; no bytes are copied.
	/// </summary>
	internal struct NodeRef
	{
		private NodeRecord record;
		public NodeRef(NodeRecord source) { this.record = source; }
		public static NodeRef FromSpan(BytePointer pointer) { BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer); NodeRef reference = new NodeRef(new NodeRecord(buffer)); return reference; }
		public NodeRecord GetNode() { NodeRecord result = this.record; return result; }
	}
}
