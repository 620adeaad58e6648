namespace Buffers
{
	/// <summary>
	/// Tests one character against a class (a drive letter). Returns 1 when it belongs.
	/// </summary>
	internal delegate byte EncodeFunc(BytePointer bytes, uint length);
}
