/*
 * Implements byte-level text routines over NativeString views, each a byte pointer plus a byte
 * length, and over StringBuffer values, which add a capacity. The routines search for characters
 * from a set while stepping over quoted runs, split off lines, fields and path parts, parse
 * decimal digits, copy into buffers within their capacity, and tidy or relativize paths. Character
 * widths come from CountCharsWith or a per-encoding function, so every walk moves by whole
 * characters. Overloads without an encoding argument pass NativeString.EncodingKind, and the path
 * helpers pick their separator from NativeString.PlatformKind. Searches return uint.MaxValue for
 * no match and the rest return byte 1 or 0. Output slices point into their inputs rather than
 * copying them.
 */
using System;
using Buffers;

namespace App.Bytes
{
    partial class ByteSearch
    {
        /// <summary>
        /// Returns the offset that FindPatternForward reports over the whole of text, with pattern
        /// passed as a set, flag 0 and a null extra pointer. Callers such as ReadQuotedField treat
        /// uint.MaxValue as nothing found.
        /// </summary>
        public static UInt32 FindFirst(ref NativeString text, ref NativeString pattern, UInt32 encoding)
        {
            BytePointer none = BytePointer.FromValue(null);
            UInt32 index = FindPatternForward(text.Bytes, text.ByteLength, ref pattern, 0, none, encoding);
            return index;
        }

        /// <summary>
        /// Measures pattern up to its terminator with AssignBytes, then returns whatever
        /// CountMatchesReverse gives for text and that pattern. The temporary NativeString only
        /// views the caller's bytes.
        /// </summary>
        public static UInt32 FindFirstText(ref NativeString text, BytePointer pattern)
        {
            NativeString patternString = default(NativeString);
            AssignBytes(ref patternString, pattern);
            UInt32 result = CountMatchesReverse(ref text, ref patternString);

            return result;
        }

        /// <summary>
        /// Finds the first character of text that is in open. Runs that start with a character in
        /// close are stepped over up to the next identical character. Both sets are matched
        /// positively (flag 1), and the default encoding is used.
        /// </summary>
        public static UInt32 FindNextSpan(ref NativeString text, ref NativeString open, ref NativeString close)
        {
            UInt32 result = FindSpanCore
            (
                text.Bytes, text.ByteLength,
                ref open, 1,
                ref close, 1,
                NativeString.EncodingKind
            );

            return result;
        }

        /// <summary>
        /// Same search as FindNextSpan, with the encoding chosen by the caller instead of
        /// NativeString.EncodingKind.
        /// </summary>
        public static UInt32 FindNextSpanWithFlags(ref NativeString text, ref NativeString open, ref NativeString close, UInt32 encoding)
        {
            UInt32 result = FindSpanCore
            (
                text.Bytes, text.ByteLength,
                ref open, 1,
                ref close, 1,
                encoding
            );

            return result;
        }

        /// <summary>
        /// Like FindNextSpanWithFlags, but lastIndex is handed back so a uint.MaxValue result can
        /// be told apart. lastIndex is uint.MaxValue when text ran out, and the offset of the
        /// opening quote when a quote was never closed. ReadQuotedField relies on this to reject
        /// unclosed quotes.
        /// </summary>
        public static UInt32 FindNextSpanRange(ref NativeString text, ref NativeString open, ref NativeString close, ref UInt32 lastIndex, UInt32 encoding)
        {
            UInt32 result = FindSpanCoreRange
            (
                text.Bytes, text.ByteLength,
                ref open, 1,
                ref close, 1,
                ref lastIndex,
                encoding
            );

            return result;
        }

        /// <summary>
        /// Passes 0 as the close flag, so any character not in close opens a skipped run that lasts
        /// until the same character appears again. open is still matched positively.
        /// </summary>
        public static UInt32 FindNextSpanTrimmed(ref NativeString text, ref NativeString open, ref NativeString close)
        {
            UInt32 result = FindSpanCore
            (
                text.Bytes, text.ByteLength,
                ref open, 1,
                ref close, 0,
                NativeString.EncodingKind
            );

            return result;
        }

        /// <summary>
        /// Passes 0 as the open flag, so the result is the first character not in open. Runs
        /// starting at a character in close are skipped as in FindNextSpan.
        /// </summary>
        public static UInt32 FindNextSpanLeading(ref NativeString text, ref NativeString open, ref NativeString close)
        {
            UInt32 result = FindSpanCore
            (
                text.Bytes, text.ByteLength,
                ref open, 0,
                ref close, 1,
                NativeString.EncodingKind
            );

            return result;
        }

        /// <summary>
        /// Pointer form of FindNextSpan. Both sets are measured up to their terminator by
        /// AssignBytes, then searched with the default encoding.
        /// </summary>
        public static UInt32 FindNextText(ref NativeString text, BytePointer open, BytePointer close)
        {
            NativeString openString;
            openString = default(NativeString);
            NativeString closeString;
            closeString = default(NativeString);
            AssignBytes(ref openString, open);
            AssignBytes(ref closeString, close);
            UInt32 result = FindNextSpan(ref text, ref openString, ref closeString);
            return result;
        }

        /// <summary>
        /// Pointer form of FindNextSpanTrimmed. The temporary strings only view open and close.
        /// </summary>
        public static UInt32 FindNextTextTrimmed(ref NativeString text, BytePointer open, BytePointer close)
        {
            NativeString openString;
            openString = default(NativeString);
            NativeString closeString;
            closeString = default(NativeString);
            AssignBytes(ref openString, open);
            AssignBytes(ref closeString, close);
            UInt32 result = FindNextSpanTrimmed(ref text, ref openString, ref closeString);
            return result;
        }

        /// <summary>
        /// Pointer form of FindNextSpanLeading, built the same way as FindNextText.
        /// </summary>
        public static UInt32 FindNextTextLeading(ref NativeString text, BytePointer open, BytePointer close)
        {
            NativeString openString;
            openString = default(NativeString);
            NativeString closeString;
            closeString = default(NativeString);
            AssignBytes(ref openString, open);
            AssignBytes(ref closeString, close);
            UInt32 result = FindNextSpanLeading(ref text, ref openString, ref closeString);
            return result;
        }

        /// <summary>
        /// Returns the offset of the last character of text that is in pattern, or uint.MaxValue.
        /// pattern is treated as a set of single characters, not as a substring.
        /// </summary>
        public static UInt32 FindLastSpan(ref NativeString text, ref NativeString pattern)
        {
            UInt32 result = FindLastCore(ref text, ref pattern, 1, NativeString.EncodingKind);

            return result;
        }

        /// <summary>
        /// Pointer form of FindLastSpan; pattern is measured up to its terminator first.
        /// </summary>
        public static UInt32 FindLastText(ref NativeString text, BytePointer pattern)
        {
            NativeString patternString = default(NativeString);
            AssignBytes(ref patternString, pattern);
            UInt32 result = FindLastSpan(ref text, ref patternString);

            return result;
        }

        /// <summary>
        /// Flag 0 flips the test, so this returns the last character not in pattern. TrimToken
        /// makes the same FindLastCore call on its blanks set.
        /// </summary>
        public static UInt32 FindLastSpanTrimmed(ref NativeString text, ref NativeString pattern)
        {
            UInt32 result = FindLastCore(ref text, ref pattern, 0, NativeString.EncodingKind);

            return result;
        }

        /// <summary>
        /// Pointer form of FindLastSpanTrimmed.
        /// </summary>
        public static UInt32 FindLastTextTrimmed(ref NativeString text, BytePointer pattern)
        {
            NativeString patternString = default(NativeString);
            AssignBytes(ref patternString, pattern);
            UInt32 result = FindLastSpanTrimmed(ref text, ref patternString);

            return result;
        }

        /// <summary>
        /// Tests whether the first character of text equals any single character of candidates,
        /// compared by CompareStrings with the caller's flags. Returns 1 at the first equal
        /// candidate and 0 once the whole set is walked.
        /// </summary>
        public static byte ScanForMatch(ref NativeString text, ref NativeString candidates, byte flags, uint encoding)
        {
            uint offset = 0u;
            // The width of text's first character; nothing past it in text takes part in the
            // comparison.
            BytePointer first = text.Bytes; uint firstWidth = CountCharsWith(first, encoding);

            BytePointer candidate; uint candidateWidth;

            while (offset < candidates.ByteLength)
            {
                candidate = BytePointer.Add(ref candidates.Bytes, (int)offset);
                candidateWidth = CountCharsWith(candidate, encoding);

                if (CompareStrings(candidate, candidateWidth, first, firstWidth, flags, encoding) == 0)
                {
                    return 1;
                }

                // Candidates are walked one whole character at a time, so a multi-byte candidate
                // is never split.
                offset = offset + candidateWidth;
            }

            return 0;
        }

