using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

using Marshal = System.Runtime.InteropServices.Marshal;


namespace PtxUtils.UI
{
    // This is a "frameless" version of our EnterTextBox (which is a fully featured
    // TextBox but with a frame around it).
    // It uses WM_PAINT to cover the frame with a bitmap of the TextBox.
    public class AeroTextBox : EnterTextBox
    {
        private const int WM_PAINT = 0x000F;

        protected override void WndProc(ref Message m)
        {
            // The normal painting has to finish first, so the bitmap drawn afterwards lands on top
            // of the frame.
            base.WndProc(ref m);

            // Covers the original Frame of the TextBox
            if (m.Msg == WM_PAINT)
            {
                RedrawBoxAsBitmap();
            }
        }


        // This function TAKES TIME!
        // Creates a Bitmap of current Textbox geometry
        // and positions it, to cover the original Frame
        private void RedrawBoxAsBitmap()
        {
            // An empty client area leaves nothing to cover, and a zero-sized Bitmap cannot be
            // created.
            if (this.ClientRectangle.Width == 0 || this.ClientRectangle.Height == 0)
            {
                return;
            }
            using (Bitmap something = new Bitmap(this.Width, this.Height))
            {
                this.DrawToBitmap(something, this.ClientRectangle);
                using (Graphics g = this.CreateGraphics())
                {
                    // Drawn one pixel up and left of the client origin, so the capture overlaps
                    // the frame edge.
                    g.DrawImage(something, new Point(-1, -1));
                }
            }
        }

        // Some events don't Invalidate by themselves...
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Invalidate queues a WM_PAINT, so the frame is covered again after each of these
            // events.
            this.Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.Invalidate();
        }
        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            this.Invalidate();
        }
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            this.Invalidate();
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Fires on every mouse move, so the costly bitmap redraw runs just as often.
            this.Invalidate();
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            this.Invalidate();
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.Invalidate();
        }
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            this.Invalidate();
        }
    }
}
