/*
 * Three helpers for disk input. OpenDisk creates a pending cursor, resets it, and acquires it
 * through AcquireCell when mbr is nonzero or AcquireHandle otherwise. It keeps the cursor only if
 * it reports allocated clusters; each failure shows a resource message, releases what was created
 * and returns null. SectorAddressDialog is filled by setting its public fields and calling
 * ShowAddressDialog, and the caller reads the same fields back after OK. HexEditDialog turns one
 * line of text into a zero-padded 16-byte Data buffer.
 */
using System;
using System.Windows.Forms;
using App.Bytes;
using Buffers;

namespace Archives
{
    class DiskOpener
    {
        public static Buffers.Cursor OpenDisk(Tag ctx, byte mbr)
        {
            // A null cursor means nothing was created, so there is nothing to release before
            // returning.
            Buffers.Cursor bhdc = ByteSearch.CreatePending();
            if (bhdc == null)
            {
                MessageBox.Show(ResourceLookup.GetText("SuMessage1"));
                return null;
            }

            ByteSearch.ResetPending(bhdc);
            int r;
            if (mbr != 0)
            {
                r = ByteSearch.AcquireCell(bhdc, ctx);
            }
            else
            {
                r = ByteSearch.AcquireHandle(bhdc, ctx);
            }
            if (r != 0)
            {
                MessageBox.Show(ResourceLookup.GetText("SuMessage1"));
                ByteSearch.ReleaseObject(bhdc);
                return null;
            }

            // A zero cluster count is refused even though acquisition succeeded. The cursor is
            // released here because it will not reach the caller.
            uint ix = ByteSearch.CountAllocatedClusters(bhdc);
            if (ix == 0)
            {
                MessageBox.Show(ResourceLookup.GetText("SuMessage2"));
                ByteSearch.ReleaseObject(bhdc);
                return null;
            }

            // On success the cursor leaves this method still acquired; nothing here releases it.
            return bhdc;
        }
    }

    class SectorAddressDialog : DialogBase
    {
        /// <summary>
        /// These five fields are the dialog's input and output. ShowAddressDialog copies them into
        /// the controls, and okButtonClick writes parsed values back only when the user confirms.
        /// </summary>
        public UInt32 OffsetValue = 0;
        public UInt32 SectorNumber = 0;
        public UInt32 HeadNumber = 0;
        public UInt32 SectorIndex = 0;
        public UInt32 BytesPerSector = 0;
        TextBox headItem;
        TextBox pcstItem;
        TextBox headsItem;
        TextBox sectorsItem;
        ComboBox bpsCombo;

        public SectorAddressDialog()
        {
            // Set last in the try block. If building any control throws, the finally block
            // disposes the partly built form.
            bool disp = false;

            try
            {
                Text = ResourceLookup.GetText("BhdidCaption");
                Size = new System.Drawing.Size(
                    ScaleX(27) - 8, ScaleY(20) + 12);
                FormBorderStyle = FormBorderStyle.FixedDialog;
                StartPosition = FormStartPosition.CenterParent;
                ShowInTaskbar = false;

                Label hoff = ControlFactory.CreateLabel(1, 1, 11, 2,
                            "BhdidOffsetLabel", 0);
                headItem = ControlFactory.CreateDigitsTextBox(13, 1, 12, 2, 1);
                Label pcst = ControlFactory.CreateLabel(1, 4, 11, 2,
                            "BhdidSectorNumLabel", 2);
                pcstItem = ControlFactory.CreateDigitsTextBox(13, 4, 12, 2, 3);
                Label hs = ControlFactory.CreateLabel(1, 7, 11, 2,
                            "BhdidHeadLabel", 4);
                headsItem = ControlFactory.CreateDigitsTextBox(13, 7, 12, 2, 5);
                Label scts = ControlFactory.CreateLabel(1, 10, 11, 2,
                            "BhdidSectorLabel", 6);
                sectorsItem = ControlFactory.CreateDigitsTextBox(13, 10, 12, 2, 7);
                Label bpss = ControlFactory.CreateLabel(1, 13, 11, 2,
                            "BhdidBytesPerSectorLabel", 8);
                bpsCombo = ControlFactory.CreateComboBox(13, 13, 12, 2, 9);
                Button okBtn = ControlFactory.CreateButton(10, 16, 7, 2,
                    "OkButton", 10);
                okBtn.Click += okButtonClick;
                Button cancelBtn = ControlFactory.CreateButton(18, 16, 7, 2,
                    "CancelButton", 11);
                cancelBtn.Click += cancelButtonClick;
                Controls.Add(hoff);
                Controls.Add(headItem);
                Controls.Add(pcst);
                Controls.Add(pcstItem);
                Controls.Add(hs);
                Controls.Add(headsItem);
                Controls.Add(scts);
                Controls.Add(sectorsItem);
                Controls.Add(bpss);
                Controls.Add(bpsCombo);
                Controls.Add(okBtn);
                Controls.Add(cancelBtn);

                // Fills the combo with 1 << t for t from 7 to 11, which gives 128, 256, 512, 1024
                // and 2048. Item index k therefore holds 1 << (k + 7).
                for (int t = 7; t < 12; ++t)
                {
                    uint size = (uint)(1 << t);
                    String str;
                    str = size.ToString();
                    bpsCombo.Items.Add(str);
                }
                AcceptButton = okBtn;
                disp = true;
            }
            finally
            {
                if (!disp)
                {
                    Dispose(true);
                }
            }
        }

