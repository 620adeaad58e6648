using System;
using System.IO;

namespace App.Bytes
{
	partial class ByteSearch
	{
		public static int ProcessBlockChunk(Buffers.StateHeader state, Buffers.BytePointer block, Buffers.ElementSlice items, ref UInt64 count)
		{
			Buffers.BlockView entry;
			entry = Buffers.BlockView.FromBlock(block);
			while(true)
			{
				Buffers.BytePointer start = Buffers.BufferPointer.ToBytePointer(ref state.Data);
				Buffers.BytePointer current = Buffers.BlockView.ToBufferPointer(entry);
				int position = Buffers.BytePointer.DistanceTo(ref current, ref start);
				if(position == (int)state.ThirdValue)
				{
					break;
				}
				if(entry.GetChunk().RecordLength == 0 || (long)position+(long)entry.GetChunk().RecordLength > (long)state.ThirdValue)
				{
					return -212;
				}
				if(entry.GetChunk().NameLength > entry.GetChunk().RecordLength)
				{
					return -212;
				}
				Buffers.PageHeader header = new Buffers.PageHeader();
				if(entry.GetChunk().Inode != 0)
				{
					Buffers.ViewWrapper view = Buffers.ViewWrapper.FromItemView(Buffers.PageHeader.Identity(header));
					int result = ReadInode(state, entry.GetChunk().Inode, view);
					if(result != 0)
					{
						return result;
					}
					if(Buffers.ElementSlice.NotEqual(items, null))
					{
						uint mask = 0;
						uint index = (uint)count;
						ref Buffers.Element item = ref items.Items[items.Offset + (int)index];
						item.Mode = header.ShortAt0;
						Buffers.BufferPointer name = item.Name;
						Buffers.BufferPointer source = entry.GetChunk().Name;
						Buffers.BytePointer sourceBytes = Buffers.BufferPointer.ToBytePointer(ref source);
						Buffers.BufferPointer.CopyFromBytes(ref sourceBytes, ref name, entry.GetChunk().NameLength);
						Buffers.BufferPointer target = item.Name;
						Buffers.BytePointer targetBytes = Buffers.BufferPointer.ToBytePointer(ref target);
						item.NameText.Bytes = targetBytes;
						item.NameText.ByteLength = entry.GetChunk().NameLength;
						item.Size = header.UIntAt4;
						item.ChangeTime = header.UIntAt12;
						item.ModifyTime = header.UIntAt16;
						item.AccessTime = header.UIntAt8;
						item.Inode = entry.GetChunk().Inode;
						uint bit = 0;
						while(bit < 15)
						{
							Buffers.UIntPointer blocks = header.NestedAt40;
							if(blocks[(int)bit] != 0)
							{
								mask = mask+(1u<<(int)bit);
							}
							++bit;
						}
						item.BlockMask = mask;
					}
					++count;
				}
				Buffers.BytePointer next = Buffers.BlockView.ToBufferPointer(entry);
				entry = Buffers.BlockView.FromBlock(Buffers.BytePointer.Add(ref next, entry.GetChunk().RecordLength));
			}
			return 0;
		}
		public static int ProcessSymbolList(Buffers.StateHeader state, Buffers.BufferCursor2 blocks, uint blockCount, Buffers.ElementSlice items, ref UInt64 count)
		{
			uint index = 0;
			while(index < blockCount)
			{
				if(blocks[(int)index] == 0)
				{
					++index;
					continue;
				}
				int result = ReadDataBlock(state, blocks[(int)index], state.Data);
				if(result != 0)
				{
					return result;
				}
				Buffers.BytePointer block = Buffers.BufferPointer.ToBytePointer(ref state.Data);
				result = ProcessBlockChunk(state, block, items, ref count);
				if(result != 0)
				{
					return result;
				}
				++index;
			}
			return 0;
		}
		public static int ProcessDeepTable(Buffers.StateHeader state, Buffers.BytePointer table, uint size, Buffers.ElementSlice items, ref UInt64 count)
		{
			Buffers.EntryRef header;
			header = new Buffers.EntryRef();
			Buffers.BufferPointer buffer = Buffers.BufferPointer.FromValue(null);
			header = Buffers.EntryRef.FromSpan(table);
			if(header.GetRecord().ShortAt0 != 62218)
			{
				return -212;
			}
			if(Buffers.EntryRecord.BufferSize()+Buffers.NodeRecord.BufferSize()*header.GetRecord().ShortAt2 > size)
			{
				return -212;
			}
			try
			{
				if(header.GetRecord().ShortAt6 == 0)
				{
					uint nodeIndex = 0;
					while(nodeIndex < header.GetRecord().ShortAt2)
					{
						Buffers.NodeRef node;
						node = new Buffers.NodeRef();
						Buffers.BytePointer nodes = Buffers.BytePointer.Add(ref table, (int)Buffers.EntryRecord.BufferSize());
						node = Buffers.NodeRef.FromSpan(Buffers.BytePointer.Add(ref nodes, (int)(Buffers.NodeRecord.BufferSize()*nodeIndex)));
						uint blockIndex = 0;
						while(blockIndex < node.GetNode().ShortAt4)
						{
							int result;
							result = ReadDataBlock(state, node.GetNode().UIntAt8+blockIndex, state.Data);
							if(result != 0)
							{
								return result;
							}
							Buffers.BytePointer block = Buffers.BufferPointer.ToBytePointer(ref state.Data);
							result = ProcessBlockChunk(state, block, items, ref count);
							if(result != 0)
							{
								return result;
							}
							++blockIndex;
						}
						++nodeIndex;
					}
				}
				else
				{
					buffer = CreateBuffer(state.ThirdValue);
					if(Buffers.BufferPointer.AreEqual(buffer, null))
					{
						return -205;
					}
					uint leafIndex = 0;
					while(leafIndex < header.GetRecord().ShortAt2)
					{
						Buffers.LeafRef leaf;
						leaf = new Buffers.LeafRef();
						Buffers.BytePointer leaves = Buffers.BytePointer.Add(ref table, (int)Buffers.EntryRecord.BufferSize());
						leaf = Buffers.LeafRef.FromSpan(Buffers.BytePointer.Add(ref leaves, (int)(Buffers.LeafRecord.BufferSize()*leafIndex)));
						int result;
						result = ReadDataBlock(state, leaf.GetLeaf().UIntAt4, buffer);
						if(result != 0)
						{
							return result;
						}
						Buffers.BytePointer child = Buffers.BufferPointer.ToBytePointer(ref buffer);
						result = ProcessDeepTable(state, child, state.ThirdValue, items, ref count);
						if(result != 0)
						{
							return result;
						}
						++leafIndex;
					}
				}
				return 0;
			}
			finally
			{
				if(Buffers.BufferPointer.AreNotEqual(buffer, null))
				{
					ReleaseBuffer(buffer);
				}
			}
		}
		public static int ProcessTreeLevel(Buffers.StateHeader state, uint block, uint depth, Buffers.ElementSlice items, ref UInt64 count)
		{
			Buffers.UIntPointer pointers = Buffers.UIntPointer.FromValue(null);
			Buffers.BufferPointer buffer = CreateBuffer(state.ThirdValue);
			pointers = Buffers.UIntPointer.FromBufferPointer(ref buffer);
			if(Buffers.UIntPointer.AreEqual(pointers, null))
			{
				return -205;
			}
			try
			{
				Buffers.BufferPointer target = Buffers.UIntPointer.ToBufferPointer(ref pointers);
				int result;
				result = ReadDataBlock(state, block, target);
				if(result != 0)
				{
					return result;
				}
				if(depth == 0)
				{
					Buffers.BufferCursor2 cursor = Buffers.UIntPointer.ToSegment(ref pointers);
					result = ProcessSymbolList(state, cursor, state.SeventhValue, items, ref count);
					if(result != 0)
					{
						return result;
					}
				}
				else
				{
					uint index = 0;
					while(index < state.SeventhValue)
					{
						if(pointers[(int)index] == 0)
						{
							++index;
							continue;
						}
						result = ProcessTreeLevel(state, pointers[(int)index], depth-1, items, ref count);
						if(result != 0)
						{
							return result;
						}
						++index;
					}
				}
				return 0;
			}
			finally
			{
				if(Buffers.UIntPointer.AreNotEqual(pointers, null))
				{
					ReleaseObject(pointers);
				}
			}
		}
		public static int ProcessHeader(Buffers.StateHeader state, uint inode, Buffers.ElementSlice items, ref UInt64 count)
		{
			Buffers.PageHeader header = new Buffers.PageHeader();
			count = 0;
			Buffers.ViewWrapper view = Buffers.ViewWrapper.FromItemView(Buffers.PageHeader.Identity(header));
			int result;
			result = ReadInode(state, inode, view);
			if(result != 0)
			{
				return result;
			}
			if((header.UIntAt32&524288) == 0)
			{
				Buffers.UIntPointer blocks = header.NestedAt40;
				Buffers.BufferCursor2 direct = Buffers.UIntPointer.ToSegment(ref blocks);
				result = ProcessSymbolList(state, direct, 12, items, ref count);
				if(result != 0)
				{
					return result;
				}
				uint level = 0;
				while(level < 3)
				{
					Buffers.UIntPointer pointers = header.NestedAt40;
					if(pointers[(int)level+12] == 0)
					{
						++level;
						continue;
					}
					Buffers.UIntPointer indirect = header.NestedAt40;
					result = ProcessTreeLevel(state, indirect[(int)level+12], level, items, ref count);
					if(result != 0)
					{
						return result;
					}
					++level;
				}
			}
			else
			{
				Buffers.UIntPointer extents = header.NestedAt40;
				Buffers.BufferPointer extentBuffer = Buffers.UIntPointer.ToBufferPointer(ref extents);
				Buffers.BytePointer extentBytes = Buffers.BufferPointer.ToBytePointer(ref extentBuffer);
				result = ProcessDeepTable(state, extentBytes, 60, items, ref count);
				if(result != 0)
				{
					return result;
				}
			}
			return 0;
		}
		public static Buffers.PageHeader2 CreateDecoderState()
		{
			Buffers.PageHeader2 decoder = new Buffers.PageHeader2();
			return decoder;
		}
		public static void InitDecoderState(Buffers.StateHeader state, Buffers.PageHeader2 decoder)
		{
			uint index = 0;
			while(index < 4)
			{
				decoder.Entries[(int)index] = uint.MaxValue;
				Buffers.UIntPointer empty;
				empty = Buffers.UIntPointer.FromValue(null);
				ref Buffers.UIntPointer page = ref decoder.Pages[(int)index];
				page = empty;
				++index;
			}
			Buffers.ItemSpan span;
			span = Buffers.ItemSpan.FromBoxed(null);
			decoder.Span = span;
			decoder.Revision = 0;
			decoder.PageSize = 0;
			decoder.PageCount = 0;
			decoder.FreeCount = 0;
			Buffers.BufferPointer buffer = Buffers.BufferPointer.FromValue(null);
			decoder.Buffer = buffer;
			decoder.Version = 0;
		}
		public static void ReleaseDecoderState(Buffers.StateHeader state, Buffers.PageHeader2 decoder)
		{
			if(Buffers.BufferPointer.AreNotEqual(decoder.Buffer, null))
			{
				ReleaseBuffer(decoder.Buffer);
			}
			uint index = 0;
			while(index < 4)
			{
				if(Buffers.UIntPointer.AreNotEqual(decoder.Pages[(int)index], null))
				{
					ReleaseObject(decoder.Pages[(int)index]);
				}
				++index;
			}
			if(Buffers.ItemSpan.IsNotEqualBoxed(decoder.Span, null))
			{
				ReleaseObject(decoder.Span);
			}
			InitDecoderState(state, decoder);
		}
		public static int ReadTreeSymbol(Buffers.StateHeader state, Buffers.PageHeader2 decoder, uint level, uint depth, uint block, ref byte found)
		{
			int result;
			uint start;
			if(decoder.Entries[(int)level] == uint.MaxValue)
			{
				if(Buffers.UIntPointer.AreEqual(decoder.Pages[(int)level], null))
				{
					Buffers.BufferPointer buffer = CreateBuffer(state.ThirdValue);
					Buffers.UIntPointer created;
					created = Buffers.UIntPointer.FromBufferPointer(ref buffer);
					ref Buffers.UIntPointer page = ref decoder.Pages[(int)level];
					page = created;
					if(Buffers.UIntPointer.AreEqual(decoder.Pages[(int)level], null))
					{
						return -205;
					}
				}
				Buffers.BufferPointer target = Buffers.UIntPointer.ToBufferPointer(ref decoder.Pages[(int)level]);
				result = ReadDataBlock(state, block, target);
				if(result != 0)
				{
					return result;
				}
				start = 0;
			}
			else if(depth != 0)
			{
				result = ReadTreeSymbol(state, decoder, level+1, depth-1, decoder.Pages[(int)level][(int)decoder.Entries[(int)level]], ref found);
				if(result != 0)
				{
					return result;
				}
				if(found != 0)
				{
					return 0;
				}
				start = decoder.Entries[(int)level]+1;
			}
			else
			{
				start = decoder.Entries[(int)level]+1;
			}
			uint index = start;
			while(index < state.SeventhValue)
			{
				if(decoder.Pages[(int)level][(int)index] == 0)
				{
					++index;
					continue;
				}
				decoder.Entries[(int)level] = index;
				uint lower = level+1;
				while(lower < 4)
				{
					decoder.Entries[(int)lower] = uint.MaxValue;
					++lower;
				}
				if(depth == 0)
				{
					result = ReadDataBlock(state, decoder.Pages[(int)level][(int)index], decoder.Buffer);
					if(result != 0)
					{
						return result;
					}
				}
				else
				{
					result = ReadTreeSymbol(state, decoder, level+1, depth-1, decoder.Pages[(int)level][(int)index], ref found);
					if(result != 0)
					{
						return result;
					}
				}
				break;
			}
			if(index == state.SeventhValue)
			{
				found = 0;
			}
			else
			{
				found = 1;
			}
			return 0;
		}
		public static int DecodeNextSymbol(Buffers.StateHeader state, Buffers.PageHeader2 decoder, ref byte found)
		{
			found = 0;
			uint index;
			int result;
			if(decoder.Entries[0] < 11)
			{
				index = decoder.Entries[0]+1;
				while(index < 12)
				{
					if(decoder.Pages[0][(int)index] == 0)
					{
						++index;
						continue;
					}
					decoder.Entries[0] = index;
					result = ReadDataBlock(state, decoder.Pages[0][(int)index], decoder.Buffer);
					if(result != 0)
					{
						return result;
					}
					found = 1;
					return 0;
				}
				decoder.Entries[0] = 12;
				uint level = 1;
				while(level < 4)
				{
					decoder.Entries[(int)level] = uint.MaxValue;
					++level;
				}
			}
			else
			{
				if(decoder.Entries[0] == 11)
				{
					decoder.Entries[0] = 12;
					uint level = 1;
					while(level < 4)
					{
						decoder.Entries[(int)level] = uint.MaxValue;
						++level;
					}
				}
			}
			index = decoder.Entries[0];
			while(index < 15)
			{
				if(decoder.Pages[0][(int)index] == 0)
				{
					++index;
					continue;
				}
				uint depth = index-12;
				result = ReadTreeSymbol(state, decoder, 1, depth, decoder.Pages[0][(int)index], ref found);
				if(result != 0)
				{
					return result;
				}
				if(found != 0)
				{
					decoder.Entries[0] = index;
					return 0;
				}
				uint level = 1;
				while(level < 4)
				{
					decoder.Entries[(int)level] = uint.MaxValue;
					++level;
				}
				++index;
			}
			decoder.Entries[0] = 15;
			return 0;
		}
		public static int CollectTableEntries(Buffers.StateHeader state, Buffers.BytePointer table, uint size, Buffers.ItemSpan runs, ref uint count)
		{
			Buffers.EntryRef header;
			header = new Buffers.EntryRef();
			Buffers.BufferPointer buffer = Buffers.BufferPointer.FromValue(null);
			header = Buffers.EntryRef.FromSpan(table);
			if(header.GetRecord().ShortAt0 != 62218)
			{
				return -212;
			}
			if(Buffers.EntryRecord.BufferSize()+Buffers.NodeRecord.BufferSize()*header.GetRecord().ShortAt2 > size)
			{
				return -212;
			}
			try
			{
				if(header.GetRecord().ShortAt6 == 0)
				{
					if(Buffers.ItemSpan.IsNotEqualBoxed(runs, null))
					{
						uint nodeIndex = 0;
						while(nodeIndex < header.GetRecord().ShortAt2)
						{
							Buffers.NodeRef node;
							node = new Buffers.NodeRef();
							Buffers.BytePointer nodes = Buffers.BytePointer.Add(ref table, (int)Buffers.EntryRecord.BufferSize());
							node = Buffers.NodeRef.FromSpan(Buffers.BytePointer.Add(ref nodes, (int)(Buffers.NodeRecord.BufferSize()*nodeIndex)));
							runs.Items[runs.Start+(int)(count+nodeIndex)].FirstBlock = node.GetNode().UIntAt8;
							runs.Items[runs.Start+(int)(count+nodeIndex)].BlockCount = node.GetNode().ShortAt4;
							++nodeIndex;
						}
					}
					count += header.GetRecord().ShortAt2;
				}
				else
				{
					buffer = CreateBuffer(state.ThirdValue);
					if(Buffers.BufferPointer.AreEqual(buffer, null))
					{
						return -205;
					}
					uint leafIndex = 0;
					while(leafIndex < header.GetRecord().ShortAt2)
					{
						Buffers.LeafRef leaf;
						leaf = new Buffers.LeafRef();
						Buffers.BytePointer leaves = Buffers.BytePointer.Add(ref table, (int)Buffers.EntryRecord.BufferSize());
						leaf = Buffers.LeafRef.FromSpan(Buffers.BytePointer.Add(ref leaves, (int)(Buffers.LeafRecord.BufferSize()*leafIndex)));
						int result;
						result = ReadDataBlock(state, leaf.GetLeaf().UIntAt4, buffer);
						if(result != 0)
						{
							return result;
						}
						Buffers.BytePointer child = Buffers.BufferPointer.ToBytePointer(ref buffer);
						result = CollectTableEntries(state, child, state.ThirdValue, runs, ref count);
						if(result != 0)
						{
							return result;
						}
						++leafIndex;
					}
				}
				return 0;
			}
			finally
			{
				if(Buffers.BufferPointer.AreNotEqual(buffer, null))
				{
					ReleaseBuffer(buffer);
				}
			}
		}
		public static int AdvanceDistance(Buffers.StateHeader state, Buffers.PageHeader2 decoder)
		{
			decoder.PageCount++;
			if(decoder.PageCount == decoder.Span.Items[decoder.Span.Start+(int)decoder.PageSize].BlockCount)
			{
				decoder.PageSize++;
				decoder.PageCount = 0;
			}
			if(decoder.PageSize >= decoder.Revision)
			{
				return -212;
			}
			int result;
			result = ReadDataBlock(state, decoder.Span.Items[decoder.Span.Start+(int)decoder.PageSize].FirstBlock+decoder.PageCount, decoder.Buffer);
			if(result != 0)
			{
				return result;
			}
			return 0;
		}
		public static int StartDecoding(Buffers.StateHeader state, Buffers.PageHeader2 decoder, uint inode)
		{
			Buffers.PageHeader header = new Buffers.PageHeader();
			Buffers.ViewWrapper view = Buffers.ViewWrapper.FromItemView(Buffers.PageHeader.Identity(header));
			int result;
			result = ReadInode(state, inode, view);
			if(result != 0)
			{
				ReleaseDecoderState(state, decoder);
				return result;
			}
			decoder.Buffer = CreateBuffer(state.ThirdValue);
			if(Buffers.BufferPointer.AreEqual(decoder.Buffer, null))
			{
				ReleaseDecoderState(state, decoder);
				return -205;
			}
			if((header.ShortAt0&61440) == 40960 && header.UIntAt4 <= 60)
			{
				Buffers.UIntPointer blocks = header.NestedAt40;
				Buffers.BytePointer source = Buffers.UIntPointer.ToBytePointer(ref blocks);
				Buffers.BufferPointer.CopyFromBytes(ref source, ref decoder.Buffer, 60);
				decoder.Flags = 1;
			}
			else if((header.UIntAt32&524288) == 0)
			{
				Buffers.BufferPointer pageBuffer = CreateBuffer(60);
				Buffers.UIntPointer created = Buffers.UIntPointer.FromBufferPointer(ref pageBuffer);
				ref Buffers.UIntPointer page = ref decoder.Pages[0];
				page = created;
				if(Buffers.UIntPointer.AreEqual(decoder.Pages[0], null))
				{
					ReleaseDecoderState(state, decoder);
					return -205;
				}
				Buffers.BufferPointer target = Buffers.UIntPointer.ToBufferPointer(ref decoder.Pages[0]);
				Buffers.UIntPointer blocks = header.NestedAt40;
				Buffers.BytePointer source = Buffers.UIntPointer.ToBytePointer(ref blocks);
				Buffers.BufferPointer.CopyFromBytes(ref source, ref target, 60);
				byte found = 0;
				uint index = 0;
				while(index < 12)
				{
					if(decoder.Pages[0][(int)index] == 0)
					{
						++index;
						continue;
					}
					decoder.Entries[0] = index;
					result = ReadDataBlock(state, decoder.Pages[0][(int)index], decoder.Buffer);
					if(result != 0)
					{
						ReleaseDecoderState(state, decoder);
						return result;
					}
					found = 1;
					break;
				}
				index = 0;
				while(index < 3)
				{
					if(found == 0 && decoder.Pages[0][(int)index+12] != 0)
					{
						result = ReadTreeSymbol(state, decoder, 1, index, decoder.Pages[0][(int)index+12], ref found);
						if(result != 0)
						{
							ReleaseDecoderState(state, decoder);
							return result;
						}
						if(found != 0)
						{
							decoder.Entries[0] = index+12;
							break;
						}
					}
					++index;
				}
				if(found == 0 && header.UIntAt4 != 0)
				{
					ReleaseDecoderState(state, decoder);
					return -212;
				}
				decoder.Flags = 1;
			}
			else
			{
				Buffers.ItemSpan runs;
				runs = default(Buffers.ItemSpan);
				uint runCount = 0;
				Buffers.ItemSpan empty;
				empty = Buffers.ItemSpan.FromBoxed(null);
				Buffers.UIntPointer blocks = header.NestedAt40;
				Buffers.BufferPointer extentBuffer = Buffers.UIntPointer.ToBufferPointer(ref blocks);
				Buffers.BytePointer extentBytes;
				extentBytes = Buffers.BufferPointer.ToBytePointer(ref extentBuffer);
				result = CollectTableEntries(state, extentBytes, 60, empty, ref runCount);
				if(result != 0)
				{
					ReleaseDecoderState(state, decoder);
					return result;
				}
				runs = new Buffers.ItemSpan(new Buffers.DataRun[(int)runCount], 0);
				runCount = 0;
				Buffers.UIntPointer extents = header.NestedAt40;
				Buffers.BufferPointer extentList = Buffers.UIntPointer.ToBufferPointer(ref extents);
				Buffers.BytePointer extentListBytes;
				extentListBytes = Buffers.BufferPointer.ToBytePointer(ref extentList);
				result = CollectTableEntries(state, extentListBytes, 60, runs, ref runCount);
				if(result != 0)
				{
					ReleaseObject(runs);
					ReleaseDecoderState(state, decoder);
					return result;
				}
				result = runCount == 0 ? 0 : ReadDataBlock(state, runs.Items[runs.Start].FirstBlock, decoder.Buffer);
				if(result != 0)
				{
					ReleaseObject(runs);
					ReleaseDecoderState(state, decoder);
					return result;
				}
				decoder.Span = runs;
				decoder.Revision = runCount;
				decoder.PageSize = 0;
				decoder.PageCount = 0;
				decoder.Flags = 0;
			}
			decoder.FreeCount = 0;
			decoder.Version = header.UIntAt4;
			return 0;
		}
		public static int ReadChunkData(Buffers.StateHeader state, Buffers.PageHeader2 decoder, uint length, Buffers.BufferPointer output)
		{
			byte found = 0;
			while (true)
			{
				uint part;
				if (decoder.FreeCount+length > state.ThirdValue)
				{
					part = state.ThirdValue-decoder.FreeCount;
				}
				else
				{
					part = length;
				}
				Buffers.BufferPointer source = Buffers.BufferPointer.Add(ref decoder.Buffer, (int) decoder.FreeCount);
				Buffers.BytePointer sourceBytes = Buffers.BufferPointer.ToBytePointer(ref source);
				Buffers.BufferPointer.CopyFromBytes(ref sourceBytes, ref output, (int) part);
				length = length-part;
				output = Buffers.BufferPointer.Add(ref output, (int) part);
				decoder.FreeCount = decoder.FreeCount+part;
				if(length == 0)
				{
					break;
				}
				if(decoder.FreeCount == state.ThirdValue)
				{
					int result;
					if(decoder.Flags != 0)
					{
						result = DecodeNextSymbol(state, decoder, ref found);
						if(result != 0)
						{
							return result;
						}
						if(found == 0)
						{
							return -212;
						}
					}
					else
					{
						result = AdvanceDistance(state, decoder);
						if(result != 0)
						{
							return result;
						}
					}
					decoder.FreeCount = 0;
				}
			}
			return 0;
		}
		public static int ReadWholeFile(Buffers.StateHeader state, uint inode)
		{
			Buffers.BufferPointer chunk = new Buffers.BufferPointer(4096);
			Buffers.BitCursor cursor;
			cursor = new Buffers.BitCursor();
			Buffers.PageHeader2 decoder = CreateDecoderState();
			if(decoder == null)
			{
				return -205;
			}
			InitDecoderState(state, decoder);
			int result = StartDecoding(state, decoder, inode);
			if(result != 0)
			{
				ReleaseObject(decoder);
				return result;
			}
			InitBitCursor(ref cursor, 4096, 0, decoder.Version);
			while(HasBitsRemaining(ref cursor) != 0)
			{
				result = ReadChunkData(state, decoder, cursor.SectorLength, chunk);
				if(result != 0)
				{
					ReleaseDecoderState(state, decoder);
					ReleaseObject(decoder);
					return result;
				}
				AdvanceBitCursor(ref cursor);
			}
			ReleaseDecoderState(state, decoder);
			ReleaseObject(decoder);
			return 0;
		}
		public static Buffers.Entry CreateReader()
		{
			Buffers.Entry reader = new Buffers.Entry();
			return reader;
		}
		public static void ResetReader(Buffers.Entry reader)
		{
			reader.TagInfo = null;
			reader.Flag = 0;
			reader.Geometry.TotalSectors = 0;
			reader.Geometry.Cylinders = 0;
			reader.Geometry.Heads = 0;
			reader.Geometry.SectorSize = 0;
			reader.Index = 0;
		}
		public static void CloseReader(Buffers.Entry reader)
		{
			if(reader.TagInfo != null && reader.Flag != 0)
			{
				CloseDriver(reader.TagInfo);
				ReleaseObject(reader.TagInfo);
			}
			ResetReader(reader);
		}
		public static int OpenReader(Buffers.Entry reader, Buffers.Tag driver, byte ownsDriver, uint sectorLimit)
		{
			reader.TagInfo = driver;
			reader.Flag = ownsDriver;
			QueryGeometry(reader.TagInfo, ref reader.Geometry);
			reader.Index = sectorLimit;
			int result = 0;
			return result;
		}
		public static void GetReaderStatus(Buffers.Entry reader, ref Buffers.DiskGeometry2 geometry)
		{
			geometry = reader.Geometry;
			geometry.TotalSectors = reader.Index;
		}
		public static int ReadRange(Buffers.Entry reader, long offset, uint length, Buffers.BufferPointer buffer)
		{
			long end = offset+length;
			long available = (long) reader.Geometry.TotalSectors*(long) reader.Geometry.SectorSize;
			long limit = (long) reader.Index*(long) reader.Geometry.SectorSize;
			int result;
			if(end > limit)
			{
				result = -207;
				return result;
			}
			else
			{
				if(limit > available)
				{
					if(end <= available)
					{
						result = ReadFromDriver(reader.TagInfo, offset, length, buffer);
						return result;
					}
					if(offset < available)
					{
						uint head = (uint) (available-offset);
						Buffers.BufferPointer.Fill(Buffers.BufferPointer.Add(ref buffer, (int) head), 0, (int) (length-head));
						result = ReadFromDriver(reader.TagInfo, offset, head, buffer);
						return result;
					}
					Buffers.BufferPointer.Fill(buffer, 0, (int) length);
					result = 0;
					return result;
				}
				else
				{
					result = ReadFromDriver(reader.TagInfo, offset, length, buffer);
					return result;
				}
			}
		}
		public static Buffers.ChunkInfo CreateWindow()
		{
			Buffers.ChunkInfo window = new Buffers.ChunkInfo();
			return window;
		}
		public static void ResetWindow(Buffers.ChunkInfo window)
		{
			Buffers.BufferPointer empty = Buffers.BufferPointer.FromValue(null);
			window.Owner = empty;
			window.Size = 0;
			window.Offset = 0;
			window.Length = 0;
		}
		public static void ReleaseWindow(Buffers.ChunkInfo window)
		{
			if(Buffers.BufferPointer.AreNotEqual(window.Owner, null))
			{
				ReleaseBuffer(window.Owner);
			}
			ResetWindow(window);
		}
		public static int InitWindow(Buffers.ChunkInfo window, Buffers.BlockRef2 boot, Buffers.StatsBlock stats, Buffers.Tag driver, long baseOffset)
		{
			uint tableSize = boot.GetControl().Checksum*stats.End;
			Buffers.BufferPointer table;
			table = CreateBuffer(tableSize);
			window.Owner = table;
			if(Buffers.BufferPointer.AreEqual(window.Owner, null))
			{
				ReleaseWindow(window);
				return -205;
			}
			Buffers.BufferPointer target = window.Owner;
			int result;
			result = ReadFromDriver(driver, baseOffset+(long) boot.GetControl().Checksum*(long) boot.GetControl().Length, tableSize, target);
			if(result != 0)
			{
				ReleaseWindow(window);
				return result;
			}
			if(boot.GetControl().Kind >= 2)
			{
				Buffers.BufferPointer copy;
				copy = CreateBuffer(tableSize);
				if(Buffers.BufferPointer.AreEqual(copy, null))
				{
					ReleaseWindow(window);
					return -205;
				}
				uint index = 1;
				while(index < boot.GetControl().Kind)
				{
					Buffers.BufferPointer copyTarget;
					copyTarget = copy;
					result = ReadFromDriver(driver, baseOffset+(long) boot.GetControl().Checksum*(long) boot.GetControl().Length+(long) tableSize*(long) index, tableSize, copyTarget);
					if(result != 0)
					{
						ReleaseBuffer(copy);
						ReleaseWindow(window);
						return result;
					}
					Buffers.BufferPointer original = window.Owner;
					Buffers.BytePointer originalBytes = Buffers.BufferPointer.ToBytePointer(ref original);
					Buffers.BufferPointer copied = copy;
					Buffers.BytePointer copiedBytes = Buffers.BufferPointer.ToBytePointer(ref copied);
					if(Buffers.BytePointer.Compare(ref copiedBytes, ref originalBytes, (int) tableSize) != 0)
					{
						ReleaseBuffer(copy);
						ReleaseWindow(window);
						return -212;
					}
					++index;
				}
				ReleaseBuffer(copy);
			}
			window.Size = (long) boot.GetControl().Checksum*(long) boot.GetControl().Length+(long) tableSize*(long) boot.GetControl().Kind+(long) boot.GetControl().Checksum*(long) stats.Start;
			window.Offset = stats.Reserved;
			window.Length = (uint) boot.GetControl().Checksum*(uint) boot.GetControl().Version;
			return 0;
		}
		public static byte CheckRangeAvailable(Buffers.ChunkInfo window, long offset, uint length)
		{
			Buffers.ClusterRange range;
			range = new Buffers.ClusterRange();
			if(offset < window.Size)
			{
				return 1;
			}
			if(offset+(long) (ulong) length > window.Size+(long) ((ulong) window.Length*(ulong) window.Offset))
			{
				return 1;
			}
			offset = offset-window.Size;
			InitChunkCursor(ref range, window.Length, (ulong) offset, length);
			while(HasChunkRemaining(ref range) != 0)
			{
				if(IsValidEntry(window, range.ChunkIndex) != 0)
				{
					return 1;
				}
				AdvanceChunkCursor(ref range);
			}
			return 0;
		}
		public static byte IsZeroValue(ushort value)
		{
			if(value == 0)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}
		public static uint ReadPackedValue(Buffers.ChunkInfo window, uint index)
		{
			uint position = (index/2)*3;
			uint result;
			if((index&1) != 0)
			{
				result = (uint) ((int) (window.Owner[(int) position+1]&240u)>>4)+window.Owner[(int) position+2]*16u;
				return result;
			}
			else
			{
				result = window.Owner[(int) position]+(window.Owner[(int) position+1]&15u)*256u;
				return result;
			}
		}
		public static byte IsValidEntry(Buffers.ChunkInfo window, uint index)
		{
			ushort value = (ushort) (ReadPackedValue(window, index+2));
			byte result;
			if(IsZeroValue(value) != 0)
			{
				result = 0;
			}
			else
			{
				result = 1;
			}
			return result;
		}
		public static uint ReadPackedOffset(Buffers.ChunkInfo window, uint index)
		{
			uint value = ReadPackedValue(window, index);
			return value;
		}
		public static byte IsLargeValue(uint value)
		{
			if(value >= 4088)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}
		public static Buffers.SegmentInfo CreateOutputBuffer()
		{
			Buffers.SegmentInfo segment = new Buffers.SegmentInfo();
			return segment;
		}
		public static void ResetOutputBuffer(Buffers.SegmentInfo segment)
		{
			Buffers.ShortCursor empty = Buffers.ShortCursor.FromBoxed(null);
			segment.Buffer = empty;
			segment.Bytes = 0;
			segment.Index = 0;
			segment.Total = 0;
		}
		public static void ReleaseOutputBuffer(Buffers.SegmentInfo segment)
		{
			if(Buffers.ShortCursor.IsNotEqualBoxed(segment.Buffer, null))
			{
				ReleaseObject(segment.Buffer);
			}
			ResetOutputBuffer(segment);
		}
	}

}
