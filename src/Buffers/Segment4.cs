using System.Runtime.CompilerServices;

namespace Buffers
{
    /// <summary>
    /// One extent of a Parallels bundle: sectors Start to End (exclusive), block size Length in
    /// sectors, and Count image layers in Items, topmost first.
    /// </summary>
    partial class Segment4
    {
        [SpecialName]
        public static Segment4 Identity(Segment4 source)
        {
            Segment4 result = source;
            return result;
        }

        [SpecialName]
        public static Segment4 FromItem(Segment4 item)
        {
            Segment4 result = item;
            return result;
        }
    }
}
