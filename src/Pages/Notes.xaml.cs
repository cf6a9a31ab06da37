/*
 * Drives the notebook overview page. It copies the shared notebook list from Utilities into a
 * local list that the list box shows, filters it with the search box and orders it with the sort
 * combo box. From here the user can open a notebook, reopen the last note or create a new
 * notebook. Each open or create path sets Utilities.currentNotesIndex to a position in
 * Utilities.listNotes and then navigates to the editor page for that note's type, which reads the
 * shared index. New notebooks and notes go to the front of the shared lists and are written by
 * DataHandler.Save, and a DispatcherTimer started by the constructor polls the keyboard so key
 * chords can trigger the same actions as the buttons.
 */
using RaltaRo.ListContent;
using RaltaRo.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace RaltaRo
{
    /// <summary>
    /// Represents the Notes page in the PLP-NoTas application, displaying various notebooks
    /// and managing notebook creation, sorting, and navigation.
    /// </summary>
    public partial class Notes : Page
    {
        /// <summary>
        /// True while the list layout is showing, so the next SwitchView call moves to the grid
        /// layout. The constructor and SwitchView both keep it the opposite of
        /// Settings.Default.IsGridView.
        /// </summary>
        private bool switchToGridView = true;
        /// <summary>
        /// Record whether the 6 and 7 number keys were already down on the previous timer tick.
        /// Keys uses them to act when a key goes down, not on every 20 ms tick while it is held.
        /// </summary>
        private bool d6Pressed, d7Pressed;
        /// <summary>
        /// The list bound to LB_Notes. LB_Notes_SelectionChanged reads SelectedIndex as a position
        /// in this list, so it must be the same object that is set as ItemsSource. SortNotes
        /// replaces it with a new sorted list and rebinds it each time.
        /// </summary>
        private List<NB_Content> sortedList = new List<NB_Content>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Notes"/> class, sets up the UI,
        /// loads notebook data, and configures user preferences for view and sorting.
        /// </summary>
        public Notes()
        {
            InitializeComponent();

            MainWindow.UpdateTitle("Notivity Classic");

            // The notebooks are copied rather than bound directly, so search filtering and sorting
            // can drop and reorder entries without changing Utilities.listNotePads.
            foreach (NB_Content noteBooks in Utilities.listNotePads)
            {
                sortedList.Add(noteBooks);
            }

            // Setting ItemsSource to null before assigning makes the list box rebuild its items. A
            // plain List raises no change notifications, so assigning the same reference again
            // would not refresh the view. Every rebind on this page follows this pattern.
            LB_Notes.ItemsSource = null;
            LB_Notes.ItemsSource = sortedList;

            // The saved grid flag picks the style and item template. switchToGridView is set to
            // the opposite value so that the first click on the view button flips to the other
            // layout.
            if (Settings.Default.IsGridView)
            {
                LB_Notes.Style = (Style)Application.Current.Resources["LB_horizontal"];
                LB_Notes.ItemTemplate = (DataTemplate)Resources["GridView_DT"];
                switchToGridView = false;
                TBK_View.Text = "bars";
            }
            else
            {
                LB_Notes.Style = (Style)Application.Current.Resources["LB_vertical"];
                LB_Notes.ItemTemplate = (DataTemplate)Resources["ListView_DT"];
                switchToGridView = true;
                TBK_View.Text = "\uf009";
            }

            // Prüfen, ob noch Eingaben im System sind,
            // wenn nicht dann wird ein Bild gezeigt
            if (Utilities.listNotePads.Count == 0)
            {
                // The empty-state grid is shown only when there are no notebooks at all. Nothing
                // on this page hides it again.
                noItemsGrid.Visibility = Visibility.Visible;
            }

            // Random.Next treats its upper bound as exclusive, so the index runs from 0 to
            // slogan.Length - 1. With five slogans it picks 0 through 4.
            TB_Slogan.Text = Utilities.slogan[new Random().Next(0, Utilities.slogan.Length)];
            // Index 0 selects ordering by last-edited date in SortNotes. If this changes the
            // selection, CB_Sort_SelectionChanged sorts sortedList at once.
            CB_Sort.SelectedIndex = 0;

            DayMessage();

            // Die Notiz anzeigen, die vorher geöffnet wurde
            if (Settings.Default.LastOpenNoteIndex >= 0 &&
                Settings.Default.LastOpenNoteIndex <
                Utilities.listNotes.Count)
            {
                // The range check above keeps a saved index that no longer fits listNotes from
                // throwing. An out-of-range index hides the tile instead.
                LastOpened.Visibility = Visibility.Visible;

                // TextBlock mit dem Notebook und Workspace füllen
                LastOpened.Tag = Utilities.listNotes[Settings.Default.LastOpenNoteIndex].NotePad + " / " +
                                 Utilities.listNotes[Settings.Default.LastOpenNoteIndex].Name;

                // Bild wird geladen
                if (string.IsNullOrEmpty(Utilities.listNotes[Settings.Default.LastOpenNoteIndex].ImagePath) == false)
                {
                    try
                    {
                        // If creating the image from the stored path throws, the exception is only
                        // written to the console and the tile keeps its background without a
                        // picture.
                        BitmapImage biOriginal = new BitmapImage(new Uri(
                                                     Utilities.listNotes[Settings.Default.LastOpenNoteIndex].ImagePath,
                                                     UriKind.RelativeOrAbsolute));
                        ImageBrush ibDis = new ImageBrush(biOriginal);
                        // UniformToFill keeps the image's aspect ratio and crops it so it covers
                        // the whole tile.
                        ibDis.Stretch = Stretch.UniformToFill;

                        LastOpened.Background = ibDis;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                else
                {
                    Console.WriteLine("LastOpened Image not Loaded");
                }

                Console.WriteLine("Hello");
            }
            else
            {
                LastOpened.Visibility = Visibility.Hidden;
            }

            // The keyboard polling timer starts last, after every control it can reach has been
            // set up.
            Timer();
        }

        /// <summary>
        /// Updates the welcome message based on the current time and system settings,
        /// greeting the user according to the time of day (morning, afternoon, evening, etc.).
        /// </summary>
        private void DayMessage()
        {
            // When IsWelcome is set, a fixed welcome line replaces the time-based greeting
            // entirely.
            if (Settings.Default.IsWelcome)
            {
                TB_Welcome.Text = "Welcome to Notivity Classic";
                Console.WriteLine("Welcome");
            }
            else
            {
                //Stunden zwischen 0 - 23 werden als zahl angegeben
                // 12 == 12 || 00
                // 13 == 01

                //Stunde auslesen und als Int speichern
                int currentHour = DateTime.Now.Hour;

                //True == 24 Stunden Format
                //False == AM/PM Format
                if (System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("H"))
                {
                    // These ranges cover 0 to 23 without gaps: 0–6 and 22–23 night, 7–10 morning,
                    // 11–16 hello, 17–21 evening. At 14:00 the text becomes Hello followed by the
                    // current Windows user name.
                    if (currentHour >= 0 && currentHour <= 6)
                    {
                        TB_Welcome.Text = "Good Night " + Environment.UserName;
                    }
                    else if (currentHour >= 7 && currentHour <= 10)
                    {
                        TB_Welcome.Text = "Good Morning " + Environment.UserName;
                    }
                    else if (currentHour >= 11 && currentHour <= 16)
                    {
                        TB_Welcome.Text = "Hello " + Environment.UserName;
                    }
                    else if (currentHour >= 17 && currentHour <= 21)
                    {
                        TB_Welcome.Text = "Good Evening " + Environment.UserName;
                    }
                    else if (currentHour >= 22 && currentHour <= 23)
                    {
                        TB_Welcome.Text = "Good Night " + Environment.UserName;
                    }
                }
                else
                {
                    // DateTime.Hour stays in 0–23 even under a 12-hour culture, so the AM branch
                    // sees 0–11 and the PM branch 12–23. The tt designator comes from the current
                    // culture. If it is neither AM nor PM, no branch runs and TB_Welcome keeps its
                    // previous text.
                    if (DateTime.Now.ToString("tt") == "AM")
                    {
                        Console.WriteLine("AM");

                        if (currentHour >= 0 && currentHour <= 6)
                        {
                            TB_Welcome.Text = "Good Night " + Environment.UserName;
                        }
                        else if (currentHour >= 7 && currentHour <= 10)
                        {
                            TB_Welcome.Text = "Good Morning " + Environment.UserName;
                        }
                        else if (currentHour >= 11 && currentHour <= 12)
                        {
                            TB_Welcome.Text = "Hello " + Environment.UserName;
                        }
                    }
                    else if (DateTime.Now.ToString("tt") == "PM")
                    {
                        Console.WriteLine("PM");

                        // At 7 PM currentHour is 19, so the evening greeting is chosen.
                        if (currentHour >= 12 && currentHour <= 16)
                        {
                            TB_Welcome.Text = "Hello " + Environment.UserName;
                        }
                        else if (currentHour >= 17 && currentHour <= 21)
                        {
                            TB_Welcome.Text = "Good Evening " + Environment.UserName;
                        }
                        else if (currentHour >= 22 && currentHour <= 23)
                        {
                            TB_Welcome.Text = "Good Night " + Environment.UserName;
                        }
                    }

                    Console.WriteLine(currentHour.ToString() + " Test");
                }
            }
        }

        /// <summary>
        /// Checks for an available workspace name by incrementing the name if it's already taken.
        /// </summary>
        /// <returns>An available workspace name.</returns>
        private string CheckWorkspaceName()
        {
            //Um eine Überprüfung bei der NamensSuche für die Liste von den NoteBooks zu sparen
            //einfach mit der vorhandenen Liste die Namen noch einmal nachschauen
            //und anhand der Objekt Anzahl noch eine 1 hinzu plus
            string defaultName = "Unknown";
            string titleName = "";
            // Starts at 1, so when no notebook matches, the candidate name is Unknown1.
            int nUnkown = 1;

            //Secound List Unkown
            foreach (NB_Content content in Utilities.listNotePads)
            {
                // Only the first notebook whose name contains Unknown and parses as a number from
                // position 7 onward counts. Unknown has seven characters, so a notebook named
                // Unknown3 yields 3 and the candidate becomes Unknown4. The break means the match
                // nearest the front of listNotePads wins, and that is where this page inserts new
                // notebooks.
                if (content.Name.Contains("Unknown") &&
                    int.TryParse(content.Name.Substring(7), out int nParsed))
                {
                    nUnkown = nParsed + 1;
                    break;
                }
            }

            //Platzhalter Name festlegen
            titleName = defaultName = defaultName + nUnkown.ToString();

            //Falls der Platzhalter Name vergeben ist,
            //dann weitermachen
            if (CheckWorkspaceNameAvailable(titleName))
            {
                return titleName;
            }
            else
            {
                // Here defaultName already holds the numbered candidate, so the fallback appends
                // the notebook count and then the text 1. With candidate Unknown4 and five
                // notebooks it returns Unknown451. This result is not checked for availability
                // again.
                return defaultName + Utilities.listNotePads.Count.ToString() + 1.ToString();
            }
        }

        /// <summary>
        /// Checks if the specified workspace name is available.
        /// </summary>
        /// <param name="name">The name to check.</param>
        /// <returns><c>true</c> if the name is available, <c>false</c> otherwise.</returns>
        private bool CheckWorkspaceNameAvailable(string name)
        {
            // The comparison is exact and case-sensitive against every notebook name, so Unknown4
            // and unknown4 count as different names.
            foreach (NB_Content content in Utilities.listNotePads)
            {
                if (content.Name == name)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Filters the notes list based on the search text.
        /// </summary>
        private void TB_Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // sortedList is rebuilt from the shared notebooks on every text change rather than
            // narrowed from the previous result. Deleting characters therefore widens the match
            // again.
            sortedList.Clear();

            if (string.IsNullOrEmpty(TB_Search.Text))
            {
                foreach (NB_Content nBCont in Utilities.listNotePads)
                {
                    sortedList.Add(nBCont);
                }

                LB_Notes.ItemsSource = null;
                LB_Notes.ItemsSource = sortedList;
            }
            else
            {
                foreach (NB_Content nBCont in Utilities.listNotePads)
                {
                    // Both sides are lower-cased, so this is a case-insensitive substring match:
                    // searching ALP finds a notebook named Alpha.
                    if (nBCont.Name.ToLower().Contains(TB_Search.Text.ToLower()))
                    {
                        sortedList.Add(nBCont);
                    }
                }

                LB_Notes.ItemsSource = null;
                LB_Notes.ItemsSource = sortedList;
            }

            // Filtering keeps the listNotePads order, so SortNotes reapplies the chosen ordering
            // and rebinds ItemsSource to its new list.
            SortNotes();
        }

        /// <summary>
        /// Opens the selected note pad and navigates to the corresponding edit page.
        /// </summary>
        private void LB_Notes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and that case does nothing.
            if (LB_Notes.SelectedIndex >= 0)
            {
                // Counts the notes whose NotePad equals the selected notebook's name, which is the
                // only link between a note and its notebook. Only whether the count is zero
                // matters below.
                int count = 0;

                foreach (NotesContent noteContent in Utilities.listNotes)
                {
                    if (noteContent.NotePad == sortedList[LB_Notes.SelectedIndex].Name)
                    {
                        count++;
                    }
                }

                //Wenn eine Notiz im NB enthalten ist
                if (count >= 1)
                {
                    //Anderen Code zum Öffnen des zuletzt bearbeitenten NoteBooks
                    if (sortedList[LB_Notes.SelectedIndex].LastEditedNote >= 0 &&
                        sortedList[LB_Notes.SelectedIndex].LastEditedNote < Utilities.listNotes.Count)
                    {
                        //Firstly open the last note, that the user used
                        if (Utilities.listNotes[sortedList[LB_Notes.SelectedIndex].LastEditedNote].NotePad ==
                            sortedList[LB_Notes.SelectedIndex].Name)
                        {
                            // LastEditedNote is a position in Utilities.listNotes. It is used only
                            // when it is in range and that note still names this notebook.
                            // Otherwise the notebook's first note in listNotes order is opened.
                            Utilities.currentNotesIndex = sortedList[LB_Notes.SelectedIndex].LastEditedNote;
                        }
                        else
                        {
                            // Falls back to the first matching note in list order. The count check
                            // guarantees at least one match, so currentNotesIndex is set either
                            // way.
                            for (int i = 0; i < Utilities.listNotes.Count; i++)
                            {
                                if (sortedList[LB_Notes.SelectedIndex].Name == Utilities.listNotes[i].NotePad)
                                {
                                    Utilities.currentNotesIndex = i;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < Utilities.listNotes.Count; i++)
                        {
                            if (sortedList[LB_Notes.SelectedIndex].Name == Utilities.listNotes[i].NotePad)
                            {
                                Utilities.currentNotesIndex = i;
                                break;
                            }
                        }
                    }

                    // The note type picks the editor page. Each branch first calls
                    // DataHandler.CreateNoteFolderFile with the note's name and type, and the
                    // editor then reads the note through Utilities.currentNotesIndex.
                    if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Tasks)
                    {
                        DataHandler.CreateNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name,
                            Utilities.listNotes[Utilities.currentNotesIndex].Type);//Create Text File

                        this.NavigationService.Navigate(new Uri("EditTasks.xaml", UriKind.RelativeOrAbsolute));
                    }
                    else if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Text)
                    {
                        DataHandler.CreateNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name,
                            Utilities.listNotes[Utilities.currentNotesIndex].Type);//Create Text File

                        this.NavigationService.Navigate(new Uri("EditText.xaml", UriKind.RelativeOrAbsolute));
                    }
                    else if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Draw)
                    {
                        DataHandler.CreateNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name,
                            Utilities.listNotes[Utilities.currentNotesIndex].Type);//Create Text File

                        this.NavigationService.Navigate(new Uri("EditDrawing.xaml", UriKind.RelativeOrAbsolute));
                    }
                }
                else
                {
                    // A notebook with no notes gets a new drawing note named by
                    // Utilities.CheckName. The note is inserted at the front of listNotes and
                    // saved before the drawing editor opens.
                    string notename = Utilities.CheckName();
                    Utilities.listNotes.Insert(0, new NotesContent
                    {
                        Name = notename,
                        Date = DateTime.Now,
                        DateString = DateTime.Now.ToShortDateString(),
                        Type = NoteTypes.Draw,
                        TypeIcon = "\uf5ae",
                        ImagePath =
                            "pack://application:,,,/PLP-NoTas;component/img/DrawMode.png",
                        NotePad = sortedList[LB_Notes.SelectedIndex].Name
                    });

                    DataHandler.CreateNoteFolderFile(notename, NoteTypes.Draw);
                    DataHandler.Save();

                    // Insert(0, ...) put the new note at index 0, so this points the editor at it.
                    Utilities.currentNotesIndex = 0;

                    this.NavigationService.Navigate(new Uri("EditDrawing.xaml", UriKind.RelativeOrAbsolute));
                }
            }
        }

        /// <summary>
        /// Opens the "What's New" changelog page in the default web browser.
        /// </summary>
        private void WhatsNew_Btn_Click(object sender, RoutedEventArgs e)
        {
            // UseShellExecute set to true lets the operating system open the address with the
            // default browser. Without it, Process.Start would try to run the address as a
            // program.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                                                 ("https://changelogs.example/changelogs?app=notivity-classic")
            { UseShellExecute = true });
        }

        /// <summary>
        /// Adjusts the height of the 'LastOpened' element based on its width when the StackPanel size changes.
        /// </summary>
        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the last-opened tile at a width-to-height ratio of 2.1 to 1; an actual width
            // of 420 gives a height of 200.
            LastOpened.Height = LastOpened.ActualWidth / 2.1;
            Console.WriteLine(BorderC.ActualWidth);
        }

        /// <summary>
        /// Sorts the list when the selection in the CB_Sort ComboBox changes.
        /// </summary>
        private void CB_Sort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SortNotes();
        }

        /// <summary>
        /// Sorts the notes based on the selected sorting option.
        /// </summary>
        private void SortNotes()
        {
            // Each case builds a new ordered list and rebinds it. An index outside 0–2, including
            // -1 when nothing is selected, leaves both the order and the binding unchanged.
            switch (CB_Sort.SelectedIndex)
            {
                case 0:
                    // Case 0 puts the most recently edited notebooks first, case 1 puts the newest
                    // created first, and case 2 orders names ascending with the culture-aware
                    // default string comparison.
                    sortedList = sortedList.OrderByDescending(o => o.LastEditedDate).ToList();

                    LB_Notes.ItemsSource = null;
                    LB_Notes.ItemsSource = sortedList;
                    break;

                case 1:
                    sortedList = sortedList.OrderByDescending(o => o.Date).ToList();

                    LB_Notes.ItemsSource = null;
                    LB_Notes.ItemsSource = sortedList;
                    break;

                case 2:
                    sortedList = sortedList.OrderBy(o => o.Name).ToList();

                    LB_Notes.ItemsSource = null;
                    LB_Notes.ItemsSource = sortedList;
                    break;
            }
        }

        /// <summary>
        /// Toggles the view style between grid view and list view.
        /// </summary>
        private void View_Btn_Click(object sender, RoutedEventArgs e)
        {
            SwitchView();
        }

        /// <summary>
        /// Switches the view style between grid view and list view.
        /// </summary>
        private void SwitchView()
        {
            // Applies the layout the flag points to, then flips the flag so the next call goes
            // back.
            if (switchToGridView)
            {
                LB_Notes.Style = (Style)Application.Current.Resources["LB_horizontal"];
                LB_Notes.ItemTemplate = (DataTemplate)Resources["GridView_DT"];
                TBK_View.Text = "bars";
                switchToGridView = false;
            }
            else
            {
                LB_Notes.Style = (Style)Application.Current.Resources["LB_vertical"];
                LB_Notes.ItemTemplate = (DataTemplate)Resources["ListView_DT"];
                TBK_View.Text = "\uf009";
                switchToGridView = true;
            }

            // The setting records the layout now showing. After switching to grid,
            // switchToGridView is false, so IsGridView becomes true, and Save persists it for the
            // next time the page is built.
            Settings.Default.IsGridView = !switchToGridView;
            Settings.Default.Save();
        }

        /// <summary>
        /// Opens the last edited note when the "LastOpened" button is clicked.
        /// </summary>
        private void LastOpened_Click(object sender, RoutedEventArgs e)
        {
            OpenLast();
        }

        /// <summary>
        /// Opens the last edited note based on its type and navigates to the appropriate page.
        /// </summary>
        private void OpenLast()
        {
            // Returns without doing anything when the saved index does not fit listNotes, so both
            // the tile and the keyboard chord do nothing rather than throw.
            if (Settings.Default.LastOpenNoteIndex < 0 ||
                Settings.Default.LastOpenNoteIndex >= Utilities.listNotes.Count)
            {
                return;
            }

            // The saved index becomes the shared current index that the editor pages read. The
            // type dispatch below matches the one in LB_Notes_SelectionChanged.
            Utilities.currentNotesIndex = Settings.Default.LastOpenNoteIndex;

            if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Tasks)
            {
                DataHandler.CreateNoteFolderFile(
                    Utilities.listNotes[Utilities.currentNotesIndex].Name,
                    Utilities.listNotes[Utilities.currentNotesIndex].Type); //Create Text File

                this.NavigationService.Navigate(new Uri("EditTasks.xaml", UriKind.RelativeOrAbsolute));
            }
            else if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Text)
            {
                DataHandler.CreateNoteFolderFile(
                    Utilities.listNotes[Utilities.currentNotesIndex].Name,
                    Utilities.listNotes[Utilities.currentNotesIndex].Type); //Create Text File

                this.NavigationService.Navigate(new Uri("EditText.xaml", UriKind.RelativeOrAbsolute));
            }
            else if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Draw)
            {
                DataHandler.CreateNoteFolderFile(
                    Utilities.listNotes[Utilities.currentNotesIndex].Name,
                    Utilities.listNotes[Utilities.currentNotesIndex].Type); //Create Text File

                this.NavigationService.Navigate(new Uri("EditDrawing.xaml", UriKind.RelativeOrAbsolute));
            }
        }

        /// <summary>
        /// Adds a new workspace and creates a note draw note within it, then navigates to the drawing editor.
        /// </summary>
        private void AddWorkspace_Btn_Click(object sender, RoutedEventArgs e)
        {
            AddWorkspace();
        }

        /// <summary>
        /// Adds a new workspace with a default note, then navigates to the drawing editor.
        /// </summary>
        private void AddWorkspace()
        {
            //Falls ein Name vorhanden sein sollte
            string wsname = CheckWorkspaceName();

            //Neues Notebook hinzufügen
            Utilities.listNotePads.Insert(0, new NB_Content
            {
                Date = DateTime.Now,
                Name = wsname,
                LastEditedDate = DateTime.Now
            });

            // The notebook is inserted first under wsname, and the note's NotePad is set to that
            // same name, which is what ties the two together.
            string notename = Utilities.CheckName();

            Utilities.listNotes.Insert(0, new NotesContent
            {
                Name = notename,
                Date = DateTime.Now,
                DateString = DateTime.Now.ToShortDateString(),
                Type = NoteTypes.Draw,
                TypeIcon = "\uf5ae",
                ImagePath =
                    "pack://application:,,,/PLP-NoTas;component/img/DrawMode.png",
                NotePad = wsname
            });

            // Both shared lists are changed in memory first, then written by DataHandler.Save.
            DataHandler.CreateNoteFolderFile(notename, NoteTypes.Draw);
            DataHandler.Save();

            // Index 0 is the note just inserted, so the drawing editor opens it.
            Utilities.currentNotesIndex = 0;

            this.NavigationService.Navigate(new Uri("EditDrawing.xaml", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Opens the dialog for creating a new workspace when the "AddaWorkspaceDialog_Btn" button is clicked.
        /// </summary>
        private void AddaWorkspaceDialog_Btn_Click(object sender, RoutedEventArgs e)
        {
            DialogWorkspace();
        }

        /// <summary>
        /// Displays the dialog for creating a new workspace by showing the first page.
        /// </summary>
        private void DialogWorkspace()
        {
            // Resets the four-step wizard to step 1 each time it opens. AddProgress.Value is the
            // step number that both wizard buttons read. Text typed during an earlier run that was
            // not finished stays in the fields.
            AddNoteDialog.Visibility = Visibility.Visible;

            Page1.Visibility = Visibility.Visible;
            Page2.Visibility = Visibility.Hidden;
            Page3.Visibility = Visibility.Hidden;
            Page4.Visibility = Visibility.Hidden;

            AddProgress.Value = 1;

            CancelSetup_Btn.Content = "Close";
            ContinueSetup_Btn.Content = "Next";
        }

        /// <summary>
        /// Navigates back to the previous page or closes the workspace creation dialog.
        /// </summary>
        private void CancelSetup_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Back moves down one step. On step 1 the button reads Close and hides the dialog
            // instead.
            if (AddProgress.Value > 1)
            {
                AddProgress.Value -= 1;

                // AddProgress.Value is a double, so the cases match only whole step numbers. The
                // two wizard handlers keep it whole by changing it in steps of 1.
                switch (AddProgress.Value)
                {
                    case 1:
                        Page1.Visibility = Visibility.Visible;
                        Page2.Visibility = Visibility.Hidden;
                        Page3.Visibility = Visibility.Hidden;
                        Page4.Visibility = Visibility.Hidden;
                        CancelSetup_Btn.Content = "Close";
                        break;

                    case 2:
                        Page1.Visibility = Visibility.Hidden;
                        Page2.Visibility = Visibility.Visible;
                        Page3.Visibility = Visibility.Hidden;
                        Page4.Visibility = Visibility.Hidden;
                        break;

                    case 3:
                        Page1.Visibility = Visibility.Hidden;
                        Page2.Visibility = Visibility.Hidden;
                        Page3.Visibility = Visibility.Visible;
                        Page4.Visibility = Visibility.Hidden;
                        // Going back from step 4 to step 3 restores the Next label that step 4 had
                        // changed to Finish.
                        ContinueSetup_Btn.Content = "Next";
                        break;

                    case 4:
                        Page1.Visibility = Visibility.Hidden;
                        Page2.Visibility = Visibility.Hidden;
                        Page3.Visibility = Visibility.Hidden;
                        Page4.Visibility = Visibility.Visible;
                        break;
                }
            }
            else
            {
                AddNoteDialog.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Advances to the next page in the workspace creation process or finalizes the workspace creation.
        /// </summary>
        private void ContinueSetup_Btn_Click(object sender, RoutedEventArgs e)
        {
            // The step limit is the number of children in g_Pages. With four pages, a click on
            // step 4 skips this part and runs the creation branch below.
            if (AddProgress.Value < g_Pages.Children.Count)
            {
                AddProgress.Value += 1;

                switch (AddProgress.Value)
                {
                    case 1:
                        Page1.Visibility = Visibility.Visible;
                        Page2.Visibility = Visibility.Hidden;
                        Page3.Visibility = Visibility.Hidden;
                        Page4.Visibility = Visibility.Hidden;
                        break;

                    case 2:
                        Page1.Visibility = Visibility.Hidden;
                        Page2.Visibility = Visibility.Visible;
                        Page3.Visibility = Visibility.Hidden;
                        Page4.Visibility = Visibility.Hidden;
                        CancelSetup_Btn.Content = "Back";
                        break;

                    case 3:
                        Page1.Visibility = Visibility.Hidden;
                        Page2.Visibility = Visibility.Hidden;
                        Page3.Visibility = Visibility.Visible;
                        Page4.Visibility = Visibility.Hidden;
                        break;

                    case 4:
                        Page1.Visibility = Visibility.Hidden;
                        Page2.Visibility = Visibility.Hidden;
                        Page3.Visibility = Visibility.Hidden;
                        Page4.Visibility = Visibility.Visible;
                        // Step 4 relabels the button to Finish, because the next click creates the
                        // workspace.
                        ContinueSetup_Btn.Content = "Finish";

                        break;
                }
            }
            else
            {
                //Prüfen ob der Workspace Namen bereits vergeben ist
                //Beim Erstellen des Notes wird ebenfalls auf gleichen Namen geprüft
                //Diese kann ebenfalls abgefragt werden, um irrtümlichen Überschreiben 
                //zu verhindern...
                if (string.IsNullOrEmpty(TB_WSName.Text.Trim()) ||
                    string.IsNullOrEmpty(TB_WSNoteName.Text.Trim()) || TB_WSNoteName.Text.Contains("\"")
                    || TB_WSNoteName.Text.Contains(" ") || TB_WSNoteName.Text.Contains("/")
                    || TB_WSNoteName.Text.Contains("\\") || TB_WSNoteName.Text.Contains(":")
                    || TB_WSNoteName.Text.Contains("*") || TB_WSNoteName.Text.Contains("?")
                    || TB_WSNoteName.Text.Contains("<") || TB_WSNoteName.Text.Contains(">")
                    || TB_WSNoteName.Text.Contains("|") || TB_WSName.Text.Contains("\"")
                    || TB_WSName.Text.Contains(" ") || TB_WSName.Text.Contains("/") || TB_WSName.Text.Contains("\\")
                    || TB_WSName.Text.Contains(":") || TB_WSName.Text.Contains("*") || TB_WSName.Text.Contains("?")
                    || TB_WSName.Text.Contains("<") || TB_WSName.Text.Contains(">") || TB_WSName.Text.Contains("|"))
                {
                    // Both names must be non-blank after trimming and must not contain a space,
                    // double quote, slash, backslash, colon, asterisk, question mark, angle
                    // bracket or vertical bar. Any failure shows this message and leaves the
                    // dialog open on step 4.
                    new TellBox(
                        "Please make sure that you use valid names.\nYou may have used illegal characters.",
                        "Error").ShowDialog();
                }
                else
                {
                    // The duplicate checks are case-sensitive and compare against every notebook
                    // name and every note name in all notebooks. A note name must therefore be
                    // unique across all notes, not only within the new workspace. Spaces were
                    // already rejected, so the raw text equals the trimmed text stored below.
                    bool workspaceNameFree = true;
                    bool noteNameFree = true;

                    foreach (NB_Content _content in Utilities.listNotePads)
                    {
                        if (_content.Name == TB_WSName.Text)
                        {
                            workspaceNameFree = false;
                            break;
                        }
                    }

                    foreach (NotesContent content in Utilities.listNotes)
                    {
                        if (content.Name == TB_WSNoteName.Text)
                        {
                            noteNameFree = false;
                            break;
                        }
                    }

                    if (workspaceNameFree && noteNameFree)
                    {
                        // The dialog closes before the data is added. The notebook takes whatever
                        // path SearchIMG_Btn_Click put in TB_WSImage, which may be empty.
                        AddNoteDialog.Visibility = Visibility.Hidden;

                        //Workspace Data
                        Utilities.listNotePads.Insert(0, new NB_Content
                        {
                            Date = DateTime.Now,
                            Image = TB_WSImage.Text,
                            Name = TB_WSName.Text.Trim(),
                            LastEditedDate = DateTime.Now
                        });

                        string noteName = TB_WSNoteName.Text.Trim();

                        // The checked radio option picks the note type, icon, template image and
                        // editor page. If none of the three is checked, only the notebook is added
                        // and the page stays.
                        if (AddTaskNote_Btn.IsChecked == true)
                        {
                            Utilities.listNotes.Insert(0, new NotesContent
                            {
                                Name = noteName,
                                Date = DateTime.Now,
                                DateString = DateTime.Now.ToShortDateString(),
                                Type = NoteTypes.Tasks,
                                NotePad = TB_WSName.Text.Trim(),
                                TypeIcon = "\uf0ae",
                                ImagePath =
                                    "pack://application:,,,/PLP-NoTas;component/img/TaskMode.png"
                            });

                            // This branch does not save here; the DataHandler.Save after the
                            // branches writes its data.
                            DataHandler.CreateNoteFolderFile(noteName, NoteTypes.Tasks);

                            Utilities.currentNotesIndex = 0;

                            this.NavigationService.Navigate(new Uri("EditTasks.xaml", UriKind.RelativeOrAbsolute));
                        }
                        else if (AddTextNote_Btn.IsChecked == true)
                        {
                            Utilities.listNotes.Insert(0, new NotesContent
                            {
                                Name = noteName,
                                Date = DateTime.Now,
                                DateString = DateTime.Now.ToShortDateString(),
                                Type = NoteTypes.Text,
                                NotePad = TB_WSName.Text.Trim(),
                                TypeIcon = "\uf15c",
                                ImagePath =
                                    "pack://application:,,,/PLP-NoTas;component/img/TextMode.png"
                            });

                            DataHandler.CreateNoteFolderFile(noteName, NoteTypes.Text);
                            DataHandler.Save();

                            Utilities.currentNotesIndex = 0;

                            this.NavigationService.Navigate(new Uri("EditText.xaml", UriKind.RelativeOrAbsolute));
                        }
                        else if (AddDrawNote_Btn.IsChecked == true)
                        {
                            Utilities.listNotes.Insert(0, new NotesContent
                            {
                                Name = noteName,
                                Date = DateTime.Now,
                                DateString = DateTime.Now.ToShortDateString(),
                                Type = NoteTypes.Draw,
                                NotePad = TB_WSName.Text.Trim(),
                                TypeIcon = "\uf5ae",
                                ImagePath =
                                    "pack://application:,,,/PLP-NoTas;component/img/DrawMode.png"
                            });

                            DataHandler.CreateNoteFolderFile(noteName, NoteTypes.Draw);
                            DataHandler.Save();

                            Utilities.currentNotesIndex = 0;

                            this.NavigationService.Navigate(new Uri("EditDrawing.xaml", UriKind.RelativeOrAbsolute));
                        }

                        // Navigate returns at once, so execution continues here. The data is saved
                        // and the fields are reset for the next run, with the drawing option
                        // checked again as the default.
                        DataHandler.Save();
                        TB_WSImage.Text = "";
                        TB_WSName.Text = "";
                        TB_WSNoteName.Text = "";
                        AddDrawNote_Btn.IsChecked = true;
                    }
                    else if (workspaceNameFree == true && noteNameFree == false)
                    {
                        // Each combination of taken names gets its own message, and the dialog
                        // stays on step 4 so the user can change the names.
                        new TellBox("The note name " + TB_WSNoteName.Text.Trim() + " is already taken", "Error").
                            ShowDialog();
                    }
                    else if (workspaceNameFree == false && noteNameFree == true)
                    {
                        new TellBox(
                            "The workspace name " + TB_WSName.Text.Trim() + " is already assigned", "Error").
                            ShowDialog();
                    }
                    else if (workspaceNameFree == false && noteNameFree == false)
                    {
                        new TellBox(
                                $"The workspace name {TB_WSName.Text.Trim()} and the note name {TB_WSNoteName.Text.Trim()} are already assigned",
                                "Error")
                            .ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Opens a file dialog to select an image for the workspace and sets the image path in the text field.
        /// </summary>
        private void SearchIMG_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Create OpenFileDialog
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            // Set filter for file extension
            dlg.Filter =
                "PNG|*.png|JPG|*.jpg;*.jpeg|GIF|*.gif|Bitmap|*.bmp|WEBP|*.webp|ICO|*.ico|All files|*.*";

            // Display OpenFileDialog by calling ShowDialog method
            bool? result = dlg.ShowDialog();

            // Get the selected file name and display in a TextBox
            if (result == true)
            {
                // Only the path is stored; the file is not opened or checked here. A cancelled
                // dialog keeps the previous path.
                TB_WSImage.Text = dlg.FileName;
            }
        }

        /// <summary>
        /// Starts a timer that periodically checks for specific keyboard inputs and responds to them.
        /// </summary>
        private void Timer()
        {
            // 500 ticks at 20 ms each is ten seconds, the shortest time the timer can run.
            int countSec = 500;

            DispatcherTimer timer = new DispatcherTimer();
            // Checks about fifty times a second, often enough to catch a key chord while it is
            // held.
            timer.Interval = TimeSpan.FromMilliseconds(20);

            timer.Tick += (s, a) =>
            {
                countSec--;

                if (Utilities.ApplicationIsActivated())
                {
                    Keys();
                }

                // The timer stops only when both conditions hold: Utilities.currentPage is no
                // longer a Notes page and ten seconds have passed. While this page stays current
                // it keeps polling. The lambda captures timer and countSec, so each constructed
                // page runs its own timer.
                if (Utilities.currentPage is Notes == false && countSec <= 0)
                {
                    timer.Stop();
                }
            };

            timer.Start();
        }

        /// <summary>
        /// Handles specific keyboard inputs for creating a new workspace or opening the last note.
        /// </summary>
        private void Keys()
        {
            // Add a completely new workspace with one note
            if (Keyboard.IsKeyDown(Key.V) &&
                !Keyboard.IsKeyDown(Key.T) &&
                !Keyboard.IsKeyDown(Key.F) &&
                !Keyboard.IsKeyDown(Key.X) &&
                Keyboard.IsKeyDown(Key.D6) && !d6Pressed)
            {
                // V and 6 held together, without T, F or X, create a notebook with a drawing note
                // straight away. Holding T as well opens the dialog instead. The !d6Pressed test
                // lets each press of 6 fire only once.
                AddWorkspace();
            }
            //or add a Workspace usning thd dialog
            else if (Keyboard.IsKeyDown(Key.V) &&
                     Keyboard.IsKeyDown(Key.T) &&
                     !Keyboard.IsKeyDown(Key.F) &&
                     !Keyboard.IsKeyDown(Key.X) &&
                     Keyboard.IsKeyDown(Key.D6) && !d6Pressed)
            {
                DialogWorkspace();
            }

            // Go straight to last opened note
            if (Keyboard.IsKeyDown(Key.V) &&
                !Keyboard.IsKeyDown(Key.T) &&
                !Keyboard.IsKeyDown(Key.F) &&
                !Keyboard.IsKeyDown(Key.X) &&
                Keyboard.IsKeyDown(Key.D7) && !d7Pressed)
            {
                // V and 7 held, without T, F or X, reopen the last note. This check is separate
                // from the 6 chords, so both can fire in the same tick.
                OpenLast();
            }

            // Each press acts once, not on every tick while the keys are held
            d6Pressed = Keyboard.IsKeyDown(Key.D6);
            // Both flags are sampled after the checks, so each check above compared against the
            // previous tick's key state.
            d7Pressed = Keyboard.IsKeyDown(Key.D7);
        }

        private void rbWorkspaces_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void rbDashboard_Click(object sender, RoutedEventArgs e)
        {
            // Sets the navigation content to a new DashboardPage object directly, rather than
            // navigating by URI as the other handlers on this page do.
            NavigationService.Content = new DashboardPage();
        }
    }
}