        /// <summary>
        /// Same walk as ScanForMatch, but the probe is the caller's bytes and length as given,
        /// which may cover more than one character. The compare flag is fixed at 0.
        /// </summary>
        public static byte ScanForMatchIn(BytePointer bytes, uint length, ref NativeString candidates, uint encoding)
        {
            uint offset = 0u;

            BytePointer candidate; uint candidateWidth;

            while (offset < candidates.ByteLength)
            {
                candidate = BytePointer.Add(ref candidates.Bytes, (int)offset);
                candidateWidth = CountCharsWith(candidate, encoding);

                if (CompareStrings(candidate, candidateWidth, bytes, length, 0, encoding) == 0)
                {
                    return 1;
                }

                offset = offset + candidateWidth;
            }

            return 0;
        }

        /// <summary>
        /// Default-encoding form of SplitAtFirstMatch.
        /// </summary>
        public static byte SplitOnce(ref NativeString text, ref NativeString head, ref NativeString tail)
        {
            byte result = SplitAtFirstMatch(ref text, ref head, ref tail, NativeString.EncodingKind);

            return result;
        }

        /// <summary>
        /// Splits text at its first line break into head and tail views. Returns 1 only when
        /// something follows the break. With no break, head is all of text, tail is empty at its
        /// end and the result is 0. A break at the very end also gives 0, so callers tell the two
        /// cases apart by head.ByteLength.
        /// </summary>
        public static byte SplitAtFirstMatch(ref NativeString text, ref NativeString head, ref NativeString tail, uint encoding)
        {
            BytePointer none = BytePointer.FromValue(null);
            // Index of the first character from the line-break set, matched positively (flag 1).
            UInt32 index = FindPatternForward(text.Bytes, text.ByteLength, ref GetLineBreaks(encoding), 1, none, encoding);

            BytePointer end;

            if (index == uint.MaxValue)
            {
                ref BytePointer headBytes = ref head.Bytes;
                headBytes = text.Bytes;

                head.ByteLength = text.ByteLength;

                end = BytePointer.Add(ref text.Bytes, (int)text.ByteLength);
                tail.Bytes = end;
                tail.ByteLength = 0u;

                return 0;
            }

            // From here head ends at the break; the steps below decide how many bytes the break
            // itself takes.
            NativeString remainder; remainder = default(NativeString);

            ref NativeString separator = ref GetCarriageReturn(encoding);
            ref BytePointer headStart = ref head.Bytes;
            headStart = text.Bytes;

            head.ByteLength = index;

            BytePointer splitPoint = BytePointer.Add(ref text.Bytes, (int)index);
            remainder.Bytes = splitPoint;
            remainder.ByteLength = text.ByteLength - index;

            UInt32 width = CountCharsWith(remainder.Bytes, encoding);

            BytePointer next;

            // When the break equals the separator string and the next character equals the
            // follower, index moves over the follower so the pair is skipped as one break. If the
            // separator is "\r" and the follower "\n", "ab\r\ncd" gives index 2, then 3. The tail
            // then starts at 3 + 1 = 4 with length 6 - 3 - 1 = 2, which is "cd".
            if (CompareStrings(remainder.Bytes, width, separator.Bytes, separator.ByteLength, 0, encoding) == 0)
            {
                ref NativeString follower = ref GetLineFeed(encoding);
                next = BytePointer.Add(ref remainder.Bytes, (int)width);
                remainder.Bytes = next;
                remainder.ByteLength = remainder.ByteLength - width;

                // This length test keeps a separator at the very end of text from reading past it.
                if (remainder.ByteLength > 0u)
                {
                    width = CountCharsWith(remainder.Bytes, encoding);

                    if (CompareStrings(remainder.Bytes, width, follower.Bytes, follower.ByteLength, 0, encoding) == 0)
                    {
                        index = index + follower.ByteLength;
                    }
                }
            }

            // The skip always uses the separator's length, whichever break was found, so any other
            // break character is taken to have that same byte length.
            BytePointer tailBase = BytePointer.Add(ref text.Bytes, (int)index);
            BytePointer tailStart = BytePointer.Add(ref tailBase, (int)separator.ByteLength);
            tail.Bytes = tailStart;
            tail.ByteLength = text.ByteLength - index - separator.ByteLength;

            return tail.ByteLength == 0u ? (byte)0 : (byte)1;
        }

        /// <summary>
        /// Reads one field from text, starting where FindFirst reports on the blanks set. A field
        /// that opens with a quote runs to the closing quote; a bare field runs to the next blank
        /// outside quoted runs. field and rest are views into text, and isEmpty is 1 only when
        /// FindFirst found nothing. The result is 0 when CountMatchesLimit finds no end for a
        /// quoted field or when FindNextSpanRange reports an unclosed quote; it is 1 otherwise.
        /// </summary>
        public static byte ReadQuotedField(ref NativeString text, ref NativeString field, ref NativeString rest, ref byte isEmpty, uint encoding)
        {
            uint index = FindFirst(ref text, ref GetBlanks(encoding), encoding);

            // Nothing to read, so both outputs become empty views at the end of text.
            if (index == uint.MaxValue)
            {
                BytePointer fieldEnd = BytePointer.Add(ref text.Bytes, (int)text.ByteLength);
                field.Bytes = fieldEnd;
                field.ByteLength = 0u;

                BytePointer restEnd = BytePointer.Add(ref text.Bytes, (int)text.ByteLength);
                rest.Bytes = restEnd;
                rest.ByteLength = 0u;

                isEmpty = 1;

                return 1;
            }

            // The quote string is built in its own 32-byte storage through SetFromString, so its
            // bytes follow the chosen encoding.
            BufferPointer quoteStorage = new BufferPointer(32u);
            NativeString quoteString; quoteString = default(NativeString);

            BytePointer quoteBytes = BufferPointer.ToBytePointer(ref quoteStorage);
            quoteString.Bytes = quoteBytes;
            SetFromString(ref quoteString, "\"", encoding);

            ref NativeString quote = ref quoteString;
            // NativeString is a struct, so field starts as a copy of the text view; the length
            // changes below trim only this copy.
            field = text;

            Advance(ref field, index);
            UInt32 width = CountCharsWith(field.Bytes, encoding);

            // Quoted case: the opening quote is stepped over, the field is everything before the
            // index CountMatchesLimit returns, and rest starts just after the closing quote. For
            // text "\"a b\" c" with one-byte characters, where FindFirst gives 0 and
            // CountMatchesLimit gives 3, field is "a b" of length 3. rest is " c", of length 6 - 4
            // = 2.
            if (CompareStrings(field.Bytes, width, quote.Bytes, quote.ByteLength, 0, encoding) == 0)
            {
                Advance(ref field, width);
                index = CountMatchesLimit(ref field, ref quote, encoding);

                if (index == uint.MaxValue)
                {
                    return 0;
                }

                BytePointer afterQuote = BytePointer.Add(ref field.Bytes, (int)(index + quote.ByteLength));
                rest.Bytes = afterQuote;
                rest.ByteLength = field.ByteLength - (index + quote.ByteLength);

                field.ByteLength = index;

                isEmpty = 0;

                return 1;
            }

            // Bare case: the field ends at the first blank outside quoted runs, and quoteIndex
            // receives the lastIndex of FindSpanCoreRange.
            UInt32 quoteIndex = 0u;
            index = FindNextSpanRange(ref field, ref GetBlanks(encoding), ref quote, ref quoteIndex, encoding);

            if (index == uint.MaxValue)
            {
                // No blank plus an unclosed quote inside the field is a failure. No blank and no
                // open quote means the field runs to the end of text.
                if (quoteIndex != uint.MaxValue)
                {
                    return 0;
                }

                BytePointer fieldEnd = BytePointer.Add(ref field.Bytes, (int)field.ByteLength);
                rest.Bytes = fieldEnd;
                rest.ByteLength = 0u;

                isEmpty = 0;

                return 1;
            }

            // rest begins at the blank that ended the field, so that blank is still in rest for
            // the next read.
            BytePointer restStart = BytePointer.Add(ref field.Bytes, (int)index);
            rest.Bytes = restStart;
            rest.ByteLength = field.ByteLength - index;

            field.ByteLength = index;

            isEmpty = 0;

            return 1;
        }

