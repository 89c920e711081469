// Stand-in for the Windows low-level keyboard hook, which needs Windows. Install reads key names
// (System.Windows.Forms.Keys names, one a line) from standard input and raises a key-down, then a
// key-up, for each.
using System;
using System.Threading;
using System.Windows.Forms;

namespace HookStuff
{
    public enum HookType { WH_KEYBOARD_LL = 13 }

    public class HookEventArgs : EventArgs
    {
        public int wParam;
        public IntPtr lParam;
    }

    public class LocalWindowsHook
    {
        const int KeyDown = 0x0100;
        const int KeyUp = 0x0101;

        public delegate int HookEventHandler(object sender, HookEventArgs e);
        public event HookEventHandler HookInvoked;

        public LocalWindowsHook(HookType hookType) { }

        public bool Install(IntPtr hInstance, int threadId)
        {
            var input = Console.In;
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    if (!Enum.TryParse(line.Trim(), true, out Keys key)) continue;
                    foreach (int message in new[] { KeyDown, KeyUp })
                        HookInvoked?.Invoke(this, new HookEventArgs { wParam = message, lParam = (IntPtr)(int)key });
                }
            });
            reader.IsBackground = true;
            reader.Start();
            return true;
        }

        /// <summary>
        /// The virtual key code of the key that the hook saw.
        /// </summary>
        public static int GetKeyPressed(HookEventArgs e)
        {
            return (int)e.lParam;
        }
    }
}
