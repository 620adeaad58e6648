namespace Buffers
{
	/// <summary>
	/// Gives the byte size of the character at text from its lead byte or unit.
	/// </summary>
	internal delegate uint ByteCountFunc(BytePointer text);
}
