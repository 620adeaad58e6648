namespace Buffers
{
	/// <summary>
	/// Measures the first character of text within length bytes into charLength. Returns 0 for
	/// an invalid or cut character.
	/// </summary>
	internal delegate byte CharLengthFunc(BytePointer text, uint length, ref uint charLength);
}
