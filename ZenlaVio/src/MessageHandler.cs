/*
 * The hidden window whose message loop TWAIN talks through. ScanControl creates it on the thread
 * that runs the loop and disposes it when TWAIN closes. It is never shown.
 */
using System;
using System.Windows.Forms;
using TwainDotNet;

namespace ZenlaVio
{
    internal class MessageHandler : Form, IWindowsMessageHook
    {
        public MessageHandler()
        {
            ShowInTaskbar = false;
            CreateHandle();     // The window belongs to the creating thread
        }

        public IntPtr WindowHandle
        {
            get { return Handle; }
        }
    }
}
