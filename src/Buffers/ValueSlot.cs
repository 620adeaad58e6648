using System;
using System.Runtime.InteropServices;

namespace Buffers
{
    /// <summary>
    /// One pair of an LVM2 stripes list: the physical volume name and the starting extent on it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ValueSlot
    {
        public NativeString Text;
        public uint Number;
    }
}
