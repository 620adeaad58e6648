using System;

namespace App.Bytes
{
	internal partial class ByteSearch
	{
		/// <summary>
		/// Lists the entries whose parent id is recordId by walking leaf nodes from the first
		/// matching record. Returns 0 on success, a read status, or -206 on any structural
		/// inconsistency. When output is non-null each counted entry is written to output.Pages
		/// starting at output.Offset; count always receives the number of entries found, so a null
		/// output can be used to size the array first.
		/// </summary>
		public static int DecodeBlock(Buffers.SessionState session, uint recordId, Buffers.PageSpan2 output, ref ulong count)
		{
			Buffers.Page page = default(Buffers.Page);
			int notFound = default(int);
			uint firstBlock = default(uint);
			uint startIndex = default(uint);
			Buffers.Page headerPage = default(Buffers.Page);
			Buffers.Page headerPayload = default(Buffers.Page);
			Buffers.Page entryPage = default(Buffers.Page);
			Buffers.Page entryPayload = default(Buffers.Page);
			Buffers.Record5 key = new Buffers.Record5();
			Buffers.Record5 current = new Buffers.Record5();
			Buffers.BufferPointer scratch = new Buffers.BufferPointer(512u);
			Buffers.SlotSpan header = default(Buffers.SlotSpan);
			header = Buffers.SlotSpan.FromBuffer(scratch);
			Buffers.EntrySpan2 entry = default(Buffers.EntrySpan2);
			entry = Buffers.EntrySpan2.FromBuffer(scratch);
			count = 0uL;
			key.Kind = 6;
			key.Length = recordId;
			key.GetPage(ref page);
			page.Version = 0;
			Buffers.ReadResult result = OpenReadResult(session);
			Buffers.BufferPointer currentBuffer = Buffers.Record5.ToBuffer(Buffers.Record5.Duplicate(current));
			Buffers.BytePointer keyPointer = Buffers.Record5.ToBytePointer(Buffers.Record5.Duplicate(key));
			Buffers.BlockArray blocks = Buffers.BlockArray.FromBlock(Buffers.Block2.Reference(session.Lookup));
			int status = LocateLeaf(Buffers.ObjectTable.Identity(session.Table), session.Parent, session.Source, session.Version, blocks, result, keyPointer, currentBuffer, session.Lookup.Length, ref notFound, ref firstBlock, ref startIndex);
			if (status != 0)
			{
				return status;
			}
			if (notFound != 0)
			{
				return -206;
			}
			uint block = firstBlock;
			uint visited = 0u;
			uint first = startIndex;
			// Leaf nodes are chained through node.Key; a zero link ends the chain. The walk also
			// stops with success as soon as a record's parent id differs from recordId, because
			// matching records are contiguous in key order.
			while (block != 0)
			{
				Buffers.Record3 node = new Buffers.Record3();
				// Caps the number of nodes visited at session.Lookup.Position so a looping or
				// corrupt chain cannot spin forever.
				if (visited >= session.Lookup.Position)
				{
					return -206;
				}
				// Node n starts at n times the node size; for example a 4096-byte node size and
				// node 7 give offset 28672.
				long blockOffset = (long)session.Lookup.Flags * (long)block;
				long offset = blockOffset;
				Buffers.BufferPointer nodeBuffer = Buffers.Record3.ToBytes(Buffers.Record3.Reference(node));
				status = ReadAt(session, offset, Buffers.Record3.RecordSize(), nodeBuffer);
				if (status != 0)
				{
					return status;
				}
				Buffers.RecordHandle2 nodeHandle = Buffers.RecordHandle2.FromRecord(Buffers.Record3.Reference(node));
				ConvertRecord(Buffers.RecordArray.FromRecord(Buffers.Record3.Reference(node)), nodeHandle);
				// Only nodes whose kind reads as -1 are walked; anything else means the link
				// pointed outside the leaf chain.
				if ((sbyte)node.Kind != -1)
				{
					return -206;
				}
				// Only the first node starts at startIndex from LocateLeaf; every following node
				// starts at index 0 (reset after the loop).
				for (uint index = first; index < node.Width; index++)
				{
					Buffers.Tag2 tag = new Buffers.Tag2();
					Buffers.Word word = new Buffers.Word();
					Buffers.Slot3 slot = new Buffers.Slot3();
					// Record offsets are stored as 2-byte values packed backwards from the end of
					// the node: with a 4096-byte node, index 0 sits at 4094 and index 1 at 4092.
					offset = blockOffset + (long)session.Lookup.Flags - (long)(index + 1u) * 2L;
					Buffers.BufferPointer tagBuffer = Buffers.Tag2.ToBytes(Buffers.Tag2.Reference(tag));
					status = ReadAt(session, offset, 2u, tagBuffer);
					if (status != 0)
					{
						return status;
					}
					Buffers.TagHandle tagHandle = Buffers.TagHandle.FromTag(Buffers.Tag2.Reference(tag));
					ConvertTag(Buffers.TagArray.FromTag(Buffers.Tag2.Reference(tag)), tagHandle);
					// An offset at or beyond the node size would read outside this node.
					if (tag.Id >= session.Lookup.Flags)
					{
						return -206;
					}
					offset = blockOffset + (long)tag.Id;
					Buffers.BufferPointer wordBuffer = Buffers.Word.ToBytes(Buffers.Word.Reference(word));
					status = ReadAt(session, offset, Buffers.Word.WordSize(), wordBuffer);
					if (status != 0)
					{
						return status;
					}
					Buffers.WordHandle wordHandle = Buffers.WordHandle.FromWord(Buffers.Word.Reference(word));
					ConvertWord(Buffers.WordArray.FromWord(Buffers.Word.Reference(word)), wordHandle);
					// The key length must not exceed session.Lookup.Version, which bounds how many
					// bytes are read into current below.
					if (word.Id > session.Lookup.Version)
					{
						return -206;
					}
					Buffers.BufferPointer recordBuffer = Buffers.Record5.ToBuffer(Buffers.Record5.Duplicate(current));
					// Reads the key length field plus the key bytes it declares into current.
					status = ReadAt(session, offset, (uint)((ulong)Buffers.Word.WordSize() + (ulong)word.Id), recordBuffer);
					if (status != 0)
					{
						return status;
					}
					if (IsValidPage(Buffers.PageView.FromRecord(Buffers.Record5.Duplicate(current))) == 0)
					{
						return -206;
					}
					Buffers.PageSpan span = Buffers.PageSpan.FromRecord(Buffers.Record5.Duplicate(current));
					ConvertPage(Buffers.PageView.FromRecord(Buffers.Record5.Duplicate(current)), span);
					// The first key with a different parent id ends the listing; this is a normal
					// stop, not an error.
					if (current.Length != recordId)
					{
						return 0;
					}
					// Skips past the key (its length field plus key data) to reach the record body
					// that follows it.
					offset += current.Kind + 2L;
					Buffers.BufferPointer slotBuffer = Buffers.Slot3.ToBuffer(Buffers.Slot3.CopyOf(slot));
					status = ReadAt(session, offset, Buffers.Slot3.SlotSize(), slotBuffer);
					if (status != 0)
					{
						return status;
					}
					Buffers.RecordSpan2 slotSpan = Buffers.RecordSpan2.FromSlot(Buffers.Slot3.CopyOf(slot));
					ConvertSlot(Buffers.RecordView3.FromSlot(Buffers.Slot3.CopyOf(slot)), slotSpan);
					// Tags 3 and 4 are skipped during listing and not counted.
					if ((short)slot.Tag == 3 || (short)slot.Tag == 4)
					{
						continue;
					}
					if ((short)slot.Tag == 1)
					{
						Buffers.BufferPointer headerBuffer = Buffers.SlotSpan.ToBuffer(header);
						status = ReadAt(session, offset, Buffers.Header2.HeaderSize(), headerBuffer);
						if (status != 0)
						{
							return status;
						}
						Buffers.SlotView headerView = Buffers.SlotView.FromSpan(header);
						ConvertHeader(headerView, header);
						current.GetPage(ref headerPage);
						// Only records whose fields pass both checks are counted.
						if (SwapUInt16(headerPage.Version) != 0)
						{
							current.GetPage(ref headerPayload);
							Buffers.ShortCursor headerFlags = headerPayload.Payload;
							if (SwapUInt16(headerFlags[0]) != 0)
							{
								if (Buffers.PageSpan2.IsNotEqual(output, (ValueType)null))
								{
									// Stops before writing past the end of output.Pages; the same
									// check guards both record kinds.
									if (output.Offset < 0 || (ulong)output.Offset + count >= (ulong)output.Pages.Length)
									{
										return -206;
									}
									ref Buffers.Page2 target = ref output.Pages[output.Offset + (int)count];
									Buffers.PageSpan source = Buffers.PageSpan.FromRecord(Buffers.Record5.Duplicate(current));
									FillFromHeader(ref target, source, header);
								}
								// Counted even when output is null, so the total is available to
								// size a later call.
								count++;
							}
						}
					}
					else if ((short)slot.Tag == 2)
					{
						Buffers.BufferPointer entryBuffer = Buffers.EntrySpan2.ToBuffer(entry);
						status = ReadAt(session, offset, Buffers.BufferView.GetRecordSize(), entryBuffer);
						if (status != 0)
						{
							return status;
						}
						Buffers.EntryView entryView = Buffers.EntryView.FromSpan(entry);
						ConvertEntry(entryView, entry);
						current.GetPage(ref entryPage);
						if (SwapUInt16(entryPage.Version) != 0)
						{
							current.GetPage(ref entryPayload);
							Buffers.ShortCursor entryFlags = entryPayload.Payload;
							if (SwapUInt16(entryFlags[0]) != 0)
							{
								if (Buffers.PageSpan2.IsNotEqual(output, (ValueType)null))
								{
									if (output.Offset < 0 || (ulong)output.Offset + count >= (ulong)output.Pages.Length)
									{
										return -206;
									}
									ref Buffers.Page2 target = ref output.Pages[output.Offset + (int)count];
									Buffers.PageSpan source = Buffers.PageSpan.FromRecord(Buffers.Record5.Duplicate(current));
									FillFromEntry(ref target, source, entry);
								}
								count++;
							}
						}
					}
					else
					{
						// Any other tag value is treated as corruption.
						return -206;
					}
				}
				block = node.Key;
				first = 0u;
				visited++;
			}
			return 0;
		}

