using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// A parsed Parallels descriptor: the file text (Buffer, which the tree points into), the tree
    /// (Root), the element holding the snapshots (Parent) and the number of snapshot entries (Count).
    /// </summary>
    internal class Table2
    {
        public BufferPointer Buffer;
        public Node3 Root;
        public Node3 Parent;
        public uint Count;

        [SpecialName]
        public static Table2 Identity(Table2 source)
        {
            Table2 result = source;
            return result;
        }

        [SpecialName]
        public Table2 CopyFrom(Table2 source)
        {
            ByteSearch.CopyFieldValues(Identity(source), this);
            Table2 result = this;
            return result;
        }
    }
}