        /// <summary>
        /// Default-encoding form of AssignBytesWithMode.
        /// </summary>
        public static void AssignBytes(ref NativeString target, BytePointer bytes)
        {
            AssignBytesWithMode(ref target, bytes, NativeString.EncodingKind);
        }

        /// <summary>
        /// Points target at bytes and takes its length from FindPatternBackward, which looks for
        /// the encoding's terminator. The limit passed is uint.MaxValue, so only where the
        /// terminator is reported bounds the length.
        /// </summary>
        public static void AssignBytesWithMode(ref NativeString target, BytePointer bytes, uint encoding)
        {
            target.Bytes = bytes;

            BytePointer none = BytePointer.FromValue(null);
            BytePointer terminator = GetTerminator(encoding);

            target.ByteLength = FindPatternBackward(bytes, uint.MaxValue, terminator, 1, none, encoding);
        }

        /// <summary>
        /// Default-encoding form of TrimToken.
        /// </summary>
        public static void AssignSlice(ref NativeString text, ref NativeString token)
        {
            TrimToken(ref text, ref token, NativeString.EncodingKind);
        }

        /// <summary>
        /// Sets token to text without the leading and trailing characters of the blanks set. The
        /// start comes from FindPatternForward with flag 0. The end is the last non-blank from
        /// FindLastCore with flag 0, plus that character's width. If blanks holds a space, "  12 "
        /// ends at 3 + 1 = 4, and with start 2 the token is "12". When the forward search reports
        /// nothing, token is empty at the start of text.
        /// </summary>
        public static void TrimToken(ref NativeString text, ref NativeString token, uint encoding)
        {
            ref NativeString blanks = ref GetBlanks(encoding);
            BytePointer none = BytePointer.FromValue(null);
            UInt32 start = FindPatternForward(text.Bytes, text.ByteLength, ref blanks, 0, none, encoding);

            if (start == uint.MaxValue)
            {
                ref BytePointer tokenBytes = ref token.Bytes;
                tokenBytes = text.Bytes;

                token.ByteLength = 0u;
            }
            else
            {
                uint end = FindLastCore(ref text, ref blanks, 0, encoding);

                BytePointer last = BytePointer.Add(ref text.Bytes, (int)end);

                end = end + CountCharsWith(last, encoding);

                BytePointer first = BytePointer.Add(ref text.Bytes, (int)start);
                token.Bytes = first;
                token.ByteLength = end - start;
            }
        }

        /// <summary>
        /// Parses one digit character, not a whole number: TryParseDigitCore accepts only a single
        /// byte from '0' to '9'.
        /// </summary>
        public static byte TryParseUInt(BytePointer bytes, uint length, ref uint value)
        {
            return TryParseDigitCore(bytes, length, ref value);
        }

        /// <summary>
        /// Same call as TryParseUInt.
        /// </summary>
        public static byte TryParseUIntDefault(BytePointer bytes, uint length, ref uint value)
        {
            return TryParseDigitCore(bytes, length, ref value);
        }

        /// <summary>
        /// One UTF-16 digit with the zero byte second, the little-endian order.
        /// </summary>
        public static byte TryParseUIntStrict(BytePointer bytes, uint length, ref uint value)
        {
            return TryParseDigitWide(bytes, length, ref value, 1);
        }

        /// <summary>
        /// One UTF-16 digit with the zero byte first, the big-endian order.
        /// </summary>
        public static byte TryParseUIntLoose(BytePointer bytes, uint length, ref uint value)
        {
            return TryParseDigitWide(bytes, length, ref value, 0);
        }

        /// <summary>
        /// Parses one character with the decoder that GetDecodeFunc returns for encoding.
        /// TryParseUIntRadix calls this once per character.
        /// </summary>
        public static byte TryParseDigits(BytePointer bytes, uint length, ref uint value, uint encoding)
        {
            byte result = GetDecodeFunc(encoding)(bytes, length, ref value);

            return result;
        }

