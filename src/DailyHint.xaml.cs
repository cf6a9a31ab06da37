/*
 * Shows a window that renders one randomly chosen hint as Markdown inside a WebView2 control. Once
 * the native handle exists, the constructor hooks the window procedure. WM_GETMINMAXINFO can then
 * limit the maximized size and position to the work area of the nearest monitor, using the
 * P/Invoke structs declared here. ApplyHint waits for WebView2 to initialize before touching its
 * settings, then converts the hint to HTML with a Markdig pipeline and navigates to it. A checkbox
 * writes the tips setting straight to persisted settings, and closing and activation switch the
 * window style between bordered and none.
 */
using ColorCode.Styling;
using Markdig;
using Markdig.Parsers;
using Markdown.ColorCode;
using Microsoft.Web.WebView2.Core;
using RaltaRo.Properties;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;

namespace RaltaRo
{
    /// <summary>
    /// Interaction logic for DailyHint.xaml
    /// </summary>
    public partial class DailyHint : Window
    {
        /// <summary>
        /// Mirrors the Win32 POINT layout so MINMAXINFO fields can be read from and written to
        /// native memory in declaration order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;

            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// Declared as a class so the marshaler passes it by reference and GetMonitorInfo can fill
        /// rcMonitor and rcWork in place.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            /// <summary>
            /// GetMonitorInfo needs cbSize set to the marshaled size before the call, and this
            /// initializer sets it for every new instance.
            /// </summary>
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor = new RECT();
            public RECT rcWork = new RECT();
            public int dwFlags = 0;
        }

        /// <summary>
        /// Mirrors the Win32 RECT layout of four edge coordinates in pixels; equality compares all
        /// four edges.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 0)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
            public static readonly RECT Empty = new RECT();
            /// <summary>
            /// Width is the absolute distance between the edges, so left 100 and right 40 still
            /// give a width of 60.
            /// </summary>
            public int Width
            {
                get { return Math.Abs(right - left); }
            }
            public int Height { get { return bottom - top; } }

            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            public RECT(RECT rcSrc)
            {
                left = rcSrc.left;
                top = rcSrc.top;
                right = rcSrc.right;
                bottom = rcSrc.bottom;
            }

