/*
 * A docking caption button that keeps private copies of its normal, hover and pressed bitmaps and
 * exposes them through the overridden image properties. Both constructors go through UpdateImages,
 * which replaces the copies and repaints; the parameterless one uses a shared red 16x16
 * placeholder and sizes itself to it.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace Paratext.Base.Themes.DockingTheme
{
    public class ParatextCaptionButton : InertButtonBase
    {
        static readonly Image dummyImage;

        static ParatextCaptionButton()
        {
            // Created once for the type and shared by every placeholder button.
            dummyImage = new Bitmap(16, 16, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(dummyImage))
            using (SolidBrush brush = new SolidBrush(Color.Red))
                g.FillRectangle(brush, 0, 0, dummyImage.Width, dummyImage.Height);
        }

        public ParatextCaptionButton()
        {
            UpdateImages(dummyImage, dummyImage, dummyImage);
            Size = new Size(dummyImage.Width, dummyImage.Height);
        }

        public ParatextCaptionButton(Image image, Image hoverImage, Image pressImage)
        {
            UpdateImages(image, hoverImage, pressImage);
        }

        public bool IsMouseOver => base.IsMouseOver;

        public override Bitmap Image => image;


        public override Bitmap HoverImage => hoverImage;


        public override Bitmap PressImage => pressImage;

        Bitmap image;
        Bitmap hoverImage;
        Bitmap pressImage;

        public void UpdateImages(Image newImage, Image newHoverImage, Image newPressImage)
        {
            image?.Dispose();
            hoverImage?.Dispose();
            pressImage?.Dispose();

            image = new Bitmap(newImage);
            // Only the hover image may be null, leaving HoverImage null.
            if (newHoverImage != null)
                hoverImage = new Bitmap(newHoverImage);
            else
                hoverImage = null;
            pressImage = new Bitmap(newPressImage);

            // Repaints immediately so the new images show.
            this.Refresh();
        }
    }
}
