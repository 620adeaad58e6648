using System;
using Buffers;

namespace App.Bytes
{
	internal partial class ByteSearch
	{
		public static Cursor OpenVolume(Tag tag, ref int status, ref uint allocatedCount)
		{
			Cursor cursor = ByteSearch.CreatePending();
			Cursor result;
			if (cursor == null)
			{
				status = -205;
				result = null;
			}
			else
			{
				ByteSearch.ResetPending(cursor);
				status = ByteSearch.AcquireHandle(cursor, tag);
				if (status != 0)
				{
					ByteSearch.ReleaseObject(cursor);
					result = null;
				}
				else
				{
					allocatedCount = 0u;
					for (uint i = 0u; i < cursor.Count; i += 1u)
					{
						if (cursor.Blocks[(int)i].Checksum != uint.MaxValue)
						{
							allocatedCount += 1u;
						}
					}
					result = cursor;
				}
			}
			return result;
		}

		public static int ReadVolumeSector(Cursor cursor, uint start, uint count, BufferPointer buffer)
		{
			int result = ByteSearch.ReadMappedRange(cursor.Count, cursor.Blocks, start, count, buffer);
			return result;
		}

		public static uint CountAllocatedClusters(Cursor cursor)
		{
			uint count = 0u;
			for (uint i = 0u; i < cursor.Count; i += 1u)
			{
				if (cursor.Blocks[(int)i].Checksum != uint.MaxValue)
				{
					count += 1u;
				}
			}
			return count;
		}

		public static ContextHolder CreateFileEntry()
		{
			ContextHolder holder = new ContextHolder();
			return holder;
		}

		public static void ResetFileEntry(ContextHolder holder)
		{
			holder.Context.Cylinders = 0u;
			holder.Context.Heads = 0u;
			holder.Context.SectorsPerTrack = 0u;
			holder.Context.SectorSize = 0u;
		}

		public static int AssignEntryRef(ContextHolder holder, ref DiskGeometry2 geometry)
		{
			holder.Context = geometry;
			return 0;
		}

		public static void ClearFileEntry(ContextHolder holder)
		{
			ByteSearch.ResetFileEntry(holder);
		}

		public static void GetEntryRef(ContextHolder holder, ref DiskGeometry2 geometry)
		{
			geometry = holder.Context;
		}

		public static int ReadFileBlock(ContextHolder holder, long offset, uint size, BufferPointer buffer)
		{
			BufferPointer.Fill(buffer, 0, (int)size);
			return 0;
		}

		public static void SetEntryRef(ContextHolder holder, ref DiskGeometry2 geometry)
		{
			holder.Context = geometry;
		}

		public static void UpdateStreamEntry(RecordHandle source, RecordSequence target)
		{
			RecordHandle handle = RecordHandle.FromRecordSpan(target);
			if (RecordHandle.AreNotEqual(source, handle))
			{
				RecordSequence.ExtractView(target).CopyFrom(RecordHandle.ExtractView(source));
			}
			target.GetView2().Size = ByteSearch.ReadUInt32LittleEndian(source.GetView().Size);
			target.GetView2().Count = ByteSearch.ReadUInt32LittleEndian(source.GetView().Count);
			target.GetView2().Address = ByteSearch.ReadUInt64LittleEndian(source.GetView().Address);
			target.GetView2().Hash = ByteSearch.ReadUInt32LittleEndian(source.GetView().Hash);
			target.GetView2().Flags = ByteSearch.ReadUInt32LittleEndian(source.GetView().Flags);
			target.GetView2().Version = ByteSearch.ReadUInt32LittleEndian(source.GetView().Version);
			target.GetView2().Attributes = ByteSearch.ReadUInt32LittleEndian(source.GetView().Attributes);
			target.GetView2().Reserved1 = ByteSearch.ReadUInt32LittleEndian(source.GetView().Reserved1);
			target.GetView2().Status = ByteSearch.ReadUInt32LittleEndian(source.GetView().Status);
			target.GetView2().Timestamp = ByteSearch.ReadUInt32LittleEndian(source.GetView().Timestamp);
		}

		public static void UpdateNameEntry(CompactRecordHandle source, CompactRecordArray target)
		{
			CompactRecordHandle handle = CompactRecordHandle.FromSpan(target);
			if (CompactRecordHandle.AreNotEqual(source, handle))
			{
				CompactRecordArray.ExtractRecord(target).CopyFrom(CompactRecordHandle.ExtractRecord(source));
			}
			target.GetRecord2().FirstCluster = ByteSearch.ReadUInt32LittleEndian(source.GetRecord().FirstCluster);
			target.GetRecord2().DataLength = ByteSearch.ReadUInt64LittleEndian(source.GetRecord().DataLength);
		}

