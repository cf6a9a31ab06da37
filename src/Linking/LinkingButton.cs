using System.Windows.Controls;

namespace RaltaRo.Linking
{
    /// <summary>
    /// A link on a drawing page: to a note (at a page), a website or a file.
    /// It is saved with the page through XamlWriter and read back through XamlReader.
    /// </summary>
    public class LinkingButton : Button
    {
        /// <summary>
        /// These are written into the page's XAML by name; renaming them or the class stops saved
        /// pages from loading back.
        /// </summary>
        public string NoteName { get; set; } = "";
        public int PageIndex { get; set; }
        public NoteTypes Type { get; set; }
    }
}
