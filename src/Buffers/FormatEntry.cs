namespace Buffers
{
	/// <summary>
	/// Opens path as one image format. On success the opener stores its state in tag.Payload and
	/// its kind in tag.Kind; -206 means the file is not of this format.
	/// </summary>
	internal delegate int FormatEntry(Tag tag, BytePointer path, byte mode);
}
