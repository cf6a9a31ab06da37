using System;

namespace RaltaRo.ListContent
{
    /// <summary>A note, as kept in notes.json.</summary>
    public class NotesContent
    {
        /// <summary>
        /// The note's folder and files are found by this name.
        /// </summary>
        public string Name { get; set; } = "";
        public DateTime Date { get; set; }
        public string DateString { get; set; } = "";
        public NoteTypes Type { get; set; }
        /// <summary>
        /// The workspace's Name; empty for a note without a workspace.
        /// </summary>
        public string NotePad { get; set; } = "";
        public string Description { get; set; } = "";
        public string TypeIcon { get; set; } = "";
        public string ImagePath { get; set; } = "";
        /// <summary>The page a link opens the note at.</summary>
        public int PageIndex { get; set; }
    }
}
