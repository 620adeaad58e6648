using System;
using System.Collections.Generic;
using Buffers;

namespace App.Bytes
{
	internal partial class ByteSearch
	{
		public static byte ParseDataRuns(BytePointer data, uint length, ItemSpan runs, ref uint count)
		{
			uint index = count;
			for (;;)
			{
				if (length < 1u)
				{
					return 0;
				}
				length -= 1u;
				byte header = BytePointer.ToHandle(ref data).ReadByte();
				if (header == 0)
				{
					break;
				}
				data = BytePointer.Add(ref data, 1);
				uint lengthSize = (uint)(header & 15);
				if (lengthSize > 4u)
				{
					return 0;
				}
				if (length < lengthSize)
				{
					return 0;
				}
				length -= lengthSize;
				uint clusterCount = 0u;
				for (uint i = 0u; i < lengthSize; i += 1u)
				{
					clusterCount += (uint)data[(int)i] << (int)((8u * i) & 31u);
				}
				data = BytePointer.Add(ref data, (int)lengthSize);
				uint offsetSize = (uint)(header >> 4);
				if (offsetSize > 4u)
				{
					return 0;
				}
				if (length < offsetSize)
				{
					return 0;
				}
				length -= offsetSize;
				uint clusterOffset = 0u;
				for (uint i = 0u; i < offsetSize; i += 1u)
				{
					clusterOffset += (uint)data[(int)i] << (int)((8u * i) & 31u);
				}
				if (offsetSize > 0u && (data[(int)(offsetSize - 1u)] & 128) != 0)
				{
					for (uint i = offsetSize; i < 4u; i += 1u)
					{
						clusterOffset += 255u << (int)((8u * i) & 31u);
					}
				}
				if (ItemSpan.IsNotEqualBoxed(runs, null) && index > count)
				{
					clusterOffset += runs.Items[runs.Start + (int)(index - 1u)].FirstBlock;
				}
				data = BytePointer.Add(ref data, (int)offsetSize);
				if (ItemSpan.IsNotEqualBoxed(runs, null))
				{
					runs.Items[runs.Start + (int)index].FirstBlock = clusterOffset;
					runs.Items[runs.Start + (int)index].BlockCount = clusterCount;
				}
				index += 1u;
			}
			count = index;
			return 1;
		}

		public static uint SumClusters(ItemSpan runs, uint count)
		{
			uint total = 0u;
			for (uint index = 0u; index < count; index += 1u)
			{
				total += runs.Items[runs.Start + (int)index].BlockCount;
			}
			return total;
		}

		public static int ReadRunsFromDisk(Tag tag, uint startSector, uint sectorsPerCluster, ItemSpan runs, uint runCount, BufferPointer buffer)
		{
			for (uint index = 0u; index < runCount; index += 1u)
			{
				uint length = sectorsPerCluster * 512u * runs.Items[runs.Start + (int)index].BlockCount;
				long offset = (startSector + sectorsPerCluster * runs.Items[runs.Start + (int)index].FirstBlock) * 512L;
				int error = ReadFromDriver(tag, offset, length, buffer);
				if (error != 0)
				{
					return error;
				}
				buffer = BufferPointer.Add(ref buffer, (int)length);
			}
			return 0;
		}

		public static int ReadRunRange(Tag tag, uint startSector, uint sectorsPerCluster, ItemSpan runs, uint runCount, long offset, uint length, BufferPointer buffer)
		{
			uint index = 0u;
			while (index >= runCount || (long)(sectorsPerCluster * 512ul * runs.Items[runs.Start + (int)index].BlockCount) <= offset)
			{
				if (index >= runCount)
				{
					return -207;
				}
				offset -= sectorsPerCluster * 512L * runs.Items[runs.Start + (int)index].BlockCount;
				index += 1u;
			}
			while (length > 0u)
			{
				if (index >= runCount)
				{
					return -207;
				}
				long skipBytes = offset;
				long available = sectorsPerCluster * 512L * runs.Items[runs.Start + (int)index].BlockCount - offset;
				uint chunk;
				if (available > (long)(ulong)length)
				{
					chunk = length;
				}
				else
				{
					chunk = (uint)available;
				}
				int error = ReadFromDriver(tag, (startSector + sectorsPerCluster * runs.Items[runs.Start + (int)index].FirstBlock) * 512L + skipBytes, chunk, buffer);
				if (error != 0)
				{
					return error;
				}
				length -= chunk;
				buffer = BufferPointer.Add(ref buffer, (int)chunk);
				offset = 0L;
				index += 1u;
			}
			return 0;
		}

		public static int FillSectorMap(PartitionInfo map, uint first, uint count, BufferPointer bits, uint bitOffset)
		{
			for (uint index = 0u; index < count; index += 1u)
			{
				uint block = (first + index) / map.End;
				byte value;
				if (block < map.Total)
				{
					BytePointer data = BufferPointer.ToBytePointer(ref map.Data);
					value = TestBit((first + index) / map.End, data);
				}
				else
				{
					value = 1;
				}
				SetBit(bitOffset + index, bits, value);
			}
			return 0;
		}

		public static ItemSpan ParseRunList(BytePointer data, uint length, ref uint count)
		{
			ItemSpan runs = default(ItemSpan);
			uint runCount = 0u;
			ItemSpan none = ItemSpan.FromBoxed(null);
			if (ParseDataRuns(data, length, none, ref runCount) == 0)
			{
				return ItemSpan.FromBoxed(null);
			}
			ItemSpan allocated = new ItemSpan(new DataRun[(int)runCount], 0);
			runs = allocated;
			if (ItemSpan.IsEqualBoxed(runs, null))
			{
				return ItemSpan.FromBoxed(null);
			}
			runCount = 0u;
			if (ParseDataRuns(data, length, runs, ref runCount) == 0)
			{
				ReleaseObject(runs);
				return ItemSpan.FromBoxed(null);
			}
			count = runCount;
			return runs;
		}

		public static TableDescriptor CreateFileState()
		{
			return new TableDescriptor();
		}

		public static void ResetFileState(TableDescriptor state)
		{
			state.Schema = null;
			state.RowCount = 0u;
			state.ColumnCount = 0u;
			state.PageSize = 0u;
			state.Capacity = 0u;
			ItemSpan empty = ItemSpan.FromBoxed(null);
			state.Layout = empty;
			state.Revision = 0u;
		}

		public static void ReleaseFileState(TableDescriptor state)
		{
			if (ItemSpan.IsNotEqualBoxed(state.Layout, null))
			{
				ReleaseObject(state.Layout);
			}
			ResetFileState(state);
		}

