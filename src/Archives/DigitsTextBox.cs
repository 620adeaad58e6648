/*
 * A TextBox that keeps only ASCII digits: every text change runs a regex that removes all other
 * characters and writes the result back.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace Archives
{
    class DigitsTextBox : TextBox
    {
        public DigitsTextBox()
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
            this.TextChanged += new EventHandler(this.DigitsTextBox_TextChanged);
        }

        private void DigitsTextBox_TextChanged(object sender, EventArgs e)
        {
            String sText = this.Text;
            Regex myRegex = new Regex(@"[^0-9]+");
            String sNum = myRegex.Replace(sText, "");
            // Pasting "12-a3" leaves "123"; writing back raises TextChanged again, and that second
            // pass finds nothing to strip and stops.
            if (sText != sNum)
            {
                this.Text = sNum;
            }
        }
    }
}
