using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using App.Bytes;
using Archives;
using Buffers;
using Xunit;
using static Tests.Support;

namespace Tests
{
	/// <summary>
	/// VirtualBox VDI (made by qemu-img, plus a differencing child the test writes itself, since no
	/// tool here makes one), the Parallels .hdd made by qemu-img, and a Parallels bundle
	/// (DiskDescriptor.xml) with two snapshots written by the test. Each reads back the bytes of the
	/// raw disk it was made from; a VirtualBox settings file opens a chosen child through the main
	/// window.
	/// </summary>
	public class ImageLayerTests : IDisposable
	{
		readonly string dir;
		readonly string raw;

		public ImageLayerTests()
		{
			dir = NewFolder("layer-test");
			raw = MakeRawDisk(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		[Fact]
		public void OpensVdi()
		{
			string image = Path.Combine(dir, "disk.vdi");
			Run("qemu-img", "convert -O vdi \"" + raw + "\" \"" + image + "\"");
			byte[] expected = File.ReadAllBytes(raw);
			Assert.Equal(expected, ReadDisk(image, 19u, 0, expected.Length));
		}

		[Fact]
		public void VdiChildReadsThroughParent()
		{
			string parent = Path.Combine(dir, "parent.vdi");
			Run("qemu-img", "convert -O vdi \"" + raw + "\" \"" + parent + "\"");
			// qemu-img writes 1 MiB blocks; the child changes block 2.
			byte[] expected = File.ReadAllBytes(raw);
			for (int i = 0; i < 1 << 20; i++)
				expected[(2 << 20) + i] = (byte)(i * 7);
			string childPath = Path.Combine(dir, "child.vdi");
			WriteVdiChild(parent, childPath, expected, 2);

			Tag tag = NewDriver();
			ElementSpan parents = new ElementSpan(new BytePointer[] { PathOf(parent) });
			Assert.Equal(0, ByteSearch.InvokeWithCallback(tag, PathOf(childPath), 1, 1u, parents));
			Assert.Equal(expected, ReadDisk(tag, 19u, 0, expected.Length));
		}

		/// <summary>
		/// A VirtualBox settings file (the old innotek namespace, DiskRegistry layout) listing a base
		/// VDI with a differencing child shows the disk list; the child chosen there opens over its
		/// parent, and the file it changed reads back.
		/// </summary>
		[Fact]
		public void SettingsFileListsDisksAndOpensChild()
		{
			string parent = Path.Combine(dir, "parent.vdi");
			Run("qemu-img", "convert -O vdi \"" + raw + "\" \"" + parent + "\"");
			byte[] disk = File.ReadAllBytes(raw);
			int at = Encoding.GetEncoding(28591).GetString(disk).IndexOf("hello\n", StringComparison.Ordinal);
			Encoding.ASCII.GetBytes("HELLO\n").CopyTo(disk, at);
			WriteVdiChild(parent, Path.Combine(dir, "child.vdi"), disk, at >> 20);
			string settings = Path.Combine(dir, "VirtualBox.xml");
			File.WriteAllText(settings, "<?xml version=\"1.0\"?>\n<VirtualBox xmlns=\"http://www.innotek.de/VirtualBox-settings\" version=\"1.2-linux\">" +
				"<Global><DiskRegistry><HardDisks><HardDisk uuid=\"{11111111-2222-3333-4444-555555555555}\" type=\"normal\">" +
				"<VirtualDiskImage filePath=\"parent.vdi\"/><DiffHardDisk uuid=\"{66666666-7777-8888-9999-000000000000}\">" +
				"<VirtualDiskImage filePath=\"child.vdi\"/></DiffHardDisk></HardDisk></HardDisks></DiskRegistry></Global></VirtualBox>\n");

			using (MainForm form = new MainForm())
			{
				List<string> disks = new List<string>();
				List<string> dialogs = Messages(() => Call(form, "OpenImageFile", settings), dialog =>
				{
					TreeView list = (TreeView)dialog.Controls[0];
					disks.Add(list.Nodes[0].Text);
					disks.Add(((TreeNode)Assert.Single(list.Nodes[0].Nodes)).Text);
					list.SelectedNode = list.Nodes[0].Nodes[0];
				});
				Assert.Equal(new[] { ResourceLookup.GetText("VbsfdOkTitle") }, dialogs);
				Assert.Equal(new[] { parent, Path.Combine(dir, "child.vdi") }, disks);
				TreeNode root = (TreeNode)Assert.Single(Tree(form).Nodes);
				Assert.Equal(2, Select(form, root).Count);
				IArchiveNode volume = NodeOf(root);
				string target = Path.Combine(dir, "out");
				Directory.CreateDirectory(target);
				Assert.Equal(0, Extract(volume, volume.GetChildren(), target, QuestionProgressDialog.QuestionAnswer.Yes, new List<string>()));
				Assert.Equal("HELLO\n", File.ReadAllText(Path.Combine(target, "small.txt")));
			}
		}

		[Fact]
		public void OpensParallelsImage()
		{
			string image = Path.Combine(dir, "disk.hdd");
			Run("qemu-img", "convert -O parallels \"" + raw + "\" \"" + image + "\"");
			byte[] expected = File.ReadAllBytes(raw);
			Assert.Equal(expected, ReadDisk(image, 14u, 0, expected.Length));
		}

		[Fact]
		public void OpensParallelsBundleSnapshots()
		{
			byte[] baseDisk = File.ReadAllBytes(raw);
			byte[] newest = (byte[])baseDisk.Clone();
			const int blockSectors = 256;
			const int blockSize = blockSectors * 512;
			// The newer snapshot holds only block 5, changed; everything else comes from the base.
			for (int i = 0; i < blockSize; i++)
				newest[5 * blockSize + i] = (byte)(i * 3 + 1);
			string first = "{5fbaabe3-6958-40ff-92a7-860e329aab41}";
			string second = "{1c2d3e4f-0000-4aaa-bbbb-123456789abc}";
			WriteParallels(Path.Combine(dir, "disk.hdd.0." + first + ".hds"), baseDisk, blockSectors, -1);
			WriteParallels(Path.Combine(dir, "disk.hdd.0." + second + ".hds"), newest, blockSectors, 5);
			int sectors = baseDisk.Length / 512;
			string image = "<Image><GUID>{0}</GUID><Type>Compressed</Type><File>disk.hdd.0.{0}.hds</File></Image>";
			string shot = "<Shot><GUID>{0}</GUID><ParentGUID>{1}</ParentGUID></Shot>";
			string xml = "<?xml version='1.0' encoding='UTF-8'?>\n<Parallels_disk_image Version=\"1.0\">\n" +
				" <Disk_Parameters><Disk_size>" + sectors + "</Disk_size><Cylinders>32</Cylinders><Heads>16</Heads><Sectors>63</Sectors></Disk_Parameters>\n" +
				" <StorageData><Storage><Start>0</Start><End>" + sectors + "</End><Blocksize>" + blockSectors + "</Blocksize>\n" +
				string.Format(image, first) + string.Format(image, second) + "</Storage></StorageData>\n" +
				" <Snapshots>" + string.Format(shot, first, "{00000000-0000-0000-0000-000000000000}") + string.Format(shot, second, first) + "</Snapshots>\n" +
				"</Parallels_disk_image>\n";
			string descriptor = Path.Combine(dir, "DiskDescriptor.xml");
			File.WriteAllText(descriptor, xml);

			// Found by content, the bundle opens at its newest snapshot.
			Assert.Equal(newest, ReadDisk(descriptor, 15u, 0, newest.Length));

			// The snapshot list the picker shows, and the older snapshot opened by its GUID.
			Node4 cache = new Node4();
			ByteSearch.ResetCache(cache);
			Assert.Equal(0, ByteSearch.ReadEntries(cache, PathOf(descriptor)));
			Assert.Equal(2u, cache.Size);
			Assert.Equal(second, cache.Primary.Items[1].ToText());
			Assert.Equal(first, cache.Secondary.Items[1].ToText());
			ByteSearch.ReleaseCache(cache);

			Tag tag = NewDriver();
			Assert.Equal(0, ByteSearch.InvokeSpan(tag, PathOf(descriptor), 1, PathOf(first)));
			Assert.Equal(baseDisk, ReadDisk(tag, 15u, 0, baseDisk.Length));
		}

		[Fact]
		public void BrokenDescriptorIsRefused()
		{
			string descriptor = Path.Combine(dir, "DiskDescriptor.xml");
			File.WriteAllText(descriptor, "<Parallels_disk_image><Disk_Parameters><Disk_size>10</Disk_size></Disk_Parameters>");
			int status;
			Tag tag = OpenDisk(descriptor, out status);
			Assert.NotEqual(0, status);
			Assert.NotEqual(15u, tag.Kind);
		}

		/// <summary>
		/// Writes a "WithoutFreeSpace" image of data with blockSectors sectors per block. Map
		/// entries are sector numbers. With only at 0 or above, just that block is stored; else
		/// every block that is not all zeros.
		/// </summary>
		static void WriteParallels(string file, byte[] data, int blockSectors, int only)
		{
			int blockSize = blockSectors * 512;
			int blocks = (data.Length + blockSize - 1) / blockSize;
			int dataStart = (64 + 4 * blocks + 511) / 512;
			MemoryStream output = new MemoryStream();
			byte[] header = new byte[dataStart * 512];
			Encoding.ASCII.GetBytes("WithoutFreeSpace").CopyTo(header, 0);
			BitConverter.GetBytes(2u).CopyTo(header, 16);
			BitConverter.GetBytes(16u).CopyTo(header, 20);
			BitConverter.GetBytes((uint)(data.Length / 512 / 16 / 32)).CopyTo(header, 24);
			BitConverter.GetBytes((uint)blockSectors).CopyTo(header, 28);
			BitConverter.GetBytes((uint)blocks).CopyTo(header, 32);
			BitConverter.GetBytes((ulong)(data.Length / 512)).CopyTo(header, 36);
			BitConverter.GetBytes((uint)dataStart).CopyTo(header, 48);
			output.Write(header, 0, header.Length);
			int next = dataStart;
			for (int block = 0; block < blocks; block++)
			{
				bool keep = only >= 0 ? block == only : Array.Exists(Slice(data, block, blockSize), b => b != 0);
				if (!keep)
					continue;
				BitConverter.GetBytes((uint)next).CopyTo(output.GetBuffer(), 64 + 4 * block);
				byte[] bytes = Slice(data, block, blockSize);
				output.Write(bytes, 0, bytes.Length);
				next += blockSectors;
			}
			File.WriteAllBytes(file, output.ToArray());
		}

		/// <summary>
		/// Writes a differencing child of the VDI parent: the parent's header with type 4
		/// (differencing) and one block of its own, block of disk; every other map entry is
		/// 0xFFFFFFFF (read the parent).
		/// </summary>
		static void WriteVdiChild(string parent, string file, byte[] disk, int block)
		{
			byte[] header = File.ReadAllBytes(parent);
			int blocks = (int)BitConverter.ToUInt32(header, 0x154);
			int data = (int)BitConverter.ToUInt32(header, 0x158);
			int blockSize = (int)BitConverter.ToUInt32(header, 0x178);
			int count = (int)BitConverter.ToUInt32(header, 0x180);
			byte[] child = new byte[data + blockSize];
			Array.Copy(header, child, data);
			BitConverter.GetBytes(4u).CopyTo(child, 0x4C);
			BitConverter.GetBytes(1u).CopyTo(child, 0x184);
			for (int i = 0; i < count; i++)
				BitConverter.GetBytes(i == block ? 0u : uint.MaxValue).CopyTo(child, blocks + 4 * i);
			Array.Copy(disk, block * blockSize, child, data, blockSize);
			File.WriteAllBytes(file, child);
		}

		static byte[] Slice(byte[] data, int block, int blockSize)
		{
			byte[] bytes = new byte[blockSize];
			Array.Copy(data, block * blockSize, bytes, 0, Math.Min(blockSize, data.Length - block * blockSize));
			return bytes;
		}
	}
}
