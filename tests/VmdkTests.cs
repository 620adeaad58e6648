using System;
using System.IO;
using App.Bytes;
using Xunit;
using static Tests.Support;

namespace Tests
{
	/// <summary>
	/// VMDK images made by qemu-img from a raw disk holding an MBR and a FAT16 partition with files:
	/// each opens through the format search (as Disk → Open does), shows the FAT partition, and
	/// reads back the raw disk's bytes.
	/// </summary>
	public class VmdkTests : IDisposable
	{
		readonly string dir;
		readonly string raw;

		public VmdkTests()
		{
			dir = NewFolder("vmdk-test");
			raw = MakeRawDisk(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		[Theory]
		[InlineData("monolithicSparse")]
		[InlineData("monolithicFlat")]
		[InlineData("twoGbMaxExtentSparse")]
		[InlineData("streamOptimized")]
		public void OpensEachSubformat(string subformat)
		{
			string image = Path.Combine(dir, subformat + ".vmdk");
			Run("qemu-img", "convert -O vmdk -o subformat=" + subformat + " \"" + raw + "\" \"" + image + "\"");
			byte[] expected = File.ReadAllBytes(raw);
			Assert.Equal(expected, ReadDisk(image, 0u, 0, expected.Length));
		}

		/// <summary>
		/// A child larger than its parent reads the parent through a driver sized to the child; a
		/// child with nothing written yet holds no grain and reads the parent unchanged.
		/// </summary>
		[Theory]
		[InlineData("", true)]
		[InlineData(" 32M", true)]
		[InlineData("", false)]
		public void ReadsThroughParent(string childSize, bool written)
		{
			string parent = Path.Combine(dir, "parent.vmdk");
			string child = Path.Combine(dir, "child.vmdk");
			Run("qemu-img", "convert -O vmdk \"" + raw + "\" \"" + parent + "\"");
			Run("qemu-img", "create -f vmdk -b parent.vmdk -F vmdk \"" + child + "\"" + childSize);
			byte[] expected = File.ReadAllBytes(raw);
			if (written)
			{
				Run("qemu-io", "-f vmdk -c \"write -P 0x5a 8388608 65536\" \"" + child + "\"");
				for (int i = 0; i < 65536; i++)
					expected[8388608 + i] = 0x5a;
			}
			Assert.Equal(expected, ReadDisk(child, 0u, 0, expected.Length));
		}

		[Fact]
		public void MissingExtentIsAnErrorNotACrash()
		{
			string image = Path.Combine(dir, "flat.vmdk");
			Run("qemu-img", "convert -O vmdk -o subformat=monolithicFlat \"" + raw + "\" \"" + image + "\"");
			File.Delete(Path.Combine(dir, "flat-flat.vmdk"));
			int status;
			OpenDisk(image, out status);
			Assert.Equal(-201, status);
		}
	}
}
