using Buffers;
using System;

namespace App.Bytes {
	internal partial class ByteSearch {
		/// <summary>
		/// Returns 0 if the scratch buffer for encoding cannot be made. The scratch buffer is
		/// always released before returning.
		/// </summary>
		public static byte ConvertBytes(BytePointer source, BytePointer target, BufferPointer output, uint encoding) {
			NativeString d1 = default;
			NativeString d2 = default;
			StringBuffer t1 = default;
			StringBuffer t2 = default;

			BufferPointer buffer = CreateBuffer(encoding);
			if (BufferPointer.AreEqual(buffer, null))
				return 0;

			AssignBytes(ref d1, source);
			AssignBytes(ref d2, target);
			InitBuffer(ref t1, output, 0, encoding);
			InitBuffer(ref t2, buffer, 0, encoding);
			byte ret;
			ret = ResolveRelativePath(ref d1, ref d2, ref t2, ref t1);
			ReleaseBuffer(buffer);
			return ret;
		}

		/// <summary>
		/// Resolves relative against the folder of baseFile (a file path) into output, with "." and
		/// ".." segments tidied. An absolute relative is only tidied. scratch holds the joined path.
		/// Returns 1 on success and 0 when a buffer is too small or a ".." climbs above a drive.
		/// </summary>
		public static byte ResolveRelativePath(ref NativeString relative, ref NativeString baseFile, ref StringBuffer scratch, ref StringBuffer output) {
			uint encoding = NativeString.EncodingKind;
			NativeString joined = default;

			scratch.Length = 0;
			output.Length = 0;

			if (CheckByMode(ref relative) == 0) {
				BytePointer separator = GetPathSeparator(encoding);
				uint cut = FindLastOf(ref baseFile, separator, encoding);

				if (cut != uint.MaxValue) {
					// keep the folder part with its separator
					if (TryAppendCount(ref scratch, ref baseFile, cut + CountCharsWith(separator, encoding)) == 0)
						return 0;
				}
			}

			if (TryAppendSlice(ref scratch, ref relative) == 0)
				return 0;

			GetBufferSlice(ref scratch, ref joined);

			return TidyPathInto(ref joined, ref output);
		}

		public static void Reset(Segment3 segment) {
			ObjectSegment2 items = ObjectSegment2.FromValue(null);
			segment.Buffer = items;
			segment.Offset = 0u;
			segment.Length = 0u;
		}

		/// <summary>
		/// Returns 1 when at least capacity slots exist. The first allocation has at least 16
		/// slots, and later growth doubles the size. Example: 16 slots and a request for 40 gives
		/// 64. Only the first Offset items are copied over.
		/// </summary>
		public static byte EnsureCapacity(Segment3 segment, uint capacity) {
			if (ObjectSegment2.SegmentEquals(segment.Buffer, null)) {
				// initialize the ptrs
				ObjectSegment2 psa = default;
				uint ret_size;

				ret_size = capacity;

				if (ret_size < 16u)
					ret_size = 16u;

				psa = new ObjectSegment2(new object[(int)ret_size], 0);

				if (ObjectSegment2.SegmentEquals(psa, null))
					return 0;

				segment.Buffer = psa;
				segment.Length = ret_size;

				return 1;
			}

			if (capacity <= segment.Length)
				return 1;

			uint old_size;
			old_size = segment.Length;

			// This loop never ends if Length is 0 while a buffer is set, and a uint doubling past
			// 2^31 wraps.
			while (old_size < capacity) {
				old_size = (uint)(old_size * 2);
			}

			ObjectSegment2 ptr = new ObjectSegment2(new object[(int)old_size], 0);

			if (ObjectSegment2.SegmentEquals(ptr, null))
				return 0;

			for (uint k = 0; k < segment.Offset; k++) {
				ptr.Items[(int)(ptr.Start + k)] = segment.Buffer.Items[(int)(segment.Buffer.Start + k)];
			}

			ReleaseObject(segment.Buffer);

			segment.Buffer = ptr;
			segment.Length = old_size;

			return 1;
		}

		public static void Release(Segment3 segment) {
			if (ObjectSegment2.SegmentNotEquals(segment.Buffer, null))
				ReleaseObject(segment.Buffer);

			Reset(segment);
		}

		public static uint GetCount(Segment3 segment) {
			uint ret;
			ret = segment.Offset;

			return ret;
		}

		/// <summary>
		/// Index is not checked against the count. Slots from the count up to Length may hold null.
		/// </summary>
		public static object GetItem(Segment3 segment, uint index) {
			return segment.Buffer.Items[(int)(segment.Buffer.Start + index)];
		}

		public static void SetItem(Segment3 segment, uint index, object value) {
			segment.Buffer.Items[(int)(segment.Buffer.Start + index)] = value;
		}

		/// <summary>
		/// Grows the buffer first so Offset stays below Length. Returns 0 if growing fails, and the
		/// list is then unchanged.
		/// </summary>
		public static byte Append(Segment3 segment, object value) {
			if (EnsureCapacity(segment, segment.Offset + 1) == 0)
				return 0;

			segment.Buffer.Items[(int)(segment.Buffer.Start + segment.Offset)] = value;
			segment.Offset++;
			return 1;
		}

		/// <summary>
		/// An empty list makes the index underflow, so call this only when the count is above 0.
		/// </summary>
		public static object PeekLast(Segment3 segment) {
			return segment.Buffer.Items[(int)(segment.Buffer.Start + GetCount(segment) - 1)];
		}

		/// <summary>
		/// These lookups index shared tables by encoding. An encoding without a table entry throws
		/// IndexOutOfRange.
		/// </summary>
		public static CharLengthFunc GetCharLengthFunc(uint encoding) {
			return CodecTables.CharLength[(int)encoding];
		}

