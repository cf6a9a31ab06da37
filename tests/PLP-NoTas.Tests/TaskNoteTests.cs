/*
 * Calls the data steps of a task note in the order its page uses them. Each page's tasks go
 * through Utilities.listTasks: load the page's file, edit the list, save it back. The tests cover
 * pages holding separate task lists, a note rename (after which the page paths in pages.json have
 * to be rewritten), deleting a workspace's last note, and the workspace name shown for a note.
 */
using RaltaRo;
using RaltaRo.Controller;
using RaltaRo.ListContent;
using RaltaRo.Model;

namespace PLP_NoTas.Tests;

/// <summary>The data steps of a task note (EditTasks), called as the page calls them.</summary>
public class TaskNoteTests : DataFolder
{
    /// <summary>The note's folder, written as EditTasks writes it.</summary>
    private static string NotePath(string name) => DataHandler.path + "/Notivity/App/Notes/" + name + "/";

    /// <summary>
    /// The new note becomes the current note because it is the last one added, which is the note
    /// Delete_Btn_Click removes in the workspace test.
    /// </summary>
    private static void OpenTaskNote(string name, string pad = "Work")
    {
        Utilities.listNotes.Add(new NotesContent { Name = name, Type = NoteTypes.Tasks, NotePad = pad });
        Utilities.currentNotesIndex = Utilities.listNotes.Count - 1;
        DataHandler.CreateNoteFolderFile(name, NoteTypes.Tasks);
    }

    /// <summary>SetupPages of a new note, then AddPage: the note's own file and a new task page.</summary>
    private static List<PageData> FirstAndAddedPage(string note, string added)
    {
        // A new note has no pages.json, so this list starts empty.
        var pages = PageController.LoadPages(NotePath(note));
        var first = PageController.GetFirstPage(NotePath(note));
        pages.Add(new PageData { Name = first.Name, Date = first.Date, File = first.File });
        // With false, CreatePage makes an empty file for a task page. Loading it gives no tasks.
        pages.Add(new PageData { Name = added, Date = DateTime.Now, File = PageController.CreatePage(added, NotePath(note), false) });
        PageController.SavePages(pages, NotePath(note));
        return pages;
    }

    [Fact]
    public void EachPageKeepsItsOwnTasksWithTheirLinks()
    {
        OpenTaskNote("Trip");
        var pages = FirstAndAddedPage("Trip", "Packing");

        Utilities.listTasks = DataHandler.LoadTasks(pages[0].File);
        // A link to a website and, in the next task, one to page 2 of a drawing. Both must survive
        // a save and a load.
        Utilities.listTasks.Add(new TaskContent { Task = "Book", Priority = 2, Location = "Online", TreeNoteType = NoteTypes.Website, TreeNoteName = "https://example.org", NoteTypeUC = "\uF1EB" });
        Utilities.listTasks.Add(new TaskContent { Task = "Plan", Priority = 1, TreeNoteType = NoteTypes.Draw, TreeNoteName = "Map", PageIndex = 2 });
        DataHandler.SaveTasks(pages[0].File);

        // ChangePage(1): the new page's file is empty, so it opens with no tasks.
        Utilities.listTasks = DataHandler.LoadTasks(pages[1].File);
        Assert.Empty(Utilities.listTasks);
        Utilities.listTasks.Add(new TaskContent { Task = "Socks" });
        DataHandler.SaveTasks(pages[1].File);

        var loaded = PageController.LoadPages(NotePath("Trip"));
        Assert.Equal(new[] { "Trip", "Packing" }, loaded.Select(p => p.Name));
        var first = DataHandler.LoadTasks(loaded[0].File);
        Assert.Equal(("Book", "Online", "Website", "https://example.org"), (first[0].Task, first[0].Location, first[0].TreeNoteType.ToString(), first[0].TreeNoteName));
        Assert.Equal(("Map", "Draw", 2), (first[1].TreeNoteName, first[1].TreeNoteType.ToString(), first[1].PageIndex));
        Assert.Equal("Socks", Assert.Single(DataHandler.LoadTasks(loaded[1].File)).Task);
    }

