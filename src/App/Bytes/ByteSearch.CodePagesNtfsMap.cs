using System;

namespace App.Bytes {
internal partial class ByteSearch {

	public static byte
	RangesEqual (ref Buffers.NativeString s0, ref Buffers.NativeString s1, uint cset)
	{
		uint	a0, a1;

		a0 = CountCharsWith (s0.Bytes, cset);
		a1 = CountCharsWith (s1.Bytes, cset);
		if (CompareStrings (s0.Bytes, a0, s1.Bytes, a1, 1, cset) == 0)
			return 1;
		return 0;
	}

	public static byte
	AlwaysMatch (ref Buffers.NativeString s0, ref Buffers.NativeString s1, uint cset)
	{
		byte	r=1;

		return r;
	}

	public static byte
	MatchByMode (ref Buffers.NativeString sd)
	{
		byte	r;

		if (Buffers.NativeString.PlatformKind == 0)
			r = MatchForwardMode (ref sd);
		else
			r = MatchReverseMode (ref sd);
		return r;
	}
	public static byte
	MatchForwardMode (ref Buffers.NativeString sd)
	{
		byte	r = MatchForwardRange (ref sd, Buffers.NativeString.EncodingKind);

		return r;
	}
	public static byte
	MatchReverseMode (ref Buffers.NativeString sd)
	{
		byte	r = MatchReverseRange (ref sd, Buffers.NativeString.EncodingKind);

		return r;
	}

	public static byte
	MatchForwardRange (ref Buffers.NativeString sd, uint cset)
	{
		Buffers.NativeString	s0;
		byte	r;
		ref Buffers.NativeString	pl = ref GetWindowsInvalid (cset);
		ref Buffers.NativeString	pr = ref GetWindowsDoubleSeparator (cset);
		ref Buffers.NativeString	pb = ref GetBackslash (cset);
		Buffers.NativeString	s;
		uint	sz;

		s0 = sd;

		s = sd;
		if (s.ByteLength > 0) {
			sz = CountCharsWith (s.Bytes, cset);
			if (TestCharClass (s.Bytes, sz, cset) != 0) {
				s.Bytes = Buffers.BytePointer.Add (ref s.Bytes, (int)sz);
				s.ByteLength -= sz;
				if (s.ByteLength > 0) {
					ref Buffers.NativeString ps = ref GetColon (cset);
					sz = CountCharsWith (s.Bytes, cset);
					if (CompareStrings (s.Bytes, sz, ps.Bytes, ps.ByteLength, 0, cset) == 0) {
						s.Bytes = Buffers.BytePointer.Add (ref s.Bytes, (int)sz);
						s.ByteLength -= sz;
						if (s.ByteLength > 0) {
							sz = CountCharsWith (s.Bytes, cset);
							if (CompareStrings (s.Bytes, sz, pb.Bytes, pb.ByteLength, 0, cset) == 0) {
								s.Bytes = Buffers.BytePointer.Add (ref s.Bytes, (int)sz);
								s.ByteLength -= sz;
								s0 = s;
							} else {
								return 0;
							}
						} else {
							return 0;
						}
					}
				}
			}
		} else {
			return 1;
		}

		if (s0.ByteLength == 0) {
			r = 1;
		} else if (CountMatchesLimit (ref s0, ref pl, cset) != uint.MaxValue) {
			r = 0;
		} else {
			sz = CountCharsWith (s0.Bytes, cset);
			if (CompareStrings (s0.Bytes, sz, pb.Bytes, pb.ByteLength, 0, cset) == 0) {
				r = 0;
			} else if (FirstIndexOfBuffer (ref s0, ref pr, cset) != uint.MaxValue) {
				r = 0;
			} else {
				r = 1;
			}
		}
		return r;
	}
	public static byte
	MatchReverseRange (ref Buffers.NativeString sd, uint cset)
	{
		Buffers.NativeString	s0;
		byte	r;
		ref Buffers.NativeString	pl = ref GetUnixInvalid (cset);
		ref Buffers.NativeString	pr = ref GetUnixDoubleSeparator (cset);

		s0 = sd;

		if (s0.ByteLength == 0) {
			r = 1;
		} else if (CountMatchesLimit (ref s0, ref pl, cset) != uint.MaxValue) {
			r = 0;
		} else if (FirstIndexOfBuffer (ref s0, ref pr, cset) != uint.MaxValue) {
			r = 0;
		} else {
			r = 1;
		}
		return r;
	}

	public static byte
	CheckByMode (ref Buffers.NativeString sd)
	{
		byte	r;

		if (Buffers.NativeString.PlatformKind == 0)
			r = CheckForwardMode (ref sd);
		else
			r = CheckReverseMode (ref sd);
		return r;
	}
	public static byte
	CheckForwardMode (ref Buffers.NativeString sd)
	{
		byte	r = CheckForwardRange (ref sd, Buffers.NativeString.EncodingKind);

		return r;
	}
	public static byte
	CheckReverseMode (ref Buffers.NativeString sd)
	{
		byte	r = CheckReverseRange (ref sd, Buffers.NativeString.EncodingKind);

		return r;
	}

