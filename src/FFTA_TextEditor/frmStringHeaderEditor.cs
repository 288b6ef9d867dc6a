/*
 * Dialog that shows a 16-bit string header as two hex bytes, low byte first, and lets the user set
 * or clear its 0x0002 bit; the caller reads ReturnHeader after OK.
 */
using System;
using System.Windows.Forms;

namespace FFTA_TextEditor
{
    public partial class frmStringHeaderEditor : Form
    {
        private ushort returnHeader;

        public frmStringHeaderEditor(ushort header)
        {
            returnHeader = header;

            InitializeComponent();

            SetHeaderLabel();

            // Check if header value has LZSS mask
            chkLZSS.Checked = ((returnHeader & 0x0002) != 0);
        }

        // Getters
        public ushort ReturnHeader { get => returnHeader; }

        private void frmStringHeaderEditor_Load(object sender, EventArgs e)
        {

        }

        private void SetHeaderLabel()
        {
            // Low byte first: 0x1A02 shows as "02 1A".
            lblHexHeader.Text = returnHeader.ToString("X4").Substring(2, 2) + " " + returnHeader.ToString("X4").Substring(0, 2);
        }

        private void btnOkay_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void chkLZSS_CheckedChanged(object sender, EventArgs e)
        {
            // Only bit 0x0002 changes; unchecking the box turns 0x1A02 into 0x1A00.
            returnHeader = (ushort)((returnHeader & 0xFFFD) + (chkLZSS.Checked ? 0x0002 : 0x0000));

            SetHeaderLabel();
        }
    }
}
