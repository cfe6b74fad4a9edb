/*
 * Declares the user32 entry points the controls call through platform invoke. These are three
 * SendMessage overloads that differ in how lParam is marshaled, caret hiding and showing, window
 * lookup by point, and the HDITEM structure used with header control messages.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
    /// <summary>
    /// The user32 calls the configurator's controls make.
    /// </summary>
    internal static class UnsafeNativeMethods
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Passes lParam as a pointer to a UTF-16 string, for messages that take text.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, string lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool HideCaret(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool ShowCaret(IntPtr hWnd);

        [DllImport("user32.dll")]
        internal static extern IntPtr WindowFromPoint(Point point);

        /// <summary>
        /// The struct is passed by reference so that a message such as HDM_GETITEM can fill it in
        /// place.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref HDITEM lParam);

        /// <summary>
        /// A header control item (commctrl.h HDITEMW), as HDM_GETITEM and HDM_SETITEM take it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct HDITEM
        {
            /// <summary>Which members hold valid data (HDI_*).</summary>
            [Flags]
            internal enum Mask
            {
                /// <summary>
                /// Only the Format bit is defined, so calls through this struct read or write just
                /// fmt.
                /// </summary>
                Format = 0x0004,
            }

            /// <summary>The item's format flags (HDF_*).</summary>
            [Flags]
            internal enum Format
            {
                /// <summary>
                /// Each bit selects the header's sort arrow in one direction.
                /// </summary>
                SortDown = 0x0200,
                SortUp = 0x0400,
            }

            /// <summary>
            /// Sequential layout means field order and types must match the native HDITEMW for the
            /// marshaled struct to line up.
            /// </summary>
            public Mask mask;
            public int cxy;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pszText;
            public IntPtr hbm;
            public int cchTextMax;
            public Format fmt;
            public IntPtr lParam;
            public int iImage;
            public int iOrder;
            public uint type;
            public IntPtr pvFilter;
            public uint state;
        }
    }
}
