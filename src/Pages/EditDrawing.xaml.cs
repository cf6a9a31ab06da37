/*
 * Edits a drawing note whose pages are InkCanvas contents stored as XAML files in the note's
 * folder. The constructor resolves the note through the static Utilities.listNotes and
 * Utilities.currentNotesIndex, so that index must be valid before the page is created. It then
 * loads the page list with SetupPages, shows the remembered page in the canvas, and sets up
 * drawing attributes, colour and stroke lists, and popups. Tool buttons switch the canvas editing
 * mode and which option grids are visible. Saving writes the canvas to a temporary file and then
 * moves it over the page file, and it skips any page recorded in unreadFile because that page
 * failed to load. Renaming, moving the note to another notepad and deleting it all change the
 * shared note lists and persist them with DataHandler.Save.
 */
using Microsoft.Win32;
using Ookii.Dialogs.Wpf;
using RaltaRo.Controller;
using RaltaRo.ListContent;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Brushes = System.Windows.Media.Brushes;
using Path = System.IO.Path;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using RadioButton = System.Windows.Controls.RadioButton;
using UserControl = System.Windows.Controls.UserControl;

#pragma warning disable CS8618, CS8600, CS8602, CS8618, CS8622, CS8602, CS8629, CS1998

namespace RaltaRo
{
    /// <summary>
    /// Interaction logic for EditDrawing.xaml
    /// </summary>
    public partial class EditDrawing : Page
    {
        #region Variable Area

        /// <summary>
        /// Created in the constructor with the ink canvas as both its visual and logical parent, so
        /// elements added here belong to that canvas.
        /// </summary>
        private UIElementCollection? copyPasteElem;

        /// <summary>
        /// The same object is assigned to ink.DefaultDrawingAttributes in ApplyProps, so the pen
        /// handlers below only change its properties and the new values apply to later strokes
        /// without another assignment.
        /// </summary>
        private System.Windows.Ink.DrawingAttributes da = new();
        /// <summary>
        /// Used as ItemsSource for the colour list and both shape colour combo boxes, so a selected
        /// index in those controls indexes straight into this list.
        /// </summary>
        private List<ListContent.ColorListProps> colors = new();
        /// <summary>
        /// ItemsSource of CB_StrokeThickness, whose selected index is read back into this list for
        /// the stroke width and height.
        /// </summary>
        private List<ListContent.StrokeStrength> strengths = new();
        /// <summary>
        /// Both undo and redo are emptied every time SetupPages reloads the pages.
        /// </summary>
        private List<ListContent.UndoRedoContext> undo = new();
        private List<ListContent.UndoRedoContext> redo = new();


        string backgroundMode = "0";
        string bgColor = "";
        /// <summary>
        /// Built from DataHandler.path plus the note name and ending in a slash, and rebuilt when
        /// the note is renamed so that page files follow the new folder.
        /// </summary>
        string noteFolderPath = "";

        public List<double> Size { get; set; } = new List<double>
        {
            8, 9, 10, 11, 12, 13, 14, 16, 18, 20, 22, 24, 26, 28, 32, 36, 48, 72, 96
        };

        private Controller.Recorder? recorder;

        string shapeType = "Rectangle";

        bool allowShapes = false;
        bool isDragging = false;
        System.Windows.Point startPoint;
        Shape shape;
        double offset;

        

        InkCanvasEditingMode icem = InkCanvasEditingMode.Ink;

        #endregion

        #region Variable Area for Notetaking-feature

        private int asCount = 30000;

        bool allowLeft = true;
        bool allowRight = true;
        bool allowRecord = true;
        bool allowSave = true, allowClear = true, allowExport = true;
        bool isEdit = false;

        RichTextBox RTB_EMNone = new RichTextBox();

        int preIndex = -1;

        string filePath = "";

        string unreadFile = ""; //a page file that could not be loaded; it is not saved over

        #endregion