		/// <summary>
		/// Checks the header node at offset 0, reads the header that follows it, validates its
		/// fields, then walks the leaf chain reading each record. Even when the walk completes it
		/// returns -206; only a read failure returns another status.
		/// </summary>
		public static int ReadBlockHeader(Buffers.SessionState session, uint blockId)
		{
			Buffers.Record3 node = new Buffers.Record3();
			Buffers.Block2 block = new Buffers.Block2();
			long offset = 0L;
			Buffers.BufferPointer nodeBuffer = Buffers.Record3.ToBytes(Buffers.Record3.Reference(node));
			int status = ReadRaw(Buffers.ObjectTable.Identity(session.Table), session.Parent, offset, Buffers.Record3.RecordSize(), nodeBuffer);
			if (status != 0)
			{
				return status;
			}
			Buffers.RecordHandle2 nodeHandle = Buffers.RecordHandle2.FromRecord(Buffers.Record3.Reference(node));
			ConvertRecord(Buffers.RecordArray.FromRecord(Buffers.Record3.Reference(node)), nodeHandle);
			// The header node must report value 0, kind 1 and exactly 3 records, otherwise the
			// volume is rejected.
			if (node.Value != 0)
			{
				return -206;
			}
			if ((sbyte)node.Kind != 1)
			{
				return -206;
			}
			if (node.Width != 3)
			{
				return -206;
			}
			offset = Buffers.Record3.RecordSize();
			Buffers.BufferPointer blockBuffer = Buffers.Block2.ToBytes(Buffers.Block2.Reference(block));
			status = ReadRaw(Buffers.ObjectTable.Identity(session.Table), session.Parent, offset, Buffers.Block2.BlockSize(), blockBuffer);
			if (status != 0)
			{
				return status;
			}
			Buffers.BlockHandle blockHandle = Buffers.BlockHandle.FromBlock(Buffers.Block2.Reference(block));
			ConvertBlock(Buffers.BlockArray.FromBlock(Buffers.Block2.Reference(block)), blockHandle);
			if (block.Length == 0 || block.Capacity == 0 || block.Stride == 0 || block.Signature == 0u || block.Position == 0)
			{
				return -206;
			}
			// The node size must be a power of two between 512 and 32768, since it multiplies node
			// numbers into byte offsets.
			if (block.Flags != 512 && block.Flags != 1024 && block.Flags != 2048 && block.Flags != 4096 && block.Flags != 8192 && block.Flags != 16384 && block.Flags != 32768)
			{
				return -206;
			}
			// Keys larger than Record4 would overflow the entry buffer read below.
			if (block.Version > Buffers.Record4.RecordSize())
			{
				return -206;
			}
			uint current = block.Stride;
			while (current != 0)
			{
				long blockOffset = (long)block.Flags * (long)current;
				offset = blockOffset;
				Buffers.BufferPointer currentBuffer = Buffers.Record3.ToBytes(Buffers.Record3.Reference(node));
				status = ReadRaw(Buffers.ObjectTable.Identity(session.Table), session.Parent, offset, Buffers.Record3.RecordSize(), currentBuffer);
				if (status != 0)
				{
					return status;
				}
				Buffers.RecordHandle2 currentHandle = Buffers.RecordHandle2.FromRecord(Buffers.Record3.Reference(node));
				ConvertRecord(Buffers.RecordArray.FromRecord(Buffers.Record3.Reference(node)), currentHandle);
				if ((sbyte)node.Kind != -1)
				{
					return -206;
				}
				uint index = 0u;
				while (index < node.Width)
				{
					Buffers.Tag2 tag = new Buffers.Tag2();
					Buffers.Record4 entry = new Buffers.Record4();
					offset = blockOffset + (long)block.Flags - (long)(index + 1u) * 2L;
					Buffers.BufferPointer tagBuffer = Buffers.Tag2.ToBytes(Buffers.Tag2.Reference(tag));
					status = ReadRaw(Buffers.ObjectTable.Identity(session.Table), session.Parent, offset, 2u, tagBuffer);
					if (status != 0)
					{
						return status;
					}
					Buffers.TagHandle tagHandle = Buffers.TagHandle.FromTag(Buffers.Tag2.Reference(tag));
					ConvertTag(Buffers.TagArray.FromTag(Buffers.Tag2.Reference(tag)), tagHandle);
					if (tag.Id >= block.Flags)
					{
						return -206;
					}
					offset = blockOffset + (long)tag.Id;
					Buffers.BufferPointer entryBuffer = Buffers.Record4.ToAddress(Buffers.Record4.Identity(entry));
					status = ReadRaw(Buffers.ObjectTable.Identity(session.Table), session.Parent, offset, Buffers.Record4.RecordSize(), entryBuffer);
					if (status != 0)
					{
						return status;
					}
					Buffers.NullableRecordCursor entryCursor = Buffers.NullableRecordCursor.Wrap(Buffers.Record4.Identity(entry));
					ConvertRecordEntry(Buffers.RecordCursor.Wrap(Buffers.Record4.Identity(entry)), entryCursor);
					index++;
				}
				current = node.Key;
			}
			return -206;
		}

