/*
 * Builds a fixed-size modal box from resource text and a bitmap: an icon, three labels and an OK
 * button, laid out on a grid that intDialogUnit scales. Clicking OK, or pressing Enter through
 * AcceptButton, sets DialogResult to OK, and that closes the modal dialog.
 */
using System;
using System.Windows.Forms;

namespace Archives
{
    class AboutDialog : Form
    {
        public AboutDialog()
        {
            // disp becomes true only after every control has been added. If any step throws, the
            // finally block disposes the half-built form before the exception leaves the
            // constructor.
            bool disp = false;
            try
            {
                Text = ResourceLookup.GetText("AdCaption");
                Size = new System.Drawing.Size(intDialogUnit(20), intDialogUnit(13));
                FormBorderStyle = FormBorderStyle.FixedDialog;
                StartPosition = FormStartPosition.CenterParent;
                ShowInTaskbar = false;

                PictureBox appIcon = new PictureBox();
                appIcon.Location = new System.Drawing.Point(
                    intDialogUnit(1), intDialogUnit(2));
                appIcon.Size = new System.Drawing.Size(32, 32);
                appIcon.Image = ResourceLookup.GetBitmap("NortaraBitmap");
                appIcon.TabIndex = 0;

                Label appName = ControlFactory.CreateLabel(5, 1, 11, 2, "AdNameLabel", 1);
                Label copyright = ControlFactory.CreateLabel(5, 3, 15, 2, "AdCopyrightLabel", 2);
                Label mail = ControlFactory.CreateLabel(5, 5, 11, 2, "AdMailLabel", 3);

                Button okBtn = ControlFactory.CreateButton(7, 8, 6, 2, "AdOkButton", 4);
                okBtn.Click += okButtonClick;

                Controls.Add(appIcon);
                Controls.Add(appName);
                Controls.Add(copyright);
                Controls.Add(mail);
                Controls.Add(okBtn);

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

        private void okButtonClick(Object ob, EventArgs ea)
        {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Converts grid units to pixels at 12 per unit, so the 20 by 13 form size becomes 240 by
        /// 156.
        /// </summary>
        private static int intDialogUnit(int i)
        {
            return i * 12;
        }
    }
}
