using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ExampleHost
{
    /// <summary>
    /// Windows' part: delivers what SendMessage sends (through the user32 stand-in) to the window of
    /// this process that has the handle, and returns its result.
    /// </summary>
    public static class WindowsMessages
    {
        public delegate IntPtr Delivery(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern void RegisterSendMessage(Delivery delivery);

        private static readonly Delivery delivery = Deliver;

        public static void Register()
        {
            RegisterSendMessage(delivery);
        }

        public static IntPtr Deliver(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return IntPtr.Zero;
            Message message = Message.Create(hWnd, msg, wParam, lParam);
            control.WindowTarget.OnMessage(ref message);
            return message.Result;
        }
    }
}