		public static ByteCountFunc GetByteCountFunc(uint encoding) {
			return CodecTables.ByteCount[(int)encoding];
		}

		public static CompareFunc GetCompareFunc(uint encoding) {
			return CodecTables.Compare[(int)encoding];
		}

		public static DecodeFunc GetDecodeFunc(uint encoding) {
			return CodecTables.Digit[(int)encoding];
		}

		public static EncodeFunc GetEncodeFunc(uint encoding) {
			return CodecTables.Letter[(int)encoding];
		}

		public static BytePointer GetTerminator(uint encoding) {
			return CodecTables.Terminator[(int)encoding];
		}

		public static BytePointer GetPathSeparator(uint encoding) {
			return CodecTables.PathSeparator[(int)encoding];
		}

		public static BytePointer GetAltSeparator(uint encoding) {
			return CodecTables.AltSeparator[(int)encoding];
		}

		public static BytePointer GetDriveMarker(uint encoding) {
			return CodecTables.DriveMarker[(int)encoding];
		}

		public static ref NativeString GetLineBreaks(uint encoding) {
			return ref CodecTables.LineBreaks[(int)encoding];
		}

		public static ref NativeString GetCarriageReturn(uint encoding) {
			return ref CodecTables.CarriageReturn[(int)encoding];
		}

		public static ref NativeString GetLineFeed(uint encoding) {
			return ref CodecTables.LineFeed[(int)encoding];
		}

		public static ref NativeString GetBlanks(uint encoding) {
			return ref CodecTables.Blanks[(int)encoding];
		}

		public static ref NativeString GetSeparatorText(uint encoding) {
			return ref CodecTables.SeparatorText[(int)encoding];
		}

		public static ref NativeString GetParentSegment(uint encoding) {
			return ref CodecTables.ParentSegment[(int)encoding];
		}

		public static ref NativeString GetCurrentSegment(uint encoding) {
			return ref CodecTables.CurrentSegment[(int)encoding];
		}

		public static ref NativeString GetColon(uint encoding) {
			return ref CodecTables.Colon[(int)encoding];
		}

		public static ref NativeString GetBackslash(uint encoding) {
			return ref CodecTables.Backslash[(int)encoding];
		}

		public static ref NativeString GetSlash(uint encoding) {
			return ref CodecTables.Slash[(int)encoding];
		}

		public static ref NativeString GetWindowsInvalid(uint encoding) {
			return ref CodecTables.WindowsInvalid[(int)encoding];
		}

		public static ref NativeString GetUnixInvalid(uint encoding) {
			return ref CodecTables.UnixInvalid[(int)encoding];
		}

		public static ref NativeString GetWindowsDoubleSeparator(uint encoding) {
			return ref CodecTables.WindowsDoubleSeparator[(int)encoding];
		}

		public static ref NativeString GetUnixDoubleSeparator(uint encoding) {
			return ref CodecTables.UnixDoubleSeparator[(int)encoding];
		}

		/// <summary>
		/// Each char is cut to its low byte. Codes 0 to 2 write one byte per char. Code 3 writes
		/// the byte then 0x00, and code 4 writes 0x00 then the byte. Other codes leave the target
		/// unchanged. The target must already have room.
		/// </summary>
		public static void SetFromString(ref NativeString target, string text, uint encoding) {
			BufferPointer ptr = BufferPointer.FromBytePointer(ref target.Bytes);

			switch (encoding) {
			case 0u:
			case 1u:
			case 2u:
				for (uint i = 0; i < text.Length; i++) {
					ptr[(int)i] = (byte)text[(int)i];
				}

				target.ByteLength = (uint)text.Length;
				break;

			case 3u:
				for (uint i = 0; i < text.Length; i++) {
					ptr[(int)((int)i * 2)] = (byte)text[(int)i];
					ptr[(int)((int)i * 2 + 1)] = 0x00;
				}

				target.ByteLength = (uint)(text.Length * 2);
				break;

			case 4u:
				for (uint i = 0; i < text.Length; i++) {
					ptr[(int)((int)i * 2)] = 0x00;
					ptr[(int)((int)i * 2 + 1)] = (byte)text[(int)i];
				}

				target.ByteLength = (uint)(text.Length * 2);
				break;
			}
		}


		//! @brief Initialize the Multiple byte array 
		//! @param[in/out] target	Multiple byte array 

		public static void ClearBuffer(ref NativeString target) {
			BytePointer ret = BytePointer.FromValue(null);

			target.Bytes = ret;
			target.ByteLength = 0x00000000;
		}

		//! @brief Move the source pointer
		//! @param[in/out] target	multiple byte string
		//! @param[in] count	number of bytes to skip

		public static void Advance(ref NativeString target, uint count) {
			// count must not exceed ByteLength, or the uint length wraps.
			BytePointer ret = BytePointer.Add(ref target.Bytes, (int)count);

			target.Bytes = ret;
			target.ByteLength -= count;
		}

		/// <summary>
		/// Shortens the string from the end, and the start pointer stays as it is.
		/// </summary>
		public static void Consume(ref NativeString target, uint count) {
			target.ByteLength -= count;
		}

		//! @brief Calculate the size of single character
		//! @param[in] text		pointer to string
		//! @param[in] length	length of string(byte)
		//! @param[out] charLength	length of character(byte)

		public static byte MeasureCharLength(BytePointer text, uint length, ref uint charLength) {
			return InvokeMeasure(text, length, ref charLength, NativeString.EncodingKind);
		}

