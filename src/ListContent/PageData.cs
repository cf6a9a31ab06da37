using System;

namespace RaltaRo.ListContent
{
    /// <summary>A page of a note, as kept in the note's pages.json.</summary>
    public class PageData
    {
        public string Name { get; set; } = "";
        public DateTime Date { get; set; }
        /// <summary>
        /// The file holding the page's content; Config only matters for drawing pages.
        /// </summary>
        public string File { get; set; } = "";
        public PageConfig Config { get; set; } = new();
    }

    /// <summary>A drawing page's background.</summary>
    public class PageConfig
    {
        /// <summary>"0" is no background.</summary>
        public string BackgroundMode { get; set; } = "0";
        public string BgColor { get; set; } = "";
    }
}
