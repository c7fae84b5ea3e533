namespace WebMailer.Utilities {
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Thin wrappers over shell and user32 calls for icons and setting-change broadcasts.
    /// </summary>
    internal class Win32API {
        private const uint WM_SETTINGCHANGE = 26;
        private static readonly IntPtr HWND_BROADCAST = new IntPtr(0xFFFF);
        private static Icon blankIcon16;

        [DllImport("shell32.dll", EntryPoint = "ExtractIconEx", CharSet = CharSet.Auto)]
        private static extern int ExtractIconEx(string lpszFile, int nIconIndex, IntPtr[] phiconLarge, IntPtr[] phiconSmall, int nIcons);

        [DllImport("User32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        [DllImport("user32.dll")]
        private static extern bool SendNotifyMessage(IntPtr hWnd, uint Msg, UIntPtr wParam, IntPtr lParam);


        internal static Icon BlankIcon16 {
            get {
                if (blankIcon16 == null) {
                    // The blank 16x16 icon is built once and shared, so callers must not dispose
                    // it.
                    blankIcon16 = GetIconFromHandle(new Bitmap(16, 16).GetHicon());
                }
                return blankIcon16;
            }
        }


        #region internal

        /// <summary>
        /// Accepts "file,index" or "file,-id" with optional quotes. For example "\"a.dll\", 3"
        /// gives a.dll and index 3. The minus sign is kept, so ExtractIconEx takes -id as the icon
        /// whose resource identifier is id.
        /// </summary>
        internal static Icon ExtractIcon(string path, bool is32) {
            // path,index
            string[] p = Regex.Split(path, @"\s*,\s*(-?\d+)\s*$");
            string filepath = p[0].Trim('\"');
            int index = (p.Length == 1 || p[1] == "") ? 0 : int.Parse(p[1]);

            int num = ExtractIconEx(filepath, -1, null, null, 0); // num of Icons in file
            // An index past the end is clamped to the last icon. With no icons, num is 0, the
            // index becomes -1, and extraction fails into the blank icon.
            if (index >= num) {
                // The file has no icon at this index.
                // Use last icon
                index = num - 1;
            }

            IntPtr[] handle = new IntPtr[1] { IntPtr.Zero };
            num = ExtractIconEx(filepath, index, (is32 ? handle : null), (is32 ? null : handle), 1);

            // Zero icons extracted falls back to the shared blank icon rather than null.
            if (0 >= num) {
                return BlankIcon16;
            }

            return GetIconFromHandle(handle[0]);
        }

        internal static Icon GetIconFromHandle(IntPtr handle) {
            if (handle == IntPtr.Zero) {
                return null;
            }
            try {
                // The clone owns its own data, so the native handle can be destroyed immediately
                // without invalidating the returned icon.
                return (Icon)Icon.FromHandle(handle).Clone();
            }
            finally {
                DestroyIcon(handle);
            }
        }

        internal static void RefreshStartMenu() {
            SendNotifyMessage(HWND_BROADCAST, WM_SETTINGCHANGE, UIntPtr.Zero, IntPtr.Zero);
        }

        #endregion
    }
}
