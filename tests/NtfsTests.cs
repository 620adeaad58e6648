using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Archives;
using Buffers;
using Xunit;
using static Tests.Support;

namespace Tests
{
	/// <summary>
	/// Lists and extracts an NTFS volume made with mkntfs and filled with ntfscp: a resident file,
	/// a non-resident file of 400000 bytes, and enough names to need an index allocation.
	/// </summary>
	public class NtfsTests : IDisposable
	{
		readonly string dir;
		readonly string image;
		readonly byte[] big;
		readonly FileStream stream;
		readonly DateTime made;

		public NtfsTests()
		{
			dir = NewFolder("ntfs-test");
			image = Path.Combine(dir, "ntfs.img");
			using (FileStream f = File.Create(image))
				f.SetLength(32L << 20);
			Run("mkntfs", "-F -q -Q \"" + image + "\"");
			made = DateTime.Now;
			File.WriteAllText(Path.Combine(dir, "small.txt"), "hello small resident file\n");
			big = new byte[400000];
			new Random(7).NextBytes(big);
			File.WriteAllBytes(Path.Combine(dir, "big.bin"), big);
			Run("ntfscp", "\"" + image + "\" \"" + Path.Combine(dir, "small.txt") + "\" small.txt");
			Run("ntfscp", "\"" + image + "\" \"" + Path.Combine(dir, "big.bin") + "\" big.bin");
			for (int i = 0; i < 60; i++)
			{
				string name = Path.Combine(dir, "n" + i + ".txt");
				File.WriteAllText(name, "file " + i + "\n");
				Run("ntfscp", "\"" + image + "\" \"" + name + "\" long_name_for_the_index_" + i + ".txt");
			}
			stream = new FileStream(image, FileMode.Open, FileAccess.Read);
		}

		public void Dispose()
		{
			stream.Dispose();
			Directory.Delete(dir, true);
		}

		ArchiveFileItem OpenRoot()
		{
			FileState state = new FileState();
			state.Stream = stream;
			state.Position = 0;
			state.Owner.TotalSectors = (uint)(stream.Length / 512);
			state.Owner.SectorSize = 512;
			Tag tag = new Tag();
			tag.Kind = uint.MaxValue;
			tag.Payload = state;
			TableDescriptor volume = App.Bytes.ByteSearch.CreateFileState();
			App.Bytes.ByteSearch.ResetFileState(volume);
			Assert.Equal(0, App.Bytes.ByteSearch.OpenMftFile(volume, tag, 0, state.Owner.TotalSectors));
			ArchiveFileItem root = new ArchiveFileItem();
			root.Source = volume;
			root.Key = 5;
			root.Folder = true;
			Assert.Equal(0, root.GetChildCount());
			return root;
		}

		static FileRecord Find(ArchiveFileItem root, string name)
		{
			return root.GetChildren().Cast<FileRecord>().Single(r => r.IsVisible() && r.GetName() == name);
		}

		[Fact]
		public void ListsNamesSizesAndDates()
		{
			ArchiveFileItem root = OpenRoot();
			List<string> names = root.GetChildren().Cast<FileRecord>().Where(r => r.IsVisible()).Select(r => r.GetName()).ToList();
			Assert.Contains("small.txt", names);
			Assert.Contains("big.bin", names);
			for (int i = 0; i < 60; i++)
				Assert.Contains("long_name_for_the_index_" + i + ".txt", names);
			Assert.Equal(26UL, Find(root, "small.txt").GetSize());
			Assert.Equal(400000UL, Find(root, "big.bin").GetSize());
			Assert.False(Find(root, "big.bin").IsDirectory());
			Assert.True(Math.Abs((Find(root, "small.txt").GetModified() - made).TotalMinutes) < 10);
		}

		[Fact]
		public void ExtractsResidentAndNonResidentFiles()
		{
			ArchiveFileItem root = OpenRoot();
			Assert.Equal(Encoding("hello small resident file\n"), Extract(root, Find(root, "small.txt")));
			Assert.Equal(big, Extract(root, Find(root, "big.bin")));
			Assert.Equal(Encoding("file 42\n"), Extract(root, Find(root, "long_name_for_the_index_42.txt")));
		}

		static byte[] Encoding(string text)
		{
			return System.Text.Encoding.ASCII.GetBytes(text);
		}

		byte[] Extract(ArchiveFileItem root, FileRecord record)
		{
			Assert.Equal(0, root.IndexOf(record));
			string target = Path.Combine(dir, "out-" + Guid.NewGuid().ToString("N"));
			BufferPointer buffer = new BufferPointer(65536u);
			using (FileStream output = File.Create(target))
			{
				int result = root.ExtractEntry(output, record, buffer, 65536u, (done, all, context) => true, null);
				Assert.Equal(0, result);
			}
			return File.ReadAllBytes(target);
		}
	}
}
