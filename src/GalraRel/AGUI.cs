using System.Drawing;
using System.Windows.Forms;

namespace DradaTo.GalraRel
{
    class AGUI
    {
        public static void winform_top(Form frm)
        {
            frm.TopMost = true;
        }

        /// <summary>
        /// Places the form at the top-right corner of the primary screen's working area.
        /// </summary>
        public static void apply_frm__startup_topright(Form frm)
        {
            Rectangle wa = Screen.PrimaryScreen.WorkingArea;
            frm.StartPosition = FormStartPosition.Manual;
            frm.Location = new Point(wa.Right - frm.Width, wa.Top);
        }

        public static void apply_frm__dialog(Form frm)
        {
            frm.FormBorderStyle = FormBorderStyle.FixedDialog;
            frm.MaximizeBox = false;
            frm.MinimizeBox = false;
        }
    }
}
