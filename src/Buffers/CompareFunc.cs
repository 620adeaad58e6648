namespace Buffers
{
	/// <summary>
	/// Compares one character on each side: negative, 0 or positive.
	/// </summary>
	internal delegate int CompareFunc(BytePointer left, uint leftLength, BytePointer right, uint rightLength, byte ignoreCase);
}
