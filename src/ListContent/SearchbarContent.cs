namespace RaltaRo.ListContent
{
    /// <summary>A row of the title search, the workspace panel and the Ctrl+Tab switcher.</summary>
    public class SearchbarContent
    {
        public string Text { get; set; } = "";
        public SearchEnum Type { get; set; }
        /// <summary>
        /// Indexes listNotes, listNotePads or the open note's pages, depending on Type.
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// Holds the note type's name in the Ctrl+Tab switcher; empty elsewhere.
        /// </summary>
        public string Link { get; set; } = "";
        public string TypeIcon { get; set; } = "";
    }
}
