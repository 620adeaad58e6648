using System.Runtime.CompilerServices;

namespace Buffers
{
    internal partial class Scanner
    {
        [SpecialName]
        public static Scanner Self(Scanner source)
        {
            Scanner result = source;
            return result;
        }
    }
}
