/*
 * Checks DataHandler's saving and loading, note folders, import, naming and backups, together with
 * PageController's page list and DeleteController's workspace deletion. Each test works inside the
 * temporary root from DataFolder. It sets up Utilities' lists or writes files, calls the code
 * under test, and then checks both the lists in memory and the files on disk, such as notes.json
 * and pages.json. Several tests reload the lists from disk, so what is checked is what was
 * actually saved.
 */
using RaltaRo;
using RaltaRo.Controller;
using RaltaRo.ListContent;
using RaltaRo.Model;
using System.Text.Json;

namespace PLP_NoTas.Tests;

public class DataHandlerTests : DataFolder
{
    /// <summary>
    /// NotePad holds the name of the note's workspace.
    /// </summary>
    private static NotesContent Note(string name, NoteTypes type, string pad) => new() { Name = name, Type = type, NotePad = pad };

    [Fact]
    public void NotesAndWorkspacesAreSavedAndLoaded()
    {
        Utilities.listNotePads.Add(new NB_Content { Name = "Work", LastEditedNote = 0 });
        Utilities.listNotes.Add(Note("Plan", NoteTypes.Tasks, "Work"));
        DataHandler.Save();

        // The lists are replaced before Load, so anything found afterwards can only have come from
        // disk.
        Utilities.listNotes = new();
        Utilities.listNotePads = new();
        DataHandler.Load();

        Assert.Equal("Work", Assert.Single(Utilities.listNotePads).Name);
        var note = Assert.Single(Utilities.listNotes);
        Assert.Equal(("Plan", NoteTypes.Tasks, "Work"), (note.Name, note.Type, note.NotePad));
    }

    [Fact]
    public void EmptyOrMissingFilesLoadAsEmptyLists()
    {
        // An empty file and a missing file both load as an empty task list.
        File.WriteAllText(Path.Combine(App, "tasks.nts"), "");
        Assert.Empty(DataHandler.LoadTasks(Path.Combine(App, "tasks.nts")));
        Assert.Empty(DataHandler.LoadTasks(Path.Combine(App, "missing.nts")));
        Assert.Empty(DataHandler.LoadEvents());
        // A folder with no pages.json gives an empty page list.
        Assert.Empty(PageController.LoadPages(App));
    }

    [Fact]
    public void TasksAndEventsAreSavedAndLoaded()
    {
        string file = Path.Combine(App, "t.nts");
        Utilities.listTasks.Add(new TaskContent { Task = "Call", Priority = 2, DateTime = new DateTime(2026, 12, 24, 9, 30, 0) });
        DataHandler.SaveTasks(file);
        var task = Assert.Single(DataHandler.LoadTasks(file));
        Assert.Equal(("Call", 2, new DateTime(2026, 12, 24, 9, 30, 0)), (task.Task, task.Priority, task.DateTime));

        // OriginalIndex 5 is saved here but loads back as 0, while LinkedNote comes back. The
        // index is rebuilt by queries and is not kept on disk.
        DataHandler.SaveEvents(new() { new CalendarEventContext { EventTitle = "Meet", OriginalIndex = 5, LinkedNote = Note("Plan", NoteTypes.Tasks, "") } });
        var ev = Assert.Single(DataHandler.LoadEvents());
        Assert.Equal(("Meet", "Plan", 0), (ev.EventTitle, ev.LinkedNote.Name, ev.OriginalIndex));
    }

