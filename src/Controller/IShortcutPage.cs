/*
 * Declares a contract for pages that expose a parameterless Keys method.
 */
namespace RaltaRo.Controller
{
    public interface IShortcutPage
    {
        void Keys();
    }
}