        public DialogResult ShowAddressDialog(System.Windows.Forms.IWin32Window f)
        {
            uint hpos = OffsetValue;
            headItem.Text = hpos.ToString();
            uint nsct = SectorNumber;
            pcstItem.Text = nsct.ToString();
            uint hd = HeadNumber;
            headsItem.Text = hd.ToString();
            uint sec = SectorIndex;
            sectorsItem.Text = sec.ToString();
            // Index 2 (512) is the fallback when BytesPerSector matches no item, including its
            // initial 0. A value of 1024 gives t = 10 and index 3.
            int i = 2;
            for (int t = 7; t < 12; ++t)
            {
                uint size = (uint)(1 << t);
                if (size == BytesPerSector)
                {
                    i = t - 7;
                }
            }
            bpsCombo.SelectedIndex = i;

            DialogResult dr = ShowDialog(f);
            return dr;
        }

        private void okButtonClick(Object ob, EventArgs ea)
        {
            // Fields are parsed top to bottom. The first text that uint.Parse rejects (empty, not
            // a number, or outside the uint range) gets focus and selection, and the handler
            // returns without setting DialogResult, so the dialog stays open. Fields parsed before
            // the failure keep their new values.
            try
            {
                OffsetValue = uint.Parse(headItem.Text);
            }
            catch (Exception)
            {
                headItem.Focus();
                headItem.SelectAll();
                return;
            }
            try
            {
                SectorNumber = uint.Parse(pcstItem.Text);
            }
            catch (Exception)
            {
                pcstItem.Focus();
                pcstItem.SelectAll();
                return;
            }
            try
            {
                HeadNumber = uint.Parse(headsItem.Text);
            }
            catch (Exception)
            {
                headsItem.Focus();
                headsItem.SelectAll();
                return;
            }
            try
            {
                SectorIndex = uint.Parse(sectorsItem.Text);
            }
            catch (Exception)
            {
                sectorsItem.Focus();
                sectorsItem.SelectAll();
                return;
            }
            // Reverses the combo mapping: selected index 3 gives 1 << 10 = 1024.
            BytesPerSector = (uint)(1 << (bpsCombo.SelectedIndex + 7));
            DialogResult = DialogResult.OK;
        }

        private void cancelButtonClick(Object ob, EventArgs ea)
        {
            DialogResult = DialogResult.Cancel;
        }
    }

    class HexEditDialog : DialogBase
    {
        /// <summary>
        /// Allocated at 16 bytes. After OK it holds the encoded text followed by zero bytes.
        /// </summary>
        public BufferPointer Data;

        TextBox tagItem;
        /// <summary>
        /// Holds the text from the most recent OK click, whether it was rejected or not, and
        /// refills the box on the next ShowHexDialog.
        /// </summary>
        string tagStr;

        public HexEditDialog()
        {
            bool disp = false;

            try
            {
                Data = new BufferPointer(16U);
                tagStr = "";
                Size = new System.Drawing.Size(
                    ScaleX(27) - 8, ScaleY(8) + 12);
                FormBorderStyle = FormBorderStyle.FixedDialog;
                StartPosition = FormStartPosition.CenterParent;
                ShowInTaskbar = false;

                tagItem = ControlFactory.CreateTextBox(1, 1, 24, 2, 0);
                Button okBtn = ControlFactory.CreateButton(10, 4, 7, 2,
                    "OkButton", 1);
                okBtn.Click += okButtonClick;
                Button cancelBtn = ControlFactory.CreateButton(18, 4, 7, 2,
                    "CancelButton", 2);
                cancelBtn.Click += cancelButtonClick;
                Controls.Add(tagItem);
                Controls.Add(okBtn);
                Controls.Add(cancelBtn);

                AcceptButton = okBtn;
                CancelButton = cancelBtn;
                disp = true;
            }
            finally
            {
                if (!disp)
                {
                    Dispose(true);
                }
            }
        }

        public DialogResult ShowHexDialog(IWin32Window f)
        {
            tagItem.Text = tagStr;
            DialogResult dr = ShowDialog(f);
            return dr;
        }

        private void okButtonClick(Object ob, EventArgs ea)
        {
            tagStr = tagItem.Text;
            NativeString tg = new NativeString(tagStr, NativeString.EncodingKind);
            // Text that encodes to more than 16 bytes is refused and the dialog stays open. The
            // limit is measured in encoded bytes, not characters.
            if (tg.ByteLength > 16)
            {
                tagItem.Focus();
                tagItem.SelectAll();
                return;
            }

            // Copies the encoded bytes, then zeroes the rest. A 5-byte tag fills bytes 0 to 4 and
            // zeroes the 11 bytes from 5 to 15; a 16-byte tag leaves nothing to fill.
            BufferPointer.CopyFromBytes(ref tg.Bytes, ref Data, (int)(tg.ByteLength));
            BufferPointer.Fill(BufferPointer.Add(ref Data, (int)(tg.ByteLength)), 0, 16 - (int)(tg.ByteLength));
            DialogResult = DialogResult.OK;
        }

        private void cancelButtonClick(Object ob, EventArgs ea)
        {
            // Cancel leaves Data with whatever it held before.
            DialogResult = DialogResult.Cancel;
        }
    }
}