		public static void UpdateFileDirEntry(WideRecordHandle source, WideRecordArray target)
		{
			WideRecordHandle handle = WideRecordHandle.FromArray(target);
			if (WideRecordHandle.AreNotEqual(source, handle))
			{
				WideRecordArray.ExtractRecord(target).CopyFrom(WideRecordHandle.ExtractRecord(source));
			}
			target.GetRecord2().SetChecksum = ByteSearch.ReadUInt16LittleEndian(source.GetRecord().SetChecksum);
			target.GetRecord2().Created = ByteSearch.ReadUInt32LittleEndian(source.GetRecord().Created);
			target.GetRecord2().Modified = ByteSearch.ReadUInt32LittleEndian(source.GetRecord().Modified);
			target.GetRecord2().Accessed = ByteSearch.ReadUInt32LittleEndian(source.GetRecord().Accessed);
			target.GetRecord2().Extra = ByteSearch.ReadUInt32LittleEndian(source.GetRecord().Extra);
		}

		public static void UpdateFileInfoEntry(RecordRef source, RecordSpan target)
		{
			RecordRef reference = RecordRef.FromSpan(target);
			if (RecordRef.NotEqual(source, reference))
			{
				RecordSpan.ToRecord(target).CopyFrom(RecordRef.ToRecord(source));
			}
			target.ReadRecord().NameHash = ByteSearch.ReadUInt16LittleEndian(source.GetRecord().NameHash);
			target.ReadRecord().ValidDataLength = ByteSearch.ReadUInt64LittleEndian(source.GetRecord().ValidDataLength);
			target.ReadRecord().FirstCluster = ByteSearch.ReadUInt32LittleEndian(source.GetRecord().FirstCluster);
			target.ReadRecord().DataLength = ByteSearch.ReadUInt64LittleEndian(source.GetRecord().DataLength);
		}

		public static void UpdateStreamExtension(BlockRef source, BlockSpan2 target)
		{
			BlockRef reference = BlockRef.FromBlockSpan(target);
			if (BlockRef.NotEqual(source, reference))
			{
				BlockSpan2.ToBlock(target).CopyFrom(BlockRef.ToBlock(source));
			}
		}

		public static void ResetAllocation(Counters counters)
		{
			counters.First = 0u;
			counters.Second = 0u;
			counters.Third = 0u;
			counters.Fourth = 0u;
			UIntPointer pointer = UIntPointer.FromValue(null);
			counters.Summary = pointer;
		}

		public static void ReleaseAllocation(Counters counters)
		{
			if (UIntPointer.AreNotEqual(counters.Summary, null))
			{
				ByteSearch.ReleaseObject(counters.Summary);
			}
			ByteSearch.ResetAllocation(counters);
		}

		public static int AllocateCluster(Counters counters, Tag tag, uint startSector, uint sectorCount, RecordSequence sequence)
		{
			long offset = startSector * 512L;
			BufferPointer header = RecordSequence.ToMemory(sequence);
			int result = ByteSearch.ReadFromDriver(tag, offset, RecordView2.BlockSize(), header);
			if (result != 0)
			{
				ByteSearch.ReleaseAllocation(counters);
			}
			else
			{
				ByteSearch.UpdateStreamEntry(RecordHandle.FromRecordSpan(sequence), sequence);
				if (ByteSearch.IsExFatVolume(RecordHandle.FromRecordSpan(sequence)) == 0)
				{
					result = -212;
					ByteSearch.ReleaseAllocation(counters);
				}
				else
				{
					counters.First = startSector;
					counters.Second = 1u << (int)sequence.GetView2().Kind;
					counters.Third = counters.Second << (int)sequence.GetView2().Mode;
					counters.Fourth = sequence.GetView2().Version;
					uint tableSize = counters.Second * sequence.GetView2().Flags;
					BufferPointer table = ByteSearch.CreateBuffer(tableSize);
					UIntPointer entries = UIntPointer.FromBufferPointer(ref table);
					counters.Summary = entries;
					if (UIntPointer.AreEqual(counters.Summary, null))
					{
						result = -205;
						ByteSearch.ReleaseAllocation(counters);
					}
					else
					{
						offset = startSector * 512L + (long)counters.Second * (long)sequence.GetView2().Hash;
						BufferPointer target = UIntPointer.ToBufferPointer(ref counters.Summary);
						result = ByteSearch.ReadFromDriver(tag, offset, tableSize, target);
						if (result != 0)
						{
							ByteSearch.ReleaseAllocation(counters);
						}
						else
						{
							for (uint i = 0u; i < tableSize / 4u; i += 1u)
							{
								counters.Summary[(int)i] = ByteSearch.ReadUInt32LittleEndian(counters.Summary[(int)i]);
							}
						}
					}
				}
			}
			return result;
		}