		public static Buffers.Frame CreateParserState()
		{
			Buffers.Frame result = new Buffers.Frame();
			return result;
		}

		/// <summary>
		/// Drops the extent list reference and rewinds to the first extent at byte 0, without
		/// releasing it; DisposeParserState releases first.
		/// </summary>
		public static void ResetParserState(Buffers.SessionState session, Buffers.Frame frame)
		{
			Buffers.ObjectSegment owner = Buffers.ObjectSegment.FromValue((ValueType)null);
			frame.Owner = owner;
			frame.Width = 0u;
			frame.Height = 0u;
			frame.Depth = 0u;
		}

		public static void DisposeParserState(Buffers.SessionState session, Buffers.Frame frame)
		{
			if (Buffers.ObjectSegment.IsNotEqual(frame.Owner, (ValueType)null))
			{
				ReleaseObject(frame.Owner);
			}
			ResetParserState(session, frame);
		}

		/// <summary>
		/// Reads one record at (block, index) into record and output. Returns 1 when the record's
		/// tag differs from expectedTag (-1 accepts any tag), 0 on success, a read status, or -206
		/// on a bad layout.
		/// </summary>
		public static int DecodeMatchAt(Buffers.SessionState session, uint block, uint index, short expectedTag, Buffers.BufferPointer output, Buffers.PageSpan record)
		{
			Buffers.Tag2 tag = new Buffers.Tag2();
			Buffers.Word word = new Buffers.Word();
			Buffers.Slot3 slot = new Buffers.Slot3();
			long blockOffset = (long)session.Lookup.Flags * (long)block;
			long offset = blockOffset + (long)session.Lookup.Flags - (long)(index + 1u) * 2L;
			Buffers.BufferPointer tagBuffer = Buffers.Tag2.ToBytes(Buffers.Tag2.Reference(tag));
			int status = ReadAt(session, offset, 2u, tagBuffer);
			if (status != 0)
			{
				return status;
			}
			Buffers.TagHandle tagHandle = Buffers.TagHandle.FromTag(Buffers.Tag2.Reference(tag));
			ConvertTag(Buffers.TagArray.FromTag(Buffers.Tag2.Reference(tag)), tagHandle);
			if (tag.Id >= session.Lookup.Flags)
			{
				return -206;
			}
			offset = blockOffset + (long)tag.Id;
			Buffers.BufferPointer wordBuffer = Buffers.Word.ToBytes(Buffers.Word.Reference(word));
			status = ReadAt(session, offset, Buffers.Word.WordSize(), wordBuffer);
			if (status != 0)
			{
				return status;
			}
			Buffers.WordHandle wordHandle = Buffers.WordHandle.FromWord(Buffers.Word.Reference(word));
			ConvertWord(Buffers.WordArray.FromWord(Buffers.Word.Reference(word)), wordHandle);
			if (word.Id > session.Lookup.Version)
			{
				return -206;
			}
			Buffers.BufferPointer recordBuffer = default(Buffers.BufferPointer);
			recordBuffer = Buffers.PageSpan.ToBuffer(record);
			status = ReadAt(session, offset, (uint)((ulong)Buffers.Word.WordSize() + (ulong)word.Id), recordBuffer);
			if (status != 0)
			{
				return status;
			}
			if (IsValidPage(Buffers.PageView.FromSpan(record)) == 0)
			{
				return -206;
			}
			ConvertPage(Buffers.PageView.FromSpan(record), record);
			// The record body begins after the 2-byte key length field and the key bytes.
			long slotOffset = offset + 2L + record.GetRecord().Kind;
			offset = slotOffset;
			Buffers.BufferPointer slotBuffer = Buffers.Slot3.ToBuffer(Buffers.Slot3.CopyOf(slot));
			status = ReadAt(session, offset, Buffers.Slot3.SlotSize(), slotBuffer);
			if (status != 0)
			{
				return status;
			}
			Buffers.RecordSpan2 slotSpan = Buffers.RecordSpan2.FromSlot(Buffers.Slot3.CopyOf(slot));
			ConvertSlot(Buffers.RecordView3.FromSlot(Buffers.Slot3.CopyOf(slot)), slotSpan);
			if ((short)slot.Tag != expectedTag && expectedTag != -1)
			{
				return 1;
			}
			switch ((short)slot.Tag)
			{
			default:
				return -206;
			case 3:
			case 4:
				{
					Buffers.Half nameLength = new Buffers.Half();
					Buffers.RecordSlice slice = default(Buffers.RecordSlice);
					// The name length is read 8 bytes into the body.
					offset = slotOffset + 8L;
					Buffers.BufferPointer lengthBuffer = Buffers.Half.ToAddress(Buffers.Half.Identity(nameLength));
					status = ReadAt(session, offset, Buffers.Half.HalfSize(), lengthBuffer);
					if (status != 0)
					{
						return status;
					}
					Buffers.NullableHalfCursor lengthCursor = Buffers.NullableHalfCursor.Wrap(Buffers.Half.Identity(nameLength));
					ConvertHalf(Buffers.HalfCursor.Wrap(Buffers.Half.Identity(nameLength)), lengthCursor);
					// Names are limited to 255 UTF-16 units; longer means corruption.
					if (nameLength.Value > 255u)
					{
						return -206;
					}
					slice = Buffers.RecordSlice.FromBuffer(output);
					offset = slotOffset;
					Buffers.BufferPointer sliceBuffer = Buffers.RecordSlice.ToBuffer(slice);
					// Reads the 10-byte fixed part plus 2 bytes per name unit; a 255-unit name
					// reads 520 bytes.
					status = ReadAt(session, offset, nameLength.Value * 2u + 10u, sliceBuffer);
					if (status != 0)
					{
						return status;
					}
					Buffers.RecordList list = Buffers.RecordList.FromSlice(slice);
					ConvertRecordList(list, slice);
					break;
				}
			case 1:
				{
					Buffers.SlotSpan header = default(Buffers.SlotSpan);
					header = Buffers.SlotSpan.FromBuffer(output);
					Buffers.BufferPointer headerBuffer = Buffers.SlotSpan.ToBuffer(header);
					status = ReadAt(session, offset, Buffers.Header2.HeaderSize(), headerBuffer);
					if (status != 0)
					{
						return status;
					}
					Buffers.SlotView headerView = Buffers.SlotView.FromSpan(header);
					ConvertHeader(headerView, header);
					break;
				}
			case 2:
				{
					Buffers.EntrySpan2 entry = default(Buffers.EntrySpan2);
					entry = Buffers.EntrySpan2.FromBuffer(output);
					Buffers.BufferPointer entryBuffer = Buffers.EntrySpan2.ToBuffer(entry);
					status = ReadAt(session, offset, Buffers.BufferView.GetRecordSize(), entryBuffer);
					if (status != 0)
					{
						return status;
					}
					Buffers.EntryView entryView = Buffers.EntryView.FromSpan(entry);
					ConvertEntry(entryView, entry);
					break;
				}
			}
			return 0;
		}

