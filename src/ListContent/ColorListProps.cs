using System.Windows.Media;

namespace RaltaRo.ListContent
{
    /// <summary>A colour of the drawing palette, as kept in colors.json.</summary>
    public class ColorListProps
    {
        /// <summary>
        /// Property names are the keys in colors.json, so a rename loses saved colours.
        /// </summary>
        public Color Color { get; set; }
        public string Text { get; set; } = "";
    }
}
