using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Archives;
using Xunit;
using static Tests.Support;

namespace Tests
{
	/// <summary>
	/// A disk whose MBR has one LVM partition (type 0x8E) holding an LVM2 physical volume with a
	/// linear logical volume of 256 extents from extent 2, which carries a FAT volume made by
	/// mkfs.fat and mtools. The test writes the label and metadata itself (no device-mapper is at
	/// hand) and wraps the disk in a VDI so that it opens without the geometry dialog; the main
	/// window shows the logical volume's file system as a root, lists it and extracts its file.
	/// </summary>
	public class LvmTests : IDisposable
	{
		const int Partition = 64;   // sectors before the partition
		const int DataStart = 64;   // pe_start: sectors from the partition to the first extent
		const int Extent = 8;       // sectors per extent
		const int Extents = 258;
		readonly string dir;
		readonly string image;
		readonly string file;

		public LvmTests()
		{
			dir = NewFolder("lvm-test");
			file = Path.Combine(dir, "hello.txt");
			File.WriteAllText(file, "hello from LVM\n");
			File.SetLastWriteTime(file, new DateTime(2004, 5, 6, 7, 8, 10));
			string fat = Path.Combine(dir, "fat.img");
			Run("mkfs.fat", "-C \"" + fat + "\" 1024");
			Run("mcopy", "-m -i \"" + fat + "\" \"" + file + "\" ::");

			int length = DataStart + Extents * Extent;
			byte[] disk = new byte[(Partition + length) * 512];
			WritePartition(disk, 0x8E, Partition, (uint)length);
			WritePhysicalVolume(disk, Partition * 512, length);
			byte[] volume = File.ReadAllBytes(fat);
			Array.Copy(volume, 0, disk, (Partition + DataStart + 2 * Extent) * 512, volume.Length);
			string raw = Path.Combine(dir, "raw.img");
			File.WriteAllBytes(raw, disk);
			image = Path.Combine(dir, "lvm.vdi");
			Run("qemu-img", "convert -O vdi \"" + raw + "\" \"" + image + "\"");
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// LVM2's CRC-32: the reflected polynomial from a nonstandard start and no final inversion.
		/// </summary>
		static uint Crc(byte[] data, int offset, int count)
		{
			uint crc = 0xF597A6CF;
			for (int i = offset; i < offset + count; i++)
			{
				crc ^= data[i];
				for (int bit = 0; bit < 8; bit++)
					crc = (crc >> 1) ^ ((crc & 1) != 0 ? 0xEDB88320 : 0);
			}
			return crc;
		}

		static void Put(byte[] data, int offset, ulong value)
		{
			BitConverter.GetBytes(value).CopyTo(data, offset);
		}

		/// <summary>
		/// The label in the partition's sector 1, the metadata area header at byte 4096 and the
		/// metadata text 512 bytes after it.
		/// </summary>
		static void WritePhysicalVolume(byte[] disk, int start, int length)
		{
			const string pv = "AbCdEf0123456789AbCdEf0123456789";
			const int area = 4096;
			string text = "vg0 {\nid = \"ZZZZZZ-yyyy-xxxx-wwww-vvvv-uuuu-TTTTTT\"\nseqno = 1\n"
				+ "status = [\"RESIZEABLE\", \"READ\", \"WRITE\"]\nflags = []\nextent_size = " + Extent + "\nmax_lv = 0\nmax_pv = 0\n\n"
				+ "physical_volumes {\n\npv0 {\nid = \"AbCdEf-0123-4567-89Ab-CdEf-0123-456789\"\ndevice = \"/dev/sda1\"\n\n"
				+ "status = [\"ALLOCATABLE\"]\nflags = []\ndev_size = " + length + "\npe_start = " + DataStart + "\npe_count = " + Extents + "\n}\n}\n\n"
				+ "logical_volumes {\n\nlv0 {\nid = \"LLLLLL-vvvv-vvvv-vvvv-vvvv-vvvv-vvvv00\"\nstatus = [\"READ\", \"WRITE\", \"VISIBLE\"]\nflags = []\nsegment_count = 1\n\n"
				+ "segment1 {\nstart_extent = 0\nextent_count = " + (Extents - 2) + "\n\ntype = \"striped\"\nstripe_count = 1\n\nstripes = [\n\"pv0\", 2\n]\n}\n}\n}\n}\n"
				+ "contents = \"Text Format Volume Group\"\nversion = 1\n\ndescription = \"\"\n\ncreation_host = \"host\"\ncreation_time = 1700000000\n\0";
			byte[] metadata = Encoding.ASCII.GetBytes(text);

			int label = start + 512;
			Encoding.ASCII.GetBytes("LABELONE").CopyTo(disk, label);
			Put(disk, label + 8, 1);
			Put(disk, label + 20, 32);
			Encoding.ASCII.GetBytes("LVM2 001" + pv).CopyTo(disk, label + 24);
			Put(disk, label + 64, (ulong)length * 512);
			Put(disk, label + 72, DataStart * 512);
			Put(disk, label + 104, area);
			Put(disk, label + 112, DataStart * 512 - area);
			BitConverter.GetBytes(Crc(disk, label + 20, 492)).CopyTo(disk, label + 16);

			int header = start + area;
			Encoding.ASCII.GetBytes(" LVM2 x[5A%r0N*>").CopyTo(disk, header + 4);
			Put(disk, header + 20, 1);
			Put(disk, header + 24, area);
			Put(disk, header + 32, DataStart * 512 - area);
			Put(disk, header + 40, 512);
			Put(disk, header + 48, (ulong)metadata.Length);
			BitConverter.GetBytes(Crc(metadata, 0, metadata.Length)).CopyTo(disk, header + 56);
			metadata.CopyTo(disk, header + 512);
			BitConverter.GetBytes(Crc(disk, header + 4, 508)).CopyTo(disk, header);
		}

		[Fact]
		public void ShowsLogicalVolumeAndExtracts()
		{
			using (MainForm form = Open(image))
			{
				TreeView tree = Tree(form);
				TreeNode root = (TreeNode)Assert.Single(tree.Nodes);
				Assert.Equal("FAT(" + (Partition + DataStart + 2 * Extent) + "[" + (Extents - 2) * Extent + "])", root.Text);

				List<string[]> rows = Select(form, root);
				Assert.Equal(new[] { new[] { "hello.txt", Size(15), new DateTime(2004, 5, 6, 7, 8, 10).ToString() } }, rows.ToArray());

				IArchiveNode volume = NodeOf(root);
				string target = Path.Combine(dir, "out");
				Directory.CreateDirectory(target);
				List<string> questions = new List<string>();
				Assert.Equal(0, Extract(volume, volume.GetChildren(), target, QuestionProgressDialog.QuestionAnswer.Yes, questions));
				Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(target, "hello.txt")));
			}
		}
	}
}