	public static byte
	CheckForwardRange (ref Buffers.NativeString sd, uint cset)
	{
		ref Buffers.NativeString	pb = ref GetBackslash (cset);
		Buffers.NativeString	s0, s;
		byte	r;
		uint	sz;

		s0 = sd;

		s = s0;
		if (s.ByteLength > 0) {
			sz = CountCharsWith (s.Bytes, cset);
			if (TestCharClass (s.Bytes, sz, cset) != 0) {
				s.Bytes = Buffers.BytePointer.Add (ref s.Bytes, (int)sz);
				s.ByteLength -= sz;
				if (s.ByteLength > 0) {
					ref Buffers.NativeString ps = ref GetColon (cset);
					sz = CountCharsWith (s.Bytes, cset);
					if (CompareStrings (s.Bytes, sz, ps.Bytes, ps.ByteLength, 0, cset) == 0) {
						s.Bytes = Buffers.BytePointer.Add (ref s.Bytes, (int)sz);
						s.ByteLength -= sz;
						if (s.ByteLength > 0) {
							sz = CountCharsWith (s.Bytes, cset);
							if (CompareStrings (s.Bytes, sz, pb.Bytes, pb.ByteLength, 0, cset) == 0) {
								r = 1;
							} else {
								r = 0;
							}
						} else {
							r = 0;
						}
					} else {
						r = 0;
					}
				} else {
					r = 0;
				}
			} else {
				r = 0;
			}
		} else {
			r = 0;
		}
		return r;
	}
	public static byte
	CheckReverseRange (ref Buffers.NativeString sd, uint cset)
	{
		ref Buffers.NativeString	pb = ref GetSlash (cset);
		Buffers.NativeString	s0;
		byte	r;
		uint	sz;

		s0 = sd;

		sz = CountCharsWith (s0.Bytes, cset);
		if (CompareStrings (s0.Bytes, sz, pb.Bytes, pb.ByteLength, 0, cset) == 0) {
			r = 1;
		} else {
			r = 0;
		}
		return r;
	}

	/* Compare two strings. (according to build-in character set.) */
	public static int
	CompareByMode (ref Buffers.NativeString s0, ref Buffers.NativeString s1)
	{
		int	r;

		if (Buffers.NativeString.PlatformKind == 0)
			r = CompareForwardMode (ref s0, ref s1);
		else
			r = CompareReverseMode (ref s0, ref s1);
		return r;
	}
	public static int
	CompareForwardMode (ref Buffers.NativeString s0, ref Buffers.NativeString s1)
	{
		int	r;

		r = CompareAscending (ref s0, ref s1, Buffers.NativeString.EncodingKind);
		return r;
	}
	public static int
	CompareReverseMode (ref Buffers.NativeString s0, ref Buffers.NativeString s1)
	{
		int	r;

		r = CompareDescending (ref s0, ref s1, Buffers.NativeString.EncodingKind);
		return r;
	}

	/* Compare two strings. (according given character-set.) */
	public static int
	CompareWithMode (ref Buffers.NativeString s0, ref Buffers.NativeString s1, uint cset)
	{
		int	r;

		if (Buffers.NativeString.PlatformKind == 0)
			r = CompareAscending (ref s0, ref s1, cset);
		else
			r = CompareDescending (ref s0, ref s1, cset);
		return r;
	}

	public static int
	CompareAscending (ref Buffers.NativeString s0, ref Buffers.NativeString s1, uint cset)
	{
		int	r;

		r = CompareBuffers (ref s0, ref s1, uint.MaxValue, 1, cset);
		return r;
	}

	public static int
	CompareDescending (ref Buffers.NativeString s0, ref Buffers.NativeString s1, uint cset)
	{
		int	r;

		r = CompareBuffers (ref s0, ref s1, uint.MaxValue, 0, cset);
		return r;
	}

