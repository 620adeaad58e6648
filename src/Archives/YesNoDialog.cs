/*
 * Small fixed confirmation dialog with a message looked up from resources and Yes and No buttons.
 * Each button sets DialogResult, which closes the dialog when shown modally, and Enter picks Yes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Archives
{
    class YesNoDialog : Form
    {
        public YesNoDialog()
        {
            bool bHasComponentsBeenInizialized = false;
            try
            {
                this.InitializeComponent();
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

        private void InitializeComponent()
        {
            Text = "NHC";

            Size kSize = new Size(YesNoDialog.ToPixel(18), YesNoDialog.ToPixel(9));
            this.Size = kSize;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;

            Label pYndMessageLabel = ControlFactory.CreateLabel(1, 1, 16, 2, "YndMessageLabel", 0);
            Button pYndYesButton = ControlFactory.CreateButton(1, 4, 7, 2, "YndYesButton", 1);
            pYndYesButton.Click += new EventHandler(this.YndYesButton_Click);
            Button pYndNoButton = ControlFactory.CreateButton(9, 4, 7, 2, "YndNoButton", 2);
            pYndNoButton.Click += new EventHandler(this.YndNoButton_Click);

            this.Controls.Add(pYndMessageLabel);
            this.Controls.Add(pYndYesButton);
            this.Controls.Add(pYndNoButton);

            this.AcceptButton = pYndYesButton;
        }

        /// <summary>
        /// ProgressDialog treats Yes from this button as confirming the cancel.
        /// </summary>
        private void YndYesButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Yes;
        }

        private void YndNoButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.No;
        }

        static int ToPixel(int nNum)
        {
            return nNum * 12;
        }
    }
}
