/*
 * Treats the memory at a Header4's buffer as a run of consecutive 24-byte headers and hands out a
 * Header4 for any element. Every constructor and factory ends with one Header4 in Headers over the
 * given position. FromBuffer goes through HeaderView.ReadHeader, which returns the header the view
 * built over that same buffer.
 */
using System;
using App.Bytes;

namespace Buffers
{
	internal struct HeaderArray
	{
		/// <summary>
		/// Element 0 of the run. A default HeaderArray leaves it null, and then the indexer,
		/// ToBytes and ContentEquals throw NullReferenceException.
		/// </summary>
		public Header4 Headers;

		public HeaderArray(BytePointer bytes)
		{
			Headers = new Header4(BufferPointer.FromBytePointer(ref bytes));
		}

		public HeaderArray(BufferPointer buffer)
		{
			Headers = new Header4(buffer);
		}

		public HeaderArray(Header4 header)
		{
			Headers = header;
		}

		public static HeaderArray FromView(HeaderView view)
		{
			HeaderArray result;
			result = new HeaderArray(view.ReadHeader());
			return result;
		}

		public static HeaderArray FromHeader(Header4 header)
		{
			HeaderArray result;
			result = new HeaderArray(header);
			return result;
		}

		public static HeaderArray FromBytes(BytePointer bytes)
		{
			return new HeaderArray(BufferPointer.FromBytePointer(ref bytes));
		}

		public static HeaderArray FromBuffer(BufferPointer buffer)
		{
			return FromView(new HeaderView(buffer));
		}

		public static BytePointer ToBytes(HeaderArray array)
		{
			return Header4.GetBytes(array.Headers);
		}

		public Header4 GetHeader()
		{
			return Headers;
		}

		public static bool ContentEquals(HeaderArray left, HeaderArray right)
		{
			BufferPointer rightBuffer = Header4.GetBuffer(right.Headers);
			BufferPointer leftBuffer = Header4.GetBuffer(left.Headers);
			// Left's buffer is passed first, matching the argument order HeaderView uses.
			return BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
		}

		public static bool ContentNotEquals(HeaderArray left, HeaderArray right)
		{
			return !ContentEquals(left, right);
		}

		public static Header4 HeaderOf(HeaderArray array)
		{
			Header4 result;
			result = array.Headers;
			return result;
		}

		public Header4 this[int index]
		{
			get
			{
				// Element index starts Size() * index bytes past Headers; for example, index 3
				// starts 72 bytes in. The caller must keep index inside the memory behind Headers,
				// because the offset is not checked here.
				return (Header4)ByteSearch.PassThrough(new Header4(BufferPointer.Add(ref Headers.Buffer, (int)Header4.Size() * index)));
			}
		}
	}
}