        /// <summary>
        /// The Loading indicator shown first is hidden by LoadInkCanvas, which SetupPages reaches
        /// on every path, including failures.
        /// </summary>
        public EditDrawing()
        {
            Loading.Show();
            InitializeComponent();

            // Must run after InitializeComponent, because the ink canvas it is bound to is created
            // there.
            copyPasteElem = new UIElementCollection(ink, ink);

            noteFolderPath = DataHandler.path + "/Notivity/App/Notes/" + Utilities.listNotes[Utilities.currentNotesIndex].Name + "/";

            // The workspace folders are created before SetupPages reads or writes the page list in
            // this folder.
            NoteManagement.CreateWorkspaceFolders(noteFolderPath, "Files");
            Properties.Settings.Default.LastOpenNoteIndex = Utilities.currentNotesIndex;
            //Check if the note is the last edited note of the nototebook and save it.
            for (int a = 0; a < Utilities.listNotePads.Count; a++)
            {
                // Only the first notepad whose name matches the note's NotePad is updated.
                if (Utilities.listNotePads[a].Name == Utilities.listNotes[Utilities.currentNotesIndex].NotePad)
                {
                    Utilities.listNotePads[a].LastEditedNote = Utilities.currentNotesIndex;
                    break;
                }
            }

            MainWindow.UpdateTitle("Notivity Classic - " + Utilities.listNotes[Utilities.currentNotesIndex].NotePad + " / " + Utilities.listNotes[Utilities.currentNotesIndex].Name + " (" + Utilities.listNotes[Utilities.currentNotesIndex].Type + ")");
            colors = DataHandler.LoadColors();
            strengths = DataHandler.LoadStrengths();
            TB_Name.Text = Utilities.listNotes[Utilities.currentNotesIndex].Name;
            SetPad_btn.Content = NoteManagement.GetWorkspaceOfNote(Utilities.currentNotesIndex);
            Utilities.listNotes[Utilities.currentNotesIndex].TypeIcon = "\xF5AE";

            LB_Colors.ItemsSource = colors;
            CB_ShapeFill.ItemsSource = colors;
            CB_ShapeBorder.ItemsSource = colors;

            // Setting this index raises LB_Colors_SelectionChanged, which copies that colour into
            // da before the start-up values below are applied.
            LB_Colors.SelectedIndex = 12;

            CB_StrokeThickness.ItemsSource = strengths;
            CB_StrokeThickness.SelectedIndex = 0;
            // These sizes from the first strength entry are replaced by the fixed 5 x 5 start-up
            // size set further down.
            da.Height = strengths[CB_StrokeThickness.SelectedIndex].Height;
            da.Width = strengths[CB_StrokeThickness.SelectedIndex].Width;
            Pen();

            // Needs noteFolderPath, which is set above.
            SetupPages();

            #region Drawing Props Start-up

            da.Color = Colors.Black;
            da.IgnorePressure = false;
            da.IsHighlighter = false;
            da.Width = 5;
            da.Height = 5;
            // Assigns da to the canvas after all of its start-up properties are set.
            ApplyProps();
            #endregion


            #region Color Picker setup
            box_R.Text = "0";
            box_G.Text = "0";
            box_B.Text = "0";
            box_A.Text = "255";
            #endregion


            // Alignment "0" leaves every popup unshifted; any other value gives each popup its own
            // horizontal shift.
            if (Utilities.MenuDropAlignment == "0")
            {
                shapes_popup.HorizontalOffset = 0;
                dialog_popup.HorizontalOffset = 0;
                table_popup.HorizontalOffset = 0;
                rtb_color_popup.HorizontalOffset = 0;
            }
            else
            {
                shapes_popup.HorizontalOffset = 100;
                dialog_popup.HorizontalOffset = 190;
                table_popup.HorizontalOffset = 180;
                rtb_color_popup.HorizontalOffset = 160;
            }

            S_Zoom.Value = 1;

            //Loading font sizes
            cmbFontFamilyIg.ItemsSource = Fonts.SystemFontFamilies.OrderBy(f => f.Source);
            cmbFontSizeIg.ItemsSource = new List<double>() { 8, 9, 10, 11, 12, 13, 14, 16, 18, 20, 22, 24, 26, 28, 32, 36, 48, 72, 96 };

            MediaSpeed.SelectedIndex = 3; //Selecting 1.00X in MediaSpeedAdjusting

            Timer();
        }

        /// <summary>
        /// Returns each page name followed by a newline, or an empty string when there are no
        /// pages; used only for the console output in SetupPages.
        /// </summary>
        private string PageNames()
        {
            string s = "";

            foreach (var p in Utilities.pages)
            {
                s = s + p.Name + "\n";
            }

            return s;
        }


