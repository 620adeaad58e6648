/*
 * Reads HFS+ and HFSX volumes through a SessionState, and tokenizes key = value text.
 * OpenHfsVolume fills the session with the partition start, block size, catalog extents and
 * host-order catalog B-tree header; LocateLeaf, DecodeBlock, DecodeMatchAt and OpenHfsFork need
 * those fields, and CloseHfsVolume releases and clears them. Most disk structures come big-endian
 * through ReadForkBytes and are read with GetBigEndian16/32 or put in host order by the Convert
 * methods. OpenHfsFork puts a file's extents into a Frame that CopyDataBlocks reads in order. The
 * text readers consume a NativeString from the front; Reset methods clear tables such as the
 * Block4 that ReadValueList fills.
 */
using System;

namespace App.Bytes
{
	internal partial class ByteSearch
	{
		/// <summary>
		/// Lists the folder and file records whose catalog key has parent id recordId, in key
		/// order. It looks up the smallest possible key for that parent, then walks leaf records
		/// through the forward links until a key's parent differs. Each counted record increments
		/// count; when output is not null it is also written to output.Pages from output.Offset on,
		/// so a null output only counts. Returns 0, a read status, or -206 on a damaged tree, a
		/// record of unknown type, or an output array too short for the records found.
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
			// header and entry are both views of this one 512-byte scratch buffer; each record is
			// read into it right before it is converted and used, so one overwrites the other.
			Buffers.BufferPointer scratch = new Buffers.BufferPointer(512u);
			Buffers.SlotSpan header = default(Buffers.SlotSpan);
			header = Buffers.SlotSpan.FromBuffer(scratch);
			Buffers.EntrySpan2 entry = default(Buffers.EntrySpan2);
			entry = Buffers.EntrySpan2.FromBuffer(scratch);
			// count is reset so it reports only the records of this call.
			count = 0uL;
			// Key length 6 covers the parent id and the name length; with the zero name length set
			// below, the key (recordId, empty name) sorts before every other key with that parent.
			key.Kind = 6;
			key.Length = recordId;
			key.GetPage(ref page);
			page.Version = 0;
			Buffers.ReadResult result = OpenReadResult(session);
			Buffers.BufferPointer currentBuffer = (Buffers.BufferPointer)Buffers.Record5.Duplicate(current);
			Buffers.BytePointer keyPointer = (Buffers.BytePointer)Buffers.Record5.Duplicate(key);
			Buffers.BlockArray blocks = Buffers.BlockArray.FromBlock(Buffers.Block2.Reference(session.Lookup));
			// LocateLeaf gives the leaf node and record index of the first key not less than the
			// search key; notFound means there is no such record, which is reported as -206.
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
			while (block != 0)
			{
				Buffers.Record3 node = new Buffers.Record3();
				// Lookup.Position bounds the number of leaves visited, so a loop in the forward
				// links ends with -206 instead of running forever.
				if (visited >= session.Lookup.Position)
				{
					return -206;
				}
				// Node n starts at n times the node size in the catalog file; with 4096-byte
				// nodes, node 5 starts at byte 20480.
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
				// Only leaf nodes (kind -1) can hold the records being listed.
				if ((sbyte)node.Kind != -1)
				{
					return -206;
				}
				for (uint index = first; index < node.Width; index++)
				{
					Buffers.Tag2 tag = new Buffers.Tag2();
					Buffers.Word word = new Buffers.Word();
					Buffers.Slot3 slot = new Buffers.Slot3();
					// Record offsets are 2-byte entries stored backwards from the node's end: for
					// node 5 of 4096 bytes, record 0's offset is at 20480 + 4096 - 2 = 24574 and
					// record 1's at 24572.
					offset = blockOffset + (long)session.Lookup.Flags - (long)(index + 1u) * 2L;
					Buffers.BufferPointer tagBuffer = Buffers.Tag2.ToBytes(Buffers.Tag2.Reference(tag));
					status = ReadAt(session, offset, 2u, tagBuffer);
					if (status != 0)
					{
						return status;
					}
					Buffers.TagHandle tagHandle = Buffers.TagHandle.FromTag(Buffers.Tag2.Reference(tag));
					ConvertTag(Buffers.TagArray.FromTag(Buffers.Tag2.Reference(tag)), tagHandle);
					// A record offset at or past the node size would point outside the node.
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
					// The key length may not exceed the tree's maximum key length, which
					// OpenHfsVolume bounds by the size of Record5, so the key read next fits in
					// current.
					if (word.Id > session.Lookup.Version)
					{
						return -206;
					}
					Buffers.BufferPointer recordBuffer = (Buffers.BufferPointer)Buffers.Record5.Duplicate(current);
					// Reads the 2-byte key length plus the key itself into current, still
					// big-endian.
					status = ReadAt(session, offset, (uint)((ulong)Buffers.Word.WordSize() + (ulong)word.Id), recordBuffer);
					if (status != 0)
					{
						return status;
					}
					// IsValidPage reads big-endian fields, so the key is checked before
					// ConvertPage swaps it.
					if (IsValidPage(Buffers.PageView.FromRecord(Buffers.Record5.Duplicate(current))) == 0)
					{
						return -206;
					}
					Buffers.PageSpan span = Buffers.PageSpan.FromRecord(Buffers.Record5.Duplicate(current));
					ConvertPage(Buffers.PageView.FromRecord(Buffers.Record5.Duplicate(current)), span);
					// Keys sort by parent id first, so the first key with another parent ends the
					// listing with success.
					if (current.Length != recordId)
					{
						return 0;
					}
					// Record data follows the 2-byte key length field and the key: a key length of
					// 16 puts it 18 bytes past the record offset.
					offset += current.Kind + 2L;
					Buffers.BufferPointer slotBuffer = (Buffers.BufferPointer)Buffers.Slot3.CopyOf(slot);
					status = ReadAt(session, offset, Buffers.Slot3.SlotSize(), slotBuffer);
					if (status != 0)
					{
						return status;
					}
					Buffers.RecordSpan2 slotSpan = Buffers.RecordSpan2.FromSlot(Buffers.Slot3.CopyOf(slot));
					ConvertSlot(Buffers.RecordView3.FromSlot(Buffers.Slot3.CopyOf(slot)), slotSpan);
					// Thread records (types 3 and 4) are skipped rather than listed.
					if ((short)slot.Tag == 3 || (short)slot.Tag == 4)
					{
						continue;
					}
					if ((short)slot.Tag == 1)
					{
						Buffers.BufferPointer headerBuffer = Buffers.SlotSpan.ToBuffer(header);
						// Folder record: reads HeaderSize bytes into the scratch buffer and
						// converts them to host order.
						status = ReadAt(session, offset, Buffers.Header2.HeaderSize(), headerBuffer);
						if (status != 0)
						{
							return status;
						}
						Buffers.SlotView headerView = Buffers.SlotView.FromSpan(header);
						ConvertHeader(headerView, header);
						current.GetPage(ref headerPage);
						// Only records whose key name length and first name unit, each passed
						// through SwapUInt16, are nonzero are counted.
						if (SwapUInt16(headerPage.Version) != 0)
						{
							current.GetPage(ref headerPayload);
							Buffers.ShortCursor headerFlags = headerPayload.Payload;
							if (SwapUInt16(headerFlags[0]) != 0)
							{
								if (Buffers.PageSpan2.IsNotEqual(output, (ValueType)null))
								{
									// The write index is output.Offset + count; it must lie inside
									// output.Pages, otherwise -206 is returned before the item is
									// written.
									if (output.Offset < 0 || (ulong)output.Offset + count >= (ulong)output.Pages.Length)
									{
										return -206;
									}
									ref Buffers.Page2 target = ref output.Pages[output.Offset + (int)count];
									Buffers.PageSpan source = Buffers.PageSpan.FromRecord(Buffers.Record5.Duplicate(current));
									FillFromHeader(ref target, source, header);
								}
								// count grows even when output is null, so a call with a null
								// output returns the number of items a full call would write.
								count++;
							}
						}
					}
					else if ((short)slot.Tag == 2)
					{
						Buffers.BufferPointer entryBuffer = Buffers.EntrySpan2.ToBuffer(entry);
						// File record: the same steps as the folder case, with the file record's
						// size and FillFromEntry.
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
						// Any other record type inside the parent's range is treated as a damaged
						// catalog.
						return -206;
					}
				}
				// Moves to the next leaf through node.Key; records there are read from index 0,
				// while the first leaf starts at the index LocateLeaf gave.
				block = node.Key;
				first = 0u;
				visited++;
			}
			return 0;
		}

