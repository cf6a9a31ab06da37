/*
 * Gives each test class its own data folder. The constructor creates Root/Notivity/App/Notes under
 * the temp folder, points DataHandler.path at Root and replaces Utilities' static lists. Dispose
 * deletes the whole tree. These are shared static fields, so the assembly attribute turns off
 * parallel test runs.
 */
using RaltaRo;
using RaltaRo.Model;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PLP_NoTas.Tests;

/// <summary>Points the app's data folder at a fresh temporary folder, with the folders DataHandler.Create makes, and empty lists.</summary>
public abstract class DataFolder : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so a new GUID gives each test its own root.
    /// </summary>
    protected readonly string Root = Path.Combine(Path.GetTempPath(), "notivity-tests-" + Guid.NewGuid().ToString("N"));

    protected string App => Path.Combine(Root, "Notivity", "App");
    protected string Notes => Path.Combine(App, "Notes");

    protected DataFolder()
    {
        Directory.CreateDirectory(Notes);
        DataHandler.path = Root;
        Utilities.listNotes = new();
        Utilities.listNotePads = new();
        Utilities.listTasks = new();
        Utilities.pages = new();
        Utilities.calendarEvents = new();
        Utilities.currentNotesIndex = -1;
    }

    protected string NoteFolder(string name) => Path.Combine(Notes, name);

    public void Dispose() => Directory.Delete(Root, true);
}