        /// <summary>
        /// Replaces the shared Utilities.pages with the list stored in the note's folder, clears
        /// the canvas, and loads the note's remembered page, creating and saving a first page when
        /// the folder has none.
        /// </summary>
        private void SetupPages()
        {
            redo.Clear();
            undo.Clear();
            Console.WriteLine($"\n{Utilities.pages.Count}\n{PageNames()}{Utilities.listNotes[Utilities.currentNotesIndex].Name}\n");
            Utilities.pages.Clear();
            Utilities.pages = PageController.LoadPages(noteFolderPath);


            

            ink.Children.Clear();
            ink.Strokes.Clear();

            Console.WriteLine($"\n{Utilities.pages.Count}\n{PageNames()}{Utilities.listNotes[Utilities.currentNotesIndex].Name}\n");

            // Clamps the remembered page index, so PageIndex 5 with 3 pages becomes 0; an empty
            // page list also resets it to 0 and takes the else branch.
            if (Utilities.listNotes[Utilities.currentNotesIndex].PageIndex < 0 || Utilities.listNotes[Utilities.currentNotesIndex].PageIndex >= Utilities.pages.Count)
            { Utilities.listNotes[Utilities.currentNotesIndex].PageIndex = 0; }

            var index = Utilities.listNotes[Utilities.currentNotesIndex].PageIndex;
            if (Utilities.pages.Count >= 1 && index < Utilities.pages.Count)
            {
                // ItemsSource is set before SelectedIndex so that the index refers to the newly
                // loaded list.
                LB_Pages.ItemsSource = Utilities.pages;
                LB_Pages.SelectedIndex = index;
                LoadInkCanvas(Utilities.pages[index].File!);
            }
            else
            {
                // No stored pages exist, so a single entry is built from the first page of the
                // folder.
                var page1 = PageController.GetFirstPage(noteFolderPath);
                Utilities.pages.Add
                    (
                        new PageData()
                        {
                            Name = page1.Name,
                            Date = page1.Date,
                            File = page1.File
                        }
                    );
                LB_Pages.ItemsSource = Utilities.pages;
                LB_Pages.SelectedIndex = 0;
                LoadInkCanvas(Utilities.pages[0].File!);
                // Persists the new one-entry page list, so the next load takes the first branch.
                PageController.SavePages(Utilities.pages, noteFolderPath);
            }

        }


        #region Canvas Background Drawing

        #endregion

        #region Drawing Stuff
        /// <summary>
        /// Assigns da by reference; the pen property handlers depend on this shared object.
        /// </summary>
        private void ApplyProps()
        {
            this.ink.DefaultDrawingAttributes = da;
        }

        #endregion

        private void SetPad_btn_Click(object sender, RoutedEventArgs e)
        {
            // The list is rebuilt from Utilities.listNotePads each time, so the popup shows the
            // current notepads.
            LB_listPads.Items.Clear();
            foreach (var p in Utilities.listNotePads)
            {
                LB_listPads.Items.Add(p.Name);
            }
            dialog_popup.IsOpen = true;
        }

        private void LB_listPads_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing Items can raise this event with index -1, which the guard ignores.
            if (LB_listPads.SelectedIndex >= 0)
            {
                // Moves the note by storing the chosen notepad's name, then closes the popup and
                // saves at once.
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
                // Moving focus off the name box raises TB_Name_LostFocus, which validates and
                // applies the rename.
                ink.Focus();
            }
        }

