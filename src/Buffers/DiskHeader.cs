/*
 * Plain data holder of six unsigned fields and a FileEntry2 array.
 */
namespace Buffers;

internal struct DiskGeometry2
{
	public uint Cylinders;

	public uint Heads;

	public uint SectorsPerTrack;

	public uint SectorSize;

	public uint TotalSectors;

	public uint Flags;

	public FileEntry2[] Entries;
}
