using System;
using System.Text.Json.Serialization;

namespace RaltaRo.ListContent
{
    /// <summary>
    /// One day's entry of a planner event, as kept in events.json; an event over several days is kept as one entry a day.
    /// Due tasks are shown in the planner as entries with IsTask set.
    /// </summary>
    public class CalendarEventContext
    {
        /// <summary>
        /// Property names are the keys in events.json, so a rename drops the stored value on the
        /// next load.
        /// </summary>
        public string EventTitle { get; set; } = "";
        public string Description { get; set; } = "";
        public string Location { get; set; } = "";
        /// <summary>The start and end of the whole event.</summary>
        public DateTime DateTimeStart { get; set; }
        public DateTime DateTimeEnd { get; set; }
        /// <summary>The start and end of this day's part.</summary>
        public DateTime DateDayStart { get; set; }
        public DateTime DateDayEnd { get; set; }
        public bool IsTask { get; set; }
        public bool Repeat { get; set; }
        /// <summary>
        /// Starts as an empty note, so LinkedNote is only null when the JSON holds null.
        /// </summary>
        public NotesContent LinkedNote { get; set; } = new();
        /// <summary>The entry's index in Utilities.calendarEvents.</summary>
        [JsonIgnore]
        public int OriginalIndex { get; set; }

        /// <summary>
        /// These follow the current culture's short date and time patterns.
        /// </summary>
        public string DayStartDateString => DateDayStart.ToShortDateString();
        public string DayStartTimeString => DateDayStart.ToShortTimeString();
        public string DayEndDateString => DateDayEnd.ToShortDateString();
        public string DayEndTimeString => DateDayEnd.ToShortTimeString();
    }
}