    [Fact]
    public void NoteFolderIsMadeByTypeRenamedAndDeleted()
    {
        // Each type gets a different set of files: Text gets .md and .nts, Tasks gets only .nts,
        // and Draw gets a .nts that starts with ink canvas markup.
        DataHandler.CreateNoteFolderFile("T", NoteTypes.Text);
        DataHandler.CreateNoteFolderFile("K", NoteTypes.Tasks);
        DataHandler.CreateNoteFolderFile("D", NoteTypes.Draw);

        Assert.True(File.Exists(Path.Combine(NoteFolder("T"), "T.md")));
        Assert.True(File.Exists(Path.Combine(NoteFolder("T"), "T.nts")));
        Assert.Equal(new[] { "K.nts" }, Directory.GetFiles(NoteFolder("K")).Select(Path.GetFileName));
        Assert.StartsWith("<InkCanvas", File.ReadAllText(Path.Combine(NoteFolder("D"), "D.nts")));

        // Renaming moves the whole folder, so the old path is gone.
        DataHandler.RenameNotes("K", "K2");
        Assert.False(Directory.Exists(NoteFolder("K")));
        Assert.True(Directory.Exists(NoteFolder("K2")));

        DataHandler.DeleteNoteFolderFile("K2");
        Assert.False(Directory.Exists(NoteFolder("K2")));
    }

    [Theory]
    [InlineData("md", "Text")]
    [InlineData("tasks", "Tasks")]
    [InlineData("ink", "Draw")]
    public void ImportedNoteFolderBecomesANoteOfItsKind(string kind, string expected)
    {
        Utilities.listNotes.Add(Note("Open", NoteTypes.Text, "Work"));
        Utilities.currentNotesIndex = 0;
        string source = Path.Combine(Root, "export", "Trip");
        Directory.CreateDirectory(source);
        // How the .nts content is built: a JSON array of tasks for "tasks", ink canvas markup for
        // "ink", and an empty file for "md". Only "md" also gets a Trip.md.
        File.WriteAllText(Path.Combine(source, "Trip.nts"), kind switch
        {
            "tasks" => JsonSerializer.Serialize(new[] { new TaskContent { Task = "Pack" } }),
            "ink" => "<InkCanvas xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"></InkCanvas>",
            _ => ""
        });
        if (kind == "md") File.WriteAllText(Path.Combine(source, "Trip.md"), "# Trip");

        // The imported note's type must be worked out from these files alone.
        DataHandler.Import(source);

        // The imported note is inserted at index 0 and takes the workspace of the note that was
        // open.
        var note = Utilities.listNotes[0];
        Assert.Equal(("Trip", expected, "Work"), (note.Name, note.Type.ToString(), note.NotePad));
        Assert.True(File.Exists(Path.Combine(NoteFolder("Trip"), "Trip.nts")));
        // Opening note "Open" moves from index 0 to 1, so currentNotesIndex must move with it to
        // stay on that note.
        Assert.Equal("Open", Utilities.listNotes[Utilities.currentNotesIndex].Name);
        // Import saves notes.json itself, without a separate Save call.
        Assert.Contains("Trip", File.ReadAllText(Path.Combine(App, "notes.json")));
    }

    [Fact]
    public void ImportOfATakenNameGetsANewName()
    {
        // "Trip" is already taken, so the imported folder of the same name must get another name.
        Utilities.listNotes.Add(Note("Trip", NoteTypes.Text, "Work"));
        Utilities.currentNotesIndex = 0;
        string source = Path.Combine(Root, "export", "Trip");
        Directory.CreateDirectory(source);
        File.WriteAllText(Path.Combine(source, "Trip.nts"), "");
        File.WriteAllText(Path.Combine(source, "Trip.md"), "# Trip");

        DataHandler.Import(source);

        Assert.Equal(2, Utilities.listNotes.Count);
        string name = Utilities.listNotes[0].Name;
        Assert.NotEqual("Trip", name);
        Assert.True(File.Exists(Path.Combine(NoteFolder(name), name + ".md")));
        // The new name is now taken, so the next free name differs from it.
        Assert.NotEqual(name, Utilities.CheckName());
    }

    [Fact]
    public void ImportNameFollowsTheHighestImportNumber()
    {
        // The highest number on a plain "Import" name is 2, so the next name is Import3. "My
        // Import" does not change that.
        foreach (var name in new[] { "Import", "Import1", "Import2", "My Import" })
            Utilities.listNotes.Add(Note(name, NoteTypes.Text, "Work"));
        Assert.Equal("Import3", DataHandler.CheckName());
    }

