using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Archives;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The two-file .DAT floppy (kind 31): a header file holding the signature, the cylinder count
	/// and for each track its sector count and an 8-byte record a sector (stored, or filled with
	/// one byte), and a data file of the same name with the .DAT suffix holding the stored sectors
	/// in order. The test writes one around a 1.44 MB FAT12 floppy made with mkfs.fat and mcopy.
	/// </summary>
	public class FloppyDatTests : IDisposable
	{
		readonly string dir;

		public FloppyDatTests()
		{
			dir = Support.NewFolder("floppy-dat-test");
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// Writes floppy (80 cylinders, 2 heads, 18 sectors of 512 bytes) as header and data file;
		/// a sector of one repeated byte goes into the header as a fill byte, not into the data.
		/// </summary>
		static void WriteDat(byte[] floppy, string header, string data)
		{
			using (FileStream h = File.Create(header))
			using (FileStream d = File.Create(data))
			{
				h.Write(Encoding.ASCII.GetBytes("ver 1.10  "), 0, 10);
				h.WriteByte(80);
				for (int track = 0; track < 160; track++)
				{
					h.WriteByte(18);
					h.WriteByte(1);
					for (int sector = 0; sector < 18; sector++)
					{
						int offset = (track * 18 + sector) * 512;
						bool filled = true;
						for (int i = 1; i < 512 && filled; i++)
							filled = floppy[offset + i] == floppy[offset];
						h.Write(new byte[] { (byte)(filled ? 1 : 0), filled ? floppy[offset] : (byte)0, 0, 0, 0, 2, 0, 0 }, 0, 8);
						if (!filled)
							d.Write(floppy, offset, 512);
					}
				}
			}
		}

		[Fact]
		public void OpensAndExtracts()
		{
			string source = Path.Combine(dir, "src");
			Directory.CreateDirectory(source);
			byte[] content = new byte[20000];
			new Random(31).NextBytes(content);
			File.WriteAllBytes(Path.Combine(source, "data.bin"), content);
			string floppy = Support.MakeFloppy(dir, Path.Combine(source, "data.bin"), "::");
			string header = Path.Combine(dir, "disk.hdr");
			WriteDat(File.ReadAllBytes(floppy), header, Path.Combine(dir, "disk.DAT"));

			using (MainForm form = Support.Open(header))
			{
				TreeNode root = (TreeNode)Assert.Single(Support.Tree(form).Nodes);
				Assert.Equal("FAT(0[2880])", root.Text);
				Assert.Equal(1, root.ImageIndex);
				IArchiveNode volume = Support.NodeOf(root);
				Assert.Equal(0, volume.GetChildCount());
				string target = Path.Combine(dir, "out");
				Directory.CreateDirectory(target);
				List<string> questions = new List<string>();
				Assert.Equal(0, Support.Extract(volume, volume.GetChildren(), target, QuestionProgressDialog.QuestionAnswer.Yes, questions));
				Support.AssertSameTree(source, target);
			}
		}
	}
}
