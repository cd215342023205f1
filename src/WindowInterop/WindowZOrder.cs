namespace WindowInterop
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    internal abstract class WindowZOrder
    {
        public const uint FlagBit1 = 1;
        public const uint FlagBit2 = 2;
        public const uint FlagBit4 = 4;
        public const uint FlagBit8 = 8;
        public const uint FlagBit16 = 0x10;
        public const uint FlagBit32 = 0x20;
        public const uint FlagBit64 = 0x40;
        public const uint FlagBit128 = 0x80;
        public const uint FlagBit256 = 0x100;
        public const uint FlagBit512 = 0x200;
        public const uint FlagBit1024 = 0x400;
        public const uint FlagNone = 0;
        public const uint AltFlagBit1 = 1;
        public const uint AltFlagBit2 = 2;
        public static readonly IntPtr HwndTopmost;
        public static readonly IntPtr HwndNoTopmost;
        public static readonly IntPtr HwndTop;
        public static readonly IntPtr HwndBottom;

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr p0, IntPtr p1, int p2, int p3, int p4, int p5, uint p6);
        [DllImport("user32.dll")]
        public static extern IntPtr GetTopWindow(IntPtr p0);
        [DllImport("user32.dll")]
        public static extern IntPtr GetWindow(IntPtr p0, uint p1);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ToggleTopmost(IntPtr e)
        {
            // Making the window topmost and then immediately non-topmost leaves it in front of
            // every other non-topmost window without keeping it pinned; reversing the two calls
            // would leave it topmost. 0x203 combines FlagBit1, FlagBit2 and FlagBit512, so the
            // zero position and size arguments are ignored.
            SetWindowPos(e, HwndTopmost, 0, 0, 0, 0, 0x203);
            SetWindowPos(e, HwndNoTopmost, 0, 0, 0, 0, 0x203);
        }

        static WindowZOrder()
        {
            // These are the Win32 special insert-after handles for SetWindowPos: -1 topmost, -2
            // non-topmost, 0 top, 1 bottom.
            HwndTopmost = new IntPtr(-1);
            HwndNoTopmost = new IntPtr(-2);
            HwndTop = new IntPtr(0);
            HwndBottom = new IntPtr(1);
        }
    }
}
