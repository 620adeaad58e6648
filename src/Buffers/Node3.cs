using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// One element of a parsed markup tree: its name, its text, its child elements (Primary) and its
    /// attributes (Secondary, Metadata items). Flags bit 1 = start tag ended, bit 2 = element closed.
    /// </summary>
    internal class Node3
    {
        public NativeString First;
        public NativeString Text;
        public Node3 Parent;
        public uint Flags;
        public readonly Segment3 Primary = new Segment3();
        public readonly Segment3 Secondary = new Segment3();

        [SpecialName]
        public static Node3 Identity(Node3 source)
        {
            Node3 result = source;
            return result;
        }

        [SpecialName]
        public Node3 CopyFrom(Node3 source)
        {
            ByteSearch.CopyFieldValues(Identity(source), this);
            Node3 result = this;
            return result;
        }
    }
}
