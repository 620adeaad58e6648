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
	/// A FAT short name written in Shift-JIS bytes (mcopy with code page 932 cuts such names to
	/// their first character, so the test writes the bytes into the directory entry itself) lists
	/// with its Japanese name in the main window and extracts to a file of that name.
	/// </summary>
	public class ShiftJisTests : IDisposable
	{
		readonly string dir;

		public ShiftJisTests()
		{
			dir = Support.NewFolder("sjis-test");
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		[Fact]
		public void ListsAndExtractsJapaneseShortName()
		{
			string file = Path.Combine(dir, "NIHON.TXT");
			File.WriteAllText(file, "nihongo\n");
			string image = Support.MakeFloppy(dir, file, "::NIHON.TXT");
			// The root folder of a 1.44 MB floppy starts at sector 19; its first entry is the file.
			byte[] floppy = File.ReadAllBytes(image);
			Assert.Equal("NIHON   TXT", Encoding.ASCII.GetString(floppy, 19 * 512, 11));
			byte[] name = Encoding.GetEncoding(932).GetBytes("日本語  ");
			Array.Copy(name, 0, floppy, 19 * 512, 8);
			File.WriteAllBytes(image, floppy);

			using (MainForm form = Support.Open(image))
			{
				TreeNode root = (TreeNode)Assert.Single(Support.Tree(form).Nodes);
				string[] row = Assert.Single(Support.Select(form, root));
				Assert.Equal("日本語.TXT", row[0]);
				Assert.Equal(Support.Size(8), row[1]);
				IArchiveNode volume = Support.NodeOf(root);
				string target = Path.Combine(dir, "out");
				Directory.CreateDirectory(target);
				List<string> questions = new List<string>();
				Assert.Equal(0, Support.Extract(volume, volume.GetChildren(), target, QuestionProgressDialog.QuestionAnswer.Yes, questions));
				Assert.Equal("nihongo\n", File.ReadAllText(Path.Combine(target, "日本語.TXT")));
			}
		}
	}
}