		/// <summary>
		/// Reads the catalog B-tree through the table's extents: checks node 0 as a header node
		/// with three records, reads and validates its header record into a local Block2, then
		/// walks the leaf chain from block.Stride, reading and converting every record key. The
		/// header and keys are not kept. A failed read returns its status at once; otherwise the
		/// method ends with -206, either on a failed check or when the leaf chain ends.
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
			// Node 0 must be the header node: Value zero, kind 1 and exactly three records.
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
			// The header record follows the node descriptor, which is RecordSize bytes long.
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
			// The node size (Flags) must be a power of two from 512 to 32768.
			if (block.Flags != 512 && block.Flags != 1024 && block.Flags != 2048 && block.Flags != 4096 && block.Flags != 8192 && block.Flags != 16384 && block.Flags != 32768)
			{
				return -206;
			}
			// Version is compared with the size of Record4, the buffer each key is read into
			// below.
			if (block.Version > Buffers.Record4.RecordSize())
			{
				return -206;
			}
			uint current = block.Stride;
			uint visited = 0u;
			while (current != 0)
			{
				// Position caps the leaves visited, as in DecodeBlock.
				if (visited >= block.Position)
				{
					return -206;
				}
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
					// Record offsets outside the node are rejected before they are used.
					if (tag.Id >= block.Flags)
					{
						return -206;
					}
					offset = blockOffset + (long)tag.Id;
					Buffers.BufferPointer entryBuffer = Buffers.Record4.ToAddress(Buffers.Record4.Identity(entry));
					// Reads a fixed RecordSize bytes at each key, whatever the key's own length.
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
				visited++;
			}
			return -206;
		}

		/// <summary>
		/// Allocates a frame for OpenHfsFork to fill.
		/// </summary>
		public static Buffers.Frame CreateParserState()
		{
			Buffers.Frame result = new Buffers.Frame();
			return result;
		}

		/// <summary>
		/// Clears a frame without releasing its extents; DisposeParserState releases them first.
		/// Width is the extent count, Height the current extent index and Depth the byte offset
		/// within that extent, as OpenHfsFork and CopyDataBlocks use them.
		/// </summary>
		public static void ResetParserState(Buffers.SessionState session, Buffers.Frame frame)
		{
			Buffers.ObjectSegment owner = Buffers.ObjectSegment.FromValue((ValueType)null);
			frame.Owner = owner;
			frame.Width = 0u;
			frame.Height = 0u;
			frame.Depth = 0u;
		}

		/// <summary>
		/// Releases the frame's extent segment when it has one, then clears the fields, so a second
		/// call releases nothing.
		/// </summary>
		public static void DisposeParserState(Buffers.SessionState session, Buffers.Frame frame)
		{
			if (Buffers.ObjectSegment.IsNotEqual(frame.Owner, (ValueType)null))
			{
				ReleaseObject(frame.Owner);
			}
			ResetParserState(session, frame);
		}

		/// <summary>
		/// Reads record index of catalog node block: its key into record (checked, then converted
		/// to host order) and its data into output, sized by type. expectedTag limits the accepted
		/// record type, -1 accepting any; a mismatch returns 1 after the key has been read. Returns
		/// 0, 1, a read status, or -206 for a bad offset, key or type. A thread with a 255-unit
		/// name needs 255 * 2 + 10 = 520 bytes of output.
		/// </summary>
		public static int DecodeMatchAt(Buffers.SessionState session, uint block, uint index, short expectedTag, Buffers.BufferPointer output, Buffers.PageSpan record)
		{
			Buffers.Tag2 tag = new Buffers.Tag2();
			Buffers.Word word = new Buffers.Word();
			Buffers.Slot3 slot = new Buffers.Slot3();
			long blockOffset = (long)session.Lookup.Flags * (long)block;
			// Same offset-table arithmetic as DecodeBlock: entry index sits 2 * (index + 1) bytes
			// before the node's end.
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
			// IsValidPage needs the key still big-endian, so it runs before ConvertPage.
			if (IsValidPage(Buffers.PageView.FromSpan(record)) == 0)
			{
				return -206;
			}
			ConvertPage(Buffers.PageView.FromSpan(record), record);
			// Record data starts after the 2-byte length and the key; slotOffset keeps that start
			// because the thread case reads from it twice.
			long slotOffset = offset + 2L + record.GetRecord().Kind;
			offset = slotOffset;
			Buffers.BufferPointer slotBuffer = (Buffers.BufferPointer)Buffers.Slot3.CopyOf(slot);
			status = ReadAt(session, offset, Buffers.Slot3.SlotSize(), slotBuffer);
			if (status != 0)
			{
				return status;
			}
			Buffers.RecordSpan2 slotSpan = Buffers.RecordSpan2.FromSlot(Buffers.Slot3.CopyOf(slot));
			ConvertSlot(Buffers.RecordView3.FromSlot(Buffers.Slot3.CopyOf(slot)), slotSpan);
			// A type mismatch returns 1, distinct from read statuses and -206; OpenHfsFork turns
			// it into -206.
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
					// In a thread, type, reserved and parent id take 8 bytes, then comes the
					// 2-byte name length.
					offset = slotOffset + 8L;
					Buffers.BufferPointer lengthBuffer = Buffers.Half.ToAddress(Buffers.Half.Identity(nameLength));
					status = ReadAt(session, offset, Buffers.Half.HalfSize(), lengthBuffer);
					if (status != 0)
					{
						return status;
					}
					Buffers.NullableHalfCursor lengthCursor = Buffers.NullableHalfCursor.Wrap(Buffers.Half.Identity(nameLength));
					ConvertHalf(Buffers.HalfCursor.Wrap(Buffers.Half.Identity(nameLength)), lengthCursor);
					// More than 255 units is rejected, which keeps the read below within 520
					// bytes.
					if (nameLength.Value > 255u)
					{
						return -206;
					}
					slice = Buffers.RecordSlice.FromBuffer(output);
					offset = slotOffset;
					Buffers.BufferPointer sliceBuffer = Buffers.RecordSlice.ToBuffer(slice);
					// Reads the whole thread from its start: 10 bytes of fixed fields plus 2 bytes
					// per unit, so a 5-unit name reads 20 bytes.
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
					// Folder and file records are read at slotOffset, where offset still points,
					// in their fixed sizes.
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
		/// Reads remaining bytes of the fork opened into frame, from the frame's position on, into
		/// target, and advances that position. Each pass reads at most to the end of the current
		/// extent, then moves frame.Height to the next extent when Depth reaches its end. Returns 0
		/// or the first read status; on failure the frame keeps the position reached by the chunks
		/// already read.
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
				// Bytes left in the current extent: sectors per block (session.Length) times 512
				// times its block count, less Depth. With 4096-byte blocks Length is 8, so a
				// 2-block extent holds 8192 bytes; at Depth 1000, 7192 remain.
				available = (long)session.Length * 512L * frame.Owner.Items[frame.Owner.Start + (int)frame.Height].BlockCount - frame.Depth;
				if (available > remaining)
				{
					chunk = remaining;
				}
				else
				{
					chunk = (uint)available;
				}
				// Disk byte offset: the partition start and the extent's first block, both in
				// sectors, times 512, plus Depth. With partition start 2048, Length 8 and
				// BlockStart 100 this is (2048 + 800) * 512 + Depth.
				offset = (session.Table.Tag + (long)session.Length * frame.Owner.Items[frame.Owner.Start + (int)frame.Height].BlockStart) * 512L + position;
				int status = ReadFromDriver(session.Parent, offset, chunk, target);
				if (status != 0)
				{
					return status;
				}
				remaining -= chunk;
				target = Buffers.BufferPointer.Add(ref target, (int)chunk);
				frame.Depth += chunk;
				// At the extent's end Depth returns to 0 and Height moves on, so the next pass
				// reads the following extent.
				if (frame.Depth == (long)session.Length * 512L * frame.Owner.Items[frame.Owner.Start + (int)frame.Height].BlockCount)
				{
					frame.Depth = 0u;
					frame.Height++;
				}
			}
			return 0;
		}

		/// <summary>
		/// Drops the leading bytes counted by FindFirst from text, or all of text when FindFirst
		/// returns uint.MaxValue, moving Bytes forward and shrinking ByteLength by the same count.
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
		/// Skips any mix of blanks, tabs, line ends and comment lines starting with #, stopping at
		/// the first other byte or at the end of text.
		/// </summary>
		public static void SkipWhitespaceAndComments(ref Buffers.NativeString text, uint flags)
		{
			// One 256-byte buffer backs the pattern in turn; SetFromString refills it before every
			// use.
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
				// CompareBuffers returns 0 on a match; any first byte other than # ends the
				// skipping.
				if (CompareBuffers(ref text, ref pattern, pattern.ByteLength, 0, flags) != 0)
				{
					break;
				}
				SetFromString(ref pattern, "\r\n", flags);
				// CountMatchesLimit's result is the number of comment bytes dropped; uint.MaxValue
				// makes the comment take the rest of text, and the next pass skips the blanks
				// after it.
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
		/// Sets value to the bytes of text up to a byte of stopChars and removes them from text;
		/// value points into the same bytes, with no copy. Returns 1 on success, 0 with text
		/// unchanged on failure.
		/// </summary>
		public static byte ReadUnquotedValue(ref Buffers.NativeString text, ref Buffers.NativeString value, ref Buffers.NativeString stopChars, uint flags)
		{
			uint invalidAt = default(uint);
			Buffers.BufferPointer buffer = new Buffers.BufferPointer(32u);
			Buffers.NativeString invalid = default(Buffers.NativeString);
			Buffers.BytePointer invalidBytes = Buffers.BufferPointer.ToBytePointer(ref buffer);
			invalid.Bytes = invalidBytes;
			SetFromString(ref invalid, "\"=", flags);
			// FindNextSpanRange gives the length up to a stop byte and sets invalidAt from the
			// quote and equals-sign set.
			uint length = FindNextSpanRange(ref text, ref stopChars, ref invalid, ref invalidAt, flags);
			// With no stop byte the value runs to the end of text, unless invalidAt is other than
			// uint.MaxValue, in which case 0 is returned.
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
		/// Expects text just past an opening quote. value gets the bytes up to the closing quote
		/// and text moves past that quote: for abc" x, value is abc (3 bytes) and 4 bytes are
		/// consumed.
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
			// FindNextSpanWithFlags is given the quote and the line-end set; uint.MaxValue from it
			// returns 0 with text and value unchanged.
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
		/// Expects text just past an opening [. Reads comma-separated items, each quoted or
		/// unquoted with blanks and comments around them, and at the closing ] sets value to every
		/// byte between the brackets; the items themselves are discarded. For 1, 2] value is the 4
		/// bytes 1, 2 and text moves past the ]. Returns 0 on end of text, a bad item or a missing
		/// ].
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
			// value starts empty at the array's first byte; only its length is set at the end.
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
					// Unquoted items also end at #, ] and the comma, so an item stops right before
					// its separator.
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
				// The length between the brackets is how much text was consumed: start.ByteLength
				// - text.ByteLength.
				value.ByteLength = start.ByteLength - text.ByteLength;
				Advance(ref text, close.ByteLength);
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Reads = and the value after it, skipping blanks and comments around the =. The value may
		/// be quoted, a [ ... ] array kept as raw bytes, or unquoted up to a blank or #. Returns 1
		/// with value set, or 0 when the = is missing, a second = follows, or the value reader
		/// fails.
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
			// An = at the end of text yields an empty value and success.
			if (text.ByteLength == 0)
			{
				value.Bytes = text.Bytes;
				value.ByteLength = 0u;
				return 1;
			}
			// delimiter still holds =, so this rejects a second = right after the first.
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
				// Unlike array items, a top-level unquoted value may contain commas and ].
				SetFromString(ref stopChars, " \r\n\t#", flags);
				if (ReadUnquotedValue(ref text, ref value, ref stopChars, flags) == 0)
				{
					return 0;
				}
			}
			return 1;
		}

		/// <summary>
		/// Parses text just past [ as alternating name and number items into table.Slots: names are
		/// stored as NativeStrings pointing into text, numbers through TryParseUIntRadix. count
		/// ends as the number of complete pairs, at most 4. Returns 1 only when the list closes
		/// with ] right after a number. For "a", 0, "b", 5] slots 0 and 1 get a/0 and b/5 and count
		/// is 2.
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
				// Four complete pairs is the limit; reaching this point again after the fourth
				// returns 0.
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
				// Items alternate: a name fills Slots[count].Text and the number after it
				// Slots[count].Number.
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
				// count advances only after a number, so it counts finished pairs.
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
				// Closing right after a name leaves a pair without its number, which fails.
				if (readingName != 0)
				{
					return 0;
				}
				// The last pair has no comma after it, so it is counted here.
				count++;
				return 1;
			}
			return 0;
		}

		public static byte ReadEntry(ref Buffers.NativeString text, ref Buffers.NativeString value, uint flags)
		{
			// Same result as ReadKeyValue.
			byte result = ReadKeyValue(ref text, ref value, flags);
			return result;
		}

		/// <summary>
		/// Clears every text field to a null, zero-length NativeString and every number to 0.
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
			record.DeviceSize = 0u;
			record.ExtentStart = 0u;
			record.ExtentCount = 0u;
		}

		/// <summary>
		/// Clears one slot's text and number.
		/// </summary>
		public static void ResetValueSlot(ref Buffers.ValueSlot slot)
		{
			Buffers.NativeString empty = default(Buffers.NativeString);
			Buffers.BytePointer emptyBytes = Buffers.BytePointer.FromValue(null);
			empty.Bytes = emptyBytes;
			empty.ByteLength = 0u;
			slot.Text = empty;
			slot.Number = 0u;
		}

		/// <summary>
		/// Clears the scalar fields and four value slots through ResetValueSlot; table.Slots needs
		/// at least four entries.
		/// </summary>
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

		/// <summary>
		/// Clears the chunk and four key-value tables; chunk.Blocks needs at least four entries.
		/// </summary>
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

		/// <summary>
		/// Clears the whole state tree: its scalars, four section tables in NodeList and four
		/// section sets in GroupList, each set clearing four tables of four slots.
		/// </summary>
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

		/// <summary>
		/// Reads a big-endian 16-bit value at offset off of buffer.
		/// </summary>
		public static ushort GetBigEndian16(Buffers.BufferPointer buffer, int off)
		{
			return (ushort)((buffer[off] << 8) | buffer[off + 1]);
		}

		/// <summary>
		/// Combines four bytes most significant first: 00 00 10 00 gives 4096.
		/// </summary>
		public static uint GetBigEndian32(Buffers.BufferPointer buffer, int off)
		{
			return ((uint)buffer[off] << 24) | ((uint)buffer[off + 1] << 16) | ((uint)buffer[off + 2] << 8) | buffer[off + 3];
		}

		/// <summary>
		/// Reverses width bytes at offset off of source into target. Source and target may be the
		/// same bytes: each pair of bytes that trade places is read before either is written.
		/// </summary>
		public static void SwapFieldBytes(Buffers.BufferPointer source, Buffers.BufferPointer target, int off, int width)
		{
			// For width 4 the loop swaps bytes 0 and 3, then 1 and 2; an odd width leaves the
			// middle byte in place, and width 0 does nothing.
			for (int low = off, high = off + width - 1; low <= high; low++, high--)
			{
				byte first = source[low];
				byte last = source[high];
				target[low] = last;
				target[high] = first;
			}
		}

		/// <summary>
		/// Swaps a catalog key (key length, parent id, then the node name) held at offset off.
		/// </summary>
		public static void SwapCatalogKey(Buffers.BufferPointer source, Buffers.BufferPointer target, int off)
		{
			SwapFieldBytes(source, target, off, 2);
			SwapFieldBytes(source, target, off + 2, 4);
			SwapUnicodeName(source, target, off + 6);
		}

		/// <summary>
		/// Swaps a node name held at offset off: its length in units, then at most 255 units; the
		/// length is read from the big-endian source before the swap.
		/// </summary>
		public static void SwapUnicodeName(Buffers.BufferPointer source, Buffers.BufferPointer target, int off)
		{
			// Clamping to 255 limits the swap to 2 + 510 bytes past off.
			uint units = GetBigEndian16(source, off);
			if (units > 255u)
			{
				units = 255u;
			}
			SwapFieldBytes(source, target, off, 2);
			for (uint index = 0u; index < units; index++)
			{
				SwapFieldBytes(source, target, off + 2 + (int)index * 2, 2);
			}
		}

		/// <summary>
		/// Node descriptor: forward link, backward link, (kind and height are bytes), record count.
		/// </summary>
		public static void ConvertRecord(Buffers.RecordArray source, Buffers.RecordHandle2 target)
		{
			Buffers.BufferPointer from = Buffers.RecordArray.ToBuffer(source);
			Buffers.BufferPointer to = Buffers.RecordHandle2.ToBuffer(target);
			SwapFieldBytes(from, to, 0, 4);
			SwapFieldBytes(from, to, 4, 4);
			SwapFieldBytes(from, to, 10, 2);
			SwapFieldBytes(from, to, 12, 2);
		}

		/// <summary>
		/// Swaps one 2-byte record offset from a node's offset table.
		/// </summary>
		public static void ConvertTag(Buffers.TagArray source, Buffers.TagHandle target)
		{
			SwapFieldBytes(Buffers.TagArray.ToBuffer(source), Buffers.TagHandle.ToBuffer(target), 0, 2);
		}

		/// <summary>
		/// Swaps the 2-byte key length at the start of a record.
		/// </summary>
		public static void ConvertWord(Buffers.WordArray source, Buffers.WordHandle target)
		{
			SwapFieldBytes(Buffers.WordArray.ToBuffer(source), Buffers.WordHandle.ToBuffer(target), 0, 2);
		}

		/// <summary>
		/// Swaps the 2-byte name length of a thread record.
		/// </summary>
		public static void ConvertHalf(Buffers.HalfCursor source, Buffers.NullableHalfCursor target)
		{
			SwapFieldBytes(Buffers.HalfCursor.ToBuffer(source), Buffers.NullableHalfCursor.ToBuffer(target), 0, 2);
		}

		/// <summary>
		/// B-tree header record: depth, root, leaf records, first and last leaf, node size, maximum
		/// key length, total and free nodes, reserved, clump size, (type bytes), attributes.
		/// </summary>
		public static void ConvertBlock(Buffers.BlockArray source, Buffers.BlockHandle target)
		{
			Buffers.BufferPointer from = Buffers.BlockArray.ToBuffer(source);
			Buffers.BufferPointer to = Buffers.BlockHandle.ToBuffer(target);
			SwapFieldBytes(from, to, 0, 2);
			SwapFieldBytes(from, to, 2, 4);
			SwapFieldBytes(from, to, 6, 4);
			SwapFieldBytes(from, to, 10, 4);
			SwapFieldBytes(from, to, 14, 4);
			SwapFieldBytes(from, to, 18, 2);
			SwapFieldBytes(from, to, 20, 2);
			SwapFieldBytes(from, to, 22, 4);
			SwapFieldBytes(from, to, 26, 4);
			SwapFieldBytes(from, to, 30, 2);
			SwapFieldBytes(from, to, 32, 4);
			SwapFieldBytes(from, to, 38, 4);
		}

		public static void ConvertPage(Buffers.PageView source, Buffers.PageSpan target)
		{
			Buffers.BytePointer bytes = Buffers.PageView.ToBytes(source);
			SwapCatalogKey(Buffers.BufferPointer.FromBytePointer(ref bytes), Buffers.PageSpan.ToBuffer(target), 0);
		}

		public static void ConvertRecordEntry(Buffers.RecordCursor source, Buffers.NullableRecordCursor target)
		{
			SwapCatalogKey(Buffers.RecordCursor.ToBuffer(source), Buffers.NullableRecordCursor.ToBuffer(target), 0);
		}

		/// <summary>
		/// Catalog record type (folder 1, file 2, folder thread 3, file thread 4).
		/// </summary>
		public static void ConvertSlot(Buffers.RecordView3 source, Buffers.RecordSpan2 target)
		{
			Buffers.BytePointer bytes = Buffers.RecordView3.ToBytes(source);
			SwapFieldBytes(Buffers.BufferPointer.FromBytePointer(ref bytes), Buffers.RecordSpan2.ToBuffer(target), 0, 2);
		}

		/// <summary>
		/// Swaps the common head of folder and file records: type, flags, valence or reserved, id,
		/// the five dates and the BSD permissions; then text encoding and the reserved word.
		/// </summary>
		public static void SwapCatalogRecordHead(Buffers.BufferPointer from, Buffers.BufferPointer to)
		{
			SwapFieldBytes(from, to, 0, 2);
			SwapFieldBytes(from, to, 2, 2);
			// Nine 4-byte fields at 4, 8, ... 36 follow the two 2-byte fields.
			for (int off = 4; off < 40; off += 4)
			{
				SwapFieldBytes(from, to, off, 4);
			}
			// Bytes 40 and 41 are single bytes and stay as read; 42 is the 2-byte mode that
			// FillListingItem shifts; bytes 48 to 79 stay in disk order.
			SwapFieldBytes(from, to, 42, 2);
			SwapFieldBytes(from, to, 44, 4);
			SwapFieldBytes(from, to, 80, 4);
			SwapFieldBytes(from, to, 84, 4);
		}

		public static void ConvertHeader(Buffers.SlotView source, Buffers.SlotSpan target)
		{
			Buffers.BytePointer bytes = Buffers.SlotView.ToBytes(source);
			SwapCatalogRecordHead(Buffers.BufferPointer.FromBytePointer(ref bytes), Buffers.SlotSpan.ToBuffer(target));
		}

		/// <summary>
		/// File record: the common head plus the data fork (at 88) and resource fork (at 168), each a
		/// 64-bit logical size, clump size, total blocks and 8 extents.
		/// </summary>
		public static void ConvertEntry(Buffers.EntryView source, Buffers.EntrySpan2 target)
		{
			Buffers.BytePointer bytes = Buffers.EntryView.ToBytes(source);
			Buffers.BufferPointer from = Buffers.BufferPointer.FromBytePointer(ref bytes);
			Buffers.BufferPointer to = Buffers.EntrySpan2.ToBuffer(target);
			SwapCatalogRecordHead(from, to);
			// Two forks of 80 bytes, 88 to 167 and 168 to 247; in each the 8-byte size is followed
			// by 18 four-byte fields, the clump size, total blocks and 8 start and count pairs.
			for (int fork = 88; fork < 248; fork += 80)
			{
				SwapFieldBytes(from, to, fork, 8);
				for (int off = fork + 8; off < fork + 80; off += 4)
				{
					SwapFieldBytes(from, to, off, 4);
				}
			}
		}

		/// <summary>
		/// Thread record: type, reserved, parent id, then the node name.
		/// </summary>
		public static void ConvertRecordList(Buffers.RecordList source, Buffers.RecordSlice target)
		{
			Buffers.BufferPointer from = Buffers.RecordList.ToBuffer(source);
			Buffers.BufferPointer to = Buffers.RecordSlice.ToBuffer(target);
			SwapFieldBytes(from, to, 0, 2);
			SwapFieldBytes(from, to, 2, 2);
			SwapFieldBytes(from, to, 4, 4);
			SwapUnicodeName(from, to, 8);
		}

		/// <summary>
		/// Checks a catalog key still in disk (big-endian) order: the name holds at most 255 units
		/// and fits, with the parent id and name length, in the declared key length. Returns 1 when
		/// valid.
		/// </summary>
		public static byte IsValidPage(Buffers.PageView view)
		{
			Buffers.BytePointer bytes = Buffers.PageView.ToBytes(view);
			Buffers.BufferPointer key = Buffers.BufferPointer.FromBytePointer(ref bytes);
			uint keyLength = GetBigEndian16(key, 0);
			uint units = GetBigEndian16(key, 6);
			// keyLength 6 with 0 units passes as an empty name; keyLength 10 with 3 units fails,
			// since 6 + 6 = 12 > 10.
			if (keyLength < 6u || units > 255u || 6u + units * 2u > keyLength)
			{
				return 0;
			}
			return 1;
		}

		/// <summary>
		/// Fills a listing item from a folder record: Kind 1, size 0, the dates, the folder id in
		/// Reserved and the name from the key.
		/// </summary>
		public static void FillFromHeader(ref Buffers.Page2 target, Buffers.PageSpan source, Buffers.SlotSpan header)
		{
			Buffers.BufferPointer record = Buffers.SlotSpan.ToBuffer(header);
			FillListingItem(ref target, source, record, 1, 0uL);
		}

		/// <summary>
		/// Fills a listing item from a file record: Kind 0 and the data fork's logical size.
		/// </summary>
		public static void FillFromEntry(ref Buffers.Page2 target, Buffers.PageSpan source, Buffers.EntrySpan2 entry)
		{
			Buffers.BufferPointer record = Buffers.EntrySpan2.ToBuffer(entry);
			FillListingItem(ref target, source, record, 0, ReadUInt64At(record, 88));
		}

		/// <summary>
		/// Shared part of FillFromHeader and FillFromEntry; record is already in host order. The
		/// name (UTF-16LE after ConvertPage) is copied into the item's own 512-byte storage.
		/// </summary>
		public static void FillListingItem(ref Buffers.Page2 target, Buffers.PageSpan source, Buffers.BufferPointer record, byte kind, ulong size)
		{
			Buffers.Record5 key = source.GetRecord();
			Buffers.Page name = default(Buffers.Page);
			key.GetPage(ref name);
			// The name length is clamped to 255 units, so at most 510 bytes are copied into the
			// item's storage.
			uint units = name.Version;
			if (units > 255u)
			{
				units = 255u;
			}
			Buffers.BufferPointer storage = target.Buffer;
			// Name units start 8 bytes into the key, after key length, parent id and name length.
			Buffers.BufferPointer nameBytes = Buffers.BufferPointer.Add(ref key.data, 8);
			Buffers.BytePointer from = Buffers.BufferPointer.ToBytePointer(ref nameBytes);
			Buffers.BufferPointer.CopyFromBytes(ref from, ref storage, (int)(units * 2u));
			target.Address.Bytes = Buffers.BufferPointer.ToBytePointer(ref storage);
			target.Address.ByteLength = units * 2u;
			target.Kind = kind;
			target.Level = 0;
			target.Key = size;
			// Fields come from fixed offsets of the host-order record: 8 the id, 12, 16 and 24
			// three of the dates, 2 the flags.
			target.Hash = ReadUInt32At(record, 12);
			target.Count = ReadUInt32At(record, 16);
			target.Capacity = ReadUInt32At(record, 24);
			target.Reserved = ReadUInt32At(record, 8);
			// Only the top 4 bits of the 2-byte mode at 42 are kept: 0x41ED >> 12 gives 4.
			target.Mode = (byte)(ReadUInt16At(record, 42) >> 12);
			target.Flags = (byte)ReadUInt16At(record, 2);
		}

		/// <summary>
		/// Reads a host-order value at off; callers use it on records already converted by
		/// ConvertEntry or ConvertHeader.
		/// </summary>
		public static ulong ReadUInt64At(Buffers.BufferPointer buffer, int off)
		{
			Buffers.BufferPointer field = Buffers.BufferPointer.Add(ref buffer, off);
			Buffers.BufferCursor cursor = Buffers.BufferCursor.FromPointer(ref field);
			return Buffers.BufferCursor.ToReader(ref cursor).ReadValue();
		}

		public static uint ReadUInt32At(Buffers.BufferPointer buffer, int off)
		{
			Buffers.BufferPointer field = Buffers.BufferPointer.Add(ref buffer, off);
			Buffers.UIntPointer pointer = Buffers.UIntPointer.FromBufferPointer(ref field);
			return Buffers.UIntPointer.ToUIntReader(ref pointer).ReadUInt();
		}

		public static ushort ReadUInt16At(Buffers.BufferPointer buffer, int off)
		{
			Buffers.BufferPointer field = Buffers.BufferPointer.Add(ref buffer, off);
			Buffers.ShortCursor cursor = Buffers.ShortCursor.FromBuffer(ref field);
			return Buffers.ShortCursor.ToReader(ref cursor).Read();
		}

		/// <summary>
		/// Appends the UTF-16 units of name, from unit start on, to output (UTF-16LE, as
		/// NativeString.ToString reads it). With terminate nonzero a zero unit follows, not counted
		/// in output.Length. Returns the bytes appended, or 0xFFFFFFFF when output is too small.
		/// </summary>
		public static uint CopyName(ref Buffers.NativeString name, uint start, ref Buffers.StringBuffer output, byte terminate)
		{
			// An odd ByteLength drops its last byte. Example: a 6-byte name (3 units) from start 1
			// with terminate set needs 4 + 2 = 6 bytes; with Length 10 and Capacity 16 it writes 4
			// name bytes and a zero unit, and Length becomes 14. start equal to the unit count
			// appends nothing and returns 0.
			uint units = name.ByteLength / 2u;
			if (start > units)
			{
				return uint.MaxValue;
			}
			uint bytes = (units - start) * 2u;
			uint needed = bytes + (terminate != 0 ? 2u : 0u);
			if (output.Length + needed > output.Capacity)
			{
				return uint.MaxValue;
			}
			Buffers.BufferPointer target = Buffers.BufferPointer.Add(ref output.Data, (int)output.Length);
			Buffers.BytePointer from = Buffers.BytePointer.Add(ref name.Bytes, (int)(start * 2u));
			Buffers.BufferPointer.CopyFromBytes(ref from, ref target, (int)bytes);
			if (terminate != 0)
			{
				target[(int)bytes] = 0;
				target[(int)bytes + 1] = 0;
			}
			output.Length += bytes;
			return bytes;
		}

		/// <summary>
		/// Reads length bytes at byte offset offset of a fork made of extents (allocation block
		/// numbers relative to the partition start, in sectors, given by partitionStart). Returns 0,
		/// a read status, or -207 when the range runs past the last extent.
		/// </summary>
		public static int ReadForkBytes(long partitionStart, Buffers.Tag parent, Buffers.ObjectSegment extents, uint blockSize, long offset, uint length, Buffers.BufferPointer buffer)
		{
			// Missing extents, a zero block size and negative offsets are rejected before any
			// read.
			if (extents.Items == null || blockSize == 0u || offset < 0L)
			{
				return -207;
			}
			int index = extents.Start;
			long extentStart = 0L;
			while (length > 0u)
			{
				if (index >= extents.Items.Length)
				{
					return -207;
				}
				// Extents before the one holding offset are skipped whole; extentStart is the fork
				// offset where the current extent begins, and zero-count extents add nothing.
				long extentBytes = (long)extents.Items[index].BlockCount * blockSize;
				if (offset >= extentStart + extentBytes)
				{
					extentStart += extentBytes;
					index++;
					continue;
				}
				long within = offset - extentStart;
				long available = extentBytes - within;
				// Each read stops at the end of its extent. Example: 4096-byte blocks, extents
				// (100,2) and (300,1), offset 9000, length 500: the first extent holds 8192 bytes,
				// so index moves on; within is 808, chunk 500, and the disk offset partitionStart
				// * 512 + 300 * 4096 + 808.
				uint chunk = available < length ? (uint)available : length;
				long diskOffset = partitionStart * 512L + (long)extents.Items[index].BlockStart * blockSize + within;
				int status = ReadFromDriver(parent, diskOffset, chunk, buffer);
				if (status != 0)
				{
					return status;
				}
				// Advancing offset puts the next pass in the next extent once this one is used up.
				buffer = Buffers.BufferPointer.Add(ref buffer, (int)chunk);
				offset += chunk;
				length -= chunk;
			}
			return 0;
		}

		/// <summary>
		/// Reads bytes of the catalog file at a catalog-relative offset.
		/// </summary>
		public static int ReadAt(Buffers.SessionState session, long offset, uint length, Buffers.BufferPointer buffer)
		{
			// session.Version holds the block size in bytes, as OpenHfsVolume sets it.
			return ReadForkBytes(session.Table.Tag, session.Parent, session.Source, session.Version, offset, length, buffer);
		}

		/// <summary>
		/// Same as ReadAt, with the catalog location taken from the table alone.
		/// </summary>
		public static int ReadRaw(Buffers.ObjectTable table, Buffers.Tag parent, long offset, uint length, Buffers.BufferPointer buffer)
		{
			return ReadForkBytes(table.Tag, parent, table.Extents, table.BlockSize, offset, length, buffer);
		}

		public static Buffers.ReadResult OpenReadResult(Buffers.SessionState session)
		{
			// The node buffer is sized to the catalog node size; LocateLeaf rejects a result whose
			// NodeSize differs.
			Buffers.ReadResult result = new Buffers.ReadResult(session.Lookup.Flags);
			return result;
		}

		/// <summary>
		/// Orders two catalog keys: parent id first, then the names. HFSX volumes with binary
		/// compare (compareType 0xBC) compare units as numbers; HFS+ folds case first.
		/// </summary>
		public static int CompareCatalogKeys(uint parentA, ushort[] nameA, uint parentB, ushort[] nameB, byte binary)
		{
			// Example: equal parents and names ab and abc: the shared units match, so the shorter
			// name sorts first and -1 is returned.
			if (parentA != parentB)
			{
				return parentA < parentB ? -1 : 1;
			}
			int count = Math.Min(nameA.Length, nameB.Length);
			for (int index = 0; index < count; index++)
			{
				uint a = nameA[index];
				uint b = nameB[index];
				if (binary == 0)
				{
					// Case folding applies char.ToLowerInvariant to each UTF-16 unit.
					a = char.ToLowerInvariant((char)a);
					b = char.ToLowerInvariant((char)b);
				}
				if (a != b)
				{
					return a < b ? -1 : 1;
				}
			}
			return nameA.Length.CompareTo(nameB.Length);
		}

		/// <summary>
		/// Reads the node-relative key at off from a big-endian node: parent id and name units.
		/// Returns 0 when the key does not fit in the node.
		/// </summary>
		public static byte ReadNodeKey(Buffers.BufferPointer node, uint nodeSize, uint off, ref uint parent, ref ushort[] name)
		{
			// The first 8 bytes, key length, parent id and name length, must fit before any of
			// them are read.
			if (off + 8u > nodeSize)
			{
				return 0;
			}
			uint keyLength = GetBigEndian16(node, (int)off);
			uint units = GetBigEndian16(node, (int)off + 6);
			// The name must fit as well: a key at 4000 with 50 units needs 4000 + 8 + 100 = 4108
			// bytes, more than a 4096-byte node.
			if (keyLength < 6u || units > 255u || off + 8u + units * 2u > nodeSize)
			{
				return 0;
			}
			parent = GetBigEndian32(node, (int)off + 2);
			name = new ushort[units];
			for (uint index = 0u; index < units; index++)
			{
				name[index] = GetBigEndian16(node, (int)(off + 8u + index * 2u));
			}
			return 1;
		}

		/// <summary>
		/// Descends the catalog B-tree from the root to the leaf that holds the first record whose
		/// key is not less than key (a host-order Record5). On success firstBlock and startIndex
		/// give that record and current receives its key bytes; notFound is 1 when every key is
		/// smaller. Returns 0, a read status, or -206 on a damaged tree.
		/// </summary>
		public static int LocateLeaf(Buffers.ObjectTable table, Buffers.Tag parent, Buffers.ObjectSegment source, uint blockSize, Buffers.BlockArray header, Buffers.ReadResult result, Buffers.BytePointer key, Buffers.BufferPointer current, ushort depth, ref int notFound, ref uint firstBlock, ref uint startIndex)
		{
			Buffers.Block2 tree = header.Target;
			uint nodeSize = tree.Flags;
			byte binary = (byte)(tree.CompareType == 0xBC ? 1 : 0);
			Buffers.BufferPointer searchKey = Buffers.BufferPointer.FromBytePointer(ref key);
			Buffers.Record5 search = new Buffers.Record5(searchKey);
			Buffers.Page searchName = default(Buffers.Page);
			search.GetPage(ref searchName);
			// The search name is taken from the host-order key as it is; more than 255 units is
			// rejected.
			uint searchUnits = searchName.Version;
			if (searchUnits > 255u)
			{
				return -206;
			}
			ushort[] wanted = new ushort[searchUnits];
			Buffers.ShortCursor wantedChars = searchName.Payload;
			for (uint index = 0u; index < searchUnits; index++)
			{
				wanted[index] = wantedChars[(int)index];
			}
			if (result == null || result.NodeSize != nodeSize || nodeSize < 512u)
			{
				return -206;
			}
			// notFound is cleared only after the checks above; an early return leaves the caller's
			// value.
			notFound = 0;
			// The descent starts at the node in tree.Signature.
			uint node = tree.Signature;
			uint level = 0u;
			Buffers.BufferPointer buffer = result.Node;
			while (true)
			{
				// Node 0 holds the tree header and cannot appear here; node numbers must stay
				// below tree.Position, and level may not pass depth, which stops a cyclic index
				// from looping.
				if (node == 0u || node >= tree.Position || level > depth)
				{
					return -206;
				}
				int status = ReadForkBytes(table.Tag, parent, source, blockSize, (long)node * nodeSize, nodeSize, buffer);
				if (status != 0)
				{
					return status;
				}
				sbyte kind = (sbyte)buffer[8];
				uint records = GetBigEndian16(buffer, 10);
				// A node with no records, or an offset table that would reach the 14-byte
				// descriptor, is damaged.
				if (records == 0u || 14u + records * 2u > nodeSize)
				{
					return -206;
				}
				if (kind == 0)
				{
					// Index node: follow the last record whose key is not greater than the search
					// key, or the first record when all are greater.
					uint child = 0u;
					for (uint index = 0u; index < records; index++)
					{
						uint off = GetBigEndian16(buffer, (int)(nodeSize - (index + 1u) * 2u));
						uint recordParent = 0u;
						ushort[] recordName = null;
						if (ReadNodeKey(buffer, nodeSize, off, ref recordParent, ref recordName) == 0)
						{
							return -206;
						}
						// Without variable-length index keys (attribute bit 2) every index key
						// takes the maximum key length.
						uint pointerAt = off + 2u + ((tree.Attributes & 4u) != 0u ? GetBigEndian16(buffer, (int)off) : (uint)tree.Version);
						// Example: key length 12 at offset 14 with variable-length keys puts the
						// child pointer at 14 + 2 + 12 = 28.
						if (pointerAt + 4u > nodeSize)
						{
							return -206;
						}
						// Record 0 is taken even when its key is greater, so the descent always
						// has a child.
						if (index > 0u && CompareCatalogKeys(recordParent, recordName, search.Length, wanted, binary) > 0)
						{
							break;
						}
						child = GetBigEndian32(buffer, (int)pointerAt);
					}
					node = child;
					level++;
					continue;
				}
				if (kind != -1)
				{
					return -206;
				}
				// Leaf: the first record not smaller than the key; past the end of this node the
				// answer is the first record of the next leaf.
				for (uint index = 0u; index < records; index++)
				{
					uint off = GetBigEndian16(buffer, (int)(nodeSize - (index + 1u) * 2u));
					uint recordParent = 0u;
					ushort[] recordName = null;
					if (ReadNodeKey(buffer, nodeSize, off, ref recordParent, ref recordName) == 0)
					{
						return -206;
					}
					if (CompareCatalogKeys(recordParent, recordName, search.Length, wanted, binary) >= 0)
					{
						// Copies the 2-byte length plus the key into current, clamped to the size
						// of Record5.
						uint keyBytes = 2u + GetBigEndian16(buffer, (int)off);
						if (keyBytes > Buffers.Record5.RecordSize())
						{
							keyBytes = Buffers.Record5.RecordSize();
						}
						Buffers.BufferPointer keyAt = Buffers.BufferPointer.Add(ref buffer, (int)off);
						Buffers.BytePointer keySource = Buffers.BufferPointer.ToBytePointer(ref keyAt);
						Buffers.BufferPointer.CopyFromBytes(ref keySource, ref current, (int)keyBytes);
						firstBlock = node;
						startIndex = index;
						return 0;
					}
				}
				// Every key in this leaf is smaller: the forward link at offset 0 names the next
				// leaf, whose first record is the answer; current is not written in this case, and
				// a zero link means notFound.
				uint next = GetBigEndian32(buffer, 0);
				if (next == 0u)
				{
					notFound = 1;
					return 0;
				}
				firstBlock = next;
				startIndex = 0u;
				return 0;
			}
		}

		public static Buffers.SessionState CreateHfsState()
		{
			Buffers.SessionState result = new Buffers.SessionState();
			return result;
		}

		/// <summary>
		/// Clears the mount fields; the catalog extents are dropped, not released.
		/// </summary>
		public static void ResetHfsState(Buffers.SessionState session)
		{
			session.Length = 0u;
			session.Parent = null;
			session.Source = Buffers.ObjectSegment.FromValue((ValueType)null);
			session.Version = 0u;
			session.Table.Tag = 0L;
			session.Table.BlockSize = 0u;
			session.Table.Extents = Buffers.ObjectSegment.FromValue((ValueType)null);
			session.Table.Overflow = Buffers.ObjectSegment.FromValue((ValueType)null);
			session.Table.OverflowNodeSize = 0u;
			session.Table.OverflowFirstLeaf = 0u;
			session.Table.OverflowNodes = 0u;
			// Zeroes the host-order B-tree header copy in Lookup.
			Buffers.BufferPointer.Fill(Buffers.Block2.ToBytes(session.Lookup), 0, (int)Buffers.Block2.BlockSize());
		}

		/// <summary>
		/// Mounts the HFS+ (or HFSX) volume of the partition at start (sectors) holding length
		/// sectors: reads the volume header at byte 1024 (following an HFS wrapper to its embedded
		/// volume), takes the catalog file's extents and reads the catalog B-tree header. Returns 0,
		/// a read status, -206 when this is not HFS+, or -216 when the catalog needs the extents
		/// overflow file.
		/// </summary>
		public static int OpenHfsVolume(Buffers.SessionState session, Buffers.Tag parent, uint start, uint length)
		{
			Buffers.BufferPointer header = new Buffers.BufferPointer(512u);
			long partitionStart = start;
			// The volume header sits 1024 bytes into the partition.
			int status = ReadFromDriver(parent, partitionStart * 512L + 1024L, 512u, header);
			if (status != 0)
			{
				return status;
			}
			ushort signature = GetBigEndian16(header, 0);
			// A wrapper signature with the embedded signature at 124 means the HFS+ volume is
			// embedded; otherwise the header read is used as is.
			if (signature == 0x4244 && GetBigEndian16(header, 124) == 0x482B)
			{
				// HFS wrapper: the embedded volume starts at the first allocation block
				// (drAlBlSt, in sectors) plus the embedded extent's start times drAlBlkSiz.
				uint wrapperBlockSize = GetBigEndian32(header, 20);
				// Example: drAlBlSt 16, embedded start 10 and block size 4096 give 16 * 512 + 10 *
				// 4096 = 49152 bytes, so partitionStart grows by 96 sectors.
				long embedded = (long)GetBigEndian16(header, 28) * 512L + (long)GetBigEndian16(header, 126) * wrapperBlockSize;
				if (wrapperBlockSize == 0u || wrapperBlockSize % 512u != 0u)
				{
					return -206;
				}
				partitionStart += embedded / 512L;
				status = ReadFromDriver(parent, partitionStart * 512L + 1024L, 512u, header);
				if (status != 0)
				{
					return status;
				}
				signature = GetBigEndian16(header, 0);
			}
			// Either the HFS+ or the HFSX signature is accepted.
			if (signature != 0x482B && signature != 0x4858)
			{
				return -206;
			}
			uint blockSize = GetBigEndian32(header, 40);
			uint totalBlocks = GetBigEndian32(header, 44);
			// Block size must be a power of two of at least 512; blockSize & (blockSize - 1) is 0
			// only for powers of two.
			if (blockSize < 512u || (blockSize & (blockSize - 1u)) != 0u || totalBlocks == 0u)
			{
				return -206;
			}
			// With length given, the volume must fit in what is left of the partition after any
			// wrapper offset: 1000 blocks of 4096 bytes need 4096000 bytes, 8000 sectors.
			if (length != 0u && (ulong)blockSize * totalBlocks > ((ulong)length - (ulong)(partitionStart - start)) * 512uL)
			{
				return -206;
			}
			// The catalog file's fork data sits at 272: logical size, clump size, total blocks
			// and 8 extents.
			uint catalogBlocks = GetBigEndian32(header, 284);
			uint mapped = 0u;
			Buffers.ObjectSegment extents = ReadForkExtents(header, 288, ref mapped);
			if (extents.Items == null)
			{
				// -205 reports that the extent segment could not be allocated.
				return -205;
			}
			if (catalogBlocks == 0u)
			{
				return -206;
			}
			// The extents overflow file (fork data at 192) holds the extents past the eighth of
			// any fork; the catalog's own continue there under file id 4.
			session.Table.Tag = partitionStart;
			// Tag and BlockSize are set first because OpenOverflowFile and AppendOverflowExtents
			// read through them.
			session.Table.BlockSize = blockSize;
			status = OpenOverflowFile(session.Table, parent, header);
			if (status != 0)
			{
				return status;
			}
			// The eight extents in the header map fewer blocks than the catalog has, so the rest
			// come from the overflow file.
			if (mapped < catalogBlocks)
			{
				status = AppendOverflowExtents(session.Table, parent, 4u, ref extents, mapped, catalogBlocks);
				if (status != 0)
				{
					return status;
				}
			}
			session.Parent = parent;
			// Length is the block size in sectors (8 for 4096-byte blocks), used by
			// CopyDataBlocks; ReadAt uses Version, the block size in bytes.
			session.Length = blockSize / 512u;
			session.Version = blockSize;
			session.Source = extents;
			// Source and Table.Extents are the same segment; CloseHfsVolume releases it through
			// Source.
			session.Table.Extents = extents;
			Buffers.Record3 node = new Buffers.Record3();
			status = ReadAt(session, 0L, Buffers.Record3.RecordSize(), Buffers.Record3.ToBytes(node));
			if (status != 0)
			{
				return status;
			}
			ConvertRecord(Buffers.RecordArray.FromRecord(node), Buffers.RecordHandle2.FromRecord(node));
			// Node 0 of the catalog must be the header node (kind 1); its header record follows
			// the descriptor.
			if ((sbyte)node.Kind != 1)
			{
				return -206;
			}
			status = ReadAt(session, Buffers.Record3.RecordSize(), Buffers.Block2.BlockSize(), Buffers.Block2.ToBytes(session.Lookup));
			if (status != 0)
			{
				return status;
			}
			ConvertBlock(Buffers.BlockArray.FromBlock(session.Lookup), Buffers.BlockHandle.FromBlock(session.Lookup));
			uint nodeSize = session.Lookup.Flags;
			// Node size must be a power of two from 512 to 32768.
			if (nodeSize < 512u || nodeSize > 32768u || (nodeSize & (nodeSize - 1u)) != 0u)
			{
				return -206;
			}
			// The maximum key length must hold at least the parent id and name length, and with
			// its own 2-byte length fit in a Record5, which DecodeBlock and LocateLeaf copy keys
			// into.
			if (session.Lookup.Version < 6u || session.Lookup.Version + 2u > Buffers.Record5.RecordSize())
			{
				return -206;
			}
			if (session.Lookup.Length == 0 || session.Lookup.Signature == 0u || session.Lookup.Position == 0u)
			{
				return -206;
			}
			return 0;
		}

		/// <summary>
		/// Takes the extents overflow file's extents from the volume header and reads its B-tree
		/// header (node size, first leaf, total nodes) into table. An empty overflow file is
		/// allowed; forks that need it then fail with -216.
		/// </summary>
		public static int OpenOverflowFile(Buffers.ObjectTable table, Buffers.Tag parent, Buffers.BufferPointer volumeHeader)
		{
			// The overflow fields are cleared first, so an early return leaves the overflow file
			// unused.
			table.Overflow = Buffers.ObjectSegment.FromValue((ValueType)null);
			table.OverflowNodeSize = 0u;
			table.OverflowFirstLeaf = 0u;
			table.OverflowNodes = 0u;
			uint mapped = 0u;
			// The overflow file's extents sit 16 bytes into its fork data, at 208.
			Buffers.ObjectSegment extents = ReadForkExtents(volumeHeader, 208, ref mapped);
			if (extents.Items == null)
			{
				return -205;
			}
			// No mapped blocks means an empty overflow file, and the fields stay zero.
			if (mapped == 0u)
			{
				return 0;
			}
			Buffers.BufferPointer header = new Buffers.BufferPointer(Buffers.Record3.RecordSize() + Buffers.Block2.BlockSize());
			// Reads the node descriptor and the header record of node 0 in one read, then takes
			// fields big-endian without converting.
			int status = ReadForkBytes(table.Tag, parent, extents, table.BlockSize, 0L, Buffers.Record3.RecordSize() + Buffers.Block2.BlockSize(), header);
			if (status != 0)
			{
				return status;
			}
			// The header record starts at 14; node size is at 18 within it, the first leaf at 10
			// and the total nodes at 22.
			uint nodeSize = GetBigEndian16(header, 14 + 18);
			if ((sbyte)header[8] != 1 || nodeSize < 512u || nodeSize > 32768u || (nodeSize & (nodeSize - 1u)) != 0u)
			{
				return -206;
			}
			table.Overflow = extents;
			table.OverflowNodeSize = nodeSize;
			table.OverflowFirstLeaf = GetBigEndian32(header, 14 + 10);
			table.OverflowNodes = GetBigEndian32(header, 14 + 22);
			return 0;
		}

		/// <summary>
		/// Reads the eight big-endian extents (start block, block count) of the HFS+ fork data whose
		/// extent records begin at offset in header, and adds their block counts to mapped. Items is
		/// null when the segment could not be allocated.
		/// </summary>
		public static Buffers.ObjectSegment ReadForkExtents(Buffers.BufferPointer header, int offset, ref uint mapped)
		{
			Buffers.ObjectSegment extents = new Buffers.ObjectSegment(8u);
			// The loop stops at once when the segment has no Items, leaving mapped unchanged.
			for (int index = 0; extents.Items != null && index < 8; index++)
			{
				extents.Items[index].BlockStart = GetBigEndian32(header, offset + index * 8);
				extents.Items[index].BlockCount = GetBigEndian32(header, offset + 4 + index * 8);
				mapped += extents.Items[index].BlockCount;
			}
			return extents;
		}

		/// <summary>
		/// Appends to extents the data-fork extents of fileId kept in the extents overflow file,
		/// walking its leaf nodes in key order from the first leaf, until totalBlocks blocks are
		/// mapped. Returns 0, a read status, -206 on a damaged tree, or -216 when the overflow file
		/// does not cover the fork.
		/// </summary>
		public static int AppendOverflowExtents(Buffers.ObjectTable table, Buffers.Tag parent, uint fileId, ref Buffers.ObjectSegment extents, uint mapped, uint totalBlocks)
		{
			uint nodeSize = table.OverflowNodeSize;
			if (nodeSize == 0u)
			{
				return -216;
			}
			System.Collections.Generic.List<Buffers.ObjectExtent> list = new System.Collections.Generic.List<Buffers.ObjectExtent>();
			// The new list starts with the nonzero extents already known, from extents.Start on.
			for (int index = extents.Start; index < extents.Items.Length; index++)
			{
				if (extents.Items[index].BlockCount != 0u)
				{
					list.Add(extents.Items[index]);
				}
			}
			Buffers.BufferPointer node = new Buffers.BufferPointer(nodeSize);
			uint current = table.OverflowFirstLeaf;
			uint visited = 0u;
			while (current != 0u && mapped < totalBlocks)
			{
				// Node numbers and the visit count are both bounded by the total nodes, which ends
				// a loop in the leaf links.
				if (current >= table.OverflowNodes || visited >= table.OverflowNodes)
				{
					return -206;
				}
				int status = ReadForkBytes(table.Tag, parent, table.Overflow, table.BlockSize, (long)current * nodeSize, nodeSize, node);
				if (status != 0)
				{
					return status;
				}
				if ((sbyte)node[8] != -1)
				{
					return -206;
				}
				uint records = GetBigEndian16(node, 10);
				for (uint index = 0u; index < records && mapped < totalBlocks; index++)
				{
					uint off = GetBigEndian16(node, (int)(nodeSize - (index + 1u) * 2u));
					// Key: length 10, fork type (0 data), pad, file id, first block of the record.
					if (off + 12u + 64u > nodeSize || GetBigEndian16(node, (int)off) != 10u)
					{
						return -206;
					}
					// Records for other files or for another fork type are skipped.
					if (node[(int)off + 2] != 0 || GetBigEndian32(node, (int)off + 4) != fileId)
					{
						continue;
					}
					// An overflow record must begin exactly where the mapped blocks end: with 800
					// of 1000 blocks mapped, its first block must be 800.
					if (GetBigEndian32(node, (int)off + 8) != mapped)
					{
						return -206;
					}
					// A record holds up to 8 extents of 8 bytes each from off + 12; a zero count
					// ends the record.
					for (uint extent = 0u; extent < 8u && mapped < totalBlocks; extent++)
					{
						Buffers.ObjectExtent item = default(Buffers.ObjectExtent);
						item.BlockStart = GetBigEndian32(node, (int)(off + 12u + extent * 8u));
						item.BlockCount = GetBigEndian32(node, (int)(off + 16u + extent * 8u));
						if (item.BlockCount == 0u)
						{
							break;
						}
						list.Add(item);
						mapped += item.BlockCount;
					}
				}
				// Leaves are walked through the forward link at offset 0 of each node.
				current = GetBigEndian32(node, 0);
				visited++;
			}
			// The leaf chain ended before every block was mapped.
			if (mapped < totalBlocks)
			{
				return -216;
			}
			// extents is replaced by a new segment of all collected extents, starting at index 0.
			extents = new Buffers.ObjectSegment(list.ToArray(), 0);
			return 0;
		}

		public static void CloseHfsVolume(Buffers.SessionState session)
		{
			// Releases the catalog extents, then clears every mount field through ResetHfsState.
			if (Buffers.ObjectSegment.IsNotEqual(session.Source, (ValueType)null))
			{
				ReleaseObject(session.Source);
			}
			ResetHfsState(session);
		}

		/// <summary>
		/// Opens the data fork of the file with id fileId for CopyDataBlocks: finds its file
		/// thread, then the file record under the thread's parent and name, and puts the fork's
		/// extents into frame. Returns 0, a read status, -206 when the id is no file, or -216 when
		/// the fork continues in the extents overflow file.
		/// </summary>
		public static int OpenHfsFork(Buffers.SessionState session, Buffers.Frame frame, uint fileId)
		{
			Buffers.Record5 key = new Buffers.Record5();
			Buffers.Record5 found = new Buffers.Record5();
			Buffers.BufferPointer output = new Buffers.BufferPointer(520u);
			int notFound = 0;
			uint block = 0u;
			uint index = 0u;
			Buffers.Page name = default(Buffers.Page);
			// First key: fileId with an empty name, the key of the file's thread record.
			key.Kind = 6;
			key.Length = fileId;
			key.GetPage(ref name);
			name.Version = 0;
			Buffers.ReadResult result = OpenReadResult(session);
			Buffers.BlockArray blocks = Buffers.BlockArray.FromBlock(session.Lookup);
			int status = LocateLeaf(session.Table, session.Parent, session.Source, session.Version, blocks, result, key, found, session.Lookup.Length, ref notFound, ref block, ref index);
			if (status != 0)
			{
				return status;
			}
			if (notFound != 0)
			{
				return -206;
			}
			Buffers.PageSpan record = Buffers.PageSpan.FromRecord(found);
			// Tag 4 accepts only a file thread; any other record type yields 1, reported as -206.
			status = DecodeMatchAt(session, block, index, 4, output, record);
			if (status != 0)
			{
				return status == 1 ? -206 : status;
			}
			// LocateLeaf returns the first key not less than the search key, so a different parent
			// means fileId has no thread.
			if (found.Length != fileId)
			{
				return -206;
			}
			// The thread gives the file's parent and name: the key of its file record.
			Buffers.RecordSlice thread = Buffers.RecordSlice.FromBuffer(output);
			uint units = thread.NameLength;
			uint parentId = thread.ParentId;
			key.Length = parentId;
			// Key length is 6 plus 2 bytes per unit: a 5-unit name gives 16.
			key.Kind = (ushort)(6u + units * 2u);
			name.Version = (ushort)units;
			Buffers.BufferPointer nameTarget = Buffers.BufferPointer.Add(ref key.data, 8);
			Buffers.BufferPointer nameSource = thread.Name;
			Buffers.BytePointer nameBytes = Buffers.BufferPointer.ToBytePointer(ref nameSource);
			// The name is copied into key before the second DecodeMatchAt, which overwrites output
			// with the file record.
			Buffers.BufferPointer.CopyFromBytes(ref nameBytes, ref nameTarget, (int)(units * 2u));
			status = LocateLeaf(session.Table, session.Parent, session.Source, session.Version, blocks, result, key, found, session.Lookup.Length, ref notFound, ref block, ref index);
			if (status != 0)
			{
				return status;
			}
			if (notFound != 0)
			{
				return -206;
			}
			// Tag 2 requires a file record at the found position.
			status = DecodeMatchAt(session, block, index, 2, output, record);
			if (status != 0)
			{
				return status == 1 ? -206 : status;
			}
			// The record found must carry exactly the thread's parent and name.
			Buffers.Page foundName = default(Buffers.Page);
			found.GetPage(ref foundName);
			if (found.Length != parentId || foundName.Version != units)
			{
				return -206;
			}
			Buffers.BufferPointer foundAt = Buffers.BufferPointer.Add(ref found.data, 8);
			Buffers.BytePointer foundBytes = Buffers.BufferPointer.ToBytePointer(ref foundAt);
			Buffers.BytePointer wantedBytes = Buffers.BufferPointer.ToBytePointer(ref nameTarget);
			// Both names are in host order, the thread's after ConvertRecordList and the found
			// key's after ConvertPage, so a byte compare is enough.
			if (Buffers.BytePointer.Compare(ref foundBytes, ref wantedBytes, (int)(units * 2u)) != 0)
			{
				return -206;
			}
			// Data fork at 88: logical size, clump size, total blocks, then 8 extents.
			ulong logicalSize = ReadUInt64At(output, 88);
			// Total blocks sit at 88 + 12 and the extents from 88 + 16 on, as in the volume
			// header's fork data.
			uint totalBlocks = ReadUInt32At(output, 100);
			Buffers.ObjectSegment extents = new Buffers.ObjectSegment(8u);
			if (extents.Items == null)
			{
				return -205;
			}
			ulong mapped = 0uL;
			uint count = 0u;
			for (int extent = 0; extent < 8; extent++)
			{
				extents.Items[extent].BlockStart = ReadUInt32At(output, 104 + extent * 8);
				extents.Items[extent].BlockCount = ReadUInt32At(output, 108 + extent * 8);
				mapped += extents.Items[extent].BlockCount;
				// count holds the nonzero extents among the eight.
				if (extents.Items[extent].BlockCount != 0u)
				{
					count++;
				}
			}
			if (mapped < totalBlocks)
			{
				status = AppendOverflowExtents(session.Table, session.Parent, fileId, ref extents, (uint)mapped, totalBlocks);
				if (status != 0)
				{
					return status;
				}
				// After the overflow lookup every extent in the new segment counts.
				count = (uint)(extents.Items.Length - extents.Start);
				mapped = totalBlocks;
			}
			// The mapped blocks must cover the logical size: 3 blocks of 4096 bytes hold 12288
			// bytes, enough for 10000.
			if (mapped * session.Version < logicalSize)
			{
				return -206;
			}
			// Any segment the frame held is released before the new one replaces it, and the read
			// position restarts at 0.
			if (Buffers.ObjectSegment.IsNotEqual(frame.Owner, (ValueType)null))
			{
				ReleaseObject(frame.Owner);
			}
			frame.Owner = extents;
			frame.Width = count;
			frame.Height = 0u;
			frame.Depth = 0u;
			return 0;
		}
	}
}