	public static uint
	ConvertSjisToEucJp (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = ConvertEncoding (ref sd, "shift_jis", ref s, "euc-jp");
		return r;
	}
	public static uint
	ConvertSjisToUtf8 (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = ConvertEncoding (ref sd, "shift_jis", ref s, "utf-8");
		return r;
	}
	public static uint
	ConvertEucJpToSjis (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = ConvertEncoding (ref sd, "euc-jp", ref s, "shift_jis");
		return r;
	}
	public static uint
	ConvertEucJpToUtf8 (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = ConvertEncoding (ref sd, "euc-jp", ref s, "utf-8");
		return r;
	}
	public static uint
	ConvertUtf8ToSjis (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = ConvertEncoding (ref sd, "utf-8", ref s, "shift_jis");
		return r;
	}
	public static uint
	ConvertUtf8ToEucJp (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = ConvertEncoding (ref sd, "utf-8", ref s, "euc-jp");
		return r;
	}
	public static uint
	SjisLengthStrict (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = SjisLength (ref sd, ref s, 1);
		return r;
	}
	public static uint
	SjisLengthLoose (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = SjisLength (ref sd, ref s, 0);
		return r;
	}
	public static uint
	SjisLength (ref Buffers.NativeString sd, ref Buffers.StringBuffer s, byte endian)
	{
		uint	r;

		r = MeasureLength (ref sd, ref s, endian, "shift_jis");
		return r;
	}
	public static uint
	SjisOffsetStrict (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = SjisOffset (ref sd, ref s, 1);
		return r;
	}
	public static uint
	SjisOffsetLoose (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = SjisOffset (ref sd, ref s, 0);
		return r;
	}
	public static uint
	SjisOffset (ref Buffers.NativeString sd, ref Buffers.StringBuffer s, byte endian)
	{
		uint	r;

		r = MeasureOffset (ref sd, ref s, endian, "shift_jis");
		return r;
	}
	public static uint
	EucJpLengthStrict (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = EucJpLength (ref sd, ref s, 1);
		return r;
	}
	public static uint
	EucJpLengthLoose (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = EucJpLength (ref sd, ref s, 0);
		return r;
	}
	public static uint
	EucJpLength (ref Buffers.NativeString sd, ref Buffers.StringBuffer s, byte endian)
	{
		uint	r;

		r = MeasureLength (ref sd, ref s, endian, "euc-jp");
		return r;
	}
	public static uint
	EucJpOffsetStrict (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = EucJpOffset (ref sd, ref s, 1);
		return r;
	}
	public static uint
	EucJpOffsetLoose (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = EucJpOffset (ref sd, ref s, 0);
		return r;
	}
	public static uint
	EucJpOffset (ref Buffers.NativeString sd, ref Buffers.StringBuffer s, byte endian)
	{
		uint	r;

		r = MeasureOffset (ref sd, ref s, endian, "euc-jp");
		return r;
	}
	public static uint
	Utf8LengthStrict (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = Utf8Length (ref sd, ref s, 1);
		return r;
	}
	public static uint
	Utf8LengthLoose (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = Utf8Length (ref sd, ref s, 0);
		return r;
	}
	public static uint
	Utf8OffsetStrict (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = Utf8Offset (ref sd, ref s, 1);
		return r;
	}
	public static uint
	Utf8OffsetLoose (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = Utf8Offset (ref sd, ref s, 0);
		return r;
	}
	public static uint
	CharCountStrict (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = CharCount (ref sd, ref s, 1);
		return r;
	}
	public static uint
	CharCountLoose (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = CharCount (ref sd, ref s, 0);
		return r;
	}
	public static uint
	CharCount (ref Buffers.NativeString sd, ref Buffers.StringBuffer s, byte endian)
	{
		uint	r;

		r = CharCountByCodepage (ref sd, ref s, endian, Buffers.NativeString.EncodingKind);
		return r;
	}

	public static uint
	CharCountByCodepage (ref Buffers.NativeString sd, ref Buffers.StringBuffer s, byte endian, uint cset)
	{
		uint	r;

		if (cset == 0)
			r = SjisLength (ref sd, ref s, endian);
		else if (cset == 1)
			r = EucJpLength (ref sd, ref s, endian);
		else if (cset == 3)
			r = Utf16Measure (ref sd, 1, ref s, endian);
		else if (cset == 4)
			r = Utf16Measure (ref sd, 0, ref s, endian);
		else
			r = Utf8Length (ref sd, ref s, endian);
		return r;
	}
	public static uint
	CharOffsetStrict (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = CharOffset (ref sd, ref s, 1);
		return r;
	}
	public static uint
	CharOffsetLoose (ref Buffers.NativeString sd, ref Buffers.StringBuffer s)
	{
		uint	r;

		r = CharOffset (ref sd, ref s, 0);
		return r;
	}
	public static uint
	CharOffset (ref Buffers.NativeString sd, ref Buffers.StringBuffer s, byte endian)
	{
		uint	r;

		r = CharOffsetByCodepage (ref sd, ref s, endian, Buffers.NativeString.EncodingKind);
		return r;
	}
	public static uint
	CharOffsetByCodepage (ref Buffers.NativeString sd, ref Buffers.StringBuffer s, byte endian, uint cset)
	{
		uint	r;

		if (cset == 0)
			r = SjisOffset (ref sd, ref s, endian);
		else if (cset == 1)
			r = EucJpOffset (ref sd, ref s, endian);
		else if (cset == 3)
			r = Utf16Measure (ref sd, 1, ref s, endian);
		else if (cset == 4)
			r = Utf16Measure (ref sd, 0, ref s, endian);
		else
			r = Utf8Offset (ref sd, ref s, endian);
		return r;
	}

	public static Buffers.BytePointer
	ResolveBytePointer (uint cset)
	{
		Buffers.BytePointer	r = GetTerminator (cset);

		return r;
	}
	public static ref Buffers.NativeString
	ResolveRecordRef (uint cset)
	{
		return ref GetSeparatorText (cset);
	}
	public static ref Buffers.NativeString
	ResolveBitmapRef (uint cset)
	{
		return ref GetCurrentSegment (cset);
	}
	public static ref Buffers.NativeString
	ResolveFileRef (uint cset)
	{
		return ref GetParentSegment (cset);
	}

