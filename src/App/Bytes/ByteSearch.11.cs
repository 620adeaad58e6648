using System;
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
					clusterOffset += runs.Items[runs.Start + (int)(index - 1u)].ClusterOffset;
				}
				data = BytePointer.Add(ref data, (int)offsetSize);
				if (ItemSpan.IsNotEqualBoxed(runs, null))
				{
					runs.Items[runs.Start + (int)index].ClusterOffset = clusterOffset;
					runs.Items[runs.Start + (int)index].ClusterCount = clusterCount;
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
				total += runs.Items[runs.Start + (int)index].ClusterCount;
			}
			return total;
		}

		public static int ReadRunsFromDisk(Tag tag, uint startSector, uint sectorsPerCluster, ItemSpan runs, uint runCount, BufferPointer buffer)
		{
			for (uint index = 0u; index < runCount; index += 1u)
			{
				uint length = sectorsPerCluster * 512u * runs.Items[runs.Start + (int)index].ClusterCount;
				long offset = (startSector + sectorsPerCluster * runs.Items[runs.Start + (int)index].ClusterOffset) * 512L;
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
			while (index >= runCount || (long)(sectorsPerCluster * 512ul * runs.Items[runs.Start + (int)index].ClusterCount) <= offset)
			{
				if (index >= runCount)
				{
					return -207;
				}
				offset -= sectorsPerCluster * 512L * runs.Items[runs.Start + (int)index].ClusterCount;
				index += 1u;
			}
			while (length > 0u)
			{
				if (index >= runCount)
				{
					return -207;
				}
				long skipBytes = offset;
				long available = sectorsPerCluster * 512L * runs.Items[runs.Start + (int)index].ClusterCount - offset;
				uint chunk;
				if (available > (long)(ulong)length)
				{
					chunk = length;
				}
				else
				{
					chunk = (uint)available;
				}
				int error = ReadFromDriver(tag, (startSector + sectorsPerCluster * runs.Items[runs.Start + (int)index].ClusterOffset) * 512L + skipBytes, chunk, buffer);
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
								SetFromString(ref signature, "FILE", 0u);
								BufferPointer recordSignature = recordHeader.GetRecord().Signature;
								BytePointer recordPointer = BufferPointer.ToBytePointer(ref recordSignature);
								if (BytePointer.Compare(ref recordPointer, ref signature.Bytes, 4) != 0)
								{
									result = -213;
								}
								else if ((uint)(recordHeader.GetRecord().UpdateSequenceOffset + recordHeader.GetRecord().UpdateSequenceCount * 2) > 510u || recordHeader.GetRecord().UpdateSequenceCount - 1 != (int)(recordSize / 512u))
								{
									result = -213;
								}
								else if (VerifyUpdateSequence(cluster, recordHeader.GetRecord().UpdateSequenceOffset, recordHeader.GetRecord().UpdateSequenceCount) == 0)
								{
									result = -213;
								}
								else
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
			NativeString signature = new NativeString("FILE", 2u);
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
					BufferPointer recordSignature = header.GetRecord().Signature;
					BytePointer signaturePointer = BufferPointer.ToBytePointer(ref recordSignature);
					if (BytePointer.Compare(ref signaturePointer, ref signature.Bytes, (int)signature.ByteLength) != 0)
					{
						result = -213;
					}
					else if ((uint)(header.GetRecord().UpdateSequenceOffset + header.GetRecord().UpdateSequenceCount * 2) > 510u)
					{
						result = -213;
					}
					else if (header.GetRecord().UpdateSequenceCount - 1 != (int)(recordSize / 512u))
					{
						result = -213;
					}
					else if (VerifyUpdateSequence(record, header.GetRecord().UpdateSequenceOffset, header.GetRecord().UpdateSequenceCount) == 0)
					{
						result = -213;
					}
					else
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
							uint clustersPerBlock = 0u;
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
												result = ReadIndexRoot(attribute, header, recordSize, ref indexFlags, ref indexRoot, ref clustersPerBlock);
												if (result != 0)
												{
													break;
												}
											}
											else if (attribute.GetSlot().SequenceNumber == 160u)
											{
												result = ReadIndexAllocation(tag, startSector, attribute, header, sectorsPerCluster, recordSize, clustersPerBlock, ref indexData, ref blockCount);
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
										result = ReadAttributeFromRecord(tag, startSector, sectorsPerCluster, recordSize, runs, runCount, reference, listEntry.GetRecords().AttributeType, ref indexFlags, ref indexRoot, ref clustersPerBlock, clustersPerBlock, ref indexData, ref blockCount, ref bitmap, ref bitmapLength);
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
											result = ReadIndexRoot(attribute, header, recordSize, ref indexFlags, ref indexRoot, ref clustersPerBlock);
											if (result != 0)
											{
												break;
											}
										}
										else if (attribute.GetSlot().SequenceNumber == 160u)
										{
											result = ReadIndexAllocation(tag, startSector, attribute, header, sectorsPerCluster, recordSize, clustersPerBlock, ref indexData, ref blockCount);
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
									blockSectors = sectorsPerCluster * clustersPerBlock;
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
									ParseRunList(EntryList2.FromBuffer(indexRoot), runData, blockSectors, segment, ref position);
									result = 0;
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

		public static int ReadAttributeFromRecord(Tag tag, uint startSector, uint sectorsPerCluster, uint recordSize, ItemSpan runs, uint runCount, ulong recordNumber, uint attributeType, ref uint indexFlags, ref BytePointer indexRoot, ref uint clustersPerBlock, uint blockClusters, ref BufferPointer indexData, ref uint blockCount, ref BufferPointer bitmap, ref uint bitmapLength)
		{
			BufferPointer record = BufferPointer.FromValue(null);
			EntryList header = default(EntryList);
			NativeString signature = new NativeString("FILE", 2u);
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
					BufferPointer recordSignature = header.GetRecord().Signature;
					BytePointer signaturePointer = BufferPointer.ToBytePointer(ref recordSignature);
					if (BytePointer.Compare(ref signaturePointer, ref signature.Bytes, (int)signature.ByteLength) != 0)
					{
						result = -213;
					}
					else if ((uint)(header.GetRecord().UpdateSequenceOffset + header.GetRecord().UpdateSequenceCount * 2) > 510u)
					{
						result = -213;
					}
					else if (header.GetRecord().UpdateSequenceCount - 1 != (int)(recordSize / 512u))
					{
						result = -213;
					}
					else if (VerifyUpdateSequence(record, header.GetRecord().UpdateSequenceOffset, header.GetRecord().UpdateSequenceCount) == 0)
					{
						result = -213;
					}
					else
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
									result = ReadIndexRoot(attribute, header, recordSize, ref indexFlags, ref indexRoot, ref clustersPerBlock);
								}
								else if (attribute.GetSlot().SequenceNumber == 160u)
								{
									result = ReadIndexAllocation(tag, startSector, attribute, header, sectorsPerCluster, recordSize, blockClusters, ref indexData, ref blockCount);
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

		public static int ReadIndexRoot(SlotList attribute, EntryList header, uint recordSize, ref uint indexFlags, ref BytePointer indexRoot, ref uint clustersPerBlock)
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
				clustersPerBlock = rootHeader.GetBlock().Flags;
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
	}
}
