using System.IO;
using System.Runtime.CompilerServices;
using App.Bytes;
using Compression;

namespace Buffers
{
	/// <summary>
	/// State of one open VMDK sparse extent: its header, the grain directory (and its redundant
	/// copy), the one grain table kept in memory, and for compressed extents the buffers and the
	/// inflater for one grain. ByteSearch.ResetState / LoadFileTable / ReleaseState manage it.
	/// </summary>
	internal class FileHandle
	{
		public readonly HeaderBuffer Header = new HeaderBuffer();
		public FileStream Stream;
		/// <summary>
		/// Sectors this extent contributes to the disk, and its first sector on the disk.
		/// </summary>
		public uint SectorCount;
		public uint StartSector;
		public uint DirectoryEntries;
		public UIntPointer Directory;
		public UIntPointer BackupDirectory;
		/// <summary>
		/// The grain table held in GrainTable, by directory index.
		/// </summary>
		public uint LoadedTable;
		public UIntPointer GrainTable;
		/// <summary>
		/// Sectors the extent file must hold (0 for compressed extents, which are not checked).
		/// </summary>
		public ulong ImageSectors;
		public Tag Parent;
		public byte Compressed;
		public CompressionStream Inflater;
		public uint GrainBytes;
		public BufferPointer CompressedBuffer;
		public BufferPointer GrainBuffer;
		/// <summary>
		/// Index (in the loaded table) of the grain held inflated in GrainBuffer; uint.MaxValue
		/// for none.
		/// </summary>
		public uint CachedGrain;

		/// <summary>
		/// Returns the same handle, not a copy.
		/// </summary>
		[SpecialName]
		public static FileHandle Duplicate(FileHandle handle)
		{
			FileHandle result = handle;
			return result;
		}

		[SpecialName]
		public static FileHandle FromItem(FileHandle handle)
		{
			FileHandle result = handle;
			return result;
		}

		/// <summary>
		/// Copies every field value from source, sharing its stream, tables and buffers, and
		/// returns this.
		/// </summary>
		public FileHandle CopyFrom(FileHandle source)
		{
			this.Header.CopyFrom(source.Header);
			this.Stream = source.Stream;
			this.SectorCount = source.SectorCount;
			this.StartSector = source.StartSector;
			this.DirectoryEntries = source.DirectoryEntries;
			this.Directory = source.Directory;
			this.BackupDirectory = source.BackupDirectory;
			this.LoadedTable = source.LoadedTable;
			this.GrainTable = source.GrainTable;
			this.ImageSectors = source.ImageSectors;
			this.Parent = source.Parent;
			this.Compressed = source.Compressed;
			this.Inflater = source.Inflater;
			this.GrainBytes = source.GrainBytes;
			this.CompressedBuffer = source.CompressedBuffer;
			this.GrainBuffer = source.GrainBuffer;
			this.CachedGrain = source.CachedGrain;
			FileHandle self = this;
			return self;
		}
	}
}
