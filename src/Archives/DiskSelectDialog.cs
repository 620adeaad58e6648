/*
 * Modal dialog that shows the disks from DiskChainReader as a tree, nesting each entry under the
 * entry at its ParentIndex. It reports the chosen list index in SelectedIndex when OK is pressed
 * with a node selected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Archives
{
    class DiskSelectDialog : Form
    {
        public uint SelectedIndex;
        private TreeView pTV;

        public DiskSelectDialog(List<DiskChainReader.DiskEntry> pVdiList)
        {
            bool bHasComponentsBeenInizialized = false;
            try
            {
                this.InitializeComponent(pVdiList);
                bHasComponentsBeenInizialized = true;
            }
            finally
            {
                if (!bHasComponentsBeenInizialized)
                {
                    this.Dispose(true);
                }
            }
        }

        private void InitializeComponent(List<DiskChainReader.DiskEntry> pVdiList)
        {
            Text = ResourceLookup.GetText("VbsfdOkTitle");

            Size kSize = new Size(DiskSelectDialog.ToPixel(31), DiskSelectDialog.ToPixel(25));
            this.Size = kSize;
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.StartPosition = FormStartPosition.CenterParent;

            this.pTV = new TreeView();
            Point kPoint = new Point(DiskSelectDialog.ToPixel(1), DiskSelectDialog.ToPixel(1));
            this.pTV.Location = kPoint;
            Size kTVSize = new Size(DiskSelectDialog.ToPixel(28), DiskSelectDialog.ToPixel(18));
            this.pTV.Size = kTVSize;
            this.pTV.TabIndex = 0;
            this.pTV.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);

            Button VbsfdOkButton = ControlFactory.CreateButton(14, 22, 7, 2, "VbsfdOkButton", 1);
            VbsfdOkButton.Anchor = (AnchorStyles.Right | AnchorStyles.Bottom);
            VbsfdOkButton.Click += new EventHandler(this.VbsfdOkButton_Click);
            Button VbsfdCancelButton = ControlFactory.CreateButton(22, 22, 7, 2, "VbsfdCancelButton", 2);
            VbsfdCancelButton.Anchor = (AnchorStyles.Right | AnchorStyles.Bottom);
            VbsfdCancelButton.Click += new EventHandler(this.VbsfdCancelButton_Click);

            this.Controls.Add(this.pTV);
            this.Controls.Add(VbsfdOkButton);
            this.Controls.Add(VbsfdCancelButton);

            this.AcceptButton = VbsfdOkButton;
            this.CancelButton = VbsfdCancelButton;

            TreeNode[] pVdiNodes = new TreeNode[pVdiList.Count];
            for (int i = 0; i < pVdiList.Count; ++i)
            {
                DiskChainReader.DiskEntry pVdi = pVdiList[i];

                Buffers.NativeString pVdiPath = new Buffers.NativeString();
                Buffers.BytePointer pVdiSysPath = Buffers.BufferPointer.ToBytePointer(ref pVdi.diskId);
                App.Bytes.ByteSearch.AssignBytes(ref pVdiPath, pVdiSysPath);

                TreeNode pVdiNode = new TreeNode();
                pVdiNode.Text = pVdiPath.ToText();
                pVdiNode.Tag = i;

                if (pVdi.ParentIndex == uint.MaxValue)
                {
                    this.pTV.Nodes.Add(pVdiNode);
                }
                else
                {
                    pVdiNodes[pVdi.ParentIndex].Nodes.Add(pVdiNode);
                }

                pVdiNodes[i] = pVdiNode;
            }

            this.pTV.ExpandAll();
        }

        /// <summary>
        /// With no node selected OK does nothing and the dialog stays open; each node's Tag holds
        /// its list index as an int.
        /// </summary>
        private void VbsfdOkButton_Click(object sender, EventArgs e)
        {
            TreeNode pNode = this.pTV.SelectedNode;
            if (pNode == null)
            {
                return;
            }

            this.SelectedIndex = (uint)(int)pNode.Tag;
            this.DialogResult = DialogResult.OK;
        }

        private void VbsfdCancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        static int ToPixel(int iNum)
        {
            return iNum * 12;
        }
    }
}
