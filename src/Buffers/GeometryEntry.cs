namespace Buffers
{
	/// <summary>
	/// Copies the geometry of the image held in state into geometry.
	/// </summary>
	internal delegate void GeometryEntry(object state, ref DiskGeometry2 geometry);
}
