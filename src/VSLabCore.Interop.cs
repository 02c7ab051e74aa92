/*
 * Gives the numbers of the window messages a tool window handles or forwards, and binds the user32
 * calls that send a message and drive the system caret. Win32 keeps one caret per thread and shows
 * a newly created caret only after ShowCaret, so a window creates it, places it with SetCaretPos
 * and then shows it.
 */
using System;
using System.Runtime.InteropServices;

public static partial class VSLabCore
{
    /// <summary>The window messages a tool window handles or forwards to its synorex.</summary>
    public enum Messages
    {
        WM_PAINT = 0x000F,
        WM_ERASEBKGND = 0x0014,
        WM_SHOWWINDOW = 0x0018,
        WM_KEYDOWN = 0x0100,
        WM_MOUSEMOVE = 0x0200,
        WM_LBUTTONDOWN = 0x0201,
        WM_LBUTTONUP = 0x0202,
        WM_RBUTTONDOWN = 0x0204,
        WM_RBUTTONUP = 0x0205,
        WM_MBUTTONDOWN = 0x0207,
        WM_MBUTTONUP = 0x0208,
        /// <summary>
        /// The custom messages take consecutive values from here, so CM_PAINT is 32772 and
        /// CM_SETCURSOR is 32777; inserting a member shifts the numbers of all that follow it.
        /// </summary>
        CM_SHOWWINDOW = 32771,
        CM_PAINT,
        CM_PAINTBACKGROUND,
        CM_CARET,
        CM_CARETPOS,
        CM_CARETSIZE,
        CM_SETCURSOR
    }

    public enum CaretFlags
    {
        CreateCaret,
        DestroyCaret,
        ShowCaret,
        HideCaret
    }

    [DllImport("user32.dll")]
    public static extern int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll")]
    public static extern int CreateCaret(IntPtr hWnd, IntPtr hBitmap, int width, int height);

    [DllImport("user32.dll")]
    public static extern int SetCaretPos(int x, int y);

    [DllImport("user32.dll")]
    public static extern int ShowCaret(IntPtr hWnd);

    [DllImport("user32.dll")]
    public static extern int HideCaret(IntPtr hWnd);

    [DllImport("user32.dll")]
    public static extern int DestroyCaret();
}
