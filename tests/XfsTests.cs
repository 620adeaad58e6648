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
	/// XFS made by mkfs.xfs from a proto file (default version 5 and the older version 4), wrapped
	/// in a VDI so that it opens as a whole disk without the geometry dialog, through the main
	/// window: the root (short form), a block directory, a leaf directory, a directory of long
	/// names whose extents need a btree, a file of several blocks and an empty file list with
	/// their names, sizes and dates and extract with their bytes; the file of several blocks is remapped as
	/// several extents (SplitBig).
	/// </summary>
	public class XfsTests : IDisposable
	{
		/// <summary>
		/// 200 characters, so that few names fit a directory block and the tree folder's blocks
		/// (allocated between its files' blocks) take more extents than the inode holds.
		/// </summary>
		static readonly string LongName = new string('t', 200);

		readonly string dir;
		readonly string source;

		public XfsTests()
		{
			dir = NewFolder("xfs-test");
			source = Path.Combine(dir, "src");
			Directory.CreateDirectory(source);
			byte[] big = new byte[100000];
			new Random(5).NextBytes(big);
			File.WriteAllBytes(Path.Combine(source, "big.bin"), big);
			File.WriteAllText(Path.Combine(source, "small.txt"), "hello xfs\n");
			File.WriteAllBytes(Path.Combine(source, "empty"), new byte[0]);
			Directory.CreateDirectory(Path.Combine(source, "sub"));
			File.WriteAllText(Path.Combine(source, "sub", "inner.txt"), "inside\n");
			MakeFolder("block", 30, "file_");
			MakeFolder("leaf", 300, "a_somewhat_longer_file_name_");
			MakeFolder("tree", 600, LongName);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		void MakeFolder(string name, int count, string prefix)
		{
			Directory.CreateDirectory(Path.Combine(source, name));
			for (int i = 0; i < count; i++)
				File.WriteAllText(Path.Combine(source, name, prefix + i), "n" + i + "\n");
		}

		/// <summary>
		/// The proto file lists source depth first, as mkfs.xfs -p reads it.
		/// </summary>
		static void WriteProto(StringBuilder proto, string folder)
		{
			foreach (string file in Directory.GetFiles(folder))
				proto.Append(Path.GetFileName(file) + " ---644 0 0 " + file + "\n");
			foreach (string sub in Directory.GetDirectories(folder))
			{
				proto.Append(Path.GetFileName(sub) + " d--755 0 0\n");
				WriteProto(proto, sub);
				proto.Append("$\n");
			}
		}

		/// <summary>
		/// A 400 MiB XFS (mkfs.xfs makes none smaller) in an MBR partition (type 0x83) from sector
		/// 2048, as the main window finds volumes on a hard disk image through its partition table,
		/// in a VDI.
		/// </summary>
		string MakeImage(string options)
		{
			StringBuilder proto = new StringBuilder("boot\n0 0\nd--755 0 0\n");
			WriteProto(proto, source);
			proto.Append("$\n");
			string protoFile = Path.Combine(dir, "proto.txt");
			File.WriteAllText(protoFile, proto.ToString());
			string image = Path.Combine(dir, "xfs.img");
			using (FileStream f = File.Create(image))
				f.SetLength(400L << 20);
			Run("mkfs.xfs", "-q " + options + " -p \"" + protoFile + "\" \"" + image + "\"");
			SplitBig(image, options.Contains("crc=0") ? "u" : "u3");
			string vdi = Path.Combine(dir, "xfs.vdi");
			WriteVdi(image, 0x83, vdi);
			File.Delete(image);
			return vdi;
		}

		/// <summary>
		/// mkfs.xfs -p writes each file as one extent, so xfs_db maps big.bin's 25 blocks (of 4 KiB)
		/// anew as three extents out of disk order: its blocks 12 to 23, then 0 to 11, then 24. The
		/// file keeps its own blocks, so the file system stays consistent; the source copy's first
		/// two 12-block parts are swapped to match. fork is xfs_db's name of the data fork: u3 in
		/// version 5 inodes, u before.
		/// </summary>
		void SplitBig(string image, string fork)
		{
			string output, error;
			Assert.True(RunTool("xfs_db", "-r -c \"path /big.bin\" -c \"print " + fork + ".bmx[0].startblock\" \"" + image + "\"", out output, out error) == 0, error);
			ulong start = ulong.Parse(output.Substring(output.IndexOf('=') + 1).Trim());
			Run("xfs_db", "-x -c \"path /big.bin\" -c \"write core.nextents 3\""
				+ " -c \"write " + fork + ".bmx[0].startblock " + (start + 12) + "\" -c \"write " + fork + ".bmx[0].blockcount 12\""
				+ " -c \"write " + fork + ".bmx[1].startoff 12\" -c \"write " + fork + ".bmx[1].startblock " + start + "\" -c \"write " + fork + ".bmx[1].blockcount 12\""
				+ " -c \"write " + fork + ".bmx[2].startoff 24\" -c \"write " + fork + ".bmx[2].startblock " + (start + 24) + "\" -c \"write " + fork + ".bmx[2].blockcount 1\""
				+ " \"" + image + "\"");
			string big = Path.Combine(source, "big.bin");
			byte[] bytes = File.ReadAllBytes(big);
			byte[] split = (byte[])bytes.Clone();
			Array.Copy(bytes, 12 << 12, split, 0, 12 << 12);
			Array.Copy(bytes, 0, split, 12 << 12, 12 << 12);
			File.WriteAllBytes(big, split);
		}

		/// <summary>
		/// The names in a folder of count files named prefix and a number, in ordinal order.
		/// </summary>
		static string[] Names(string prefix, int count)
		{
			List<string> names = new List<string>();
			for (int i = 0; i < count; i++)
				names.Add(prefix + i);
			names.Sort(string.CompareOrdinal);
			return names.ToArray();
		}

		[Theory]
		[InlineData("")]
		[InlineData("-m crc=0 -n ftype=0")]
		public void Lists(string options)
		{
			DateTime made = DateTime.UtcNow.AddSeconds(-1);
			string image = MakeImage(options);
			DateTime done = DateTime.UtcNow;
			using (MainForm form = OpenWithoutDialogs(image))
			{
				TreeNode root = (TreeNode)Assert.Single(Tree(form).Nodes);
				Assert.Equal("XFS(2048[819200])", root.Text);
				List<string[]> rows = ByName(Select(form, root));
				Assert.Equal(new[] { "big.bin", "block", "empty", "leaf", "small.txt", "sub", "tree" }, rows.ConvertAll(r => r[0]).ToArray());
				Assert.Equal(new[] { Size(100000), "<DIR>", Size(0), "<DIR>", Size(10), "<DIR>", "<DIR>" }, rows.ConvertAll(r => r[1]).ToArray());
				// mkfs.xfs dates every file and folder when it makes the volume (bigtime in version 5);
				// the list shows that time in UTC.
				foreach (string[] row in rows)
					Assert.InRange(DateTime.Parse(row[2]), made, done);

				rows = Select(form, Child(form, root, "sub"));
				Assert.Equal("inner.txt", Assert.Single(rows)[0]);
				Assert.Equal(Size(7), rows[0][1]);

				rows = ByName(Select(form, Child(form, root, "block")));
				Assert.Equal(Names("file_", 30), rows.ConvertAll(r => r[0]).ToArray());
				Assert.Equal(new[] { "file_0", Size(3) }, new[] { rows[0][0], rows[0][1] });

				rows = ByName(Select(form, Child(form, root, "leaf")));
				Assert.Equal(Names("a_somewhat_longer_file_name_", 300), rows.ConvertAll(r => r[0]).ToArray());

				rows = ByName(Select(form, Child(form, root, "tree")));
				Assert.Equal(Names(LongName, 600), rows.ConvertAll(r => r[0]).ToArray());
				Assert.Equal(Size(5), rows.Find(r => r[0] == LongName + "599")[1]);
			}
		}

		[Theory]
		[InlineData("")]
		[InlineData("-m crc=0 -n ftype=0")]
		public void Extracts(string options)
		{
			using (MainForm form = OpenWithoutDialogs(MakeImage(options)))
			{
				IArchiveNode root = NodeOf(Tree(form).Nodes[0]);
				Assert.Equal(0, root.GetChildCount());
				string target = Path.Combine(dir, "out");
				Directory.CreateDirectory(target);
				List<string> questions = new List<string>();
				Assert.Equal(0, Extract(root, root.GetChildren(), target, QuestionProgressDialog.QuestionAnswer.Yes, questions));
				Assert.Empty(questions);
				AssertSameTree(source, target);
			}
		}
	}
}
