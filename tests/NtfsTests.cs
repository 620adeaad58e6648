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
	/// An NTFS volume made with mkntfs and filled with ntfscp (a resident file, a non-resident
	/// file of 400000 bytes and enough names to need an index allocation), in an MBR partition
	/// from sector 2048 of a VDI so that it opens without the geometry dialog, through the main
	/// window: it lists with names and sizes and extracts with its bytes.
	/// </summary>
	public class NtfsTests : IDisposable
	{
		readonly string dir;
		readonly string source;
		readonly string image;

		public NtfsTests()
		{
			dir = NewFolder("ntfs-test");
			source = Path.Combine(dir, "src");
			Directory.CreateDirectory(source);
			string volume = Path.Combine(dir, "ntfs.img");
			using (FileStream f = File.Create(volume))
				f.SetLength(32L << 20);
			Run("mkntfs", "-F -q -Q -p 2048 \"" + volume + "\"");
			File.WriteAllText(Path.Combine(source, "small.txt"), "hello small resident file\n");
			byte[] big = new byte[400000];
			new Random(7).NextBytes(big);
			File.WriteAllBytes(Path.Combine(source, "big.bin"), big);
			for (int i = 0; i < 60; i++)
				File.WriteAllText(Path.Combine(source, "long_name_for_the_index_" + i + ".txt"), "file " + i + "\n");
			foreach (string file in Directory.GetFiles(source))
				Run("ntfscp", "\"" + volume + "\" \"" + file + "\" " + Path.GetFileName(file));

			image = Path.Combine(dir, "ntfs.vdi");
			WriteVdi(volume, 7, image);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		[Fact]
		public void Lists()
		{
			using (MainForm form = OpenWithoutDialogs(image))
			{
				TreeNode root = (TreeNode)Assert.Single(Tree(form).Nodes);
				Assert.Equal("NTFS(2048[65536])", root.Text);
				List<string[]> rows = Select(form, root);
				List<string> names = rows.ConvertAll(r => r[0]);
				foreach (string file in Directory.GetFiles(source))
					Assert.Contains(Path.GetFileName(file), names);
				Assert.Equal(Size(26), rows.Find(r => r[0] == "small.txt")[1]);
				Assert.Equal(Size(400000), rows.Find(r => r[0] == "big.bin")[1]);
				Assert.Equal(Size(8), rows.Find(r => r[0] == "long_name_for_the_index_42.txt")[1]);
			}
		}

		[Fact]
		public void Extracts()
		{
			using (MainForm form = OpenWithoutDialogs(image))
			{
				IArchiveNode root = NodeOf(Tree(form).Nodes[0]);
				Assert.Equal(0, root.GetChildCount());
				List<ArchiveEntry> entries = root.GetChildren().FindAll(e => File.Exists(Path.Combine(source, e.GetName())));
				Assert.Equal(62, entries.Count);
				string target = Path.Combine(dir, "out");
				Directory.CreateDirectory(target);
				List<string> questions = new List<string>();
				Assert.Equal(0, Extract(root, entries, target, QuestionProgressDialog.QuestionAnswer.Yes, questions));
				Assert.Empty(questions);
				AssertSameTree(source, target);
			}
		}
	}
}
