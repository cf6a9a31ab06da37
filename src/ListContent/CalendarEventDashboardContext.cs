using System.Windows;

namespace RaltaRo.ListContent
{
    /// <summary>A row of the dashboard's event list: an event, or a date header above the events of that day.</summary>
    public class CalendarEventDashboardContext : CalendarEventContext
    {
        /// <summary>
        /// Lets header rows and event rows take different styles in one list.
        /// </summary>
        public Style Style { get; set; }
        public Visibility LocationVisible { get; set; }
        public double Height { get; set; }
        /// <summary>The row of the row's grid that shows the Description (the header shows it below the empty title).</summary>
        public int GridRow { get; set; } = 1;
        public double FontSize { get; set; } = 12;
    }
}