	public static uint
	ResolveEntryOffset (uint azimuth, ref Buffers.StringBuffer ep, uint endian)
	{
		uint	r;

		switch (endian) {
		case 0:
		case 1:
		case 2:
			r = ResolveEntryDefault (azimuth, ref ep);
			break;
		case 3:
			r = ResolveEntryOrdered (azimuth, ref ep, 1);
			break;
		case 4:
			r = ResolveEntryOrdered (azimuth, ref ep, 0);
			break;
		default:
			r = uint.MaxValue;
			break;
		}
		return r;
	}

	public static int
	FormatIntoBuffer (Buffers.BufferPointer sd, string format, params object[] arg)
	{
		string	fmt, text;
		Buffers.NativeString	ns;
		int	n;

		format = format.Replace ("{", " {{ ");
		format = format.Replace ("}", " }} ");
		fmt = ConvertFormat (format, arg);
		text = string.Format (fmt, arg);
		text = text.Replace (" { ", "{");
		text = text.Replace (" } ", "}");
		ns = new Buffers.NativeString (text, Buffers.NativeString.EncodingKind);
		Buffers.BufferPointer.CopyFromBytes (ref ns.Bytes, ref sd, (int)ns.ByteLength);
		sd[(int)ns.ByteLength] = 0;
		n = (int)ns.ByteLength;
		return n;
	}

	public static byte
	HasMatchingPattern (ref Buffers.StringBuffer sob, uint osz_max, ref Buffers.NativeString s, uint cset)
	{
		byte	r;
		uint	osz = ConvertForOutput (ref s, cset, ref sob, osz_max);

		if (osz == uint.MaxValue)
			r = 0;
		else
			r = 1;
		return r;
	}

	/* System.Text encoding for one of the names used here, with exceptions on bad input. */
	public static System.Text.Encoding
	GetStrictEncoding (string name)
	{
		System.Text.Encoding	e = null;
		int[]	alt = name == "euc-jp" ? new int[] { 51932, 20932 } : new int[0];

		try {
			e = System.Text.Encoding.GetEncoding (name);
		} catch (ArgumentException) {
		} catch (NotSupportedException) {
		}
		for (int i = 0; e == null && i < alt.Length; i++) {
			try {
				e = System.Text.Encoding.GetEncoding (alt[i]);
			} catch (ArgumentException) {
			} catch (NotSupportedException) {
			}
		}
		if (e == null)
			return null;
		return System.Text.Encoding.GetEncoding (e.CodePage, new System.Text.EncoderExceptionFallback (), new System.Text.DecoderExceptionFallback ());
	}

	/* Name of the System.Text encoding for an encoding kind. */
	public static string
	GetEncodingName (uint cset)
	{
		switch (cset) {
		case 0:
			return "shift_jis";
		case 1:
			return "euc-jp";
		case 3:
			return "utf-16";
		case 4:
			return "utf-16BE";
		default:
			return "utf-8";
		}
	}

	/* Appends bytes to s. Returns the count, or uint.MaxValue when s has no room. */
	public static uint
	AppendConverted (byte[] bytes, ref Buffers.StringBuffer s)
	{
		if (s.Length + (uint)bytes.Length > s.Capacity)
			return uint.MaxValue;
		for (int i = 0; i < bytes.Length; i++)
			s.Data[(int)s.Length + i] = bytes[i];
		s.Length += (uint)bytes.Length;
		return (uint)bytes.Length;
	}

	/* Converts sd from one encoding to another and appends it to s. Returns the bytes written, or
	 * uint.MaxValue for bad input, an unknown encoding or a full buffer. */
	public static uint
	ConvertEncoding (ref Buffers.NativeString sd, string from, ref Buffers.StringBuffer s, string to)
	{
		System.Text.Encoding	src = GetStrictEncoding (from);
		System.Text.Encoding	dst = GetStrictEncoding (to);
		byte[]	b;

		if (src == null || dst == null)
			return uint.MaxValue;
		/* Mono's CJK decoders do not always report bad bytes, so check them first. */
		for (uint k = 0; k < 5; k++) {
			if (GetEncodingName (k) == from && ValidateSequence (sd.Bytes, sd.ByteLength, k) == 0)
				return uint.MaxValue;
		}
		try {
			b = System.Text.Encoding.Convert (src, dst, sd.ToByteArray ());
		} catch (ArgumentException) {
			return uint.MaxValue;
		}
		return AppendConverted (b, ref s);
	}

	/* From the named encoding to UTF-16 (little endian when endian is nonzero). */
	public static uint
	MeasureLength (ref Buffers.NativeString sd, ref Buffers.StringBuffer s, byte endian, string name)
	{
		uint	r;

		r = ConvertEncoding (ref sd, name, ref s, endian != 0 ? "utf-16" : "utf-16BE");
		return r;
	}
	/* From UTF-16 (little endian when endian is nonzero) to the named encoding. */
	public static uint
	MeasureOffset (ref Buffers.NativeString sd, ref Buffers.StringBuffer s, byte endian, string name)
	{
		uint	r;

		r = ConvertEncoding (ref sd, endian != 0 ? "utf-16" : "utf-16BE", ref s, name);
		return r;
	}
	public static uint
	Utf8Length (ref Buffers.NativeString sd, ref Buffers.StringBuffer s, byte endian)
	{
		uint	r;

		r = MeasureLength (ref sd, ref s, endian, "utf-8");
		return r;
	}
	public static uint
	Utf8Offset (ref Buffers.NativeString sd, ref Buffers.StringBuffer s, byte endian)
	{
		uint	r;

		r = MeasureOffset (ref sd, ref s, endian, "utf-8");
		return r;
	}

