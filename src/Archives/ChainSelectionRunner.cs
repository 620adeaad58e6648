/*
 * Loads a chain of disk entries from sect, lets the user pick one in DiskSelectDialog, and runs
 * ByteSearch on that entry together with the diskIds of all its ancestors. A load failure returns
 * -206 with exist false. An empty chain also returns -206, but with exist true. Cancelling returns
 * 1. If InvokeWithCallback fails, ExecuteDefault is tried on the same entry and its code is
 * returned.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using App.Bytes;
using Buffers;

namespace Archives
{
    class ChainSelectionRunner
    {
        public static int RunChainSelection(Tag ctx, BytePointer sect, byte kmode,
            ref bool exist, IWin32Window pare)
        {
            exist = false;
            List<DiskChainReader.DiskEntry> liBhdr = new List<DiskChainReader.DiskEntry>();
            if (!DiskChainReader.LoadDiskChain(sect, liBhdr))
            {
                return -206;
            }
            exist = true;
            if (liBhdr.Count == 0)
            {
                return -206;
            }

            DiskSelectDialog selector = new DiskSelectDialog(liBhdr);
            using (selector)
            {
                if (selector.ShowDialog(pare) != DialogResult.OK)
                {
                    return 1;
                }

                List<BytePointer> lix = new List<BytePointer>();
                DiskChainReader.DiskEntry node = liBhdr[(int)selector.SelectedIndex];
                uint tx = node.ParentIndex;
                // Follows ParentIndex until it reaches 0xffffffff. If the pick has parent 2 and
                // entry 2 has parent 0, whose parent is 0xffffffff, lix holds entry 2 and then
                // entry 0.
                while (tx != 0xffffffff)
                {
                    DiskChainReader.DiskEntry nx = liBhdr[(int)tx];
                    BytePointer gx = BufferPointer.ToBytePointer(ref nx.diskId);
                    lix.Add(gx);
                    tx = nx.ParentIndex;
                }
                ElementSpan bd = new ElementSpan(lix.ToArray(), 0);

                BytePointer sf = BufferPointer.ToBytePointer(ref node.diskId);
                int r = ByteSearch.InvokeWithCallback(ctx, sf, kmode, (uint)lix.Count, bd);
                if (r == 0)
                {
                    return 0;
                }

                BytePointer tf = BufferPointer.ToBytePointer(ref node.diskId);
                r = ByteSearch.ExecuteDefault(ctx, tf, kmode);
                if (r != 0)
                {
                    return r;
                }
            }
            return 0;
        }
    }

    class EmptyHelper
    {
    }
}
