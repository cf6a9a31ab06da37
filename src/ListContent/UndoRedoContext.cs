using System.Windows;
using System.Windows.Ink;

namespace RaltaRo.ListContent
{
    /// <summary>A step of the drawing page's undo and redo lists: a stroke or an element, added or removed.</summary>
    internal class UndoRedoContext
    {
        /// <summary>
        /// Where the stroke or element goes back when the step is undone.
        /// </summary>
        public int Index { get; set; }
        public bool IsRemove { get; set; }
        public Stroke Stroke { get; set; }
        /// <summary>
        /// Says whether Stroke or UIElement holds the step.
        /// </summary>
        public UndoRedoType Type { get; set; }
        public UIElement UIElement { get; set; }
    }
}
