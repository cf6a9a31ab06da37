/*
 * Holds the brushes a calendar view uses for disabled, today and active days, and for their
 * foreground text.
 */
using System.Windows.Media;

namespace RaltaRo
{
    class CalendarThemeColors
    {
        public SolidColorBrush DisabledColor { get; set; }
        public SolidColorBrush TodayColor { get; set; }
        public SolidColorBrush ActiveColor { get; set; }
        public Brush Foreground { get; set; }
        public Brush DisabledForeground { get; set; }
    }
}