    [Fact]
    public void RenamedNoteFindsItsPagesAndTasksInTheNewFolder()
    {
        OpenTaskNote("Trip");
        var pages = FirstAndAddedPage("Trip", "Packing");
        // listTasks is still the empty list from DataFolder, so page 1 is saved holding only
        // Socks.
        Utilities.listTasks.Add(new TaskContent { Task = "Socks" });
        DataHandler.SaveTasks(pages[1].File);

        // TB_Name_LostFocus with a new, allowed name
        DataHandler.RenameNotes("Trip", "Holiday");
        Utilities.listNotes[0].Name = "Holiday";
        foreach (var p in pages)
        {
            // pages.json holds full file paths, so each one is rebuilt under the new folder from
            // its file name.
            p.File = NotePath("Holiday") + "/" + Path.GetFileName(p.File);
        }
        PageController.SavePages(pages, NotePath("Holiday"));

        Assert.False(Directory.Exists(NoteFolder("Trip")));
        var loaded = PageController.LoadPages(NotePath("Holiday"));
        // Page names stay as they were; the first page is still called "Trip".
        Assert.Equal(new[] { "Trip", "Packing" }, loaded.Select(p => p.Name));
        Assert.All(loaded, p => Assert.True(File.Exists(p.File)));
        Assert.Equal("Socks", Assert.Single(DataHandler.LoadTasks(loaded[1].File)).Task);
    }

    [Theory]
    [InlineData(1, false)]
    [InlineData(2, true)]
    public void DeletingTheLastNoteOfAWorkspaceDeletesTheWorkspace(int notesInWorkspace, bool workspaceKept)
    {
        Utilities.listNotePads.AddRange(new[] { new NB_Content { Name = "Work" }, new NB_Content { Name = "Home" } });
        // Garden, in Home, is note 0.
        OpenTaskNote("Garden", "Home");
        // Notes are added from the highest number down, so Note1 comes last and is the current
        // note.
        for (int i = notesInWorkspace; i >= 1; i--)
        {
            OpenTaskNote("Note" + i, "Work");
        }

        // Delete_Btn_Click on Note1
        var removePad = Utilities.listNotes[Utilities.currentNotesIndex].NotePad;
        DataHandler.DeleteNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name);
        Utilities.listNotes.RemoveAt(Utilities.currentNotesIndex);
        // With one note in Work, none is left after Note1 goes, so Work is deleted. With two,
        // Note2 keeps Work alive. In both cases the number of notes left equals notesInWorkspace:
        // Garden alone, or Garden and Note2.
        if (NoteManagement.GetCountofCurrentWorkspace(removePad) == 0)
        {
            DeleteController.DeleteWorkspace(removePad);
        }
        DataHandler.Save();

        DataHandler.Load();
        Assert.False(Directory.Exists(NoteFolder("Note1")));
        Assert.Equal(workspaceKept, Utilities.listNotePads.Any(p => p.Name == "Work"));
        Assert.Contains(Utilities.listNotePads, p => p.Name == "Home");
        Assert.Equal(notesInWorkspace, Utilities.listNotes.Count);
        Assert.True(Directory.Exists(NoteFolder("Garden")));
    }

    [Theory]
    [InlineData("Home", 0, "Home")]
    [InlineData("", 0, "Set Workspace")]
    [InlineData("Home", -1, "Set Workspace")]
    public void WorkspaceButtonNamesTheNotesWorkspace(string pad, int noteIndex, string shown)
    {
        OpenTaskNote("Trip", "Work");

        // LB_listPads_SelectionChanged; -1 is the page's timer after the note was deleted.
        Utilities.listNotes[0].NotePad = pad;
        // The workspace is read back only after a save and a load.
        DataHandler.Save();
        DataHandler.Load();

        // Gives the note's workspace name. It gives "Set Workspace" when that name is empty or
        // when the index is -1.
        Assert.Equal(shown, NoteManagement.GetWorkspaceOfNote(noteIndex));
    }
}