		public static long GetClusterOffset(Counters counters, uint cluster)
		{
			long result = counters.First * 512L + (long)counters.Second * (long)counters.Fourth + (long)counters.Third * (long)(cluster - 2u);
			return result;
		}

		public static Descriptor CreateChainState()
		{
			Descriptor descriptor = new Descriptor();
			return descriptor;
		}

		public static void ResetChainState(Descriptor descriptor)
		{
			ByteSearch.ResetAllocation(Counters.ToCounters(descriptor.Counters));
			descriptor.Rows = 0u;
			descriptor.Columns = 0u;
			descriptor.Depth = 0u;
			BufferPointer empty = BufferPointer.FromValue(null);
			descriptor.Payload = empty;
		}

		public static void ReleaseChainState(Descriptor descriptor)
		{
			if (BufferPointer.AreNotEqual(descriptor.Payload, null))
			{
				ByteSearch.ReleaseBuffer(descriptor.Payload);
			}
			ByteSearch.ReleaseAllocation(Counters.ToCounters(descriptor.Counters));
			ByteSearch.ResetChainState(descriptor);
		}

		public static int ExtendChain(Descriptor descriptor, Tag tag, uint startSector, uint sectorCount)
		{
			RecordView2 view = new RecordView2();
			RecordSequence sequence = RecordSequence.FromView(RecordView2.FromView(view));
			int num = ByteSearch.AllocateCluster(Counters.ToCounters(descriptor.Counters), tag, startSector, sectorCount, sequence);
			int result;
			if (num != 0)
			{
				ByteSearch.ReleaseChainState(descriptor);
				result = num;
			}
			else
			{
				descriptor.Rows = 1u << (int)view.Mode;
				descriptor.Columns = view.Reserved1;
				descriptor.Depth = view.Attributes;
				BufferPointer directory = ByteSearch.CreateBuffer(descriptor.Counters.Third);
				if (BufferPointer.AreEqual(directory, null))
				{
					num = -205;
					ByteSearch.ReleaseChainState(descriptor);
					result = num;
				}
				else
				{
					long offset = ByteSearch.GetClusterOffset(Counters.ToCounters(descriptor.Counters), descriptor.Columns);
					num = ByteSearch.ReadFromDriver(tag, offset, descriptor.Counters.Third, directory);
					if (num == 0)
					{
						bool flag = false;
						for (uint i = 0u; i < descriptor.Counters.Third / 32u; i += 1u)
						{
							BufferPointer entry = BufferPointer.Add(ref directory, (int)i * 32);
							if (entry[0] == 0)
							{
								break;
							}
							if (entry[0] == 129)
							{
								CompactRecordArray bitmapEntry = CompactRecordArray.FromMemory(entry);
								ByteSearch.UpdateNameEntry(CompactRecordHandle.FromSpan(bitmapEntry), bitmapEntry);
								BufferPointer bitmap = ByteSearch.CreateBuffer((uint)bitmapEntry.GetRecord2().DataLength);
								descriptor.Payload = bitmap;
								if (BufferPointer.AreEqual(descriptor.Payload, null))
								{
									num = -205;
									break;
								}
								num = ByteSearch.ZeroClusterRange(Counters.ToCounters(descriptor.Counters), tag, bitmapEntry.GetRecord2().FirstCluster, bitmapEntry.GetRecord2().DataLength, descriptor.Payload);
								if (num != 0)
								{
									break;
								}
								flag = true;
								break;
							}
						}
						if (num == 0 && !flag)
						{
							num = -212;
						}
					}
					ByteSearch.ReleaseBuffer(directory);
					if (num != 0)
					{
						ByteSearch.ReleaseChainState(descriptor);
					}
					result = num;
				}
			}
			return result;
		}

		public static byte IsExFatVolume(RecordHandle handle)
		{
			BytePointer signature = BytePointer.FromString("EXFAT   ");
			BufferPointer name = handle.GetView().Reserved;
			BytePointer nameBytes = BufferPointer.ToBytePointer(ref name);
			byte result;
			if (BytePointer.Compare(ref nameBytes, ref signature, 8) != 0)
			{
				result = 0;
			}
			else
			{
				result = 1;
				for (uint i = 0u; i < 53u; i += 1u)
				{
					BufferPointer body = handle.GetView().Body;
					if (body[(int)i] != 0)
					{
						result = 0;
						break;
					}
				}
				if (result != 0)
				{
					if (handle.GetView().Kind > 13u)
					{
						result = 0;
					}
					else if (handle.GetView().Mode > 25u)
					{
						result = 0;
					}
					else if (handle.GetView().Crc != 43605)
					{
						result = 0;
					}
				}
			}
			return result;
		}