		public static int OpenMftFile(TableDescriptor state, Tag tag, uint startSector, uint sectorCount)
		{
			BufferPointer nameBuffer = new BufferPointer(256u);
			NativeString signature = default(NativeString);
			BytePointer namePointer = BufferPointer.ToBytePointer(ref nameBuffer);
			signature.Bytes = namePointer;
			HeaderBlock bootSector = new HeaderBlock();
			BufferPointer cluster = BufferPointer.FromValue(null);
			EntryList recordHeader = default(EntryList);
			SlotList attribute = default(SlotList);
			TableList3 residentAttribute = default(TableList3);
			NodeList2 fileName = default(NodeList2);
			NativeString name = default(NativeString);
			ItemSpan runs = ItemSpan.FromBoxed(null);
			long offset = startSector * 512L;
			BufferPointer bootBuffer = HeaderBlock.ToBuffer(HeaderBlock.Clone(bootSector));
			int result = ReadFromDriver(tag, offset, HeaderBlock.BlockSize(), bootBuffer);
			if (result == 0)
			{
				SetFromString(ref signature, "NTFS    ", 0u);
				BufferPointer oemId = bootSector.FlagSegment;
				BytePointer oemPointer = BufferPointer.ToBytePointer(ref oemId);
				if (BytePointer.Compare(ref oemPointer, ref signature.Bytes, 8) != 0)
				{
					result = -212;
				}
				else
				{
					HeaderRecord geometry = default(HeaderRecord);
					bootSector.ReadHeader(ref geometry);
					if (geometry.RecordKind != 512)
					{
						result = -212;
					}
					else if (bootSector.TerminatorMark != 43605)
					{
						result = -212;
					}
					else
					{
						HeaderRecord sectorSize = default(HeaderRecord);
						HeaderRecord clusterSectors = default(HeaderRecord);
						bootSector.ReadHeader(ref sectorSize);
						bootSector.ReadHeader(ref clusterSectors);
						uint bytesPerCluster = (uint)sectorSize.RecordKind * (uint)clusterSectors.Level;
						uint recordSize;
						if ((sbyte)bootSector.Flags < 0)
						{
							recordSize = 1u << ((sbyte)bootSector.Flags * -1);
						}
						else
						{
							recordSize = bytesPerCluster * (uint)(sbyte)bootSector.Flags;
						}
						ulong mftOffset = bytesPerCluster * bootSector.ChecksumValue;
						offset += (long)mftOffset;
						cluster = CreateBuffer(recordSize);
						if (BufferPointer.AreEqual(cluster, null))
						{
							result = -205;
						}
						else
						{
							result = ReadFromDriver(tag, offset, recordSize, cluster);
							if (result == 0)
							{
								recordHeader = EntryList.FromGraph(BufferPointer.ToBytePointer(ref cluster));
								result = CheckMftRecord(cluster, recordSize);
								if (result == 0)
								{
									BytePointer recordStart = BufferPointer.ToBytePointer(ref cluster);
									attribute = SlotList.FromGraph(BytePointer.Add(ref recordStart, recordHeader.GetRecord().FirstAttributeOffset));
									if (!AttributeFits(recordStart, attribute, recordSize) || attribute.GetSlot().SequenceNumber != 16u)
									{
										result = -213;
									}
									else if (attribute.GetSlot().Flags != 0)
									{
										result = -213;
									}
									else
									{
										BytePointer standardStart = SlotList.ToGraph(attribute);
										residentAttribute = TableList3.FromGraph(BytePointer.Add(ref standardStart, (int)PacketHeader.HeaderSize()));
										BytePointer nextStart = SlotList.ToGraph(attribute);
										attribute = SlotList.FromGraph(BytePointer.Add(ref nextStart, (int)attribute.GetSlot().Checksum));
										if (!AttributeFits(recordStart, attribute, recordSize) || attribute.GetSlot().SequenceNumber != 48u)
										{
											result = -213;
										}
										else if (attribute.GetSlot().Flags != 0)
										{
											result = -213;
										}
										else
										{
											BytePointer fileNameStart = SlotList.ToGraph(attribute);
											residentAttribute = TableList3.FromGraph(BytePointer.Add(ref fileNameStart, (int)PacketHeader.HeaderSize()));
											BytePointer fileNameValue = SlotList.ToGraph(attribute);
											fileName = NodeList2.FromGraph(BytePointer.Add(ref fileNameValue, residentAttribute.GetRow().ValueOffset));
											BufferPointer fileNameBuffer = fileName.GetNode().NameBuffer;
											name.Bytes = BufferPointer.ToBytePointer(ref fileNameBuffer);
											name.ByteLength = fileName.GetNode().NameLength * 2u;
											SetFromString(ref signature, "$MFT", 3u);
											if (CompareBuffers(ref name, ref signature, uint.MaxValue, 0, 3u) != 0)
											{
												result = -213;
											}
											else
											{
												BytePointer afterName = SlotList.ToGraph(attribute);
												attribute = SlotList.FromGraph(BytePointer.Add(ref afterName, (int)attribute.GetSlot().Checksum));
												if (AttributeFits(recordStart, attribute, recordSize) && attribute.GetSlot().SequenceNumber == 80u)
												{
													BytePointer afterSecurity = SlotList.ToGraph(attribute);
													attribute = SlotList.FromGraph(BytePointer.Add(ref afterSecurity, (int)attribute.GetSlot().Checksum));
												}
												if (!AttributeFits(recordStart, attribute, recordSize) || attribute.GetSlot().SequenceNumber != 128u)
												{
													result = -213;
												}
												else if (attribute.GetSlot().Flags == 0)
												{
													result = -213;
												}
												else
												{
													BytePointer dataStart = SlotList.ToGraph(attribute);
													BlockList nonresidentAttribute = BlockList.FromGraph(BytePointer.Add(ref dataStart, (int)PacketHeader.HeaderSize()));
													BytePointer runStart = SlotList.ToGraph(attribute);
													BytePointer runList = BytePointer.Add(ref runStart, nonresidentAttribute.GetBlock().RunListOffset);
													uint runCount = 0u;
													runs = ParseRunList(runList, RunListLength(attribute, nonresidentAttribute), ref runCount);
													if (ItemSpan.IsEqualBoxed(runs, null))
													{
														result = -213;
													}
													else
													{
														state.Schema = tag;
														state.RowCount = startSector;
														HeaderRecord layout = default(HeaderRecord);
														bootSector.ReadHeader(ref layout);
														state.ColumnCount = layout.Level;
														state.PageSize = recordSize;
														HeaderRecord clusterLayout = default(HeaderRecord);
														bootSector.ReadHeader(ref clusterLayout);
														state.Capacity = (uint)(bootSector.SequenceNumber / (ulong)clusterLayout.Level);
														state.Layout = runs;
														state.Revision = runCount;
														result = 0;
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			if (BufferPointer.AreNotEqual(cluster, null))
			{
				ReleaseBuffer(cluster);
			}
			if (result != 0)
			{
				ReleaseFileState(state);
			}
			return result;
		}

		public static ulong GetLow48Bits(ulong value)
		{
			ulong low = value & 281474976710655uL;
			return low;
		}

		private static bool AttributeFits(BytePointer recordStart, SlotList attribute, uint recordSize)
		{
			BytePointer attributeStart = SlotList.ToGraph(attribute);
			long position = (long)BytePointer.DistanceTo(ref attributeStart, ref recordStart);
			if (position < 0L || position + (long)PacketHeader.HeaderSize() > recordSize)
			{
				return false;
			}
			return attribute.GetSlot().SequenceNumber == uint.MaxValue || attribute.GetSlot().Checksum <= recordSize - position;
		}

		private static bool ValueFits(SlotList attribute, TableList3 residentAttribute)
		{
			long valueOffset = residentAttribute.GetRow().ValueOffset;
			uint attributeLength = attribute.GetSlot().Checksum;
			return valueOffset >= 0L && valueOffset <= attributeLength && residentAttribute.GetRow().ValueLength <= attributeLength - valueOffset;
		}

		private static uint RunListLength(SlotList attribute, BlockList nonresidentAttribute)
		{
			long runListOffset = nonresidentAttribute.GetBlock().RunListOffset;
			uint attributeLength = attribute.GetSlot().Checksum;
			if (runListOffset < 0L || runListOffset >= attributeLength)
			{
				return 0u;
			}
			return attributeLength - (uint)runListOffset;
		}

		public static int ReadFileRecord(Tag tag, uint startSector, uint sectorsPerCluster, uint recordSize, ItemSpan runs, uint runCount, ulong recordNumber, ElementSegment segment, ref ulong position)
		{
			BufferPointer record = BufferPointer.FromValue(null);
			EntryList header = default(EntryList);
			SlotList attribute = default(SlotList);
			BufferPointer attributeList = BufferPointer.FromValue(null);
			RecordList2 listEntry = default(RecordList2);
			BytePointer indexRoot = BytePointer.FromValue(null);
			BufferPointer indexData = BufferPointer.FromValue(null);
			BufferPointer bitmap = BufferPointer.FromValue(null);
			record = CreateBuffer(recordSize);
			int result;
			if (BufferPointer.AreEqual(record, null))
			{
				result = -205;
			}
			else
			{
				result = ReadRunRange(tag, startSector, sectorsPerCluster, runs, runCount, recordSize * (long)recordNumber, recordSize, record);
				if (result == 0)
				{
					header = EntryList.FromGraph(BufferPointer.ToBytePointer(ref record));
					result = CheckMftRecord(record, recordSize);
					if (result == 0)
					{
						uint listLength = 0u;
						BytePointer recordStart = BufferPointer.ToBytePointer(ref record);
						attribute = SlotList.FromGraph(BytePointer.Add(ref recordStart, header.GetRecord().FirstAttributeOffset));
						while (AttributeFits(recordStart, attribute, recordSize) && attribute.GetSlot().SequenceNumber != uint.MaxValue && attribute.GetSlot().Checksum != 0u)
						{
							if (attribute.GetSlot().SequenceNumber == 32u)
							{
								result = ReadAttributeListData(attribute, header, recordSize, ref attributeList, ref listLength);
								if (result != 0)
								{
									break;
								}
							}
							BytePointer attributeStart = SlotList.ToGraph(attribute);
							attribute = SlotList.FromGraph(BytePointer.Add(ref attributeStart, (int)attribute.GetSlot().Checksum));
						}
						if (result == 0 && !AttributeFits(recordStart, attribute, recordSize))
						{
							result = -213;
						}
						if (result == 0)
						{
							uint sectorsPerBlock = 0u;
							uint indexFlags = 0u;
							uint blockCount = 0u;
							uint bitmapLength = 0u;
							if (BufferPointer.AreNotEqual(attributeList, null))
							{
								listEntry = RecordList2.FromView(attributeList);
								recordStart = BufferPointer.ToBytePointer(ref record);
								attribute = SlotList.FromGraph(BytePointer.Add(ref recordStart, header.GetRecord().FirstAttributeOffset));
								while (true)
								{
									BytePointer listStart = BufferPointer.ToBytePointer(ref attributeList);
									BytePointer entryStart = RecordList2.ToPointer(listEntry);
									if ((uint)BytePointer.DistanceTo(ref entryStart, ref listStart) >= listLength)
									{
										break;
									}
									if (listEntry.GetRecords().RecordLength == 0 || (uint)listEntry.GetRecords().RecordLength > listLength - (uint)BytePointer.DistanceTo(ref entryStart, ref listStart))
									{
										result = -213;
										break;
									}
									ulong reference = GetLow48Bits(listEntry.GetRecords().FileReference);
									if (reference == recordNumber)
									{
										if (!AttributeFits(recordStart, attribute, recordSize) || attribute.GetSlot().SequenceNumber == uint.MaxValue || attribute.GetSlot().Checksum == 0u)
										{
											result = -213;
											break;
										}
										if (attribute.GetSlot().SequenceNumber == 32u)
										{
											BytePointer skipStart = SlotList.ToGraph(attribute);
											attribute = SlotList.FromGraph(BytePointer.Add(ref skipStart, (int)attribute.GetSlot().Checksum));
										}
										else
										{
											if (attribute.GetSlot().SequenceNumber != listEntry.GetRecords().AttributeType)
											{
												result = -213;
												break;
											}
											if (attribute.GetSlot().SequenceNumber == 144u)
											{
												result = ReadIndexRoot(attribute, header, recordSize, ref indexFlags, ref indexRoot, ref sectorsPerBlock);
												if (result != 0)
												{
													break;
												}
											}
											else if (attribute.GetSlot().SequenceNumber == 160u)
											{
												result = ReadIndexAllocation(tag, startSector, attribute, header, sectorsPerCluster, recordSize, sectorsPerBlock, ref indexData, ref blockCount);
												if (result != 0)
												{
													break;
												}
											}
											else if (attribute.GetSlot().SequenceNumber == 176u)
											{
												result = ReadAttributeData(tag, startSector, attribute, header, sectorsPerCluster, recordSize, ref bitmap, ref bitmapLength);
												if (result != 0)
												{
													break;
												}
											}
											BytePointer nextAttribute = SlotList.ToGraph(attribute);
											attribute = SlotList.FromGraph(BytePointer.Add(ref nextAttribute, (int)attribute.GetSlot().Checksum));
											BytePointer nextEntry = RecordList2.ToPointer(listEntry);
											listEntry = RecordList2.FromBuffer(BytePointer.Add(ref nextEntry, listEntry.GetRecords().RecordLength));
										}
									}
									else
									{
										result = ReadAttributeFromRecord(tag, startSector, sectorsPerCluster, recordSize, runs, runCount, reference, listEntry.GetRecords().AttributeType, ref indexFlags, ref indexRoot, ref sectorsPerBlock, sectorsPerBlock, ref indexData, ref blockCount, ref bitmap, ref bitmapLength);
										if (result != 0)
										{
											break;
										}
										BytePointer otherEntry = RecordList2.ToPointer(listEntry);
										listEntry = RecordList2.FromBuffer(BytePointer.Add(ref otherEntry, listEntry.GetRecords().RecordLength));
									}
								}
							}
							else
							{
								recordStart = BufferPointer.ToBytePointer(ref record);
								attribute = SlotList.FromGraph(BytePointer.Add(ref recordStart, header.GetRecord().FirstAttributeOffset));
								while (AttributeFits(recordStart, attribute, recordSize) && attribute.GetSlot().SequenceNumber != uint.MaxValue && attribute.GetSlot().Checksum != 0u)
								{
									if (attribute.GetSlot().SequenceNumber != 32u)
									{
										if (attribute.GetSlot().SequenceNumber == 144u)
										{
											result = ReadIndexRoot(attribute, header, recordSize, ref indexFlags, ref indexRoot, ref sectorsPerBlock);
											if (result != 0)
											{
												break;
											}
										}
										else if (attribute.GetSlot().SequenceNumber == 160u)
										{
											result = ReadIndexAllocation(tag, startSector, attribute, header, sectorsPerCluster, recordSize, sectorsPerBlock, ref indexData, ref blockCount);
											if (result != 0)
											{
												break;
											}
										}
										else if (attribute.GetSlot().SequenceNumber == 176u)
										{
											result = ReadAttributeData(tag, startSector, attribute, header, sectorsPerCluster, recordSize, ref bitmap, ref bitmapLength);
											if (result != 0)
											{
												break;
											}
										}
									}
									BytePointer nextAttribute = SlotList.ToGraph(attribute);
									attribute = SlotList.FromGraph(BytePointer.Add(ref nextAttribute, (int)attribute.GetSlot().Checksum));
								}
								if (result == 0 && !AttributeFits(recordStart, attribute, recordSize))
								{
									result = -213;
								}
							}
							if (result == 0)
							{
								uint blockSectors;
								if (indexFlags == 1u)
								{
									blockSectors = sectorsPerBlock;
								}
								else
								{
									blockSectors = 0u;
								}
								if (indexFlags == 1u && (BufferPointer.AreEqual(indexData, null) || BufferPointer.AreEqual(bitmap, null)))
								{
									result = -213;
								}
								else if (indexFlags == 1u && blockCount > bitmapLength * 8u)
								{
									result = -213;
								}
								else
								{
									BytePointer runData = BufferPointer.ToBytePointer(ref indexData);
									result = CollectIndexEntries(EntryList2.FromBuffer(indexRoot), runData, blockSectors, segment, ref position);
								}
							}
						}
					}
				}
				if (BufferPointer.AreNotEqual(attributeList, null))
				{
					ReleaseBuffer(attributeList);
				}
				if (BufferPointer.AreNotEqual(indexData, null))
				{
					ReleaseBuffer(indexData);
				}
				if (BufferPointer.AreNotEqual(bitmap, null))
				{
					ReleaseBuffer(bitmap);
				}
				ReleaseBuffer(record);
			}
			return result;
		}

		public static int ReadAttributeFromRecord(Tag tag, uint startSector, uint sectorsPerCluster, uint recordSize, ItemSpan runs, uint runCount, ulong recordNumber, uint attributeType, ref uint indexFlags, ref BytePointer indexRoot, ref uint sectorsPerBlock, uint blockSectorCount, ref BufferPointer indexData, ref uint blockCount, ref BufferPointer bitmap, ref uint bitmapLength)
		{
			BufferPointer record = BufferPointer.FromValue(null);
			EntryList header = default(EntryList);
			SlotList attribute = default(SlotList);
			record = CreateBuffer(recordSize);
			int result;
			if (BufferPointer.AreEqual(record, null))
			{
				result = -205;
			}
			else
			{
				result = ReadRunRange(tag, startSector, sectorsPerCluster, runs, runCount, recordSize * (long)recordNumber, recordSize, record);
				if (result == 0)
				{
					header = EntryList.FromGraph(BufferPointer.ToBytePointer(ref record));
					result = CheckMftRecord(record, recordSize);
					if (result == 0)
					{
						byte found = 0;
						BytePointer recordStart = BufferPointer.ToBytePointer(ref record);
						attribute = SlotList.FromGraph(BytePointer.Add(ref recordStart, header.GetRecord().FirstAttributeOffset));
						while (AttributeFits(recordStart, attribute, recordSize) && attribute.GetSlot().SequenceNumber != uint.MaxValue && attribute.GetSlot().Checksum != 0u)
						{
							if (attribute.GetSlot().SequenceNumber == attributeType)
							{
								if (attribute.GetSlot().SequenceNumber == 144u)
								{
									result = ReadIndexRoot(attribute, header, recordSize, ref indexFlags, ref indexRoot, ref sectorsPerBlock);
								}
								else if (attribute.GetSlot().SequenceNumber == 160u)
								{
									result = ReadIndexAllocation(tag, startSector, attribute, header, sectorsPerCluster, recordSize, blockSectorCount, ref indexData, ref blockCount);
								}
								else if (attribute.GetSlot().SequenceNumber == 176u)
								{
									result = ReadAttributeData(tag, startSector, attribute, header, sectorsPerCluster, recordSize, ref bitmap, ref bitmapLength);
								}
								found = 1;
								break;
							}
							BytePointer attributeStart = SlotList.ToGraph(attribute);
							attribute = SlotList.FromGraph(BytePointer.Add(ref attributeStart, (int)attribute.GetSlot().Checksum));
						}
						if (result == 0)
						{
							if (found != 0)
							{
								result = 0;
							}
							else
							{
								result = -213;
							}
						}
					}
				}
				ReleaseBuffer(record);
			}
			return result;
		}

		public static int ReadAttributeListData(SlotList attribute, EntryList header, uint recordSize, ref BufferPointer list, ref uint length)
		{
			uint runCount = 0u;
			int result;
			if (attribute.GetSlot().Flags == 0)
			{
				TableList3 residentAttribute = default(TableList3);
				BufferPointer listBuffer = default(BufferPointer);
				BytePointer attributeStart = SlotList.ToGraph(attribute);
				residentAttribute = TableList3.FromGraph(BytePointer.Add(ref attributeStart, (int)PacketHeader.HeaderSize()));
				if (!ValueFits(attribute, residentAttribute))
				{
					return -213;
				}
				listBuffer = CreateBuffer(residentAttribute.GetRow().ValueLength);
				if (BufferPointer.AreEqual(listBuffer, null))
				{
					result = -205;
				}
				else
				{
					BytePointer valueStart = SlotList.ToGraph(attribute);
					BytePointer value = BytePointer.Add(ref valueStart, residentAttribute.GetRow().ValueOffset);
					BufferPointer.CopyFromBytes(ref value, ref listBuffer, (int)residentAttribute.GetRow().ValueLength);
					list = listBuffer;
					length = residentAttribute.GetRow().ValueLength;
					result = 0;
				}
			}
			else
			{
				BlockList nonresidentAttribute = default(BlockList);
				BytePointer attributeStart = SlotList.ToGraph(attribute);
				nonresidentAttribute = BlockList.FromGraph(BytePointer.Add(ref attributeStart, (int)PacketHeader.HeaderSize()));
				BytePointer runStart = SlotList.ToGraph(attribute);
				BytePointer runList = BytePointer.Add(ref runStart, nonresidentAttribute.GetBlock().RunListOffset);
				ItemSpan runs = ParseRunList(runList, RunListLength(attribute, nonresidentAttribute), ref runCount);
				if (ItemSpan.IsEqualBoxed(runs, null))
				{
					result = -213;
				}
				else
				{
					ReleaseObject(runs);
					result = 0;
				}
			}
			return result;
		}

		public static int ReadIndexRoot(SlotList attribute, EntryList header, uint recordSize, ref uint indexFlags, ref BytePointer indexRoot, ref uint sectorsPerBlock)
		{
			uint runCount = 0u;
			int result;
			if (attribute.GetSlot().Flags == 0)
			{
				TableList3 residentAttribute = default(TableList3);
				RecordHandle4 rootHeader = default(RecordHandle4);
				EntryList2 entries = default(EntryList2);
				BytePointer attributeStart = SlotList.ToGraph(attribute);
				residentAttribute = TableList3.FromGraph(BytePointer.Add(ref attributeStart, (int)PacketHeader.HeaderSize()));
				if (!ValueFits(attribute, residentAttribute))
				{
					return -213;
				}
				BytePointer valueStart = SlotList.ToGraph(attribute);
				rootHeader = RecordHandle4.FromRawSpan(BytePointer.Add(ref valueStart, residentAttribute.GetRow().ValueOffset));
				BytePointer rootStart = RecordHandle4.ToRawSpan(rootHeader);
				entries = EntryList2.FromBuffer(BytePointer.Add(ref rootStart, (int)Header3.RecordSize()));
				indexFlags = entries.GetEntries().IndexFlags;
				BytePointer entriesStart = EntryList2.ToPointer(entries);
				indexRoot = entriesStart;
				sectorsPerBlock = rootHeader.GetBlock().IndexBlockSize / 512u;
				result = 0;
			}
			else
			{
				BlockList nonresidentAttribute = default(BlockList);
				BytePointer attributeStart = SlotList.ToGraph(attribute);
				nonresidentAttribute = BlockList.FromGraph(BytePointer.Add(ref attributeStart, (int)PacketHeader.HeaderSize()));
				BytePointer runStart = SlotList.ToGraph(attribute);
				BytePointer runList = BytePointer.Add(ref runStart, nonresidentAttribute.GetBlock().RunListOffset);
				ItemSpan runs = ParseRunList(runList, RunListLength(attribute, nonresidentAttribute), ref runCount);
				if (ItemSpan.IsEqualBoxed(runs, null))
				{
					result = -213;
				}
				else
				{
					ReleaseObject(runs);
					result = 0;
				}
			}
			return result;
		}

		/// <summary>
		/// Reads and checks MFT record recordNumber of the volume into record (PageSize bytes) and
		/// applies its update sequence. Returns 0, a read error, or -213 for a bad record.
		/// </summary>
		public static int ReadMftRecord(TableDescriptor state, ulong recordNumber, BufferPointer record)
		{
			uint recordSize = state.PageSize;
			int result = ReadRunRange(state.Schema, state.RowCount, state.ColumnCount, state.Layout, state.Revision, recordSize * (long)recordNumber, recordSize, record);
			if (result != 0)
			{
				return result;
			}
			return CheckMftRecord(record, recordSize);
		}

		/// <summary>
		/// Checks the "FILE" signature of an MFT record just read, applies its update sequence and
		/// checks that the first attribute starts inside it. Returns 0 or -213.
		/// </summary>
		public static int CheckMftRecord(BufferPointer record, uint recordSize)
		{
			NativeString signature = new NativeString("FILE", 2u);
			EntryList header = EntryList.FromGraph(BufferPointer.ToBytePointer(ref record));
			BufferPointer recordSignature = header.GetRecord().Signature;
			BytePointer signaturePointer = BufferPointer.ToBytePointer(ref recordSignature);
			if (BytePointer.Compare(ref signaturePointer, ref signature.Bytes, (int)signature.ByteLength) != 0)
			{
				return -213;
			}
			if (VerifyUpdateSequence(record, header.GetRecord().UpdateSequenceOffset, header.GetRecord().UpdateSequenceCount, recordSize) == 0)
			{
				return -213;
			}
			if (header.GetRecord().FirstAttributeOffset >= recordSize)
			{
				return -213;
			}
			return 0;
		}

		/// <summary>
		/// Finds the first attribute of the given type with no name, and with the given id unless
		/// attributeId is negative, in a record that has passed ReadMftRecord. Returns null when
		/// there is none.
		/// </summary>
		public static SlotList FindUnnamedAttribute(BufferPointer record, uint recordSize, uint attributeType, int attributeId)
		{
			EntryList header = EntryList.FromGraph(BufferPointer.ToBytePointer(ref record));
			BytePointer recordStart = BufferPointer.ToBytePointer(ref record);
			SlotList attribute = SlotList.FromGraph(BytePointer.Add(ref recordStart, header.GetRecord().FirstAttributeOffset));
			while (AttributeFits(recordStart, attribute, recordSize) && attribute.GetSlot().SequenceNumber != uint.MaxValue && attribute.GetSlot().Checksum != 0u)
			{
				if (attribute.GetSlot().SequenceNumber == attributeType && attribute.GetSlot().NameLength == 0 && (attributeId < 0 || attribute.GetSlot().AttributeId == attributeId))
				{
					return attribute;
				}
				BytePointer attributeStart = SlotList.ToGraph(attribute);
				attribute = SlotList.FromGraph(BytePointer.Add(ref attributeStart, (int)attribute.GetSlot().Checksum));
			}
			return null;
		}

		/// <summary>
		/// Adds one attribute extent to stream. A resident value is copied; a non-resident extent
		/// adds its data runs, and the extent at VCN 0 also gives the sizes. Runs are decoded with
		/// 64-bit lengths and signed offsets, and a run with no offset is sparse. Returns 0 or -213.
		/// </summary>
		public static int AddAttributeExtent(AttributeStream stream, SlotList attribute)
		{
			BytePointer attributeStart = SlotList.ToGraph(attribute);
			uint attributeLength = attribute.GetSlot().Checksum;
			if (attribute.GetSlot().Flags == 0)
			{
				TableList3 resident = TableList3.FromGraph(BytePointer.Add(ref attributeStart, (int)PacketHeader.HeaderSize()));
				if (!ValueFits(attribute, resident))
				{
					return -213;
				}
				uint valueLength = resident.GetRow().ValueLength;
				BufferPointer copy = new BufferPointer(valueLength + 1u);
				BytePointer value = BytePointer.Add(ref attributeStart, resident.GetRow().ValueOffset);
				BufferPointer.CopyFromBytes(ref value, ref copy, (int)valueLength);
				stream.IsResident = 1;
				stream.Resident = copy;
				stream.DataSize = valueLength;
				stream.InitializedSize = valueLength;
				return 0;
			}
			BlockList nonresident = BlockList.FromGraph(BytePointer.Add(ref attributeStart, (int)PacketHeader.HeaderSize()));
			if (nonresident.GetBlock().StartVcn == 0uL)
			{
				stream.DataSize = nonresident.GetBlock().DataSize;
				stream.InitializedSize = nonresident.GetBlock().InitializedSize;
			}
			uint runOffset = nonresident.GetBlock().RunListOffset;
			if (runOffset >= attributeLength)
			{
				return -213;
			}
			uint left = attributeLength - runOffset;
			BytePointer data = BytePointer.Add(ref attributeStart, (int)runOffset);
			ulong vcn = nonresident.GetBlock().StartVcn;
			long lcn = 0L;
			while (left > 0u)
			{
				byte header = data[0];
				if (header == 0)
				{
					return 0;
				}
				uint lengthSize = (uint)(header & 15);
				uint offsetSize = (uint)(header >> 4);
				if (lengthSize == 0u || lengthSize > 8u || offsetSize > 8u || 1u + lengthSize + offsetSize > left)
				{
					return -213;
				}
				ulong count = 0uL;
				for (uint i = 0u; i < lengthSize; i += 1u)
				{
					count |= (ulong)data[(int)(1u + i)] << (int)(8u * i);
				}
				long delta = 0L;
				for (uint i = 0u; i < offsetSize; i += 1u)
				{
					delta |= (long)data[(int)(1u + lengthSize + i)] << (int)(8u * i);
				}
				if (offsetSize > 0u && offsetSize < 8u && (data[(int)(lengthSize + offsetSize)] & 128) != 0)
				{
					delta -= 1L << (int)(8u * offsetSize);
				}
				stream.RunVcn.Add(vcn);
				stream.RunLength.Add(count);
				if (offsetSize == 0u)
				{
					stream.RunLcn.Add(ulong.MaxValue);
				}
				else
				{
					lcn += delta;
					if (lcn < 0L)
					{
						return -213;
					}
					stream.RunLcn.Add((ulong)lcn);
				}
				vcn += count;
				data = BytePointer.Add(ref data, (int)(1u + lengthSize + offsetSize));
				left -= 1u + lengthSize + offsetSize;
			}
			return -213;
		}

		/// <summary>
		/// Reads length bytes of the value in stream at offset into buffer. Sparse runs and the
		/// part past the initialized size read as zeros. Returns 0, a read error, or -207 when the
		/// range is past the value or not covered by a run.
		/// </summary>
		public static int ReadStreamBytes(AttributeStream stream, ulong offset, uint length, BufferPointer buffer)
		{
			if (offset + length > stream.DataSize)
			{
				return -207;
			}
			if (stream.IsResident != 0)
			{
				BytePointer source = BufferPointer.ToBytePointer(ref stream.Resident);
				source = BytePointer.Add(ref source, (int)offset);
				BufferPointer.CopyFromBytes(ref source, ref buffer, (int)length);
				return 0;
			}
			ulong clusterBytes = stream.ClusterBytes;
			while (length > 0u)
			{
				ulong vcn = offset / clusterBytes;
				int run = -1;
				for (int i = 0; i < stream.RunVcn.Count; i++)
				{
					if (stream.RunVcn[i] <= vcn && vcn < stream.RunVcn[i] + stream.RunLength[i])
					{
						run = i;
						break;
					}
				}
				if (run < 0)
				{
					return -207;
				}
				ulong runEnd = (stream.RunVcn[run] + stream.RunLength[run]) * clusterBytes;
				ulong chunk = runEnd - offset;
				if (chunk > length)
				{
					chunk = length;
				}
				bool zero = stream.RunLcn[run] == ulong.MaxValue || offset >= stream.InitializedSize;
				if (!zero && offset + chunk > stream.InitializedSize)
				{
					chunk = stream.InitializedSize - offset;
				}
				if (zero)
				{
					for (uint i = 0u; i < (uint)chunk; i += 1u)
					{
						buffer[(int)i] = 0;
					}
				}
				else
				{
					ulong within = offset - stream.RunVcn[run] * clusterBytes;
					long position = (long)stream.StartSector * 512L + (long)(stream.RunLcn[run] * clusterBytes + within);
					int error = ReadFromDriver(stream.Device, position, (uint)chunk, buffer);
					if (error != 0)
					{
						return error;
					}
				}
				buffer = BufferPointer.Add(ref buffer, (int)chunk);
				offset += chunk;
				length -= (uint)chunk;
			}
			return 0;
		}

		private static AttributeStream NewAttributeStream(Tag tag, uint startSector, uint sectorsPerCluster)
		{
			AttributeStream stream = new AttributeStream();
			stream.Device = tag;
			stream.StartSector = startSector;
			stream.ClusterBytes = sectorsPerCluster * 512u;
			return stream;
		}

		/// <summary>
		/// Reads the whole value of one attribute (resident or non-resident) into a new buffer.
		/// Used for $BITMAP. The caller releases data.
		/// </summary>
		public static int ReadAttributeData(Tag tag, uint startSector, SlotList attribute, EntryList header, uint sectorsPerCluster, uint recordSize, ref BufferPointer data, ref uint length)
		{
			AttributeStream stream = NewAttributeStream(tag, startSector, sectorsPerCluster);
			int result = AddAttributeExtent(stream, attribute);
			if (result != 0)
			{
				return result;
			}
			if (stream.DataSize > 0x10000000uL)
			{
				return -213;
			}
			uint size = (uint)stream.DataSize;
			BufferPointer value = CreateBuffer(size + 1u);
			if (BufferPointer.AreEqual(value, null))
			{
				return -205;
			}
			result = ReadStreamBytes(stream, 0uL, size, value);
			if (result != 0)
			{
				ReleaseBuffer(value);
				return result;
			}
			if (BufferPointer.AreNotEqual(data, null))
			{
				ReleaseBuffer(data);
			}
			data = value;
			length = size;
			return 0;
		}

		/// <summary>
		/// Reads one extent of a directory's $INDEX_ALLOCATION into indexData, which holds the
		/// whole allocation (the first extent sizes it). Each INDX block read gets its update
		/// sequence applied; a block that fails keeps a cleared signature so the walk rejects it.
		/// blockCount is the number of index blocks.
		/// </summary>
		public static int ReadIndexAllocation(Tag tag, uint startSector, SlotList attribute, EntryList header, uint sectorsPerCluster, uint recordSize, uint sectorsPerBlock, ref BufferPointer indexData, ref uint blockCount)
		{
			if (attribute.GetSlot().Flags == 0 || sectorsPerBlock == 0u)
			{
				return -213;
			}
			AttributeStream stream = NewAttributeStream(tag, startSector, sectorsPerCluster);
			int result = AddAttributeExtent(stream, attribute);
			if (result != 0)
			{
				return result;
			}
			BytePointer attributeStart = SlotList.ToGraph(attribute);
			BlockList nonresident = BlockList.FromGraph(BytePointer.Add(ref attributeStart, (int)PacketHeader.HeaderSize()));
			uint blockBytes = sectorsPerBlock * 512u;
			if (nonresident.GetBlock().StartVcn == 0uL)
			{
				ulong allocated = nonresident.GetBlock().AllocatedSize;
				if (allocated > 0x10000000uL)
				{
					return -213;
				}
				BufferPointer all = CreateBuffer((uint)allocated + 1u);
				if (BufferPointer.AreEqual(all, null))
				{
					return -205;
				}
				if (BufferPointer.AreNotEqual(indexData, null))
				{
					ReleaseBuffer(indexData);
				}
				indexData = all;
				blockCount = (uint)(nonresident.GetBlock().DataSize / blockBytes);
				stream.DataSize = allocated;
				stream.InitializedSize = allocated;
			}
			else
			{
				if (BufferPointer.AreEqual(indexData, null))
				{
					return -213;
				}
				stream.DataSize = (ulong)blockCount * blockBytes;
				stream.InitializedSize = stream.DataSize;
			}
			ulong first = nonresident.GetBlock().StartVcn * stream.ClusterBytes;
			ulong last = (nonresident.GetBlock().LastVcn + 1uL) * stream.ClusterBytes;
			NativeString signature = new NativeString("INDX", 2u);
			for (ulong offset = first; offset + blockBytes <= last && offset + blockBytes <= stream.DataSize; offset += blockBytes)
			{
				BufferPointer block = BufferPointer.Add(ref indexData, (int)offset);
				result = ReadStreamBytes(stream, offset, blockBytes, block);
				if (result != 0)
				{
					return result;
				}
				IndexBlockHeader blockHeader = IndexBlockHeader.FromGraph(BufferPointer.ToBytePointer(ref block));
				BufferPointer blockSignature = blockHeader.Signature;
				BytePointer signaturePointer = BufferPointer.ToBytePointer(ref blockSignature);
				if (BytePointer.Compare(ref signaturePointer, ref signature.Bytes, (int)signature.ByteLength) != 0)
				{
					continue;
				}
				if (VerifyUpdateSequence(block, blockHeader.UpdateSequenceOffset, blockHeader.UpdateSequenceCount, blockBytes) == 0)
				{
					block[0] = 0;
				}
			}
			return 0;
		}

		/// <summary>
		/// Lists the entries of a directory index. node is the node header in $INDEX_ROOT,
		/// indexData the $INDEX_ALLOCATION blocks of blockSectors sectors each (null when the index
		/// fits in the root). Sub-nodes are found by the VCN stored in each INDX block. With a null
		/// segment only position is counted; otherwise each entry fills segment.Items.
		/// </summary>
		public static int CollectIndexEntries(EntryList2 node, BytePointer indexData, uint blockSectors, ElementSegment segment, ref ulong position)
		{
			Dictionary<ulong, BytePointer> blocks = new Dictionary<ulong, BytePointer>();
			if (BytePointer.AreNotEqual(indexData, null) && blockSectors != 0u)
			{
				NativeString signature = new NativeString("INDX", 2u);
				uint blockBytes = blockSectors * 512u;
				ByteArrayMemory memory = indexData.Buffer as ByteArrayMemory;
				uint available = memory == null ? 0u : (uint)(memory.Bytes.Length - indexData.Offset);
				for (uint offset = 0u; offset + blockBytes <= available; offset += blockBytes)
				{
					BytePointer block = BytePointer.Add(ref indexData, (int)offset);
					if (BytePointer.Compare(ref block, ref signature.Bytes, (int)signature.ByteLength) != 0)
					{
						continue;
					}
					IndexBlockHeader blockHeader = IndexBlockHeader.FromGraph(block);
					blocks[blockHeader.BlockVcn] = BytePointer.Add(ref block, 24);
				}
			}
			return CollectNodeEntries(node, blocks, blockSectors * 512u, segment, ref position, 0u);
		}

		private static int CollectNodeEntries(EntryList2 node, Dictionary<ulong, BytePointer> blocks, uint limit, ElementSegment segment, ref ulong position, uint depth)
		{
			if (depth > 32u)
			{
				return -213;
			}
			BytePointer nodeStart = EntryList2.ToPointer(node);
			uint offset = node.GetEntries().EntriesOffset;
			uint end = node.GetEntries().IndexLength;
			if (limit != 0u && end > limit)
			{
				return -213;
			}
			while (offset + IndexEntry.RecordSize() <= end)
			{
				IndexEntry entry = IndexEntry.FromGraph(BytePointer.Add(ref nodeStart, (int)offset));
				uint entryLength = entry.GetEntry().EntryLength;
				uint flags = entry.GetEntry().EntryFlags;
				if (entryLength < IndexEntry.RecordSize() || offset + entryLength > end)
				{
					return -213;
				}
				if ((flags & 1u) != 0u)
				{
					BytePointer entryStart = IndexEntry.ToGraph(entry);
					BufferPointer vcnField = BufferPointer.FromBytePointer(ref entryStart);
					vcnField = BufferPointer.Add(ref vcnField, (int)entryLength - 8);
					BufferCursor cursor = BufferCursor.FromPointer(ref vcnField);
					ulong vcn = BufferCursor.ToReader(ref cursor).ReadValue();
					BytePointer child;
					if (!blocks.TryGetValue(vcn, out child))
					{
						return -213;
					}
					int result = CollectNodeEntries(EntryList2.FromBuffer(child), blocks, limit, segment, ref position, depth + 1u);
					if (result != 0)
					{
						return result;
					}
				}
				if ((flags & 2u) != 0u)
				{
					break;
				}
				if (entry.GetEntry().KeyLength >= NodeList2.RecordSize())
				{
					BytePointer keyStart = BytePointer.Add(ref nodeStart, (int)(offset + IndexEntry.RecordSize()));
					NodeList2 key = NodeList2.FromGraph(keyStart);
					uint nameBytes = key.GetNode().NameLength * 2u;
					if (NodeList2.RecordSize() + nameBytes > entry.GetEntry().KeyLength)
					{
						return -213;
					}
					if (ElementSegment.IsNotEqual(segment, null) && position < (ulong)(segment.Items.Length - segment.Offset))
					{
						ref Descriptor3 item = ref segment.Items[segment.Offset + (int)position];
						BufferPointer nameCopy = new BufferPointer(nameBytes + 2u);
						BufferPointer nameSource = key.GetNode().NameBuffer;
						BytePointer nameBytesPointer = BufferPointer.ToBytePointer(ref nameSource);
						BufferPointer.CopyFromBytes(ref nameBytesPointer, ref nameCopy, (int)nameBytes);
						item.Owner.Bytes = BufferPointer.ToBytePointer(ref nameCopy);
						item.Owner.ByteLength = nameBytes;
						item.Count = key.GetNode().FileAttributes;
						item.Mode = key.GetNode().Namespace;
						item.Length = key.GetNode().DataSize;
						item.Capacity = key.GetNode().CreationTime;
						item.Cursor = key.GetNode().ModificationTime;
						item.Checksum = key.GetNode().AccessTime;
						item.Reserved = GetLow48Bits(entry.GetEntry().FileReference);
						position += 1uL;
					}
					else if (ElementSegment.IsEqual(segment, null))
					{
						position += 1uL;
					}
				}
				offset += entryLength;
			}
			return 0;
		}

		/// <summary>
		/// Lists directory recordNumber of the volume: first with a null segment to count, then
		/// with a segment of count entries to fill. count is reset before each pass.
		/// </summary>
		public static int ReadFileData(TableDescriptor state, ulong recordNumber, ElementSegment segment, ref ulong count)
		{
			count = 0uL;
			int result = ReadFileRecord(state.Schema, state.RowCount, state.ColumnCount, state.PageSize, state.Layout, state.Revision, recordNumber, segment, ref count);
			if (result != 0 || ElementSegment.IsEqual(segment, null))
			{
				return result;
			}
			// The size in an index entry can be stale, so files take it from their own $DATA.
			Metadata probe = CreateRunState();
			for (ulong index = 0uL; index < count; index += 1uL)
			{
				ref Descriptor3 item = ref segment.Items[segment.Offset + (int)index];
				if ((item.Count & 0x10000000u) != 0u)
				{
					continue;
				}
				InitRunState(state, probe);
				if (OpenAttributeStream(state, probe, item.Reserved) == 0)
				{
					item.Length = probe.Stream.DataSize;
				}
				ReleaseRunState(state, probe);
			}
			return 0;
		}

		/// <summary>
		/// Checks that the unnamed $DATA of record recordNumber can be opened for reading.
		/// </summary>
		public static int ReadAttributeRange(TableDescriptor state, ulong recordNumber)
		{
			Metadata probe = CreateRunState();
			InitRunState(state, probe);
			int result = OpenAttributeStream(state, probe, recordNumber);
			ReleaseRunState(state, probe);
			return result;
		}

		public static Metadata CreateRunState()
		{
			return new Metadata();
		}

		public static void InitRunState(TableDescriptor state, Metadata run)
		{
			run.Stream = NewAttributeStream(state.Schema, state.RowCount, state.ColumnCount);
		}

		/// <summary>
		/// Opens the unnamed $DATA of record recordNumber for sequential reads, following an
		/// $ATTRIBUTE_LIST into other records. Compressed and encrypted data give -216.
		/// </summary>
		public static int OpenAttributeStream(TableDescriptor state, Metadata run, ulong recordNumber)
		{
			if (run.Stream == null)
			{
				InitRunState(state, run);
			}
			AttributeStream stream = run.Stream;
			uint recordSize = state.PageSize;
			BufferPointer record = CreateBuffer(recordSize);
			if (BufferPointer.AreEqual(record, null))
			{
				return -205;
			}
			BufferPointer other = BufferPointer.FromValue(null);
			BufferPointer list = BufferPointer.FromValue(null);
			int result = ReadMftRecord(state, recordNumber, record);
			try
			{
				if (result != 0)
				{
					return result;
				}
				EntryList header = EntryList.FromGraph(BufferPointer.ToBytePointer(ref record));
				SlotList listAttribute = FindUnnamedAttribute(record, recordSize, 32u, -1);
				if (listAttribute == null)
				{
					SlotList data = FindUnnamedAttribute(record, recordSize, 128u, -1);
					if (data == null)
					{
						return -213;
					}
					if ((data.GetSlot().AttributeFlags & 0x4001) != 0)
					{
						return -216;
					}
					return AddAttributeExtent(stream, data);
				}
				uint listLength = 0u;
				result = ReadAttributeData(state.Schema, state.RowCount, listAttribute, header, state.ColumnCount, recordSize, ref list, ref listLength);
				if (result != 0)
				{
					return result;
				}
				other = CreateBuffer(recordSize);
				if (BufferPointer.AreEqual(other, null))
				{
					return -205;
				}
				BytePointer listStart = BufferPointer.ToBytePointer(ref list);
				uint offset = 0u;
				byte found = 0;
				while (offset + RecordList2.RecordSize() <= listLength)
				{
					RecordList2 entry = RecordList2.FromBuffer(BytePointer.Add(ref listStart, (int)offset));
					uint entryLength = entry.GetRecords().RecordLength;
					if (entryLength == 0u || offset + entryLength > listLength)
					{
						return -213;
					}
					if (entry.GetRecords().AttributeType == 128u && entry.GetRecords().NameLength == 0)
					{
						result = ReadMftRecord(state, GetLow48Bits(entry.GetRecords().FileReference), other);
						if (result != 0)
						{
							return result;
						}
						SlotList attribute = FindUnnamedAttribute(other, recordSize, 128u, entry.GetRecords().AttributeId);
						if (attribute == null)
						{
							return -213;
						}
						if ((attribute.GetSlot().AttributeFlags & 0x4001) != 0)
						{
							return -216;
						}
						result = AddAttributeExtent(stream, attribute);
						if (result != 0)
						{
							return result;
						}
						found = 1;
					}
					offset += entryLength;
				}
				return found != 0 ? 0 : -213;
			}
			finally
			{
				ReleaseBuffer(record);
				if (BufferPointer.AreNotEqual(other, null))
				{
					ReleaseBuffer(other);
				}
				if (BufferPointer.AreNotEqual(list, null))
				{
					ReleaseBuffer(list);
				}
			}
		}

		/// <summary>
		/// Reads the next length bytes of the opened stream into buffer and moves on.
		/// </summary>
		public static int ReadFromStream(TableDescriptor state, Metadata run, uint length, BufferPointer buffer)
		{
			if (run.Stream == null)
			{
				return -207;
			}
			int result = ReadStreamBytes(run.Stream, run.Stream.Position, length, buffer);
			if (result == 0)
			{
				run.Stream.Position += length;
			}
			return result;
		}

		public static void ReleaseRunState(TableDescriptor state, Metadata run)
		{
			if (run.Stream != null && run.Stream.IsResident != 0 && BufferPointer.AreNotEqual(run.Stream.Resident, null))
			{
				ReleaseBuffer(run.Stream.Resident);
			}
			run.Stream = null;
		}
	}
}
