using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// One image layer of a Parallels bundle extent: the open image file.
    /// </summary>
    internal class Workspace
    {
        public FileContext Context;

        [SpecialName]
        public static Workspace Identity(Workspace source)
        {
            Workspace result = source;
            return result;
        }

        [SpecialName]
        public Workspace CopyFrom(Workspace source)
        {
            ByteSearch.CopyFieldValues(Identity(source), this);
            Workspace result = this;
            return result;
        }
    }
}
