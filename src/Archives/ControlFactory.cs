/*
 * Builds WinForms controls placed on a coarse layout grid. Each factory method turns grid units
 * into pixels through ToPixelX and ToPixelY, then sets location, size and tab order. For captioned
 * controls it looks the caption up through ResourceLookup.GetText, using the passed string as a
 * key. The dialogs call these methods from their InitializeComponent, then add the returned
 * controls to their own Controls collection and wire events themselves. CreateSeparator is the
 * exception and takes raw pixel values.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Archives
{
    class ControlFactory
    {
        /// <summary>
        /// One horizontal grid unit is 12 pixels, so a grid X of 14 becomes 168 pixels; widths use
        /// the same factor.
        /// </summary>
        public static int ToPixelX(int nNum)
        {
            return nNum * 12;
        }

        /// <summary>
        /// Vertical units are 11 pixels, one less than horizontal, so a button made with height 2
        /// is 22 pixels tall while its width of 7 is 84 pixels.
        /// </summary>
        public static int ToPixelY(int nNum)
        {
            return nNum * 11;
        }

        /// <summary>
        /// Grid example: CreateLabel(2, 5, 11, 2, ...) yields a label at (24, 55) sized 132 by 22
        /// pixels.
        /// </summary>
        public static Label CreateLabel(int nPosX, int nPosY, int nSizeW
            , int nSizeH, string sText, int nTabIndex)
        {
            Label pLabel = new Label();
            Point pLocation = new Point(ControlFactory.ToPixelX(nPosX)
                        , ControlFactory.ToPixelY(nPosY));
            pLabel.Location = pLocation;
            Size pSize = new Size(ControlFactory.ToPixelX(nSizeW)
                        , ControlFactory.ToPixelY(nSizeH));
            pLabel.Size = pSize;
            // A null sText leaves the label without text and skips the resource lookup; no other
            // factory method here makes that check.
            if (sText != null)
            {
                pLabel.Text = ResourceLookup.GetText(sText);
            }
            pLabel.TextAlign = ContentAlignment.MiddleLeft;
            pLabel.TabIndex = nTabIndex;

            return pLabel;
        }

        public static Button CreateButton(int nPosX, int nPosY, int nSizeW
            , int nSizeH, string sText, int nTabIndex)
        {
            Button pButton = new Button();
            Point pLocation = new Point(ControlFactory.ToPixelX(nPosX), ControlFactory.ToPixelY(nPosY));
            pButton.Location = pLocation;
            Size pSize = new Size(ControlFactory.ToPixelX(nSizeW), ControlFactory.ToPixelY(nSizeH));
            pButton.Size = pSize;
            // sText is a resource key, not display text; the caption is whatever GetText returns
            // for it.
            pButton.Text = ResourceLookup.GetText(sText);
            // TabStop is set explicitly so the button is reachable by Tab at position nTabIndex.
            pButton.TabStop = true;
            pButton.TabIndex = nTabIndex;

            return pButton;
        }

        public static TextBox CreateTextBox(int nPosX, int nPosY, int nSizeW
            , int nSizeH, int nTabIndex)
        {
            TextBox pTextBox = new TextBox();
            Point pLocation = new Point(ControlFactory.ToPixelX(nPosX), ControlFactory.ToPixelY(nPosY));
            pTextBox.Location = pLocation;
            Size pSize = new Size(ControlFactory.ToPixelX(nSizeW), ControlFactory.ToPixelY(nSizeH));
            pTextBox.Size = pSize;
            pTextBox.TabIndex = nTabIndex;

            return pTextBox;
        }

        /// <summary>
        /// Same geometry handling as CreateTextBox, but the returned box strips non-digit
        /// characters as the user types.
        /// </summary>
        public static DigitsTextBox CreateDigitsTextBox(int nPosX, int nPosY, int nSizeW
            , int nSizeH, int nTabIndex)
        {
            DigitsTextBox pTextBox = new DigitsTextBox();
            Point pLocation = new Point(ControlFactory.ToPixelX(nPosX), ControlFactory.ToPixelY(nPosY));
            pTextBox.Location = pLocation;
            Size pSize = new Size(ControlFactory.ToPixelX(nSizeW), ControlFactory.ToPixelY(nSizeH));
            pTextBox.Size = pSize;
            pTextBox.TabIndex = nTabIndex;

            return pTextBox;
        }

        public static FileDropTextBox CreateFileDropTextBox(int nPosX, int nPosY, int nSizeW
            , int nSizeH, int nTabIndex)
        {
            FileDropTextBox pTextBox = new FileDropTextBox();
            Point pLocation = new Point(ControlFactory.ToPixelX(nPosX), ControlFactory.ToPixelY(nPosY));
            pTextBox.Location = pLocation;
            Size pSize = new Size(ControlFactory.ToPixelX(nSizeW), ControlFactory.ToPixelY(nSizeH));
            pTextBox.Size = pSize;
            pTextBox.TabIndex = nTabIndex;

            return pTextBox;
        }

        public static RadioButton CreateRadioButton(int nPosX, int nPosY, int nSizeW
            , int nSizeH, string sText, int nTabIndex)
        {
            RadioButton pRadioButton = new RadioButton();
            Point pLocation = new Point(ControlFactory.ToPixelX(nPosX), ControlFactory.ToPixelY(nPosY));
            pRadioButton.Location = pLocation;
            Size pSize = new Size(ControlFactory.ToPixelX(nSizeW), ControlFactory.ToPixelY(nSizeH));
            pRadioButton.Size = pSize;
            pRadioButton.Text = ResourceLookup.GetText(sText);
            pRadioButton.TabStop = true;
            pRadioButton.TabIndex = nTabIndex;

            return pRadioButton;
        }

        public static ComboBox CreateComboBox(int nPosX, int nPosY, int nSizeW
            , int nSizeH, int nTabIndex)
        {
            ComboBox pComboBox = new ComboBox();
            Point pLocation = new Point(ControlFactory.ToPixelX(nPosX), ControlFactory.ToPixelY(nPosY));
            pComboBox.Location = pLocation;
            Size pSize = new Size(ControlFactory.ToPixelX(nSizeW), ControlFactory.ToPixelY(nSizeH));
            pComboBox.Size = pSize;
            // DropDownList restricts the box to its list items, so callers must fill Items for it
            // to offer any choice.
            pComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            pComboBox.TabIndex = nTabIndex;

            return pComboBox;
        }

        public static CheckBox CreateCheckBox(int nPosX, int nPosY, int nSizeW
            , int nSizeH, string sText, int nTabIndex)
        {
            CheckBox pCheckBox = new CheckBox();
            Point pLocation = new Point(ControlFactory.ToPixelX(nPosX), ControlFactory.ToPixelY(nPosY));
            pCheckBox.Location = pLocation;
            Size pSize = new Size(ControlFactory.ToPixelX(nSizeW), ControlFactory.ToPixelY(nSizeH));
            pCheckBox.Size = pSize;
            pCheckBox.Text = ResourceLookup.GetText(sText);
            pCheckBox.TabIndex = nTabIndex;

            return pCheckBox;
        }

        public static ProgressBar CreateProgressBar(int nPosX, int nPosY, int nSizeW
            , int nSizeH, int nTabIndex)
        {
            ProgressBar pProgressBar = new ProgressBar();
            Point pLocation = new Point(ControlFactory.ToPixelX(nPosX), ControlFactory.ToPixelY(nPosY));
            pProgressBar.Location = pLocation;
            Size pSize = new Size(ControlFactory.ToPixelX(nSizeW), ControlFactory.ToPixelY(nSizeH));
            pProgressBar.Size = pSize;
            pProgressBar.TabIndex = nTabIndex;

            return pProgressBar;
        }

        /// <summary>
        /// Coordinates and width are raw pixels here, not grid units; the 2-pixel-high label with a
        /// sunken 3D border draws as a horizontal rule.
        /// </summary>
        public static Label CreateSeparator(int nPosX, int nPosY, int nSizeW)
        {
            Label pLabel = new Label();
            Point pLocation = new Point(nPosX, nPosY);
            pLabel.Location = pLocation;
            Size pSize = new Size(nSizeW, 2);
            pLabel.Size = pSize;
            pLabel.BorderStyle = BorderStyle.Fixed3D;

            return pLabel;
        }
    }
}
