/*
 * Runs a text note's pages through one full cycle: first opening, adding a page, writing, renaming
 * and deleting. It checks that each page keeps a .md and a .nts file together and that pages.json
 * follows every change. The text is written with characters outside ASCII and a code fence, to
 * check that it comes back unchanged.
 */
using RaltaRo;
using RaltaRo.Controller;
using RaltaRo.ListContent;
using RaltaRo.Model;

namespace PLP_NoTas.Tests;

public class TextNoteTests : DataFolder
{
    [Fact]
    public void TextPagesAreCreatedWrittenRenamedAndDeletedWithTheirFiles()
    {
        Utilities.listNotes.Add(new NotesContent { Name = "Diary", Type = NoteTypes.Text });
        Utilities.currentNotesIndex = 0;
        DataHandler.CreateNoteFolderFile("Diary", NoteTypes.Text);
        // The trailing "/" matches the folder paths the page builds.
        string folder = NoteFolder("Diary") + "/";

        // Opening: no pages.json yet, so the note's own file is the first page.
        var pages = PageController.LoadPages(folder);
        Assert.Empty(pages);
        pages.Add(PageController.GetFirstPage(folder));
        // The new note's own page starts with no text.
        Assert.Equal("", PageController.LoadPageText(pages[0].File));

        // A page added, written, renamed.
        pages.Add(new PageData { Name = "Monday", File = PageController.CreatePageText("Monday", folder) });
        PageController.SavePages(pages, folder);
        string text = "# Montag\n\nÜbung *macht* den Meister.\n\n```csharp\nConsole.WriteLine(1);\n```\n";
        PageController.SavePageText(pages[1].File, text);

        pages[1].Name = "Tuesday";
        // RenamePageText moves both files of the page: the old .md is gone and the new .nts
        // exists.
        pages[1].File = PageController.RenamePageText("Monday", "Tuesday", folder);
        PageController.SavePages(pages, folder);

        Assert.False(File.Exists(Path.Combine(folder, "Monday.md")));
        Assert.True(File.Exists(Path.Combine(folder, "Tuesday.nts")));
        pages = PageController.LoadPages(folder);
        Assert.Equal(new[] { "Diary", "Tuesday" }, pages.Select(p => p.Name));
        Assert.Equal(1, PageController.GetPageIndex(pages, "Tuesday"));
        Assert.Equal(text, PageController.LoadPageText(pages[1].File));

        // Deleted: both files go, the list is saved without it.
        PageController.DeletePageText(folder, "Tuesday");
        pages.RemoveAt(1);
        PageController.SavePages(pages, folder);

        // Sorted by name, only the note's own two files and pages.json are left.
        Assert.Equal(new[] { "Diary.md", "Diary.nts", "pages.json" }, Directory.GetFiles(folder).Select(Path.GetFileName).Order());
        Assert.Equal(-1, PageController.GetPageIndex(PageController.LoadPages(folder), "Tuesday"));
    }
}
