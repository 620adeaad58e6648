using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using App.Bytes;
using Buffers;
using Xunit;
using static Tests.Support;

namespace Tests
{
	/// <summary>
	/// XFS made by mkfs.xfs from a proto file (default version 5 and the older version 4), wrapped
	/// in a VDI so that it opens as a disk: the root (short form), a block directory, a leaf
	/// directory, a directory large enough for a btree, a file of several blocks and an empty file
	/// list with their names and extract with their bytes.
	/// </summary>
	public class XfsTests : IDisposable
	{
		readonly string dir;
		readonly string source;

		public XfsTests()
		{
			dir = NewFolder("xfs-test");
			source = Path.Combine(dir, "src");
			Directory.CreateDirectory(source);
			Random random = new Random(5);
			byte[] big = new byte[3000000];
			random.NextBytes(big);
			File.WriteAllBytes(Path.Combine(source, "big.bin"), big);
			File.WriteAllText(Path.Combine(source, "small.txt"), "hello xfs\n");
			File.WriteAllBytes(Path.Combine(source, "empty"), new byte[0]);
			Directory.CreateDirectory(Path.Combine(source, "sub"));
			File.WriteAllText(Path.Combine(source, "sub", "inner.txt"), "inside\n");
			MakeFolder("block", 30, "file_");
			MakeFolder("leaf", 300, "a_somewhat_longer_file_name_");
			MakeFolder("tree", 6000, "t");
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
		void WriteProto(StringBuilder proto, string folder)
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

		string MakeImage(string options)
		{
			StringBuilder proto = new StringBuilder("boot\n0 0\nd--755 0 0\n");
			WriteProto(proto, source);
			proto.Append("$\n");
			string protoFile = Path.Combine(dir, "proto.txt");
			File.WriteAllText(protoFile, proto.ToString());
			string image = Path.Combine(dir, "xfs.img");
			File.Delete(image);
			using (FileStream f = File.Create(image))
				f.SetLength(400L << 20);
			Run("mkfs.xfs", "-q " + options + " -p \"" + protoFile + "\" \"" + image + "\"");
			string vdi = Path.Combine(dir, "xfs.vdi");
			File.Delete(vdi);
			Run("qemu-img", "convert -O vdi \"" + image + "\" \"" + vdi + "\"");
			return vdi;
		}

		[Theory]
		[InlineData("")]
		[InlineData("-m crc=0 -n ftype=0")]
		public void ListsAndExtracts(string options)
		{
			string image = MakeImage(options);
			int status;
			Tag tag = OpenDisk(image, out status);
			Assert.Equal(0, status);
			BlockHeader volume = ByteSearch.CreateExtentState();
			ByteSearch.ResetExtentState(volume);
			try
			{
				Assert.Equal(0, ByteSearch.OpenExtentList(volume, tag, 0u, 0u));
				CheckFolder(volume, ByteSearch.GetExtentCounter(volume), source);
			}
			finally
			{
				ByteSearch.ReleaseExtentState(volume);
				ByteSearch.CloseDriver(tag);
			}
		}

		/// <summary>
		/// Lists the folder at inode and compares names, kinds and file bytes with expected.
		/// </summary>
		static void CheckFolder(BlockHeader volume, ulong inode, string expected)
		{
			ulong count = 0;
			Assert.Equal(0, ByteSearch.ReadNodeData(volume, inode, ChunkList3.FromBoxed(null), ref count));
			ChunkList3 list = new ChunkList3((uint)count);
			Assert.Equal(0, ByteSearch.ReadNodeData(volume, inode, list, ref count));
			List<string> names = new List<string>();
			for (int i = 0; i < (int)count; i++)
			{
				ChunkSlot slot = list.Items[list.Start + i];
				string name = slot.Header.ToText();
				if (name == "." || name == "..")
					continue;
				names.Add(name);
				string path = Path.Combine(expected, name);
				if ((slot.Tag & 0xF000) == 0x4000)
				{
					Assert.True(Directory.Exists(path), path);
					CheckFolder(volume, slot.Position, path);
				}
				else
				{
					Assert.Equal(File.ReadAllBytes(path), Extract(volume, slot.Position, slot.Total));
				}
			}
			List<string> wanted = new List<string>();
			foreach (string entry in Directory.GetFileSystemEntries(expected))
				wanted.Add(Path.GetFileName(entry));
			names.Sort(string.CompareOrdinal);
			wanted.Sort(string.CompareOrdinal);
			Assert.Equal(wanted, names);
		}

		static byte[] Extract(BlockHeader volume, ulong inode, ulong size)
		{
			SegmentHeader stream = ByteSearch.CreateNodeCursor();
			ByteSearch.ResetNodeCursor(volume, stream);
			Assert.Equal(0, ByteSearch.OpenStream(volume, stream, inode));
			try
			{
				byte[] data = new byte[size];
				BufferPointer buffer = new BufferPointer(65536u);
				for (ulong position = 0; position < size; position += 65536)
				{
					uint length = (uint)Math.Min(65536ul, size - position);
					Assert.Equal(0, ByteSearch.ReadStreamData(volume, stream, length, buffer));
					for (int i = 0; i < length; i++)
						data[position + (ulong)i] = buffer[i];
				}
				return data;
			}
			finally
			{
				ByteSearch.ReleaseNodeCursor(volume, stream);
			}
		}
	}
}