		//! @brief Calculate the size of single character
		//! @param[in] text		pointer to string
		//! @param[in] length	length of string(byte)
		//! @param[out] charLength	length of character(byte)
		//! @param[in] encoding	encoding of string

		public static byte InvokeMeasure(BytePointer text, uint length, ref uint charLength, uint encoding) {
			return GetCharLengthFunc(encoding)(text, length, ref charLength);
		}

		//! @brief Calculate the size of single character
		//! @param[in] text		pointer to string
		//! @param[in] length	length of string(byte)
		//! @param[out] charLength	length of character(byte)

		public static byte MeasureShiftJisChar(BytePointer text, uint length, ref uint charLength) {
			if (length == 0)
				return 0;

			// Shift_JIS: ASCII and half-width katakana (0xA1 to 0xDF) take one byte. Lead bytes
			// 0x81 to 0x9F and 0xE0 to 0xFC need a trail byte in 0x40 to 0x7E or 0x80 to 0xFC.
			// 0x7F is excluded as a trail byte.
			if (text[0x00] <= 0x7F || 0xA1 <= text[0x00] && text[0x00] <= 0xDF) {
				// single
				charLength = 1;
			} else if (0x81 <= text[0x00] && text[0x00] <= 0x9F || 0xE0 <= text[0x00] && text[0x00] <= 0xFC) {
				// double
				if (length < 2)
					return 0;

				if (0x40 <= text[0x01] && text[0x01] <= 0x7E || 0x80 <= text[0x01] && text[0x01] <= 0xFC) {
					charLength = 2;
				} else
					return 0;
			} else
				return 0;

			return 1;
		}

		//! @brief Calculate the length of single character
		//! @param[in] text		pointer to str
		//! @param[in] length	length of string(byte)
		//! @param[out] charLength	length of character(byte)

		public static byte MeasureGbkChar(BytePointer text, uint length, ref uint charLength) {
			if (length == 0)
				return 0;

			// single bytes
			if (text[0x00] <= 0x7F) {
				charLength = 1;
			} else if (0xA1 <= text[0x00] && text[0x00] <= 0xFE) {
				if (length < 2)
					return 0;

				if (0xA1 <= text[1] && text[1] <= 0xFE) {
					// double bytes
					charLength = 2;
				} else
					return 0;
			} else if (text[0x00] == 0x8E) {
				if (length < 2)
					return 0;

				if (0xA1 <= text[0x01] && text[0x01] <= 0xDF) {
					charLength = 2;
				} else
					return 0;
			} else if (text[0x00] == 0x8F) {
				if (length < 3)
					return 0;

				if (0xA1 <= text[0x01] && text[0x01] <= 0xFE && 0xA1 <= text[0x02] && text[0x02] <= 0xFE) {
					charLength = 3;  // triple bytes
				} else
					return 0;
			} else
				return 0;

			return 1;
		}

		//! @brief Calculate the length of single character
		//! @param[in] text		pointer to str
		//! @param[in] length	length of string(byte)
		//! @param[out] charLength	length of character(byte)

		public static byte MeasureUtf8Char(BytePointer text, uint length, ref uint charLength) {
			if (length == 0)
				return 0;

			// single bytes
			if (text[0x00] <= 0x7F) {
				charLength = 1;
			} else if (0xC2 <= text[0x00] && text[0x00] <= 0xDF) {
				if (length < 2)
					return 0;

				if (0x80 <= text[0x01] && text[0x01] <= 0xBF) {
					// double bytes
					charLength = 2;
				} else
					return 0;
			} else if (text[0x00] == 0xE0) {
				if (length < 3)
					return 0;

				if (0xA0 <= text[0x01] && text[0x01] <= 0xBF && 0x80 <= text[0x02] && text[0x02] <= 0xBF) {
					charLength = 3; // triple bytes
				} else
					return 0;
			} else if (0xE1 <= text[0x00] && text[0x00] <= 0xEC || 0xEE <= text[0x00] && text[0x00] <= 0xEF) {
				if (length < 3)
					return 0;

				if (0x80 <= text[0x01] && text[0x01] <= 0xBF && 0x80 <= text[0x02] && text[0x02] <= 0xBF) {
					charLength = 3; // triple bytes
				} else
					return 0;
			} else if (text[0x00] == 0xED) {
				if (length < 3)
					return 0;

				if (0x80 <= text[0x01] && text[0x01] <= 0x9F && 0x80 <= text[0x02] && text[0x02] <= 0xBF) {
					charLength = 3; // triple bytes
				} else
					return 0;
			} else if (text[0x00] == 0xF0) {
				if (length < 4)
					return 0;

				if (0x90 <= text[0x01] && text[0x01] <= 0xBF && 0x80 <= text[0x02] && text[0x02] <= 0xBF && 0x80 <= text[0x03] && text[0x03] <= 0xBF) {
					charLength = 4; // quadruple bytes
				} else
					return 0;
			} else if (0xF1 <= text[0x00] && text[0x00] <= 0xF3) {
				if (length < 4)
					return 0;

				if (0x80 <= text[1] && text[1] <= 0xBF && 0x80 <= text[2] && text[2] <= 0xBF && 0x80 <= text[3] && text[3] <= 0xBF) {
					charLength = 4; // quadruple bytes
				} else
					return 0;
			} else if (text[0x00] == 0xF4) {
				if (length < 4)
					return 0;

				if (0x80 <= text[1] && text[1] <= 0x8F && 0x80 <= text[2] && text[2] <= 0xBF && 0x80 <= text[3] && text[3] <= 0xBF) {
					charLength = 4; // quadruple bytes
				} else
					return 0;
			} else
				return 0;

			return 1;
		}

		//! @brief Calculate the length of single character
		//! @param[in] text		pointer to str
		//! @param[in] length	length of string(byte)
		//! @param[out] charLength	length of character(byte)

