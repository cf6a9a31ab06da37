using System;

namespace RaltaRo.ListContent
{
    /// <summary>A task of a task note's page.</summary>
    public class TaskContent
    {
        public string Task { get; set; } = "";
        public string Description { get; set; } = "";
        public bool IsDone { get; set; }
        public int Priority { get; set; }
        /// <summary>
        /// default, 1 January 0001, means no date; Date then shows empty.
        /// </summary>
        public DateTime DateTime { get; set; }
        /// <summary>The date part shown, empty when the task has no date.</summary>
        public string Date => DateTime == default ? "" : DateTime.ToShortDateString();
        public string Location { get; set; } = "";
        /// <summary>The icon of the linked note's type.</summary>
        public string NoteTypeUC { get; set; } = "";
        /// <summary>
        /// Tells whether TreeNoteName is a note, a website or a file.
        /// </summary>
        public NoteTypes TreeNoteType { get; set; }
        /// <summary>The linked note's name, website or file.</summary>
        public string TreeNoteName { get; set; } = "";
        /// <summary>The page the link opens the linked note at.</summary>
        public int PageIndex { get; set; }
    }
}
