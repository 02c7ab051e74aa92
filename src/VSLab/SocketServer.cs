using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;

namespace VSLab
{
    /// <summary>
    /// Hands a synorex's window handle to the tool window that shows it, and takes the tool window's.
    /// </summary>
    [Serializable]
    public class SocketServer
    {
        internal Synorex synorex;
        internal IntPtr handle;
        internal TcpListener listener;

        public SocketServer(Synorex synorex)
        {
            this.synorex = synorex;
            // The handle is read here, on the thread calling Show, not on the server thread.
            // Control.Handle creates the window if it does not exist yet.
            this.handle = synorex.Handle;
            // Fixed loopback port. A second server started before the first one stops fails to
            // bind it.
            listener = new TcpListener(IPAddress.Loopback, 13000);
            listener.Start(); // listening before the tool window connects
        }

        /// <summary>Serves one tool window on 127.0.0.1:13000: sends the synorex's handle, reads the tool window's.</summary>
        public void CreateServer()
        {
            try
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream ns = client.GetStream();
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Binder = new VSLabCore.SynorexToolWindow.HandleBinder();
                    // The synorex's handle is sent first and the tool window's is read second, so
                    // the tool window must use the same order.
                    formatter.Serialize(ns, handle);
                    synorex.target = (IntPtr)formatter.Deserialize(ns);
                }
            }
            finally
            {
                // Exactly one client is served. The port is freed even on failure, so the next
                // Show can listen again.
                listener.Stop();
            }
        }
    }
}
