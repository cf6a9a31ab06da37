/*
 * Shows and edits one task note, whose tasks are split across pages kept as files in the note's
 * folder, and lets each task link to another note, a web address or a file. Almost all state is
 * shared through Utilities: the note list and current note index, the page list and the task list
 * of the page on screen. The constructor loads the pages and the selected page's tasks, then
 * starts a timer that polls for page jumps and shortcuts and refreshes links. Every edit reorders
 * the task list by priority, rebinds LB_Tasks and calls Save, which writes the current page's
 * tasks, a thumbnail and the shared data.
 */
using Markdig;
using Markdown.ColorCode;
using Microsoft.Win32;
using NAudio.Wave;
using Ookii.Dialogs.Wpf;
using RaltaRo.Controller;
using RaltaRo.ListContent;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace RaltaRo
{
    public partial class EditTasks : Page
    {
        /// <summary>
        /// Index in Utilities.listTasks of the task whose link button was pressed last;
        /// ApplyLink_Btn_Click and the three add-note handlers write the link into that task.
        /// </summary>
        int selectedIndex = 0;
        /// <summary>
        /// True while the page panel was opened through EditPageData, so SavePage_Btn_Click renames
        /// the selected page instead of adding a new one.
        /// </summary>
        bool isEdit = false;
        /// <summary>
        /// Latch for the Ctrl+T shortcut: it is cleared when a task dialog opens and set again only
        /// once T is up, so holding the keys across timer ticks opens one dialog.
        /// </summary>
        bool allowAddTask = true;

        /// <summary>
        /// Folder of the current note, ending in a slash; rebuilt when the note is renamed, since
        /// page files and the page list live under it.
        /// </summary>
        private string noteFolderPath = "";

        /// <summary>
        /// Index of the page whose tasks are in Utilities.listTasks, or -1 when none is tracked;
        /// ChangePage saves the tasks back to this page before it loads another.
        /// </summary>
        int preIndex = -1;

        public EditTasks()
        {
            // The loading overlay is shown before the page is built and is hidden by SetupPages
            // once tasks are bound.
            Loading.Show();
            InitializeComponent();
            // Must be set before SetupPages, which loads and saves the page list from this folder.
            this.noteFolderPath = DataHandler.path + "/Notivity/App/Notes/" + Utilities.listNotes[Utilities.currentNotesIndex].Name + "/";

            Properties.Settings.Default.LastOpenNoteIndex = Utilities.currentNotesIndex;
            // Records this note as the last edited one on the first notepad whose name matches the
            // note's notepad; later pads with the same name are left alone.
            for (int i = 0; i < Utilities.listNotePads.Count; i++)
            {
                if (Utilities.listNotePads[i].Name == Utilities.listNotes[Utilities.currentNotesIndex].NotePad)
                {
                    Utilities.listNotePads[i].LastEditedNote = Utilities.currentNotesIndex;
                    break;
                }
            }
            MainWindow.UpdateTitle("Notivity Classic - " + Utilities.listNotes[Utilities.currentNotesIndex].NotePad + " / " + Utilities.listNotes[Utilities.currentNotesIndex].Name + " (" + Utilities.listNotes[Utilities.currentNotesIndex].Type.ToString() + ")");

            TB_Name.Text = Utilities.listNotes[Utilities.currentNotesIndex].Name;
            TB_description.Text = Utilities.listNotes[Utilities.currentNotesIndex].Description;
            SetPad_btn.Content = RaltaRo.Controller.NoteManagement.GetWorkspaceOfNote(Utilities.currentNotesIndex);
            // The note's icon is set every time the page opens, so a tasks note always carries
            // this icon in the shared list.
            Utilities.listNotes[Utilities.currentNotesIndex].TypeIcon = "\uf0ae";

            // SetupPages must run before CheckLinks, because CheckLinks walks the task list that
            // SetupPages loads.
            SetupPages();
            // A setting of "0" puts the notepad popup at offset 0; any other value moves it 190
            // units to the side.
            if (Utilities.MenuDropAlignment == "0")
            {
                dialog_popup.HorizontalOffset = 0;
            }
            else
            {
                dialog_popup.HorizontalOffset = 190;
            }

            CheckLinks();
            // Started last, so the first tick already sees loaded pages and tasks.
            Timer();
        }

        void SetupPages()
        {
            // The page list is replaced by a fresh load from the note folder, so pages of a
            // previously opened note never stay in it.
            Utilities.pages.Clear();
            Utilities.pages = PageController.LoadPages(noteFolderPath);

            // A stored page index outside the loaded pages falls back to 0; with 3 pages, a stored
            // 5 or -1 both become 0. This also covers a link whose page was never chosen.
            if (Utilities.listNotes[Utilities.currentNotesIndex].PageIndex < 0 || Utilities.listNotes[Utilities.currentNotesIndex].PageIndex >= Utilities.pages.Count)
            {
                Utilities.listNotes[Utilities.currentNotesIndex].PageIndex = 0;
            }

            int index = Utilities.listNotes[Utilities.currentNotesIndex].PageIndex;
            // When pages exist, the stored page is selected and its tasks loaded, and the method
            // returns before the page list is written back.
            if (Utilities.pages.Count >= 1 && index < Utilities.pages.Count)
            {
                LB_Pages.ItemsSource = Utilities.pages;
                LB_Pages.SelectedIndex = index;

                Utilities.listTasks = DataHandler.LoadTasks(Utilities.pages[index].File);
                OrderList();
                LB_Tasks.ItemsSource = Utilities.listTasks;
                Loading.Hide();
                return;
            }
            else
            {
                // With no pages on disk, one page is taken from PageController.GetFirstPage, added
                // as the only entry, and the list is then saved so the folder has a page list next
                // time.
                var firstPage = PageController.GetFirstPage(noteFolderPath);
                Utilities.pages.Add(new PageData() { Name = firstPage.Name, Date = firstPage.Date, File = firstPage.File });
                LB_Pages.ItemsSource = Utilities.pages;
                LB_Pages.SelectedIndex = 0;
                Utilities.listTasks = DataHandler.LoadTasks(Utilities.pages[0].File);
                OrderList();
                LB_Tasks.ItemsSource = Utilities.listTasks;
            }
            Loading.Hide();

            PageController.SavePages(Utilities.pages, noteFolderPath);
        }

        /// <summary>
        /// Turns dangling links back into the empty "Link with..." state: a note link whose name
        /// matches no note, or a file link whose file is missing. Website links are never checked.
        /// The change is made in memory only and reaches disk with the next Save.
        /// </summary>
        void CheckLinks()
        {
            foreach (TaskContent task in Utilities.listTasks)
            {
                bool existing = false;
                // Every link that is neither a file nor a website is checked as a note link,
                // including tasks whose type is already None.
                if (task.TreeNoteType != NoteTypes.File && task.TreeNoteType != NoteTypes.Website)
                {
                    foreach (NotesContent note in Utilities.listNotes)
                    {
                        if (task.TreeNoteName == note.Name)
                        {
                            existing = true;
                        }
                    }
                    if (!existing)
                    {
                        task.TreeNoteName = "Link with...";
                        task.TreeNoteType = NoteTypes.None;
                        task.NoteTypeUC = "plus";
                    }
                }
                else if (task.TreeNoteType == NoteTypes.File && !File.Exists(task.TreeNoteName))
                {
                    task.TreeNoteName = "Link with...";
                    task.TreeNoteType = NoteTypes.None;
                    task.NoteTypeUC = "plus";
                }
            }
        }

        /// <summary>
        /// Writes the current page's tasks to that page's file, renders a thumbnail of the task
        /// grid, then saves the shared data. The thumbnail comes before DataHandler.Save so the
        /// ImagePath set by TakeCover is already on the note when the shared data is written.
        /// </summary>
        void Save()
        {
            DataHandler.SaveTasks(Utilities.pages[LB_Pages.SelectedIndex].File);
            TakeCover(DataHandler.path + "/Notivity/App/Thumbnails/" + Utilities.listNotes[Utilities.currentNotesIndex].Name + ".png");
            DataHandler.Save();
        }

        /// <summary>
        /// Renders TasksGrid into a 16:9 PNG at the given path and stores that path on the current
        /// note. Any exception while rendering or writing is only written to the console, so the
        /// save goes on without a new thumbnail.
        /// </summary>
        void TakeCover(string path)
        {
            try
            {
                // Height is the grid width divided by 1.7777; a grid 1280 units wide gives a 1280
                // by 720 bitmap at 96 dpi.
                RenderTargetBitmap render = new RenderTargetBitmap((int)TasksGrid.ActualWidth, (int)(TasksGrid.ActualWidth / 1.7777), 96, 96, PixelFormats.Default);
                render.Render(TasksGrid);
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(render));
                using (FileStream fstream = System.IO.File.Create(path))
                {
                    encoder.Save(fstream);
                }
                Utilities.listNotes[Utilities.currentNotesIndex].ImagePath = path ?? "";
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Sorts by Priority, highest first, into a new list; ties keep their order. As the list
        /// object is replaced, callers must reassign LB_Tasks.ItemsSource afterwards. Priorities 1,
        /// 0, 2 become 2, 1, 0.
        /// </summary>
        void OrderList()
        {
            Utilities.listTasks = Utilities.listTasks.OrderByDescending(o => o.Priority).ToList();
        }

        /// <summary>
        /// Fills the popup with every notepad name in list order, so the chosen index maps straight
        /// to a name.
        /// </summary>
        private void SetPad_btn_Click(object sender, RoutedEventArgs e)
        {
            LB_listPads.Items.Clear();
            foreach (NB_Content n in Utilities.listNotePads)
            {
                LB_listPads.Items.Add(n.Name);
            }
            dialog_popup.IsOpen = true;
        }

        /// <summary>
        /// A cleared list raises this with index -1, which is ignored; a real pick moves the note
        /// to that notepad, closes the popup and saves.
        /// </summary>
        private void LB_listPads_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LB_listPads.SelectedIndex >= 0)
            {
                Utilities.listNotes[Utilities.currentNotesIndex].NotePad = LB_listPads.Items[LB_listPads.SelectedIndex].ToString();
                dialog_popup.IsOpen = false;
                SetPad_btn.Content = Utilities.listNotes[Utilities.currentNotesIndex].NotePad;
                DataHandler.Save();
            }
        }
        private void TB_Name_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                TB_description.Focus();
            }
        }

        private void TB_description_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                LB_Tasks.Focus();
            }
        }

        /// <summary>
        /// Shared by both text boxes: any box other than TB_Name just saves the description. For
        /// TB_Name the text must be non-empty and free of space and the characters " / \ : * ? &lt;
        /// &gt; |, because it becomes the note's folder name.
        /// </summary>
        private void TB_Name_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            if (txtBox.Name != "TB_Name")
            {
                Utilities.listNotes[Utilities.currentNotesIndex].Description = TB_description.Text;
                DataHandler.Save();
                return;
            }
            if (!string.IsNullOrEmpty(txtBox.Text) &&
                !txtBox.Text.Contains("\"") &&
                !txtBox.Text.Contains(" ") &&
                !txtBox.Text.Contains("/") &&
                !txtBox.Text.Contains("\\") &&
                !txtBox.Text.Contains(":") &&
                !txtBox.Text.Contains("*") &&
                !txtBox.Text.Contains("?") &&
                !txtBox.Text.Contains("<") &&
                !txtBox.Text.Contains(">") &&
                !txtBox.Text.Contains("|"))
            {
                // The trimmed name is compared against every note, including the current one, so
                // leaving the name unchanged counts as taken and the branch below shows no error
                // because the text still equals the current name.
                bool isNew = true;
                foreach (NotesContent note in Utilities.listNotes)
                {
                    if (note.Name == TB_Name.Text.Trim())
                    {
                        isNew = false;
                        break;
                    }
                }

                if (isNew)
                {
                    // The note's folder is renamed first; then the name, folder path and window
                    // title follow.
                    DataHandler.RenameNotes(Utilities.listNotes[Utilities.currentNotesIndex].Name, TB_Name.Text.Trim());
                    Utilities.listNotes[Utilities.currentNotesIndex].Name = TB_Name.Text.Trim();
                    this.noteFolderPath = DataHandler.path + "/Notivity/App/Notes/" + Utilities.listNotes[Utilities.currentNotesIndex].Name + "/";
                    MainWindow.UpdateTitle("Notivity Classic - " + Utilities.listNotes[Utilities.currentNotesIndex].NotePad + " / " + Utilities.listNotes[Utilities.currentNotesIndex].Name + " (" + Utilities.listNotes[Utilities.currentNotesIndex].Type.ToString() + ")");

                    // Each page keeps its file name but moves to the renamed folder, and the page
                    // list is written there.
                    foreach (var p in Utilities.pages)
                    {
                        p.File = noteFolderPath + "/" + System.IO.Path.GetFileName(p.File);
                    }
                    PageController.SavePages(Utilities.pages, noteFolderPath);
                }
                else
                {
                    if (txtBox.Name == "TB_Name" && txtBox.Text != Utilities.listNotes[Utilities.currentNotesIndex].Name)
                    {
                        TellBox err = new TellBox("This name is already taken", "Error");
                        err.ShowDialog();
                        TB_Name.Text = Utilities.listNotes[Utilities.currentNotesIndex].Name;
                    }
                }
                // The description is saved on every accepted name, whether the rename happened or
                // the name was taken.
                Utilities.listNotes[Utilities.currentNotesIndex].Description = TB_description.Text;
                DataHandler.Save();
            }
            else
            {
                // On invalid text the old name is put back before the error is shown.
                if (txtBox.Name == "TB_Name")
                {
                    TB_Name.Text = Utilities.listNotes[Utilities.currentNotesIndex].Name;
                    TellBox err = new TellBox("The following characters are not allowed:\r\nSpace \" / \\ : * ? < > |", "Error");
                    err.ShowDialog();
                }
            }
        }

        private void AddTask_Btn_Click(object sender, RoutedEventArgs e)
        {
            AddTask();
        }

        /// <summary>
        /// Opens the task dialog in add mode for the current page's file; TDWA_Closed reorders,
        /// saves and rebinds after it closes.
        /// </summary>
        void AddTask()
        {
            TaskDetailWin tDWA = new TaskDetailWin("Add a Task", Utilities.pages[LB_Pages.SelectedIndex].File);
            tDWA.Closed += TDWA_Closed;
            tDWA.ShowDialog();
        }

        /// <summary>
        /// Runs when the add dialog closes, whether or not a task was added, so the list is always
        /// reordered, saved and shown from the top.
        /// </summary>
        private void TDWA_Closed(object sender, EventArgs e)
        {
            OrderList();
            Save();
            LB_Tasks.SelectedIndex = 0;
            LB_Tasks.ItemsSource = null;
            LB_Tasks.ItemsSource = Utilities.listTasks;
        }

        /// <summary>
        /// Runs when the details dialog closes. The done flag of the first task is read before the
        /// list is rebound and written back afterwards, so rebinding leaves that flag as it was;
        /// then the list is reordered, rebound and saved.
        /// </summary>
        private void TDWE_Closed(object sender, EventArgs e)
        {
            Console.WriteLine(Utilities.listTasks.Count + " C");
            bool topTaskDone = false;
            if (Utilities.listTasks.Count >= 1)
            {
                topTaskDone = Utilities.listTasks[0].IsDone;
            }

            LB_Tasks.SelectedIndex = 0;
            LB_Tasks.ItemsSource = null;
            LB_Tasks.ItemsSource = Utilities.listTasks;

            if (Utilities.listTasks.Count >= 1)
            {
                Utilities.listTasks[0].IsDone = topTaskDone;
            }

            OrderList();
            LB_Tasks.ItemsSource = null;
            LB_Tasks.ItemsSource = Utilities.listTasks;

            Save();
        }

        /// <summary>
        /// Finds the task by the checkbox's data context. Checking sets Priority to 0 so the task
        /// sinks to the bottom; unchecking sets Priority to 1, so a task that had 3 comes back with
        /// 1, not 3.
        /// </summary>
        private void CHB_Done_Click(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            int index = Utilities.listTasks.IndexOf(checkbox.DataContext as TaskContent);
            if (checkbox.IsChecked == true)
            {
                Utilities.listTasks[index].IsDone = true;
                Utilities.listTasks[index].Priority = 0;
                Save();
            }
            else
            {
                if (Utilities.listTasks.Count >= 1)
                {
                    Utilities.listTasks[index].IsDone = false;
                    Utilities.listTasks[index].Priority = 1;
                }
                Save();
            }
            OrderList();
            LB_Tasks.ItemsSource = null;
            LB_Tasks.ItemsSource = Utilities.listTasks;
        }

        private void LB_Tasks_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// The task is looked up by its data context; -1 means it is no longer in the list and no
        /// dialog opens.
        /// </summary>
        private void Task_Btn_Click(object sender, RoutedEventArgs e)
        {
            int index = Utilities.listTasks.IndexOf((sender as Button).DataContext as TaskContent);
            if (index >= 0)
            {
                // Opens the dialog in edit mode with the task's index; TDWE_Closed handles the
                // result.
                TaskDetailWin TDWE = new TaskDetailWin(Utilities.listTasks[index].Task + " - Details", Utilities.pages[LB_Pages.SelectedIndex].File, index);
                TDWE.Closed += TDWE_Closed;
                TDWE.ShowDialog();
            }
        }

        private void Delete_Btn_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets the current note index and its result decides the delete; only a
            // true result goes on.
            TellBox box = new TellBox("Are you sure you want to delete this note?\r\nThis cannot be undone!\r\nDo you want to continue?", "Delete " + Utilities.listNotes[Utilities.currentNotesIndex].Name, Visibility.Visible, 2, Utilities.currentNotesIndex);
            bool? result = box.ShowDialog();
            if (result == true)
            {
                // The notepad name is captured before the note is removed, because it is needed
                // afterwards to check whether that notepad became empty.
                var removePad = Utilities.listNotes[Utilities.currentNotesIndex].NotePad;
                DataHandler.DeleteNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name);
                Utilities.listNotes.RemoveAt(Utilities.currentNotesIndex);

                // When no note is left in the notepad, the notepad itself is deleted too.
                if (NoteManagement.GetCountofCurrentWorkspace(removePad) == 0)
                {
                    DeleteController.DeleteWorkspace(removePad);
                }

                DataHandler.Save();
                // No note is current after deletion, so the index is set to -1 before going back
                // to the notes list.
                Utilities.currentNotesIndex = -1;
                this.NavigationService.Navigate(new Uri("Notes.xaml", System.UriKind.RelativeOrAbsolute));
            }
        }

        /// <summary>
        /// Rebuilds the shared link list from every task that has a link; name and path both take
        /// the task's link target, which is a note name, web address or file path depending on
        /// type.
        /// </summary>
        void SendLinks()
        {
            Utilities.linksInThisNote.Clear();
            foreach (TaskContent t in Utilities.listTasks)
            {
                if (t.TreeNoteType != NoteTypes.None)
                {
                    Utilities.linksInThisNote.Add(new LinkSidebarContext() { IconUC = t.NoteTypeUC, Name = t.TreeNoteName, Type = t.TreeNoteType, Path = t.TreeNoteName });
                }
            }
        }

        /// <summary>
        /// Every 20 ms the tick handles a page jump asked for elsewhere, and while the app is
        /// active it polls shortcuts and, every 50 ticks (one second), refreshes links and the
        /// notepad label. The counter starts at 501 and counts down; the timer stops only once this
        /// page is no longer current and at least 501 ticks, about 10 seconds, have passed.
        /// </summary>
        void Timer()
        {
            int i = 501;
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(20);
            timer.Tick += (object s, EventArgs a) =>
            {
                i--;

                // A jump request is served only by the page that is current; an index past the
                // last page is dropped, and the request is always cleared to -1 so it runs once.
                if (Utilities.currentPage == this && Utilities.goToPageIndex >= 0)
                {
                    if (Utilities.goToPageIndex < Utilities.pages.Count)
                    {
                        ChangePage(Utilities.goToPageIndex);
                    }
                    Utilities.goToPageIndex = -1;
                }

                if (Utilities.ApplicationIsActivated())
                {
                    Keys();
                    if (i % 50 == 0)
                    {
                        SendLinks();
                        SetPad_btn.Content = RaltaRo.Controller.NoteManagement.GetWorkspaceOfNote(Utilities.currentNotesIndex);
                    }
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

        /// <summary>
        /// Shortcuts are read by polling key state on each tick, not from key events. Left Ctrl+T
        /// without Shift, Win or Alt opens the add-task dialog; Left Ctrl+Shift+D selects the whole
        /// description.
        /// </summary>
        private void Keys()
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.T) && allowAddTask)
            {
                allowAddTask = false;
                AddTask();
            }
            if (Keyboard.IsKeyUp(Key.T) && !allowAddTask)
            {
                allowAddTask = true;
            }
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.D))
            {
                TB_description.Focus();
                TB_description.SelectAll();
            }
        }

        /// <summary>
        /// With no link yet, opens the link setup panel and refills the note chooser; otherwise
        /// saves and follows the link.
        /// </summary>
        private void LinkedNote_Btn_Click(object sender, RoutedEventArgs e)
        {
            selectedIndex = Utilities.listTasks.IndexOf((sender as Button).DataContext as TaskContent);
            if (Utilities.listTasks[selectedIndex].TreeNoteType == NoteTypes.None)
            {
                SetupLink.Visibility = Visibility.Visible;

                // The chooser keeps its first item and gets every note name after it, so chooser
                // index k maps to Utilities.listNotes[k - 1].
                CB_ChooseLinkedNote.SelectedIndex = 0;
                while (CB_ChooseLinkedNote.Items.Count > 1)
                {
                    CB_ChooseLinkedNote.Items.RemoveAt(1);
                }
                foreach (var note in Utilities.listNotes)
                {
                    CB_ChooseLinkedNote.Items.Add(note.Name);
                }
            }
            else
            {
                // Saved before following the link, because following a note link replaces this
                // page.
                Save();

                if (Utilities.listTasks[selectedIndex].TreeNoteType != NoteTypes.Website && Utilities.listTasks[selectedIndex].TreeNoteType != NoteTypes.File)
                {
                    // The linked note is found by name; if no note matches, nothing happens.
                    int index = -1;
                    for (int i = 0; i < Utilities.listNotes.Count; i++)
                    {
                        if (Utilities.listTasks[selectedIndex].TreeNoteName == Utilities.listNotes[i].Name)
                        {
                            index = i;
                            break;
                        }
                    }

                    if (index >= 0)
                    {
                        Utilities.currentNotesIndex = index;
                        // The target note opens on the page stored in the link; the new editor's
                        // SetupPages turns an out-of-range page index into 0.
                        Utilities.listNotes[Utilities.currentNotesIndex].PageIndex = Utilities.listTasks[selectedIndex].PageIndex;
                        if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Tasks)
                        {
                            // The target note's folder is prepared before its editor is created; a
                            // tasks link opens a new EditTasks on top of this one's shared state.
                            DataHandler.CreateNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name, Utilities.listNotes[Utilities.currentNotesIndex].Type);
                            this.NavigationService.Content = new EditTasks();
                        }
                        else if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Text)
                        {
                            DataHandler.CreateNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name, Utilities.listNotes[Utilities.currentNotesIndex].Type);
                            this.NavigationService.Content = new EditText();
                        }
                        else if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Draw)
                        {
                            DataHandler.CreateNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name, Utilities.listNotes[Utilities.currentNotesIndex].Type);
                            this.NavigationService.Content = new EditDrawing();
                        }
                    }
                }
                else
                {
                    if (Utilities.listTasks[selectedIndex].TreeNoteType == NoteTypes.Website)
                    {
                        try
                        {
                            // Web and file links are handed to the shell so the default program
                            // opens them; a failure is shown to the user instead of being thrown.
                            Process.Start(new ProcessStartInfo(Utilities.listTasks[selectedIndex].TreeNoteName) { UseShellExecute = true });
                        }
                        catch (Exception ex)
                        {
                            new TellBox(ex.Message ?? "", "Error").ShowDialog();
                        }
                    }
                    else if (Utilities.listTasks[selectedIndex].TreeNoteType == NoteTypes.File)
                    {
                        try
                        {
                            Process.Start(new ProcessStartInfo(Utilities.listTasks[selectedIndex].TreeNoteName) { UseShellExecute = true });
                        }
                        catch (Exception ex)
                        {
                            new TellBox(ex.Message ?? "", "Error").ShowDialog();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The selected tab of TC_LinkS decides the link kind: 0 links to a note, 1 to a web
        /// address, 2 or 3 to a file. Each accepted link closes the panel, rebinds the list and
        /// saves.
        /// </summary>
        private void ApplyLink_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (TC_LinkS.SelectedIndex == 0)
            {
                // Index 0 is the chooser's first item, not a note, so a note link needs index 1 or
                // more; a note whose name equals this note's name text is refused.
                if (CB_ChooseLinkedNote.SelectedIndex >= 1)
                {
                    if (CB_ChooseLinkedNote.Text != TB_Name.Text)
                    {
                        Utilities.listTasks[selectedIndex].TreeNoteName = CB_ChooseLinkedNote.Text;
                        Utilities.listTasks[selectedIndex].TreeNoteType = Utilities.listNotes[CB_ChooseLinkedNote.SelectedIndex - 1].Type;
                        Utilities.listTasks[selectedIndex].NoteTypeUC = Utilities.listNotes[CB_ChooseLinkedNote.SelectedIndex - 1].TypeIcon;
                        // The page chosen in CB_ChoosePage is stored as is; with no page chosen it
                        // is -1, which the target's SetupPages later turns into 0.
                        Utilities.listTasks[selectedIndex].PageIndex = CB_ChoosePage.SelectedIndex;

                        SetupLink.Visibility = Visibility.Collapsed;
                        LB_Tasks.ItemsSource = null;
                        LB_Tasks.ItemsSource = Utilities.listTasks;
                        Save();
                    }
                    else
                    {
                        TellBox err = new TellBox($"Error while linking \"{TB_Name.Text}\" with \"{CB_ChooseLinkedNote.Text}\"", "Error");
                        err.ShowDialog();
                    }
                }
            }
            else if (TC_LinkS.SelectedIndex == 1)
            {
                if (TB_WebLink.Text.Contains("http://") || TB_WebLink.Text.Contains("https://"))
                {
                    Utilities.listTasks[selectedIndex].TreeNoteName = TB_WebLink.Text;
                    Utilities.listTasks[selectedIndex].TreeNoteType = NoteTypes.Website;
                    Utilities.listTasks[selectedIndex].NoteTypeUC = "\uF1EB";
                    SetupLink.Visibility = Visibility.Collapsed;
                    LB_Tasks.ItemsSource = null;
                    LB_Tasks.ItemsSource = Utilities.listTasks;
                    Save();
                }
                else
                {
                    TellBox err = new TellBox("Make sure that you have entered a valid web url, starting with http(s)://.", "Error");
                    err.ShowDialog();
                }
            }
            else if (TC_LinkS.SelectedIndex == 2 || TC_LinkS.SelectedIndex == 3)
            {
                // Any non-empty path is taken; whether the file exists is checked later by
                // CheckLinks.
                if (!string.IsNullOrEmpty(TB_FileLink.Text))
                {
                    Utilities.listTasks[selectedIndex].TreeNoteName = TB_FileLink.Text;
                    Utilities.listTasks[selectedIndex].TreeNoteType = NoteTypes.File;
                    Utilities.listTasks[selectedIndex].NoteTypeUC = "\uF56E";
                    SetupLink.Visibility = Visibility.Collapsed;
                    LB_Tasks.ItemsSource = null;
                    LB_Tasks.ItemsSource = Utilities.listTasks;
                    Save();
                }
                else
                {
                    TellBox err = new TellBox("Make sure that you have specified a valid file path.", "Error");
                    err.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Lists the pages of the chosen note in load order, so CB_ChoosePage's index matches that
        /// note's page index; the first item, which is not a note, hides the page chooser.
        /// </summary>
        private void CB_ChooseLinkedNote_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;

            if (cb.SelectedIndex >= 1)
            {
                CB_ChoosePage.Items.Clear();
                var loadedPages = PageController.LoadPages(DataHandler.path + "/Notivity/App/Notes/" + Utilities.listNotes[cb.SelectedIndex - 1].Name + "/");

                foreach (var x in loadedPages)
                {
                    CB_ChoosePage.Items.Add(x.Name);
                }

                CB_ChoosePage.Visibility = Visibility.Visible;
            }
            else
            {
                CB_ChoosePage.Visibility = Visibility.Collapsed;
            }
        }

        private void CloseSetupLink_Btn_Click(object sender, RoutedEventArgs e)
        {
            SetupLink.Visibility = Visibility.Collapsed;
        }

        private void NewNote_Btn_Click(object sender, RoutedEventArgs e)
        {
            AddNoteWindow.Visibility = Visibility.Visible;
        }

        private void CloseAddNote_Btn_Click(object sender, RoutedEventArgs e)
        {
            AddNoteWindow.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Turns a task title into a note name: spaces become hyphens and the characters " / \ : *
        /// ? &lt; &gt; | are removed. "Buy milk?" becomes "Buy-milk".
        /// </summary>
        string FilterName(string name)
        {
            return name.Replace(" ", "-").Replace("\"", "").Replace("/", "").Replace("\\", "").Replace(":", "").Replace("*", "").Replace("?", "").Replace("<", "").Replace(">", "").Replace("|", "");
        }

        /// <summary>
        /// Creates a tasks note named after the selected task, in the current note's notepad, and
        /// links the task to it.
        /// </summary>
        private void AddTaskNote_Btn_Click(object sender, RoutedEventArgs e)
        {
            AddNoteWindow.Visibility = Visibility.Collapsed;
            SetupLink.Visibility = Visibility.Collapsed;

            string name = FilterName(Utilities.listTasks[selectedIndex].Task) + "-" + Utilities.CheckName();
            // The new note goes to the front of the list, which shifts every other note one place
            // down.
            Utilities.listNotes.Insert(0, new NotesContent() { Name = name, Date = DateTime.Now, DateString = DateTime.Now.ToShortDateString(), Type = NoteTypes.Tasks, NotePad = Utilities.listNotes[Utilities.currentNotesIndex].NotePad, TypeIcon = "\uF0AE", ImagePath = "pack://application:,,,/PLP-NoTas;component/img/TaskMode.png" });

            DataHandler.CreateNoteFolderFile(name, NoteTypes.Tasks);
            DataHandler.Save();
            // Moves the current index along with that shift: a current note at index 3 is at 4
            // after the insert, so this page keeps pointing at itself.
            Utilities.currentNotesIndex++;

            Utilities.listTasks[selectedIndex].TreeNoteName = Utilities.listNotes[0].Name;
            Utilities.listTasks[selectedIndex].TreeNoteType = Utilities.listNotes[0].Type;
            Utilities.listTasks[selectedIndex].NoteTypeUC = Utilities.listNotes[0].TypeIcon;
            LB_Tasks.ItemsSource = null;
            LB_Tasks.ItemsSource = Utilities.listTasks;
            Save();
        }

        /// <summary>
        /// Same steps as AddTaskNote_Btn_Click, but the new note is a text note.
        /// </summary>
        private void AddTextNote_Btn_Click(object sender, RoutedEventArgs e)
        {
            AddNoteWindow.Visibility = Visibility.Collapsed;
            SetupLink.Visibility = Visibility.Collapsed;

            string name = FilterName(Utilities.listTasks[selectedIndex].Task) + "-" + Utilities.CheckName();
            Utilities.listNotes.Insert(0, new NotesContent() { Name = name, Date = DateTime.Now, DateString = DateTime.Now.ToShortDateString(), Type = NoteTypes.Text, NotePad = Utilities.listNotes[Utilities.currentNotesIndex].NotePad, TypeIcon = "\uF15C", ImagePath = "pack://application:,,,/PLP-NoTas;component/img/TextMode.png" });

            DataHandler.CreateNoteFolderFile(name, NoteTypes.Text);
            DataHandler.Save();
            Utilities.currentNotesIndex++;

            Utilities.listTasks[selectedIndex].TreeNoteName = Utilities.listNotes[0].Name;
            Utilities.listTasks[selectedIndex].TreeNoteType = Utilities.listNotes[0].Type;
            Utilities.listTasks[selectedIndex].NoteTypeUC = Utilities.listNotes[0].TypeIcon;
            LB_Tasks.ItemsSource = null;
            LB_Tasks.ItemsSource = Utilities.listTasks;
            Save();
        }

        /// <summary>
        /// Same steps as AddTaskNote_Btn_Click, but the new note is a drawing note.
        /// </summary>
        private void AddDrawNote_Btn_Click(object sender, RoutedEventArgs e)
        {
            AddNoteWindow.Visibility = Visibility.Collapsed;
            SetupLink.Visibility = Visibility.Collapsed;

            string name = FilterName(Utilities.listTasks[selectedIndex].Task) + "-" + Utilities.CheckName();
            Utilities.listNotes.Insert(0, new NotesContent() { Name = name, Date = DateTime.Now, DateString = DateTime.Now.ToShortDateString(), Type = NoteTypes.Draw, NotePad = Utilities.listNotes[Utilities.currentNotesIndex].NotePad, TypeIcon = "\uF5AE", ImagePath = "pack://application:,,,/PLP-NoTas;component/img/DrawMode.png" });

            DataHandler.CreateNoteFolderFile(name, NoteTypes.Draw);
            DataHandler.Save();
            Utilities.currentNotesIndex++;

            Utilities.listTasks[selectedIndex].TreeNoteName = Utilities.listNotes[0].Name;
            Utilities.listTasks[selectedIndex].TreeNoteType = Utilities.listNotes[0].Type;
            Utilities.listTasks[selectedIndex].NoteTypeUC = Utilities.listNotes[0].TypeIcon;
            LB_Tasks.ItemsSource = null;
            LB_Tasks.ItemsSource = Utilities.listTasks;
            Save();
        }

        /// <summary>
        /// The chosen path only fills TB_FileLink; the link itself is made by ApplyLink_Btn_Click.
        /// </summary>
        private void SearchFileLink_Btn_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Filter = "All files|*.*";
            bool? result = fileDialog.ShowDialog();
            if (result == true)
            {
                TB_FileLink.Text = fileDialog.FileName;
            }
        }

        /// <summary>
        /// Opens the page panel in add mode; isEdit stays false, so saving creates a page.
        /// </summary>
        private void AddPage_Btn_Click(object sender, RoutedEventArgs e)
        {
            TBK_PagesTitle.Text = "Add Page";
            EditPage.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Opens the page panel in rename mode for the selected page, filled with its current name.
        /// </summary>
        private void EditPageData(object sender, RoutedEventArgs e)
        {
            TBK_PagesTitle.Text = "Edit " + Utilities.pages[LB_Pages.SelectedIndex].Name;
            TB_PageName.Text = Utilities.pages[LB_Pages.SelectedIndex].Name;
            isEdit = true;

            EditPage.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// A page name must be free of space and the characters " / \ : * ? &lt; &gt; |, and no
        /// .nts or .md file of that name may exist in the note folder.
        /// </summary>
        private void SavePage_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (!TB_PageName.Text.Contains("\"") && !TB_PageName.Text.Contains(" ") && !TB_PageName.Text.Contains("/") && !TB_PageName.Text.Contains("\\") &&
                !TB_PageName.Text.Contains(":") && !TB_PageName.Text.Contains("*") && !TB_PageName.Text.Contains("?") &&
                !TB_PageName.Text.Contains("<") && !TB_PageName.Text.Contains(">") && !TB_PageName.Text.Contains("|"))
            {
                if (!File.Exists(System.IO.Path.Combine(noteFolderPath, TB_PageName.Text + ".nts")) && !File.Exists(System.IO.Path.Combine(noteFolderPath, TB_PageName.Text + ".md")))
                {
                    if (isEdit)
                    {
                        var oldName = Utilities.pages[LB_Pages.SelectedIndex].Name;
                        Utilities.pages[LB_Pages.SelectedIndex].Name = TB_PageName.Text.Trim();
                        // RenamePage returns the page's new file path, which replaces the stored
                        // one.
                        Utilities.pages[LB_Pages.SelectedIndex].File = PageController.RenamePage(oldName, TB_PageName.Text, noteFolderPath);

                        int backIndex = LB_Pages.SelectedIndex;

                        // Clearing ItemsSource drops the selection, so the old index is restored
                        // after rebinding; the -1 selection in between is ignored by ChangePage.
                        LB_Pages.ItemsSource = null;
                        LB_Pages.ItemsSource = Utilities.pages;

                        LB_Pages.SelectedIndex = backIndex;
                        isEdit = false;
                    }
                    else
                    {
                        // A new page is created on disk, added at the end and selected, which
                        // through the selection handler saves the page that was open and loads the
                        // new one.
                        string path = PageController.CreatePage(TB_PageName.Text, noteFolderPath, false);
                        Utilities.pages.Add(new PageData() { Name = TB_PageName.Text.Trim(), Date = DateTime.Now, File = path });
                        LB_Pages.ItemsSource = null;
                        LB_Pages.ItemsSource = Utilities.pages;
                        LB_Pages.SelectedIndex = Utilities.pages.Count - 1;
                    }
                    // The page list is written in both cases, so the file on disk matches the new
                    // name or page.
                    PageController.SavePages(Utilities.pages, noteFolderPath);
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

        private void LB_Pages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangePage(LB_Pages.SelectedIndex);
        }

        /// <summary>
        /// Loads the tasks of page index into the shared task list, after saving the tasks of the
        /// page loaded before. A negative index, as raised while the list is rebound, is ignored,
        /// and the same index twice does nothing.
        /// </summary>
        void ChangePage(int index)
        {
            if (index >= 0)
            {
                if (preIndex != index)
                {
                    if (preIndex >= 0)
                    {
                        DataHandler.SaveTasks(Utilities.pages[preIndex].File);
                    }

                    // preIndex is updated before the selection is set below, so the selection
                    // change this raises calls back in with an equal index and stops at once.
                    preIndex = index;
                    Utilities.listTasks = DataHandler.LoadTasks(Utilities.pages[index].File);
                    OrderList();
                    LB_Tasks.ItemsSource = Utilities.listTasks;
                    LB_Pages.SelectedIndex = index;
                    // The open page is stored on the note so it reopens on this page next time.
                    Utilities.listNotes[Utilities.currentNotesIndex].PageIndex = index;
                }
            }
        }

        private void DeletePage_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Only a true dialog result deletes; at least one page must always remain.
            var box = new TellBox("Are you sure you want to delete \"" + Utilities.pages[LB_Pages.SelectedIndex].Name + "\"?\r\nThis cannot be undone.", "Error");
            if (box.ShowDialog() == true)
            {
                if (Utilities.pages.Count > 1)
                {
                    int backIndex = LB_Pages.SelectedIndex;

                    // Selecting page 0 first saves the current page's tasks and loads page 0
                    // before the page is removed.
                    LB_Pages.SelectedIndex = 0;
                    EditPage.Visibility = Visibility.Collapsed;
                    isEdit = false;
                    // The page's file is deleted by name, then it leaves the list and the list is
                    // saved.
                    PageController.DeletePage(noteFolderPath, Utilities.pages[backIndex].Name);

                    Utilities.pages.RemoveAt(backIndex);

                    PageController.SavePages(Utilities.pages, noteFolderPath);
                    // Resetting preIndex stops the next selection from saving tasks into an index
                    // that now belongs to another page; selecting 0 below then just loads the
                    // first page.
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