		public static byte MeasureUtf16BeChar(BytePointer text, uint length, ref uint charLength) {
			return MeasureUtf16Char(text, length, ref charLength, 1);
		}

		//! @brief Calculate the length of single character
		//! @param[in] text		pointer to str
		//! @param[in] length	length of string(byte)
		//! @param[out] charLength	length of character(byte)

		public static byte MeasureUtf16LeChar(BytePointer text, uint length, ref uint charLength) {
			return MeasureUtf16Char(text, length, ref charLength, 0);
		}

		//! @brief Calculate the length of single character
		//! @param[in] text		pointer to str
		//! @param[in] length	length of string(byte)
		//! @param[out] charLength	length of character(byte)
		//! @param[in] bigEndian	nonzero: big endian / 0: little endian

		public static byte MeasureUtf16Char(BytePointer text, uint length, ref uint charLength, byte bigEndian) {
			if (length < 2)
				return 0;

			uint ix0;
			uint ix1;

			if (bigEndian != 0) {
				ix0 = 0;
			} else {
				ix0 = 1;
			}

			if (bigEndian != 0) {
				ix1 = 1;
			} else {
				ix1 = 0;
			}

			// A high surrogate needs 4 bytes and a following low surrogate. A lone low surrogate
			// is accepted here as a 2-byte character.
			ushort w1 = (ushort)(((uint)text[(int)ix0] << 8) + text[(int)ix1]);

			if (0xD800 <= w1 && w1 <= 0xDBFF) {
				if (length < 4)
					return 0;

				uint ix2;
				uint ix3;

				if (bigEndian != 0) {
					ix2 = 0;
				} else {
					ix2 = 1;
				}

				if (bigEndian != 0) {
					ix3 = 1;
				} else {
					ix3 = 0;
				}

				ushort w2 = (ushort)(((uint)text[(int)ix2 + 2] << 8) + text[(int)ix3 + 2]);

				if (0xDC00 <= w2 && w2 <= 0xDFFF) {
					charLength = 4;
					return 1;
				}

				return 0;
			}

			charLength = 2;
			return 1;
		}

		//! @brief Check that the string consists of valid characters
		//! @param[in] text		pointer to string
		//! @param[in] length	length of string(byte)

		public static byte ValidateBytes(BytePointer text, uint length) {
			return ValidateSequence(text, length, NativeString.EncodingKind);
		}

		//! @brief Check that the string consists of valid characters
		//! @param[in] text		pointer to string
		//! @param[in] length	length of string(byte)
		//! @param[in] encoding	encoding of string

		public static byte ValidateSequence(BytePointer text, uint length, uint encoding) {
			uint ret = default;

			// Returns 1 only if the whole span splits into valid characters. An empty span is
			// valid.
			while (length != 0) {
				if (InvokeMeasure(text, length, ref ret, encoding) == 0)
					return 0;

				text = BytePointer.Add(ref text, (int)ret);
				length -= ret;
			}

			return 1;
		}

		//! @brief Find the first occurrence of character in string
		//! @param[in] text		pointer to string
		//! @param[in] length	length of string(byte)
		//! @param[in] ch	pointer to char searched
		//! @param[out] index		offset of found char(byte), or uint.MaxValue if not found

		public static byte FindByteSequence(BytePointer text, uint length, BytePointer ch, ref uint index) {
			return FindSequenceIndex(text, length, ch, ref index, NativeString.EncodingKind);
		}

		/// <summary>
		/// Returns 1 with index set to the byte offset of the first character equal to ch, or
		/// uint.MaxValue when there is none. Returns 0 as soon as an invalid character is met, and
		/// then index is left unchanged.
		/// </summary>
		public static byte FindSequenceIndex(BytePointer text, uint length, BytePointer ch, ref uint index, uint encoding) {
			uint psz = default;
			uint ck = 0;
			// csz is the size of ch's first character only, so later bytes of ch take no part in
			// the match.
			uint csz = CountCharsWith(ch, encoding);

			// do loop
			while (length != 0) {
				if (InvokeMeasure(text, length, ref psz, encoding) == 0)
					return 0;

				if (CompareStrings(text, psz, ch, csz, 0, encoding) == 0) {
					index = ck;
					return 1;
				}

				// move pointer
				text = BytePointer.Add(ref text, (int)psz);
				length -= psz;
				ck += psz;
			}

			index = uint.MaxValue;
			return 1;
		}

		//! @brief Calculate the length of single character
		//! @param[in] text		pointer to string

		public static uint CountChars(BytePointer text) {
			return CountCharsWith(text, NativeString.EncodingKind);
		}

		public static uint CountCharsWith(BytePointer text, uint encoding) {
			return GetByteCountFunc(encoding)(text);
		}

		/// <summary>
		/// Sizes come from the lead byte only, with no trail or length check. The result is 0 for a
		/// byte that cannot start a character, and callers that step by it must handle that.
		/// </summary>
		public static uint GetSjisCharSize(BytePointer text) {
			byte ab0 = text[0x00];

			if (ab0 <= 0x7F || 0xA1 <= ab0 && ab0 <= 0xDF) {
				return 1;
			} else if (0x81 <= ab0 && ab0 <= 0x9F || 0xE0 <= ab0 && ab0 <= 0xFC) {
				return 2;
			} else
				return 0;
		}

		public static uint GetGbkCharSize(BytePointer text) {
			byte ab0 = text[0x00];

			if (ab0 <= 0x7F) {
				return 1;
			} else if (0xA1 <= ab0 && ab0 <= 0xFE) {
				return 2;
			} else if (ab0 == 0x8E) {
				return 2;
			} else if (ab0 == 0x8F) {
				return 3;
			} else
				return 0;
		}

