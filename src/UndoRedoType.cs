/*
 * Internal two-value enum telling stroke entries apart from element entries.
 */
namespace RaltaRo
{
    internal enum UndoRedoType
    {
        Stroke,
        Element
    }
}
