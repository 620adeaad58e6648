namespace Buffers
{
	/// <summary>
	/// Closes the per-image state held in a driver tag's Payload.
	/// </summary>
	internal delegate void CloseEntry(object state);
}