		public static byte IsEndOfChain(uint cluster)
		{
			byte result;
			if (cluster >= 4294967288u)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public static int FillSectorRange(Descriptor descriptor, uint start, uint count, BufferPointer target, uint targetIndex)
		{
			for (uint i = 0u; i < count; i += 1u)
			{
				byte used;
				if (start + i < descriptor.Counters.Fourth)
				{
					used = 1;
				}
				else
				{
					uint cluster = (start + i - descriptor.Counters.Fourth) / descriptor.Rows;
					if (cluster < descriptor.Depth)
					{
						BytePointer bits = BufferPointer.ToBytePointer(ref descriptor.Payload);
						used = ByteSearch.TestBit(cluster, bits);
					}
					else
					{
						used = 1;
					}
				}
				ByteSearch.SetBit(targetIndex + i, target, used);
			}
			return 0;
		}

		public static Node CreateDirState()
		{
			Node result = new Node();
			return result;
		}

		public static void ResetDirState(Node node)
		{
			ByteSearch.ResetAllocation(Counters.ToCounters(node.Counters));
			node.Owner = null;
			node.Index = 0u;
			BufferPointer head = BufferPointer.FromValue(null);
			node.Head = head;
			BufferPointer tail = BufferPointer.FromValue(null);
			node.Tail = tail;
		}

		public static void ReleaseDirState(Node node)
		{
			if (BufferPointer.AreNotEqual(node.Head, null))
			{
				ByteSearch.ReleaseBuffer(node.Head);
			}
			if (BufferPointer.AreNotEqual(node.Tail, null))
			{
				ByteSearch.ReleaseBuffer(node.Tail);
			}
			ByteSearch.ReleaseAllocation(Counters.ToCounters(node.Counters));
			ByteSearch.ResetDirState(node);
		}

		public static int CreateDirEntry(Node node, Tag tag, uint startSector, uint sectorCount)
		{
			RecordView2 view = new RecordView2();
			RecordSequence sequence = RecordSequence.FromView(RecordView2.FromView(view));
			int num = ByteSearch.AllocateCluster(Counters.ToCounters(node.Counters), tag, startSector, sectorCount, sequence);
			int result;
			if (num != 0)
			{
				ByteSearch.ReleaseDirState(node);
				result = num;
			}
			else
			{
				node.Owner = tag;
				node.Index = view.Reserved1;
				BufferPointer buffer = ByteSearch.CreateBuffer(node.Counters.Third);
				node.Tail = buffer;
				if (BufferPointer.AreEqual(node.Tail, null))
				{
					num = -205;
					ByteSearch.ReleaseDirState(node);
					result = num;
				}
				else
				{
					long offset = ByteSearch.GetClusterOffset(Counters.ToCounters(node.Counters), node.Index);
					num = ByteSearch.ReadFromDriver(tag, offset, node.Counters.Third, node.Tail);
					if (num != 0)
					{
						ByteSearch.ReleaseDirState(node);
						result = num;
					}
					else
					{
						bool flag = false;
						for (uint i = 0u; i < node.Counters.Third / 32u; i += 1u)
						{
							BufferPointer entry = BufferPointer.Add(ref node.Tail, (int)i * 32);
							if (entry[0] == 0)
							{
								break;
							}
							if (entry[0] == 129)
							{
								CompactRecordArray bitmapEntry = CompactRecordArray.FromMemory(entry);
								ByteSearch.UpdateNameEntry(CompactRecordHandle.FromSpan(bitmapEntry), bitmapEntry);
								BufferPointer bitmap = ByteSearch.CreateBuffer((uint)bitmapEntry.GetRecord2().DataLength);
								node.Head = bitmap;
								if (BufferPointer.AreEqual(node.Head, null))
								{
									num = -205;
									break;
								}
								num = ByteSearch.ZeroClusterRange(Counters.ToCounters(node.Counters), tag, bitmapEntry.GetRecord2().FirstCluster, bitmapEntry.GetRecord2().DataLength, node.Head);
								if (num != 0)
								{
									break;
								}
								flag = true;
								break;
							}
						}
						if (num == 0 && !flag)
						{
							num = -212;
						}
						if (num != 0)
						{
							ByteSearch.ReleaseDirState(node);
						}
						result = num;
					}
				}
			}
			return result;
		}

		public static int ZeroClusterRange(Counters counters, Tag tag, uint cluster, ulong length, BufferPointer buffer)
		{
			ClusterRange range = default(ClusterRange);
			ByteSearch.InitChunkCursor(ref range, counters.Third, 0uL, length);
			while (ByteSearch.HasChunkRemaining(ref range) != 0)
			{
				long offset = ByteSearch.GetClusterOffset(counters, cluster);
				int status = ByteSearch.ReadFromDriver(tag, offset, range.ChunkLength, buffer);
				if (status != 0)
				{
					return status;
				}
				buffer = BufferPointer.Add(ref buffer, (int)range.ChunkLength);
				cluster = counters.Summary[(int)cluster];
				ByteSearch.AdvanceChunkCursor(ref range);
			}
			return 0;
		}

		public static uint GetCurrentCluster(Node node)
		{
			uint result = node.Index;
			return result;
		}

		public static int ReadDirectoryEntries(Node node, uint cluster, byte chainKind, ulong maxLength, Segment segment, ref ulong entryCount)
		{
			ClusterRange range = default(ClusterRange);
			byte secondaryCount = 0;
			byte secondaryIndex = 0;
			byte nameRemaining = 0;
			entryCount = 0uL;
			if (maxLength == 0uL)
			{
				maxLength = ulong.MaxValue;
			}
			byte lastType = 0;
			ByteSearch.InitChunkCursor(ref range, node.Counters.Third, 0uL, maxLength);
			while (ByteSearch.HasChunkRemaining(ref range) != 0)
			{
				long offset = ByteSearch.GetClusterOffset(Counters.ToCounters(node.Counters), cluster);
				int status = ByteSearch.ReadFromDriver(node.Owner, offset, range.ChunkLength, node.Tail);
				if (status != 0)
				{
					return status;
				}
				for (uint i = 0u; i < range.ChunkLength / 32u; i += 1u)
				{
					BufferPointer entry = BufferPointer.Add(ref node.Tail, (int)i * 32);
					if (entry[0] == 0)
					{
						if (lastType == 0)
						{
							status = 0;
						}
						else
						{
							status = -212;
						}
						return status;
					}
					if (entry[0] == 133)
					{
						WideRecordArray fileEntry = WideRecordArray.FromMemory(entry);
						if (lastType != 0)
						{
							status = -212;
							return status;
						}
						lastType = 133;
						ByteSearch.UpdateFileDirEntry(WideRecordHandle.FromArray(fileEntry), fileEntry);
						secondaryCount = fileEntry.GetRecord2().SecondaryCount;
						secondaryIndex = 0;
						if (Segment.NotEqual(segment, null))
						{
							ref Slot2 slot = ref segment.Items[segment.Start + (int)entryCount];
							slot.Limit = fileEntry.GetRecord2().Created;
							slot.Base = fileEntry.GetRecord2().Modified;
							slot.Mark = fileEntry.GetRecord2().Accessed;
							slot.Checksum = fileEntry.GetRecord2().Extra;
							slot.Flags = fileEntry.GetRecord2().Attributes;
						}
					}
					else if (entry[0] == 192)
					{
						RecordSpan streamEntry = RecordSpan.FromStorage(entry);
						if (lastType != 133)
						{
							status = -212;
							return status;
						}
						lastType = 192;
						secondaryIndex += 1;
						ByteSearch.UpdateFileInfoEntry(RecordRef.FromSpan(streamEntry), streamEntry);
						nameRemaining = streamEntry.ReadRecord().NameLength;
						if (Segment.NotEqual(segment, null))
						{
							ref Slot2 slot = ref segment.Items[segment.Start + (int)entryCount];
							BufferPointer table = slot.Table;
							BytePointer tablePointer = BufferPointer.ToBytePointer(ref table);
							slot.Header.Bytes = tablePointer;
							slot.Header.ByteLength = 0u;
							slot.Count = streamEntry.ReadRecord().FirstCluster;
							slot.Stamp = streamEntry.ReadRecord().DataLength;
							slot.Kind = streamEntry.ReadRecord().Flags;
						}
					}
					else if (entry[0] == 193)
					{
						BlockSpan2 nameEntry = BlockSpan2.FromStorage(entry);
						if (secondaryIndex == 0)
						{
							status = -212;
							return status;
						}
						if (secondaryIndex == 1)
						{
							if (lastType != 192)
							{
								status = -212;
								return status;
							}
						}
						else if (secondaryIndex >= secondaryCount || lastType != 193)
						{
							status = -212;
							return status;
						}
						lastType = 193;
						secondaryIndex += 1;
						if (secondaryIndex == secondaryCount)
						{
							lastType = 0;
						}
						ByteSearch.UpdateStreamExtension(BlockRef.FromBlockSpan(nameEntry), nameEntry);
						byte chunk;
						if (nameRemaining > 15)
						{
							chunk = 15;
						}
						else
						{
							chunk = nameRemaining;
						}
						nameRemaining = (byte)(nameRemaining - chunk);
						if (Segment.NotEqual(segment, null))
						{
							ref Slot2 slot = ref segment.Items[segment.Start + (int)entryCount];
							BufferPointer table = slot.Table;
							BufferPointer target = BufferPointer.Add(ref table, (int)slot.Header.ByteLength);
							BufferPointer chars = nameEntry.ReadBlock().NameChars;
							BytePointer source = BufferPointer.ToBytePointer(ref chars);
							BufferPointer.CopyFromBytes(ref source, ref target, chunk * 2);
							slot.Header.ByteLength += (uint)(chunk * 2);
						}
						if (secondaryIndex == secondaryCount)
						{
							entryCount += 1uL;
						}
					}
				}
				if (chainKind == 1)
				{
					cluster = node.Counters.Summary[(int)cluster];
					if (ByteSearch.IsEndOfChain(cluster) != 0)
					{
						break;
					}
				}
				else
				{
					cluster = cluster + 1u;
				}
				ByteSearch.AdvanceChunkCursor(ref range);
			}
			return 0;
		}

		public static Entry2 CreateReadState()
		{
			Entry2 result = new Entry2();
			return result;
		}

		public static void ResetReadState(Node node, Entry2 state)
		{
			state.First = 0u;
			state.Second = 0u;
			BufferPointer empty = BufferPointer.FromValue(null);
			state.Payload = empty;
			state.Kind = 0;
			state.Stamp = 0uL;
		}

		public static void ReleaseReadState(Node node, Entry2 state)
		{
			if (BufferPointer.AreNotEqual(state.Payload, null))
			{
				ByteSearch.ReleaseBuffer(state.Payload);
			}
			ByteSearch.ResetReadState(node, state);
		}

		public static int SeekFile(Node node, Entry2 state, uint cluster, byte chainKind, ulong length)
		{
			if (length == 0uL)
			{
				state.First = cluster;
				state.Second = 0u;
				state.Kind = chainKind;
				state.Stamp = length;
				return 0;
			}
			BufferPointer buffer = ByteSearch.CreateBuffer(node.Counters.Third);
			state.Payload = buffer;
			if (BufferPointer.AreEqual(state.Payload, null))
			{
				return -205;
			}
			long offset = ByteSearch.GetClusterOffset(Counters.ToCounters(node.Counters), cluster);
			int status = ByteSearch.ReadFromDriver(node.Owner, offset, node.Counters.Third, state.Payload);
			if (status != 0)
			{
				if (BufferPointer.AreNotEqual(state.Payload, null))
				{
					ByteSearch.ReleaseBuffer(state.Payload);
					BufferPointer empty = BufferPointer.FromValue(null);
					state.Payload = empty;
				}
			}
			else
			{
				state.First = cluster;
				state.Second = 0u;
				state.Kind = chainKind;
				state.Stamp = length;
				status = 0;
			}
			return status;
		}

		public static int ReadFileData(Node node, Entry2 state, uint size, BufferPointer target)
		{
			if (size == 0u || state.Second == state.Stamp)
			{
				return 0;
			}
			for (;;)
			{
				uint chunk;
				if (state.Second + size > node.Counters.Third)
				{
					chunk = node.Counters.Third - state.Second;
				}
				else
				{
					chunk = size;
				}
				BufferPointer current = BufferPointer.Add(ref state.Payload, (int)state.Second);
				BytePointer source = BufferPointer.ToBytePointer(ref current);
				BufferPointer.CopyFromBytes(ref source, ref target, (int)chunk);
				size -= chunk;
				target = BufferPointer.Add(ref target, (int)chunk);
				state.Second += chunk;
				if (size == 0u)
				{
					break;
				}
				if (state.Second == node.Counters.Third)
				{
					state.First = ByteSearch.NextCluster(node, state.First, state.Kind);
					long offset = ByteSearch.GetClusterOffset(Counters.ToCounters(node.Counters), state.First);
					int status = ByteSearch.ReadFromDriver(node.Owner, offset, node.Counters.Third, state.Payload);
					if (status != 0)
					{
						return status;
					}
					state.Second = 0u;
				}
			}
			return 0;
		}

		public static uint NextCluster(Node node, uint cluster, byte chainKind)
		{
			uint result;
			if (chainKind == 1)
			{
				result = node.Counters.Summary[(int)cluster];
			}
			else
			{
				result = cluster + 1u;
			}
			return result;
		}

		public static Meta CreateBitmapState()
		{
			Meta result = new Meta();
			return result;
		}

		public static void ResetBitmapState(Meta meta)
		{
			meta.First = 0u;
			meta.Second = 0u;
			meta.Third = 0u;
			BufferPointer empty = BufferPointer.FromValue(null);
			meta.Payload = empty;
		}

		public static void ReleaseBitmapState(Meta meta)
		{
			if (BufferPointer.AreNotEqual(meta.Payload, null))
			{
				ByteSearch.ReleaseBuffer(meta.Payload);
			}
			ByteSearch.ResetBitmapState(meta);
		}

		public static int LoadBlockBitmap(Meta meta, Tag tag, uint startSector, uint sectorCount)
		{
			BufferRecord superBlock = new BufferRecord();
			BufferPointer bitmap = BufferPointer.FromValue(null);
			BufferPointer groupBitmap = BufferPointer.FromValue(null);
			long offset = startSector * 512L + 1024L;
			BufferPointer superBlockBuffer = BufferRecord.ToBufferPointer(BufferRecord.Identity(superBlock));
			int status = ByteSearch.ReadFromDriver(tag, offset, BufferRecord.DefaultSize(), superBlockBuffer);
			if (status != 0)
			{
			}
			else if (superBlock.UInt16At56 != 61267)
			{
				status = -212;
			}
			else if (superBlock.UInt32At24 > 2u)
			{
				status = -212;
			}
			else
			{
				uint blockSize = 1024u << (int)superBlock.UInt32At24;
				uint groupCount = ByteSearch.DivideRoundUpUInt32(superBlock.UInt32At4, superBlock.UInt32At32);
				bitmap = ByteSearch.CreateBuffer(ByteSearch.DivideRoundUpUInt32(superBlock.UInt32At4, 8u));
				if (BufferPointer.AreEqual(bitmap, null))
				{
					status = -205;
				}
				else
				{
					uint groupBitmapSize = ByteSearch.DivideRoundUpUInt32(ByteSearch.DivideRoundUpUInt32(superBlock.UInt32At32, 8u), blockSize) * blockSize;
					groupBitmap = ByteSearch.CreateBuffer(groupBitmapSize);
					if (BufferPointer.AreEqual(groupBitmap, null))
					{
						status = -205;
					}
					else
					{
						offset = startSector * 512L + blockSize * (superBlock.UInt32At20 + 1u);
						for (uint group = 0u; group < groupCount; group += 1u)
						{
							SmallRecord groupDescriptor = new SmallRecord();
							uint freeCount = 0u;
							BufferPointer descriptorBuffer = SmallRecord.ToBufferPointer(SmallRecord.Identity(groupDescriptor));
							status = ByteSearch.ReadFromDriver(tag, offset + SmallRecord.DefaultSize() * group, SmallRecord.DefaultSize(), descriptorBuffer);
							if (status != 0)
							{
								break;
							}
							status = ByteSearch.ReadFromDriver(tag, startSector * 512L + (long)blockSize * (long)groupDescriptor.UInt32At0, groupBitmapSize, groupBitmap);
							if (status != 0)
							{
								break;
							}
							uint blocksInGroup;
							if (group < groupCount - 1u)
							{
								blocksInGroup = superBlock.UInt32At32;
							}
							else
							{
								blocksInGroup = superBlock.UInt32At4 % superBlock.UInt32At32;
								if (blocksInGroup == 0u)
								{
									blocksInGroup = superBlock.UInt32At32;
								}
							}
							for (uint bit = 0u; bit < blocksInGroup; bit += 1u)
							{
								BytePointer bits = BufferPointer.ToBytePointer(ref groupBitmap);
								byte used = ByteSearch.TestBit(bit, bits);
								ByteSearch.SetBit(superBlock.UInt32At32 * group + bit, bitmap, used);
								if (used == 0)
								{
									freeCount += 1u;
								}
							}
							if (freeCount != groupDescriptor.UInt16At12)
							{
								status = -212;
								break;
							}
						}
						if (status == 0)
						{
							meta.First = startSector;
							meta.Second = blockSize / 512u;
							meta.Third = superBlock.UInt32At4;
							meta.Payload = bitmap;
							bitmap = BufferPointer.FromValue(null);
							status = 0;
						}
					}
				}
			}
			if (BufferPointer.AreNotEqual(bitmap, null))
			{
				ByteSearch.ReleaseBuffer(bitmap);
			}
			if (BufferPointer.AreNotEqual(groupBitmap, null))
			{
				ByteSearch.ReleaseBuffer(groupBitmap);
			}
			return status;
		}

		public static int FillUsedBlockMap(Meta meta, uint start, uint count, BufferPointer target, uint targetIndex)
		{
			for (uint i = 0u; i < count; i += 1u)
			{
				if (meta.Second == 2u && start + i < 2u)
				{
					ByteSearch.SetBit(targetIndex + i, target, 1);
				}
				else
				{
					uint block = (start + i) / meta.Second;
					uint bitIndex;
					if (meta.Second == 2u)
					{
						bitIndex = block - 1u;
					}
					else
					{
						bitIndex = block;
					}
					byte used;
					if (block < meta.Third)
					{
						BytePointer bits = BufferPointer.ToBytePointer(ref meta.Payload);
						used = ByteSearch.TestBit(bitIndex, bits);
					}
					else
					{
						used = 1;
					}
					ByteSearch.SetBit(targetIndex + i, target, used);
				}
			}
			return 0;
		}

		public static StateHeader CreateFileSystemState()
		{
			StateHeader result = new StateHeader();
			return result;
		}

		public static void ResetFileSystemState(StateHeader state)
		{
			state.Link = null;
			state.FirstValue = 0u;
			state.SecondValue = 0u;
			state.ThirdValue = 0u;
			state.FourthValue = 0u;
			state.FifthValue = 0u;
			state.SixthValue = 0u;
			state.SeventhValue = 0u;
			BufferPointer empty = BufferPointer.FromValue(null);
			state.Data = empty;
		}

		public static void ReleaseFileSystemState(StateHeader state)
		{
			if (BufferPointer.AreNotEqual(state.Data, null))
			{
				ByteSearch.ReleaseBuffer(state.Data);
			}
			ByteSearch.ResetFileSystemState(state);
		}

		public static int ReadInode(StateHeader state, uint index, ViewWrapper target)
		{
			SmallRecord groupDescriptor = new SmallRecord();
			index -= 1u;
			uint group = index / state.SecondValue;
			index %= state.SecondValue;
			long offset = state.FirstValue * 512L + state.ThirdValue * (state.FourthValue + 1u);
			BufferPointer descriptorBuffer = SmallRecord.ToBufferPointer(SmallRecord.Identity(groupDescriptor));
			int status = ByteSearch.ReadFromDriver(state.Link, offset + SmallRecord.DefaultSize() * group, SmallRecord.DefaultSize(), descriptorBuffer);
			if (status == 0)
			{
				BufferPointer block = ViewWrapper.ToBlock(target);
				status = ByteSearch.ReadFromDriver(state.Link, state.FirstValue * 512L + (long)state.ThirdValue * (long)groupDescriptor.UInt32At8 + state.SixthValue * index, state.SixthValue, block);
			}
			return status;
		}

		public static int ReadDataBlock(StateHeader state, uint block, BufferPointer target)
		{
			uint group = block / state.FifthValue;
			block %= state.FifthValue;
			BufferPointer buffer = target;
			int status = ByteSearch.ReadFromDriver(state.Link, state.FirstValue * 512L + (long)state.ThirdValue * (long)state.FifthValue * group + (long)state.ThirdValue * (long)block, state.ThirdValue, buffer);
			return status;
		}

		public static int MountFileSystem(StateHeader state, Tag tag, uint startSector, uint sectorCount)
		{
			BufferRecord superBlock = new BufferRecord();
			BufferPointer buffer = BufferPointer.FromValue(null);
			long offset = startSector * 512L + 1024L;
			BufferPointer superBlockBuffer = BufferRecord.ToBufferPointer(BufferRecord.Identity(superBlock));
			int status = ByteSearch.ReadFromDriver(tag, offset, BufferRecord.DefaultSize(), superBlockBuffer);
			if (status != 0)
			{
			}
			else if (superBlock.UInt16At56 != 61267)
			{
				status = -212;
			}
			else if (superBlock.UInt32At24 > 2u)
			{
				status = -212;
			}
			else if (superBlock.UInt16At88 != 128 && superBlock.UInt16At88 != 256)
			{
				status = -212;
			}
			else
			{
				uint blockSize = 1024u << (int)superBlock.UInt32At24;
				buffer = ByteSearch.CreateBuffer(blockSize);
				if (BufferPointer.AreEqual(buffer, null))
				{
					status = -205;
				}
				else
				{
					state.Link = tag;
					state.FirstValue = startSector;
					state.SecondValue = superBlock.UInt32At40;
					state.ThirdValue = blockSize;
					state.FourthValue = superBlock.UInt32At20;
					state.FifthValue = superBlock.UInt32At32;
					state.SixthValue = superBlock.UInt16At88;
					state.SeventhValue = blockSize / 4u;
					state.Data = buffer;
					status = 0;
				}
			}
			return status;
		}
	}
}
