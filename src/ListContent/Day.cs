using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace RaltaRo.ListContent
{
    /// <summary>A day of the planner's month grid.</summary>
    public class Day
    {
        /// <summary>
        /// The day number, 1 to 31; DateTime holds the full date.
        /// </summary>
        public int DayInMonth { get; set; }
        /// <summary>
        /// A string, not System.DayOfWeek, so the grid shows it as set.
        /// </summary>
        public string DayOfWeek { get; set; } = "";
        public SolidColorBrush BgBrush { get; set; }
        public Brush FgBrush { get; set; }
        /// <summary>False for the days of the months before and after.</summary>
        public bool IsEnabled { get; set; }
        public DateTime DateTime { get; set; }
        /// <summary>The day's events, due tasks and repeats.</summary>
        public List<CalendarEventContext> CalendarEvents { get; set; } = new();
    }
}
