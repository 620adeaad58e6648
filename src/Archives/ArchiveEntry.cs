using System;
using System.Runtime.InteropServices;

namespace Archives
{
    /// <summary>
    /// Base of the entry classes in IArchiveNode.cs: one directory entry as a node lists it.
    /// </summary>
    internal abstract class ArchiveEntry
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool IsDirectory();
        /// <summary>
        /// False for entries that are not shown, such as "." and "..".
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool IsVisible();
        /// <summary>
        /// True when the entry has a byte size to show; otherwise GetTypeLabel gives the text.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool IsFile();
        public abstract ulong GetSize();
        public abstract string GetTypeLabel();
        public abstract string GetName();
        public abstract DateTime GetModified();
        /// <summary>
        /// The node built for this entry by the owner's GetEntry, or null before that.
        /// </summary>
        public abstract IArchiveNode GetParent();
    }
}
