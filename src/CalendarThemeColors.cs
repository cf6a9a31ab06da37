using System.Windows.Media;

namespace RaltaRo
{
    class CalendarThemeColors
    {
        public Brush DisabledColor { get; set; }
        public Brush TodayColor { get; set; }
        public Brush ActiveColor { get; set; }
        public Brush Foreground { get; set; }
        public Brush DisabledForeground { get; set; }
    }
}
