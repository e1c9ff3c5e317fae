using System;
using System.Runtime.InteropServices;

namespace intherang.mvc.communication
{
    /// <summary>
    /// Sends a string to another window with WM_COPYDATA.
    /// </summary>
    public class MessageSender
    {
        public class Win32API
        {
            public const int WM_COPYDATA = 74;

            /// <summary>
            /// lpData is marshalled as an ANSI string, one byte per character.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct COPYDATASTRUCT
            {
                public IntPtr dwData;
                public uint cbData;
                [MarshalAs(UnmanagedType.LPStr)]
                public string lpData;
            }

            [DllImport("user32.dll")]
            public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

            /// <summary>
            /// low goes in the low word and high in the high word: MakeLong(0, 200) is 200 &lt;&lt; 16.
            /// </summary>
            public static int MakeLong(int low, int high)
            {
                return (high << 16) | (low & 0xFFFF);
            }
        }
    }
}