		/// <summary>
		/// Copies remaining bytes across consecutive extents, starting at frame.Height and byte
		/// frame.Depth within it, and advances the frame so the next call continues where this one
		/// stopped.
		/// </summary>
		public static int CopyDataBlocks(Buffers.SessionState session, Buffers.Frame frame, uint remaining, Buffers.BufferPointer target)
		{
			long position = default(long);
			long available = default(long);
			uint chunk = default(uint);
			long offset = default(long);
			while (remaining > 0)
			{
				position = frame.Depth;
				// Bytes left in the current extent, where each block is session.Length sectors of
				// 512 bytes; for example 8 sectors per block and 3 blocks give 12288 bytes.
				available = (long)session.Length * 512L * frame.Owner.Items[frame.Owner.Start + (int)frame.Height].BlockCount - frame.Depth;
				if (available > remaining)
				{
					chunk = remaining;
				}
				else
				{
					chunk = (uint)available;
				}
				// Absolute disk offset: the partition start plus the extent's first block, both in
				// sectors, scaled to bytes, then the position within the extent.
				offset = (session.Table.Tag + (long)session.Length * frame.Owner.Items[frame.Owner.Start + (int)frame.Height].BlockStart) * 512L + position;
				int status = ReadFromDriver(session.Parent, offset, chunk, target);
				if (status != 0)
				{
					return status;
				}
				remaining -= chunk;
				target = Buffers.BufferPointer.Add(ref target, (int)chunk);
				frame.Depth += chunk;
				// Once an extent is fully consumed, moves on to the next extent from its start.
				if (frame.Depth == (long)session.Length * 512L * frame.Owner.Items[frame.Owner.Start + (int)frame.Height].BlockCount)
				{
					frame.Depth = 0u;
					frame.Height++;
				}
			}
			return 0;
		}

