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
	/// An HFS+ volume the test writes itself (no HFS+ formatter is at hand), filling a 1.44 MB
	/// image so that it opens as a whole-disk volume without the geometry dialog: 4096-byte
	/// allocation blocks, a catalog of a header node and one leaf node, a root holding small.txt,
	/// big.bin (three blocks in two extents), an empty file and docs/nested/deep.txt. The main
	/// window opens, lists and extracts it.
	/// </summary>
	public class HfsTests : IDisposable
	{
		const int BlockSize = 4096;
		const uint Time = 3782844800; // 2023-11-14 22:13:20 UTC in seconds from 1904
		readonly string dir;
		readonly string image;
		readonly byte[] small = Encoding.ASCII.GetBytes("Hello, HFS+!\n");
		readonly byte[] big = new byte[10000];
		readonly byte[] deep = Encoding.ASCII.GetBytes("deep file\n");

		public HfsTests()
		{
			dir = NewFolder("hfs-test");
			new Random(7).NextBytes(big);
			image = Path.Combine(dir, "hfs.img");
			File.WriteAllBytes(image, MakeImage());
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		static void Put(Stream s, ulong value, int width)
		{
			for (int i = width - 1; i >= 0; i--)
				s.WriteByte((byte)(value >> (8 * i)));
		}

		static void PutName(Stream s, string name)
		{
			Put(s, (ulong)name.Length, 2);
			byte[] bytes = Encoding.BigEndianUnicode.GetBytes(name);
			s.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Starts a catalog record with its key: the parent folder's id and the name.
		/// </summary>
		static MemoryStream Key(uint parent, string name)
		{
			MemoryStream s = new MemoryStream();
			Put(s, 6 + 2 * (ulong)name.Length, 2);
			Put(s, parent, 4);
			PutName(s, name);
			return s;
		}

		/// <summary>
		/// The fields folder and file records share: kind, id, the five dates (content modified
		/// 100 s after created) and 56 bytes of permissions, Finder info and encoding.
		/// </summary>
		static void Common(Stream s, ulong kind, uint valence, uint id, uint time)
		{
			Put(s, kind, 2);
			Put(s, 0, 2);
			Put(s, valence, 4);
			Put(s, id, 4);
			Put(s, time, 4);
			Put(s, time + 100, 4);
			Put(s, time, 4);
			Put(s, time, 4);
			Put(s, 0, 4);
			s.Write(new byte[56], 0, 56);
		}

		static byte[] Folder(uint parent, string name, uint id, uint valence, uint time)
		{
			MemoryStream s = Key(parent, name);
			Common(s, 1, valence, id, time);
			return s.ToArray();
		}

		/// <summary>
		/// A file record whose data fork has size bytes in extents (start, count pairs); the
		/// resource fork is empty.
		/// </summary>
		static byte[] FileRecord(uint parent, string name, uint id, uint time, ulong size, params uint[] extents)
		{
			MemoryStream s = Key(parent, name);
			Common(s, 2, 0, id, time);
			uint blocks = 0;
			for (int i = 1; i < extents.Length; i += 2)
				blocks += extents[i];
			Put(s, size, 8);
			Put(s, 0, 4);
			Put(s, blocks, 4);
			for (int i = 0; i < 16; i++)
				Put(s, i < extents.Length ? extents[i] : 0, 4);
			s.Write(new byte[80], 0, 80);
			return s.ToArray();
		}

		/// <summary>
		/// The thread record of id (kind 3 for a folder, 4 for a file): its parent and name.
		/// </summary>
		static byte[] Thread(uint id, ulong kind, uint parent, string name)
		{
			MemoryStream s = Key(id, "");
			Put(s, kind, 2);
			Put(s, 0, 2);
			Put(s, parent, 4);
			PutName(s, name);
			return s.ToArray();
		}

		/// <summary>
		/// Writes a B-tree node (kind 1 header, -1 leaf) at block with records and their offsets
		/// counted from the node's end.
		/// </summary>
		static void Node(Stream s, int block, int kind, int height, params byte[][] records)
		{
			s.Position = (long)block * BlockSize + 8;
			Put(s, (ulong)(byte)kind, 1);
			Put(s, (ulong)height, 1);
			Put(s, (ulong)records.Length, 2);
			int offset = 14;
			for (int i = 0; i <= records.Length; i++)
			{
				s.Position = (long)(block + 1) * BlockSize - 2 * (i + 1);
				Put(s, (ulong)offset, 2);
				if (i == records.Length)
					break;
				s.Position = (long)block * BlockSize + offset;
				s.Write(records[i], 0, records[i].Length);
				offset += records[i].Length;
			}
		}

		/// <summary>
		/// Block 0 holds the volume header, blocks 1 and 2 the catalog, 3 small.txt, 4, 5 and 7
		/// big.bin (block 6 is junk between its extents) and 8 deep.txt.
		/// </summary>
		byte[] MakeImage()
		{
			byte[] data = new byte[1474560];
			MemoryStream s = new MemoryStream(data);
			byte[][] leaf = {
				Folder(1, "Vol", 2, 4, Time),
				Thread(2, 3, 1, "Vol"),
				FileRecord(2, "big.bin", 20, Time + 2000, (ulong)big.Length, 4, 2, 7, 1),
				Folder(2, "docs", 17, 1, Time + 3000),
				FileRecord(2, "empty", 21, Time + 4000, 0),
				FileRecord(2, "small.txt", 16, Time + 1000, (ulong)small.Length, 3, 1),
				Thread(16, 4, 2, "small.txt"),
				Thread(17, 3, 2, "docs"),
				Folder(17, "nested", 18, 1, Time + 5000),
				Thread(18, 3, 17, "nested"),
				FileRecord(18, "deep.txt", 19, Time + 6000, (ulong)deep.Length, 8, 1),
				Thread(19, 4, 18, "deep.txt"),
				Thread(20, 4, 2, "big.bin"),
				Thread(21, 4, 2, "empty")
			};
			// Header record: depth 1, root and only leaf node 1, node size, maximum key length,
			// 2 nodes, no free ones, clump size, HFS+ case-folding compare, big and variable keys.
			MemoryStream header = new MemoryStream();
			Put(header, 1, 2);
			Put(header, 1, 4);
			Put(header, (ulong)leaf.Length, 4);
			Put(header, 1, 4);
			Put(header, 1, 4);
			Put(header, BlockSize, 2);
			Put(header, 516, 2);
			Put(header, 2, 4);
			Put(header, 0, 4);
			Put(header, 0, 2);
			Put(header, BlockSize, 4);
			Put(header, 0xCF, 2);
			Put(header, 6, 4);
			header.Write(new byte[64], 0, 64);
			byte[] map = new byte[BlockSize - 256];
			map[0] = 0xC0;
			Node(s, 1, 1, 0, header.ToArray(), new byte[128], map);
			Node(s, 2, -1, 1, leaf);

			// Volume header: signature, version, dates, 4 files and 3 folders, block size, total
			// and free blocks, next catalog id, then the catalog file's fork at offset 272.
			s.Position = 1024;
			Put(s, 0x482B0004, 4);
			s.Position = 1024 + 16;
			Put(s, Time, 4);
			Put(s, Time, 4);
			s.Position = 1024 + 32;
			Put(s, 4, 4);
			Put(s, 3, 4);
			Put(s, BlockSize, 4);
			Put(s, (ulong)(data.Length / BlockSize), 4);
			Put(s, (ulong)(data.Length / BlockSize - 9), 4);
			s.Position = 1024 + 64;
			Put(s, 22, 4);
			s.Position = 1024 + 272;
			Put(s, 2 * BlockSize, 8);
			Put(s, BlockSize, 4);
			Put(s, 2, 4);
			Put(s, 1, 4);
			Put(s, 2, 4);

			Array.Copy(small, 0, data, 3 * BlockSize, small.Length);
			Array.Copy(big, 0, data, 4 * BlockSize, 2 * BlockSize);
			for (int i = 6 * BlockSize; i < 7 * BlockSize; i++)
				data[i] = 0xEE;
			Array.Copy(big, 2 * BlockSize, data, 7 * BlockSize, big.Length - 2 * BlockSize);
			Array.Copy(deep, 0, data, 8 * BlockSize, deep.Length);
			return data;
		}

		/// <summary>
		/// The list shows the content modified date, converted from UTC to local time.
		/// </summary>
		static string Date(uint time)
		{
			return new DateTime(1904, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(time + 100).ToLocalTime().ToString();
		}

		[Fact]
		public void OpensAndLists()
		{
			using (MainForm form = Open(image))
			{
				TreeView tree = Tree(form);
				TreeNode root = (TreeNode)Assert.Single(tree.Nodes);
				Assert.Equal("HFS(0[2880])", root.Text);

				List<string[]> rows = Select(form, root);
				Assert.Equal(new[] { "big.bin", "docs", "empty", "small.txt" }, rows.ConvertAll(r => r[0]).ToArray());
				Assert.Equal(new[] { Size(10000), "<DIR>", Size(0), Size(13) }, rows.ConvertAll(r => r[1]).ToArray());
				Assert.Equal(new[] { Date(Time + 2000), Date(Time + 3000), Date(Time + 4000), Date(Time + 1000) }, rows.ConvertAll(r => r[2]).ToArray());

				TreeNode docs = Child(form, root, "docs");
				rows = Select(form, docs);
				Assert.Equal("nested", rows[0][0]);
				Assert.Equal(Date(Time + 5000), rows[0][2]);
				Assert.Single(rows);
				rows = Select(form, Child(form, docs, "nested"));
				Assert.Equal(new[] { "deep.txt", Size(10), Date(Time + 6000) }, rows[0]);
				Assert.Single(rows);
			}
		}

		[Fact]
		public void ExtractsFileAndFolder()
		{
			using (MainForm form = Open(image))
			{
				TreeView tree = Tree(form);
				IArchiveNode root = NodeOf(tree.Nodes[0]);
				Assert.Equal(0, root.GetChildCount());
				List<ArchiveEntry> entries = root.GetChildren().FindAll(e => e.GetName() == "big.bin" || e.GetName() == "docs");
				Assert.Equal(2, entries.Count);
				string target = Path.Combine(dir, "out");
				Directory.CreateDirectory(target);
				List<string> questions = new List<string>();
				Assert.Equal(0, Extract(root, entries, target, QuestionProgressDialog.QuestionAnswer.Yes, questions));
				Assert.Empty(questions);
				Assert.Equal(big, File.ReadAllBytes(Path.Combine(target, "big.bin")));
				Assert.Equal(deep, File.ReadAllBytes(Path.Combine(target, "docs", "nested", "deep.txt")));
				Assert.Single(Directory.GetFileSystemEntries(Path.Combine(target, "docs")));
				Assert.Equal(2, Directory.GetFileSystemEntries(target).Length);
			}
		}
	}
}
