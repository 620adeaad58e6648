/*
 * Wraps directory records from several container and file-system layouts in one ArchiveEntry
 * shape, so listing code can ask any entry for its name, size, kind, visibility, three timestamps
 * and a display label without knowing where it came from. Each entry class is filled by a single
 * Load method from a parsed header struct. That method converts the layout's own time encoding to
 * DateTime and, on success, stores the caller's offset as Index and leaves Parent null for the
 * owning node to set. IArchiveNode is the interface the parent containers expose for listing and
 * extraction. DialogBase supplies layout scaling and bounded number parsing, which
 * TreeSelectDialog uses to let the user pick one node from a tree.
 */
namespace Archives {
	using Microsoft.VisualC;
	using System;
	using System.Collections.Generic;
	using System.Runtime;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using System.Resources;
	using System.IO;
	using System.Drawing;
	using Buffers;
	
	/// <summary>
	/// Contract a container node fulfils for listing and extraction; the Parent field of each entry
	/// class below converts to this type, and GetParent returns it as such.
	/// </summary>
	internal interface IArchiveNode
	{
        /// <summary>
        /// MarshalAs U1 makes the bool cross an interop boundary as a single byte rather than the
        /// default four-byte BOOL.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool CanExtract();
		List<ArchiveEntry> GetChildren();
		IArchiveNode GetEntry(uint index);
		uint GetDataSize();
		string GetPath();
		int ExtractEntries(List<ArchiveEntry> list, Form form, string virtual_path);
		void Refresh();
		int GetChildCount();
		int IndexOf(ArchiveEntry pIbmdosfile);
		int ExtractEntry(FileStream fs, ArchiveEntry pIbmdosfile, BufferPointer sect_buf, uint sect_size, QuestionProgressDialog.ContinueFunc callback, object form);

