/*
 * Three IArchiveNode implementations share one shape over different ByteSearch back ends:
 * VolumeNode reads FatEntry items, ExtendedVolumeNode reads ZipEntry items and PartitionNode reads
 * HfsEntry items. GetChildCount loads Children once, first asking for a count and then filling a
 * span of that size. GetEntry builds a child node that reuses the same handle and is keyed by a
 * field of the chosen entry. ExtractEntries runs ArchiveExtractor.ExtractWorker under a
 * QuestionProgressDialog, and ExtractEntry copies one entry to a stream in buffer-sized chunks.
 * Refresh releases the handle that all nodes built through GetEntry share.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using App.Bytes;
using Buffers;

namespace Archives
{
    class VolumeNode : IArchiveNode
    {
        /// <summary>
        /// Shared by reference with every child made by GetEntry, so releasing it through Refresh
        /// on one node affects them all.
        /// </summary>
        public VolumeContext Handle;
        /// <summary>
        /// Passed to EnumerateClusters to list this item's children. A child node copies it from
        /// its entry's Flags.
        /// </summary>
        public uint ItemId;
        /// <summary>
        /// Null until GetChildCount loads it; GetChildren returns null before that.
        /// </summary>
        public List<ArchiveEntry> Children;
        public string ItemName;
        /// <summary>
        /// Locked is returned by CanExtract and SectorTotal by GetDataSize. These classes never
        /// change them from their defaults of false and 0.
        /// </summary>
        public bool Locked = false;
        public uint SectorTotal = 0;

        /// <summary>
        /// Returns the loaded list or null. It does not load anything, so GetChildCount must run
        /// first.
        /// </summary>
        public virtual List<ArchiveEntry> GetChildren()
        {
            return Children;
        }

        /// <summary>
        /// Returns a status code, not a count. It is 0 when Children is already loaded or loading
        /// succeeds, -205 when the span compares equal to null, and otherwise the first nonzero
        /// ByteSearch or entry-load code.
        /// </summary>
        public virtual int GetChildCount()
        {
            if (Children != null)
            {
                return 0;
            }
            else
            {
                // The first pass uses an empty span, so EnumerateClusters only reports the entry
                // count.
                CacheBlockSpan probe = CacheBlockSpan.FromValue(null);
                ulong count = 0;
                int result = ByteSearch.EnumerateClusters(Handle, ItemId, probe, ref count);
                if (result != 0)
                {
                    return result;
                }
                else
                {
                    // The span holds count blocks, cast to uint. They are read back by index
                    // starting from span.Offset.
                    CacheBlockSpan allocated = new CacheBlockSpan((uint)count);
                    CacheBlockSpan span = allocated;
                    // A span equal to null is treated as a failed allocation and returns -205
                    // before the second pass.
                    if (CacheBlockSpan.AreEqual(span, null))
                    {
                        return -205;
                    }
                    else
                    {
                        // count is passed again by reference and may be updated, so the list capacity
                        // and loop bound use the value from this second call.
                        result = ByteSearch.EnumerateClusters(Handle, ItemId, span, ref count);
                        // Every exit after allocation releases span, so each error path below
                        // repeats the ReleaseObject call.
                        if (result != 0)
                        {
                            ByteSearch.ReleaseObject(span);
                            return result;
                        }
                        else
                        {
                            Children = new List<ArchiveEntry>((int)count);
                            for (uint index = 0; index < count; ++index)
                            {
                                FatEntry fileEntry = new FatEntry();
                                // Each FatEntry is filled from the block at span.Offset + index
                                // and is also given index.
                                result = fileEntry.LoadFromCacheBlock(ref span.Blocks[span.Offset + index], index);
                                if (result != 0)
                                {
                                    // After a failed entry, Children is emptied but stays
                                    // non-null. Later calls therefore return 0 with an empty list
                                    // instead of loading again.
                                    Children.Clear();
                                    ByteSearch.ReleaseObject(span);
                                    return result;
                                }

                                Children.Add(fileEntry);
                            }

                            ByteSearch.ReleaseObject(span);
                            return 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a child node for entry index, which must be a valid index into Children. It links
        /// the entry back to that node through Parent.
        /// </summary>
        public virtual IArchiveNode GetEntry(uint index)
        {
            FatEntry fileEntry = ((FatEntry)Children[(int)index]);
            VolumeNode node = new VolumeNode();
            node.Handle = Handle;
            // The child's ItemId comes from the entry's Flags. Its Children starts null, so the
            // child's own GetChildCount does a fresh listing.
            node.ItemId = fileEntry.Flags;
            node.Children = null;
            node.ItemName = fileEntry.GetName();
            fileEntry.Parent = node;
            return node;
        }

        public virtual string GetPath()
        {
            return ItemName;
        }

        public virtual int IndexOf(ArchiveEntry entry)
        {
            return 0;
        }

        public virtual int ExtractEntries(List<ArchiveEntry> entries, Form owner, string path)
        {
            // Packs this node, the entries and the target path into ListingState, which goes to
            // the dialog together with ExtractWorker. ResultCode is read after ShowProgress
            // returns.
            IArchiveNode.ListingState state = new IArchiveNode.ListingState();
            state.Owner = this;
            state.Children = entries;
            state.Path = path;
            QuestionProgressDialog dialog = new QuestionProgressDialog(new QuestionProgressDialog.WorkerStartFunc(ArchiveExtractor.ExtractWorker), state);
            dialog.ShowProgress(owner);
            return dialog.ResultCode;
        }

        /// <summary>
        /// Copies one entry into stream in chunks of at most size bytes through buffer. Returns 0 on
        /// success, 1 if onProgress asks to stop, -203 if writing stream throws, -205 if no state can
        /// be created, or a reader error code.
        /// </summary>
        public virtual int ExtractEntry(System.IO.FileStream stream, ArchiveEntry entry, BufferPointer buffer, uint size, QuestionProgressDialog.ContinueFunc onProgress, object progressParam)
        {
            FatEntry fileEntry = (FatEntry)entry;
            // length is uint for this node, while the other two node types hold ulong. It bounds
            // the chunk cursor and the final progress call.
            uint length = fileEntry.Size;
            ClusterRange chunks;
            chunks = new ClusterRange();
            // The state is created before the seek and released at the end whatever the outcome. A
            // failed seek skips the copy loop but not the cleanup.
            FileNode state = ByteSearch.CreateEnumerationState();
            if (state == null)
                return -205;
            ByteSearch.ResetEnumerationState(Handle, state);
            // Positions the state at the entry's start using its Flags and Size.
            int result = ByteSearch.SeekEnumerationCluster(Handle, state, fileEntry.Flags, fileEntry.Size);
            if (result == 0)
            {
                // The cursor walks the entry's byte count in steps of size. chunks.ChunkLength holds the
                // length of the current chunk.
                ByteSearch.InitChunkCursor(ref chunks, size, 0, length);
                while (ByteSearch.HasChunkRemaining(ref chunks) != 0)
                {
                    result = ByteSearch.ReadEnumerationBytes(Handle, state, chunks.ChunkLength, buffer);
                    // A read error stops the loop and skips the final progress call below,
                    // returning the reader's code.
                    if (result != 0)
                        break;

                    try
                    {
                        // Writes ChunkLength bytes, so a last chunk shorter than size writes only
                        // its own bytes.
                        buffer.WriteTo(stream, (int)chunks.ChunkLength);
                    }
                    catch (Exception)
                    {
                        // Any exception from WriteTo becomes -203. Output already written to
                        // stream stays there.
                        result = -203;
                        break;
                    }

                    // Progress is chunk index times chunk size. With size 4096 after three chunks
                    // this reports 12288 of length.
                    if (!onProgress((ulong)chunks.ChunkIndex * (ulong)chunks.ChunkSize, length, progressParam))
                    {
                        result = 1;
                        break;
                    }

                    // The cursor advances only after a chunk is read, written and reported, so any
                    // break leaves it on that chunk.
                    ByteSearch.AdvanceChunkCursor(ref chunks);
                }
                // A final call reporting length of length lets the dialog reach 100 percent even when
                // the last chunk is short. That call can still cancel.
                if (result == 0)
                {
                    if (!onProgress(length, length, progressParam))
                    {
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
            }
            // The enumeration state is torn down through Handle first, and then the object itself
            // is freed.
            ByteSearch.ReleaseEnumerationState(Handle, state);
            ByteSearch.ReleaseObject(state);
            return result;
        }

        public virtual bool CanExtract()
        {
            return Locked;
        }

        public virtual uint GetDataSize()
        {
            return SectorTotal;
        }

        /// <summary>
        /// Releases the file cursor before the handle object, then clears the reference so this
        /// node no longer points at it.
        /// </summary>
        public virtual void Refresh()
        {
            ByteSearch.ReleaseFileCursor(Handle);
            ByteSearch.ReleaseObject(Handle);
            Handle = null;
        }
    }

    class ExtendedVolumeNode : IArchiveNode
    {
        /// <summary>
        /// Shared with every child from GetEntry, so Refresh releases it for all of them.
        /// </summary>
        public Node Device;
        /// <summary>
        /// Offset, Flags and Size locate this item for ReadDirectoryEntries. A child copies them
        /// from its entry's Flags, Method and Size.
        /// </summary>
        public uint Offset;
        public byte Flags;
        public ulong Size;
        public List<ArchiveEntry> Children;
        public string Label;
        public bool Locked = false;
        public uint SectorTotal = 0;

        public virtual List<ArchiveEntry> GetChildren()
        {
            return Children;
        }

        /// <summary>
        /// Uses the same two-pass load as VolumeNode, reading ZipEntry items from span.Items
        /// starting at span.Start. It returns 0, -205 or the first nonzero code.
        /// </summary>
        public virtual int GetChildCount()
        {
            if (Children != null)
            {
                return 0;
            }
            else
            {
                Segment probe = Segment.FromValue(null);
                ulong count = 0;
                int result = ByteSearch.ReadDirectoryEntries(Device, Offset, Flags, Size, probe, ref count);
                if (result != 0)
                {
                    return result;
                }
                else
                {
                    Segment allocated = new Segment((uint)count);
                    Segment span = allocated;
                    if (Segment.Equal(span, null))
                    {
                        return -205;
                    }
                    else
                    {
                        result = ByteSearch.ReadDirectoryEntries(Device, Offset, Flags, Size, span, ref count);
                        if (result != 0)
                        {
                            ByteSearch.ReleaseObject(span);
                            return result;
                        }
                        else
                        {
                            Children = new List<ArchiveEntry>((int)count);
                            for (uint index = 0; index < count; ++index)
                            {
                                ZipEntry fileEntry = new ZipEntry();
                                // Each ZipEntry is read from the header at span.Start + index.
                                result = fileEntry.LoadFromZipHeader(ref span.Items[span.Start + index], index);
                                if (result != 0)
                                {
                                    // Children is left empty rather than null, so the next call
                                    // returns 0 without reloading.
                                    Children.Clear();
                                    ByteSearch.ReleaseObject(span);
                                    return result;
                                }

                                Children.Add(fileEntry);
                            }

                            ByteSearch.ReleaseObject(span);
                            return 0;
                        }
                    }
                }
            }
        }

        public virtual IArchiveNode GetEntry(uint index)
        {
            ZipEntry fileEntry = ((ZipEntry)Children[(int)index]);
            ExtendedVolumeNode node = new ExtendedVolumeNode();
            node.Device = Device;
            // The entry's Flags, Method and Size become the child's Offset, Flags and Size, which
            // are the values ReadDirectoryEntries needs to list it.
            node.Offset = fileEntry.Flags;
            node.Flags = fileEntry.Method;
            node.Size = fileEntry.Size;
            node.Children = null;
            node.Label = fileEntry.GetName();
            fileEntry.Parent = node;
            return node;
        }

        public virtual string GetPath()
        {
            return Label;
        }

        public virtual int IndexOf(ArchiveEntry entry)
        {
            return 0;
        }

        public virtual int ExtractEntries(List<ArchiveEntry> entries, Form owner, string path)
        {
            IArchiveNode.ListingState state = new IArchiveNode.ListingState();
            state.Owner = this;
            state.Children = entries;
            state.Path = path;
            QuestionProgressDialog dialog = new QuestionProgressDialog(new QuestionProgressDialog.WorkerStartFunc(ArchiveExtractor.ExtractWorker), state);
            dialog.ShowProgress(owner);
            return dialog.ResultCode;
        }

        /// <summary>
        /// Gives 0 when the copy completes and 1 when onProgress declines. It gives -203 if the
        /// stream throws and -205 if CreateReadState yields null; otherwise SeekFile's or
        /// ReadFileData's own code comes back.
        /// </summary>
        public virtual int ExtractEntry(System.IO.FileStream stream, ArchiveEntry entry, BufferPointer buffer, uint size, QuestionProgressDialog.ContinueFunc onProgress, object progressParam)
        {
            ZipEntry fileEntry = (ZipEntry)entry;
            // length is held as ulong and passed unchanged to InitChunkCursor and to both progress
            // calls.
            ulong length = fileEntry.Size;
            ClusterRange chunks;
            chunks = new ClusterRange();
            Entry2 state = ByteSearch.CreateReadState();
            if (state == null)
                return -205;
            ByteSearch.ResetReadState(Device, state);
            // SeekFile takes the entry's Flags, Method and Size together to position the read
            // state.
            int result = ByteSearch.SeekFile(Device, state, fileEntry.Flags, fileEntry.Method, fileEntry.Size);
            if (result == 0)
            {
                ByteSearch.InitChunkCursor(ref chunks, size, 0, length);
                while (ByteSearch.HasChunkRemaining(ref chunks) != 0)
                {
                    result = ByteSearch.ReadFileData(Device, state, chunks.ChunkLength, buffer);
                    if (result != 0)
                        break;

                    try
                    {
                        buffer.WriteTo(stream, (int)chunks.ChunkLength);
                    }
                    catch (Exception)
                    {
                        result = -203;
                        break;
                    }

                    // Reports ChunkIndex times ChunkSize against length, the same measure
                    // VolumeNode uses.
                    if (!onProgress((ulong)chunks.ChunkIndex * (ulong)chunks.ChunkSize, length, progressParam))
                    {
                        result = 1;
                        break;
                    }

                    ByteSearch.AdvanceChunkCursor(ref chunks);
                }
                if (result == 0)
                {
                    // The final call reports length of length. A false answer here still turns
                    // success into 1.
                    if (!onProgress(length, length, progressParam))
                    {
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
            }
            // Cleanup runs on every path after the state was created, including a failed SeekFile.
            ByteSearch.ReleaseReadState(Device, state);
            ByteSearch.ReleaseObject(state);
            return result;
        }

        public virtual bool CanExtract()
        {
            return Locked;
        }

        public virtual uint GetDataSize()
        {
            return SectorTotal;
        }

        public virtual void Refresh()
        {
            ByteSearch.ReleaseDirState(Device);
            ByteSearch.ReleaseObject(Device);
            Device = null;
        }
    }

    class PartitionNode : IArchiveNode
    {
        /// <summary>
        /// Shared with all children built through GetEntry. Refresh closes the volume with
        /// CloseHfsVolume for all of them.
        /// </summary>
        public SessionState Device;
        /// <summary>
        /// Passed to DecodeBlock to list this item. A child's ItemId comes from its entry's Crc.
        /// </summary>
        public uint ItemId;
        public List<ArchiveEntry> Children;
        public string Label;
        public bool Locked = false;
        public uint SectorTotal = 0;

        public virtual List<ArchiveEntry> GetChildren()
        {
            return Children;
        }

        public virtual int GetChildCount()
        {
            if (Children != null)
            {
                return 0;
            }
            else
            {
                PageSpan2 probe = PageSpan2.FromValue(null);
                ulong count = 0;
                // The first pass passes an empty span to get only the count.
                int result = ByteSearch.DecodeBlock(Device, ItemId, probe, ref count);
                if (result != 0)
                {
                    return result;
                }
                else
                {
                    PageSpan2 allocated = new PageSpan2((uint)count);
                    PageSpan2 span = allocated;
                    if (PageSpan2.IsEqual(span, null))
                    {
                        return -205;
                    }
                    else
                    {
                        result = ByteSearch.DecodeBlock(Device, ItemId, span, ref count);
                        if (result != 0)
                        {
                            ByteSearch.ReleaseObject(span);
                            return result;
                        }
                        else
                        {
                            // The list is sized from count as it stands after this second pass.
                            Children = new List<ArchiveEntry>((int)count);
                            for (uint index = 0; index < count; ++index)
                            {
                                HfsEntry fileEntry = new HfsEntry();
                                // Each HfsEntry comes from the page at span.Offset + index and
                                // also receives index.
                                result = fileEntry.LoadFromSector(ref span.Pages[span.Offset + index], index);
                                if (result != 0)
                                {
                                    // An entry failure leaves Children empty but non-null, so a
                                    // later call reports 0.
                                    Children.Clear();
                                    ByteSearch.ReleaseObject(span);
                                    return result;
                                }

                                Children.Add(fileEntry);
                            }

                            ByteSearch.ReleaseObject(span);
                            return 0;
                        }
                    }
                }
            }
        }

        public virtual IArchiveNode GetEntry(uint index)
        {
            HfsEntry fileEntry = ((HfsEntry)Children[(int)index]);
            PartitionNode node = new PartitionNode();
            node.Device = Device;
            // The entry's Crc becomes the child's ItemId, the key that both DecodeBlock and
            // ReadBlockHeader take.
            node.ItemId = fileEntry.Crc;
            node.Children = null;
            node.Label = fileEntry.GetName();
            fileEntry.Parent = node;
            return node;
        }

        public virtual string GetPath()
        {
            return Label;
        }

        /// <summary>
        /// Unlike the other two node types, this looks up the entry's Crc with ReadBlockHeader. It
        /// returns that call's nonzero code, or 0 when the call succeeds.
        /// </summary>
        public virtual int IndexOf(ArchiveEntry entry)
        {
            HfsEntry fileEntry = (HfsEntry)entry;
            int result = ByteSearch.ReadBlockHeader(Device, fileEntry.Crc);
            if (result != 0)
                return result;
            else
                return 0;
        }

        public virtual int ExtractEntries(List<ArchiveEntry> entries, Form owner, string path)
        {
            IArchiveNode.ListingState state = new IArchiveNode.ListingState();
            state.Owner = this;
            state.Children = entries;
            state.Path = path;
            QuestionProgressDialog dialog = new QuestionProgressDialog(new QuestionProgressDialog.WorkerStartFunc(ArchiveExtractor.ExtractWorker), state);
            dialog.ShowProgress(owner);
            return dialog.ResultCode;
        }

        public virtual int ExtractEntry(System.IO.FileStream stream, ArchiveEntry entry, BufferPointer buffer, uint size, QuestionProgressDialog.ContinueFunc onProgress, object progressParam)
        {
            HfsEntry fileEntry = (HfsEntry)entry;
            ulong length = fileEntry.Size;
            ClusterRange chunks;
            chunks = new ClusterRange();
            // The parser state lives for one entry. It is reset before OpenHfsFork, then disposed
            // and released at the end on every path after creation.
            Frame state = ByteSearch.CreateParserState();
            if (state == null)
                return -205;
            ByteSearch.ResetParserState(Device, state);
            // Opens the entry's fork by Crc alone, with no size passed to it. length comes from
            // the entry's Size.
            int result = ByteSearch.OpenHfsFork(Device, state, fileEntry.Crc);
            if (result == 0)
            {
                ByteSearch.InitChunkCursor(ref chunks, size, 0, length);
                while (ByteSearch.HasChunkRemaining(ref chunks) != 0)
                {
                    // A nonzero code from CopyDataBlocks ends the loop and is returned as is.
                    result = ByteSearch.CopyDataBlocks(Device, state, chunks.ChunkLength, buffer);
                    if (result != 0)
                        break;

                    try
                    {
                        buffer.WriteTo(stream, (int)chunks.ChunkLength);
                    }
                    catch (Exception)
                    {
                        result = -203;
                        break;
                    }

                    if (!onProgress((ulong)chunks.ChunkIndex * (ulong)chunks.ChunkSize, length, progressParam))
                    {
                        result = 1;
                        break;
                    }

                    ByteSearch.AdvanceChunkCursor(ref chunks);
                }
                if (result == 0)
                {
                    if (!onProgress(length, length, progressParam))
                    {
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
            }
            ByteSearch.DisposeParserState(Device, state);
            ByteSearch.ReleaseObject(state);
            return result;
        }

        public virtual bool CanExtract()
        {
            return Locked;
        }

        public virtual uint GetDataSize()
        {
            return SectorTotal;
        }

        public virtual void Refresh()
        {
            // Closes the volume, frees the object and clears this node's reference. Child nodes
            // still hold the same object.
            ByteSearch.CloseHfsVolume(Device);
            ByteSearch.ReleaseObject(Device);
            Device = null;
        }
    }
}
