using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Per-encoding tables, indexed by the encoding kind: 0 Shift_JIS, 1 EUC-JP, 2 UTF-8,
	/// 3 UTF-16LE, 4 UTF-16BE. The text entries hold the characters the path and line helpers
	/// look for, already encoded.
	/// </summary>
	internal static class CodecTables
	{
		public static readonly CharLengthFunc[] CharLength = new CharLengthFunc[] {
			ByteSearch.MeasureShiftJisChar, ByteSearch.MeasureGbkChar, ByteSearch.MeasureUtf8Char,
			ByteSearch.MeasureUtf16LeChar, ByteSearch.MeasureUtf16BeChar };

		public static readonly ByteCountFunc[] ByteCount = new ByteCountFunc[] {
			ByteSearch.GetSjisCharSize, ByteSearch.GetGbkCharSize, ByteSearch.GetUtf8CharSize,
			ByteSearch.MeasureUtf16Le, ByteSearch.MeasureUtf16Be };

		public static readonly CompareFunc[] Compare = new CompareFunc[] {
			ByteSearch.CompareBytes, ByteSearch.CompareBytesWith, ByteSearch.CompareUtf8Codepoints,
			ByteSearch.CompareUtf16Le, ByteSearch.CompareUtf16Be };

		public static readonly DecodeFunc[] Digit = new DecodeFunc[] {
			ByteSearch.TryParseUInt, ByteSearch.TryParseUIntDefault, ByteSearch.TryParseUIntDefault,
			ByteSearch.TryParseUIntStrict, ByteSearch.TryParseUIntLoose };

		public static readonly EncodeFunc[] Letter = new EncodeFunc[] {
			ByteSearch.IsSingleLetter, ByteSearch.IsSingleLetterOnly, ByteSearch.IsSingleLetterCheck,
			ByteSearch.IsTwoLetterWord, ByteSearch.IsTwoLetterWordAlt };

		// NUL terminator, native path separator, "/" separator, and spare.
		public static readonly BytePointer[] Terminator = MakePointers("\0");
		public static readonly BytePointer[] PathSeparator = MakePointers(NativeString.PlatformKind == 0 ? "\\" : "/");
		public static readonly BytePointer[] AltSeparator = MakePointers("/");
		public static readonly BytePointer[] DriveMarker = MakePointers(":");

		public static readonly NativeString[] LineBreaks = MakeStrings("\r\n");
		public static readonly NativeString[] CarriageReturn = MakeStrings("\r");
		public static readonly NativeString[] LineFeed = MakeStrings("\n");
		public static readonly NativeString[] Blanks = MakeStrings(" \t");
		public static readonly NativeString[] SeparatorText = MakeStrings(NativeString.PlatformKind == 0 ? "\\" : "/");
		public static readonly NativeString[] ParentSegment = MakeStrings("..");
		public static readonly NativeString[] CurrentSegment = MakeStrings(".");
		public static readonly NativeString[] Colon = MakeStrings(":");
		public static readonly NativeString[] Backslash = MakeStrings("\\");
		public static readonly NativeString[] Slash = MakeStrings("/");
		public static readonly NativeString[] WindowsInvalid = MakeStrings(":*?\"<>|");
		public static readonly NativeString[] UnixInvalid = MakeStrings("\0");
		public static readonly NativeString[] WindowsDoubleSeparator = MakeStrings("\\\\");
		public static readonly NativeString[] UnixDoubleSeparator = MakeStrings("//");

		/// <summary>
		/// Encodes ASCII text for one encoding kind; the bytes are followed by that kind's NUL.
		/// </summary>
		public static byte[] Encode(string text, int encoding)
		{
			int width = encoding >= 3 ? 2 : 1;
			byte[] bytes = new byte[(text.Length + 1) * width];
			for (int i = 0; i < text.Length; i++)
			{
				if (encoding == 3)
					bytes[i * 2] = (byte)text[i];
				else if (encoding == 4)
					bytes[i * 2 + 1] = (byte)text[i];
				else
					bytes[i] = (byte)text[i];
			}
			return bytes;
		}

		static BytePointer[] MakePointers(string text)
		{
			BytePointer[] pointers = new BytePointer[5];
			for (int k = 0; k < 5; k++)
				pointers[k] = new BytePointer(new ByteArrayMemory(Encode(text, k)), 0);
			return pointers;
		}

		static NativeString[] MakeStrings(string text)
		{
			NativeString[] strings = new NativeString[5];
			for (int k = 0; k < 5; k++)
			{
				strings[k].Bytes = new BytePointer(new ByteArrayMemory(Encode(text, k)), 0);
				strings[k].ByteLength = (uint)(text.Length * (k >= 3 ? 2 : 1));
			}
			return strings;
		}
	}
}
