/*
 * Edits a text note as a list of pages, each with Markdown text and a rendered preview. The
 * constructor finds the note's folder from the shared Utilities state and records this note as the
 * last one opened. It then loads the pages into the list box and starts a polling timer. Selecting
 * a page loads its text and renders it, and each edit saves the page and renders it again.
 * preIndex controls whether a text change is saved. A name panel adds or renames pages, and
 * deleting a page always leaves at least one.
 */
using Markdig;
using Markdown.ColorCode;
using Microsoft.Web.WebView2.Wpf;
using RaltaRo.Controller;
using RaltaRo.ListContent;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace RaltaRo
{
    /// <summary>
    /// A text note: its pages, the selected page's Markdown and its rendered preview.
    /// </summary>
    public partial class EditText : Page
    {
        /// <summary>
        /// True when the name panel renames the selected page, false when it adds a new one. Save
        /// and cancel both reset it to false.
        /// </summary>
        bool isEdit = false;

        /// <summary>
        /// Folder of the current note, ending in "/". The page list and every page file are read
        /// and written under it.
        /// </summary>
        private string noteFolderPath = "";

        /// <summary>
        /// Index of the page whose text is in TB_Markdown, or -1 while no page is loaded or while
        /// the text is being swapped. TextChanged saves only when it is 0 or more.
        /// </summary>
        int preIndex = -1;

        public EditText()
        {
            InitializeComponent();
            this.noteFolderPath = DataHandler.path + "/Notivity/App/Notes/" + Utilities.listNotes[Utilities.currentNotesIndex].Name + "/";

            // Stores this note as the last one opened, and in the loop below as the last edited
            // note of the first notepad whose name matches.
            Properties.Settings.Default.LastOpenNoteIndex = Utilities.currentNotesIndex;
            for (int i = 0; i < Utilities.listNotePads.Count; i++)
            {
                if (Utilities.listNotePads[i].Name == Utilities.listNotes[Utilities.currentNotesIndex].NotePad)
                {
                    Utilities.listNotePads[i].LastEditedNote = Utilities.currentNotesIndex;
                    break;
                }
            }
            MainWindow.UpdateTitle("Notivity Classic - " + Utilities.listNotes[Utilities.currentNotesIndex].NotePad + " / " + Utilities.listNotes[Utilities.currentNotesIndex].Name + " (" + Utilities.listNotes[Utilities.currentNotesIndex].Type.ToString() + ")");

            // SetupPages fills Utilities.pages before the timer starts, because the timer's tick
            // indexes that list.
            SetupPages();
            Timer();
        }

        /// <summary>
        /// Renders Markdown into a WebView2, in the style the settings give.
        /// </summary>
        private static readonly MarkdownPipeline pipeline = new MarkdownPipelineBuilder().UseAdvancedExtensions().UseColorCode().Build();

        /// <summary>
        /// async void, so callers don't wait. The WebView2 core is made ready first, and the whole
        /// document is then replaced with the rendered HTML, with the settings' CSS inlined in the
        /// head.
        /// </summary>
        public static async void ShowMarkdown(WebView2 view, string markdown)
        {
            await view.EnsureCoreWebView2Async();

            string result = Markdig.Markdown.ToHtml(markdown, pipeline);
            string md_html = "<!DOCTYPE html><html><head>" +
                    "<style>" + MarkDownStyles.CSS() + "</style>" +
                    "</head><body>" + result + "</body></html>";

            view.NavigateToString(md_html);
        }

        void SetupPages()
        {
            // Utilities.pages is shared, and the timer and every handler below index into it.
            Utilities.pages = PageController.LoadPages(noteFolderPath);

            if (Utilities.pages.Count == 0)
            {
                // A note with no pages gets a first page, and the list is saved at once so the
                // next load finds it.
                Utilities.pages.Add(PageController.GetFirstPage(noteFolderPath));
                PageController.SavePages(Utilities.pages, noteFolderPath);
            }

            // A stored PageIndex outside the list is reset; for example, PageIndex 5 with 3 pages
            // becomes 0.
            if (Utilities.listNotes[Utilities.currentNotesIndex].PageIndex < 0 || Utilities.listNotes[Utilities.currentNotesIndex].PageIndex >= Utilities.pages.Count)
            {
                Utilities.listNotes[Utilities.currentNotesIndex].PageIndex = 0;
            }

            LB_Pages.ItemsSource = Utilities.pages;
            // Setting SelectedIndex raises SelectionChanged, which loads and renders that page
            // through ChangePage.
            LB_Pages.SelectedIndex = Utilities.listNotes[Utilities.currentNotesIndex].PageIndex;
        }

        void Timer()
        {
            // Countdown of ticks at 20 ms each. After 501 ticks, about 10 s, the timer stops the
            // first time this page is no longer current. Until then it keeps polling, even while
            // another page is shown.
            int i = 501;
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(20);
            timer.Tick += (object s, EventArgs a) =>
            {
                i--;

                // A page jump requested elsewhere through Utilities.goToPageIndex is taken once.
                // It is reset to -1 even when it is past the end of the list.
                if (Utilities.currentPage == this && Utilities.goToPageIndex >= 0)
                {
                    if (Utilities.goToPageIndex < Utilities.pages.Count)
                    {
                        ChangePage(Utilities.goToPageIndex);
                    }
                    Utilities.goToPageIndex = -1;
                }

                if (Utilities.currentPage != this)
                {
                    if (i <= 0)
                    {
                        timer.Stop();
                    }
                }
            };
            timer.Start();
        }

        private void LB_Pages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangePage(LB_Pages.SelectedIndex);
        }

        void ChangePage(int index)
        {
            // Skips -1, which happens while ItemsSource is cleared, and skips the page already
            // shown. That check also ends the re-entrant SelectionChanged raised by setting
            // SelectedIndex below.
            if (index >= 0 && preIndex != index)
            {
                // Set to -1 before the text is replaced, so TextChanged doesn't write the loaded
                // text into the previous page's file.
                preIndex = -1;
                TB_Markdown.Text = PageController.LoadPageText(Utilities.pages[index].File);
                // Set before SelectedIndex, so the re-entrant ChangePage call sees the same index
                // and does nothing.
                preIndex = index;
                LB_Pages.SelectedIndex = index;
                Utilities.listNotes[Utilities.currentNotesIndex].PageIndex = index;
                ShowMarkdown(MD_View, TB_Markdown.Text);
            }
        }

        private void TB_Markdown_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke writes the whole page file and renders the preview again.
            if (preIndex >= 0)
            {
                PageController.SavePageText(Utilities.pages[preIndex].File, TB_Markdown.Text);
                ShowMarkdown(MD_View, TB_Markdown.Text);
            }
        }

        private void PopOut_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (preIndex >= 0)
            {
                new PopOutMarkdown_Win(Utilities.pages[preIndex]).Show();
            }
        }

        private void AddPage_Btn_Click(object sender, RoutedEventArgs e)
        {
            TBK_PagesTitle.Text = "Add Page";
            TB_PageName.Text = "";
            isEdit = false;
            EditPage.Visibility = Visibility.Visible;
        }

        private void EditPageData(object sender, RoutedEventArgs e)
        {
            if (LB_Pages.SelectedIndex >= 0)
            {
                TBK_PagesTitle.Text = "Edit " + Utilities.pages[LB_Pages.SelectedIndex].Name;
                TB_PageName.Text = Utilities.pages[LB_Pages.SelectedIndex].Name;
                isEdit = true;

                EditPage.Visibility = Visibility.Visible;
            }
        }

        private void SavePage_Btn_Click(object sender, RoutedEventArgs e)
        {
            string name = TB_PageName.Text.Trim();
            // Rejects empty names, spaces and characters that Windows file names can't contain.
            if (!string.IsNullOrEmpty(name) && !name.Contains("\"") && !name.Contains(" ") && !name.Contains("/") && !name.Contains("\\") &&
                !name.Contains(":") && !name.Contains("*") && !name.Contains("?") &&
                !name.Contains("<") && !name.Contains(">") && !name.Contains("|"))
            {
                // A name is taken when a .nts or .md file of that name exists. So renaming a page
                // to its own current name is also refused.
                if (!File.Exists(Path.Combine(noteFolderPath, name + ".nts")) && !File.Exists(Path.Combine(noteFolderPath, name + ".md")))
                {
                    if (isEdit)
                    {
                        var oldName = Utilities.pages[LB_Pages.SelectedIndex].Name;
                        Utilities.pages[LB_Pages.SelectedIndex].Name = name;
                        Utilities.pages[LB_Pages.SelectedIndex].File = PageController.RenamePageText(oldName, name, noteFolderPath);
                        isEdit = false;
                    }
                    else
                    {
                        string path = PageController.CreatePageText(name, noteFolderPath);
                        Utilities.pages.Add(new PageData() { Name = name, Date = DateTime.Now, File = path });
                    }
                    PageController.SavePages(Utilities.pages, noteFolderPath);

                    // Clearing ItemsSource first makes the list box rebuild its items from the
                    // changed list.
                    LB_Pages.ItemsSource = null;
                    LB_Pages.ItemsSource = Utilities.pages;
                    // Selects the saved page by its name, which loads it through ChangePage.
                    LB_Pages.SelectedIndex = PageController.GetPageIndex(Utilities.pages, name);
                    EditPage.Visibility = Visibility.Collapsed;
                }
                else
                {
                    TellBox box = new TellBox("This name already exists! ", "Error");
                    box.ShowDialog();
                }
            }
            else
            {
                TellBox box = new TellBox("The following characters are not allowed:\r\nSpace \" / \\ : * ? < > |", "Error");
                box.ShowDialog();
            }
        }

        private void CancelPage_Btn_Click(object sender, RoutedEventArgs e)
        {
            EditPage.Visibility = Visibility.Collapsed;
            isEdit = false;
        }

        private void DeletePage_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (LB_Pages.SelectedIndex < 0)
            {
                return;
            }

            var box = new TellBox("Are you sure you want to delete \"" + Utilities.pages[LB_Pages.SelectedIndex].Name + "\"?\r\nThis cannot be undone.", "Delete Page", Visibility.Visible, TellYesNo.Yes);
            if (box.ShowDialog() == true)
            {
                // At least one page must remain, so deleting the only page is refused.
                if (Utilities.pages.Count > 1)
                {
                    int backIndex = LB_Pages.SelectedIndex;

                    EditPage.Visibility = Visibility.Collapsed;
                    isEdit = false;
                    // The file is deleted by the page's name before its entry leaves the list,
                    // while the entry can still be read.
                    PageController.DeletePageText(noteFolderPath, Utilities.pages[backIndex].Name);

                    Utilities.pages.RemoveAt(backIndex);

                    PageController.SavePages(Utilities.pages, noteFolderPath);
                    // Resetting preIndex makes the selection of index 0 below load that page, even
                    // when 0 was the index shown before the delete.
                    preIndex = -1;
                    LB_Pages.ItemsSource = null;
                    LB_Pages.ItemsSource = Utilities.pages;
                    LB_Pages.SelectedIndex = 0;
                }
                else
                {
                    TellBox err = new TellBox("You can't delete all Pages!", "Error");
                    err.ShowDialog();
                }
            }
        }
    }
}
