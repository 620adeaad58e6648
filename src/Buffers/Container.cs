using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// Parse context handed to UpdateNodeState: the element being filled (Node) and the kind of the
    /// last token taken (Version).
    /// </summary>
    internal class Container
    {
        public uint Version;
        public Node3 Node;

        [SpecialName]
        public static Container Identity(Container source)
        {
            Container result = source;
            return result;
        }

        [SpecialName]
        public Container CopyFrom(Container source)
        {
            ByteSearch.CopyFieldValues(Identity(source), this);
            Container result = this;
            return result;
        }
    }
}
