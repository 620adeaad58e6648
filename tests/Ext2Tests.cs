using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Archives;
using Xunit;

namespace Tests
{
	/// <summary>
	/// EXT2 made by mkfs.ext2 -d from a folder in a 2.88 MB image (a floppy size, so it opens as a
	/// whole disk without the geometry dialog) through the main window: folders two levels deep, a
	/// file larger than 12 blocks (so it needs the indirect block), an empty file and a symbolic
	/// link list with their sizes and dates and extract with their bytes. One file has a UTF-8
	/// name, which lists and extracts readable, and the image lies in a folder with a non-ASCII
	/// name.
	/// </summary>
	public class Ext2Tests : IDisposable
	{
		static readonly DateTime Time = new DateTime(2003, 4, 5, 6, 7, 8);

		readonly string dir;
		readonly string source;

		public Ext2Tests()
		{
			dir = Support.NewFolder("ext2-テスト");
			source = Path.Combine(dir, "src");
			Directory.CreateDirectory(Path.Combine(source, "docs", "deep"));
			byte[] big = new byte[100000];
			new Random(8).NextBytes(big);
			Write("big.bin", big, 0);
			Write(Path.Combine("docs", "ノート.txt"), new byte[] { 0x6E, 0x6F, 0x74, 0x65 }, 1000);
			Write(Path.Combine("docs", "deep", "z.txt"), new byte[] { 0x7A }, 2000);
			Write("empty", new byte[0], 3000);
			Support.Run("ln", "-s docs/ノート.txt \"" + Path.Combine(source, "link") + "\"");
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		void Write(string name, byte[] data, int seconds)
		{
			string file = Path.Combine(source, name);
			File.WriteAllBytes(file, data);
			File.SetLastWriteTimeUtc(file, Time.AddSeconds(seconds));
		}

		string MakeImage(int blockSize, int inodeSize, string options = "")
		{
			string image = Path.Combine(dir, "ext2.img");
			using (FileStream f = File.Create(image))
				f.SetLength(2880 * 1024);
			Support.Run("mkfs.ext2", "-q " + options + " -b " + blockSize + " -I " + inodeSize + " -d \"" + source + "\" \"" + image + "\"");
			return image;
		}

		/// <summary>
		/// The list shows the modified time in seconds since 1970 without a local conversion.
		/// </summary>
		static string Date(int seconds)
		{
			return Time.AddSeconds(seconds).ToString();
		}

		[Theory]
		[InlineData(1024, 128)]
		[InlineData(4096, 256)]
		public void Lists(int blockSize, int inodeSize)
		{
			using (MainForm form = Support.Open(MakeImage(blockSize, inodeSize)))
			{
				TreeNode root = (TreeNode)Assert.Single(Support.Tree(form).Nodes);
				Assert.Equal("EXT2(0[5760])", root.Text);
				List<string[]> rows = Support.ByName(Support.Select(form, root));
				Assert.Equal(new[] { "big.bin", "docs", "empty", "link", "lost+found" }, rows.ConvertAll(r => r[0]).ToArray());
				Assert.Equal(new[] { Support.Size(100000), "<DIR>", Support.Size(0), "[LINK]", "<DIR>" }, rows.ConvertAll(r => r[1]).ToArray());
				Assert.Equal(Date(0), rows[0][2]);
				Assert.Equal(Date(3000), rows[2][2]);

				TreeNode docs = Support.Child(form, root, "docs");
				rows = Support.ByName(Support.Select(form, docs));
				Assert.Equal(new[] { "deep", "ノート.txt" }, rows.ConvertAll(r => r[0]).ToArray());
				Assert.Equal(new[] { "ノート.txt", Support.Size(4), Date(1000) }, rows[1]);
				rows = Support.Select(form, Support.Child(form, docs, "deep"));
				Assert.Equal(new[] { "z.txt", Support.Size(1), Date(2000) }, Assert.Single(rows));
			}
		}

		/// <summary>
		/// Also with extent-mapped files, where the empty file has no extent.
		/// </summary>
		[Theory]
		[InlineData("")]
		[InlineData("-O extent")]
		public void Extracts(string options)
		{
			using (MainForm form = Support.Open(MakeImage(1024, 128, options)))
			{
				IArchiveNode root = Support.NodeOf(Support.Tree(form).Nodes[0]);
				Assert.Equal(0, root.GetChildCount());
				List<ArchiveEntry> entries = root.GetChildren().FindAll(e => e.GetName() == "big.bin" || e.GetName() == "docs" || e.GetName() == "empty");
				Assert.Equal(3, entries.Count);
				string target = Path.Combine(dir, "out");
				Directory.CreateDirectory(target);
				List<string> questions = new List<string>();
				Assert.Equal(0, Support.Extract(root, entries, target, QuestionProgressDialog.QuestionAnswer.Yes, questions));
				Assert.Empty(questions);
				File.Delete(Path.Combine(source, "link"));
				Support.AssertSameTree(source, target);
			}
		}
	}
}
