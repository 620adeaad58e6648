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
	/// The main window's jobs on FAT images made with mkfs.fat and mtools: opening one
	/// (OpenImageFile), listing a folder (TreeView_AfterSelect), sorting the list
	/// (ListView_ColumnClick), extracting through ArchiveExtractor.ExtractWorker, and what a user
	/// meets on the way: a file that is no image, the sector address dialog, Disk → Close.
	/// </summary>
	public class BrowseExtractTests : IDisposable
	{
		readonly string dir;
		readonly string source;

		public BrowseExtractTests()
		{
			dir = NewFolder("browse-test");
			source = Path.Combine(dir, "src");
			Directory.CreateDirectory(Path.Combine(source, "docs", "deep"));
			Directory.CreateDirectory(Path.Combine(source, "empty"));
			Write("small.txt", 10, new DateTime(2001, 2, 3, 4, 5, 6));
			Write("big.bin", 300000, new DateTime(2003, 1, 1, 12, 0, 0));
			Write(Path.Combine("docs", "A long file name.dat"), 5000, new DateTime(2002, 6, 7, 8, 9, 10));
			Write(Path.Combine("docs", "deep", "z.txt"), 1, new DateTime(2000, 1, 1, 0, 0, 0));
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

		/// <summary>
		/// FAT of bits (12, 16 or 32) holding source with 512-byte clusters. FAT12 and FAT16 fill
		/// 1.44 and 2.88 MB floppies, which open as whole disks by their size; FAT32, which needs
		/// 65525 clusters, is a partition of megabytes from sector 2048 of a disk in a VDI. On one
		/// larger than 4 GiB the files lie past 4 GiB.
		/// </summary>
		string MakeImage(int bits, int megabytes = 0)
		{
			string image = Path.Combine(dir, "fat" + bits + ".img");
			string files = "";
			foreach (string name in new[] { "small.txt", "big.bin", "docs", "empty" })
				files += "\"" + Path.Combine(source, name) + "\" ";
			if (bits != 32)
			{
				Run("mkfs.fat", "-C -F " + bits + " -s 1 \"" + image + "\" " + (bits == 12 ? 1440 : 2880));
				Run("mcopy", "-s -m -i \"" + image + "\" " + files + "::");
				return image;
			}
			using (FileStream f = File.Create(image))
				f.SetLength((megabytes + 1L) << 20);
			Run("sfdisk", "-q \"" + image + "\"", "label: dos\nstart=2048, type=c\n");
			Run("mkfs.fat", "-F 32 -s 1 --offset 2048 \"" + image + "\" " + megabytes * 1024);
			if (megabytes > 4096)
			{
				// mtools takes free clusters from the FSInfo sector's next-free hint on.
				using (FileStream f = File.OpenWrite(image))
				{
					f.Position = (1 << 20) + 512 + 492;
					f.Write(BitConverter.GetBytes(9000000), 0, 4);
				}
			}
			Run("mcopy", "-s -m -i \"" + image + "@@1048576\" " + files + "::");
			string vdi = Path.Combine(dir, "fat32.vdi");
			Run("qemu-img", "convert -O vdi \"" + image + "\" \"" + vdi + "\"");
			return vdi;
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

		/// <summary>
		/// FAT12 reads its 12-bit table, FAT16 its fixed root folder, FAT32 its root folder's
		/// cluster chain; each lists its folders, extracts its whole tree and closes.
		/// </summary>
		[Theory]
		[InlineData(12, "FAT(0[2880])", 1, 0)]
		[InlineData(16, "FAT(0[5760])", 1, 0)]
		[InlineData(32, "FAT(2048[71680])", 0, 35)]
		[InlineData(32, "FAT(2048[10485760])", 0, 5120)]
		public void OpensListsExtractsAndCloses(int bits, string label, int icon, int megabytes)
		{
			string image = MakeImage(bits, megabytes);
			using (MainForm form = Open(image))
			{
				TreeView tree = Tree(form);
				TreeNode root = (TreeNode)Assert.Single(tree.Nodes);
				Assert.Equal(label, root.Text);
				Assert.Equal(icon, root.ImageIndex);
				Assert.Contains(Path.GetFileName(image), form.Text);
				ToolStripStatusLabel status = (ToolStripStatusLabel)Get(form, "diskStatusLabel");
				Assert.Equal(image, status.Text);

				List<string[]> rows = Select(form, root);
				Assert.Equal(new[] { "small.txt", "big.bin", "docs", "empty" }, rows.ConvertAll(r => r[0]).ToArray());
				Assert.Equal(new[] { Size(10), Size(300000), "<DIR>" }, new[] { rows[0][1], rows[1][1], rows[2][1] });
				Assert.Equal(new DateTime(2001, 2, 3, 4, 5, 6).ToString(), rows[0][2]);
				rows = ByName(Select(form, Child(form, root, "docs")));
				Assert.Equal(new[] { "A long file name.dat", "deep" }, rows.ConvertAll(r => r[0]).ToArray());
				Assert.Equal(new[] { Size(5000), new DateTime(2002, 6, 7, 8, 9, 10).ToString() }, new[] { rows[0][1], rows[0][2] });
				Assert.Empty(Select(form, Child(form, root, "empty")));

				IArchiveNode volume = NodeOf(root);
				string target = Path.Combine(dir, "out");
				Directory.CreateDirectory(target);
				List<string> questions = new List<string>();
				Assert.Equal(0, Extract(volume, volume.GetChildren(), target, QuestionProgressDialog.QuestionAnswer.Yes, questions));
				Assert.Empty(questions);
				AssertSameTree(source, target);

				Call(form, "CloseMenu_Click", form, EventArgs.Empty);
				Assert.Empty(tree.Nodes);
				Assert.Empty(Rows(form));
				Assert.Equal("NORTARA", form.Text);
				Assert.Equal("", status.Text);
			}
		}

		[Fact]
		public void SortsByEachColumn()
		{
			using (MainForm form = Open(MakeImage(16)))
			{
				Select(form, Tree(form).Nodes[0]);
				// Folders come first in ascending order, and the reverse orders negate the whole
				// comparison.
				// The list starts in name order, so the first click on the name column reverses it.
				Assert.Equal(new[] { "small.txt", "big.bin", "empty", "docs" }, Sorted(form, 0).ToArray());
				Assert.Equal(new[] { "docs", "empty", "big.bin", "small.txt" }, Sorted(form, 0).ToArray());
				Assert.Equal(new[] { "docs", "empty", "small.txt", "big.bin" }, Sorted(form, 1).ToArray());
				Assert.Equal(new[] { "big.bin", "small.txt", "empty", "docs" }, Sorted(form, 1).ToArray());
				Assert.Equal(new[] { "small.txt", "big.bin" }, Sorted(form, 2).GetRange(2, 2).ToArray());
				Assert.Equal(new[] { "big.bin", "small.txt" }, Sorted(form, 2).GetRange(0, 2).ToArray());
			}
		}

		[Fact]
		public void AsksBeforeOverwriting()
		{
			using (MainForm form = Open(MakeImage(16)))
			{
				IArchiveNode root = NodeOf(Tree(form).Nodes[0]);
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

		/// <summary>
		/// A floppy-sized file of text opens as a raw floppy, holds no file system, and gets a
		/// message; the disk open before it is closed and the window stays empty.
		/// </summary>
		[Fact]
		public void NoImageGivesAMessageAndLeavesTheWindowEmpty()
		{
			string text = Path.Combine(dir, "notes.txt");
			File.WriteAllText(text, new string('x', 1474559) + "\n");
			using (MainForm form = Open(MakeImage(12)))
			{
				List<string> messages = Messages(() => Call(form, "OpenImageFile", text));
				Assert.Equal(new[] { ResourceLookup.GetText("SuMessage2") }, messages.ToArray());
				Assert.Empty(Tree(form).Nodes);
				Assert.Empty(Rows(form));
				Assert.Equal("NORTARA", form.Text);
			}
		}

		/// <summary>
		/// A raw disk of a size no floppy has opens the sector address dialog, whose proposed
		/// geometry opens it; its MBR's primary FAT16 and the FAT32 in its extended partition
		/// show as two roots.
		/// </summary>
		[Fact]
		public void RawDiskOpensThroughTheSectorAddressDialog()
		{
			string disk = Path.Combine(dir, "disk.img");
			using (FileStream f = File.Create(disk))
				f.SetLength(64L << 20);
			Run("sfdisk", "-q \"" + disk + "\"", "label: dos\nstart=2048, size=40960, type=6\nstart=43008, size=88064, type=5\nstart=45056, size=86016, type=c\n");
			Run("mkfs.fat", "-F 16 --offset 2048 \"" + disk + "\" 20480");
			Run("mkfs.fat", "-F 32 --offset 45056 \"" + disk + "\" 43008");
			using (MainForm form = new MainForm())
			{
				List<string> dialogs = Messages(() => Call(form, "OpenImageFile", disk));
				Assert.Equal(new[] { ResourceLookup.GetText("BhdidCaption") }, dialogs.ToArray());
				TreeView tree = Tree(form);
				Assert.Equal(2, tree.Nodes.Count);
				Assert.Equal("FAT(2048[40960])", tree.Nodes[0].Text);
				Assert.Equal("FAT(45056[86016])", tree.Nodes[1].Text);
				Assert.Equal(0, tree.Nodes[1].ImageIndex);
			}
		}

		/// <summary>
		/// OK refuses an empty field and focuses it, and takes the values once all are numbers.
		/// </summary>
		[Fact]
		public void SectorAddressDialogRefusesAnEmptyField()
		{
			using (SectorAddressDialog dialog = new SectorAddressDialog())
			{
				dialog.Show();
				TextBox sectors = (TextBox)Get(dialog, "pcstItem");
				((TextBox)Get(dialog, "headItem")).Text = "63";
				((TextBox)Get(dialog, "headsItem")).Text = "16";
				((TextBox)Get(dialog, "sectorsItem")).Text = "32";
				((ComboBox)Get(dialog, "bpsCombo")).SelectedIndex = 3;
				Call(dialog, "okButtonClick", dialog, EventArgs.Empty);
				Assert.True(sectors.Focused);
				Assert.Equal(DialogResult.None, dialog.DialogResult);
				Assert.Equal(0u, dialog.SectorNumber);

				sectors.Text = "20480";
				Call(dialog, "okButtonClick", dialog, EventArgs.Empty);
				Assert.Equal(DialogResult.OK, dialog.DialogResult);
				Assert.Equal(new uint[] { 63, 20480, 16, 32, 1024 }, new[] { dialog.OffsetValue, dialog.SectorNumber, dialog.HeadNumber, dialog.SectorIndex, dialog.BytesPerSector });
			}
		}
	}
}