		public static uint GetUtf8CharSize(BytePointer text) {
			byte ab0 = text[0x00];

			if (ab0 <= 0x7F) {
				return 1;
			} else if (0xC2 <= ab0 && ab0 <= 0xDF) {
				return 2;
			} else if (ab0 == 0xE0) {
				return 3;
			} else if (0xE1 <= ab0 && ab0 <= 0xEC || 0xEE <= ab0 && ab0 <= 0xEF) {
				return 3;
			} else if (ab0 == 0xED) {
				return 3;
			} else if (ab0 == 0xF0) {
				return 4;
			} else if (0xF1 <= ab0 && ab0 <= 0xF3) {
				return 4;
			} else if (ab0 == 0xF4) {
				return 4;
			} else
				return 0;
		}

		//! @brief Calculate the length of single character
		//! @param[in] text		pointer to str

		public static uint MeasureUtf16Be(BytePointer text) {
			return MeasureUtf16Unit(text, 1);
		}

		//! @brief Calculate the length of single character
		//! @param[in] text		pointer to str

		public static uint MeasureUtf16Le(BytePointer text) {
			return MeasureUtf16Unit(text, 0);
		}

		public static uint MeasureUtf16Unit(BytePointer text, byte bigEndian) {
			uint ix0;
			uint ix1;

			if (bigEndian != 0) {
				ix0 = 0;
			} else {
				ix0 = 1;
			}

			if (bigEndian != 0) {
				ix1 = 1;
			} else {
				ix1 = 0;
			}

			// Unlike MeasureUtf16Char, this checks neither the length nor the low surrogate. It
			// only looks at the first unit.
			ushort w1 = (ushort)(((uint)text[(int)ix0] << 8) + text[(int)ix1]);

			if (0xD800 <= w1 && w1 <= 0xDBFF) {
				return 4;
			}

			return 2;
		}

		public static uint FindBytes(BytePointer text, uint length, BytePointer ch, byte match, BytePointer terminator) {
			return FindPatternBackward(text, length, ch, match, terminator, NativeString.EncodingKind);
		}

		//! @brief Find the first character that matches (or differs from) a character
		//! @param[in] text		pointer to string
		//! @param[in] length	length of string(byte)
		//! @param[in] ch	pointer to char searched
		//! @param[in] match		1: equal char / 0: different char
		//! @param[in] terminator	char that ends the search, may be null
		//! @return offset of found char, or uint.MaxValue if not found

		public static uint FindBytesFrom(BytePointer text, uint length, BytePointer ch, byte match, BytePointer terminator, uint encoding) {
			uint ret = FindPatternBackward(text, length, ch, match, terminator, encoding);

			return ret;
		}

		/// <summary>
		/// Scans one character at a time and returns the byte offset of the first character that is
		/// in set (match != 0) or not in set (match == 0). It returns uint.MaxValue at the end of
		/// the text or at the terminator.
		/// </summary>
		public static uint FindPatternForward(BytePointer text, uint length, ref NativeString set, byte match, BytePointer terminator, uint encoding) {
			uint c = 0;

			if (BytePointer.AreNotEqual(terminator, null))
				c = CountCharsWith(terminator, encoding);

			uint k = 0;
			BytePointer p;
			uint ln;

			for (; ; ) {
				p = default;

				if (k >= length)
					return uint.MaxValue;

				p = BytePointer.Add(ref text, (int)k);
				ln = CountCharsWith(p, encoding);

				// With match != 0, a character that is both in set and equal to the terminator
				// counts as found, because this test comes before the terminator test.
				if (match != 0) {
					// char in set
					if (StartsWithAt(p, ln, ref set, encoding) != 0)
						return k;
				}

				if (BytePointer.AreNotEqual(terminator, null) && CompareStrings(p, ln, terminator, c, 0, encoding) == 0)
					return uint.MaxValue;

				// With match == 0, the terminator test runs first, so reaching the terminator ends
				// the search even if it is not in set.
				if (match == 0) {
					if (StartsWithAt(p, ln, ref set, encoding) == 0) {
						// char not in set
						return k;
					}
				}

				k += ln != 0 ? ln : 1;
			}
		}

		//! @brief Find the first character that matches (or differs from) a character
		//! @param[in] text		pointer to string
		//! @param[in] length	length of string(byte)
		//! @param[in] ch	pointer to char searched
		//! @param[in] match		1: equal char / 0: different char
		//! @return index of found char

		public static uint FindPatternBackward(BytePointer text, uint length, BytePointer ch, byte match, BytePointer terminator, uint encoding) {
			uint c = 0;

			uint len2 = CountCharsWith(ch, encoding);

			if (BytePointer.AreNotEqual(terminator, null)) {
				c = CountCharsWith(terminator, encoding);
			}

			uint s = 0;
			uint k;
			BytePointer p;

			for (; ; ) {
				p = default;

				if (s >= length)
					return uint.MaxValue;

				p = BytePointer.Add(ref text, (int)s);
				// The step comes from the lead-byte size table and is never checked against the
				// bytes left. A lead byte the table rejects gives 0, and then s moves on by one byte.
				k = CountCharsWith(p, encoding);

				if (match != 0) {
					// equal char
					if (CompareStrings(p, k, ch, len2, 0, encoding) == 0)
						return s;
				}

				if (BytePointer.AreNotEqual(terminator, null) && CompareStrings(p, k, terminator, c, 0, encoding) == 0)
					return uint.MaxValue;

				if (match == 0) {
					if (CompareStrings(p, k, ch, len2, 0, encoding) != 0)
						return s;  // different char
				}

				s = s + (k != 0 ? k : 1);
			}
		}

