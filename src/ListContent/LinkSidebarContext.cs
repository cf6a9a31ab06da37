namespace RaltaRo.ListContent
{
    /// <summary>A link found in the open note.</summary>
    public class LinkSidebarContext
    {
        public string IconUC { get; set; } = "";
        public string Name { get; set; } = "";
        /// <summary>
        /// Tells whether Path is a note, a website or a file.
        /// </summary>
        public NoteTypes Type { get; set; }
        public string Path { get; set; } = "";
    }
}
