using System;

namespace RaltaRo.ListContent
{
    /// <summary>A workspace (notepad), as kept in notepads.json.</summary>
    public class NB_Content
    {
        /// <summary>
        /// Notes point to their workspace by this name through NotesContent.NotePad, so a rename
        /// must also change every note.
        /// </summary>
        public string Name { get; set; } = "";
        public DateTime Date { get; set; }
        public DateTime LastEditedDate { get; set; }
        /// <summary>The cover image's path.</summary>
        public string Image { get; set; } = "";
        /// <summary>The index of the note of this workspace that was opened last, -1 for none.</summary>
        public int LastEditedNote { get; set; } = -1;
    }
}
