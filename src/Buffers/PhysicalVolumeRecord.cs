using System;
using System.Runtime.InteropServices;

namespace Buffers
{
    /// <summary>
    /// One physical volume of an LVM2 volume group, as read from the metadata text: its section
    /// name (e.g. pv0), id, device, status, then dev_size, pe_start and pe_count.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct PhysicalVolumeRecord
    {
        public NativeString Name;
        public NativeString Id;
        public NativeString Device;
        public NativeString Status;
        public uint DeviceSize;
        public uint ExtentStart;
        public uint ExtentCount;
    }
}