		/// <summary>
		/// Advances text past the first match reported by FindFirst; with no match (uint.MaxValue)
		/// it consumes all of text.
		/// </summary>
		public static void SkipSpan(ref Buffers.NativeString text, ref Buffers.NativeString set, uint flags)
		{
			uint count = FindFirst(ref text, ref set, flags);
			if (count == uint.MaxValue)
			{
				count = text.ByteLength;
			}
			Buffers.BytePointer next = Buffers.BytePointer.Add(ref text.Bytes, (int)count);
			text.Bytes = next;
			text.ByteLength = text.ByteLength - count;
		}

		/// <summary>
		/// Skips runs of blanks and '#' comments that run to the end of line, repeating until text
		/// starts with something else or is empty.
		/// </summary>
		public static void SkipWhitespaceAndComments(ref Buffers.NativeString text, uint flags)
		{
			Buffers.BufferPointer buffer = new Buffers.BufferPointer(256u);
			Buffers.NativeString pattern = default(Buffers.NativeString);
			Buffers.BytePointer patternBytes = Buffers.BufferPointer.ToBytePointer(ref buffer);
			pattern.Bytes = patternBytes;
			while (text.ByteLength != 0)
			{
				SetFromString(ref pattern, " \t\r\n", flags);
				SkipSpan(ref text, ref pattern, flags);
				if (text.ByteLength == 0)
				{
					break;
				}
				SetFromString(ref pattern, "#", flags);
				if (CompareBuffers(ref text, ref pattern, pattern.ByteLength, 0, flags) != 0)
				{
					break;
				}
				SetFromString(ref pattern, "\r\n", flags);
				uint count = CountMatchesLimit(ref text, ref pattern, flags);
				if (count == uint.MaxValue)
				{
					count = text.ByteLength;
				}
				Buffers.BytePointer next = Buffers.BytePointer.Add(ref text.Bytes, (int)count);
				text.Bytes = next;
				text.ByteLength = text.ByteLength - count;
			}
		}

