using System;
using System.Windows.Forms;

namespace ASCOM.RenlaBex
{
    /// <summary>
    /// Setup dialog of the filter wheel: the id of the camera whose wheel is used.
    /// </summary>
    public partial class WheelSetupDialogForm : Form
    {
        public WheelSetupDialogForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The text in the camera id box, read by DoSetupDialog after the dialog closes.
        /// </summary>
        public string CameraIdText
        {
            get { return textBoxCameraID.Text; }
        }
    }
}