		/// <summary>
		/// Returns 1 if ch equals any single character of set. Set is walked one character at a
		/// time, so a multibyte character only matches whole.
		/// </summary>
		public static byte StartsWithAt(BytePointer ch, uint charLength, ref NativeString set, uint encoding) {
			uint i = 0;

			while (i < set.ByteLength) {
				BytePointer str1 = BytePointer.Add(ref set.Bytes, (int)i);

				uint len1 = CountCharsWith(str1, encoding);

				if (CompareStrings(str1, len1, ch, charLength, 0, encoding) == 0)
					return 1;

				i = i + (len1 != 0 ? len1 : 1);
			}

			return 0;
		}

		//! @brief Compare the string
		//! @param[in] left		pointer to string
		//! @param[in] leftLength		length of string(byte)
		//! @param[in] right		pointer to string
		//! @param[in] rightLength		length of string(byte)
		//! @param[in] ignoreCase		nonzero: case insensitive / 0: case sensitive

		public static int CompareBytes(BytePointer left, uint leftLength, BytePointer right, uint rightLength, byte ignoreCase) {
			// Characters of different byte length never compare equal. The shorter one sorts first
			// whatever its content.
			if (leftLength < rightLength)
				return -1;
			else if (leftLength > rightLength)
				return 1;

			// Case folding applies to single-byte characters only, and only maps ASCII 'A' to 'Z'
			// onto 'a' to 'z'. Multibyte characters are compared byte by byte, case-sensitive.
			if (leftLength == 1) {
				var c1 = left[0];
				var c2 = right[0];

				if (ignoreCase != 0) {
					// simple case insensitive
					if (0x41 <= c1 && c1 <= 0x5A)
						c1 = (byte)(c1 + 0x20);

					if (0x41 <= c2 && c2 <= 0x5A)
						c2 = (byte)(c2 + 0x20);
				}

				if (c1 < c2) {
					return -1;
				} else if (c1 > c2) {
					return 1;
				}

				return 0;
			}

			for (uint k = 0; k < leftLength; k++) {
				var c1 = left[(int)k];
				var c2 = right[(int)k];

				if (c1 < c2) {
					return -1;
				} else if (c1 > c2) {
					return 1;
				}
			}

			return 0;
		}

		public static int CompareBytesWith(BytePointer left, uint leftLength, BytePointer right, uint rightLength, byte ignoreCase) {
			return CompareBytes(left, leftLength, right, rightLength, ignoreCase);
		}

		/// <summary>
		/// Assumes a well-formed sequence whose length has already been checked. Any lead byte
		/// outside the 1-, 2- and 3-byte patterns is read as 4 bytes.
		/// </summary>
		public static uint DecodeUtf8Codepoint(BytePointer text) {
			var b1 = text[0x00];

			if ((b1 & 0x80) == 0) {
				return (b1);
			} else if ((b1 & 0xE0) == 0xC0) {
				var b2 = text[0x01];

				return (uint)((b1 & 0x1F) << 6 | b2 & 0x3F);
			} else if ((b1 & 0xF0) == 0xE0) {
				var b2 = text[0x01];
				var b3 = text[0x02];

				return (uint)((b1 & 0x0F) << 12 | (b2 & 0x3F) << 6 | b3 & 0x3F);
			} else {
				var b2 = text[0x01];
				var b3 = text[0x02];
				var b4 = text[0x03];

				return (uint)((b1 & 0x07) << 18 | (b2 & 0x3F) << 12 | (b3 & 0x3F) << 6 | b4 & 0x3F);
			}
		}

		/// <summary>
		/// Only the ASCII range 0x41 to 0x5A is folded. Other codepoints compare by their numeric
		/// value. Example: 'A' is 0x41, which folds to 0x61 and equals 'a'.
		/// </summary>
		public static int CompareCodepoints(uint left, uint right, byte ignoreCase) {
			if (ignoreCase != 0) {
				// simple case insensitive
				if (0x41 <= left && left <= 0x5A)
					left += 0x20;

				if (0x41 <= right && right <= 0x5A)
					right += 0x20;
			}

			if (left < right) {
				return -1;
			} else if (left > right) {
				return 1;
			}

			return 0;
		}

		/// <summary>
		/// Only the first character of each side is decoded. The length arguments are not used, so
		/// callers must pass a single whole character.
		/// </summary>
		public static int CompareUtf8Codepoints(BytePointer left, uint leftLength, BytePointer right, uint rightLength, byte ignoreCase) {
			var v1 = DecodeUtf8Codepoint(left);
			var v2 = DecodeUtf8Codepoint(right);

			int ret = CompareCodepoints(v1, v2, ignoreCase);

			return ret;
		}

		//! @brief Decode the codepoint of single character
		//! @param[in] text		pointer to str
		//! @param[in] bigEndian	nonzero: big endian / 0: little endian

		public static uint DecodeUtf16Codepoint(BytePointer text, byte bigEndian) {
			uint ix0;
			uint ix1;

			if (bigEndian != 0) {
				ix0 = 0;
			} else {
				ix0 = 1;
			}

			if (bigEndian != 0) {
				ix1 = 1;
			} else {
				ix1 = 0;
			}

			// The byte order picks which byte is the high one. Example: bytes 41 00 read as little
			// endian give 0x0041.
			ushort w1 = (ushort)(((uint)text[(int)ix0] << 8) + text[(int)ix1]);
			uint cp;

			if (0xD800 <= w1 && w1 <= 0xDBFF) {
				uint xx0;
				uint xx1;

				if (bigEndian != 0) {
					xx0 = 0;
				} else {
					xx0 = 1;
				}

				if (bigEndian != 0) {
					xx1 = 1;
				} else {
					xx1 = 0;
				}

				ushort w2 = (ushort)(((uint)text[(int)xx0 + 2] << 8) + text[(int)xx1 + 2]);

				// Surrogate pair to codepoint. Example: D83D DE00 gives (0x3D << 10) + 0x200 +
				// 0x10000 = 0x1F600.
				cp = (uint)(w1 & 0x3FF) << 10;
				cp += (uint)(w2 & 0x3FF);
				cp += (uint)0x10000;
			} else {
				cp = w1;
			}

			return cp;
		}