        /// <summary>
        /// Returns 1 only for a single byte that is an ASCII letter: 65 to 90 are 'A' to 'Z' and 97
        /// to 122 are 'a' to 'z'. Any other length gives 0.
        /// </summary>
        public static byte IsSingleLetter(BytePointer bytes, uint length)
        {
            if (length != 1u)
            {
                return 0;
            }

            byte letter = bytes[0];

            if ((65 <= letter && letter <= 90)
                || (97 <= letter && letter <= 122))
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Same test as IsSingleLetter.
        /// </summary>
        public static byte IsSingleLetterOnly(BytePointer bytes, uint length)
        {
            return IsSingleLetter(bytes, length);
        }

        /// <summary>
        /// Same test as IsSingleLetter.
        /// </summary>
        public static byte IsSingleLetterCheck(BytePointer bytes, uint length)
        {
            return IsSingleLetter(bytes, length);
        }

        /// <summary>
        /// Tests one UTF-16 code unit in little-endian order, letter byte first.
        /// </summary>
        public static byte IsTwoLetterWord(BytePointer bytes, uint length)
        {
            return IsTwoLetterWordAt(bytes, length, 1);
        }

        /// <summary>
        /// Big-endian form: zero byte first, letter byte second.
        /// </summary>
        public static byte IsTwoLetterWordAlt(BytePointer bytes, uint length)
        {
            return IsTwoLetterWordAt(bytes, length, 0);
        }

        /// <summary>
        /// Returns 1 when two bytes form one UTF-16 code unit whose high byte is zero and whose low
        /// byte is an ASCII letter. With littleEndian set, the zero is expected at index 1, so 'A'
        /// as 0x41, 0x00 passes. With littleEndian 0, the same bytes fail because index 0 is not
        /// zero.
        /// </summary>
        public static byte IsTwoLetterWordAt(BytePointer bytes, uint length, byte littleEndian)
        {
            if (length != 2u)
            {
                return 0;
            }

            byte zeroIndex;

            zeroIndex = ((littleEndian == 0) ? (byte)0 : (byte)1);

            if (bytes[zeroIndex] != 0)
            {
                return 0;
            }

            byte letterIndex;

            letterIndex = ((littleEndian == 0) ? (byte)1 : (byte)0);

            byte letter = bytes[letterIndex];

            if ((65 <= letter && letter <= 90)
                || (97 <= letter && letter <= 122))
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Returns what the function from GetEncodeFunc(encoding) reports for the bytes; no other
        /// check is made here.
        /// </summary>
        public static byte TestCharClass(BytePointer bytes, uint length, uint encoding)
        {
            byte result = GetEncodeFunc(encoding)(bytes, length);

            return result;
        }

        /// <summary>
        /// Default-encoding form of TryParseUIntRadix.
        /// </summary>
        public static byte TryReadUInt(ref NativeString text, ref uint value)
        {
            byte result = TryParseUIntRadix(ref text, ref value, NativeString.EncodingKind);

            return result;
        }

        /// <summary>
        /// Parses a decimal number after trimming blanks. Each character must pass TryParseDigits,
        /// and the running value is multiplied by 10 before the digit is added, so "42" gives 4,
        /// then 4 * 10 + 2 = 42. value is written only on success. An empty token after trimming,
        /// or any non-digit, gives 0 and leaves value as it was.
        /// </summary>
        public static byte TryParseUIntRadix(ref NativeString text, ref uint value, uint encoding)
        {
            uint digit = 0u;
            NativeString token = new NativeString();

            TrimToken(ref text, ref token, encoding);

            if (token.ByteLength == 0u)
            {
                return 0;
            }

            uint result = 0u; uint offset = 0u;

            while (offset < token.ByteLength)
            {
                BytePointer current = new BytePointer();
                current = BytePointer.Add(ref token.Bytes, (int)offset);

                // Working per character lets multi-byte digits, such as UTF-16 units, be taken
                // whole by TryParseDigits.
                uint width = CountCharsWith(current, encoding);

                if (TryParseDigits(current, width, ref digit, encoding) == 0)
                {
                    return 0;
                }

                offset = offset + width;

                result = result * 10u;
                result = result + digit;
            }

            value = result;

            return 1;
        }

        /// <summary>
        /// Default-encoding form of TryParseULongRadix.
        /// </summary>
        public static byte TryReadULong(ref NativeString text, ref ulong value)
        {
            byte result = TryParseULongRadix(ref text, ref value, NativeString.EncodingKind);

            return result;
        }

        /// <summary>
        /// Same loop as TryParseUIntRadix with a ulong accumulator. Each digit still arrives as a
        /// uint from TryParseDigits and is widened when added.
        /// </summary>
        public static byte TryParseULongRadix(ref NativeString text, ref ulong value, uint encoding)
        {
            uint digit = 0u;
            NativeString token = new NativeString();

            TrimToken(ref text, ref token, encoding);

            if (token.ByteLength == 0u)
            {
                return 0;
            }

            ulong result = 0ul; uint offset = 0u;

            while (offset < token.ByteLength)
            {
                BytePointer current = new BytePointer();
                current = BytePointer.Add(ref token.Bytes, (int)offset);

                uint width = CountCharsWith(current, encoding);

                if (TryParseDigits(current, width, ref digit, encoding) == 0)
                {
                    return 0;
                }

                offset = offset + width;

                result = result * 10ul;
                result = result + digit;
            }

            value = result;

            return 1;
        }

        /// <summary>
        /// Default-encoding form of AppendBytesChecked.
        /// </summary>
        public static byte AppendBytes(ref NativeString text, BufferPointer destination, uint capacity)
        {
            byte result = AppendBytesChecked(ref text, destination, capacity, NativeString.EncodingKind);

            return result;
        }

        /// <summary>
        /// Copies text into destination followed by the encoding's terminator, giving a terminated
        /// copy outside any StringBuffer. The check counts the terminator: 5 bytes of text with a
        /// 1-byte terminator need capacity 6. With capacity 5 nothing is written and the result is
        /// 0.
        /// </summary>
        public static byte AppendBytesChecked(ref NativeString text, BufferPointer destination, uint capacity, uint encoding)
        {
            BytePointer terminator = GetTerminator(encoding);
            UInt32 terminatorLength = CountCharsWith(terminator, encoding);

            if (text.ByteLength + terminatorLength > capacity)
            {
                return 0;
            }

            BufferPointer.CopyFromBytes(ref text.Bytes, ref destination, (int)text.ByteLength);

            BufferPointer end = BufferPointer.Add(ref destination, (int)text.ByteLength);
            BufferPointer.CopyFromBytes(ref terminator, ref end, (int)terminatorLength);

            return 1;
        }

        /// <summary>
        /// Picks the separator from NativeString.PlatformKind, then splits with SplitPathCore: 0
        /// uses GetPathSeparator and any other value uses GetAltSeparator.
        /// </summary>
        public static void SplitPathDefault(ref NativeString path, ref NativeString directory, ref NativeString name)
        {
            if (NativeString.PlatformKind == 0u)
            {
                SplitPathWithFirst(ref path, ref directory, ref name);
                return;
            }

            SplitPathWithSecond(ref path, ref directory, ref name);
        }

        /// <summary>
        /// Same platform choice as SplitPathDefault, with the caller's encoding.
        /// </summary>
        public static void SplitPathWithWidth(ref NativeString path, ref NativeString directory, ref NativeString name, uint encoding)
        {
            if (NativeString.PlatformKind == 0u)
            {
                SplitPathWithWidthFirst(ref path, ref directory, ref name, encoding);
                return;
            }

            SplitPathWithWidthSecond(ref path, ref directory, ref name, encoding);
        }

        /// <summary>
        /// Splits at the last GetPathSeparator character, in the default encoding.
        /// </summary>
        public static void SplitPathWithFirst(ref NativeString path, ref NativeString directory, ref NativeString name)
        {
            BytePointer separator = GetPathSeparator(NativeString.EncodingKind);
            SplitPathCore(ref path, ref directory, ref name, separator, NativeString.EncodingKind);
        }

        /// <summary>
        /// Splits at the last GetAltSeparator character, in the default encoding.
        /// </summary>
        public static void SplitPathWithSecond(ref NativeString path, ref NativeString directory, ref NativeString name)
        {
            BytePointer separator = GetAltSeparator(NativeString.EncodingKind);
            SplitPathCore(ref path, ref directory, ref name, separator, NativeString.EncodingKind);
        }

        /// <summary>
        /// Splits at the last GetPathSeparator character in the caller's encoding.
        /// </summary>
        public static void SplitPathWithWidthFirst(ref NativeString path, ref NativeString directory, ref NativeString name, uint encoding)
        {
            BytePointer separator = GetPathSeparator(encoding);
            SplitPathCore(ref path, ref directory, ref name, separator, encoding);
        }

        /// <summary>
        /// Splits at the last GetAltSeparator character in the caller's encoding.
        /// </summary>
        public static void SplitPathWithWidthSecond(ref NativeString path, ref NativeString directory, ref NativeString name, uint encoding)
        {
            BytePointer separator = GetAltSeparator(encoding);
            SplitPathCore(ref path, ref directory, ref name, separator, encoding);
        }

        /// <summary>
        /// Same platform choice as SplitPathDefault; SplitSuffixCore then splits the file part
        /// again at its last dot.
        /// </summary>
        public static void SplitSuffixDefault(ref NativeString path, ref NativeString directory, ref NativeString name, ref NativeString suffix)
        {
            if (NativeString.PlatformKind == 0u)
            {
                SplitSuffixFirst(ref path, ref directory, ref name, ref suffix);
                return;
            }

            SplitSuffixSecond(ref path, ref directory, ref name, ref suffix);
        }

        public static void SplitSuffixFirst(ref NativeString path, ref NativeString directory, ref NativeString name, ref NativeString suffix)
        {
            BytePointer separator = GetPathSeparator(NativeString.EncodingKind);
            SplitSuffixCore(ref path, ref directory, ref name, ref suffix, separator, NativeString.EncodingKind);
        }

        public static void SplitSuffixSecond(ref NativeString path, ref NativeString directory, ref NativeString name, ref NativeString suffix)
        {
            BytePointer separator = GetAltSeparator(NativeString.EncodingKind);
            SplitSuffixCore(ref path, ref directory, ref name, ref suffix, separator, NativeString.EncodingKind);
        }

        /// <summary>
        /// Uses GetPathSeparator whatever the platform kind; SplitSuffixWithWidthSecond is the
        /// GetAltSeparator form.
        /// </summary>
        public static void SplitSuffixWithWidth(ref NativeString path, ref NativeString directory, ref NativeString name, ref NativeString suffix, uint encoding)
        {
            BytePointer separator = GetPathSeparator(encoding);
            SplitSuffixCore(ref path, ref directory, ref name, ref suffix, separator, encoding);
        }

        /// <summary>
        /// GetAltSeparator form of SplitSuffixWithWidth.
        /// </summary>
        public static void SplitSuffixWithWidthSecond(ref NativeString path, ref NativeString directory, ref NativeString name, ref NativeString suffix, uint encoding)
        {
            BytePointer separator = GetAltSeparator(encoding);
            SplitSuffixCore(ref path, ref directory, ref name, ref suffix, separator, encoding);
        }

        /// <summary>
        /// Detaches the buffer from its storage with a null pointer and zero length and capacity.
        /// The storage itself is not released here.
        /// </summary>
        public static void ResetBuffer(ref StringBuffer buffer)
        {
            BufferPointer empty = BufferPointer.FromValue(null);

            buffer.Data = empty;
            buffer.Length = 0u;
            buffer.Capacity = 0u;
        }

        /// <summary>
        /// Adopts storage the caller provides. length counts the bytes already in use, and capacity
        /// is the writable total that every append below checks against.
        /// </summary>
        public static void InitBuffer(ref StringBuffer buffer, BufferPointer data, uint length, uint capacity)
        {
            buffer.Data = data;
            buffer.Length = length;
            buffer.Capacity = capacity;
        }

        /// <summary>
        /// Exchanges storage, length and capacity field by field; only the descriptors move and no
        /// bytes are copied.
        /// </summary>
        public static void SwapBuffers(ref StringBuffer first, ref StringBuffer second)
        {
            BufferPointer data = first.Data;
            first.Data = second.Data;
            second.Data = data;

            uint size = first.Length;
            first.Length = second.Length;
            second.Length = size;

            size = first.Capacity;
            first.Capacity = second.Capacity;
            second.Capacity = size;
        }

        /// <summary>
        /// Gives a view of the used part, Length bytes rather than Capacity, sharing the buffer's
        /// storage, so later writes to the buffer show through the slice.
        /// </summary>
        public static void GetBufferSlice(ref StringBuffer buffer, ref NativeString slice)
        {
            BytePointer bytes = BufferPointer.ToBytePointer(ref buffer.Data);
            slice.Bytes = bytes;
            slice.ByteLength = buffer.Length;
        }

        /// <summary>
        /// Copies the buffer's content plus a terminator into a separate destination of the given
        /// capacity, leaving the buffer untouched. The length check counts the terminator, as in
        /// AppendBytesChecked.
        /// </summary>
        public static byte TryAppendChunk(ref StringBuffer buffer, BufferPointer destination, uint capacity)
        {
            BytePointer terminator = GetTerminator(NativeString.EncodingKind);
            UInt32 terminatorLength = GetByteCountFunc(NativeString.EncodingKind)(terminator);

            if (buffer.Length + terminatorLength > capacity)
            {
                return 0;
            }

            BytePointer source = BufferPointer.ToBytePointer(ref buffer.Data);
            BufferPointer.CopyFromBytes(ref source, ref destination, (int)buffer.Length);

            BufferPointer end = BufferPointer.Add(ref destination, (int)buffer.Length);
            BufferPointer.CopyFromBytes(ref terminator, ref end, (int)terminatorLength);

            return 1;
        }

        /// <summary>
        /// Writes value into every byte from Length up to Capacity without changing Length, so the
        /// content is kept. With Length 3 and Capacity 8, bytes 3 to 7 are filled.
        /// </summary>
        public static void FillBuffer(ref StringBuffer buffer, byte value)
        {
            for (uint index = buffer.Length; index < buffer.Capacity; index = index + 1u)
            {
                buffer.Data[(int)index] = value;
            }
        }

        /// <summary>
        /// Default-encoding form of TryAppendNulWidth.
        /// </summary>
        public static byte TryAppendNul(ref StringBuffer buffer)
        {
            byte result = TryAppendNulWidth(ref buffer, NativeString.EncodingKind);

            return result;
        }

        /// <summary>
        /// Places the terminator right after the content without counting it in Length, so the next
        /// append writes over it. The check still needs room for the terminator within Capacity.
        /// </summary>
        public static byte TryAppendNulWidth(ref StringBuffer buffer, uint encoding)
        {
            BytePointer terminator = GetTerminator(encoding);
            UInt32 terminatorLength = GetByteCountFunc(encoding)(terminator);

            if (buffer.Length + terminatorLength > buffer.Capacity)
            {
                return 0;
            }

            buffer.Data[(int)buffer.Length] = 0;

            BufferPointer end = BufferPointer.Add(ref buffer.Data, (int)buffer.Length);
            BufferPointer.CopyFromBytes(ref terminator, ref end, (int)terminatorLength);

            return 1;
        }

        /// <summary>
        /// Replaces the content with source. Length is zeroed before the capacity test, so a source
        /// that does not fit leaves the buffer empty rather than with its old content.
        /// </summary>
        public static byte TryAssignFrom(ref StringBuffer buffer, ref NativeString source)
        {
            buffer.Length = 0u;

            if (source.ByteLength > buffer.Capacity)
            {
                return 0;
            }

            BytePointer bytes = source.Bytes;
            BufferPointer.CopyFromBytes(ref bytes, ref buffer.Data, (int)source.ByteLength);

            buffer.Length = source.ByteLength;

            return 1;
        }

        /// <summary>
        /// Appends other's content after the used part. If capacity is short, nothing is written
        /// and Length is unchanged.
        /// </summary>
        public static byte TryAppendBuffer(ref StringBuffer buffer, ref StringBuffer other)
        {
            if (buffer.Length + other.Length > buffer.Capacity)
            {
                return 0;
            }

            BufferPointer end = BufferPointer.Add(ref buffer.Data, (int)buffer.Length);
            BytePointer bytes = BufferPointer.ToBytePointer(ref other.Data);
            BufferPointer.CopyFromBytes(ref bytes, ref end, (int)other.Length);

            buffer.Length = buffer.Length + other.Length;

            return 1;
        }

        /// <summary>
        /// Appends a slice. With Length 4 and Capacity 8, a 4-byte slice fits exactly, while a
        /// 5-byte one is refused and the buffer is left as it was.
        /// </summary>
        public static byte TryAppendSlice(ref StringBuffer buffer, ref NativeString slice)
        {
            if (buffer.Length + slice.ByteLength > buffer.Capacity)
            {
                return 0;
            }

            BufferPointer end = BufferPointer.Add(ref buffer.Data, (int)buffer.Length);
            BytePointer bytes = slice.Bytes;
            BufferPointer.CopyFromBytes(ref bytes, ref end, (int)slice.ByteLength);

            buffer.Length = buffer.Length + slice.ByteLength;

            return 1;
        }

        /// <summary>
        /// Sets the content to first, then appends second. If first does not fit, the buffer ends
        /// empty; if only second fails, the buffer holds first alone.
        /// </summary>
        public static byte TryAssignAndAppend(ref StringBuffer buffer, ref NativeString first, ref NativeString second)
        {
            if (TryAssignFrom(ref buffer, ref first) == 0)
            {
                return 0;
            }

            if (TryAppendSlice(ref buffer, ref second) == 0)
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Appends first, then second. When second does not fit, first stays appended and the
        /// result is still 0.
        /// </summary>
        public static byte TryAppendTwoSlices(ref StringBuffer buffer, ref NativeString first, ref NativeString second)
        {
            if (TryAppendSlice(ref buffer, ref first) == 0)
            {
                return 0;
            }

            if (TryAppendSlice(ref buffer, ref second) == 0)
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Appends the first count bytes of slice whatever its ByteLength, so count must not exceed
        /// the slice's length. TidyPathCore uses this to copy a prefix, or one segment with its
        /// separator.
        /// </summary>
        public static byte TryAppendCount(ref StringBuffer buffer, ref NativeString slice, uint count)
        {
            if (buffer.Length + count > buffer.Capacity)
            {
                return 0;
            }

            BufferPointer end = BufferPointer.Add(ref buffer.Data, (int)buffer.Length);
            BytePointer bytes = slice.Bytes;
            BufferPointer.CopyFromBytes(ref bytes, ref end, (int)count);

            buffer.Length = buffer.Length + count;

            return 1;
        }

        /// <summary>
        /// Default-encoding form of TryAppendPointerWidth.
        /// </summary>
        public static byte TryAppendPointer(ref StringBuffer buffer, BytePointer bytes)
        {
            byte result = TryAppendPointerWidth(ref buffer, bytes, NativeString.EncodingKind);

            return result;
        }

        /// <summary>
        /// The byte count from GetByteCountFunc(encoding) sets both the capacity check and how many
        /// bytes are copied from the pointer.
        /// </summary>
        public static byte TryAppendPointerWidth(ref StringBuffer buffer, BytePointer bytes, uint encoding)
        {
            UInt32 count = GetByteCountFunc(encoding)(bytes);

            if (buffer.Length + count > buffer.Capacity)
            {
                return 0;
            }

            BufferPointer end = BufferPointer.Add(ref buffer.Data, (int)buffer.Length);
            BufferPointer.CopyFromBytes(ref bytes, ref end, (int)count);

            buffer.Length = buffer.Length + count;

            return 1;
        }

        /// <summary>
        /// Writes replacement over each match in place and continues searching after the written
        /// bytes, or after the match when replacement is empty. The buffer length never changes, so
        /// replacement is expected to be no longer than the match.
        /// </summary>
        public static void RemoveOccurrences(ref StringBuffer buffer, ref NativeString search, ref NativeString replacement)
        {
            // remaining is a moving view over the part of the buffer not yet searched; it starts
            // as the whole content.
            NativeString remaining = default(NativeString);

            GetBufferSlice(ref buffer, ref remaining);

            while (remaining.ByteLength > 0u)
            {
                UInt32 index = IndexOfBuffer(ref remaining, ref search);

                if (index == uint.MaxValue)
                {
                    break;
                }

                BytePointer match = BytePointer.Add(ref remaining.Bytes, (int)index);

                BufferPointer target = BufferPointer.FromBytePointer(ref match);

                BufferPointer.CopyFromBytes(ref replacement.Bytes, ref target, (int)replacement.ByteLength);

                // Skipping by the written length keeps replaced bytes from being searched again.
                // With "aXXbXX", search "XX" and replacement "YY", matches at 1 and 4 are
                // overwritten, giving "aYYbYY" at the same length. With an empty replacement
                // nothing is written, the step is the search length, and the content stays as it
                // was.
                uint step = replacement.ByteLength != 0u ? replacement.ByteLength : search.ByteLength;

                BytePointer next = BytePointer.Add
                (
                    ref remaining.Bytes,
                    (int)(index + step)
                );
                remaining.Bytes = next;

                remaining.ByteLength = remaining.ByteLength - (index + step);
            }
        }

        /// <summary>
        /// Chooses the separator by NativeString.PlatformKind. 0 leads through TidyPathIntoNarrow
        /// to GetBackslash; any other value leads through TidyPathIntoFixed to GetSlash.
        /// </summary>
        public static byte TidyPathInto(ref NativeString source, ref StringBuffer output)
        {
            byte result;
            if (NativeString.PlatformKind == 0u)
            {
                result = TidyPathIntoDefault(ref source, ref output);
                return result;
            }

            result = TidyPathIntoWide(ref source, ref output);
            return result;
        }

        /// <summary>
        /// Default-encoding path to the backslash form.
        /// </summary>
        public static byte TidyPathIntoDefault(ref NativeString source, ref StringBuffer output)
        {
            byte result = TidyPathIntoNarrow(ref source, ref output, NativeString.EncodingKind);

            return result;
        }

        /// <summary>
        /// Default-encoding path to the slash form.
        /// </summary>
        public static byte TidyPathIntoWide(ref NativeString source, ref StringBuffer output)
        {
            byte result = TidyPathIntoFixed(ref source, ref output, NativeString.EncodingKind);

            return result;
        }

        /// <summary>
        /// Runs TidyPathCore with the GetBackslash string as separator.
        /// </summary>
        public static byte TidyPathIntoNarrow(ref NativeString source, ref StringBuffer output, uint encoding)
        {
            byte result = TidyPathCore(ref source, ref output, ref GetBackslash(encoding), encoding);

            return result;
        }

        /// <summary>
        /// Runs TidyPathCore with the GetSlash string as separator.
        /// </summary>
        public static byte TidyPathIntoFixed(ref NativeString source, ref StringBuffer output, uint encoding)
        {
            byte result = TidyPathCore(ref source, ref output, ref GetSlash(encoding), encoding);

            return result;
        }

        /// <summary>
        /// Rewrites source into output, dropping current-directory segments and letting each parent
        /// segment remove the segment written before it. Segment ends are found with
        /// GetPathSeparator. separator supplies the lengths, the string appended after a kept
        /// parent segment, and the character looked for when backing up. Returns 1 on success.
        /// Returns 0 when output runs out of room, or when a parent segment would climb above a
        /// drive-style prefix.
        /// </summary>
        public static byte TidyPathCore(ref NativeString source, ref StringBuffer output, ref NativeString separator, uint encoding)
        {
            StringBuffer target = new StringBuffer();

            NativeString rest = new NativeString();

            ref NativeString skipSegment = ref GetCurrentSegment(encoding);
            ref NativeString parentSegment = ref GetParentSegment(encoding);

            output.Length = 0u;
            // target is a working copy of output that shares its storage. Its start moves past
            // parts that must never be removed, the prefix and leading parent segments, and
            // output.Length counts those parts. The final length is output.Length plus
            // target.Length.
            target = output;

            rest.Bytes = source.Bytes;
            rest.ByteLength = source.ByteLength;

            // A drive-style prefix is the first character, a second character equal to GetColon's
            // string, and separator.ByteLength more bytes. The bytes after the colon are copied
            // without being compared to the separator. If GetColon gives ":", "C:\a" with one-byte
            // characters yields a prefix "C:\" of length 3.
            uint prefixLength = 0u;

            if (source.ByteLength > 0u)
            {
                uint firstWidth = CountCharsWith(source.Bytes, encoding);

                if (source.ByteLength > firstWidth)
                {
                    BytePointer second = BytePointer.Add(ref source.Bytes, (int)firstWidth);

                    ref NativeString prefixMarker = ref GetColon(encoding);

                    uint secondWidth = CountCharsWith(second, encoding);

                    if (CompareStrings(second, secondWidth, prefixMarker.Bytes, prefixMarker.ByteLength, 0, encoding) == 0
                        && source.ByteLength >= firstWidth + secondWidth + separator.ByteLength)
                    {
                        uint prefixEnd = firstWidth + secondWidth + separator.ByteLength;

                        if (TryAppendCount(ref target, ref source, prefixEnd) == 0)
                        {
                            return 0;
                        }

                        prefixLength = prefixEnd;

                        // The prefix is now fixed: target restarts after it with length 0 and less
                        // capacity, so no parent segment can back up into it.
                        BufferPointer shifted = BufferPointer.Add(ref target.Data, (int)prefixLength);
                        target.Data = shifted;

                        target.Length = target.Length - prefixLength;
                        target.Capacity = target.Capacity - prefixLength;

                        BytePointer afterPrefix = BytePointer.Add(ref source.Bytes, (int)prefixLength);
                        rest.Bytes = afterPrefix;

                        rest.ByteLength = source.ByteLength - prefixLength;
                    }
                }
            }

            // output.Length starts as the prefix length, which is 0 when there is no prefix.
            output.Length = prefixLength;

            for (; ; )
            {
                BytePointer none = BytePointer.FromValue(null);
                BytePointer separatorBytes = GetPathSeparator(encoding);
                // index is used as the length of the next segment before a separator;
                // uint.MaxValue means rest is the last segment.
                UInt32 index = FindPatternBackward(rest.Bytes, rest.ByteLength, separatorBytes, 1, none, encoding);

                // The last segment is appended as it stands, without the segment tests below, and
                // the total length is completed.
                if (index == uint.MaxValue)
                {
                    if (TryAppendSlice(ref target, ref rest) == 0)
                    {
                        return 0;
                    }

                    output.Length = output.Length + target.Length;

                    return 1;
                }

                // A segment equal to the current segment goes straight to the advance, so nothing
                // is written for it. With "/", "." and "..", "a/./b/../c" writes "a/", skips ".",
                // writes "a/b/", backs up to "a/" at "..", and ends as "a/c" of length 3.
                if (index != skipSegment.ByteLength || CompareBuffers(ref rest, ref skipSegment, index, 0, encoding) != 0)
                {
                    if (index == parentSegment.ByteLength && CompareBuffers(ref rest, ref parentSegment, index, 0, encoding) == 0)
                    {
                        NativeString written = default(NativeString);

                        BytePointer writtenBytes = BufferPointer.ToBytePointer(ref target.Data);
                        written.Bytes = writtenBytes;

                        written.ByteLength = target.Length;

                        // Nothing is left to back over. Under a prefix the path would climb above
                        // it, so the result is 0. Otherwise the parent segment and a separator are
                        // kept and target moves past them, so "../x" stays "../x" and a later
                        // parent segment cannot remove it.
                        if (written.ByteLength == 0u)
                        {
                            if (prefixLength != 0u)
                            {
                                return 0;
                            }

                            uint keptLength = parentSegment.ByteLength + separator.ByteLength;

                            if (TryAppendSlice(ref target, ref parentSegment) == 0)
                            {
                                return 0;
                            }

                            if (TryAppendPointerWidth(ref target, separator.Bytes, encoding) == 0)
                            {
                                return 0;
                            }

                            output.Length = output.Length + keptLength;

                            BufferPointer kept = BufferPointer.Add(ref target.Data, (int)keptLength);
                            target.Data = kept;

                            target.Length = target.Length - keptLength;
                            target.Capacity = target.Capacity - keptLength;

                            BytePointer afterParent = BytePointer.Add
                            (
                                ref rest.Bytes,
                                (int)(index + separator.ByteLength)
                            );
                            rest.Bytes = afterParent;

                            rest.ByteLength = rest.ByteLength - (index + separator.ByteLength);

                            continue;
                        }

                        // Backing up: the trailing separator is dropped from the view, the last
                        // remaining separator is found, and Length is cut just after it, or to 0
                        // when only one segment was written. "a/b/" becomes "a/b", and the
                        // separator at 1 gives Length 2, which is "a/".
                        written.ByteLength = written.ByteLength - separator.ByteLength;

                        UInt32 lastSeparator = FindLastOf(ref written, separator.Bytes, encoding);

                        if (lastSeparator == uint.MaxValue)
                        {
                            target.Length = 0u;
                        }
                        else
                        {
                            target.Length = lastSeparator + separator.ByteLength;
                        }
                    }
                    else if (TryAppendCount(ref target, ref rest, index + separator.ByteLength) == 0)
                    {
                        return 0;
                    }
                }

                // Every pass that reaches here moves rest past the segment and its separator; the
                // kept-parent branch does the same itself before continuing.
                BytePointer next = BytePointer.Add
                (
                    ref rest.Bytes,
                    (int)(index + separator.ByteLength)
                );
                rest.Bytes = next;
                rest.ByteLength = rest.ByteLength - (index + separator.ByteLength);
            }
        }

        /// <summary>
        /// Chooses the separator by NativeString.PlatformKind, as TidyPathInto does: 0 uses
        /// GetBackslash and any other value GetSlash.
        /// </summary>
        public static byte MakeRelativePath(ref NativeString basePath, ref NativeString targetPath, ref StringBuffer output)
        {
            byte result;
            if (NativeString.PlatformKind == 0u)
            {
                result = MakeRelativePathDefault(ref basePath, ref targetPath, ref output);
                return result;
            }

            result = MakeRelativePathWide(ref basePath, ref targetPath, ref output);
            return result;
        }

        public static byte MakeRelativePathDefault(ref NativeString basePath, ref NativeString targetPath, ref StringBuffer output)
        {
            byte result = MakeRelativePathNarrow(ref basePath, ref targetPath, ref output, NativeString.EncodingKind);

            return result;
        }

        public static byte MakeRelativePathWide(ref NativeString basePath, ref NativeString targetPath, ref StringBuffer output)
        {
            byte result = MakeRelativePathFixed(ref basePath, ref targetPath, ref output, NativeString.EncodingKind);

            return result;
        }

        /// <summary>
        /// Runs MakeRelativePathCore with the GetBackslash string as separator.
        /// </summary>
        public static byte MakeRelativePathNarrow(ref NativeString basePath, ref NativeString targetPath, ref StringBuffer output, uint encoding)
        {
            byte result = MakeRelativePathCore(ref basePath, ref targetPath, ref output, ref GetBackslash(encoding), encoding);

            return result;
        }

        /// <summary>
        /// Runs MakeRelativePathCore with the GetSlash string as separator.
        /// </summary>
        public static byte MakeRelativePathFixed(ref NativeString basePath, ref NativeString targetPath, ref StringBuffer output, uint encoding)
        {
            byte result = MakeRelativePathCore(ref basePath, ref targetPath, ref output, ref GetSlash(encoding), encoding);

            return result;
        }

        /// <summary>
        /// Writes into output a path from basePath's directory to targetPath. Both paths are walked
        /// segment by segment past their shared leading segments. At the first difference, one
        /// parent segment and separator is written for each separator still left in base, then the
        /// rest of target follows. The part of base after its last separator adds no parent step.
        /// Segment ends are found with GetPathSeparator, while separator gives the advance length.
        /// </summary>
        public static byte MakeRelativePathCore(ref NativeString basePath, ref NativeString targetPath, ref StringBuffer output, ref NativeString separator, uint encoding)
        {
            BytePointer separatorBytes = GetPathSeparator(encoding);

            ref NativeString parentSegment = ref GetParentSegment(encoding);

            NativeString baseRest = new NativeString();

            NativeString targetRest = new NativeString();

            baseRest = basePath;
            targetRest = targetPath;

            // Skips three characters at the front of each path, each step using the width of that
            // path's first character, as for a prefix like "C:\". The skipped characters are not
            // compared.
            for (uint skipped = 0u; skipped < 3u; skipped = skipped + 1u)
            {
                uint baseWidth = CountCharsWith(basePath.Bytes, encoding);

                uint targetWidth = CountCharsWith(targetPath.Bytes, encoding);

                BytePointer baseNext = BytePointer.Add(ref baseRest.Bytes, (int)baseWidth);
                baseRest.Bytes = baseNext;

                baseRest.ByteLength = baseRest.ByteLength - baseWidth;

                BytePointer targetNext = BytePointer.Add(ref targetRest.Bytes, (int)targetWidth);
                targetRest.Bytes = targetNext;

                targetRest.ByteLength = targetRest.ByteLength - targetWidth;
            }

            // output is written from the start and its old content is ignored.
            output.Length = 0u;

            for (; ; )
            {
                BytePointer baseNone = BytePointer.FromValue(null);
                UInt32 baseIndex = FindPatternBackward(baseRest.Bytes, baseRest.ByteLength, separatorBytes, 1, baseNone, encoding);

                BytePointer targetNone = BytePointer.FromValue(null);
                UInt32 targetIndex = FindPatternBackward(targetRest.Bytes, targetRest.ByteLength, separatorBytes, 1, targetNone, encoding);

                // When base has no separator left, what remains of target is the answer, so it is
                // appended as it stands.
                if (baseIndex == uint.MaxValue)
                {
                    return TryAppendSlice(ref output, ref targetRest);
                }

                // Segments differ when target has no separator left, when their lengths differ, or
                // when CompareBuffers with flag 1 reports a difference. Each separator left in
                // base then becomes one parent step.
                if (targetIndex == uint.MaxValue
                    || baseIndex != targetIndex
                    || CompareBuffers(ref baseRest, ref targetRest, baseIndex, 1, encoding) != 0)
                {
                    // With one-byte characters, "\" as separator and ".." as parent, base
                    // "C:\a\b\f.txt" and target "C:\a\c\g.txt" share "a" and differ at "b" and
                    // "c". One "..\" is added for the separator after "b", and the output ends as
                    // "..\c\g.txt".
                    while ((baseIndex = FindPatternBackward(baseRest.Bytes, baseRest.ByteLength, separatorBytes, 1, BytePointer.FromValue(null), encoding)) != uint.MaxValue)
                    {
                        if (TryAppendSlice(ref output, ref parentSegment) == 0)
                        {
                            return 0;
                        }

                        if (TryAppendPointerWidth(ref output, separatorBytes, encoding) == 0)
                        {
                            return 0;
                        }

                        BytePointer baseSkip = BytePointer.Add
                        (
                            ref baseRest.Bytes,
                            (int)(baseIndex + separator.ByteLength)
                        );
                        baseRest.Bytes = baseSkip;

                        baseRest.ByteLength = baseRest.ByteLength - (baseIndex + separator.ByteLength);
                    }

                    return TryAppendSlice(ref output, ref targetRest);
                }

                // Shared segment: both views move past it and its separator, and nothing is
                // written.
                BytePointer baseAfter = BytePointer.Add
                (
                    ref baseRest.Bytes,
                    (int)(baseIndex + separator.ByteLength)
                );
                baseRest.Bytes = baseAfter;

                baseRest.ByteLength = baseRest.ByteLength - (baseIndex + separator.ByteLength);

                BytePointer targetAfter = BytePointer.Add
                (
                    ref targetRest.Bytes,
                    (int)(targetIndex + separator.ByteLength)
                );
                targetRest.Bytes = targetAfter;

                targetRest.ByteLength = targetRest.ByteLength - (targetIndex + separator.ByteLength);
            }
        }

        /// <summary>
        /// Compares with RangesEqual only when NativeString.PlatformKind is 0; any other platform
        /// kind returns 1 without looking at either string.
        /// </summary>
        public static byte StartsWithOrdinal(ref NativeString text, ref NativeString prefix)
        {
            byte result;
            if (NativeString.PlatformKind == 0u)
            {
                result = StartsWithOrdinalDefault(ref text, ref prefix);
                return result;
            }

            result = 1;
            return result;
        }

        public static byte StartsWithOrdinalDefault(ref NativeString text, ref NativeString prefix)
        {
            byte result = RangesEqual(ref text, ref prefix, NativeString.EncodingKind);

            return result;
        }

        /// <summary>
        /// Returns 1 without looking at its arguments.
        /// </summary>
        public static byte IsAlwaysTrue(ref NativeString text, ref NativeString prefix)
        {
            byte result = 1;

            return result;
        }
        /// <summary>
        /// Returns 1 when the character at bytes is in set (match != 0) or not in set (match == 0).
        /// </summary>
        public static byte CharMatchesSet(BytePointer bytes, uint width, ref NativeString set, byte match, uint encoding)
        {
            // StartsWithAt decides membership. The equality of the two truth values then gives 1
            // both for in-set with match 1 and for not-in-set with match 0, such as a letter
            // tested against a blanks set with match 0.
            byte inSet = StartsWithAt(bytes, width, ref set, encoding);

            return (byte)((inSet != 0) == (match != 0) ? 1 : 0);
        }

        public static UInt32 FindSpanCore(BytePointer bytes, uint length, ref NativeString open, byte openMatch, ref NativeString close, byte closeMatch, uint encoding)
        {
            // lastIndex is local here, so callers of this form cannot tell an unclosed quote from
            // reaching the end.
            UInt32 lastIndex = 0u;

            return FindSpanCoreRange(bytes, length, ref open, openMatch, ref close, closeMatch, ref lastIndex, encoding);
        }

        /// <summary>
        /// Returns the byte offset of the first character that matches open, skipping any part
        /// enclosed by two characters that match close (quotes). With no match the result is
        /// uint.MaxValue, and lastIndex tells why: uint.MaxValue when the end was reached, or the
        /// offset of a quote that is never closed.
        /// </summary>
        public static UInt32 FindSpanCoreRange(BytePointer bytes, uint length, ref NativeString open, byte openMatch, ref NativeString close, byte closeMatch, ref UInt32 lastIndex, uint encoding)
        {
            uint offset = 0u;

            while (offset < length)
            {
                BytePointer current = BytePointer.Add(ref bytes, (int)offset);
                uint width = CountCharsWith(current, encoding);

                // A zero width, or a character that runs past length, ends the scan as if the text
                // were used up, so lastIndex becomes uint.MaxValue.
                if (width == 0u || offset + width > length)
                {
                    break;
                }

                // open is tested before close, so a character in both sets is returned as the
                // result rather than opening a quoted run.
                if (CharMatchesSet(current, width, ref open, openMatch, encoding) != 0)
                {
                    lastIndex = offset;
                    return offset;
                }

                // A quoted run closes only at a character equal to the one that opened it, not at
                // any member of close. With close holding both quote marks, the double quote
                // inside 'a"b' is passed over with the run.
                if (CharMatchesSet(current, width, ref close, closeMatch, encoding) != 0)
                {
                    uint quoteStart = offset;
                    uint inner = offset + width;
                    byte closed = 0;

                    while (inner < length)
                    {
                        BytePointer innerChar = BytePointer.Add(ref bytes, (int)inner);
                        uint innerWidth = CountCharsWith(innerChar, encoding);

                        if (innerWidth == 0u || inner + innerWidth > length)
                        {
                            break;
                        }

                        // inner moves past each character before the comparison, so on a match it
                        // already points after the closing quote and scanning resumes there.
                        inner = inner + innerWidth;

                        if (CompareStrings(innerChar, innerWidth, current, width, 0, encoding) == 0)
                        {
                            closed = 1;
                            break;
                        }
                    }

                    if (closed == 0)
                    {
                        lastIndex = quoteStart;
                        return uint.MaxValue;
                    }

                    offset = inner;
                    continue;
                }

                offset = offset + width;
            }

            lastIndex = uint.MaxValue;
            return uint.MaxValue;
        }

        /// <summary>
        /// Returns the byte offset of the last character that is in set (match != 0) or not in
        /// set (match == 0), or uint.MaxValue when there is none.
        /// </summary>
        public static UInt32 FindLastCore(ref NativeString text, ref NativeString set, byte match, uint encoding)
        {
            uint offset = 0u;
            uint found = uint.MaxValue;

            // Scans forward and overwrites found at each match, so the last match wins; a zero
            // width counts as 1 so the loop always moves on. For "a b " with set " " and match 0,
            // found becomes 0, then 2, and 2 is returned.
            while (offset < text.ByteLength)
            {
                BytePointer current = BytePointer.Add(ref text.Bytes, (int)offset);
                uint width = CountCharsWith(current, encoding);

                if (width == 0u)
                {
                    width = 1u;
                }

                if (CharMatchesSet(current, width, ref set, match, encoding) != 0)
                {
                    found = offset;
                }

                offset = offset + width;
            }

            return found;
        }

        /// <summary>
        /// One byte '0' to '9' gives its value.
        /// </summary>
        public static byte TryParseDigitCore(BytePointer bytes, uint length, ref uint value)
        {
            if (length != 1u)
            {
                return 0;
            }

            byte digit = bytes[0];

            if (digit < 0x30 || digit > 0x39)
            {
                return 0;
            }

            // 0x30 is '0', so '7' (0x37) gives 7.
            value = (uint)(digit - 0x30);

            return 1;
        }

        /// <summary>
        /// One UTF-16 unit '0' to '9' gives its value. littleEndian picks the byte that has to be
        /// zero, as in IsTwoLetterWordAt.
        /// </summary>
        public static byte TryParseDigitWide(BytePointer bytes, uint length, ref uint value, byte littleEndian)
        {
            if (length != 2u)
            {
                return 0;
            }

            // With littleEndian 1, bytes 0x35, 0x00 read the zero from index 1 and the digit 0x35
            // from index 0, giving 5.
            byte zero = bytes[(littleEndian == 0) ? 0 : 1];
            byte digit = bytes[(littleEndian == 0) ? 1 : 0];

            if (zero != 0 || digit < 0x30 || digit > 0x39)
            {
                return 0;
            }

            value = (uint)(digit - 0x30);

            return 1;
        }

        /// <summary>
        /// Splits path after its last separator: directory keeps the separator, name is the rest.
        /// With no separator, directory is empty and name is the whole path.
        /// </summary>
        public static void SplitPathCore(ref NativeString path, ref NativeString directory, ref NativeString name, BytePointer separator, uint encoding)
        {
            // Working from a copy of the path view lets directory or name be the same variable as
            // path and still be computed from the original view.
            NativeString text = path;
            uint index = FindLastOf(ref text, separator, encoding);
            // cut includes the separator's width, so "dir/file" with "/" at 3 gives cut 4,
            // directory "dir/" and name "file". Without a separator cut is 0, and both outputs are
            // views into path's bytes.
            uint cut = (index == uint.MaxValue) ? 0u : index + CountCharsWith(separator, encoding);

            directory.Bytes = text.Bytes;
            directory.ByteLength = cut;

            name.Bytes = BytePointer.Add(ref text.Bytes, (int)cut);
            name.ByteLength = text.ByteLength - cut;
        }

        /// <summary>
        /// Splits path into directory (with its separator), base name and suffix. The suffix
        /// starts at the last '.' of the file name and is empty when there is none.
        /// </summary>
        public static void SplitSuffixCore(ref NativeString path, ref NativeString directory, ref NativeString name, ref NativeString suffix, BytePointer separator, uint encoding)
        {
            NativeString fileName = default(NativeString);

            SplitPathCore(ref path, ref directory, ref fileName, separator, encoding);

            // GetCurrentSegment's bytes serve as the dot, searched in the file part only, so a dot
            // in a directory name is ignored. "d.x/a.tar.gz" gives name "a.tar" and suffix ".gz";
            // ".bashrc" gives an empty name and suffix ".bashrc".
            uint dot = FindLastOf(ref fileName, GetCurrentSegment(encoding).Bytes, encoding);

            // Without a dot the name is the whole file part and the suffix is an empty view at its
            // end.
            if (dot == uint.MaxValue)
            {
                dot = fileName.ByteLength;
            }

            name.Bytes = fileName.Bytes;
            name.ByteLength = dot;

            suffix.Bytes = BytePointer.Add(ref fileName.Bytes, (int)dot);
            suffix.ByteLength = fileName.ByteLength - dot;
        }
    }
}
