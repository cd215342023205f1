/*
 * Declares user32 window-positioning calls with their flag bits and insert-after handles, plus a
 * helper that raises a window in front of all non-topmost windows. The static constructor sets the
 * handle fields before any static member is first used.
 */
namespace WindowInterop
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    internal abstract class WindowZOrder
    {
        /// <summary>
        /// Each Swp value is a distinct bit, OR-ed into uFlags; for example SwpNoSize | SwpNoMove
        /// gives 3.
        /// </summary>
        public const uint SwpNoSize = 1;
        public const uint SwpNoMove = 2;
        public const uint SwpNoZOrder = 4;
        public const uint SwpNoRedraw = 8;
        public const uint SwpNoActivate = 0x10;
        public const uint SwpFrameChanged = 0x20;
        public const uint SwpShowWindow = 0x40;
        public const uint SwpHideWindow = 0x80;
        public const uint SwpNoCopyBits = 0x100;
        public const uint SwpNoOwnerZOrder = 0x200;
        public const uint SwpNoSendChanging = 0x400;
        /// <summary>
        /// These reuse the numbers 0, 1 and 2, so numerically they equal FlagNone, SwpNoSize and
        /// SwpNoMove.
        /// </summary>
        public const uint FlagNone = 0;
        public const uint AltFlagBit1 = 1;
        public const uint AltFlagBit2 = 2;
        public static readonly IntPtr HwndTopmost;
        public static readonly IntPtr HwndNoTopmost;
        public static readonly IntPtr HwndTop;
        public static readonly IntPtr HwndBottom;

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);
        [DllImport("user32.dll")]
        public static extern IntPtr GetTopWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        public static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ToggleTopmost(IntPtr handle)
        {
            // Making the window topmost and then immediately non-topmost leaves it in front of
            // every other non-topmost window without keeping it pinned; reversing the two calls
            // would leave it topmost. SwpNoSize and SwpNoMove make the zero position and size
            // arguments ignored.
            SetWindowPos(handle, HwndTopmost, 0, 0, 0, 0, SwpNoSize | SwpNoMove | SwpNoOwnerZOrder);
            // SwpNoOwnerZOrder keeps any owner window where it is, so only this window changes
            // place.
            SetWindowPos(handle, HwndNoTopmost, 0, 0, 0, 0, SwpNoSize | SwpNoMove | SwpNoOwnerZOrder);
        }

        static WindowZOrder()
        {
            // Win32 reads these as insert-after sentinels: -1 and -2 pick the topmost and
            // non-topmost bands, while 0 and 1 mean top and bottom.
            HwndTopmost = new IntPtr(-1);
            HwndNoTopmost = new IntPtr(-2);
            HwndTop = new IntPtr(0);
            HwndBottom = new IntPtr(1);
        }
    }
}
