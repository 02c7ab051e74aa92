using System;

namespace VSLab.Core.FSharp
{
    /// <summary>A move of the view: the pointer's (or a key's) dx and dy, the button or key, the modifier keys.</summary>
    [Serializable]
    public class moveEvent
    {
        public int dx;
        public int dy;
        /// <summary>
        /// For a mouse drag this is a MouseButtons value, and for a key press it is the key code,
        /// both cast to int.
        /// </summary>
        public int button;
        public int modifiers;

        public moveEvent(int dx, int dy, int button, int modifiers)
        {
            this.dx = dx;
            this.dy = dy;
            this.button = button;
            this.modifiers = modifiers;
        }
    }
}
