using System.Windows;
using System.Windows.Media;

namespace RaltaRo.ListContent
{
    /// <summary>A row of the dashboard's task list: a task that is not done, or a date header above the tasks of that day.</summary>
    public class DueTaskContext : TaskContent
    {
        /// <summary>The name of the task note the task is in.</summary>
        public string NoteName { get; set; } = "";
        /// <summary>The page of the task note the task is on; -1 for a header.</summary>
        public int GoToPageIndex { get; set; }
        /// <summary>"due" or "overdue".</summary>
        public string DueStatus { get; set; } = "";
        public Brush StatusBackground { get; set; }
        public Style Style { get; set; }
        /// <summary>Kept in a field of its underlying int: a field of a WPF struct would stop the class from loading
        /// where WPF is missing (the tests run GetUndoneTasks, which makes these rows, on Linux).</summary>
        public Visibility TimeVisible { get => (Visibility)timeVisible; set => timeVisible = (int)value; }
        /// <summary>
        /// Starts at 0, which is Visibility.Visible, so the time shows unless set otherwise.
        /// </summary>
        private int timeVisible;
        public double Height { get; set; }
        /// <summary>The row of the row's grid that shows the Description.</summary>
        public int GridRow { get; set; }
    }
}