	/* UTF-16 to UTF-16: sd is little endian when endian is nonzero, s gets little endian when
	 * littleEndian is nonzero. Units are swapped when the orders differ. */
	public static uint
	Utf16Measure (ref Buffers.NativeString sd, byte littleEndian, ref Buffers.StringBuffer s, byte endian)
	{
		uint	n = sd.ByteLength & ~1u;
		byte[]	b = new byte[n];
		bool	swap = (littleEndian != 0) != (endian != 0);
		uint	i;

		for (i = 0; i < n; i += 2) {
			b[i] = sd.Bytes[(int)(swap ? i + 1 : i)];
			b[i + 1] = sd.Bytes[(int)(swap ? i : i + 1)];
		}
		return AppendConverted (b, ref s);
	}

	/* Appends the decimal digits of value, one byte each. */
	public static uint
	ResolveEntryDefault (uint value, ref Buffers.StringBuffer ep)
	{
		string	t = value.ToString (System.Globalization.CultureInfo.InvariantCulture);
		byte[]	b = new byte[t.Length];
		int	i;

		for (i = 0; i < t.Length; i++)
			b[i] = (byte)t[i];
		return AppendConverted (b, ref ep);
	}
	/* Appends the decimal digits of value as UTF-16 units. */
	public static uint
	ResolveEntryOrdered (uint value, ref Buffers.StringBuffer ep, byte littleEndian)
	{
		string	t = value.ToString (System.Globalization.CultureInfo.InvariantCulture);
		byte[]	b = new byte[t.Length * 2];
		int	i;

		for (i = 0; i < t.Length; i++) {
			b[i * 2 + (littleEndian != 0 ? 0 : 1)] = (byte)t[i];
			b[i * 2 + (littleEndian != 0 ? 1 : 0)] = 0;
		}
		return AppendConverted (b, ref ep);
	}

	/* Turns a printf format (%d %u %x %X %s %c %%, with flags, width and l/ll/h sizes) into a
	 * composite format for string.Format. Native strings given for %s are decoded in place. */
	public static string
	ConvertFormat (string format, object[] arg)
	{
		System.Text.StringBuilder	sb = new System.Text.StringBuilder ();
		int	i = 0, n = 0;

		while (i < format.Length) {
			char	c = format[i];

			if (c != '%' || i + 1 >= format.Length) {
				sb.Append (c);
				i++;
				continue;
			}
			i++;
			if (format[i] == '%') {
				sb.Append ('%');
				i++;
				continue;
			}
			bool	left = false, zero = false;
			while (i < format.Length && (format[i] == '-' || format[i] == '0' || format[i] == '+' || format[i] == ' ' || format[i] == '#')) {
				if (format[i] == '-')
					left = true;
				if (format[i] == '0')
					zero = true;
				i++;
			}
			int	width = 0;
			while (i < format.Length && char.IsDigit (format[i]))
				width = width * 10 + (format[i++] - '0');
			while (i < format.Length && (format[i] == 'l' || format[i] == 'h' || format[i] == 'I' || format[i] == '6' || format[i] == '4'))
				i++;
			if (i >= format.Length)
				break;
			char	conv = format[i++];
			string	spec = "";

			switch (conv) {
			case 'x':
				spec = ":x" + (zero && width > 0 ? width.ToString () : "");
				break;
			case 'X':
				spec = ":X" + (zero && width > 0 ? width.ToString () : "");
				break;
			case 'd':
			case 'i':
			case 'u':
				spec = zero && width > 0 ? ":D" + width : "";
				break;
			case 's':
				if (n < arg.Length && arg[n] is Buffers.NativeString)
					arg[n] = ((Buffers.NativeString)arg[n]).ToText ();
				break;
			}
			string	align = (!zero && width > 0) ? "," + (left ? "-" : "") + width : "";
			sb.Append ("{" + n + align + spec + "}");
			n++;
		}
		return sb.ToString ();
	}

	/* Converts s from encoding cset into the native encoding, into sob limited to osz_max bytes.
	 * Returns the bytes written, or uint.MaxValue on bad input or no room. */
	public static uint
	ConvertForOutput (ref Buffers.NativeString s, uint cset, ref Buffers.StringBuffer sob, uint osz_max)
	{
		Buffers.StringBuffer	t = sob;
		uint	r;

		if (osz_max < t.Capacity)
			t.Capacity = osz_max;
		t.Length = 0;
		if (cset == Buffers.NativeString.EncodingKind)
			r = AppendConverted (s.ToByteArray (), ref t);
		else
			r = ConvertEncoding (ref s, GetEncodingName (cset), ref t, GetEncodingName (Buffers.NativeString.EncodingKind));
		if (r != uint.MaxValue)
			sob.Length = t.Length;
		return r;
	}

