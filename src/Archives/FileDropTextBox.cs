/*
 * TextBox that accepts files dragged onto it: DragEnter allows a copy only when the data carries a
 * file list, and DragDrop puts the first dropped path into Text.
 */
using System.Windows.Forms;

namespace Archives
{
    class FileDropTextBox : TextBox
    {
        public FileDropTextBox()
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
            this.AllowDrop = true;
            this.DragDrop += new DragEventHandler(this.FileDropTextBox_DragDrop);
            this.DragEnter += new DragEventHandler(this.FileDropTextBox_DragEnter);
        }

        private void FileDropTextBox_DragDrop(object sender, DragEventArgs e)
        {
            // Drops without a file list leave the text unchanged.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] sFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
                // Assign the first file name to the text box.
                this.Text = sFiles[0];
            }
        }

        /// <summary>
        /// Setting Effect to None shows the no-drop cursor, and DragDrop is not raised for that
        /// drag.
        /// </summary>
        private void FileDropTextBox_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }
    }
}
