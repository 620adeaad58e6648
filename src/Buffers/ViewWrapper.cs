using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Reference over an ext2 inode (PageHeader); ToBlock gives the buffer the inode is read into.
	/// </summary>
	internal struct ViewWrapper
	{
		private PageHeader header;
		public ViewWrapper(PageHeader source) { this.header = source; }
		public static ViewWrapper FromItemView(PageHeader source) { ViewWrapper wrapper = new ViewWrapper(source); return wrapper; }
		public static BufferPointer ToBlock(ViewWrapper wrapper) { BufferPointer buffer = wrapper.header.Buffer; return buffer; }
	}
}
