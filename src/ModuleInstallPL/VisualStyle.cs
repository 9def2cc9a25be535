using System;
using System.Runtime.InteropServices;

namespace ModuleInstallPL
{
    /// <summary>
    /// Colours of the current visual style, as COLORREF values (0x00BBGGRR). Where no theme is
    /// active, the classic system colours stand in.
    /// </summary>
    public class VisualStyle
    {
        private const int TEXT_MAININSTRUCTION = 1;
        private const int TDLG_SECONDARYPANEL = 8;
        private const int TMT_FILLCOLOR = 3802;
        private const int TMT_TEXTCOLOR = 3803;
        private const int COLOR_BTNFACE = 15;
        private const int COLOR_WINDOWTEXT = 8;

        [DllImport("uxtheme.dll")]
        private static extern bool IsThemeActive();
        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr OpenThemeData(IntPtr hWnd, string pszClassList);
        [DllImport("uxtheme.dll")]
        private static extern int CloseThemeData(IntPtr hTheme);
        [DllImport("uxtheme.dll")]
        private static extern int GetThemeColor(IntPtr hTheme, int iPartId, int iStateId, int iPropId, out uint pColor);
        [DllImport("user32.dll")]
        private static extern uint GetSysColor(int nIndex);

        private bool themeActive = false;

        public void Initialize()
        {
            themeActive = IsThemeActive();
        }

        public void GetMainInstructionColor(IntPtr hWnd, ref uint color)
        {
            color = GetColor(hWnd, "TEXTSTYLE", TEXT_MAININSTRUCTION, TMT_TEXTCOLOR, COLOR_WINDOWTEXT);
        }

        public void GetFooterFillColor(IntPtr hWnd, ref uint color)
        {
            color = GetColor(hWnd, "TASKDIALOG", TDLG_SECONDARYPANEL, TMT_FILLCOLOR, COLOR_BTNFACE);
        }

        /// <summary>
        /// Reads a colour of the theme class's part, or the system colour where that fails.
        /// </summary>
        private uint GetColor(IntPtr hWnd, string themeClass, int part, int property, int sysColor)
        {
            uint color;
            IntPtr theme = themeActive ? OpenThemeData(hWnd, themeClass) : IntPtr.Zero;
            if (theme == IntPtr.Zero)
            {
                return GetSysColor(sysColor);
            }
            int hr = GetThemeColor(theme, part, 0, property, out color);
            CloseThemeData(theme);
            return hr == 0 ? color : GetSysColor(sysColor);
        }
    }
}
