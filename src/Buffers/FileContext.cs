using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// An open Parallels image ("WithoutFreeSpace"): geometry, file, block map (Cache, in sectors),
    /// block size in bytes (Position) and sectors (Length), a sector offset added to map entries
    /// (Reserved), the owning bundle layer (Workspace) and flags.
    /// </summary>
    internal class FileContext
    {
        public DiskGeometry2 Source;
        public System.IO.FileStream File;
        public UIntPointer Cache;
        public uint Position;
        public uint Length;
        public uint Reserved;
        public Workspace Workspace;
        public uint Flags;

        [SpecialName]
        public static FileContext Identity(FileContext source)
        {
            FileContext result = source;
            return result;
        }

        [SpecialName]
        public FileContext CopyFrom(FileContext source)
        {
            ByteSearch.CopyFieldValues(Identity(source), this);
            FileContext result = this;
            return result;
        }
    }
}
