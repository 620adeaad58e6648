using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// One attribute of a markup element: name and value.
    /// </summary>
    internal class Metadata
    {
        public NativeString Name;
        public NativeString Value;
        /// <summary>
        /// Read state when this object is an NTFS extract run state (ByteSearch.CreateRunState).
        /// </summary>
        public AttributeStream Stream;

        [SpecialName]
        public static Metadata Identity(Metadata source)
        {
            Metadata result = source;
            return result;
        }

        [SpecialName]
        public Metadata CopyFrom(Metadata source)
        {
            ByteSearch.CopyFieldValues(Identity(source), this);
            Metadata result = this;
            return result;
        }
    }
}