		public static int CompareUtf16Be(BytePointer left, uint leftLength, BytePointer right, uint rightLength, byte ignoreCase) {
			return CompareUtf16Codepoints(left, leftLength, right, rightLength, ignoreCase, 1);
		}

		public static int CompareUtf16Le(BytePointer left, uint leftLength, BytePointer right, uint rightLength, byte ignoreCase) {
			return CompareUtf16Codepoints(left, leftLength, right, rightLength, ignoreCase, 0);
		}

		public static int CompareUtf16Codepoints(BytePointer left, uint leftLength, BytePointer right, uint rightLength, byte ignoreCase, byte bigEndian) {
			var v1 = DecodeUtf16Codepoint(left, bigEndian);
			var v2 = DecodeUtf16Codepoint(right, bigEndian);

			int ret = CompareCodepoints(v1, v2, ignoreCase);

			return ret;
		}

		//! @brief Compare the string
		//! @param[in] left		pointer to string
		//! @param[in] leftLength		length of string(byte)
		//! @param[in] right		pointer to string
		//! @param[in] rightLength		length of string(byte)
		//! @param[in] ignoreCase		nonzero: case insensitive / 0: case sensitive

		public static int CompareStrings(BytePointer left, uint leftLength, BytePointer right, uint rightLength, byte ignoreCase, uint encoding) {
			return GetCompareFunc(encoding)(left, leftLength, right, rightLength, ignoreCase);
		}

		public static int CompareStringBuffers(ref NativeString left, ref NativeString right, uint maxLength, byte ignoreCase) {
			return CompareBuffers(ref left, ref right, maxLength, ignoreCase, NativeString.EncodingKind);
		}

		public static int CompareStringWithBytes(ref NativeString left, BytePointer right, uint maxLength, byte ignoreCase) {
			NativeString str1 = default;

			AssignBytes(ref str1, right);

			int ret = CompareStringBuffers(ref left, ref str1, maxLength, ignoreCase);

			return ret;
		}

		public static int CompareStringWithBytesLimit(ref NativeString left, BytePointer right, uint maxLength, byte ignoreCase, uint encoding) {
			NativeString str1 = default;

			AssignBytesWithMode(ref str1, right, encoding);

			int ret = CompareBuffers(ref left, ref str1, maxLength, ignoreCase, encoding);

			return ret;
		}

		/// <summary>
		/// Walks both buffers one character at a time and compares up to maxLength bytes. It stops
		/// early with 0 once maxLength is reached, and the shorter buffer sorts first when the
		/// bytes run out. Each step advances by the left character's length, since a compare result
		/// of 0 means the two characters had equal length.
		/// </summary>
		public static int CompareBuffers(ref NativeString left, ref NativeString right, uint maxLength, byte ignoreCase, uint encoding) {
			uint csa = default, csb = default;
			uint i = 0;

			while (true) {
				if (i >= maxLength) {
					return 0;
				}

				if (left.ByteLength <= i) {
					return right.ByteLength <= i ? 0 : -1;
				}

				if (right.ByteLength <= i)
					return 1;

				BytePointer pa = BytePointer.Add(ref left.Bytes, (int)i);

				BytePointer pb = BytePointer.Add(ref right.Bytes, (int)i);

				// The measure limit is the bytes left before maxLength, not the bytes left in
				// either buffer, so a character that crosses maxLength fails to measure.
				uint len = maxLength - i;

				// If either side fails to measure as a valid character, the comparison drops to
				// raw byte order for the rest of the run and never goes back to per-character
				// mode.
				if (InvokeMeasure(pa, len, ref csa, encoding) != 0 && InvokeMeasure(pb, len, ref csb, encoding) != 0) {
					int ret = CompareStrings(pa, csa, pb, csb, ignoreCase, encoding);

					if (ret != 0)
						return ret;

					i = i + csa;
				} else {
					while (true) {
						if (i >= maxLength)
							return 0;

						if (left.ByteLength <= i)
							return right.ByteLength <= i ? 0 : -1;

						if (right.ByteLength <= i)
							return 1;

						BytePointer qa = BytePointer.Add(ref left.Bytes, (int)i);
						BytePointer qb = BytePointer.Add(ref right.Bytes, (int)i);

						// Each side gives one raw byte at the current position.
						byte c1 = BytePointer.ToHandle(ref qa).ReadByte();
						byte c2 = BytePointer.ToHandle(ref qb).ReadByte();

						// Just compare 1byte
						if (c1 < c2)
							return -1;

						if (c1 > c2)
							return 1;

						i = i + 1;
					}
				}
			}
		}

		//! @brief Find the first occurrence of character in string
		//! @param[in] text		string
		//! @param[in] ch	pointer to char searched
		//! @return offset of found char, or uint.MaxValue if not found

		public static uint FindFirstIn(ref NativeString text, BytePointer ch) {
			BytePointer str2 = BytePointer.FromValue(null);

			uint ret = FindBytes(text.Bytes, text.ByteLength, ch, 1, str2);

			return ret;
		}

