// Stand-in for Managed DirectX's Direct3D: a device that draws nothing but keeps what it is given
// (each draw's primitives and vertices, the transforms, the render states, the clear colour) and
// raises its events as Direct3D does, so that the code that renders through it runs.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Microsoft.DirectX.Direct3D
{
    public enum DeviceType { Hardware = 1 }
    public enum CreateFlags { SoftwareVertexProcessing = 32 }
    public enum SwapEffect { Discard = 1 }
    public enum DepthFormat { D16 = 80 }
    [Flags] public enum ClearFlags { Target = 1, ZBuffer = 2 }
    public enum PrimitiveType { LineList = 2, TriangleStrip = 5 }
    public enum Cull { None = 1 }
    [Flags] public enum Usage { WriteOnly = 8 }
    public enum Pool { Managed = 1 }
    [Flags] public enum LockFlags { None = 0 }
    [Flags] public enum VertexFormats { Position = 2, Normal = 16, Diffuse = 64 }

    public class DeviceLostException : Exception
    {
    }

    public class PresentParameters
    {
        public bool Windowed;
        public SwapEffect SwapEffect;
        public bool EnableAutoDepthStencil;
        public DepthFormat AutoDepthStencilFormat;
    }

    public class CustomVertex
    {
        [Serializable]
        public struct PositionNormalColored
        {
            public const VertexFormats Format = VertexFormats.Position | VertexFormats.Normal | VertexFormats.Diffuse;
            public float X, Y, Z, Nx, Ny, Nz;
            public int Color;

            public PositionNormalColored(Vector3 position, Vector3 normal, int color)
            {
                X = position.X; Y = position.Y; Z = position.Z;
                Nx = normal.X; Ny = normal.Y; Nz = normal.Z;
                Color = color;
            }

            public Vector3 Position
            {
                get { return new Vector3(X, Y, Z); }
            }
        }
    }

    public class Transforms
    {
        public Matrix World = Matrix.Identity, View = Matrix.Identity, Projection = Matrix.Identity;
    }

    public class RenderStates
    {
        public bool Lighting = true, ZBufferEnable;
        public Cull CullMode;
    }

    public class VertexBuffer : IDisposable
    {
        internal Array data;
        public bool Disposed { get; private set; }

        /// <summary>
        /// The constructor ignores every argument, so the buffer has no size until SetData is
        /// called; the Managed DirectX constructor allocates numVerts vertices.
        /// </summary>
        public VertexBuffer(Type typeVertexType, int numVerts, Device device, Usage usage, VertexFormats vertexFormat, Pool pool)
        {
        }

        /// <summary>
        /// The offset and flags are ignored, and the whole contents are replaced by a copy of data,
        /// where Managed DirectX writes at lockAtOffset.
        /// </summary>
        public void SetData(object data, int lockAtOffset, LockFlags flags)
        {
            this.data = (Array)((Array)data).Clone();
        }

        public void Dispose()
        {
            data = null;
            Disposed = true;
        }
    }

    /// <summary>One DrawPrimitives call: what was drawn, with which vertices, under which world transform.</summary>
    public class Draw
    {
        public PrimitiveType Type;
        public Array Vertices;
        public Matrix World;
    }

    public class Device : IDisposable
    {
        public readonly IntPtr RenderWindow;
        public readonly Transforms Transform = new Transforms();
        public readonly RenderStates RenderState = new RenderStates();
        public VertexFormats VertexFormat { get; set; }
        public Color ClearColor;
        public int Frames;

        /// <summary>The draws of the frame being drawn, and of the last frame presented.</summary>
        public List<Draw> Draws = new List<Draw>(), LastFrame = new List<Draw>();
        VertexBuffer stream;

        public event EventHandler Disposing;
        public event EventHandler DeviceReset;

        public Device(int adapter, DeviceType deviceType, IntPtr renderWindowHandle, CreateFlags behaviorFlags, params PresentParameters[] presentationParameters)
        {
            RenderWindow = renderWindowHandle;
        }

        public void Clear(ClearFlags flags, Color color, float zdepth, int stencil)
        {
            ClearColor = color;
        }

        public void BeginScene()
        {
            Draws = new List<Draw>();
        }

        public void EndScene()
        {
        }

        /// <summary>
        /// Present never throws DeviceLostException here, as Managed DirectX does when the device
        /// is lost.
        /// </summary>
        public void Present()
        {
            LastFrame = Draws;
            Frames++;
        }

        /// <summary>
        /// The offset is ignored, where Direct3D starts the stream offsetInBytes into the buffer.
        /// </summary>
        public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes)
        {
            stream = streamData;
        }

        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
            int count = primitiveType == PrimitiveType.LineList ? 2 * primitiveCount : primitiveCount + 2;
            Array vertices = Array.CreateInstance(stream.data.GetType().GetElementType(), count);
            Array.Copy(stream.data, startVertex, vertices, 0, count);
            Draws.Add(new Draw { Type = primitiveType, Vertices = vertices, World = Transform.World });
        }

        public void Reset(params PresentParameters[] presentationParameters)
        {
            if (DeviceReset != null)
                DeviceReset(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            if (Disposing != null)
                Disposing(this, EventArgs.Empty);
        }
    }
}
