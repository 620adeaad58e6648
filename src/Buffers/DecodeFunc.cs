namespace Buffers
{
	/// <summary>
	/// Reads one character as a decimal digit into value. Returns 1 when it is a digit.
	/// </summary>
	internal delegate byte DecodeFunc(BytePointer bytes, uint length, ref uint value);
}
