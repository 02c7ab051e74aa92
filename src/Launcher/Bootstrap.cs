using System;
using Microsoft.FSharp.Core;

namespace Launcher
{
    /// <summary>
    /// Closures used while the VSLab core is being set up.
    /// </summary>
    internal static class Bootstrap
    {
        /// <summary>
        /// Starts the socket server it was created with.
        /// </summary>
        [global::System.Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceLevelConstruct.Closure)]
        internal sealed class ServerStarter
        {
            public global::VSLab.SocketServer socketServer;

            public ServerStarter(global::VSLab.SocketServer socketServer)
            {
                this.socketServer = socketServer;
            }

            /// <summary>
            /// Each call calls CreateServer on the socketServer given to the constructor.
            /// </summary>
            internal void Invoke()
            {
                socketServer.CreateServer();
            }
        }

        /// <summary>
        /// Builds a property grid category attribute from its name.
        /// </summary>
        [global::System.Serializable]
        internal class CategoryFactory :
            global::Microsoft.FSharp.Core.FastFunc<string, Attribute>
        {
            public CategoryFactory()
            {
            }
            /// <summary>
            /// Returns a new CategoryAttribute on every call. The string is passed through
            /// unchanged as the category name.
            /// </summary>
            public override Attribute Invoke(string category)
            {
                return new System.ComponentModel.CategoryAttribute(category);
            }
        }
    }
}
