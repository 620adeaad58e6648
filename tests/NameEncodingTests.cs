using System.Text;
using Buffers;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Names in Shift-JIS and UTF-8 pass through the string library's conversions.
	/// </summary>
	public class NameEncodingTests
	{
		static NativeString FromBytes(byte[] bytes)
		{
			NativeString text = default(NativeString);
			text.Bytes = new BytePointer(new ByteArrayMemory(bytes), 0);
			text.ByteLength = (uint)bytes.Length;
			return text;
		}

		static byte[] Contents(ref StringBuffer buffer)
		{
			byte[] bytes = new byte[buffer.Length];
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] = buffer.Data[i];
			return bytes;
		}

		[Fact]
		public void ShiftJisNameConvertsToUtf8AndUtf16()
		{
			byte[] sjis = { 0x93, 0xFA, 0x96, 0x7B, 0x2E, 0x54, 0x58, 0x54 }; // 日本.TXT
			NativeString name = FromBytes(sjis);
			Assert.Equal((byte)1, App.Bytes.ByteSearch.ValidateSequence(name.Bytes, name.ByteLength, 0u));
			StringBuffer utf8 = new StringBuffer(64u);
			Assert.Equal(10u, App.Bytes.ByteSearch.ConvertSjisToUtf8(ref name, ref utf8));
			Assert.Equal(Encoding.UTF8.GetBytes("日本.TXT"), Contents(ref utf8));
			StringBuffer utf16 = new StringBuffer(64u);
			Assert.Equal(12u, App.Bytes.ByteSearch.SjisLengthStrict(ref name, ref utf16));
			Assert.Equal("日本.TXT", utf16.ToString());
		}

		[Fact]
		public void Utf8NameConvertsToUtf16AndBack()
		{
			NativeString name = FromBytes(Encoding.UTF8.GetBytes("ファイル.txt"));
			StringBuffer utf16 = new StringBuffer(64u);
			Assert.NotEqual(uint.MaxValue, App.Bytes.ByteSearch.Utf8LengthStrict(ref name, ref utf16));
			Assert.Equal("ファイル.txt", utf16.ToString());
			NativeString wide = default(NativeString);
			App.Bytes.ByteSearch.GetBufferSlice(ref utf16, ref wide);
			StringBuffer back = new StringBuffer(64u);
			Assert.NotEqual(uint.MaxValue, App.Bytes.ByteSearch.Utf8OffsetStrict(ref wide, ref back));
			Assert.Equal(Encoding.UTF8.GetBytes("ファイル.txt"), Contents(ref back));
			StringBuffer sjis = new StringBuffer(64u);
			Assert.NotEqual(uint.MaxValue, App.Bytes.ByteSearch.ConvertUtf8ToSjis(ref name, ref sjis));
			Assert.Equal(Encoding.GetEncoding(932).GetBytes("ファイル.txt"), Contents(ref sjis));
		}
	}
}
