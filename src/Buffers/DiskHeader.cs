namespace Buffers;

/// <summary>
/// Disk geometry and entry list; the fields have no defaults beyond zero and null.
/// </summary>
internal class DiskHeader
{
	public uint Cylinders;

	public uint Heads;

	public uint SectorsPerTrack;

	public uint BytesPerSector;

	public uint TotalSectors;

	public uint Flags;

	public FileEntry2[] Entries;

	public DiskHeader()
	{
	}
}