    [Fact]
    public void NewNoteNameIsNotTaken()
    {
        string first = Utilities.CheckName();
        Utilities.listNotes.Add(Note(first, NoteTypes.Draw, ""));
        Assert.NotEqual(first, Utilities.CheckName());
    }

    [Fact]
    public void DeletingAWorkspaceDeletesItsNotesAndFolders()
    {
        // Notes A and C are in workspace Old, and B is in Keep. Each note also gets a folder.
        Utilities.listNotePads.AddRange(new[] { new NB_Content { Name = "Old" }, new NB_Content { Name = "Keep" } });
        foreach (var (name, pad) in new[] { ("A", "Old"), ("B", "Keep"), ("C", "Old") })
        {
            Utilities.listNotes.Add(Note(name, NoteTypes.Tasks, pad));
            DataHandler.CreateNoteFolderFile(name, NoteTypes.Tasks);
        }

        DeleteController.DeleteWorkspace("Old");

        Assert.Equal("B", Assert.Single(Utilities.listNotes).Name);
        Assert.Equal("Keep", Assert.Single(Utilities.listNotePads).Name);
        Assert.False(Directory.Exists(NoteFolder("A")));
        Assert.False(Directory.Exists(NoteFolder("C")));
        Assert.True(Directory.Exists(NoteFolder("B")));
        // The deletion is saved straight to notes.json.
        Assert.DoesNotContain("Old", File.ReadAllText(Path.Combine(App, "notes.json")));
    }

    [Fact]
    public void PagesOfANoteAreSavedAndTheFirstIsTheNotesOwnFile()
    {
        Utilities.listNotes.Add(Note("Book", NoteTypes.Draw, ""));
        Utilities.currentNotesIndex = 0;
        DataHandler.CreateNoteFolderFile("Book", NoteTypes.Draw);
        // The true flag makes a drawing page, as in DrawingNoteTests. The call returns the path of
        // the file it made.
        string chapter = PageController.CreatePage("Appendix", NoteFolder("Book"), true);

        // The first page takes the note's own name and file.
        var first = PageController.GetFirstPage(NoteFolder("Book"));
        Assert.Equal("Book", first.Name);

        PageController.SavePages(new() { first, new PageData { Name = "Appendix", File = chapter } }, NoteFolder("Book"));
        var pages = PageController.LoadPages(NoteFolder("Book"));
        Assert.Equal(new[] { "Book", "Appendix" }, pages.Select(p => p.Name));
        // Pages saved without settings load with BackgroundMode "0".
        Assert.Equal("0", pages[1].Config.BackgroundMode);
        // GetPageIndex finds a page by name; Appendix is at position 1.
        Assert.Equal(1, PageController.GetPageIndex(pages, "Appendix"));
    }

    [Fact]
    public void BackupCopiesTheAppFolder()
    {
        Utilities.listNotes.Add(Note("Kept", NoteTypes.Text, ""));
        DataHandler.Save();
        // The backup target is set under Root, so Dispose removes it too.
        RaltaRo.Properties.Settings.Default.BackUpPath = Path.Combine(Root, "Notivity", "BackUps");

        DataHandler.CreateBackUp();

        // The search goes through subfolders because the backup's own folder name is not known
        // here.
        var copy = Assert.Single(Directory.GetFiles(Path.Combine(Root, "Notivity", "BackUps"), "notes.json", SearchOption.AllDirectories));
        Assert.Contains("Kept", File.ReadAllText(copy));
    }

    [Fact]
    public void CopyFileMakesTheTargetFolderAndFailsWithoutSource()
    {
        string source = Path.Combine(Root, "a.png");
        File.WriteAllText(source, "x");
        // The note folder N and its Files subfolder do not exist yet.
        string target = Path.Combine(NoteFolder("N"), "Files", "a.png");

        Assert.True(FileManagement.CopyFile(source, target));
        Assert.True(File.Exists(target));
        // A missing source gives false instead of an exception.
        Assert.False(FileManagement.CopyFile(Path.Combine(Root, "none.png"), target + "2"));
    }
}
