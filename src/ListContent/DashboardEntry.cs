using System.Windows.Media;

namespace RaltaRo.ListContent
{
    /// <summary>Dated material for the central Dashboard panel, arranged relative to now.</summary>
    internal class DashboardEntry
    {
        /// <summary>Section label (OVERDUE / TODAY / THIS WEEK ...), not a selectable row.</summary>
        public bool IsHeader { get; set; }
        /// <summary>
        /// Section label text for header rows.
        /// </summary>
        public string Header { get; set; } = "";

        public bool IsWarning { get; set; }
        public string Title { get; set; } = "";
        public string Subtitle { get; set; } = "";
        /// <summary>
        /// A null or empty subtitle counts as absent.
        /// </summary>
        public bool HasSubtitle => !string.IsNullOrEmpty(Subtitle);
        public string TimeText { get; set; } = "";
        public string Badge { get; set; } = "";
        public bool HasBadge => !string.IsNullOrEmpty(Badge);
        /// <summary>
        /// Rows without an accent default to transparent rather than null.
        /// </summary>
        public Brush Accent { get; set; } = Brushes.Transparent;

        /// <summary>Task this row opens when clicked.</summary>
        public DueTaskContext? Task { get; set; }
        /// <summary>Event this row opens when clicked.</summary>
        public CalendarEventContext? Event { get; set; }
    }
}
