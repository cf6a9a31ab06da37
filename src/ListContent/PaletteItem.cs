using System;

namespace RaltaRo.ListContent
{
    /// <summary>One row in the command palette.</summary>
    public class PaletteItem
    {
        public string Title { get; set; } = "";
        public string Subtitle { get; set; } = "";
        public bool HasSubtitle => !string.IsNullOrEmpty(Subtitle);
        public string Icon { get; set; } = "";
        public string Group { get; set; } = "";
        public string Shortcut { get; set; } = "";
        public bool HasShortcut => !string.IsNullOrEmpty(Shortcut);

        /// <summary>Space separated extra search terms beyond the title.</summary>
        public string Keywords { get; set; } = "";

        /// <summary>Lower values sort first when there is no query; also a tie-break while typing.</summary>
        public int Rank { get; set; } = -1;

        /// <summary>
        /// Defaults to a no-op, so running an item never invokes a null delegate.
        /// </summary>
        public Action Run { get; set; } = () => { };
    }
}
