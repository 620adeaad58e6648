using System;
using System.Diagnostics;
using System.IO;
using App.Bytes;
using Buffers;
using Xunit;

namespace Tests
{
	/// <summary>
	/// VMDK images made by qemu-img from a raw disk holding an MBR and a FAT16 partition with files:
	/// each opens through the format search (as Disk → Open does), shows the FAT partition, and
	/// reads back the raw disk's bytes.
	/// </summary>
	public class VmdkTests : IDisposable
	{
		internal readonly string dir;
		internal readonly string raw;

		public VmdkTests()
		{
			dir = Path.Combine(Path.GetTempPath(), "vmdk-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			raw = MakeRawDisk(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// 16 MiB disk: MBR with one FAT16 partition (type 6) from sector 2048, holding a text file
		/// and 300000 random bytes.
		/// </summary>
		internal static string MakeRawDisk(string dir)
		{
			string part = Path.Combine(dir, "part.img");
			using (FileStream f = File.Create(part))
				f.SetLength(14L << 20);
			Run("mkfs.fat", "-F 16 \"" + part + "\"");
			byte[] big = new byte[300000];
			new Random(11).NextBytes(big);
			File.WriteAllBytes(Path.Combine(dir, "big.bin"), big);
			File.WriteAllText(Path.Combine(dir, "small.txt"), "hello\n");
			Run("mcopy", "-i \"" + part + "\" \"" + Path.Combine(dir, "big.bin") + "\" \"" + Path.Combine(dir, "small.txt") + "\" ::");
			byte[] disk = new byte[16 << 20];
			byte[] fat = File.ReadAllBytes(part);
			Array.Copy(fat, 0, disk, 2048 * 512, fat.Length);
			disk[446 + 4] = 6;
			BitConverter.GetBytes(2048u).CopyTo(disk, 446 + 8);
			BitConverter.GetBytes((uint)(fat.Length / 512)).CopyTo(disk, 446 + 12);
			disk[510] = 0x55;
			disk[511] = 0xAA;
			string raw = Path.Combine(dir, "raw.img");
			File.WriteAllBytes(raw, disk);
			return raw;
		}

		internal static void Run(string tool, string arguments)
		{
			ProcessStartInfo info = new ProcessStartInfo(File.Exists("/usr/sbin/" + tool) ? "/usr/sbin/" + tool : tool, arguments);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			using (Process p = Process.Start(info))
			{
				p.StandardOutput.ReadToEnd();
				string error = p.StandardError.ReadToEnd();
				p.WaitForExit();
				Assert.True(p.ExitCode == 0, tool + " failed: " + error);
			}
		}

		internal static Tag Open(string file, out int status)
		{
			Tag tag = ByteSearch.CreateDriver();
			ByteSearch.ResetDriver(tag);
			NativeString path = new NativeString(file, NativeString.EncodingKind);
			status = ByteSearch.ExecuteDefault(tag, path.Bytes, 1);
			return tag;
		}

		/// <summary>
		/// Opens file, checks the partition scan finds a FAT partition (whole disk when mbr is 1)
		/// and returns the first length bytes of the disk.
		/// </summary>
		internal static byte[] ReadDisk(string file, uint kind, byte mbr, long length)
		{
			int status;
			Tag tag = Open(file, out status);
			Assert.Equal(0, status);
			Assert.Equal(kind, tag.Kind);
			try
			{
				DiskGeometry2 geometry = default(DiskGeometry2);
				ByteSearch.QueryGeometry(tag, ref geometry);
				Assert.True((long)geometry.TotalSectors * geometry.SectorSize >= length);
				Cursor partitions = ByteSearch.CreatePending();
				ByteSearch.ResetPending(partitions);
				Assert.Equal(0, mbr != 0 ? ByteSearch.AcquireCell(partitions, tag) : ByteSearch.AcquireHandle(partitions, tag));
				Assert.Equal(1u, partitions.Count);
				Assert.Equal(2u, (uint)partitions.Blocks[0].Checksum);
				ByteSearch.ClosePending(partitions);
				byte[] data = new byte[length];
				BufferPointer buffer = new BufferPointer(1u << 20);
				for (long position = 0; position < length; position += 1 << 20)
				{
					uint count = (uint)Math.Min(1L << 20, length - position);
					Assert.Equal(0, ByteSearch.ReadFromDriver(tag, position, count, buffer));
					for (int i = 0; i < count; i++)
						data[position + i] = buffer[i];
				}
				return data;
			}
			finally
			{
				ByteSearch.CloseDriver(tag);
			}
		}

		[Theory]
		[InlineData("monolithicSparse")]
		[InlineData("monolithicFlat")]
		[InlineData("twoGbMaxExtentSparse")]
		[InlineData("streamOptimized")]
		public void OpensEachSubformat(string subformat)
		{
			string image = Path.Combine(dir, subformat + ".vmdk");
			Run("qemu-img", "convert -O vmdk -o subformat=" + subformat + " \"" + raw + "\" \"" + image + "\"");
			byte[] expected = File.ReadAllBytes(raw);
			Assert.Equal(expected, ReadDisk(image, 0u, 0, expected.Length));
		}

		[Fact]
		public void ReadsThroughParent()
		{
			string parent = Path.Combine(dir, "parent.vmdk");
			string child = Path.Combine(dir, "child.vmdk");
			Run("qemu-img", "convert -O vmdk \"" + raw + "\" \"" + parent + "\"");
			Run("qemu-img", "create -f vmdk -b parent.vmdk -F vmdk \"" + child + "\"");
			Run("qemu-io", "-f vmdk -c \"write -P 0x5a 8388608 65536\" \"" + child + "\"");
			byte[] expected = File.ReadAllBytes(raw);
			for (int i = 0; i < 65536; i++)
				expected[8388608 + i] = 0x5a;
			Assert.Equal(expected, ReadDisk(child, 0u, 0, expected.Length));
		}

		[Fact]
		public void MissingExtentIsAnErrorNotACrash()
		{
			string image = Path.Combine(dir, "flat.vmdk");
			Run("qemu-img", "convert -O vmdk -o subformat=monolithicFlat \"" + raw + "\" \"" + image + "\"");
			File.Delete(Path.Combine(dir, "flat-flat.vmdk"));
			int status;
			Open(image, out status);
			Assert.Equal(-201, status);
		}
	}
}
