using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Archives;
using Xunit;

namespace Tests
{
	/// <summary>
	/// exFAT made by mkfs.exfat in a 2.88 MB image (a floppy size, so it opens as a whole disk
	/// without the geometry dialog), with the directory entries written by the test (no mount is
	/// available): folders two levels deep, a file of several clusters whose chain has holes (so
	/// it is read through the FAT), contiguous files read without it, and a non-ASCII name. Through
	/// the main window it lists with sizes and dates and extracts with the bytes that went in.
	/// </summary>
	public class ExfatTests : IDisposable
	{
		const string Unicode = "Ünïcödé ファイル.txt";

		readonly string dir;
		readonly string source;
		readonly string image;
		byte[] disk;
		int clusterSize;
		uint heap;
		uint fat;
		uint bitmap;

		public ExfatTests()
		{
			dir = Support.NewFolder("exfat-test");
			source = Path.Combine(dir, "src");
			Directory.CreateDirectory(Path.Combine(source, "docs", "deep"));
			byte[] big = new byte[20000];
			new Random(7).NextBytes(big);
			File.WriteAllBytes(Path.Combine(source, "big.bin"), big);
			File.WriteAllText(Path.Combine(source, "small.txt"), "small\n");
			File.WriteAllText(Path.Combine(source, "docs", Unicode), "unicode name\n");
			File.WriteAllText(Path.Combine(source, "docs", "deep", "z.txt"), "z");

			image = Path.Combine(dir, "exfat.img");
			using (FileStream f = File.Create(image))
				f.SetLength(2880 * 1024);
			Support.Run("mkfs.exfat", "-c 4096 \"" + image + "\"");
			disk = File.ReadAllBytes(image);
			fat = U32(80) * 512;
			heap = U32(88) * 512;
			uint root = U32(96);
			clusterSize = 512 << disk[109];
			for (int i = 0; i < clusterSize; i += 32)
				if (disk[Offset(root) + i] == 0x81)
					bitmap = U32(Offset(root) + i + 20);
			WriteFolder(source, root, 0);
			File.WriteAllBytes(image, disk);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		uint U32(long offset)
		{
			return BitConverter.ToUInt32(disk, (int)offset);
		}

		long Offset(uint cluster)
		{
			return heap + (long)(cluster - 2) * clusterSize;
		}

		/// <summary>
		/// Marks count free clusters used in the bitmap, leaving a free cluster after each when
		/// holes is set, and chains them in the FAT.
		/// </summary>
		List<uint> Allocate(int count, bool holes)
		{
			List<uint> clusters = new List<uint>();
			for (uint c = 2; clusters.Count < count; c++)
			{
				long bit = Offset(bitmap) + (c - 2) / 8;
				if ((disk[bit] >> (int)((c - 2) % 8) & 1) != 0)
					continue;
				disk[bit] |= (byte)(1 << (int)((c - 2) % 8));
				clusters.Add(c);
				if (holes)
					c++;
			}
			for (int i = 0; i < clusters.Count; i++)
				BitConverter.GetBytes(i + 1 < clusters.Count ? clusters[i + 1] : 0xFFFFFFFFu).CopyTo(disk, fat + clusters[i] * 4);
			return clusters;
		}

		/// <summary>
		/// Writes the entries of folder (files first, then folders) into the one cluster at
		/// cluster, after the entries already there; seconds sets the modified times apart.
		/// </summary>
		void WriteFolder(string folder, uint cluster, int seconds)
		{
			long position = Offset(cluster);
			while (disk[position] != 0)
				position += 32;
			string[] files = Directory.GetFiles(folder);
			string[] folders = Directory.GetDirectories(folder);
			Array.Sort(files, string.CompareOrdinal);
			Array.Sort(folders, string.CompareOrdinal);
			List<string> entries = new List<string>(files);
			entries.AddRange(folders);
			foreach (string path in entries)
			{
				bool isFolder = Directory.Exists(path);
				byte[] data = isFolder ? new byte[clusterSize] : File.ReadAllBytes(path);
				int count = Math.Max(1, (data.Length + clusterSize - 1) / clusterSize);
				bool holes = count > 2;
				List<uint> clusters = Allocate(count, holes);
				for (int i = 0; i < count; i++)
					Array.Copy(data, i * clusterSize, disk, Offset(clusters[i]), Math.Min(clusterSize, data.Length - i * clusterSize));
				seconds += 100;
				byte[] set = EntrySet(Path.GetFileName(path), isFolder, clusters[0], (ulong)data.Length, (byte)(isFolder || holes ? 1 : 3), seconds);
				set.CopyTo(disk, position);
				position += set.Length;
				if (isFolder)
					WriteFolder(path, clusters[0], seconds * 10);
			}
		}

		/// <summary>
		/// The DOS date and time the entries carry: 2010-01-01 plus seconds.
		/// </summary>
		static DateTime Time(int seconds)
		{
			return new DateTime(2010, 1, 1).AddSeconds(seconds);
		}

		/// <summary>
		/// A file entry, a stream extension and the name entries, with name hash and checksum.
		/// </summary>
		static byte[] EntrySet(string name, bool isFolder, uint cluster, ulong length, byte flags, int seconds)
		{
			int names = (name.Length + 14) / 15;
			byte[] set = new byte[32 * (2 + names)];
			set[0] = 0x85;
			set[1] = (byte)(1 + names);
			set[4] = (byte)(isFolder ? 0x10 : 0x20);
			DateTime t = Time(seconds);
			uint stamp = (uint)((t.Year - 1980) << 25 | t.Month << 21 | t.Day << 16 | t.Hour << 11 | t.Minute << 5 | t.Second / 2);
			for (int i = 8; i < 20; i += 4)
				BitConverter.GetBytes(stamp).CopyTo(set, i);
			set[32] = 0xC0;
			set[33] = flags;
			set[35] = (byte)name.Length;
			ushort hash = 0;
			foreach (char ch in name.ToUpperInvariant())
				foreach (byte b in BitConverter.GetBytes(ch))
					hash = (ushort)(((hash & 1) != 0 ? 0x8000 : 0) + (hash >> 1) + b);
			BitConverter.GetBytes(hash).CopyTo(set, 36);
			BitConverter.GetBytes(length).CopyTo(set, 40);
			BitConverter.GetBytes(cluster).CopyTo(set, 52);
			BitConverter.GetBytes(length).CopyTo(set, 56);
			for (int i = 0; i < name.Length; i++)
			{
				set[64 + 32 * (i / 15)] = 0xC1;
				BitConverter.GetBytes(name[i]).CopyTo(set, 64 + 32 * (i / 15) + 2 + 2 * (i % 15));
			}
			ushort sum = 0;
			for (int i = 0; i < set.Length; i++)
				if (i != 2 && i != 3)
					sum = (ushort)(((sum & 1) != 0 ? 0x8000 : 0) + (sum >> 1) + set[i]);
			BitConverter.GetBytes(sum).CopyTo(set, 2);
			return set;
		}

		[Fact]
		public void Lists()
		{
			using (MainForm form = Support.Open(image))
			{
				TreeNode root = (TreeNode)Assert.Single(Support.Tree(form).Nodes);
				Assert.Equal("exFAT(0[5760])", root.Text);
				List<string[]> rows = Support.ByName(Support.Select(form, root));
				Assert.Equal(new[] { "big.bin", "docs", "small.txt" }, rows.ConvertAll(r => r[0]).ToArray());
				Assert.Equal(new[] { Support.Size(20000), "<DIR>", Support.Size(6) }, rows.ConvertAll(r => r[1]).ToArray());
				Assert.Equal(new[] { Time(100).ToString(), Time(300).ToString(), Time(200).ToString() }, rows.ConvertAll(r => r[2]).ToArray());

				TreeNode docs = Support.Child(form, root, "docs");
				rows = Support.Select(form, docs);
				Assert.Equal(new[] { new[] { Unicode, Support.Size(13), Time(3100).ToString() }, new[] { "deep", "<DIR>", Time(3200).ToString() } }, rows.ToArray());
				rows = Support.Select(form, Support.Child(form, docs, "deep"));
				Assert.Equal(new[] { "z.txt", Support.Size(1), Time(32100).ToString() }, Assert.Single(rows));
			}
		}

		[Fact]
		public void Extracts()
		{
			using (MainForm form = Support.Open(image))
			{
				IArchiveNode root = Support.NodeOf(Support.Tree(form).Nodes[0]);
				Assert.Equal(0, root.GetChildCount());
				string target = Path.Combine(dir, "out");
				Directory.CreateDirectory(target);
				List<string> questions = new List<string>();
				Assert.Equal(0, Support.Extract(root, root.GetChildren(), target, QuestionProgressDialog.QuestionAnswer.Yes, questions));
				Assert.Empty(questions);
				Support.AssertSameTree(source, target);
			}
		}
	}
}
