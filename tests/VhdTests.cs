using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;
using static Tests.Support;

namespace Tests
{
	/// <summary>
	/// VHD fixed, dynamic and differencing images (qemu-img cannot make the last, so the test writes
	/// the child's footer, dynamic header, parent locator and one block itself), and a zipped FAT12
	/// floppy (the single-image compressed container).
	/// </summary>
	public class VhdTests : IDisposable
	{
		readonly string dir;
		readonly string raw;

		public VhdTests()
		{
			dir = NewFolder("vhd-test");
			raw = MakeRawDisk(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		[Theory]
		[InlineData("fixed", 10u)]
		[InlineData("dynamic", 9u)]
		public void OpensFixedAndDynamic(string subformat, uint kind)
		{
			string image = Path.Combine(dir, subformat + ".vhd");
			Run("qemu-img", "convert -O vpc -o subformat=" + subformat + " \"" + raw + "\" \"" + image + "\"");
			byte[] expected = File.ReadAllBytes(raw);
			Assert.Equal(expected, ReadDisk(image, kind, 0, expected.Length));
		}

		[Fact]
		public void DifferencingReadsThroughParent()
		{
			string parent = Path.Combine(dir, "parent.vhd");
			Run("qemu-img", "convert -O vpc -o subformat=dynamic \"" + raw + "\" \"" + parent + "\"");
			byte[] parentBytes = File.ReadAllBytes(parent);
			byte[] parentFooter = new byte[512];
			Array.Copy(parentBytes, parentBytes.Length - 512, parentFooter, 0, 512);
			const int blockSize = 2 << 20;
			ulong size = BigEndian(parentFooter, 48, 8);
			int entries = (int)((size + blockSize - 1) / blockSize);
			int batSize = (entries * 4 + 511) / 512 * 512;
			int locatorOffset = 1536 + batSize;
			int blockOffset = locatorOffset + 512;
			byte[] child = new byte[blockOffset + 512 + blockSize + 512];
			// Footer: "conectix", version 1.0, data offset 512, disk type 4 (differencing).
			byte[] footer = new byte[512];
			Array.Copy(parentFooter, footer, 512);
			Array.Copy(Encoding.ASCII.GetBytes("conectix"), footer, 8);
			PutBigEndian(footer, 16, 8, 512);
			PutBigEndian(footer, 60, 4, 4);
			for (int i = 68; i < 84; i++)
				footer[i] = 0x11;
			PutBigEndian(footer, 64, 4, 0);
			PutBigEndian(footer, 64, 4, Checksum(footer));
			Array.Copy(footer, 0, child, 0, 512);
			Array.Copy(footer, 0, child, child.Length - 512, 512);
			// Dynamic header with the parent's unique id, its name and a relative (W2ru) locator.
			byte[] header = new byte[1024];
			Array.Copy(Encoding.ASCII.GetBytes("cxsparse"), header, 8);
			PutBigEndian(header, 8, 8, ulong.MaxValue);
			PutBigEndian(header, 16, 8, 1536);
			PutBigEndian(header, 24, 4, 0x10000);
			PutBigEndian(header, 28, 4, (ulong)entries);
			PutBigEndian(header, 32, 4, blockSize);
			Array.Copy(parentFooter, 68, header, 40, 16);
			byte[] name = Encoding.BigEndianUnicode.GetBytes("parent.vhd");
			Array.Copy(name, 0, header, 64, name.Length);
			byte[] locator = Encoding.Unicode.GetBytes("parent.vhd");
			PutBigEndian(header, 576, 4, 0x57327275);
			PutBigEndian(header, 580, 4, 512);
			PutBigEndian(header, 584, 4, (ulong)locator.Length);
			PutBigEndian(header, 592, 8, (ulong)locatorOffset);
			PutBigEndian(header, 36, 4, Checksum(header));
			Array.Copy(header, 0, child, 512, 1024);
			Array.Copy(locator, 0, child, locatorOffset, locator.Length);
			// Block table: only block 0 is present; sectors 100-107 of it are this image's own.
			for (int i = 0; i < batSize; i++)
				child[1536 + i] = 0xFF;
			PutBigEndian(child, 1536, 4, (ulong)(blockOffset / 512));
			byte[] expected = File.ReadAllBytes(raw);
			for (int sector = 100; sector < 108; sector++)
			{
				child[blockOffset + sector / 8] |= (byte)(0x80 >> (sector % 8));
				for (int i = 0; i < 512; i++)
				{
					child[blockOffset + 512 + sector * 512 + i] = 0xA5;
					expected[sector * 512 + i] = 0xA5;
				}
			}
			string image = Path.Combine(dir, "child.vhd");
			File.WriteAllBytes(image, child);
			Assert.Equal(expected, ReadDisk(image, 9u, 0, expected.Length));
		}

		[Fact]
		public void ZippedFloppyOpensAsWholeDiskFat()
		{
			string floppy = MakeFloppy(dir, Path.Combine(dir, "big.bin"), "::");
			string container = Path.Combine(dir, "floppy.zip");
			using (ZipArchive zip = new ZipArchive(File.Create(container), ZipArchiveMode.Create))
			using (Stream entry = zip.CreateEntry("FLOPPY.IMG").Open())
			{
				byte[] bytes = File.ReadAllBytes(floppy);
				entry.Write(bytes, 0, bytes.Length);
			}
			byte[] expected = File.ReadAllBytes(floppy);
			Assert.Equal(expected, ReadDisk(container, 33u, 1, expected.Length));
		}

		static uint Checksum(byte[] data)
		{
			uint sum = 0;
			foreach (byte b in data)
				sum += b;
			return ~sum;
		}

		static ulong BigEndian(byte[] data, int offset, int width)
		{
			ulong value = 0;
			for (int i = 0; i < width; i++)
				value = value << 8 | data[offset + i];
			return value;
		}

		static void PutBigEndian(byte[] data, int offset, int width, ulong value)
		{
			for (int i = width - 1; i >= 0; i--)
			{
				data[offset + i] = (byte)value;
				value >>= 8;
			}
		}
	}
}
