/*
 * Reads disk data from sparse extents and from whole single-section images, parses text disk
 * descriptors, and rewrites records field by field through the Swap helpers. ReadBytes maps a disk
 * byte range onto consecutive extents and sends each piece to ReadExtent or ReadStreamSegment.
 * ReadExtent cuts its piece at grain table spans for ReadCluster, which loads the needed table and
 * cuts again at grain boundaries for ReadSegment; ReadSegment returns raw, inflated, zero or
 * parent bytes. LoadFileTable must run on a FileHandle before any read: it validates the header,
 * loads and cross-checks the tables, and sets the fields the read path uses, with LoadedTable and
 * CachedGrain naming what GrainTable and GrainBuffer hold. OpenImage locates and parses a
 * descriptor, and DetectGeometry loads an image matching one of four fixed geometries into memory
 * for ReadFromContext.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Buffers;
using Compression;

namespace App.Bytes
{
	internal partial class ByteSearch
	{
		/// <summary>
		/// Reads count bytes at a whole-disk byte offset into target by walking consecutive
		/// extents, starting at the one FindPageIndex picks for the first sector. Reserved selects
		/// the extent list: 0 uses Items (FileHandle extents read by ReadExtent), any other value
		/// uses Sectors (StreamState segments read by ReadStreamSegment). Returns 0, -207 for a
		/// range past the disk end, or the first nonzero status of an extent read.
		/// </summary>
		public static int ReadBytes(Writer writer, long offset, uint count, BufferPointer target)
		{
			uint index = 0u;
			int result;
			// The request must end within the disk, TotalSectors times SectorSize bytes;
			// otherwise it fails with -207 before any extent is touched.
			bool flag = offset + (long)(ulong)count > (long)((ulong)writer.Geometry.TotalSectors * (ulong)writer.Geometry.SectorSize);
			if (flag)
			{
				result = -207;
			}
			else
			{
				// FindPageIndex takes a sector number, so offset is divided by 512 first; the
				// chosen extent's start sector then turns offset into a byte offset inside that
				// extent.
				index = ByteSearch.FindPageIndex(writer, (uint)(offset / 512L));
				long start = (writer.Reserved == 0u) ? writer.Items[(int)index].StartSector : writer.Sectors[(int)index].Capacity;
				// Example: if the extent starts at sector 4096 and offset is 2,097,352, offset
				// becomes 2,097,352 - 4096 * 512 = 2,097,352 - 2,097,152 = 200.
				offset -= start * 512L;
				while (count > 0u)
				{
					long position = offset;
					// length is the extent's size in sectors, taken from SectorCount for Items and
					// from Flags for Sectors.
					ulong length = (writer.Reserved == 0u) ? writer.Items[(int)index].SectorCount : writer.Sectors[(int)index].Flags;
					long remaining = (long)length * 512L - offset;
					// Each pass reads the smaller of what is left in this extent and what is left
					// of the request. Example: a 2048-sector extent with offset 1,048,000 has
					// 1,048,576 - 1,048,000 = 576 bytes left, so a 1000-byte request reads 576
					// bytes here and 424 from the next extent at offset 0.
					bool flag2 = remaining > (long)(ulong)count;
					uint chunk;
					if (flag2)
					{
						chunk = count;
					}
					else
					{
						chunk = (uint)remaining;
					}
					bool flag3 = writer.Reserved == 0u;
					int status;
					if (flag3)
					{
						// Duplicate hands back the extent or stream itself, so the state the
						// read changes, such as the loaded table or cached grain, stays with it.
						status = ByteSearch.ReadExtent(FileHandle.Duplicate(writer.Items[(int)index]), position, chunk, target);
					}
					else
					{
						status = ByteSearch.ReadStreamSegment(StreamState.Duplicate(writer.Sectors[(int)index]), position, chunk, target);
					}
					// A failed extent read ends the whole request at once; bytes from earlier
					// extents stay in target.
					bool flag4 = status != 0;
					if (flag4)
					{
						result = status;
						return result;
					}
					count -= chunk;
					target = BufferPointer.Add(ref target, (int)chunk);
					// Every extent after the first is read from its first byte, so offset is reset
					// and index moves to the following entry.
					offset = 0L;
					index += 1u;
				}
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Returns 1 when the first-sector header passes every check and 0 otherwise, testing in
		/// order Magic, Version 1 or 3, the descriptor offset and size pair, 512 table entries, the
		/// GrainSectors range, LineEndMarker, and Layout 10 or 266. It only reads fields through
		/// GetHeader, so LoadFileTable and OpenImage both use it as a format test.
		/// </summary>
		public static byte IsValidBootSector(BootSector2 sector)
		{
			byte valid;
			bool flag = sector.GetHeader().Magic != 1447904331u;
			if (flag)
			{
				valid = 0;
			}
			else
			{
				bool flag2 = sector.GetHeader().Version != 1u && sector.GetHeader().Version != 3u;
				if (flag2)
				{
					valid = 0;
				}
				else
				{
					// The descriptor area is either at sector 1 with 1 to 64 sectors, or absent
					// with offset 0 and size 0; any other offset fails. The 64-sector cap keeps an
					// embedded descriptor within 32768 bytes, the same limit OpenImage applies.
					bool flag3 = sector.GetHeader().DescriptorOffset == 1u;
					if (flag3)
					{
						bool flag4 = sector.GetHeader().DescriptorSize <= 0u || sector.GetHeader().DescriptorSize > 64u;
						if (flag4)
						{
							valid = 0;
							return valid;
						}
					}
					else
					{
						bool flag5 = sector.GetHeader().DescriptorOffset == 0u;
						if (flag5)
						{
							bool flag6 = sector.GetHeader().DescriptorSize != 0u;
							if (flag6)
							{
								valid = 0;
								return valid;
							}
						}
						else
						{
							valid = 0;
							return valid;
						}
					}
					// TableEntries must be exactly 512, and GrainSectors must be nonzero and small
					// enough that GrainSectors * TableEntries * 512, the byte span of one grain
					// table in ReadExtent, fits in a uint: 4294967295 / 262144 = 16383, so at most
					// 16383 sectors per grain.
					bool flag7 = sector.GetHeader().TableEntries != 512u;
					if (flag7)
					{
						valid = 0;
					}
					else if (sector.GetHeader().GrainSectors == 0u || sector.GetHeader().GrainSectors > uint.MaxValue / (sector.GetHeader().TableEntries * 512u))
					{
						valid = 0;
					}
					else
					{
						bool flag8 = sector.GetHeader().LineEndMarker != 220203520u;
						if (flag8)
						{
							valid = 0;
						}
						else
						{
							bool flag9 = sector.GetHeader().Layout != 10u && sector.GetHeader().Layout != 266u;
							if (flag9)
							{
								valid = 0;
							}
							else
							{
								valid = 1;
							}
						}
					}
				}
			}
			return valid;
		}

		/// <summary>
		/// Puts a FileHandle into its empty state without freeing anything: stream, parent and
		/// inflater become null, header bytes and counts zero, table and buffer pointers null.
		/// ReleaseState frees what the handle owns and then calls this.
		/// </summary>
		public static void ResetState(FileHandle handle)
		{
			handle.Stream = null;
			BufferPointer.Fill(HeaderBuffer.ToBuffer(HeaderBuffer.Wrap(handle.Header)), 0, (int)HeaderBuffer.Size());
			handle.SectorCount = 0u;
			handle.DirectoryEntries = 0u;
			UIntPointer directory = UIntPointer.FromValue(null);
			handle.Directory = directory;
			UIntPointer backupDirectory = UIntPointer.FromValue(null);
			handle.BackupDirectory = backupDirectory;
			handle.LoadedTable = 0u;
			UIntPointer grainTable = UIntPointer.FromValue(null);
			handle.GrainTable = grainTable;
			handle.ImageSectors = 0u;
			handle.Parent = null;
			handle.StartSector = 0u;
			handle.Compressed = 0;
			handle.Inflater = null;
			handle.GrainBytes = 0u;
			BufferPointer compressedBuffer = BufferPointer.FromValue(null);
			handle.CompressedBuffer = compressedBuffer;
			BufferPointer grainBuffer = BufferPointer.FromValue(null);
			handle.GrainBuffer = grainBuffer;
			// uint.MaxValue marks that GrainBuffer holds no inflated grain; no grain index below
			// the 512 table entries can equal it.
			handle.CachedGrain = uint.MaxValue;
		}

		/// <summary>
		/// Closes the stream and releases each table and buffer that is set, then resets the
		/// handle, so it can be run on a partly loaded handle, as FailLoad does.
		/// </summary>
		public static void ReleaseState(FileHandle handle)
		{
			bool flag = handle.Stream != null;
			if (flag)
			{
				ByteSearch.CloseStream(handle.Stream);
			}
			bool flag2 = UIntPointer.AreNotEqual(handle.Directory, null);
			if (flag2)
			{
				ByteSearch.ReleaseObject(handle.Directory);
			}
			bool flag3 = UIntPointer.AreNotEqual(handle.BackupDirectory, null);
			if (flag3)
			{
				ByteSearch.ReleaseObject(handle.BackupDirectory);
			}
			bool flag4 = UIntPointer.AreNotEqual(handle.GrainTable, null);
			if (flag4)
			{
				ByteSearch.ReleaseObject(handle.GrainTable);
			}
			bool flag5 = BufferPointer.AreNotEqual(handle.CompressedBuffer, null);
			if (flag5)
			{
				ByteSearch.ReleaseBuffer(handle.CompressedBuffer);
			}
			bool flag6 = BufferPointer.AreNotEqual(handle.GrainBuffer, null);
			if (flag6)
			{
				ByteSearch.ReleaseBuffer(handle.GrainBuffer);
			}
			ByteSearch.ResetState(handle);
		}

		/// <summary>
		/// Opens path and prepares handle for ReadExtent: read and validate the header, check the
		/// descriptor offset for extentKind, read the directory and optional backup directory
		/// (offsets in sectors), read every grain table to cross-check it and find the highest
		/// grain sector, check the file length, then store parent, start sector and
		/// compressed-grain buffers. Returns 0, or -201 open, -202 read, -204 length, -205
		/// allocation, -206 format; every failure path ends in FailLoad, which frees what was
		/// built.
		/// </summary>
		public static int LoadFileTable(FileHandle handle, BytePointer path, byte mode, uint extentKind, Tag parent, CompressionStream inflater, uint startSector, uint sectorCount)
		{
			// backupTable is a scratch copy of one backup grain table that is not stored in
			// handle, so each exit hands it to FailLoad or releases it after the check loop.
			UIntPointer backupTable = UIntPointer.FromValue(null);
			int result;
			bool flag = ByteSearch.TryOpenFile(path, mode, ref handle.Stream) == 0;
			if (flag)
			{
				result = -201;
			}
			else
			{
				BufferPointer headerBuffer = HeaderBuffer.ToBuffer(HeaderBuffer.Wrap(handle.Header));
				bool flag2 = ByteSearch.TryReadBlock(handle.Stream, 0L, HeaderBuffer.Size(), headerBuffer) == 0;
				if (flag2)
				{
					result = -202;
				}
				else
				{
					// The header is validated before any of its fields is used to size allocations
					// or reads below.
					bool flag3 = ByteSearch.IsValidBootSector(BootSector2.From(HeaderBuffer.Wrap(handle.Header))) == 0;
					if (flag3)
					{
						result = -206;
					}
					else
					{
						// Extent kind 0 must carry an embedded descriptor (offset 1). Other kinds
						// take their descriptor from its own file: their extents usually have
						// none (offset 0), but one that only reserves the area (qemu-img writes
						// offset 1 into every sparse extent) is read the same way.
						bool flag4 = extentKind == 0u;
						if (flag4)
						{
							bool flag5 = handle.Header.DescriptorOffset != 1u;
							if (flag5)
							{
								return ByteSearch.FailLoad(handle, backupTable, -206);
							}
						}
						else
						{
							bool flag6 = handle.Header.DescriptorOffset != 0u && handle.Header.DescriptorOffset != 1u;
							if (flag6)
							{
								return ByteSearch.FailLoad(handle, backupTable, -206);
							}
						}
						// sectorCount comes from the caller rather than the header and sets how
						// many directory entries are read.
						handle.SectorCount = sectorCount;
						// Bit 16 of the header Flags (65536) marks grains as compressed;
						// ReadSegment then inflates them through inflater instead of reading raw
						// bytes.
						bool flag7 = (handle.Header.Flags & 65536u) == 0u;
						if (flag7)
						{
							handle.Compressed = 0;
						}
						else
						{
							handle.Compressed = 1;
						}
						handle.Inflater = inflater;
						bool flag8 = handle.Header.DirectoryOffset == 0uL;
						if (flag8)
						{
							result = -206;
						}
						else
						{
							// Each directory entry covers one grain table, GrainSectors *
							// TableEntries sectors, and the count rounds up. Example: 128-sector
							// grains and 512 entries give 65536 sectors per table, so 200000
							// sectors need (200000 + 65535) / 65536 = 4 entries.
							uint tableSectors = handle.Header.GrainSectors * handle.Header.TableEntries;
							handle.DirectoryEntries = (handle.SectorCount + (tableSectors - 1u)) / tableSectors;
							BufferPointer directoryBuffer = ByteSearch.CreateBuffer(handle.DirectoryEntries * 4u);
							UIntPointer directory = UIntPointer.FromBufferPointer(ref directoryBuffer);
							handle.Directory = directory;
							bool flag9 = UIntPointer.AreEqual(handle.Directory, null);
							if (flag9)
							{
								result = -205;
							}
							else
							{
								BufferPointer directoryTarget = UIntPointer.ToBufferPointer(ref handle.Directory);
								// Each directory entry is a 4-byte sector number, so
								// DirectoryEntries * 4 bytes are read starting at sector
								// DirectoryOffset.
								bool flag10 = ByteSearch.TryReadBlock(handle.Stream, (long)handle.Header.DirectoryOffset * 512L, handle.DirectoryEntries * 4u, directoryTarget) == 0;
								if (flag10)
								{
									result = -202;
								}
								else
								{
									// A backup directory, when present, is read in full so every
									// table can be compared with its copy below.
									bool flag11 = handle.Header.BackupDirectoryOffset != 0uL;
									if (flag11)
									{
										BufferPointer backupBuffer = ByteSearch.CreateBuffer(handle.DirectoryEntries * 4u);
										UIntPointer backupDirectory = UIntPointer.FromBufferPointer(ref backupBuffer);
										handle.BackupDirectory = backupDirectory;
										bool flag12 = UIntPointer.AreEqual(handle.BackupDirectory, null);
										if (flag12)
										{
											return ByteSearch.FailLoad(handle, backupTable, -205);
										}
										BufferPointer backupTarget = UIntPointer.ToBufferPointer(ref handle.BackupDirectory);
										bool flag13 = ByteSearch.TryReadBlock(handle.Stream, (long)handle.Header.BackupDirectoryOffset * 512L, handle.DirectoryEntries * 4u, backupTarget) == 0;
										if (flag13)
										{
											return ByteSearch.FailLoad(handle, backupTable, -202);
										}
									}
									BufferPointer grainTableBuffer = ByteSearch.CreateBuffer(handle.Header.TableEntries * 4u);
									UIntPointer grainTable = UIntPointer.FromBufferPointer(ref grainTableBuffer);
									handle.GrainTable = grainTable;
									bool flag14 = UIntPointer.AreEqual(handle.GrainTable, null);
									if (flag14)
									{
										result = -205;
									}
									else
									{
										bool flag15 = handle.Header.BackupDirectoryOffset != 0uL;
										if (flag15)
										{
											BufferPointer backupTableBuffer = ByteSearch.CreateBuffer(handle.Header.TableEntries * 4u);
											backupTable = UIntPointer.FromBufferPointer(ref backupTableBuffer);
											bool flag16 = UIntPointer.AreEqual(backupTable, null);
											if (flag16)
											{
												return ByteSearch.FailLoad(handle, backupTable, -205);
											}
										}
										// The tables are walked from last to first, so the final
										// read leaves table 0 in GrainTable; that is what
										// LoadedTable = 0 records afterward and what ReadCluster
										// relies on without rereading.
										uint highestGrain = 0u;
										int tableIndex = (int)handle.DirectoryEntries - 1;
										while (tableIndex >= 0)
										{
											// A zero directory entry fails the load, so a loaded
											// handle has every table allocated; with a backup,
											// both copies must be nonzero.
											bool flag17 = handle.Header.BackupDirectoryOffset == 0uL;
											if (flag17)
											{
												bool flag18 = handle.Directory[tableIndex] == 0u;
												if (flag18)
												{
													return ByteSearch.FailLoad(handle, backupTable, -202);
												}
											}
											else
											{
												bool flag19 = handle.Directory[tableIndex] == 0u || handle.BackupDirectory[tableIndex] == 0u;
												if (flag19)
												{
													return ByteSearch.FailLoad(handle, backupTable, -202);
												}
											}
											BufferPointer grainTableTarget = UIntPointer.ToBufferPointer(ref handle.GrainTable);
											bool flag20 = ByteSearch.TryReadBlock(handle.Stream, handle.Directory[tableIndex] * 512L, handle.Header.TableEntries * 4u, grainTableTarget) == 0;
											if (flag20)
											{
												return ByteSearch.FailLoad(handle, backupTable, -202);
											}
											bool flag21 = handle.Header.BackupDirectoryOffset != 0uL;
											if (flag21)
											{
												BufferPointer backupTableTarget = UIntPointer.ToBufferPointer(ref backupTable);
												bool flag22 = ByteSearch.TryReadBlock(handle.Stream, handle.BackupDirectory[tableIndex] * 512L, handle.Header.TableEntries * 4u, backupTableTarget) == 0;
												if (flag22)
												{
													return ByteSearch.FailLoad(handle, backupTable, -202);
												}
											}
											// With a backup, every entry must equal its backup
											// entry; meanwhile highestGrain keeps the largest
											// grain sector seen in any table.
											for (uint entry = 0u; entry < handle.Header.TableEntries; entry += 1u)
											{
												bool flag23 = handle.Header.BackupDirectoryOffset != 0uL && handle.GrainTable[(int)entry] != backupTable[(int)entry];
												if (flag23)
												{
													return ByteSearch.FailLoad(handle, backupTable, -206);
												}
												bool flag24 = highestGrain < handle.GrainTable[(int)entry];
												if (flag24)
												{
													highestGrain = handle.GrainTable[(int)entry];
												}
											}
											tableIndex--;
										}
										// The scratch backup table is released once all tables
										// have been compared.
										bool flag25 = UIntPointer.AreNotEqual(backupTable, null);
										if (flag25)
										{
											ByteSearch.ReleaseObject(backupTable);
										}
										backupTable = UIntPointer.FromValue(null);
										handle.LoadedTable = 0u;
										long fileLength = 0L;
										bool flag26 = ByteSearch.TryGetLength(handle.Stream, ref fileLength) == 0;
										if (flag26)
										{
											result = -204;
										}
										else
										{
											// Compressed extents skip the file length check and
											// leave ImageSectors at 0.
											bool flag27 = handle.Compressed != 0;
											if (flag27)
											{
												handle.ImageSectors = 0u;
											}
											else
											{
												// When no grain is allocated, the file must be
												// exactly Overhead sectors long.
												bool flag28 = highestGrain == 0u;
												if (flag28)
												{
													handle.ImageSectors = handle.Header.Overhead;
													bool flag29 = (long)(unchecked(handle.Header.Overhead * 512uL)) != fileLength;
													if (flag29)
													{
														return ByteSearch.FailLoad(handle, backupTable, -206);
													}
													handle.ImageSectors = handle.Header.Overhead;
												}
												else
												{
													// With grains allocated, the file must end exactly
													// after the last grain. Example: a highest grain at
													// sector 1000 with 128-sector grains gives 1128
													// sectors, so the file must be 1128 * 512 = 577,536
													// bytes.
													handle.ImageSectors = highestGrain + handle.Header.GrainSectors;
													bool flag30 = (long)(unchecked(handle.ImageSectors * 512uL)) != fileLength;
													if (flag30)
													{
														return ByteSearch.FailLoad(handle, backupTable, -206);
													}
												}
											}
											// Parent supplies unallocated data in ReadCluster and
											// ReadSegment, and startSector shifts extent sectors
											// to parent byte positions there.
											handle.Parent = parent;
											handle.StartSector = startSector;
											bool flag31 = handle.Compressed != 0;
											if (flag31)
											{
												// The compressed input buffer is twice the grain
												// size, the same cap ReadSegment puts on a
												// compressed block's DataSize, and GrainBuffer holds
												// one inflated grain. Example: 128-sector grains
												// give 65536 and 131072 bytes.
												handle.GrainBytes = handle.Header.GrainSectors * 512u;
												BufferPointer compressedBuffer = ByteSearch.CreateBuffer(handle.GrainBytes * 2u);
												handle.CompressedBuffer = compressedBuffer;
												bool flag32 = BufferPointer.AreEqual(handle.CompressedBuffer, null);
												if (flag32)
												{
													return ByteSearch.FailLoad(handle, backupTable, -205);
												}
												BufferPointer grainBuffer = ByteSearch.CreateBuffer(handle.GrainBytes);
												handle.GrainBuffer = grainBuffer;
												bool flag33 = BufferPointer.AreEqual(handle.GrainBuffer, null);
												if (flag33)
												{
													return ByteSearch.FailLoad(handle, backupTable, -205);
												}
											}
											int success = 0;
											return success;
										}
									}
								}
							}
						}
					}
				}
			}
			return ByteSearch.FailLoad(handle, backupTable, result);
		}

		/// <summary>
		/// Releases the scratch backup table if set and all handle state through ReleaseState,
		/// which also closes the stream, then returns the given code so callers can return its
		/// result directly.
		/// </summary>
		private static int FailLoad(FileHandle handle, UIntPointer backupTable, int result)
		{
			bool flag = UIntPointer.AreNotEqual(backupTable, null);
			if (flag)
			{
				ByteSearch.ReleaseObject(backupTable);
			}
			ByteSearch.ReleaseState(handle);
			return result;
		}

		/// <summary>
		/// Reads count bytes at an extent-relative byte offset into target by cutting the range at
		/// grain table spans, tableBytes apart, and passing each piece to ReadCluster with its
		/// table index and its offset and length inside that span. Example: 128-sector grains and
		/// 512 entries give tableSectors 65536 and tableBytes 33,554,432. Returns 0 or the first
		/// nonzero status, with earlier pieces already in target.
		/// </summary>
		public static int ReadExtent(FileHandle handle, long offset, uint count, BufferPointer target)
		{
			ClusterRange range = default(ClusterRange);
			uint tableSectors = handle.Header.GrainSectors * handle.Header.TableEntries;
			uint tableBytes = tableSectors * 512u;
			ByteSearch.InitChunkCursor(ref range, tableBytes, (ulong)offset, count);
			int status;
			int result;
			while (ByteSearch.HasChunkRemaining(ref range) != 0)
			{
				// The first sector covered by table range.ChunkIndex is tableSectors * range.ChunkIndex.
				// ReadCluster uses it for the parent offset and for the compressed sector check.
				status = ByteSearch.ReadCluster(handle, tableSectors * range.ChunkIndex, range.ChunkIndex, range.ChunkOffset, range.ChunkLength, target);
				bool flag = status != 0;
				if (flag)
				{
					result = status;
					return result;
				}
				target = BufferPointer.Add(ref target, (int)range.ChunkLength);
				ByteSearch.AdvanceChunkCursor(ref range);
			}
			result = 0;
			return result;
		}

		/// <summary>
		/// Reads count bytes at offset inside the span of grain table table, whose first extent
		/// sector is sector. Without a directory entry the bytes are zeros, or come from the parent
		/// at the same disk position; otherwise the table is loaded if needed and the range is cut
		/// at grain boundaries for ReadSegment.
		/// </summary>
		public static int ReadCluster(FileHandle handle, uint sector, uint table, uint offset, uint count, BufferPointer target)
		{
			BitCursor cursor = default(BitCursor);
			uint grainSectors = handle.Header.GrainSectors;
			uint grainBytes = grainSectors * 512u;
			int result;
			bool flag = handle.Directory[(int)table] == 0u;
			if (flag)
			{
				bool flag2 = handle.Parent == null;
				if (flag2)
				{
					BufferPointer.Fill(target, 0, (int)count);
					result = 0;
				}
				else
				{
					// StartSector turns the extent position into a parent disk byte position.
					// Example: StartSector 1000, sector 65536 and offset 100 give 66536 * 512 +
					// 100 = 34,066,532.
					long position = (handle.StartSector + sector) * 512L + offset;
					result = ByteSearch.ReadFromDriver(handle.Parent, position, count, target);
				}
			}
			else
			{
				// GrainTable holds one table, named by LoadedTable. Switching tables rereads it
				// and clears CachedGrain, because the cached grain index belonged to the old table
				// and would otherwise match a grain of the new one.
				bool flag3 = table != handle.LoadedTable;
				if (flag3)
				{
					BufferPointer tableTarget = UIntPointer.ToBufferPointer(ref handle.GrainTable);
					bool flag4 = ByteSearch.TryReadBlock(handle.Stream, handle.Directory[(int)table] * 512L, handle.Header.TableEntries * 4u, tableTarget) == 0;
					if (flag4)
					{
						result = -202;
						return result;
					}
					handle.LoadedTable = table;
					handle.CachedGrain = uint.MaxValue;
				}
				ByteSearch.InitBitCursor(ref cursor, grainBytes, offset, count);
				while (ByteSearch.HasBitsRemaining(ref cursor) != 0)
				{
					// The sector passed down is the grain's first extent sector, sector +
					// grainSectors * grain index. Example: table start 65536, 128-sector grains
					// and grain 3 give 65920; ReadSegment compares it with a compressed block's
					// Sector and uses it for parent reads.
					int status = ByteSearch.ReadSegment(handle, sector + grainSectors * cursor.SectorIndex, cursor.SectorIndex, cursor.SectorOffset, cursor.SectorLength, target);
					bool flag5 = status != 0;
					if (flag5)
					{
						result = status;
						return result;
					}
					target = BufferPointer.Add(ref target, (int)cursor.SectorLength);
					ByteSearch.AdvanceBitCursor(ref cursor);
				}
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Reads count bytes at offset inside grain grain of the loaded table, where sector is the
		/// grain's first extent sector. A zero table entry means no stored data: zeros, or the
		/// parent bytes at the same position. A raw grain is read from the file at its sector plus
		/// offset; a compressed grain is read and inflated once into GrainBuffer and copied from
		/// there.
		/// </summary>
		public static int ReadSegment(FileHandle handle, uint sector, uint grain, uint offset, uint count, BufferPointer target)
		{
			int result;
			bool flag = handle.GrainTable[(int)grain] == 0u;
			if (flag)
			{
				bool flag2 = handle.Parent == null;
				if (flag2)
				{
					BufferPointer.Fill(target, 0, (int)count);
					result = 0;
				}
				else
				{
					long position = (handle.StartSector + sector) * 512L + offset;
					result = ByteSearch.ReadFromDriver(handle.Parent, position, count, target);
				}
			}
			else
			{
				bool flag3 = handle.Compressed != 0;
				if (flag3)
				{
					// Only one inflated grain is kept, named by CachedGrain, so repeated reads
					// inside the same grain skip the read and inflate; ReadCluster clears it
					// whenever GrainTable changes.
					bool flag4 = handle.CachedGrain != grain;
					if (flag4)
					{
						// The compressed block starts with a DirectoryBlock header giving the
						// grain's sector and its compressed DataSize; the compressed data follows
						// right after that header.
						DirectoryBlock block = new DirectoryBlock();
						BufferPointer blockBuffer = DirectoryBlock.ToBuffer(DirectoryBlock.Wrap(block));
						bool flag5 = ByteSearch.TryReadBlock(handle.Stream, handle.GrainTable[(int)grain] * 512L, DirectoryBlock.Size(), blockBuffer) == 0;
						if (flag5)
						{
							result = -202;
							return result;
						}
						// A block whose recorded Sector is not this grain's sector, or whose
						// DataSize would overflow CompressedBuffer at 2 * GrainBytes, is a format
						// error (-206) rather than a read error.
						bool flag6 = block.Sector != sector;
						if (flag6)
						{
							result = -206;
							return result;
						}
						bool flag7 = block.DataSize > handle.GrainBytes * 2u;
						if (flag7)
						{
							result = -206;
							return result;
						}
						bool flag8 = ByteSearch.TryReadBlock(handle.Stream, handle.GrainTable[(int)grain] * 512L + DirectoryBlock.Size(), block.DataSize, handle.CompressedBuffer) == 0;
						if (flag8)
						{
							result = -202;
							return result;
						}
						int status = ByteSearch.ValidateBackup(handle, block.DataSize);
						bool flag9 = status != 0;
						if (flag9)
						{
							// A failed inflate may leave GrainBuffer partly written, so the cache
							// is cleared before returning.
							handle.CachedGrain = uint.MaxValue;
							result = status;
							return result;
						}
						handle.CachedGrain = grain;
					}
					// offset is relative to the grain start, and ReadCluster cuts its pieces at
					// grain boundaries, so the copy stays inside the one inflated grain.
					BufferPointer source = BufferPointer.Add(ref handle.GrainBuffer, (int)offset);
					BytePointer sourceBytes = BufferPointer.ToBytePointer(ref source);
					BufferPointer.CopyFromBytes(ref sourceBytes, ref target, (int)count);
				}
				else
				{
					bool flag10 = ByteSearch.TryReadBlock(handle.Stream, handle.GrainTable[(int)grain] * 512L + offset, count, target) == 0;
					if (flag10)
					{
						result = -202;
						return result;
					}
				}
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Inflates size bytes from CompressedBuffer into GrainBuffer with handle.Inflater,
		/// pointing its input and output at the arrays behind the two buffers at their offsets. A
		/// failed InitializeInflate gives -202; the inflater is started and ended on each call, so
		/// no inflate state carries over between grains.
		/// </summary>
		public static int ValidateBackup(FileHandle handle, uint size)
		{
			ByteArrayMemory input = handle.CompressedBuffer.Storage as ByteArrayMemory;
			byte[] inputBytes = input.ToArray() as byte[];
			handle.Inflater.NextIn = inputBytes;
			handle.Inflater.NextInIndex = handle.CompressedBuffer.Offset;
			handle.Inflater.AvailIn = (int)size;
			ByteArrayMemory output = handle.GrainBuffer.Storage as ByteArrayMemory;
			byte[] outputBytes = output.ToArray() as byte[];
			handle.Inflater.NextOut = outputBytes;
			handle.Inflater.NextOutIndex = handle.GrainBuffer.Offset;
			handle.Inflater.AvailOut = (int)handle.GrainBytes;
			int status = handle.Inflater.InitializeInflate();
			bool flag = status != 0;
			int result;
			if (flag)
			{
				result = -202;
			}
			else
			{
				status = handle.Inflater.Inflate(4);
				// produced is how much of the GrainBytes output space was filled; a grain that
				// inflates to fewer bytes fails with -202 even when the status is accepted.
				uint produced = handle.GrainBytes - (uint)handle.Inflater.AvailOut;
				bool flag2 = (status != 1 && status != -5) || produced != handle.GrainBytes;
				if (flag2)
				{
					handle.Inflater.EndInflate();
					result = -202;
				}
				else
				{
					handle.Inflater.EndInflate();
					result = 0;
				}
			}
			return result;
		}

		/// <summary>
		/// Finds and parses a disk descriptor in stream. If the file is at least 512 bytes and its
		/// first sector passes IsValidBootSector, the descriptor is the embedded area from byte
		/// 512; otherwise the whole file, at most 32768 bytes, is the text. On success header's
		/// text fields point into the buffer now held by descriptor (Data, Capacity, Length), so it
		/// must stay alive while header is used. Returns 0, -202, -204, -205 or -206, releasing the
		/// buffer on each failure after its allocation.
		/// </summary>
		public static int OpenImage(FileStream stream, ref FileHeader2 header, ref StringBuffer descriptor)
		{
			long length = 0L;
			BufferPointer sectorBuffer = new BufferPointer(512u);
			BufferPointer data = default(BufferPointer);
			NativeString text = default(NativeString);
			BootSectorReader reader = default(BootSectorReader);
			int result;
			bool flag = ByteSearch.TryGetLength(stream, ref length) == 0;
			if (flag)
			{
				result = -204;
			}
			else
			{
				uint readSize;
				bool flag2 = length < 512L;
				if (flag2)
				{
					readSize = (uint)length;
				}
				else
				{
					readSize = 512u;
				}
				// The sector buffer is zeroed so a file shorter than 512 bytes leaves zeros after
				// its data; such a file is not treated as a sparse extent.
				BufferPointer.Fill(sectorBuffer, 0, 512);
				bool flag3 = ByteSearch.TryReadBlock(stream, 0L, readSize, sectorBuffer) == 0;
				if (flag3)
				{
					result = -202;
				}
				else
				{
					reader = BootSectorReader.FromBuffer(sectorBuffer);
					byte sparse;
					if (length < 512L)
					{
						sparse = 0;
					}
					else if (ByteSearch.IsValidBootSector(BootSector2.From(reader)) != 0)
					{
						sparse = 1;
					}
					else
					{
						sparse = 0;
					}
					uint start;
					uint size;
					if (sparse != 0)
					{
						// Starting at byte 512 matches what IsValidBootSector allows: offset 1
						// with 1 to 64 sectors, or offset 0 with size 0, which is rejected here.
						// Example: DescriptorSize 20 reads 10240 bytes from byte 512.
						bool flag4 = reader.GetHeader().DescriptorSize == 0u;
						if (flag4)
						{
							result = -206;
							return result;
						}
						start = 512u;
						size = reader.GetHeader().DescriptorSize * 512u;
					}
					else
					{
						// A file that is not a sparse extent is read whole as text, so one over
						// 32768 bytes is rejected before any allocation.
						bool flag5 = length > 32768L;
						if (flag5)
						{
							result = -206;
							return result;
						}
						start = 0u;
						size = (uint)length;
					}
					bool flag6 = size > 32768u;
					if (flag6)
					{
						result = -206;
					}
					else
					{
						data = ByteSearch.CreateBuffer(size);
						bool flag7 = BufferPointer.AreEqual(data, null);
						if (flag7)
						{
							result = -205;
						}
						else if (ByteSearch.TryReadBlock(stream, start, size, data) == 0)
						{
							ByteSearch.ReleaseBuffer(data);
							result = -202;
						}
						else
						{
							// The text ends at the first occurrence of the byte sequence
							// ResolveBytePointer returns; when the search reports uint.MaxValue as
							// the length, the whole buffer is taken as text.
							BytePointer terminator = ByteSearch.ResolveBytePointer(NativeString.EncodingKind);
							bool flag8 = ByteSearch.FindByteSequence(BufferPointer.ToBytePointer(ref data), size, terminator, ref text.ByteLength) == 0;
							if (flag8)
							{
								ByteSearch.ReleaseBuffer(data);
								result = -206;
							}
							else
							{
								BytePointer bytes = BufferPointer.ToBytePointer(ref data);
								text.Bytes = bytes;
								bool flag9 = text.ByteLength == uint.MaxValue;
								if (flag9)
								{
									text.ByteLength = size;
								}
								ByteSearch.InitializeState(ref header);
								bool flag10 = ByteSearch.ParseDescriptor(ref header, ref text) == 0;
								if (flag10)
								{
									// Text that is no usable descriptor means the file is not a
									// VMDK, so the format search goes on (-206, not -202).
									ByteSearch.ReleaseBuffer(data);
									result = -206;
								}
								else
								{
									// An embedded descriptor must declare createType
									// monolithicSparse or streamOptimized with one extent, which
									// is when ParseDescriptor sets Width to 0; any other
									// descriptor inside a sparse extent is rejected.
									bool flag11 = sparse != 0 && header.Width != 0u;
									if (flag11)
									{
										ByteSearch.ReleaseBuffer(data);
										result = -206;
									}
									else
									{
										descriptor.Data = data;
										descriptor.Capacity = size;
										descriptor.Length = text.ByteLength;
										result = 0;
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Parses a VMDK text descriptor into header, which InitializeState has reset. Lines are
		/// "key = value" settings or extent lines 'ACCESS SECTORS TYPE "FILE" [OFFSET]'; comment and
		/// blank lines are skipped. Text fields and extent paths point into text. Returns 1 for a
		/// usable descriptor and 0 otherwise: no extents, more than 1000, flat and sparse extents
		/// mixed, an extent type that cannot be read (ZERO, VMFSSPARSE, VMFSRDM, ...), a bad
		/// number, or a parent CID without a parent file name.
		/// </summary>
		public static byte ParseDescriptor(ref FileHeader2 header, ref NativeString text)
		{
			uint flatExtents = 0u;
			uint sparseExtents = 0u;
			uint position = 0u;
			// Lines end at byte 10 and a trailing carriage return is trimmed later; position moves
			// past the newline, so the last line needs none.
			while (position < text.ByteLength)
			{
				uint end = position;
				while (end < text.ByteLength && text.Bytes[(int)end] != 10)
				{
					end += 1u;
				}
				NativeString line = default(NativeString);
				line.Bytes = BytePointer.Add(ref text.Bytes, (int)position);
				line.ByteLength = end - position;
				position = end + 1u;
				ByteSearch.TrimDescriptorText(ref line);
				if (ByteSearch.IsCommentLine(ref line) != 0)
				{
					continue;
				}
				// A line is an extent line when its first token is RW, RDONLY or NOACCESS.
				// Example: RW 2048 FLAT "data.bin" 0 gives 2048 sectors, a flat extent, path
				// data.bin and offset 0.
				NativeString access = default(NativeString);
				NativeString rest = line;
				ByteSearch.TakeDescriptorToken(ref rest, ref access);
				bool writable = ByteSearch.IsDescriptorWord(ref access, "RW");
				if (writable || ByteSearch.IsDescriptorWord(ref access, "RDONLY") || ByteSearch.IsDescriptorWord(ref access, "NOACCESS"))
				{
					NativeString sizeText = default(NativeString);
					NativeString typeText = default(NativeString);
					NativeString fileText = default(NativeString);
					NativeString offsetText = default(NativeString);
					ulong sectors = 0uL;
					ulong offset = 0uL;
					// The depth check runs before the new extent is stored, so Depth can reach
					// 1000 but a further extent line rejects the descriptor.
					if (header.Depth >= 1000u)
					{
						return 0;
					}
					ByteSearch.TakeDescriptorToken(ref rest, ref sizeText);
					ByteSearch.TakeDescriptorToken(ref rest, ref typeText);
					ByteSearch.TakeDescriptorToken(ref rest, ref fileText);
					ByteSearch.TakeDescriptorToken(ref rest, ref offsetText);
					// Sector counts must be 1 to uint.MaxValue because Items stores them as uint;
					// a missing offset token leaves offset at 0.
					if (!ByteSearch.ParseDescriptorNumber(ref sizeText, 10u, ref sectors) || sectors == 0uL || sectors > uint.MaxValue)
					{
						return 0;
					}
					if (offsetText.ByteLength != 0u && !ByteSearch.ParseDescriptorNumber(ref offsetText, 10u, ref offset))
					{
						return 0;
					}
					if (ByteSearch.IsDescriptorWord(ref typeText, "FLAT") || ByteSearch.IsDescriptorWord(ref typeText, "VMFS"))
					{
						flatExtents += 1u;
					}
					else if (ByteSearch.IsDescriptorWord(ref typeText, "SPARSE"))
					{
						sparseExtents += 1u;
					}
					else
					{
						return 0;
					}
					if (fileText.ByteLength == 0u)
					{
						return 0;
					}
					// A single extent that is not RW sets Kind to 0 for the whole descriptor.
					if (!writable)
					{
						header.Kind = 0u;
					}
					header.Items[(int)header.Depth].Sectors = (uint)sectors;
					header.Items[(int)header.Depth].Offset = offset;
					header.Items[(int)header.Depth].Path = fileText;
					header.Depth += 1u;
					continue;
				}
				// A setting: the key up to '=', the value after it without its quotes.
				uint equals = 0u;
				while (equals < line.ByteLength && line.Bytes[(int)equals] != 61)
				{
					equals += 1u;
				}
				// A line with neither an access word nor '=' is skipped.
				if (equals == line.ByteLength)
				{
					continue;
				}
				// Example: ddb.adapterType = "ide" gives key ddb.adapterType and value ide without
				// its quotes.
				NativeString key = line;
				key.ByteLength = equals;
				ByteSearch.TrimDescriptorText(ref key);
				NativeString value = default(NativeString);
				value.Bytes = BytePointer.Add(ref line.Bytes, (int)equals + 1);
				value.ByteLength = line.ByteLength - equals - 1u;
				ByteSearch.TrimDescriptorText(ref value);
				if (value.ByteLength >= 2u && value.Bytes[0] == 34 && value.Bytes[(int)value.ByteLength - 1] == 34)
				{
					value.Bytes = BytePointer.Add(ref value.Bytes, 1);
					value.ByteLength -= 2u;
				}
				ulong number = 0uL;
				// Unknown keys are skipped, and a numeric value that fails to parse rejects the
				// whole descriptor. CID and parentCID are read in radix 16, version and geometry
				// in radix 10; geometry values above uint.MaxValue are rejected, while version,
				// CID and parentCID are cast to uint.
				if (ByteSearch.IsDescriptorWord(ref key, "version"))
				{
					if (!ByteSearch.ParseDescriptorNumber(ref value, 10u, ref number))
					{
						return 0;
					}
					header.Mode = (uint)number;
				}
				else if (ByteSearch.IsDescriptorWord(ref key, "CID"))
				{
					if (!ByteSearch.ParseDescriptorNumber(ref value, 16u, ref number))
					{
						return 0;
					}
					header.Limit = (uint)number;
				}
				else if (ByteSearch.IsDescriptorWord(ref key, "parentCID"))
				{
					if (!ByteSearch.ParseDescriptorNumber(ref value, 16u, ref number))
					{
						return 0;
					}
					header.Marks = (uint)number;
				}
				else if (ByteSearch.IsDescriptorWord(ref key, "createType"))
				{
					header.Primary = value;
				}
				else if (ByteSearch.IsDescriptorWord(ref key, "parentFileNameHint"))
				{
					header.Quaternary = value;
				}
				else if (ByteSearch.IsDescriptorWord(ref key, "ddb.adapterType"))
				{
					header.Secondary = value;
				}
				else if (ByteSearch.IsDescriptorWord(ref key, "ddb.virtualHWVersion"))
				{
					header.Extra = value;
				}
				else if (ByteSearch.IsDescriptorWord(ref key, "ddb.uuid"))
				{
					header.Tertiary = value;
				}
				else if (ByteSearch.IsDescriptorWord(ref key, "ddb.longContentID"))
				{
					header.Quinary = value;
				}
				else if (ByteSearch.IsDescriptorWord(ref key, "ddb.geometry.cylinders") || ByteSearch.IsDescriptorWord(ref key, "ddb.geometry.heads") || ByteSearch.IsDescriptorWord(ref key, "ddb.geometry.sectors"))
				{
					if (!ByteSearch.ParseDescriptorNumber(ref value, 10u, ref number) || number > uint.MaxValue)
					{
						return 0;
					}
					if (ByteSearch.IsDescriptorWord(ref key, "ddb.geometry.cylinders"))
					{
						header.Total = (uint)number;
					}
					else if (ByteSearch.IsDescriptorWord(ref key, "ddb.geometry.heads"))
					{
						header.Start = (uint)number;
					}
					else
					{
						header.End = (uint)number;
					}
				}
			}
			// A descriptor needs at least one extent and must not mix flat and sparse extents;
			// Height then records the kind, 1 for flat and 0 for sparse.
			if (header.Depth == 0u || (flatExtents != 0u && sparseExtents != 0u))
			{
				return 0;
			}
			header.Height = (flatExtents != 0u) ? 1u : 0u;
			// Only the single-file sparse types carry their descriptor inside the extent.
			NativeString createType = header.Primary;
			if (flatExtents == 0u && (ByteSearch.IsDescriptorWord(ref createType, "monolithicSparse") || ByteSearch.IsDescriptorWord(ref createType, "streamOptimized")))
			{
				if (header.Depth != 1u)
				{
					return 0;
				}
				header.Width = 0u;
			}
			else
			{
				header.Width = 1u;
			}
			// A parentCID of ffffffff parses to uint.MaxValue and so counts as no parent; any
			// other value needs parentFileNameHint and sets Pitch to 1.
			if (header.Marks != uint.MaxValue)
			{
				if (header.Quaternary.ByteLength == 0u)
				{
					return 0;
				}
				header.Pitch = 1u;
			}
			return 1;
		}

		/// <summary>
		/// Drops spaces, tabs and carriage returns from both ends of text.
		/// </summary>
		private static void TrimDescriptorText(ref NativeString text)
		{
			while (text.ByteLength != 0u && (text.Bytes[0] == 32 || text.Bytes[0] == 9 || text.Bytes[0] == 13))
			{
				text.Bytes = BytePointer.Add(ref text.Bytes, 1);
				text.ByteLength -= 1u;
			}
			while (text.ByteLength != 0u && (text.Bytes[(int)text.ByteLength - 1] == 32 || text.Bytes[(int)text.ByteLength - 1] == 9 || text.Bytes[(int)text.ByteLength - 1] == 13))
			{
				text.ByteLength -= 1u;
			}
		}

		/// <summary>
		/// Moves the next blank-separated token of rest into token, leaving rest after it. A token
		/// that starts with a double quote runs to the closing quote, which is not part of it.
		/// </summary>
		private static void TakeDescriptorToken(ref NativeString rest, ref NativeString token)
		{
			ByteSearch.TrimDescriptorText(ref rest);
			uint start = 0u;
			uint end;
			uint next;
			if (rest.ByteLength != 0u && rest.Bytes[0] == 34)
			{
				start = 1u;
				end = 1u;
				while (end < rest.ByteLength && rest.Bytes[(int)end] != 34)
				{
					end += 1u;
				}
				// An unterminated quote runs to the end of rest; a closing quote is skipped so the
				// next call starts after it. Example: rest "my disk.bin" 0 gives token my disk.bin
				// and leaves rest as " 0", whose blank the next call trims.
				next = (end < rest.ByteLength) ? end + 1u : end;
			}
			else
			{
				end = 0u;
				while (end < rest.ByteLength && rest.Bytes[(int)end] != 32 && rest.Bytes[(int)end] != 9)
				{
					end += 1u;
				}
				next = end;
			}
			token.Bytes = BytePointer.Add(ref rest.Bytes, (int)start);
			token.ByteLength = end - start;
			rest.Bytes = BytePointer.Add(ref rest.Bytes, (int)next);
			rest.ByteLength -= next;
		}

		/// <summary>
		/// True when text is exactly word (ASCII, case-sensitive).
		/// </summary>
		private static bool IsDescriptorWord(ref NativeString text, string word)
		{
			if (text.ByteLength != (uint)word.Length)
			{
				return false;
			}
			for (int index = 0; index < word.Length; index++)
			{
				if (text.Bytes[index] != (byte)word[index])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Reads text as an unsigned number in radix 10 or 16 (an "0x" prefix is allowed in radix
		/// 16). False for empty text, any other character, or a value above 64 bits.
		/// </summary>
		private static bool ParseDescriptorNumber(ref NativeString text, uint radix, ref ulong value)
		{
			uint index = 0u;
			// The prefix is taken only when something follows it, so "0x" alone is parsed digit by
			// digit and fails on the x.
			if (radix == 16u && text.ByteLength > 2u && text.Bytes[0] == 48 && (text.Bytes[1] == 120 || text.Bytes[1] == 88))
			{
				index = 2u;
			}
			if (index >= text.ByteLength)
			{
				return false;
			}
			ulong result = 0uL;
			for (; index < text.ByteLength; index += 1u)
			{
				byte ch = text.Bytes[(int)index];
				uint digit;
				// Letters a-f and A-F map to 10-15 in any radix, and the digit >= radix test then
				// rejects them in radix 10, so "1A" fails there.
				if (ch >= 48 && ch <= 57)
				{
					digit = (uint)(ch - 48);
				}
				else if (ch >= 97 && ch <= 102)
				{
					digit = (uint)(ch - 87);
				}
				else if (ch >= 65 && ch <= 70)
				{
					digit = (uint)(ch - 55);
				}
				else
				{
					return false;
				}
				// The overflow test keeps result * radix + digit within 64 bits. Example: in radix
				// 10, 18446744073709551615 passes, but 18446744073709551616 fails on its last
				// digit because 1844674407370955161 exceeds (ulong.MaxValue - 6) / 10 =
				// 1844674407370955160.
				if (digit >= radix || result > (ulong.MaxValue - digit) / radix)
				{
					return false;
				}
				result = result * radix + digit;
			}
			value = result;
			return true;
		}

		/// <summary>
		/// Returns a new Saver; DetectGeometry fills its fields and ResetContext clears them.
		/// </summary>
		public static Saver CreateContext2()
		{
			Saver saver = new Saver();
			return saver;
		}

		/// <summary>
		/// Clears a Saver without closing or releasing anything; CloseContext closes the image and
		/// frees the buffer before calling it.
		/// </summary>
		public static void ResetContext(Saver saver)
		{
			saver.Image = null;
			saver.Geometry.TotalSectors = 0u;
			saver.Geometry.Heads = 0u;
			saver.Geometry.SectorsPerTrack = 0u;
			saver.Geometry.SectorSize = 0u;
			saver.Flag = 0;
			BufferPointer data = BufferPointer.FromValue(null);
			saver.Buffer = data;
			saver.Mode = 0;
		}

		/// <summary>
		/// Opens path as an image and, when it has one section whose length equals one of four
		/// fixed geometries, reads that section into a buffer and stores image, geometry, buffer
		/// and readOnly in saver. Another section count or size, a failed allocation, or any
		/// exception gives -206; on success saver holds the image and buffer until CloseContext.
		/// </summary>
		public static int DetectGeometry(Saver saver, BytePointer path, byte readOnly)
		{
			try
			{
				DiskGeometry2[] geometries = new DiskGeometry2[]
				{
					default(DiskGeometry2),
					default(DiskGeometry2),
					default(DiskGeometry2),
					default(DiskGeometry2)
				};
				geometries[0].TotalSectors = 1440u;
				geometries[0].Heads = 2u;
				geometries[0].SectorsPerTrack = 9u;
				geometries[0].SectorSize = 512u;
				geometries[1].TotalSectors = 2400u;
				geometries[1].Heads = 2u;
				geometries[1].SectorsPerTrack = 15u;
				geometries[1].SectorSize = 512u;
				geometries[2].TotalSectors = 2880u;
				geometries[2].Heads = 2u;
				geometries[2].SectorsPerTrack = 18u;
				geometries[2].SectorSize = 512u;
				geometries[3].TotalSectors = 5760u;
				geometries[3].Heads = 2u;
				geometries[3].SectorsPerTrack = 36u;
				geometries[3].SectorSize = 512u;
				NativeString name = default(NativeString);
				BufferPointer data = BufferPointer.FromValue(null);
				ByteSearch.AssignBytes(ref name, path);
				FileAccess access = (readOnly != 0) ? FileAccess.Read : FileAccess.ReadWrite;
				a.ImageStream image = new a.ImageStream(name.ToText(NativeString.EncodingKind), access);
				// Only a single-section image is accepted, and that section's stream holds the
				// disk data.
				bool flag = image.SectionCount != 1;
				int result;
				if (flag)
				{
					image.Close();
					result = -206;
				}
				else
				{
					IEnumerator<a.ImageSection> sections = image.Sections.GetEnumerator();
					sections.MoveNext();
					a.ImageSection section = sections.Current;
					Stream input = section.OpenStream();
					// match starts at the array length as the not-found mark; the four sizes
					// differ, so at most one geometry can match.
					uint match = (uint)geometries.Length;
					for (uint index = 0u; index < (uint)geometries.Length; index += 1u)
					{
						// Sizes are 1440, 2400, 2880 and 5760 sectors of 512 bytes: 737,280,
						// 1,228,800, 1,474,560 and 2,949,120 bytes. Example: a section of
						// 1,474,560 bytes selects index 2.
						bool flag2 = (long)(ulong)(geometries[(int)index].TotalSectors * geometries[(int)index].SectorSize) == section.Length;
						if (flag2)
						{
							match = index;
						}
					}
					bool flag3 = match == (uint)geometries.Length;
					if (flag3)
					{
						input.Close();
						image.Close();
						result = -206;
					}
					else
					{
						data = ByteSearch.CreateBuffer((uint)section.Length);
						bool flag4 = BufferPointer.AreEqual(data, null);
						if (flag4)
						{
							input.Close();
							image.Close();
							result = -206;
						}
						else
						{
							// The section stream is closed after the copy, while the image itself
							// stays open in saver for CloseContext.
							data.ReadFrom(input, (int)section.Length);
							input.Close();
							saver.Image = image;
							saver.Geometry = geometries[(int)match];
							saver.Flag = readOnly;
							saver.Buffer = data;
							saver.Mode = 0;
							result = 0;
						}
					}
				}
				return result;
			}
			catch (Exception)
			{
			}
			return -206;
		}

		/// <summary>
		/// Closes the image and frees the buffer when set, then clears saver, so a second call
		/// finds nothing left to close.
		/// </summary>
		public static void CloseContext(Saver saver)
		{
			bool flag = saver.Image != null;
			if (flag)
			{
				saver.Image.Close();
			}
			bool flag2 = BufferPointer.AreNotEqual(saver.Buffer, null);
			if (flag2)
			{
				ByteSearch.ReleaseBuffer(saver.Buffer);
			}
			ByteSearch.ResetContext(saver);
		}

		/// <summary>
		/// Copies the geometry DetectGeometry chose; after ResetContext every field is zero.
		/// </summary>
		public static void GetGeometry(Saver saver, ref DiskGeometry2 geometry)
		{
			geometry = saver.Geometry;
		}

		/// <summary>
		/// Copies count bytes at offset from the in-memory image; the file is not read again after
		/// DetectGeometry. The range must end within TotalSectors * SectorSize, else -207. Example:
		/// with 2880 sectors the limit is 1,474,560, so offset 1,474,000 with count 600 fails.
		/// </summary>
		public static int ReadFromContext(Saver saver, long offset, uint count, BufferPointer target)
		{
			bool flag = offset + (long)(ulong)count > (long)((ulong)saver.Geometry.TotalSectors * (ulong)saver.Geometry.SectorSize);
			int result;
			if (flag)
			{
				result = -207;
			}
			else
			{
				BytePointer start = BufferPointer.ToBytePointer(ref saver.Buffer);
				BytePointer source = BytePointer.Add(ref start, (int)offset);
				BufferPointer.CopyFromBytes(ref source, ref target, (int)count);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Converts a record field by field through SwapUInt16, SwapUInt32 or SwapUInt64 by field
		/// width. When source and target differ, the whole record is copied first so parts without
		/// their own line arrive unchanged; each listed field is then written from source, reading
		/// each field before writing it.
		/// </summary>
		public static void CopyStatus(AttributeList source, RecordInfo target)
		{
			AttributeList current = AttributeList.FromInfo(target);
			bool flag = AttributeList.NotEquals(source, current);
			if (flag)
			{
				RecordInfo.ExtractRecord(target).CopyFrom(AttributeList.ExtractRecord(source));
			}
			target.GetRecord().Magic = ByteSearch.SwapUInt32(source.GetRecord().Magic);
			target.GetRecord().BlockSize = ByteSearch.SwapUInt32(source.GetRecord().BlockSize);
			target.GetRecord().TotalBlocks = ByteSearch.SwapUInt64(source.GetRecord().TotalBlocks);
			target.GetRecord().Field04 = ByteSearch.SwapUInt64(source.GetRecord().Field04);
			target.GetRecord().Field05 = ByteSearch.SwapUInt64(source.GetRecord().Field05);
			target.GetRecord().Field06 = ByteSearch.SwapUInt64(source.GetRecord().Field06);
			target.GetRecord().RootInode = ByteSearch.SwapUInt64(source.GetRecord().RootInode);
			target.GetRecord().Field08 = ByteSearch.SwapUInt64(source.GetRecord().Field08);
			target.GetRecord().Field09 = ByteSearch.SwapUInt64(source.GetRecord().Field09);
			target.GetRecord().Field10 = ByteSearch.SwapUInt32(source.GetRecord().Field10);
			target.GetRecord().GroupBlocks = ByteSearch.SwapUInt32(source.GetRecord().GroupBlocks);
			target.GetRecord().GroupCount = ByteSearch.SwapUInt32(source.GetRecord().GroupCount);
			target.GetRecord().Field13 = ByteSearch.SwapUInt32(source.GetRecord().Field13);
			target.GetRecord().Field14 = ByteSearch.SwapUInt32(source.GetRecord().Field14);
			target.GetRecord().VersionNumber = ByteSearch.SwapUInt16(source.GetRecord().VersionNumber);
			target.GetRecord().Field16 = ByteSearch.SwapUInt16(source.GetRecord().Field16);
			target.GetRecord().InodeSize = ByteSearch.SwapUInt16(source.GetRecord().InodeSize);
			target.GetRecord().Field18 = ByteSearch.SwapUInt16(source.GetRecord().Field18);
			target.GetRecord().Field19 = ByteSearch.SwapUInt64(source.GetRecord().Field19);
			target.GetRecord().Field20 = ByteSearch.SwapUInt64(source.GetRecord().Field20);
			target.GetRecord().Field21 = ByteSearch.SwapUInt64(source.GetRecord().Field21);
			target.GetRecord().Field22 = ByteSearch.SwapUInt64(source.GetRecord().Field22);
			target.GetRecord().Field23 = ByteSearch.SwapUInt64(source.GetRecord().Field23);
			target.GetRecord().Field24 = ByteSearch.SwapUInt64(source.GetRecord().Field24);
			target.GetRecord().Field25 = ByteSearch.SwapUInt16(source.GetRecord().Field25);
			target.GetRecord().Field26 = ByteSearch.SwapUInt32(source.GetRecord().Field26);
			target.GetRecord().Field27 = ByteSearch.SwapUInt32(source.GetRecord().Field27);
			target.GetRecord().Field28 = ByteSearch.SwapUInt32(source.GetRecord().Field28);
			target.GetRecord().Field29 = ByteSearch.SwapUInt16(source.GetRecord().Field29);
			target.GetRecord().Field30 = ByteSearch.SwapUInt32(source.GetRecord().Field30);
			target.GetRecord().MoreFeatures = ByteSearch.SwapUInt32(source.GetRecord().MoreFeatures);
		}

		/// <summary>
		/// Same pattern as CopyStatus for a record of 32-bit words, including the two-entry arrays
		/// Segment16 and Segment28 converted element by element.
		/// </summary>
		public static void CopyExtendedHeader(Record64Array source, Record64Span target)
		{
			Record64Array current = Record64Array.FromSpan(target);
			bool flag = Record64Array.NotEquals(source, current);
			if (flag)
			{
				Record64Span.ExtractRecord(target).CopyFrom(Record64Array.ExtractRecord(source));
			}
			target.GetRecordCopy().Word0 = ByteSearch.SwapUInt32(source.GetRecord().Word0);
			target.GetRecordCopy().Word4 = ByteSearch.SwapUInt32(source.GetRecord().Word4);
			target.GetRecordCopy().Word8 = ByteSearch.SwapUInt32(source.GetRecord().Word8);
			target.GetRecordCopy().Word12 = ByteSearch.SwapUInt32(source.GetRecord().Word12);
			uint index = 0u;
			while (index < 2u)
			{
				UIntPointer sourceValues = source.GetRecord().Segment16;
				UIntPointer targetValues = target.GetRecordCopy().Segment16;
				targetValues[(int)index] = ByteSearch.SwapUInt32(sourceValues[(int)index]);
				index += 1u;
			}
			target.GetRecordCopy().Word24 = ByteSearch.SwapUInt32(source.GetRecord().Word24);
			index = 0u;
			while (index < 2u)
			{
				UIntPointer sourceValues2 = source.GetRecord().Segment28;
				UIntPointer targetValues2 = target.GetRecordCopy().Segment28;
				targetValues2[(int)index] = ByteSearch.SwapUInt32(sourceValues2[(int)index]);
				index += 1u;
			}
			target.GetRecordCopy().Word36 = ByteSearch.SwapUInt32(source.GetRecord().Word36);
			target.GetRecordCopy().Word40 = ByteSearch.SwapUInt32(source.GetRecord().Word40);
			target.GetRecordCopy().Word44 = ByteSearch.SwapUInt32(source.GetRecord().Word44);
			target.GetRecordCopy().Word48 = ByteSearch.SwapUInt32(source.GetRecord().Word48);
			target.GetRecordCopy().Word52 = ByteSearch.SwapUInt32(source.GetRecord().Word52);
			target.GetRecordCopy().Word56 = ByteSearch.SwapUInt32(source.GetRecord().Word56);
			target.GetRecordCopy().Word60 = ByteSearch.SwapUInt32(source.GetRecord().Word60);
		}

		/// <summary>
		/// Same pattern for a record of three 32-bit words and two 16-bit halves.
		/// </summary>
		public static void CopyPartHeader(Record16Array source, Record16Span target)
		{
			Record16Array current = Record16Array.FromSpan(target);
			bool flag = Record16Array.NotEquals(source, current);
			if (flag)
			{
				Record16Span.ExtractRecord(target).CopyFrom(Record16Array.ExtractRecord(source));
			}
			target.GetRecord().Word0 = ByteSearch.SwapUInt32(source.GetRecord().Word0);
			target.GetRecord().Half4 = ByteSearch.SwapUInt16(source.GetRecord().Half4);
			target.GetRecord().Half6 = ByteSearch.SwapUInt16(source.GetRecord().Half6);
			target.GetRecord().Word8 = ByteSearch.SwapUInt32(source.GetRecord().Word8);
			target.GetRecord().Word12 = ByteSearch.SwapUInt32(source.GetRecord().Word12);
		}

		/// <summary>
		/// Same pattern for ten 32-bit words followed by the 64-entry Segment40 array.
		/// </summary>
		public static void CopyTableHeader(Record44Array source, Record44Span target)
		{
			Record44Array current = Record44Array.FromSpan(target);
			bool flag = Record44Array.NotEquals(source, current);
			if (flag)
			{
				Record44Span.ExtractRecord(target).CopyFrom(Record44Array.ExtractRecord(source));
			}
			target.GetRecord().Word0 = ByteSearch.SwapUInt32(source.GetRecord().Word0);
			target.GetRecord().Word4 = ByteSearch.SwapUInt32(source.GetRecord().Word4);
			target.GetRecord().Word8 = ByteSearch.SwapUInt32(source.GetRecord().Word8);
			target.GetRecord().Word12 = ByteSearch.SwapUInt32(source.GetRecord().Word12);
			target.GetRecord().Word16 = ByteSearch.SwapUInt32(source.GetRecord().Word16);
			target.GetRecord().Word20 = ByteSearch.SwapUInt32(source.GetRecord().Word20);
			target.GetRecord().Word24 = ByteSearch.SwapUInt32(source.GetRecord().Word24);
			target.GetRecord().Word28 = ByteSearch.SwapUInt32(source.GetRecord().Word28);
			target.GetRecord().Word32 = ByteSearch.SwapUInt32(source.GetRecord().Word32);
			target.GetRecord().Word36 = ByteSearch.SwapUInt32(source.GetRecord().Word36);
			// The 64 entries of Segment40 are copied without swapping.
			uint index = 0u;
			while (index < 64u)
			{
				UIntPointer sourceValues = source.GetRecord().Segment40;
				UIntPointer targetValues = target.GetRecord().Segment40;
				targetValues[(int)index] = sourceValues[(int)index];
				index += 1u;
			}
		}

		/// <summary>
		/// Same pattern for a record of two 32-bit values; CopyBranchNode calls it for each of its
		/// three embedded pairs.
		/// </summary>
		public static void CopyTableEntry(RecordArray2 source, PairHandle2 target)
		{
			RecordArray2 current = RecordArray2.FromHandle(target);
			bool flag = RecordArray2.NotEquals(source, current);
			if (flag)
			{
				PairHandle2.ToPair(target).CopyFrom(RecordArray2.ExtractRecord(source));
			}
			target.GetPair().First = ByteSearch.SwapUInt32(source.GetRecord().First);
			target.GetPair().Second = ByteSearch.SwapUInt32(source.GetRecord().Second);
		}

		/// <summary>
		/// Converts the scalar fields, then the three embedded pairs read through ReadLink,
		/// ReadParent and ReadTail, each passed to CopyTableEntry with the source and target views
		/// of the same position.
		/// </summary>
		public static void CopyBranchNode(RecordRef3 source, RecordHandle6 target)
		{
			RecordRef3 current = RecordRef3.FromHandle(target);
			bool flag = RecordRef3.AreNotEqual(source, current);
			if (flag)
			{
				RecordHandle6.ToRecord(target).CopyFrom(RecordRef3.ToRecord(source));
			}
			target.GetRecord().FirstWord = ByteSearch.SwapUInt16(source.GetRecord().FirstWord);
			target.GetRecord().SecondWord = ByteSearch.SwapUInt16(source.GetRecord().SecondWord);
			target.GetRecord().ThirdWord = ByteSearch.SwapUInt16(source.GetRecord().ThirdWord);
			target.GetRecord().Timestamp = ByteSearch.SwapUInt32(source.GetRecord().Timestamp);
			target.GetRecord().Checksum = ByteSearch.SwapUInt32(source.GetRecord().Checksum);
			target.GetRecord().Length = ByteSearch.SwapUInt32(source.GetRecord().Length);
			target.GetRecord().Count = ByteSearch.SwapUInt16(source.GetRecord().Count);
			target.GetRecord().Extra = ByteSearch.SwapUInt16(source.GetRecord().Extra);
			PairView targetFirst = default(PairView);
			target.GetRecord().ReadLink(ref targetFirst);
			PairHandle2 firstHandle = PairHandle2.FromPair(PairView.Identity(targetFirst));
			PairView sourceFirst = default(PairView);
			source.GetRecord().ReadLink(ref sourceFirst);
			ByteSearch.CopyTableEntry(RecordArray2.FromRecord(PairView.Identity(sourceFirst)), firstHandle);
			PairView targetSecond = default(PairView);
			target.GetRecord().ReadParent(ref targetSecond);
			PairHandle2 secondHandle = PairHandle2.FromPair(PairView.Identity(targetSecond));
			PairView sourceSecond = default(PairView);
			source.GetRecord().ReadParent(ref sourceSecond);
			ByteSearch.CopyTableEntry(RecordArray2.FromRecord(PairView.Identity(sourceSecond)), secondHandle);
			PairView targetThird = default(PairView);
			target.GetRecord().ReadTail(ref targetThird);
			PairHandle2 thirdHandle = PairHandle2.FromPair(PairView.Identity(targetThird));
			PairView sourceThird = default(PairView);
			source.GetRecord().ReadTail(ref sourceThird);
			ByteSearch.CopyTableEntry(RecordArray2.FromRecord(PairView.Identity(sourceThird)), thirdHandle);
			target.GetRecord().Stamp = ByteSearch.SwapUInt64(source.GetRecord().Stamp);
			target.GetRecord().Serial = ByteSearch.SwapUInt64(source.GetRecord().Serial);
			target.GetRecord().Offset = ByteSearch.SwapUInt32(source.GetRecord().Offset);
			target.GetRecord().Extent = ByteSearch.SwapUInt32(source.GetRecord().Extent);
			target.GetRecord().Mode = ByteSearch.SwapUInt16(source.GetRecord().Mode);
			target.GetRecord().Bits = ByteSearch.SwapUInt32(source.GetRecord().Bits);
			target.GetRecord().Group = ByteSearch.SwapUInt16(source.GetRecord().Group);
			target.GetRecord().Rank = ByteSearch.SwapUInt16(source.GetRecord().Rank);
			target.GetRecord().Hash = ByteSearch.SwapUInt32(source.GetRecord().Hash);
		}

		/// <summary>
		/// Converts the two 16-bit halves of one pair; CopyNodeChildren calls it for each of its
		/// three items.
		/// </summary>
		public static void CopyLeafNode(ShortPairRef source, ShortPairHandle target)
		{
			ShortPairRef current = ShortPairRef.FromHandle(target);
			bool flag = ShortPairRef.AreNotEqual(source, current);
			if (flag)
			{
				ShortPairHandle.ToView(target).CopyFrom(ShortPairRef.ToView(source));
			}
			target.GetView().Low = ByteSearch.SwapUInt16(source.GetView().Low);
			target.GetView().High = ByteSearch.SwapUInt16(source.GetView().High);
		}

		/// <summary>
		/// Converts Id and then items 0 to 2 through CopyLeafNode.
		/// </summary>
		public static void CopyNodeChildren(BlockRef3 source, BlockHandle2 target)
		{
			BlockRef3 current = BlockRef3.FromHandle(target);
			bool flag = BlockRef3.AreNotEqual(source, current);
			if (flag)
			{
				BlockHandle2.ToView(target).CopyFrom(BlockRef3.ToView(source));
			}
			target.GetView().Id = ByteSearch.SwapUInt32(source.GetView().Id);
			uint index = 0u;
			while (index < 3u)
			{
				ShortPairView targetPair = default(ShortPairView);
				target.GetView().ReadItem(ref targetPair, (int)index);
				ShortPairHandle targetHandle = ShortPairHandle.FromView(ShortPairView.Identity(targetPair));
				ShortPairView sourcePair = default(ShortPairView);
				source.GetView().ReadItem(ref sourcePair, (int)index);
				ByteSearch.CopyLeafNode(ShortPairRef.FromView(ShortPairView.Identity(sourcePair)), targetHandle);
				index += 1u;
			}
		}

		/// <summary>
		/// Copies the record when ContentNotEquals reports a difference, then converts its single
		/// 64-bit Key.
		/// </summary>
		public static void CopyIndexHeader(RecordArray3 source, RecordView6 target)
		{
			RecordArray3 current = RecordArray3.FromView(target);
			bool flag = RecordArray3.ContentNotEquals(source, current);
			if (flag)
			{
				RecordView6.RecordOf(target).CopyFrom(RecordArray3.ToRecord(source));
			}
			target.GetRecord().Key = ByteSearch.SwapUInt64(source.GetRecord().Key);
		}
	}
}
