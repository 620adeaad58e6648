using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Archives;
using Xunit;
using static Tests.Support;

namespace Tests
{
	/// <summary>
	/// QCOW version 1 (plain, compressed, with a backing file, AES-encrypted) made with qemu-img,
	/// and Bochs growing redolog and sparse images written here, each holding a FAT floppy.
	/// </summary>
	public class BochsQcowTests : IDisposable
	{
		readonly string dir;
		readonly string floppy;
		readonly byte[] raw;

		public BochsQcowTests()
		{
			dir = NewFolder("bochs-qcow-test");
			floppy = MakeFloppy(dir, "qcow and bochs\n");
			raw = File.ReadAllBytes(floppy);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		[Fact]
		public void QcowPlainCompressedAndWithBackingFile()
		{
			string plain = Path.Combine(dir, "plain.qcow");
			string packed = Path.Combine(dir, "packed.qcow");
			string child = Path.Combine(dir, "child.qcow");
			Run("qemu-img", "convert -f raw -O qcow \"" + floppy + "\" \"" + plain + "\"");
			// qemu-img writes the compressed qcow image here but can still exit with 1.
			string error;
			RunTool("qemu-img", "convert -c -f raw -O qcow \"" + floppy + "\" \"" + packed + "\"", out error);
			Assert.True(File.Exists(packed));
			Run("qemu-img", "create -f qcow -b floppy.img -F raw \"" + child + "\"");
			foreach (string file in new[] { plain, packed, child })
				Assert.Equal(raw, ReadDisk(file, 18, 1, raw.Length));
		}

		/// <summary>
		/// Opened in the main window, the encrypted image asks for the key: a 17-byte key is refused
		/// and the dialog stays open, and the 16-byte key then opens it.
		/// </summary>
		[Fact]
		public void EncryptedQcowAsksForTheKey()
		{
			// The main window looks for partitions in a QCOW image, so it holds a partitioned disk.
			string file = Path.Combine(dir, "aes.qcow");
			Run("qemu-img", "convert --object secret,id=s0,data=0123456789abcdef -f raw -O qcow -o encrypt.format=aes,encrypt.key-secret=s0 \"" + MakeRawDisk(dir) + "\" \"" + file + "\"");
			string[] keys = { "0123456789abcdef0", "0123456789abcdef" };
			int tries = 0;
			using (MainForm form = new MainForm())
			{
				List<string> dialogs = Messages(() => Call(form, "OpenImageFile", file), dialog => dialog.Controls[0].Text = keys[Math.Min(tries++, 1)]);
				Assert.Equal(new[] { "aes.qcow", "aes.qcow" }, dialogs);
				TreeNode root = (TreeNode)Assert.Single(Tree(form).Nodes);
				Assert.Equal(2, Select(form, root).Count);
				IArchiveNode volume = NodeOf(root);
				string target = Path.Combine(dir, "out");
				Directory.CreateDirectory(target);
				Assert.Equal(0, Extract(volume, volume.GetChildren(), target, QuestionProgressDialog.QuestionAnswer.Yes, new List<string>()));
				Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "big.bin")), File.ReadAllBytes(Path.Combine(target, "big.bin")));
			}
		}

		[Fact]
		public void BochsGrowingRedolog()
		{
			// 512-byte header, a one-entry catalog, then one extent: a 512-byte bitmap and 4096 sectors.
			byte[] header = new byte[512];
			System.Text.Encoding.ASCII.GetBytes("Bochs Virtual HD Image").CopyTo(header, 0);
			System.Text.Encoding.ASCII.GetBytes("Redolog").CopyTo(header, 32);
			System.Text.Encoding.ASCII.GetBytes("Growing").CopyTo(header, 48);
			BitConverter.GetBytes(0x00020000).CopyTo(header, 64);
			BitConverter.GetBytes(512).CopyTo(header, 68);
			BitConverter.GetBytes(1).CopyTo(header, 72);
			BitConverter.GetBytes(512).CopyTo(header, 76);
			BitConverter.GetBytes(4096 * 512).CopyTo(header, 80);
			BitConverter.GetBytes((long)raw.Length).CopyTo(header, 88);
			byte[] bitmap = new byte[512];
			byte[] extent = new byte[4096 * 512];
			for (int sector = 0; sector < raw.Length / 512; sector++)
			{
				if (Array.FindIndex(raw, sector * 512, 512, b => b != 0) < 0)
					continue;
				bitmap[sector / 8] |= (byte)(1 << (sector % 8));
				Array.Copy(raw, sector * 512, extent, sector * 512, 512);
			}
			string file = Path.Combine(dir, "growing.img");
			using (FileStream f = File.Create(file))
			{
				f.Write(header, 0, header.Length);
				f.Write(new byte[4], 0, 4);
				f.Write(bitmap, 0, bitmap.Length);
				f.Write(extent, 0, extent.Length);
			}
			Assert.Equal(raw, ReadDisk(file, 16, 1, raw.Length));
		}

		[Fact]
		public void BochsSparse()
		{
			// 256-byte header (version 2 with the disk size), the page table, then 64 KiB pages
			// from the first page boundary after the table.
			const int page = 65536;
			int pages = (raw.Length + page - 1) / page;
			byte[] header = new byte[256];
			BitConverter.GetBytes(0x02468ACE).CopyTo(header, 0);
			BitConverter.GetBytes(2).CopyTo(header, 4);
			BitConverter.GetBytes(page).CopyTo(header, 8);
			BitConverter.GetBytes(pages).CopyTo(header, 12);
			BitConverter.GetBytes((long)raw.Length).CopyTo(header, 16);
			string file = Path.Combine(dir, "sparse.img");
			using (FileStream f = File.Create(file))
			{
				f.Write(header, 0, header.Length);
				for (int i = 0; i < pages; i++)
					f.Write(BitConverter.GetBytes(i), 0, 4);
				f.Write(new byte[page - header.Length - pages * 4], 0, page - header.Length - pages * 4);
				byte[] data = new byte[pages * page];
				raw.CopyTo(data, 0);
				f.Write(data, 0, data.Length);
			}
			Assert.Equal(raw, ReadDisk(file, 17, 1, raw.Length));
		}
	}
}