        /// <summary>
        /// Plain holder that groups a node, the children listed from it and the path they were
        /// listed under; it has no behaviour of its own.
        /// </summary>
        public class ListingState
        {
            public IArchiveNode Owner;
            public System.Collections.Generic.List<ArchiveEntry> Children;
            public string Path;
        }
    }
    
    
    /// <summary>
    /// Entry whose kind and visibility come from bit tests on Attributes, Flags and CompressedSize,
    /// with times stored as Windows file times; its getters read back what LoadFromHeader stored.
    /// </summary>
    internal class FileRecord : ArchiveEntry
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsDirectory()
        {
            // Counts as a directory exactly when bit 0x10000000 of Attributes is set; all other
            // bits are ignored.
            bool result = ((this.Attributes & 268435456U) > 0U ? 1 : 0) != 0;
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsVisible()
        {
            // All three tests must pass: the low 16 bits of Attributes must not equal 6, the low
            // two bits of Flags must not equal 2, and CompressedSize must be at least 15. For
            // example, Attributes 0x00010006 is hidden because its low half is 6, while 0x00010007
            // passes that test.
            bool result = (this.Attributes & 65535U) != 6U && (this.Flags & 3) != 2 && this.CompressedSize >= 15UL;
            return result;
        }
        public override string GetName()
        {
            string result = this.Name;
            return result;
        }
        public override ulong GetSize()
        {
            ulong result = this.Size;
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsFile()
        {
            // Anything that isn't a directory counts as a file, so IsFile and IsDirectory always
            // give opposite answers.
            bool result = ((!this.IsDirectory()) ? 1 : 0) != 0;
            return result;
        }
        public override string GetTypeLabel()
        {
            // Plain files get null, not an empty string, so callers must handle a null label.
            string result = null;
            if (this.IsDirectory())
            {
                result = "<DIR>";
            }
            return result;
        }
        public virtual DateTime GetCreated()
        {
            DateTime result = this.Created;
            return result;
        }
        public override DateTime GetModified()
        {
            DateTime result = this.Modified;
            return result;
        }
        public virtual DateTime GetAccessed()
        {
            DateTime result = this.Accessed;
            return result;
        }
        public virtual string FormatAttributes()
        {
            // Right-aligned in a width of 8 and zero-padded to 8 upper-case hex digits, so 0x20
            // prints as 00000020.
            string result = String.Format("{0,8:X8}", this.Attributes);
            return result;
        }
        public virtual string GetExtraInfo()
        {
            // Unlike TarEntry, CpioEntry, FatEntry and ZipEntry, which show a hex checksum here,
            // this class shows CompressedSize in decimal.
            string result = this.CompressedSize.ToString();
            return result;
        }
        public virtual uint GetArchiveIndex()
        {
            uint result = this.Index;
            return result;
        }
        public override IArchiveNode GetParent()
        {
            // Returns null until the owning node assigns Parent, because LoadFromHeader clears it.
            IArchiveNode result = this.Parent;
            return result;
        }
        public FileRecord()
        {
        }
        /// <summary>
        /// Copies one header struct into the fields and always returns 0; offset is kept as Index
        /// and read back by GetArchiveIndex.
        /// </summary>
        public int LoadFromHeader(ref Descriptor3 st, uint offset)
        {
            this.Attributes = st.Count;
            this.Flags = st.Mode;
            this.Name = st.Owner.ToString();
            this.Size = st.Length;
            // DateTime.FromFileTime reads 100-nanosecond intervals since the Windows file-time
            // epoch and returns local time; it throws ArgumentOutOfRangeException for a negative
            // value or one beyond DateTime's range.
            this.Created = DateTime.FromFileTime((long)((ulong)st.Capacity));
            this.Modified = DateTime.FromFileTime((long)((ulong)st.Cursor));
            this.Accessed = DateTime.FromFileTime((long)((ulong)st.Checksum));
            this.CompressedSize = st.Reserved;
            // Parent is cleared here, so the owning node must set it afterwards for GetParent to
            // return anything.
            this.Parent = null;
            this.Index = offset;
            int result = 0;
            return result;
        }
        public uint Attributes;
        public byte Flags;
        public string Name;
        public ulong Size;
        public DateTime Created;
        public DateTime Modified;
        public DateTime Accessed;
        public ulong CompressedSize;
        public ArchiveFileItem Parent;
        public uint Index;
    }
    
    
    
    
    
    
    
    /// <summary>
    /// Entry whose kind comes from the file-type bits of a POSIX st_mode value and whose times
    /// count seconds since the Unix epoch.
    /// </summary>
    internal class TarEntry : ArchiveEntry
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsDirectory()
        {
            // Mode & 0xF000 isolates the POSIX file-type field, and 0x4000 means directory; mode
            // 0x41ED (drwxr-xr-x) masks to 0x4000 and so is a directory.
            bool result = ((this.Mode & 61440) == 16384 ? 1 : 0) != 0;
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsRegularFile()
        {
            // A type field of 0x8000 means a regular file, for example mode 0x81A4 (rw-r--r--).
            bool result = ((this.Mode & 61440) == 32768 ? 1 : 0) != 0;
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsSymlink()
        {
            // A type field of 0xA000 means a symbolic link.
            bool result = ((this.Mode & 61440) == 40960 ? 1 : 0) != 0;
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsVisible()
        {
            bool result;
            // Hides the '.' and '..' names. An empty Name fails both length tests and falls
            // through to the type test, while a null Name throws NullReferenceException here.
            if (checked(this.Name.Length == 1 && this.Name[0] == '.') || (checked(this.Name.Length == 2 && this.Name[0] == '.' && this.Name[1] == '.')))
            {
                result = false;
            }
            else
            {
                // Any other value in the type field, such as a device, FIFO or socket type, leaves
                // the entry hidden.
                bool flag = this.IsRegularFile();
                bool flag2 = this.IsSymlink();
                result = ((this.IsDirectory() | flag | flag2) ? 1 : 0) != 0;
            }
            return result;
        }
        public override string GetName()
        {
            string result = this.Name;
            return result;
        }
        public override ulong GetSize()
        {
            ulong result = this.Size;
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsFile()
        {
            // Only regular files count, so a symlink is neither a file nor a directory for this
            // class.
            bool result = ((this.IsRegularFile()) ? 1 : 0) != 0;
            return result;
        }
        public override string GetTypeLabel()
        {
            // Symlinks get their own [LINK] label; regular files and all other types get null.
            string result;
            if (this.IsDirectory())
            {
                result = "<DIR>";
            }
            else if (this.IsSymlink())
            {
                result = "[LINK]";
            }
            else
            {
                result = null;
            }
            return result;
        }
        public virtual DateTime GetCreated()
        {
            DateTime result = this.Created;
            return result;
        }
        public override DateTime GetModified()
        {
            DateTime result = this.Modified;
            return result;
        }
        public virtual DateTime GetAccessed()
        {
            DateTime result = this.Accessed;
            return result;
        }
        public virtual string FormatAttributes()
        {
            string result = String.Format("{0,8:X8}", this.Mode);
            return result;
        }
        public virtual string GetExtraInfo()
        {
            // Shows Checksum, which LoadFromTarHeader fills from the header's BlockMask, as 8 hex
            // digits.
            string result = String.Format("{0,8:X8}", this.Checksum);
            return result;
        }
        public override IArchiveNode GetParent()
        {
            IArchiveNode result = this.Parent;
            return result;
        }
        public virtual uint GetArchiveIndex()
        {
            uint result = this.Index;
            return result;
        }
        public TarEntry()
        {
        }
        /// <summary>
        /// Always returns 0. The name is converted with ToText, and Flags takes the header's Inode
        /// value.
        /// </summary>
        public int LoadFromTarHeader(ref Element st, uint offset)
        {
            this.Mode = st.Mode;
            this.Name = st.NameText.ToText();
            this.Size = st.Size;
            // Each time field counts seconds since the Unix epoch; multiplying by 10,000,000 turns
            // seconds into 100-ns ticks, so a ModifyTime of 86400 lands one day after the epoch.
            // The result has Kind Unspecified and is not converted to local time.
            System.DateTime t = new System.DateTime(1970, 1, 1);
            this.Created = t.AddTicks(st.ChangeTime * 10000000L);
            System.DateTime t2 = new System.DateTime(1970, 1, 1);
            this.Modified = t2.AddTicks(st.ModifyTime * 10000000L);
            System.DateTime t3 = new System.DateTime(1970, 1, 1);
            this.Accessed = t3.AddTicks(st.AccessTime * 10000000L);
            this.Flags = st.Inode;
            this.Checksum = st.BlockMask;
            this.Parent = null;
            this.Index = offset;
            int result = 0;
            return result;
        }
        public ushort Mode;
        public string Name;
        public ulong Size;
        public DateTime Created;
        public DateTime Modified;
        public DateTime Accessed;
        public uint Flags;
        public uint Checksum;
        public PackedFileItem Parent;
        public uint Index;
    }
    
    
    
    
    
    
    
    /// <summary>
    /// Uses the same mode-based kind tests and display rules as TarEntry, but is filled from a
    /// different header struct by LoadFromCpioHeader.
    /// </summary>
    internal class CpioEntry : ArchiveEntry
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsDirectory()
        {
            // This is the same POSIX file-type test as TarEntry: Mode & 0xF000 equal to 0x4000
            // means a directory.
            bool result = ((this.Mode & 61440) == 16384 ? 1 : 0) != 0;
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsRegularFile()
        {
            bool result = ((this.Mode & 61440) == 32768 ? 1 : 0) != 0;
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsSymlink()
        {
            bool result = ((this.Mode & 61440) == 40960 ? 1 : 0) != 0;
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsVisible()
        {
            bool result;
            // '.' and '..' are hidden before the type test; every other entry is visible only if
            // it is a directory, a regular file or a symlink.
            if (checked(this.Name.Length == 1 && this.Name[0] == '.') || (checked(this.Name.Length == 2 && this.Name[0] == '.' && this.Name[1] == '.')))
            {
                result = false;
            }
            else
            {
                bool flag = this.IsRegularFile();
                bool flag2 = this.IsSymlink();
                result = ((this.IsDirectory() | flag | flag2) ? 1 : 0) != 0;
            }
            return result;
        }
        public override string GetName()
        {
            string result = this.Name;
            return result;
        }
        public override ulong GetSize()
        {
            ulong result = this.Size;
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsFile()
        {
            bool result = ((this.IsRegularFile()) ? 1 : 0) != 0;
            return result;
        }
        public override string GetTypeLabel()
        {
            string result;
            if (this.IsDirectory())
            {
                result = "<DIR>";
            }
            else if (this.IsSymlink())
            {
                result = "[LINK]";
            }
            else
            {
                result = null;
            }
            return result;
        }
        public virtual DateTime GetCreated()
        {
            DateTime result = this.Created;
            return result;
        }
        public override DateTime GetModified()
        {
            DateTime result = this.Modified;
            return result;
        }
        public virtual DateTime GetAccessed()
        {
            DateTime result = this.Accessed;
            return result;
        }
        public virtual string FormatAttributes()
        {
            string result = String.Format("{0,8:X8}", this.Mode);
            return result;
        }
        public virtual string GetExtraInfo()
        {
            // Checksum comes from the header's Limit field in LoadFromCpioHeader.
            string result = String.Format("{0,8:X8}", this.Checksum);
            return result;
        }
        public override IArchiveNode GetParent()
        {
            IArchiveNode result = this.Parent;
            return result;
        }
        public virtual uint GetArchiveIndex()
        {
            uint result = this.Index;
            return result;
        }
        public CpioEntry()
        {
        }
        /// <summary>
        /// Always returns 0. Mode comes from the header's Tag, and CompressedSize takes the
        /// header's Position.
        /// </summary>
        public int LoadFromCpioHeader(ref ChunkSlot st, uint offset)
        {
            this.Mode = st.Tag;
            this.Name = st.Header.ToText();
            this.Size = st.Total;
            // Low, Mid and Mode are read as seconds since the Unix epoch and become Created,
            // Modified and Accessed as 100-ns ticks, with no local-time conversion.
            System.DateTime t = new System.DateTime(1970, 1, 1);
            this.Created = t.AddTicks(st.Low * 10000000L);
            System.DateTime t2 = new System.DateTime(1970, 1, 1);
            this.Modified = t2.AddTicks(st.Mid * 10000000L);
            System.DateTime t3 = new System.DateTime(1970, 1, 1);
            this.Accessed = t3.AddTicks(st.Mode * 10000000L);
            this.CompressedSize = st.Position;
            this.Checksum = st.Limit;
            this.Parent = null;
            this.Index = offset;
            int result = 0;
            return result;
        }
        public ushort Mode;
        public string Name;
        public ulong Size;
        public DateTime Created;
        public DateTime Modified;
        public DateTime Accessed;
        public ulong CompressedSize;
        public uint Checksum;
        public BlockFileItem Parent;
        public uint Index;
    }
    
    
    
    
    
    
    
    /// <summary>
    /// Entry for a FAT directory record: attribute bit 0x10 decides directory versus file, and
    /// dates use the packed DOS format, range-checked before conversion.
    /// </summary>
    internal class FatEntry : ArchiveEntry
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsDirectory()
        {
            // Attribute bit 0x10 is the FAT directory flag, so 0x30 (directory plus archive) is a
            // directory and 0x20 is not.
            bool result = ((this.Attributes & 16) > 0 ? 1 : 0) != 0;
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsRegularFile()
        {
            // This is the exact complement of IsDirectory, so every FatEntry is either a directory
            // or a regular file.
            bool result = ((this.Attributes & 16) <= 0 ? 1 : 0) != 0;
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsSymlink()
        {
            // FAT has no symbolic links, so this returns false.
            bool result = false;
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsVisible()
        {
            bool result;
            // Only '.' and '..' are hidden, because IsRegularFile is the complement of IsDirectory
            // and every other name passes the test below.
            if (checked(this.Name.Length == 1 && this.Name[0] == '.') || (checked(this.Name.Length == 2 && this.Name[0] == '.' && this.Name[1] == '.')))
            {
                result = false;
            }
            else
            {
                bool flag = this.IsRegularFile();
                bool flag2 = this.IsSymlink();
                result = ((this.IsDirectory() | flag | flag2) ? 1 : 0) != 0;
            }
            return result;
        }
        public override string GetName()
        {
            string result = this.Name;
            return result;
        }
        public override ulong GetSize()
        {
            ulong result = this.Size;
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsFile()
        {
            bool result = ((this.IsRegularFile()) ? 1 : 0) != 0;
            return result;
        }
        public override string GetTypeLabel()
        {
            string result;
            if (this.IsDirectory())
            {
                result = "<DIR>";
            }
            else if (this.IsSymlink())
            {
                result = "[LINK]";
            }
            else
            {
                result = null;
            }
            return result;
        }
        public virtual DateTime GetCreated()
        {
            DateTime result = this.Created;
            return result;
        }
        public override DateTime GetModified()
        {
            DateTime result = this.Modified;
            return result;
        }
        public virtual DateTime GetAccessed()
        {
            DateTime result = this.Accessed;
            return result;
        }
        public virtual string FormatAttributes()
        {
            string result = String.Format("{0,8:X8}", this.Attributes);
            return result;
        }
        public virtual string GetExtraInfo()
        {
            // LoadFromCacheBlock doesn't set Checksum, so a freshly created entry loaded only that
            // way prints 00000000.
            string result = String.Format("{0,8:X8}", this.Checksum);
            return result;
        }
        public override IArchiveNode GetParent()
        {
            IArchiveNode result = this.Parent;
            return result;
        }
        public virtual uint GetArchiveIndex()
        {
            uint result = this.Index;
            return result;
        }
        public FatEntry()
        {
        }
        /// <summary>
        /// Copies one directory entry read by EnumerateClusters. Kind 1 marks a long name in
        /// UTF-16LE, Kind 0 a short 8.3 name in Shift-JIS (whatever LANG is). Always returns 0.
        /// </summary>
        public int LoadFromCacheBlock(ref CacheBlock st, uint offset)
        {
            if (st.Kind == 1)
            {
                this.Name = st.Owner.ToText(3U);
            }
            else
            {
                // A first byte of 0x05 stands for a name that really starts with 0xE5.
                if (st.Owner.ByteLength > 0U && st.Payload[0] == 5)
                {
                    // Runs only when the name has at least one byte, so an empty name is never
                    // indexed. The change is made in st.Payload itself, and because st comes by
                    // ref, the caller's struct keeps it.
                    st.Payload[0] = 229;
                }
                // Decoded after the byte swap, so the resulting text carries the corrected first
                // byte.
                this.Name = st.Owner.ToText(0U);
            }
            // Flags here is the record's raw attribute byte, so its bit 0x10 is what IsDirectory
            // tests.
            this.Attributes = st.Flags;
            this.Size = st.Serial;
            // Only the creation time carries a 10-ms count; modification passes 0 as its third
            // argument.
            this.Created = FatEntry.FromDosDateTime(st.Index, st.Count, st.Mode);
            this.Modified = FatEntry.FromDosDateTime(st.Tag, st.Length, 0);
            // Last access is given a zero time and a zero count, since only its date is taken from
            // the record.
            this.Accessed = FatEntry.FromDosDateTime(st.Limit, 0, 0);
            // The first cluster becomes the child's ItemId in VolumeNode.GetEntry.
            this.Flags = st.Timestamp;
            this.Parent = null;
            this.Index = offset;
            int result = 0;
            return result;
        }
        /// <summary>
        /// Date and time as stored in a FAT entry; tenths is the 10 ms creation count (0..199).
        /// A date that is zero or out of range gives DateTime.MinValue instead of throwing.
        /// </summary>
        public static DateTime FromDosDateTime(ushort date, ushort time, byte tenths)
        {
            // The year field counts from 1980, so a stored value of 10 gives 1990.
            int year = (int)App.Bytes.ByteSearch.ExtractDosYear(date) + 1980;
            int month = (int)App.Bytes.ByteSearch.ExtractDosMonth(date);
            int day = (int)App.Bytes.ByteSearch.ExtractDosDay(date);
            int hour = (int)App.Bytes.ByteSearch.ExtractDosHour(time);
            int minute = (int)App.Bytes.ByteSearch.ExtractDosMinute(time);
            // Seconds are stored halved, so the field is doubled, and tenths / 100 adds a whole
            // second: a seconds field of 29 with tenths 150 gives second 59, and 500 ms below.
            int second = (int)App.Bytes.ByteSearch.ExtractDosSecond(time) * 2 + (int)(tenths / 100);
            // The month is tested first so that DateTime.DaysInMonth, which throws for a month
            // outside 1..12, only ever sees a valid month. The second > 59 test catches a seconds
            // field of 30 or more, which doubles to 60 or above, and a tenths value of 200 or more
            // added to second 58.
            if (month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month) || hour > 23 || minute > 59 || second > 59)
            {
                return DateTime.MinValue;
            }
            // tenths % 100 leaves the count of 10-ms units within the second, so tenths 150 leaves
            // 50 units, which is 500 ms.
            return new DateTime(year, month, day, hour, minute, second, (int)(tenths % 100) * 10);
        }
        public byte Attributes;
        public string Name;
        public uint Size;
        public DateTime Created;
        public DateTime Modified;
        public DateTime Accessed;
        public uint Flags;
        public uint Checksum;
        public VolumeNode Parent;
        public uint Index;
    }
    
    
    
    
    
    
    
    /// <summary>
    /// Entry that decides directory versus file by attribute bit 0x10 and reads DOS dates and times
    /// packed into one 32-bit value.
    /// </summary>
    internal class ZipEntry : ArchiveEntry
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsDirectory()
        {
            bool result = ((this.Attributes & 16U) > 0U ? 1 : 0) != 0;
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsRegularFile()
        {
            bool result = ((this.Attributes & 16U) <= 0U ? 1 : 0) != 0;
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsSymlink()
        {
            bool result = false;
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsVisible()
        {
            bool result;
            // Same visibility rule as FatEntry: only '.' and '..' are hidden.
            if (checked(this.Name.Length == 1 && this.Name[0] == '.') || (checked(this.Name.Length == 2 && this.Name[0] == '.' && this.Name[1] == '.')))
            {
                result = false;
            }
            else
            {
                bool flag = this.IsRegularFile();
                bool flag2 = this.IsSymlink();
                result = ((this.IsDirectory() | flag | flag2) ? 1 : 0) != 0;
            }
            return result;
        }
        public override string GetName()
        {
            string result = this.Name;
            return result;
        }
        public override ulong GetSize()
        {
            ulong result = this.Size;
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsFile()
        {
            bool result = ((this.IsRegularFile()) ? 1 : 0) != 0;
            return result;
        }
        public override string GetTypeLabel()
        {
            string result;
            if (this.IsDirectory())
            {
                result = "<DIR>";
            }
            else if (this.IsSymlink())
            {
                result = "[LINK]";
            }
            else
            {
                result = null;
            }
            return result;
        }
        public virtual DateTime GetCreated()
        {
            DateTime result = this.Created;
            return result;
        }
        public override DateTime GetModified()
        {
            DateTime result = this.Modified;
            return result;
        }
        public virtual DateTime GetAccessed()
        {
            DateTime result = this.Accessed;
            return result;
        }
        public virtual string FormatAttributes()
        {
            string result = String.Format("{0,8:X8}", this.Attributes);
            return result;
        }
        public virtual string GetExtraInfo()
        {
            // LoadFromZipHeader stores 0 in Checksum, so after loading this prints 00000000.
            string result = String.Format("{0,8:X8}", this.Checksum);
            return result;
        }
        public override IArchiveNode GetParent()
        {
            IArchiveNode result = this.Parent;
            return result;
        }
        public virtual uint GetArchiveIndex()
        {
            uint result = this.Index;
            return result;
        }
        public ZipEntry()
        {
        }
        /// <summary>
        /// Always returns 0. Size comes from the header's Stamp and Method from its Kind.
        /// </summary>
        public int LoadFromZipHeader(ref Slot2 st, uint offset)
        {
            this.Attributes = st.Limit;
            this.Name = st.Header.ToString();
            // Created passes the header's Flags as the msec argument; Modified and Accessed pass
            // 0.
            this.Created = ZipEntry.FromDosDateTime(st.Base, st.Flags);
            this.Modified = ZipEntry.FromDosDateTime(st.Mark, 0);
            this.Accessed = ZipEntry.FromDosDateTime(st.Checksum, 0);
            this.Flags = st.Count;
            this.Method = st.Kind;
            this.Size = st.Stamp;
            this.Checksum = 0U;
            this.Parent = null;
            this.Index = offset;
            int result = 0;
            return result;
        }
        public static DateTime FromDosDateTime(uint dos_datetime, byte msec)
        {
            // The low 16 bits hold the DOS time and the high 16 bits the DOS date, so 0x00210000
            // splits into date 0x0021 and time 0.
            ushort time = (ushort)(dos_datetime & 65535U);
            ushort date = (ushort)(dos_datetime >> 16);
            // Unlike FatEntry.FromDosDateTime, there is no range check here: a field outside
            // DateTime's range, such as month 0, makes the constructor throw
            // ArgumentOutOfRangeException. msec is split the same way as FAT tenths, into whole
            // seconds and 10-ms units.
            return new DateTime((int)(App.Bytes.ByteSearch.ExtractDosYear(date) + 1980), (int)App.Bytes.ByteSearch.ExtractDosMonth(date), (int)App.Bytes.ByteSearch.ExtractDosDay(date), (int)App.Bytes.ByteSearch.ExtractDosHour(time), (int)App.Bytes.ByteSearch.ExtractDosMinute(time), App.Bytes.ByteSearch.ExtractDosSecond(time) * 2 + (int)(msec / 100), (int)(msec % 100) * 10);
        }
        public uint Attributes;
        public string Name;
        public DateTime Created;
        public DateTime Modified;
        public DateTime Accessed;
        public uint Flags;
        public byte Method;
        public ulong Size;
        public uint Checksum;
        public ExtendedVolumeNode Parent;
        public uint Index;
    }
    
    
    
    
    
    
    
    /// <summary>
    /// Entry whose name is copied out through a 512-byte buffer and whose times count seconds since
    /// the HFS epoch, converted to local time.
    /// </summary>
    internal class HfsEntry : ArchiveEntry
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsDirectory()
        {
            // LoadFromSector sets IsDir from the record, and any nonzero Kind means directory.
            bool result = this.IsDir;
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsVisible()
        {
            // Only an empty name hides an entry; '.' and '..' get no special treatment in this
            // class.
            bool result = ((this.Name.Length > 0) ? 1 : 0) != 0;
            return result;
        }
        public override string GetName()
        {
            string result = this.Name;
            return result;
        }
        public override ulong GetSize()
        {
            ulong result = this.Size;
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsFile()
        {
            bool result = ((!this.IsDirectory()) ? 1 : 0) != 0;
            return result;
        }
        public override string GetTypeLabel()
        {
            string result = null;
            if (this.IsDirectory())
            {
                result = "<DIR>";
            }
            return result;
        }
        public virtual DateTime GetCreated()
        {
            DateTime result = this.Created;
            return result;
        }
        public override DateTime GetModified()
        {
            DateTime result = this.Modified;
            return result;
        }
        public virtual DateTime GetAccessed()
        {
            DateTime result = this.Accessed;
            return result;
        }
        public virtual string FormatAttributes()
        {
            // HFS entries show no attribute text, so this returns an empty string rather than
            // null.
            string result = "";
            return result;
        }
        public virtual string GetExtraInfo()
        {
            // Shows Crc in decimal, unlike the 8-digit hex checksums of TarEntry, CpioEntry,
            // FatEntry and ZipEntry.
            string result = this.Crc.ToString();
            return result;
        }
        public virtual uint GetArchiveIndex()
        {
            uint result = this.Index;
            return result;
        }
        public override IArchiveNode GetParent()
        {
            IArchiveNode result = this.Parent;
            return result;
        }
        public HfsEntry()
        {
        }
        /// <summary>
        /// Returns 0 on success or -213 when the name can't be copied. IsDir is set before that
        /// check, so a failed load still changes it while leaving every other field as it was.
        /// </summary>
        public int LoadFromSector(ref Page2 st, uint offset)
        {
            this.IsDir = st.Kind != 0;
            BufferPointer sector = new BufferPointer(512U);
            StringBuffer c_buf = default(StringBuffer);
            // InitBuffer binds c_buf to a new 512-byte buffer at offset 0 with size 512; CopyName
            // then works on c_buf, and GetBufferSlice reads the name back out of it.
            App.Bytes.ByteSearch.InitBuffer(ref c_buf, sector, 0U, 512U);
            int result;
            // 4294967295U is uint.MaxValue, and this code treats that result from CopyName as
            // failure.
            if (App.Bytes.ByteSearch.CopyName(ref st.Address, 0, ref c_buf, 1) == 4294967295U)
            {
                result = -213;
            }
            else
            {
                NativeString name = default(NativeString);
                App.Bytes.ByteSearch.GetBufferSlice(ref c_buf, ref name);
                this.Name = name.ToString();
                this.Size = st.Key;
                // Hash, Count and Capacity are read as HFS times for Created, Modified and
                // Accessed.
                this.Created = HfsEntry.FromHfsTime(st.Hash);
                this.Modified = HfsEntry.FromHfsTime(st.Count);
                this.Accessed = HfsEntry.FromHfsTime(st.Capacity);
                this.Crc = st.Reserved;
                this.Parent = null;
                this.Index = offset;
                result = 0;
            }
            return result;
        }
        /// <summary>
        /// 2082844800 is the number of seconds between the HFS and Unix epochs, so subtracting it
        /// rebases the value, and anything at or below it clamps to the Unix epoch itself. The
        /// subtraction runs only when tm is larger, so checked can't trip. ToLocalTime treats the
        /// Unspecified result as UTC: tm = 2082844800 + 3600 gives one hour past the Unix epoch in
        /// UTC, then shifted to local time.
        /// </summary>
        public static DateTime FromHfsTime(uint tm)
        {
            checked
            {
                if (tm > 2082844800U)
                {
                    tm -= 2082844800U;
                }
                else
                {
                    tm = 0U;
                }
                return new DateTime(1970, 1, 1).AddTicks((long)((ulong)tm * 10000000UL)).ToLocalTime();
            }
        }
        public bool IsDir;
        public string Name;
        public ulong Size;
        public DateTime Created;
        public DateTime Modified;
        public DateTime Accessed;
        public uint Crc;
        public PartitionNode Parent;
        public uint Index;
    }
    
    
    
    /// <summary>
    /// Base form that gives dialogs layout in column and line units, converted to pixels by
    /// ControlFactory, and a helper for reading bounded whole numbers from text boxes.
    /// </summary>
    internal class DialogBase : Form
    {
        protected static int ScaleX(int clms)
        {
            int result = ControlFactory.ToPixelX(clms);
            return result;
        }
        protected static int ScaleY(int lines)
        {
            int result = ControlFactory.ToPixelY(lines);
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        protected static bool TryParseRange(TextBox text_box, ref uint v, uint min, uint max)
        {
            bool result = true;
            checked
            {
                try
                {
                    // uint.Parse throws for empty text, non-digits, negative numbers or values
                    // above uint.MaxValue; the catch turns each of these into false.
                    v = uint.Parse(text_box.Text);
                }
                catch (Exception)
                {
                    result = false;
                }
                // Both bounds are inclusive: with min 1 and max 16, 16 passes and 17 fails.
                if (result && ((ulong)v < (ulong)min || (ulong)v > (ulong)max))
                {
                    result = false;
                }
                if (!result)
                {
                    text_box.Focus();
                    text_box.SelectAll();
                }
                return result;
            }
        }
    }
    
    
    /// <summary>
    /// Modal picker that shows a tree and hands back the NativeString stored in the Tag of the node
    /// selected when OK is pressed.
    /// </summary>
    internal class TreeSelectDialog : DialogBase
    {
        public TreeSelectDialog()
        {
            // flag becomes true only after every control is built. If any step throws, the finally
            // block disposes the half-built form and the exception still propagates.
            bool flag = false;
            checked
            {
                try
                {
                    Text = ResourceLookup.GetText("VbsfdOkTitle");
                    // Sizes are in ScaleX/ScaleY units, so the form is 31 by 25 units and the tree
                    // 28 by 18 units placed at (1,1).
                    Size = new Size(ScaleX(31), ScaleY(25));
                    FormBorderStyle = FormBorderStyle.Sizable;
                    StartPosition = FormStartPosition.CenterParent;
                    Tree = new TreeView();
                    Tree.Location = new Point(ScaleX(1), ScaleY(1));
                    Tree.Size = new Size(ScaleX(28), ScaleY(18));
                    Tree.TabIndex = 0;
                    // Anchored on all four sides, the tree grows and shrinks with the sizable
                    // form, while the buttons stay pinned to the bottom-right corner.
                    Tree.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    Button b_ok = ControlFactory.CreateButton(14, 20, 7, 2, "VbsfdOkButton", 1);
                    b_ok.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
                    b_ok.Click += new EventHandler(OkButton_Click);
                    Button b_cancel = ControlFactory.CreateButton(22, 20, 7, 2, "VbsfdCancelButton", 2);
                    b_cancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
                    b_cancel.Click += new EventHandler(CancelButton_Click);
                    base.Controls.Add(Tree);
                    base.Controls.Add(b_ok);
                    base.Controls.Add(b_cancel);
                    // Through these properties, Enter triggers OK and Esc triggers Cancel.
                    AcceptButton = b_ok;
                    CancelButton = b_cancel;
                    flag = true;
                }
                finally
                {
                    if (!flag)
                    {
                        base.Dispose(true);
                    }
                }
            }
        }
        /// <summary>
        /// With no node selected nothing happens and the dialog stays open. Otherwise the node's
        /// Tag must hold a NativeString, or the cast throws InvalidCastException. Setting
        /// DialogResult closes a dialog shown with ShowDialog.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            checked
            {
                TreeNode n = Tree.SelectedNode;
                if (n != null)
                {
                    Selection = (NativeString)n.Tag;
                    DialogResult = DialogResult.OK;
                }
            }
        }
        private void CancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
        /// <summary>
        /// Set only when OK is pressed with a node selected, so read it only after ShowDialog
        /// returns OK.
        /// </summary>
        public NativeString Selection;
        /// <summary>
        /// The constructor adds no nodes, so whoever fills the tree must give each selectable node
        /// a NativeString in Tag for OkButton_Click to read.
        /// </summary>
        public TreeView Tree;
    }
}
