namespace Buffers
{
	/// <summary>
	/// Reads length bytes at the byte offset of the image held in state into buffer.
	/// </summary>
	internal delegate int ReadEntry(object state, long offset, uint length, BufferPointer buffer);
}