		/// <summary>
		/// Takes bytes up to the next stop character as the value. Returns 0 if a quote or '='
		/// appears before any stop character; with neither found, the rest of text is the value.
		/// </summary>
		public static byte ReadUnquotedValue(ref Buffers.NativeString text, ref Buffers.NativeString value, ref Buffers.NativeString stopChars, uint flags)
		{
			uint invalidAt = default(uint);
			Buffers.BufferPointer buffer = new Buffers.BufferPointer(32u);
			Buffers.NativeString invalid = default(Buffers.NativeString);
			Buffers.BytePointer invalidBytes = Buffers.BufferPointer.ToBytePointer(ref buffer);
			invalid.Bytes = invalidBytes;
			SetFromString(ref invalid, "\"=", flags);
			uint length = FindNextSpanRange(ref text, ref stopChars, ref invalid, ref invalidAt, flags);
			if (length == uint.MaxValue)
			{
				if (invalidAt == uint.MaxValue)
				{
					length = text.ByteLength;
				}
				else
				{
					return 0;
				}
			}
			value.Bytes = text.Bytes;
			value.ByteLength = length;
			Advance(ref text, length);
			return 1;
		}

		/// <summary>
		/// Expects text to start just past the opening quote. The value excludes the quotes and
		/// text ends up past the closing one. Returns 0 when no closing quote is found.
		/// </summary>
		public static byte ReadQuotedValue(ref Buffers.NativeString text, ref Buffers.NativeString value, uint flags)
		{
			Buffers.BufferPointer quoteBuffer = new Buffers.BufferPointer(32u);
			Buffers.NativeString quote = default(Buffers.NativeString);
			Buffers.BytePointer quoteBytes = Buffers.BufferPointer.ToBytePointer(ref quoteBuffer);
			quote.Bytes = quoteBytes;
			Buffers.BufferPointer lineBuffer = new Buffers.BufferPointer(32u);
			Buffers.NativeString lineEnd = default(Buffers.NativeString);
			Buffers.BytePointer lineBytes = Buffers.BufferPointer.ToBytePointer(ref lineBuffer);
			lineEnd.Bytes = lineBytes;
			SetFromString(ref quote, "\"", flags);
			SetFromString(ref lineEnd, "\r\n", flags);
			uint length = FindNextSpanWithFlags(ref text, ref quote, ref lineEnd, flags);
			if (length == uint.MaxValue)
			{
				return 0;
			}
			value.Bytes = text.Bytes;
			value.ByteLength = length;
			Advance(ref text, length + quote.ByteLength);
			return 1;
		}