            /// <summary>
            /// A rectangle counts as empty when either dimension is zero or negative; for example,
            /// left 10 and right 10 give zero width.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    return left >= right || top >= bottom;
                }
            }
            public override string ToString()
            {
                // Uses the field-wise == operator, so any rectangle whose four edges are all zero
                // prints as empty.
                if (this == Empty)
                {
                    return "RECT {Empty}";
                }
                return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
            }

            /// <summary>
            /// Objects of any other type are never equal; RECT values compare edge by edge through
            /// the operator below.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is RECT))
                {
                    return false;
                }
                return (this == (RECT)obj);
            }

            public override int GetHashCode()
            {
                return left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();
            }


            public static bool operator ==(RECT rect1, RECT rect2)
            {
                return (rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom);
            }

            public static bool operator !=(RECT rect1, RECT rect2)
            {
                return !(rect1 == rect2);
            }
        }

        /// <summary>
        /// Fills the supplied MONITORINFO with the full monitor rectangle and its work area, which
        /// leaves out taskbars and docked toolbars.
        /// </summary>
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);


        /// <summary>
		/// Monitor를 분리하여 윈도우 위치가 바뀌는 것을 막는 코드
		/// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            /// <summary>
            /// Field order must match the native MINMAXINFO because Marshal.PtrToStructure copies
            /// the block sequentially; this window changes only ptMaxSize and ptMaxPosition.
            /// </summary>
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        /// <summary>
        /// Added as a hook on the window's HwndSource, so it sees each message before WPF handles
        /// it.
        /// </summary>
        private static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // 0x0024 is WM_GETMINMAXINFO, which Windows sends when it needs the maximized size
                // and position; its lParam points to a MINMAXINFO.
                case 0x0024:
                    WmGetMinMaxInfo(hwnd, lParam);
                    // Leaving handled false lets WPF and the default procedure keep processing the
                    // message, now with the adjusted values in lParam.
                    handled = false;
                    break;
            }

            // The return value is ignored while handled stays false.
            return (IntPtr)0;
        }

        /// <summary>
        /// Rewrites the native MINMAXINFO in place so a maximized window fills the work area of its
        /// current monitor rather than the whole monitor.
        /// </summary>
        private static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {

            var mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            // Makes MonitorFromWindow return the nearest monitor instead of zero when the window
            // lies on no monitor.
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            // If no monitor handle comes back, the structure is written back unchanged.
            if (monitor != IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                // The maximized position is relative to the monitor's own origin, so it is the
                // work area's offset inside the monitor; a 48-pixel taskbar docked on the left
                // gives x 48, and no left taskbar gives x 0.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                // For example, a 1920x1080 monitor with a 40-pixel taskbar at the bottom has work
                // area 0,0,1920,1040, giving a maximized size of 1920 by 1040.
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }

            // Copies the edited struct back into the native buffer; without this, Windows keeps
            // its own default values.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        public DailyHint()
        {
            InitializeComponent();
            // The hook is added in SourceInitialized because the native window handle does not
            // exist before that event.
            SourceInitialized += (s, e) =>
            {
                IntPtr handle = (new WindowInteropHelper(this)).Handle;
                HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
            };

            close_btn.Click += (s, e) =>
            {
                // Switches to a bordered style just before closing; OnActivated sets it back to
                // None whenever the window is activated with any other style.
                this.WindowStyle = WindowStyle.SingleBorderWindow;
                this.Close();
            };

            // ApplyHint is not awaited, so the constructor returns before the WebView2 content is
            // ready.
            ApplyHint();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (WindowStyle != WindowStyle.None)
            {
                // Queued at ApplicationIdle priority, so the style changes only after the
                // dispatcher has finished higher-priority work.
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new DispatcherOperationCallback(delegate
                {
                    WindowStyle = WindowStyle.None;
                    return null;
                }), null);
            }
        }

        /// <summary>
        /// CoreWebView2 and its Settings are only available after EnsureCoreWebView2Async
        /// completes, so every setting waits on it. The hint index comes from Random.Next(0,
        /// Count), whose upper bound is exclusive: with three hints it is 0, 1 or 2, and an empty
        /// collection still yields 0, so at least one hint must exist.
        /// </summary>
        private async void ApplyHint()
        {
            //CoreWebView
            await hintDisplay.EnsureCoreWebView2Async();
            // Disable Context Menu
            hintDisplay.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
            // Disable Ctrl+F
            hintDisplay.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
            // Disable Default Script Dialogs
            hintDisplay.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = false;
            // Disable Password AutoSave
            hintDisplay.CoreWebView2.Settings.IsPasswordAutosaveEnabled = false;
            //Enable Posting Messages to Host
            hintDisplay.CoreWebView2.Settings.IsWebMessageEnabled = true;


            //Markdown
            string datahint = Utilities.hints[new Random().Next(0, Utilities.hints.Count)];
            // UseAdvancedExtensions adds Markdig's extra syntax such as tables and task lists, and
            // UseColorCode adds syntax highlighting for fenced code blocks.
            var pipeline = new MarkdownPipelineBuilder().UseAdvancedExtensions().UseColorCode().Build();
            string result = Markdig.Markdown.ToHtml(datahint, pipeline);
            // Wraps the generated HTML fragment in a full document whose style block comes from
            // MarkDownStyles.CSS, given an accent colour.
            string md_html = "<!DOCTYPE html><html><head>" +
                    "<style>" + MarkDownStyles.CSS("#fa8231") + "</style>" +
                    "</head><body>" + result + "</body></html>";

            // NavigateToString loads the HTML directly instead of fetching a URL.
            hintDisplay.NavigateToString(md_html);
        }

        private void Close_Btn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Checking the box turns tips off and unchecking turns them back on; either way the
        /// setting is saved at once so it persists across runs.
        /// </summary>
        private void CHB_Tips_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                Settings.Default.TipsActivated = false;
                Settings.Default.Save();
            }
            else
            {
                Settings.Default.TipsActivated = true;
                Settings.Default.Save();           
            }
        }
    }
}
