using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Archives;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The main window's jobs on a FAT16 image of 2.88 MB (a known floppy size, so it opens without
	/// the geometry dialog) made with mkfs.fat and mtools: opening it
	/// (OpenImageFile), listing a folder (TreeView_AfterSelect), sorting the list
	/// (ListView_ColumnClick), and extracting through ArchiveExtractor.ExtractWorker.
	/// </summary>
	public class BrowseExtractTests : IDisposable
	{
		readonly string dir;
		readonly string image;
		readonly string source;

		public BrowseExtractTests()
		{
			dir = Support.NewFolder("browse-test");
			source = Path.Combine(dir, "src");
			Directory.CreateDirectory(Path.Combine(source, "docs", "deep"));
			Directory.CreateDirectory(Path.Combine(source, "empty"));
			Write("small.txt", 10, new DateTime(2001, 2, 3, 4, 5, 6));
			Write("big.bin", 300000, new DateTime(2003, 1, 1, 12, 0, 0));
			Write(Path.Combine("docs", "A long file name.dat"), 5000, new DateTime(2002, 6, 7, 8, 9, 10));
			Write(Path.Combine("docs", "deep", "z.txt"), 1, new DateTime(2000, 1, 1, 0, 0, 0));
			image = Path.Combine(dir, "fat16.img");
			Support.Run("mkfs.fat", "-C -F 16 -s 1 \"" + image + "\" 2880");
			Support.Run("mcopy", "-s -m -i \"" + image + "\" \"" + Path.Combine(source, "small.txt") + "\" \"" + Path.Combine(source, "big.bin") + "\" \"" + Path.Combine(source, "docs") + "\" \"" + Path.Combine(source, "empty") + "\" ::");
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		void Write(string name, int length, DateTime time)
		{
			byte[] data = new byte[length];
			new Random(length).NextBytes(data);
			string file = Path.Combine(source, name);
			File.WriteAllBytes(file, data);
			File.SetLastWriteTime(file, time);
		}

		static List<string> Sorted(MainForm form, int column)
		{
			Call(form, "ListView_ColumnClick", form, new ColumnClickEventArgs(column));
			ListView list = (ListView)Get(form, "listView");
			ListViewItem[] items = new ListViewItem[list.Items.Count];
			list.Items.CopyTo(items, 0);
			Array.Sort(items, list.ListViewItemSorter);
			List<string> names = new List<string>();
			foreach (ListViewItem item in items)
				names.Add(item.SubItems[0].Text);
			return names;
		}

		[Fact]
		public void OpensListsAndCloses()
		{
			using (MainForm form = new MainForm())
			{
				Call(form, "OpenImageFile", image);
				TreeView tree = (TreeView)Get(form, "treeView");
				Assert.Equal(1, tree.Nodes.Count);
				TreeNode root = tree.Nodes[0];
				Assert.Equal("FAT(0[5760])", root.Text);
				Assert.Equal(1, root.ImageIndex);
				Assert.Contains("fat16.img", form.Text);

				List<string[]> rows = Select(form, root);
				Assert.Equal(new[] { "small.txt", "big.bin", "docs", "empty" }, rows.ConvertAll(r => r[0]).ToArray());
				Assert.Equal(10UL.ToString(ResourceLookup.GetText("NmSizeFormat")), rows[0][1]);
				Assert.Equal(300000UL.ToString(ResourceLookup.GetText("NmSizeFormat")), rows[1][1]);
				Assert.Equal("<DIR>", rows[2][1]);
				Assert.Equal(new DateTime(2001, 2, 3, 4, 5, 6).ToString(), rows[0][2]);

				Call(form, "TreeView_BeforeExpand", form, new TreeViewCancelEventArgs(root, false, TreeViewAction.Expand));
				TreeNode docs = Child(root, "docs");
				rows = Select(form, docs);
				rows.Sort((x, y) => string.CompareOrdinal(x[0], y[0]));
				Assert.Equal(new[] { "A long file name.dat", "deep" }, rows.ConvertAll(r => r[0]).ToArray());
				Assert.Equal(5000UL.ToString(ResourceLookup.GetText("NmSizeFormat")), rows[0][1]);
				Assert.Equal(new DateTime(2002, 6, 7, 8, 9, 10).ToString(), rows[0][2]);
				Assert.Empty(Select(form, Child(root, "empty")));

				Call(form, "CloseMenu_Click", form, EventArgs.Empty);
				Assert.Equal(0, tree.Nodes.Count);
				Assert.Empty(Rows(form));
			}
		}

		[Fact]
		public void SortsByEachColumn()
		{
			using (MainForm form = new MainForm())
			{
				Call(form, "OpenImageFile", image);
				TreeView tree = (TreeView)Get(form, "treeView");
				Select(form, tree.Nodes[0]);
				// Folders come first in ascending order, and the reverse orders negate the whole
				// comparison.
				// The list starts in name order, so the first click on the name column reverses it.
				Assert.Equal(new[] { "small.txt", "big.bin", "empty", "docs" }, Sorted(form, 0).ToArray());
				Assert.Equal(new[] { "docs", "empty", "big.bin", "small.txt" }, Sorted(form, 0).ToArray());
				Assert.Equal(new[] { "docs", "empty", "small.txt", "big.bin" }, Sorted(form, 1).ToArray());
				Assert.Equal(new[] { "big.bin", "small.txt", "empty", "docs" }, Sorted(form, 1).ToArray());
				List<string> byDate = Sorted(form, 2);
				Assert.Equal(new[] { "small.txt", "big.bin" }, byDate.GetRange(2, 2).ToArray());
				byDate = Sorted(form, 2);
				Assert.Equal(new[] { "big.bin", "small.txt" }, byDate.GetRange(0, 2).ToArray());
			}
		}

		[Fact]
		public void ExtractsFilesAndFolders()
		{
			using (MainForm form = new MainForm())
			{
				Call(form, "OpenImageFile", image);
				TreeView tree = (TreeView)Get(form, "treeView");
				IArchiveNode root = NodeOf(tree.Nodes[0]);
				Assert.Equal(0, root.GetChildCount());
				string target = Path.Combine(dir, "out");
				Directory.CreateDirectory(target);
				List<string> questions = new List<string>();
				Assert.Equal(0, Extract(root, root.GetChildren(), target, QuestionProgressDialog.QuestionAnswer.Yes, questions));
				Assert.Empty(questions);
				AssertSameTree(source, target);
			}
		}

		[Fact]
		public void AsksBeforeOverwriting()
		{
			using (MainForm form = new MainForm())
			{
				Call(form, "OpenImageFile", image);
				TreeView tree = (TreeView)Get(form, "treeView");
				IArchiveNode root = NodeOf(tree.Nodes[0]);
				Assert.Equal(0, root.GetChildCount());
				List<ArchiveEntry> files = root.GetChildren().FindAll(e => e.GetName() == "small.txt" || e.GetName() == "big.bin");
				Assert.Equal(2, files.Count);
				string target = Path.Combine(dir, "out");
				Directory.CreateDirectory(target);
				string small = Path.Combine(target, "small.txt");
				string big = Path.Combine(target, "big.bin");
				File.WriteAllText(small, "old");
				File.WriteAllText(big, "old");

				List<string> questions = new List<string>();
				Assert.Equal(0, Extract(root, files, target, QuestionProgressDialog.QuestionAnswer.No, questions));
				Assert.Equal(new[] { "FileYesNo small.txt", "FileYesNo big.bin" }, questions.ToArray());
				Assert.Equal("old", File.ReadAllText(small));

				questions.Clear();
				Assert.Equal(1, Extract(root, files, target, QuestionProgressDialog.QuestionAnswer.Cancel, questions));
				Assert.Single(questions);
				Assert.Equal("old", File.ReadAllText(big));

				Assert.Equal(0, Extract(root, files, target, QuestionProgressDialog.QuestionAnswer.Yes, questions));
				Assert.Equal(File.ReadAllBytes(Path.Combine(source, "small.txt")), File.ReadAllBytes(small));
				Assert.Equal(File.ReadAllBytes(Path.Combine(source, "big.bin")), File.ReadAllBytes(big));
			}
		}
	}
}