	public static Buffers.PartitionInfo
	CreateVolumeState ()
	{
		Buffers.PartitionInfo	r = new Buffers.PartitionInfo ();

		return r;
	}
	public static void
	ResetVolumeState (Buffers.PartitionInfo p)
	{
		p.Start = 0;
		p.End = 0;
		p.Total = 0;
		p.Data = Buffers.BufferPointer.FromValue (null);
	}
	public static void
	ReleaseVolumeState (Buffers.PartitionInfo p)
	{
		if (Buffers.BufferPointer.AreNotEqual (p.Data, null))
			ReleaseBuffer (p.Data);
		ResetVolumeState (p);
	}

	public static int
	RecoverNtfsFile (Buffers.PartitionInfo p, Buffers.Tag sq, uint first_number, uint number_of_sectors)
	{
		int	r;
		Buffers.BufferPointer	name_b = new Buffers.BufferPointer (256u);
		Buffers.NativeString	s = default (Buffers.NativeString);
		Buffers.NativeString	nofs = default (Buffers.NativeString);
		Buffers.HeaderBlock	p_boot = new Buffers.HeaderBlock ();
		Buffers.HeaderRecord	hdr = default (Buffers.HeaderRecord);
		Buffers.BufferPointer	w = Buffers.BufferPointer.FromValue (null);
		Buffers.BufferPointer	bitmap_w = Buffers.BufferPointer.FromValue (null);
		Buffers.BufferPointer	mftbitmap_w = Buffers.BufferPointer.FromValue (null);
		Buffers.BufferPointer	x, sig;
		Buffers.BytePointer	bp, cp, at;
		Buffers.EntryList	px;
		Buffers.SlotList	ra_;
		Buffers.TableList3	i_;
		Buffers.NodeList2	ai_;
		Buffers.BlockList	blk;
		Buffers.ItemSpan	runs;
		uint	cluster, byte0, n12, mftbitmap_n_byte;
		long	pos;

		s.Bytes = Buffers.BufferPointer.ToBytePointer (ref name_b);
		pos = first_number * 512L;
		x = Buffers.HeaderBlock.ToBuffer (Buffers.HeaderBlock.Clone (p_boot));
		r = ReadFromDriver (sq, pos, Buffers.HeaderBlock.BlockSize (), x);
		do {
			if (r != 0)
				break;

			/* boot sector */
			SetFromString (ref s, "NTFS    ", 0u);
			sig = p_boot.FlagSegment;
			bp = Buffers.BufferPointer.ToBytePointer (ref sig);
			if (Buffers.BytePointer.Compare (ref bp, ref s.Bytes, 8) != 0) {
				r = -212;
				break;
			}
			p_boot.ReadHeader (ref hdr);
			if (hdr.RecordKind != 512) {
				r = -212;
				break;
			}
			if (p_boot.TerminatorMark != 0xaa55) {
				r = -212;
				break;
			}
			cluster = (uint)hdr.RecordKind * (uint)hdr.Level;
			if (p_boot.Flags > 127)
				byte0 = 1u << -(sbyte)p_boot.Flags;
			else
				byte0 = p_boot.Flags * 512u;
			pos += (long)(cluster * p_boot.ChecksumValue);

			/* MFT record of $MFT */
			w = CreateBuffer (byte0);
			if (Buffers.BufferPointer.AreEqual (w, null)) {
				r = -205;
				break;
			}
			r = ReadFromDriver (sq, pos, byte0, w);
			if (r != 0)
				break;

			px = Buffers.EntryList.FromGraph (Buffers.BufferPointer.ToBytePointer (ref w));
			SetFromString (ref s, "FILE", 0u);
			sig = px.GetRecord ().Signature;
			bp = Buffers.BufferPointer.ToBytePointer (ref sig);
			if (Buffers.BytePointer.Compare (ref bp, ref s.Bytes, 4) != 0) {
				r = -213;
				break;
			}
			if (VerifyUpdateSequence (w, px.GetRecord ().UpdateSequenceOffset, px.GetRecord ().UpdateSequenceCount, byte0) == 0) {
				r = -213;
				break;
			}
			bp = Buffers.BufferPointer.ToBytePointer (ref w);
			ra_ = Buffers.SlotList.FromGraph (Buffers.BytePointer.Add (ref bp, px.GetRecord ().FirstAttributeOffset));
			/* $STANDARD_INFORMATION */
			if (ra_.GetSlot ().SequenceNumber != 0x10u) {
				r = -213;
				break;
			}
			if (ra_.GetSlot ().Flags != 0) {
				r = -213;
				break;
			}
			/* $FILE_NAME */
			at = Buffers.SlotList.ToGraph (ra_);
			ra_ = Buffers.SlotList.FromGraph (Buffers.BytePointer.Add (ref at, (int)ra_.GetSlot ().Checksum));
			if (ra_.GetSlot ().SequenceNumber != 0x30u) {
				r = -213;
				break;
			}
			if (ra_.GetSlot ().Flags != 0) {
				r = -213;
				break;
			}
			at = Buffers.SlotList.ToGraph (ra_);
			i_ = Buffers.TableList3.FromGraph (Buffers.BytePointer.Add (ref at, (int)Buffers.PacketHeader.HeaderSize ()));
			at = Buffers.SlotList.ToGraph (ra_);
			ai_ = Buffers.NodeList2.FromGraph (Buffers.BytePointer.Add (ref at, i_.GetRow ().ValueOffset));
			sig = ai_.GetNode ().NameBuffer;
			nofs.Bytes = Buffers.BufferPointer.ToBytePointer (ref sig);
			nofs.ByteLength = ai_.GetNode ().NameLength * 2u;
			SetFromString (ref s, "$MFT", 3u);
			if (CompareBuffers (ref nofs, ref s, uint.MaxValue, 0, 3u) != 0) {
				r = -213;
				break;
			}
			/* $DATA (non-resident) */
			at = Buffers.SlotList.ToGraph (ra_);
			ra_ = Buffers.SlotList.FromGraph (Buffers.BytePointer.Add (ref at, (int)ra_.GetSlot ().Checksum));
			if (ra_.GetSlot ().SequenceNumber != 0x80u) {
				r = -213;
				break;
			}
			if (ra_.GetSlot ().Flags == 0) {
				r = -213;
				break;
			}
			at = Buffers.SlotList.ToGraph (ra_);
			blk = Buffers.BlockList.FromGraph (Buffers.BytePointer.Add (ref at, (int)Buffers.PacketHeader.HeaderSize ()));
			at = Buffers.BlockList.ToGraph (blk);
			cp = Buffers.BytePointer.Add (ref at, 48);
			n12 = 0;
			bp = Buffers.BufferPointer.ToBytePointer (ref w);
			if (ParseDataRuns (cp, (uint)Buffers.BytePointer.DistanceTo (ref cp, ref bp), Buffers.ItemSpan.FromBoxed (null), ref n12) == 0) {
				r = -213;
				break;
			}
			runs = new Buffers.ItemSpan (new Buffers.DataRun[(int)n12], 0);
			if (Buffers.ItemSpan.IsEqualBoxed (runs, null)) {
				r = -205;
				break;
			}
			n12 = 0;
			bp = Buffers.BufferPointer.ToBytePointer (ref w);
			if (ParseDataRuns (cp, (uint)Buffers.BytePointer.DistanceTo (ref cp, ref bp), runs, ref n12) == 0) {
				ReleaseObject (runs);
				r = -213;
				break;
			}
			bitmap_w = CreateBuffer (byte0);
			if (Buffers.BufferPointer.AreEqual (bitmap_w, null)) {
				ReleaseObject (runs);
				r = -205;
				break;
			}
			p_boot.ReadHeader (ref hdr);
			r = ReadRunRange (sq, first_number, hdr.Level, runs, n12, byte0 * 6u, byte0, bitmap_w);
			ReleaseObject (runs);
			if (r != 0)
				break;

			/* MFT record of $Bitmap */
			px = Buffers.EntryList.FromGraph (Buffers.BufferPointer.ToBytePointer (ref bitmap_w));
			SetFromString (ref s, "FILE", 0u);
			sig = px.GetRecord ().Signature;
			bp = Buffers.BufferPointer.ToBytePointer (ref sig);
			if (Buffers.BytePointer.Compare (ref bp, ref s.Bytes, 4) != 0) {
				r = -213;
				break;
			}
			if (VerifyUpdateSequence (bitmap_w, px.GetRecord ().UpdateSequenceOffset, px.GetRecord ().UpdateSequenceCount, byte0) == 0) {
				r = -213;
				break;
			}
			bp = Buffers.BufferPointer.ToBytePointer (ref bitmap_w);
			ra_ = Buffers.SlotList.FromGraph (Buffers.BytePointer.Add (ref bp, px.GetRecord ().FirstAttributeOffset));
			/* $STANDARD_INFORMATION */
			if (ra_.GetSlot ().SequenceNumber != 0x10u) {
				r = -213;
				break;
			}
			if (ra_.GetSlot ().Flags != 0) {
				r = -213;
				break;
			}
			/* $FILE_NAME */
			at = Buffers.SlotList.ToGraph (ra_);
			ra_ = Buffers.SlotList.FromGraph (Buffers.BytePointer.Add (ref at, (int)ra_.GetSlot ().Checksum));
			if (ra_.GetSlot ().SequenceNumber != 0x30u) {
				r = -213;
				break;
			}
			if (ra_.GetSlot ().Flags != 0) {
				r = -213;
				break;
			}
			at = Buffers.SlotList.ToGraph (ra_);
			i_ = Buffers.TableList3.FromGraph (Buffers.BytePointer.Add (ref at, (int)Buffers.PacketHeader.HeaderSize ()));
			at = Buffers.SlotList.ToGraph (ra_);
			ai_ = Buffers.NodeList2.FromGraph (Buffers.BytePointer.Add (ref at, i_.GetRow ().ValueOffset));
			sig = ai_.GetNode ().NameBuffer;
			nofs.Bytes = Buffers.BufferPointer.ToBytePointer (ref sig);
			nofs.ByteLength = ai_.GetNode ().NameLength * 2u;
			SetFromString (ref s, "$Bitmap", 3u);
			if (CompareBuffers (ref nofs, ref s, uint.MaxValue, 0, 3u) != 0) {
				r = -213;
				break;
			}
			/* $DATA (non-resident) */
			at = Buffers.SlotList.ToGraph (ra_);
			ra_ = Buffers.SlotList.FromGraph (Buffers.BytePointer.Add (ref at, (int)ra_.GetSlot ().Checksum));
			if (ra_.GetSlot ().SequenceNumber != 0x80u) {
				r = -213;
				break;
			}
			if (ra_.GetSlot ().Flags == 0) {
				r = -213;
				break;
			}
			at = Buffers.SlotList.ToGraph (ra_);
			blk = Buffers.BlockList.FromGraph (Buffers.BytePointer.Add (ref at, (int)Buffers.PacketHeader.HeaderSize ()));
			at = Buffers.BlockList.ToGraph (blk);
			cp = Buffers.BytePointer.Add (ref at, 48);
			n12 = 0;
			bp = Buffers.BufferPointer.ToBytePointer (ref w);
			if (ParseDataRuns (cp, (uint)Buffers.BytePointer.DistanceTo (ref cp, ref bp), Buffers.ItemSpan.FromBoxed (null), ref n12) == 0) {
				r = -213;
				break;
			}
			runs = new Buffers.ItemSpan (new Buffers.DataRun[(int)n12], 0);
			if (Buffers.ItemSpan.IsEqualBoxed (runs, null)) {
				r = -205;
				break;
			}
			n12 = 0;
			bp = Buffers.BufferPointer.ToBytePointer (ref w);
			if (ParseDataRuns (cp, (uint)Buffers.BytePointer.DistanceTo (ref cp, ref bp), runs, ref n12) == 0) {
				ReleaseObject (runs);
				r = -213;
				break;
			}
			p_boot.ReadHeader (ref hdr);
			mftbitmap_n_byte = hdr.Level * 512u * SumClusters (runs, n12);
			mftbitmap_w = CreateBuffer (mftbitmap_n_byte);
			if (Buffers.BufferPointer.AreEqual (mftbitmap_w, null)) {
				ReleaseObject (runs);
				r = -213;
				break;
			}
			p_boot.ReadHeader (ref hdr);
			r = ReadRunsFromDisk (sq, first_number, hdr.Level, runs, n12, mftbitmap_w);
			if (r != 0) {
				ReleaseBuffer (mftbitmap_w);
				ReleaseObject (runs);
				break;
			}
			ReleaseObject (runs);

			p.Start = first_number;
			p_boot.ReadHeader (ref hdr);
			p.End = hdr.Level;
			p_boot.ReadHeader (ref hdr);
			p.Total = (uint)(p_boot.SequenceNumber / hdr.Level);
			p.Data = mftbitmap_w;
			r = 0;
		} while (false);

		if (Buffers.BufferPointer.AreNotEqual (w, null))
			ReleaseBuffer (w);
		if (Buffers.BufferPointer.AreNotEqual (bitmap_w, null))
			ReleaseBuffer (bitmap_w);
		if (r != 0)
			ReleaseVolumeState (p);
		return r;
	}

