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
        /// <summary>
        /// The fields are public and mutable, so code holding a view can change it in place.
        /// </summary>
        public double distance;

        public view(Matrix rotation, Vector3 centre, double distance)
        {
            this.rotation = rotation;
            this.centre = centre;
            this.distance = distance;
        }
    }
}
