using System;
using System.Collections.Generic;
using System.Windows.Forms;
using App.Bytes;
using Buffers;

namespace Archives
{
    /// <summary>
    /// Directory node read through a volume handle. Child entries are loaded lazily by
    /// GetChildCount, and each GetEntry result shares this node's Handle.
    /// </summary>
    class VolumeNode : IArchiveNode
    {
        public VolumeContext Handle;
        public uint ItemId;
        public List<ArchiveEntry> Children;
        public string ItemName;
        public bool Locked = false;
        public uint SectorTotal = 0;

        /// <summary>
        /// Returns null until GetChildCount has succeeded once.
        /// </summary>
        public virtual List<ArchiveEntry> GetChildren()
        {
            return Children;
        }

        /// <summary>
        /// Loads the child list on first call and returns 0 when it is already loaded. Any nonzero
        /// result is an error code, and -205 means the entry buffer could not be created.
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
                // count in tj.
                CacheBlockSpan tx = CacheBlockSpan.FromValue(null);
                ulong tj = 0;
                int tk = ByteSearch.EnumerateClusters(Handle, ItemId, tx, ref tj);
                if (tk != 0)
                {
                    return tk;
                }
                else
                {
                    // The second pass fills a buffer sized to the count from the first pass.
                    CacheBlockSpan rx = new CacheBlockSpan((uint)tj);
                    CacheBlockSpan qx = rx;
                    if (CacheBlockSpan.AreEqual(qx, null))
                    {
                        return -205;
                    }
                    else
                    {
                        // tj is passed again by reference and may be updated, so the list capacity
                        // and loop bound use the value from this second call.
                        tk = ByteSearch.EnumerateClusters(Handle, ItemId, qx, ref tj);
                        if (tk != 0)
                        {
                            ByteSearch.ReleaseObject(qx);
                            return tk;
                        }
                        else
                        {
                            Children = new List<ArchiveEntry>((int)tj);
                            for (uint t = 0; t < tj; ++t)
                            {
                                FatEntry ra = new FatEntry();
                                // A single bad entry discards every entry already added. This
                                // leaves Children empty but non-null, so later calls return 0
                                // without retrying.
                                tk = ra.LoadFromCacheBlock(ref qx.Blocks[qx.Offset + t], t);
                                if (tk != 0)
                                {
                                    Children.Clear();
                                    ByteSearch.ReleaseObject(qx);
                                    return tk;
                                }

                                Children.Add(ra);
                            }

                            ByteSearch.ReleaseObject(qx);
                            return 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a child node for entry u, which must be a valid index into Children. It links the
        /// entry back to that node through Parent.
        /// </summary>
        public virtual IArchiveNode GetEntry(uint u)
        {
            FatEntry v = ((FatEntry)Children[(int)u]);
            VolumeNode ra = new VolumeNode();
            ra.Handle = Handle;
            // The entry's Flags value becomes the child's ItemId, which the next enumeration uses.
            ra.ItemId = v.Flags;
            ra.Children = null;
            ra.ItemName = v.GetName();
            v.Parent = ra;
            return ra;
        }

        public virtual string GetPath()
        {
            return ItemName;
        }

        public virtual int IndexOf(ArchiveEntry su)
        {
            return 0;
        }

        /// <summary>
        /// Runs extraction of the given entries into path under a modal progress dialog and returns
        /// the dialog's result code.
        /// </summary>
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
        /// Copies one entry into stm in chunks of at most size bytes through buffer ti. Returns 0
        /// on success, 1 if proc asks to stop, -203 if writing stm throws, -205 if no state can be
        /// created, or a reader error code.
        /// </summary>
        public virtual int ExtractEntry(System.IO.FileStream stm, ArchiveEntry su, BufferPointer ti, uint size, QuestionProgressDialog.ContinueFunc proc, object obj)
        {
            FatEntry v = (FatEntry)su;
            uint u = v.Size;
            ClusterRange staff;
            staff = new ClusterRange();
            FileNode di = ByteSearch.CreateEnumerationState();
            if (di == null)
                return -205;
            ByteSearch.ResetEnumerationState(Handle, di);
            int k = ByteSearch.SeekEnumerationCluster(Handle, di, v.Flags, v.Size);
            if (k == 0)
            {
                // The cursor walks the entry's byte count in steps of size. staff.ChunkLength holds the
                // length of the current chunk.
                ByteSearch.InitChunkCursor(ref staff, size, 0, u);
                while (ByteSearch.HasChunkRemaining(ref staff) != 0)
                {
                    k = ByteSearch.ReadEnumerationBytes(Handle, di, staff.ChunkLength, ti);
                    if (k != 0)
                        break;

                    try
                    {
                        // Only the bytes read for this chunk are written, so a short final chunk
                        // does not write stale buffer data.
                        ti.WriteTo(stm, (int)staff.ChunkLength);
                    }
                    catch (Exception)
                    {
                        k = -203;
                        break;
                    }

                    // Progress is chunk index times chunk size. With size 4096 after three chunks
                    // this reports 12288 of u.
                    if (!proc((ulong)staff.ChunkIndex * (ulong)staff.ChunkSize, u, obj))
                    {
                        k = 1;
                        break;
                    }

                    ByteSearch.AdvanceChunkCursor(ref staff);
                }
                // A final call at u of u lets the dialog reach 100 percent even when the last
                // chunk is short. That call can still cancel.
                if (k == 0)
                {
                    if (!proc(u, u, obj))
                    {
                        k = 1;
                    }
                    else
                    {
                        k = 0;
                    }
                }
            }
            // The state is released on every path after it was created, including errors and
            // cancel.
            ByteSearch.ReleaseEnumerationState(Handle, di);
            ByteSearch.ReleaseObject(di);
            return k;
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
        /// Frees the volume handle. The node cannot enumerate or extract afterwards.
        /// </summary>
        public virtual void Refresh()
        {
            ByteSearch.ReleaseFileCursor(Handle);
            ByteSearch.ReleaseObject(Handle);
            Handle = null;
        }
    }

    /// <summary>
    /// Directory node read from a device at an offset. Children are loaded lazily and each child
    /// shares Device.
    /// </summary>
    class ExtendedVolumeNode : IArchiveNode
    {
        public Node Device;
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
        /// Same two-pass load as VolumeNode: the first call gets the count, the second fills a
        /// buffer of that size. Returns 0 if already loaded.
        /// </summary>
        public virtual int GetChildCount()
        {
            if (Children != null)
            {
                return 0;
            }
            else
            {
                Segment zv = Segment.FromValue(null);
                ulong uj = 0;
                int uk = ByteSearch.ReadDirectoryEntries(Device, Offset, Flags, Size, zv, ref uj);
                if (uk != 0)
                {
                    return uk;
                }
                else
                {
                    Segment yv = new Segment((uint)uj);
                    Segment xv = yv;
                    if (Segment.Equal(xv, null))
                    {
                        return -205;
                    }
                    else
                    {
                        uk = ByteSearch.ReadDirectoryEntries(Device, Offset, Flags, Size, xv, ref uj);
                        if (uk != 0)
                        {
                            ByteSearch.ReleaseObject(xv);
                            return uk;
                        }
                        else
                        {
                            Children = new List<ArchiveEntry>((int)uj);
                            for (uint v = 0; v < uj; ++v)
                            {
                                ZipEntry wv = new ZipEntry();
                                // One failing header empties the list and returns that error.
                                // Children stays non-null.
                                uk = wv.LoadFromZipHeader(ref xv.Items[xv.Start + v], v);
                                if (uk != 0)
                                {
                                    Children.Clear();
                                    ByteSearch.ReleaseObject(xv);
                                    return uk;
                                }

                                Children.Add(wv);
                            }

                            ByteSearch.ReleaseObject(xv);
                            return 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The child's Offset, Flags and Size come from the entry's Flags, Method and Size fields.
        /// </summary>
        public virtual IArchiveNode GetEntry(uint u)
        {
            ZipEntry v = ((ZipEntry)Children[(int)u]);
            ExtendedVolumeNode wv = new ExtendedVolumeNode();
            wv.Device = Device;
            wv.Offset = v.Flags;
            wv.Flags = v.Method;
            wv.Size = v.Size;
            wv.Children = null;
            wv.Label = v.GetName();
            v.Parent = wv;
            return wv;
        }

        public virtual string GetPath()
        {
            return Label;
        }

        public virtual int IndexOf(ArchiveEntry su)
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
        /// Chunked copy with the same return codes and progress reporting as
        /// VolumeNode.ExtractEntry. The total here is a 64-bit size.
        /// </summary>
        public virtual int ExtractEntry(System.IO.FileStream stm, ArchiveEntry su, BufferPointer ti, uint size, QuestionProgressDialog.ContinueFunc proc, object obj)
        {
            ZipEntry v = (ZipEntry)su;
            ulong u = v.Size;
            ClusterRange staff;
            staff = new ClusterRange();
            Entry2 di = ByteSearch.CreateReadState();
            if (di == null)
                return -205;
            ByteSearch.ResetReadState(Device, di);
            int k = ByteSearch.SeekFile(Device, di, v.Flags, v.Method, v.Size);
            if (k == 0)
            {
                ByteSearch.InitChunkCursor(ref staff, size, 0, u);
                while (ByteSearch.HasChunkRemaining(ref staff) != 0)
                {
                    k = ByteSearch.ReadFileData(Device, di, staff.ChunkLength, ti);
                    if (k != 0)
                        break;

                    try
                    {
                        ti.WriteTo(stm, (int)staff.ChunkLength);
                    }
                    catch (Exception)
                    {
                        k = -203;
                        break;
                    }

                    if (!proc((ulong)staff.ChunkIndex * (ulong)staff.ChunkSize, u, obj))
                    {
                        k = 1;
                        break;
                    }

                    ByteSearch.AdvanceChunkCursor(ref staff);
                }
                if (k == 0)
                {
                    if (!proc(u, u, obj))
                    {
                        k = 1;
                    }
                    else
                    {
                        k = 0;
                    }
                }
            }
            ByteSearch.ReleaseReadState(Device, di);
            ByteSearch.ReleaseObject(di);
            return k;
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

    /// <summary>
    /// Directory node read through a session. It uses the same lazy two-pass child loading as the
    /// other node types.
    /// </summary>
    class PartitionNode : IArchiveNode
    {
        public SessionState Device;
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
                PageSpan2 yw = PageSpan2.FromValue(null);
                ulong wj = 0;
                // The first pass passes an empty span to get only the count in wj.
                int wk = ByteSearch.DecodeBlock(Device, ItemId, yw, ref wj);
                if (wk != 0)
                {
                    return wk;
                }
                else
                {
                    PageSpan2 xw = new PageSpan2((uint)wj);
                    PageSpan2 ww = xw;
                    if (PageSpan2.IsEqual(ww, null))
                    {
                        return -205;
                    }
                    else
                    {
                        wk = ByteSearch.DecodeBlock(Device, ItemId, ww, ref wj);
                        if (wk != 0)
                        {
                            ByteSearch.ReleaseObject(ww);
                            return wk;
                        }
                        else
                        {
                            Children = new List<ArchiveEntry>((int)wj);
                            for (uint x = 0; x < wj; ++x)
                            {
                                HfsEntry vw = new HfsEntry();
                                // A failed sector load clears the list and returns that error
                                // code.
                                wk = vw.LoadFromSector(ref ww.Pages[ww.Offset + x], x);
                                if (wk != 0)
                                {
                                    Children.Clear();
                                    ByteSearch.ReleaseObject(ww);
                                    return wk;
                                }

                                Children.Add(vw);
                            }

                            ByteSearch.ReleaseObject(ww);
                            return 0;
                        }
                    }
                }
            }
        }

        public virtual IArchiveNode GetEntry(uint u)
        {
            HfsEntry v = ((HfsEntry)Children[(int)u]);
            PartitionNode vw = new PartitionNode();
            vw.Device = Device;
            // The entry's Crc value becomes the child's ItemId.
            vw.ItemId = v.Crc;
            vw.Children = null;
            vw.Label = v.GetName();
            v.Parent = vw;
            return vw;
        }

        public virtual string GetPath()
        {
            return Label;
        }

        /// <summary>
        /// Returns the nonzero code from ReadBlockHeader, or 0.
        /// </summary>
        public virtual int IndexOf(ArchiveEntry su)
        {
            HfsEntry v = (HfsEntry)su;
            int u = ByteSearch.ReadBlockHeader(Device, v.Crc);
            if (u != 0)
                return u;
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

        /// <summary>
        /// Chunked copy with the same return codes and progress reporting as the other ExtractEntry
        /// methods.
        /// </summary>
        public virtual int ExtractEntry(System.IO.FileStream stm, ArchiveEntry su, BufferPointer ti, uint size, QuestionProgressDialog.ContinueFunc proc, object obj)
        {
            HfsEntry v = (HfsEntry)su;
            ulong u = v.Size;
            ClusterRange staff;
            staff = new ClusterRange();
            Frame di = ByteSearch.CreateParserState();
            if (di == null)
                return -205;
            ByteSearch.ResetParserState(Device, di);
            int k = ByteSearch.OpenHfsFork(Device, di, v.Crc);
            if (k == 0)
            {
                ByteSearch.InitChunkCursor(ref staff, size, 0, u);
                while (ByteSearch.HasChunkRemaining(ref staff) != 0)
                {
                    k = ByteSearch.CopyDataBlocks(Device, di, staff.ChunkLength, ti);
                    if (k != 0)
                        break;

                    try
                    {
                        ti.WriteTo(stm, (int)staff.ChunkLength);
                    }
                    catch (Exception)
                    {
                        k = -203;
                        break;
                    }

                    if (!proc((ulong)staff.ChunkIndex * (ulong)staff.ChunkSize, u, obj))
                    {
                        k = 1;
                        break;
                    }

                    ByteSearch.AdvanceChunkCursor(ref staff);
                }
                if (k == 0)
                {
                    if (!proc(u, u, obj))
                    {
                        k = 1;
                    }
                    else
                    {
                        k = 0;
                    }
                }
            }
            ByteSearch.DisposeParserState(Device, di);
            ByteSearch.ReleaseObject(di);
            return k;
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
        /// Frees the session. Device is null afterwards.
        /// </summary>
        public virtual void Refresh()
        {
            ByteSearch.CloseHfsVolume(Device);
            ByteSearch.ReleaseObject(Device);
            Device = null;
        }
    }
}