		public static uint FindFirstInLimit(ref NativeString text, BytePointer ch, uint encoding) {
			BytePointer str2 = BytePointer.FromValue(null);

			uint ret = FindBytesFrom(text.Bytes, text.ByteLength, ch, 1, str2, encoding);

			return ret;
		}

		//! @brief Find the first character that differs from a character
		//! @param[in] text		string
		//! @param[in] ch	pointer to char compared
		//! @return offset of found char, or uint.MaxValue if not found

		public static uint FindLastIn(ref NativeString text, BytePointer ch) {
			BytePointer str2 = BytePointer.FromValue(null);

			uint ret = FindBytes(text.Bytes, text.ByteLength, ch, 0, str2);

			return ret;
		}

		public static uint FindLastInLimit(ref NativeString text, BytePointer ch, uint encoding) {
			BytePointer str2 = BytePointer.FromValue(null);

			uint ret = FindBytesFrom(text.Bytes, text.ByteLength, ch, 0, str2, encoding);

			return ret;
		}

		//! @brief Find the last occurrence of character in string
		//! @param[in] text		string
		//! @param[in] ch	pointer to char searched
		//! @return offset of found char, or uint.MaxValue if not found

		public static uint FindFirstOf(ref NativeString text, BytePointer ch) {
			// This returns the last occurrence, as its brief says, despite the method name.
			uint ret = FindLastOf(ref text, ch, NativeString.EncodingKind);

			return ret;
		}

		/// <summary>
		/// Keeps searching forward past each hit and remembers the offset of the last one. It
		/// returns uint.MaxValue when there is no hit at all. Example: with "a" in "abca" it finds
		/// 0, then resumes at 1, finds 3 and resumes at 4, where the search ends, so it returns 3.
		/// </summary>
		public static uint FindLastOf(ref NativeString text, BytePointer ch, uint encoding) {
			uint id = 0;
			uint id_tmp = uint.MaxValue;
			BytePointer str2;
			uint len2;

			for (; ; ) {
				str2 = BytePointer.FromValue(null);

				len2 = FindPatternBackward(BytePointer.Add(ref text.Bytes, (int)id), text.ByteLength - id, ch, 1, str2, encoding);

				if (len2 == uint.MaxValue)
					break;

				id_tmp = id + len2;

				BytePointer pt = BytePointer.Add(ref text.Bytes, (int)id_tmp);

				// The next search starts after the whole matched character, not one byte on, so it
				// never restarts inside a multibyte character.
				id = id_tmp + CountCharsWith(pt, encoding);
			}

			return id_tmp;
		}

		public static uint IndexOfBuffer(ref NativeString text, ref NativeString pattern) {
			return FirstIndexOfBuffer(ref text, ref pattern, NativeString.EncodingKind);
		}

		/// <summary>
		/// Returns the byte offset of the first place where the whole pattern occurs. An empty
		/// pattern matches at 0. It first finds the pattern's first character, then checks the full
		/// pattern there. On a miss it moves past that one character.
		/// </summary>
		public static uint FirstIndexOfBuffer(ref NativeString text, ref NativeString pattern, uint encoding) {
			NativeString ptar = default;
			NativeString str2 = default;

			if (pattern.ByteLength == 0)
				return 0;

			ptar = text;
			str2 = pattern;

			for (; ; ) {
				if (ptar.ByteLength < str2.ByteLength)
					return uint.MaxValue;

				BytePointer str1 = BytePointer.FromValue(null);

				uint len1 = FindPatternBackward(ptar.Bytes, ptar.ByteLength, str2.Bytes, 1, str1, encoding);

				if (len1 == uint.MaxValue)
					return uint.MaxValue;

				BytePointer pt = BytePointer.Add(ref ptar.Bytes, (int)len1);
				ptar.Bytes = pt;
				ptar.ByteLength -= len1;

				// Comparing only pattern.ByteLength bytes lets the pattern match as a prefix of
				// the remaining text.
				int ret = CompareBuffers(ref ptar, ref str2, str2.ByteLength, 0, encoding);

				if (ret == 0)
					return (uint)BytePointer.DistanceTo(ref ptar.Bytes, ref text.Bytes);

				uint csz = CountCharsWith(ptar.Bytes, encoding);

				BytePointer pa = BytePointer.Add(ref ptar.Bytes, (int)csz);
				ptar.Bytes = pa;
				ptar.ByteLength -= csz;
			}
		}

		/// <summary>
		/// This returns the offset of the first character in set, not a count.
		/// </summary>
		public static uint CountMatches(ref NativeString text, ref NativeString set) {
			BytePointer str2 = BytePointer.FromValue(null);

			uint ret = FindPatternForward(text.Bytes, text.ByteLength, ref set, 1, str2, NativeString.EncodingKind);

			return ret;
		}

		public static uint CountMatchesLimit(ref NativeString text, ref NativeString set, uint encoding) {
			BytePointer str2 = BytePointer.FromValue(null);

			uint ret = FindPatternForward(text.Bytes, text.ByteLength, ref set, 1, str2, encoding);

			return ret;
		}

		public static uint ContainsBytes(ref NativeString text, BytePointer set) {
			NativeString ptr = default;
			AssignBytes(ref ptr, set);

			uint ret = CountMatches(ref text, ref ptr);

			return ret;
		}

		/// <summary>
		/// This returns the offset of the first character not in set.
		/// </summary>
		public static uint CountMatchesReverse(ref NativeString text, ref NativeString set) {
			BytePointer str2 = BytePointer.FromValue(null);

			uint ret = FindPatternForward(text.Bytes, text.ByteLength, ref set, 0, str2, NativeString.EncodingKind);

			return ret;
		}
	}
}
