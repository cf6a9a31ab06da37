/*
 * Calls the steps a drawing note's page uses, in the same order the page uses them, with paths
 * built with "/" separators and a trailing slash. SetupPages is the part every test opens with: it
 * creates the Files folder and, only when pages.json is missing, saves the note's own canvas file
 * as the first page. The tests then add, rename and delete pages through PageController and check
 * the files on disk and in pages.json.
 */
using RaltaRo;
using RaltaRo.Controller;
using RaltaRo.ListContent;
using RaltaRo.Model;

namespace PLP_NoTas.Tests;

/// <summary>The drawing page's data steps, called as EditDrawing calls them (its folder path ends with "/").</summary>
public class DrawingNoteTests : DataFolder
{
    /// <summary>
    /// The note becomes the current note (index 0), and its Draw folder and canvas file are created
    /// before the path is returned.
    /// </summary>
    private string OpenNote(string name)
    {
        Utilities.listNotes.Add(new NotesContent { Name = name, Type = NoteTypes.Draw });
        Utilities.currentNotesIndex = 0;
        DataHandler.CreateNoteFolderFile(name, NoteTypes.Draw);
        return DataHandler.path + "/Notivity/App/Notes/" + name + "/";
    }

    // EditDrawing's constructor and SetupPages: a note without pages.json gets its own canvas file as first page.
    private static List<PageData> SetupPages(string noteFolderPath)
    {
        NoteManagement.CreateWorkspaceFolders(noteFolderPath, "Files");
        var pages = PageController.LoadPages(noteFolderPath);
        // On a second opening pages.json exists, so no first page is added again.
        if (pages.Count == 0)
        {
            var page1 = PageController.GetFirstPage(noteFolderPath);
            // A new PageData with only Name, Date and File copied from the first page.
            pages.Add(new PageData { Name = page1.Name, Date = page1.Date, File = page1.File });
            PageController.SavePages(pages, noteFolderPath);
        }
        return pages;
    }

    [Fact]
    public void OpeningADrawingNoteMakesItsFilesFolderAndItsFirstPageOnce()
    {
        string folder = OpenNote("Sketch");

        // Opening twice still leaves a single page, and it keeps the same file.
        var first = Assert.Single(SetupPages(folder));
        var again = Assert.Single(SetupPages(folder));

        Assert.True(Directory.Exists(Path.Combine(NoteFolder("Sketch"), "Files")));
        Assert.Equal(("Sketch", first.File), (again.Name, again.File));
        Assert.StartsWith("<InkCanvas", File.ReadAllText(again.File));
    }

    [Fact]
    public void PagesAreAddedRenamedAndDeletedAsThePageDoes()
    {
        string folder = OpenNote("Book");
        var pages = SetupPages(folder);

        // SavePage_Btn_Click, adding
        pages.Add(new PageData { Name = "Draft", File = PageController.CreatePage("Draft", folder, true) });
        PageController.SavePages(pages, folder);
        Assert.StartsWith("<InkCanvas", File.ReadAllText(Path.Combine(NoteFolder("Book"), "Draft.nts")));

        // SavePage_Btn_Click, editing
        File.AppendAllText(pages[1].File, "<!-- strokes -->");
        string old = pages[1].Name;
        pages[1].Name = "Final";
        // RenamePage returns the new file path. The old file is gone and the marker is found in
        // the new one, so the content moved with the file.
        pages[1].File = PageController.RenamePage(old, "Final", folder);
        PageController.SavePages(pages, folder);
        Assert.False(File.Exists(Path.Combine(NoteFolder("Book"), "Draft.nts")));
        Assert.EndsWith("<!-- strokes -->", File.ReadAllText(PageController.LoadPages(folder)[1].File));

        // DeletePage_Btn_Click; a page whose file is already gone is deleted without an error
        PageController.DeletePage(folder, pages[1].Name);
        // The file is already gone on this second call, and it must not throw.
        PageController.DeletePage(folder, pages[1].Name);
        pages.RemoveAt(1);
        PageController.SavePages(pages, folder);
        Assert.False(File.Exists(Path.Combine(NoteFolder("Book"), "Final.nts")));
        Assert.Equal(new[] { "Book" }, PageController.LoadPages(folder).Select(p => p.Name));
    }

    [Theory]
    [InlineData("rename")]
    [InlineData("create")]
    public void ATakenPageNameLeavesBothDrawingsAsTheyWere(string step)
    {
        string folder = OpenNote("Pad");
        // Two pages whose files are then overwritten with "a" and "b", so any overwrite would
        // show.
        string a = PageController.CreatePage("A", folder, true);
        string b = PageController.CreatePage("B", folder, true);
        File.WriteAllText(a, "a");
        File.WriteAllText(b, "b");

        // With "rename", renaming A to B while B exists gives back A's path unchanged. With
        // "create", creating B again gives back B's existing file. Neither case writes over a
        // file.
        string file = step == "rename" ? PageController.RenamePage("A", "B", folder) : PageController.CreatePage("B", folder, true);

        Assert.Equal(step == "rename" ? "a" : "b", File.ReadAllText(file));
        Assert.Equal(("a", "b"), (File.ReadAllText(a), File.ReadAllText(b)));
    }
}