	/* Checks the update sequence (count words at head) of a record of size bytes against the
	 * end of each sector and puts the saved words back. Returns 0 for a bad record. */
	public static byte
	VerifyUpdateSequence (Buffers.BufferPointer ds, ushort head, ushort count, uint size)
	{
		Buffers.ShortCursor2	sig;
		Buffers.ShortCursor	x;
		Buffers.BufferPointer	at;
		Buffers.BytePointer	bp;
		ushort	mark;
		uint	n;

		if ((uint)(head + count * 2) > 510u || count - 1 != (int)(size / 512u))
			return 0;
		at = Buffers.BufferPointer.Add (ref ds, head);
		bp = Buffers.BufferPointer.ToBytePointer (ref at);
		sig = Buffers.ShortCursor2.FromRaw (ref bp);
		mark = sig[0];

		for (n = 0; n < (uint)(count - 1); n++) {
			at = Buffers.BufferPointer.Add (ref ds, (int)n * 512 + 510);
			x = Buffers.ShortCursor.FromBuffer (ref at);
			if (Buffers.ShortCursor.ToReader (ref x).Read () != mark)
				return 0;
		}

		for (n = 0; n < (uint)(count - 1); n++) {
			at = Buffers.BufferPointer.Add (ref ds, (int)n * 512 + 510);
			x = Buffers.ShortCursor.FromBuffer (ref at);
			Buffers.ShortCursor.ToReader (ref x).Write (sig[(int)n + 1]);
		}
		return 1;
	}
}}