		/// <summary>
		/// Expects text to start just past '['. Items are checked but not stored; value spans the
		/// raw bytes between the brackets. Returns 0 on an empty tail, a bad item, or anything
		/// other than ',' or ']' after an item.
		/// </summary>
		public static byte ReadArrayValue(ref Buffers.NativeString text, ref Buffers.NativeString value, uint flags)
		{
			Buffers.BufferPointer quoteBuffer = new Buffers.BufferPointer(32u);
			Buffers.NativeString quote = default(Buffers.NativeString);
			Buffers.BytePointer quoteBytes = Buffers.BufferPointer.ToBytePointer(ref quoteBuffer);
			quote.Bytes = quoteBytes;
			Buffers.BufferPointer commaBuffer = new Buffers.BufferPointer(32u);
			Buffers.NativeString comma = default(Buffers.NativeString);
			Buffers.BytePointer commaBytes = Buffers.BufferPointer.ToBytePointer(ref commaBuffer);
			comma.Bytes = commaBytes;
			Buffers.BufferPointer closeBuffer = new Buffers.BufferPointer(32u);
			Buffers.NativeString close = default(Buffers.NativeString);
			Buffers.BytePointer closeBytes = Buffers.BufferPointer.ToBytePointer(ref closeBuffer);
			close.Bytes = closeBytes;
			Buffers.BufferPointer stopBuffer = new Buffers.BufferPointer(32u);
			Buffers.NativeString stopChars = default(Buffers.NativeString);
			Buffers.BytePointer stopBytes = Buffers.BufferPointer.ToBytePointer(ref stopBuffer);
			stopChars.Bytes = stopBytes;
			Buffers.NativeString start = default(Buffers.NativeString);
			Buffers.NativeString item = default(Buffers.NativeString);
			SetFromString(ref quote, "\"", flags);
			SetFromString(ref comma, ",", flags);
			SetFromString(ref close, "]", flags);
			start = text;
			value.Bytes = text.Bytes;
			value.ByteLength = 0u;
			while (true)
			{
				SkipWhitespaceAndComments(ref text, flags);
				if (text.ByteLength == 0)
				{
					return 0;
				}
				if (CompareBuffers(ref text, ref quote, quote.ByteLength, 0, flags) == 0)
				{
					Advance(ref text, quote.ByteLength);
					if (ReadQuotedValue(ref text, ref item, flags) == 0)
					{
						return 0;
					}
				}
				else
				{
					SetFromString(ref stopChars, " \r\n\t#],", flags);
					if (ReadUnquotedValue(ref text, ref item, ref stopChars, flags) == 0)
					{
						return 0;
					}
				}
				SkipWhitespaceAndComments(ref text, flags);
				if (text.ByteLength == 0)
				{
					return 0;
				}
				if (CompareBuffers(ref text, ref comma, comma.ByteLength, 0, flags) != 0)
				{
					break;
				}
				Advance(ref text, comma.ByteLength);
			}
			if (CompareBuffers(ref text, ref close, close.ByteLength, 0, flags) == 0)
			{
				value.ByteLength = start.ByteLength - text.ByteLength;
				Advance(ref text, close.ByteLength);
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Parses "= value", where value is quoted, a bracketed list or a bare word. Text ending
		/// right after '=' yields an empty value and succeeds, while a second '=' fails.
		/// </summary>
		public static byte ReadKeyValue(ref Buffers.NativeString text, ref Buffers.NativeString value, uint flags)
		{
			Buffers.BufferPointer delimiterBuffer = new Buffers.BufferPointer(32u);
			Buffers.NativeString delimiter = default(Buffers.NativeString);
			Buffers.BytePointer delimiterBytes = Buffers.BufferPointer.ToBytePointer(ref delimiterBuffer);
			delimiter.Bytes = delimiterBytes;
			Buffers.BufferPointer bracketBuffer = new Buffers.BufferPointer(32u);
			Buffers.NativeString bracket = default(Buffers.NativeString);
			Buffers.BytePointer bracketBytes = Buffers.BufferPointer.ToBytePointer(ref bracketBuffer);
			bracket.Bytes = bracketBytes;
			Buffers.BufferPointer stopBuffer = new Buffers.BufferPointer(32u);
			Buffers.NativeString stopChars = default(Buffers.NativeString);
			Buffers.BytePointer stopBytes = Buffers.BufferPointer.ToBytePointer(ref stopBuffer);
			stopChars.Bytes = stopBytes;
			SetFromString(ref bracket, "[", flags);
			SkipWhitespaceAndComments(ref text, flags);
			if (text.ByteLength == 0)
			{
				return 0;
			}
			SetFromString(ref delimiter, "=", flags);
			if (CompareBuffers(ref text, ref delimiter, delimiter.ByteLength, 0, flags) != 0)
			{
				return 0;
			}
			Advance(ref text, delimiter.ByteLength);
			SkipWhitespaceAndComments(ref text, flags);
			if (text.ByteLength == 0)
			{
				value.Bytes = text.Bytes;
				value.ByteLength = 0u;
				return 1;
			}
			if (CompareBuffers(ref text, ref delimiter, delimiter.ByteLength, 0, flags) == 0)
			{
				return 0;
			}
			SetFromString(ref delimiter, "\"", flags);
			if (CompareBuffers(ref text, ref delimiter, delimiter.ByteLength, 0, flags) == 0)
			{
				Advance(ref text, delimiter.ByteLength);
				if (ReadQuotedValue(ref text, ref value, flags) == 0)
				{
					return 0;
				}
			}
			else if (CompareBuffers(ref text, ref bracket, bracket.ByteLength, 0, flags) == 0)
			{
				Advance(ref text, bracket.ByteLength);
				if (ReadArrayValue(ref text, ref value, flags) == 0)
				{
					return 0;
				}
			}
			else
			{
				SetFromString(ref stopChars, " \r\n\t#", flags);
				if (ReadUnquotedValue(ref text, ref value, ref stopChars, flags) == 0)
				{
					return 0;
				}
			}
			return 1;
		}

		/// <summary>
		/// Parses a list of alternating name and number items, for example ["a", 0, "b", 5], into
		/// table.Slots. Each pair fills one slot and at most 4 slots are accepted. The list must
		/// end on a number, otherwise it fails.
		/// </summary>
		public static byte ReadValueList(ref Buffers.NativeString text, ref Buffers.Block4 table, ref uint count, uint flags)
		{
			Buffers.BufferPointer quoteBuffer = new Buffers.BufferPointer(32u);
			Buffers.NativeString quote = default(Buffers.NativeString);
			Buffers.BytePointer quoteBytes = Buffers.BufferPointer.ToBytePointer(ref quoteBuffer);
			quote.Bytes = quoteBytes;
			Buffers.BufferPointer commaBuffer = new Buffers.BufferPointer(32u);
			Buffers.NativeString comma = default(Buffers.NativeString);
			Buffers.BytePointer commaBytes = Buffers.BufferPointer.ToBytePointer(ref commaBuffer);
			comma.Bytes = commaBytes;
			Buffers.BufferPointer closeBuffer = new Buffers.BufferPointer(32u);
			Buffers.NativeString close = default(Buffers.NativeString);
			Buffers.BytePointer closeBytes = Buffers.BufferPointer.ToBytePointer(ref closeBuffer);
			close.Bytes = closeBytes;
			Buffers.BufferPointer stopBuffer = new Buffers.BufferPointer(32u);
			Buffers.NativeString stopChars = default(Buffers.NativeString);
			Buffers.BytePointer stopBytes = Buffers.BufferPointer.ToBytePointer(ref stopBuffer);
			stopChars.Bytes = stopBytes;
			Buffers.NativeString start = default(Buffers.NativeString);
			Buffers.NativeString item = default(Buffers.NativeString);
			SetFromString(ref quote, "\"", flags);
			SetFromString(ref comma, ",", flags);
			SetFromString(ref close, "]", flags);
			start = text;
			count = 0u;
			byte readingName = 1;
			while (true)
			{
				// A fifth pair would index past the 4 slots.
				if (count >= 4u)
				{
					return 0;
				}
				SkipWhitespaceAndComments(ref text, flags);
				if (text.ByteLength == 0)
				{
					return 0;
				}
				if (CompareBuffers(ref text, ref quote, quote.ByteLength, 0, flags) == 0)
				{
					Advance(ref text, quote.ByteLength);
					if (ReadQuotedValue(ref text, ref item, flags) == 0)
					{
						return 0;
					}
				}
				else
				{
					SetFromString(ref stopChars, " \r\n\t#],", flags);
					if (ReadUnquotedValue(ref text, ref item, ref stopChars, flags) == 0)
					{
						return 0;
					}
				}
				if (readingName != 0)
				{
					table.Slots[(int)count].Text = item;
				}
				else if (TryParseUIntRadix(ref item, ref table.Slots[(int)count].Number, flags) == 0)
				{
					return 0;
				}
				SkipWhitespaceAndComments(ref text, flags);
				if (text.ByteLength == 0)
				{
					return 0;
				}
				if (CompareBuffers(ref text, ref comma, comma.ByteLength, 0, flags) != 0)
				{
					break;
				}
				Advance(ref text, comma.ByteLength);
				// count advances only after a number, completing one pair.
				if (readingName == 0)
				{
					count++;
				}
				byte next;
				if (readingName != 0)
				{
					next = 0;
				}
				else
				{
					next = 1;
				}
				readingName = next;
			}
			if (CompareBuffers(ref text, ref close, close.ByteLength, 0, flags) == 0)
			{
				Advance(ref text, close.ByteLength);
				if (readingName != 0)
				{
					return 0;
				}
				// The closing number is the last pair and is counted here, since no comma follows
				// it.
				count++;
				return 1;
			}
			return 0;
		}

		public static byte ReadEntry(ref Buffers.NativeString text, ref Buffers.NativeString value, uint flags)
		{
			byte result = ReadKeyValue(ref text, ref value, flags);
			return result;
		}

		/// <summary>
		/// The reset routines below clear each string to a null pointer with zero length; the
		/// fixed-size arrays hold 4 entries, matching the limit in ReadValueList.
		/// </summary>
		public static void ResetSectionTable(ref Buffers.PhysicalVolumeRecord record)
		{
			Buffers.NativeString empty = default(Buffers.NativeString);
			Buffers.BytePointer emptyBytes = Buffers.BytePointer.FromValue(null);
			empty.Bytes = emptyBytes;
			empty.ByteLength = 0u;
			record.Name = empty;
			record.Id = empty;
			record.Device = empty;
			record.Status = empty;
			record.Index = 0u;
			record.Start = 0u;
			record.Size = 0u;
		}

		public static void ResetValueSlot(ref Buffers.ValueSlot slot)
		{
			Buffers.NativeString empty = default(Buffers.NativeString);
			Buffers.BytePointer emptyBytes = Buffers.BytePointer.FromValue(null);
			empty.Bytes = emptyBytes;
			empty.ByteLength = 0u;
			slot.Text = empty;
			slot.Number = 0u;
		}

		public static void ResetKeyValueTable(ref Buffers.Block4 table)
		{
			Buffers.NativeString empty = default(Buffers.NativeString);
			Buffers.BytePointer emptyBytes = Buffers.BytePointer.FromValue(null);
			empty.Bytes = emptyBytes;
			empty.ByteLength = 0u;
			table.Key = empty;
			table.Low = 0u;
			table.Mid = 0u;
			table.Tail = empty;
			table.Capacity = 0u;
			uint index = 0u;
			while (index < 4)
			{
				ResetValueSlot(ref table.Slots[(int)index]);
				index++;
			}
		}

		public static void ResetSectionSet(ref Buffers.Chunk chunk)
		{
			Buffers.NativeString empty = default(Buffers.NativeString);
			Buffers.BytePointer emptyBytes = Buffers.BytePointer.FromValue(null);
			empty.Bytes = emptyBytes;
			empty.ByteLength = 0u;
			chunk.First = empty;
			chunk.Second = empty;
			chunk.Third = empty;
			chunk.Count = 0u;
			uint index = 0u;
			while (index < 4)
			{
				ResetKeyValueTable(ref chunk.Blocks[(int)index]);
				index++;
			}
		}

		public static void ResetConfigState(ref Buffers.Segment2 state)
		{
			Buffers.NativeString empty = default(Buffers.NativeString);
			Buffers.BytePointer emptyBytes = Buffers.BytePointer.FromValue(null);
			empty.Bytes = emptyBytes;
			empty.ByteLength = 0u;
			state.Anchor = empty;
			state.Pivot = empty;
			state.Level = 0u;
			state.Root = empty;
			state.Span = 0u;
			state.Padding = 0u;
			state.Offset = 0u;
			state.Length = 0u;
			state.Extent = 0u;
			uint index = 0u;
			while (index < 4)
			{
				ResetSectionTable(ref state.NodeList[(int)index]);
				index++;
			}
			state.Total = 0u;
			index = 0u;
			while (index < 4)
			{
				ResetSectionSet(ref state.GroupList[(int)index]);
				index++;
			}
		}
	}
}
