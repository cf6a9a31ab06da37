/*
 * Declares a contract for pages that can be told to save immediately.
 */
namespace RaltaRo.Controller
{
    public interface ISaveablePage
    {
        void SaveNow();
    }
}
