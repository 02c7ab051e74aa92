using System;
using Microsoft.DirectX;

namespace VSLab.Chart3D
{
    /// <summary>Where the plot is seen from: its rotation, the centre it turns about, and the distance to it.</summary>
    [Serializable]
    public class view
    {
        public Matrix rotation;
        public Vector3 centre;
        public double distance;

        public view(Matrix rotation, Vector3 centre, double distance)
        {
            this.rotation = rotation;
            this.centre = centre;
            this.distance = distance;
        }
    }
}

namespace VSLab.Core.FSharp
{
    /// <summary>A move of the view: the pointer's (or a key's) dx and dy, the button or key, the modifier keys.</summary>
    [Serializable]
    public class moveEvent
    {
        public int dx;
        public int dy;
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
