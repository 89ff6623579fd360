using System;

namespace Paratext.Base.ScriptureEditor
{
    /// <summary>
    /// Holds data for the a Button to appear in the ButtonPane
    /// </summary>
    public struct ButtonData
    {
        /// <summary>The short name of the panel</summary>
        public string Name;
        /// <summary>The image file name</summary>
        public string Image;
        /// <summary>The width of the panel (whole thing)</summary>
        public int Width;
        /// <summary>The height of the panel (whole thing)</summary>
        public int Height;
        /// <summary>The offset of the image from the top for "OnMouseMove"style images</summary>
        public int Offset;
        /// <summary>
        /// MoveEvent handles the mouse move events for mouse-over buttons
        /// </summary>
        public EventHandler MoveEvent;

        /// <summary>
        /// Constructor for a ButtonData structure in one simple call.
        /// </summary>
        public ButtonData(string name, string img, int w, int h, int o)
        {
            Name = name;
            Image = img;
            Width = w;
            Height = h;
            Offset = o;
            // Struct constructors must assign every field; no mouse-move handler is attached by
            // default.
            MoveEvent = null;
        }
    }
}
