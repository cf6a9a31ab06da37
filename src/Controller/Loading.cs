using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace RaltaRo.Controller
{
    public static class Loading
    {
        /// <summary>
        /// Null when there is no application or the main window is not a MainWindow, and then both
        /// methods do nothing.
        /// </summary>
        private static MainWindow Window => Application.Current?.MainWindow as MainWindow;

        // The overlay is a Grid named LoadingOverlay in MainWindow.xaml. Nested calls are counted,
        // so one load can open another without closing it.
        private static int depth;

        public static void Show(string text = "Opening note")
        {
            var window = Window;
            // Nothing is counted when the overlay is missing, and the zero floor absorbs the
            // matching Hide.
            if (window?.FindName("LoadingOverlay") is not Grid overlay) return;

            depth++;
            if (window.FindName("LoadingText") is TextBlock label) label.Text = text;
            // A nested call only updates the text. The spinner, render pass and idle reset are set
            // up once each time the overlay becomes visible.
            if (overlay.Visibility == Visibility.Visible) return;

            overlay.Visibility = Visibility.Visible;
            // Start the spinner only once it is visible.
            if (window.FindName("LoadingArc") is System.Windows.Shapes.Path arc && arc.RenderTransform is RotateTransform r)
                r.BeginAnimation(RotateTransform.AngleProperty,
                    new System.Windows.Media.Animation.DoubleAnimation(0, 360, TimeSpan.FromSeconds(0.9)) { RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever });

            // Give the overlay one render before the opening work starts. A note that is already in
            // memory is opened synchronously, so without this the switch happens entirely inside the
            // dispatcher's own queue and its paint message never gets a turn - the note appears, but
            // without the overlay ever having been on screen.
            if (window.IsVisible)
                window.Dispatcher.Invoke(() => { }, DispatcherPriority.Render);

            // A loader that was left running would cover a note that could now be interacted with,
            // so it is cleared once the application goes idle, no matter what.
            window.Dispatcher.BeginInvoke(() => { depth = 1; Hide(); }, DispatcherPriority.ApplicationIdle);
        }

        public static void Hide()
        {
            var window = Window;
            if (window == null) return;
            // The floor keeps extra Hide calls from driving the count below zero.
            depth = Math.Max(0, depth - 1);

            // The hide goes through the queue rather than running straight here: several opens can be
            // in flight when a note is switched, and the overlay only goes once none are left.
            window.Dispatcher.BeginInvoke(() =>
            {
                // Depth is read when this runs, not when Hide was called, so a Show that ran in
                // between keeps the overlay up.
                if (depth > 0 || window.FindName("LoadingOverlay") is not Grid overlay) return;
                overlay.Visibility = Visibility.Collapsed;
                // Stop it, so a hidden overlay leaves nothing animating underneath it.
                if (window.FindName("LoadingArc") is System.Windows.Shapes.Path arc && arc.RenderTransform is RotateTransform r)
                    r.BeginAnimation(RotateTransform.AngleProperty, null);
            }, DispatcherPriority.ContextIdle);
        }
    }
}