        private void TB_Name_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox TB = sender as TextBox;
            // Rejects an empty name and any name that contains a space or one of the characters
            // listed in the error message below; the whole rename happens only when this passes.
            if (!String.IsNullOrEmpty(TB.Text) && !TB.Text.Contains("\"") && !TB.Text.Contains(" ") && !TB.Text.Contains("/") && !TB.Text.Contains("\\") && !TB.Text.Contains(":") && !TB.Text.Contains("*") && !TB.Text.Contains("?") && !TB.Text.Contains("<") && !TB.Text.Contains(">") && !TB.Text.Contains("|"))
            {
                // The current note is included in the search, so leaving the name unchanged also
                // takes the else path, which just restores the text.
                bool isNew = true;
                foreach (var m in Utilities.listNotes)
                {
                    if (m.Name == TB_Name.Text.Trim()) { isNew = false; break; }
                }

                if (isNew)
                {
                    // Called with the old name before the note entry is updated, because that
                    // entry still holds the old name here.
                    DataHandler.RenameNotes(Utilities.listNotes[Utilities.currentNotesIndex].Name, TB_Name.Text.Trim());

                    Utilities.listNotes[Utilities.currentNotesIndex].Name = TB_Name.Text.Trim();

                    noteFolderPath = DataHandler.path + "/Notivity/App/Notes/" + Utilities.listNotes[Utilities.currentNotesIndex].Name + "/";

                    MainWindow.UpdateTitle("Notivity Classic - " + Utilities.listNotes[Utilities.currentNotesIndex].NotePad + " / " + Utilities.listNotes[Utilities.currentNotesIndex].Name + " (" + Utilities.listNotes[Utilities.currentNotesIndex].Type + ")");

                    // Each page keeps its file name but is re-pointed into the renamed note's
                    // folder before the page list is saved there.
                    foreach (var p in Utilities.pages)
                    {
                        p.File = noteFolderPath + "/" + Path.GetFileName(p.File);
                    }
                    PageController.SavePages(Utilities.pages, noteFolderPath);


                    DataHandler.Save();
                }
                else
                {
                    TB_Name.Text = Utilities.listNotes[Utilities.currentNotesIndex].Name;
                    if (TB.Name == "TB_Name" && TB.Text != Utilities.listNotes[Utilities.currentNotesIndex].Name)
                    {
                        TellBox tb = new TellBox("This name is already taken", "Error");
                        tb.ShowDialog();
                    }
                }
            }
            else
            {
                TB_Name.Text = Utilities.listNotes[Utilities.currentNotesIndex].Name;
                TellBox tb = new TellBox("The following characters are not allowed:\r\nSpace \" / \\ : * ? < > |", "Error");
                tb.ShowDialog();
            }
        }


        private void Delete_Btn_Click(object sender, RoutedEventArgs e)
        {
            TellBox tb = new TellBox
                (
                    "Are you sure you want to delete this note?\r\nThis cannot be undone!\r\nDo you want to continue?",
                    "Delete " + Utilities.listNotes[Utilities.currentNotesIndex].Name,
                    Visibility.Visible,
                    2,
                    Utilities.currentNotesIndex
                );
            if (tb.ShowDialog() == true)
            {
                // What to do if the delete process was accepted
                string notePad = Utilities.listNotes[Utilities.currentNotesIndex].NotePad;
                DataHandler.DeleteNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name);
                Utilities.listNotes.RemoveAt(Utilities.currentNotesIndex);
                // The notepad is deleted once its last note is gone.
                if (NoteManagement.GetCountofCurrentWorkspace(notePad) == 0)
                {
                    DeleteController.DeleteWorkspace(notePad);
                }
                DataHandler.Save();

                // Cleared before navigating to the notes list, so that no note stays selected as
                // the current one.
                Utilities.currentNotesIndex = -1;

                this.NavigationService.Navigate(new Uri("Notes.xaml", UriKind.RelativeOrAbsolute));
            }
        }

        #region Input Selection Buttons
        private void strokeErase_btn_Click(object sender, RoutedEventArgs e)
        {
            StrokeErase();
        }

        /// <summary>
        /// Stroke erasing hides all three option grids; the toolbar button and the matching menu
        /// item are checked together so they stay in step.
        /// </summary>
        private void StrokeErase()
        {
            ink.EditingMode = InkCanvasEditingMode.EraseByStroke;
            WidthHeigth_Grid.Visibility = Visibility.Collapsed;
            Color_Highlighter_Grid.Visibility = Visibility.Collapsed;
            Selecter_Media_Grid.Visibility = Visibility.Collapsed;
            strokeErase_btn.IsChecked = true;
            strokeErase_btnMI.IsChecked = true;
        }

        private void erase_btn_Click(object sender, RoutedEventArgs e)
        {
            Erase();
        }

        /// <summary>
        /// Point erasing shows the size grid, since it uses the stroke size.
        /// </summary>
        private void Erase()
        {
            ink.EditingMode = InkCanvasEditingMode.EraseByPoint;
            WidthHeigth_Grid.Visibility = Visibility.Visible;
            Color_Highlighter_Grid.Visibility = Visibility.Collapsed;
            Selecter_Media_Grid.Visibility = Visibility.Collapsed;
            erase_btn.IsChecked = true;
            erase_btnMI.IsChecked = true;
        }

        private void pen_btn_Click(object sender, RoutedEventArgs e)
        {
            Pen();
        }

        /// <summary>
        /// Ink mode shows both the size grid and the colour and highlighter grid.
        /// </summary>
        private void Pen()
        {
            ink.EditingMode = InkCanvasEditingMode.Ink;
            WidthHeigth_Grid.Visibility = Visibility.Visible;
            Color_Highlighter_Grid.Visibility = Visibility.Visible;
            Selecter_Media_Grid.Visibility = Visibility.Collapsed;
            pen_btn.IsChecked = true;
            pen_btnMI.IsChecked = true;
        }

        private void select_btn_Click(object sender, RoutedEventArgs e)
        {
            Select();
        }

        /// <summary>
        /// Selection mode shows only the selection and media grid.
        /// </summary>
        private void Select()
        {
            ink.EditingMode = InkCanvasEditingMode.Select;
            WidthHeigth_Grid.Visibility = Visibility.Collapsed;
            Color_Highlighter_Grid.Visibility = Visibility.Collapsed;
            Selecter_Media_Grid.Visibility = Visibility.Visible;
            select_btn.IsChecked = true;
            selectMI_btn.IsChecked = true;
        }

        #endregion

        #region Pen Props Stuff

        private void CBHL_PenProps_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate state counts as off; the same
            // holds in the two handlers below.
            if (((CheckBox)sender).IsChecked == true)
            {
                da.IsHighlighter = true;
            }
            else
            {
                da.IsHighlighter = false;
            }
            return;
        }

        private void CBIP_PenProps_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
            {
                da.IgnorePressure = true;
            }
            else
            {
                da.IgnorePressure = false;
            }
            return;
        }

        private void CBSR_PenProps_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
            {
                da.FitToCurve = true;
            }
            else
            {
                da.FitToCurve = false;
            }
            return;
        }


        private void LB_Colors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The -1 guard skips the event raised when the selection is cleared; any other index
            // maps straight into colors.
            if (LB_Colors.SelectedIndex >= 0)
            {
                da.Color = colors[LB_Colors.SelectedIndex].Color;
            }
        }

        private void CB_Thickness_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CB_StrokeThickness.SelectedIndex >= 0)
            {
                da.Height = strengths[CB_StrokeThickness.SelectedIndex].Height;
                da.Width = strengths[CB_StrokeThickness.SelectedIndex].Width;
            }
        }
        #endregion

        private void colorAdd_Btn_Click(object sender, RoutedEventArgs e)
        {
            color_popup.IsOpen = true;
        }

        private void Save_Btn_Click(object sender, RoutedEventArgs e)
        {
            SaveButton();
        }

        /// <summary>
        /// Needs LB_Pages.SelectedIndex to point at a valid entry in Utilities.pages.
        /// </summary>
        private void SaveButton()
        {
            SaveInkCanvas(Utilities.pages[LB_Pages.SelectedIndex].File!);
        }

        private void SaveInkCanvas(string filename)
        {
            // Skips the page that failed to load, so the canvas, which does not hold that page's
            // content, never overwrites it.
            if (filename == unreadFile)
                return;
            try
            {
                string xaml = System.Windows.Markup.XamlWriter.Save(ink);
                // Writes the whole XAML to a temporary file first and then moves it over the page,
                // so a failed write leaves the existing page file intact.
                File.WriteAllText(filename + ".tmp", xaml);
                File.Move(filename + ".tmp", filename, true);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // Errors are reported in a dialog and not rethrown, so the caller carries on in
                // either case.
                new TellBox("The page could not be saved:\r\n" + e.Message, "Error").ShowDialog();
            }
        }

        /// <summary>
        /// The inner catch handles content that cannot be parsed and the outer catch handles a file
        /// that cannot be opened; both record the file in unreadFile, so later saves skip it.
        /// </summary>
        private void LoadInkCanvas(string filename)
        {
            try
            {
                using (FileStream fs = File.OpenRead(filename))
                {
                    try
                    {
                        var loadedCanvas = System.Windows.Markup.XamlReader.Load(fs) as InkCanvas;
                        loadedCanvas.Name = "ink" + loadedCanvas.Children.Count.ToString() + (1).ToString();
                        if (loadedCanvas != null)
                        {
                            ink.Children.Clear();
                            // Strokes are cloned into the existing canvas rather than replacing
                            // it, which keeps the page's own ink control and its settings.
                            ink.Strokes = loadedCanvas.Strokes.Clone();
                            loadedCanvas.Strokes.Clear();
                            //Copy Elements
                            loadedCanvas.Children.Cast<UIElement>().ToList().ForEach(p => ink.Children.Add(this.CloneElement(p)));
                            // A successful load clears the marker, so this file can be saved
                            // again.
                            unreadFile = "";

                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                        Loading.Hide();
                        // Shows the dialog only when the marker changes to this file, so loading
                        // the same broken file again does not repeat the message.
                        if (unreadFile != filename)
                        {
                            unreadFile = filename;
                            new TellBox("The page could not be loaded, so it is not saved over:\r\n" + e.Message, "Error").ShowDialog();
                        }
                    }
                }
                Loading.Hide();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Loading.Hide();
                if (unreadFile != filename)
                {
                    unreadFile = filename;
                    new TellBox("The page could not be loaded, so it is not saved over:\r\n" + e.Message, "Error").ShowDialog();
                }
            }
        }

    }
}
