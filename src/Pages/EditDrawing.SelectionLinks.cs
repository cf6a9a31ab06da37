/*
 * Drives the drawing editor's context tools for whatever is selected on the ink canvas, plus the
 * panels for links, new notes, stroke sizes and pages. A selection change decides which tool group
 * shows. A single rich text box gets the formatting buttons aimed at it, and a single grid gets
 * media controls read from its media element. The text handlers write to the selected element, or
 * to RTB_EMNone when the text panel is visible and the canvas editing mode is None. Link setup
 * fills a combo box whose note entries start at index 2, then puts a LinkingButton on the canvas;
 * clicking it saves the current page and data before opening a note, website or file. New notes
 * are inserted at the front of the shared note list, so the current note index is shifted to keep
 * pointing at the same note.
 */
using Microsoft.Win32;
using RaltaRo.Linking;
using RaltaRo.ListContent;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;

namespace RaltaRo
{
    public partial class EditDrawing
    {

        //Private Events

        #region InkCanvas Selection Code

        //SelectionChanged Event
        private void ink_SelectionChanged(object sender, EventArgs e)
        {

            // The action bar opens when anything is selected, strokes or elements; with nothing
            // selected it also hides the properties panel.
            if (ink.GetSelectedElements().Count >= 1 || ink.GetSelectedStrokes().Count >= 1)
            {
                ActionBar_PU.IsOpen = true;
            }
            else
            {
                ActionBar_PU.IsOpen = false;
                PropsConfig.Visibility = Visibility.Collapsed;
            }

            // A single selected RichTextBox switches to text mode: media controls hide and text
            // controls show. Each formatting button's CommandTarget is pointed at that box, so its
            // command acts on that box instead of the focused element. The early return skips the
            // other branches.
            if (ink.GetSelectedElements().Count == 1 && ink.GetSelectedElements()[0] is RichTextBox)
            {

                MediaGrid.Visibility = Visibility.Collapsed;
                Media_Hint.Visibility = Visibility.Collapsed;
                RichText_Grid.Visibility = Visibility.Visible;
                RTB_Hint.Visibility = Visibility.Visible;
                specialModeBdr.Visibility = Visibility.Visible;
                RichTextBox rtb = ink.GetSelectedElements()[0] as RichTextBox;
                Undo_Btn.CommandTarget = rtb;
                Redo_Btn.CommandTarget = rtb;
                Cut_Btn.CommandTarget = rtb;
                Copy_Btn.CommandTarget = rtb;
                Paste_Btn.CommandTarget = rtb;
                Bold_Btn.CommandTarget = rtb;
                Italic_Btn.CommandTarget = rtb;
                Underline_Btn.CommandTarget = rtb;
                Bullets_Btn.CommandTarget = rtb;
                Numbering_Btn.CommandTarget = rtb;
                AL_Btn.CommandTarget = rtb;
                AC_Btn.CommandTarget = rtb;
                AR_Btn.CommandTarget = rtb;
                AJ_Btn.CommandTarget = rtb;

                return;
            }
            else if (ink.GetSelectedElements().Count == 1 && ink.GetSelectedElements()[0] is Grid)
            {
                // A single selected Grid is treated as a media container: the media panel shows
                // and its controls are loaded from the grid's MediaElement.
                MediaGrid.Visibility = Visibility.Visible;
                Media_Hint.Visibility = Visibility.Visible;
                RichText_Grid.Visibility = Visibility.Collapsed;
                RTB_Hint.Visibility = Visibility.Collapsed;
                specialModeBdr.Visibility = Visibility.Visible;
                // Starts as a new MediaElement that is not in the grid. If the grid holds no media
                // element, this one stays and the controls read its default values. If the grid
                // holds several, the loop keeps the last one found.
                MediaElement me = new MediaElement();
                foreach (var element in ink.GetSelectedElements())
                {
                    if (element is Grid)
                    {
                        Grid g = element as Grid;
                        foreach (var item in g.Children)
                        {
                            if (item is MediaElement)
                            {
                                Console.WriteLine("Media");
                                me = item as MediaElement;
                            }
                        }
                    }
                }

                // Maximum is updated only when the duration is known; a 90-second clip sets it to
                // 90. Otherwise the previous maximum remains.
                if (me.NaturalDuration.HasTimeSpan)
                {
                    MediaProgress.Maximum = me.NaturalDuration.TimeSpan.TotalSeconds;
                }
                MediaProgress.Value = me.Position.TotalSeconds;
                // MediaElement volume runs from 0 to 1 while the slider works in percent, so 0.5
                // shows as 50.
                MediaVolume.Value = me.Volume * 100;
                // The mute button shows one glyph when muted and another when not.
                if (me.IsMuted)
                {
                    MediaMute.Content = "\uf6a9";
                }
                else
                {
                    MediaMute.Content = "\uf028";
                }

                // Maps the playback rate to the speed list, which steps by 0.25 from 0.25 at index
                // 0 to 2.0 at index 7; for example 1.25 selects index 4. A rate outside this set
                // leaves the current selection unchanged.
                switch (me.SpeedRatio)
                {
                    case 0.25:
                        MediaSpeed.SelectedIndex = 0;
                        break;
                    case 0.50:
                        MediaSpeed.SelectedIndex = 1;
                        break;
                    case 0.75:
                        MediaSpeed.SelectedIndex = 2;
                        break;
                    case 1.0:
                        MediaSpeed.SelectedIndex = 3;
                        break;
                    case 1.25:
                        MediaSpeed.SelectedIndex = 4;
                        break;
                    case 1.50:
                        MediaSpeed.SelectedIndex = 5;
                        break;
                    case 1.75:
                        MediaSpeed.SelectedIndex = 6;
                        break;
                    case 2.0:
                        MediaSpeed.SelectedIndex = 7;
                        break;
                }

            }
            else
            {
                // Any other selection, including several elements or only strokes, hides both
                // special panels and their border.
                RichText_Grid.Visibility = Visibility.Collapsed;
                RTB_Hint.Visibility = Visibility.Collapsed;
                MediaGrid.Visibility = Visibility.Collapsed;
                Media_Hint.Visibility = Visibility.Collapsed;
                specialModeBdr.Visibility = Visibility.Collapsed;
            }
        }
        #endregion


        //RichTextBox
        #region FontSize
        private void cmbFontSizeIg_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Targets the single selected element when a size item is chosen, and applies the size
            // box's typed text to that element's current text selection.
            if (cmbFontSizeIg.SelectedIndex >= 0 && ink.GetSelectedElements().Count == 1)
            {
                ComboBox cmb = sender as ComboBox;

                RichTextBox rtb = ink.GetSelectedElements()[0] as RichTextBox;
                try
                {
                    // The size arrives as text and is converted by the property system. A value
                    // the property can't take throws, and only the message is written to the
                    // console.
                    rtb.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, cmb.Text);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            else if ((RichText_Grid.Visibility == Visibility.Visible) && (ink.EditingMode == InkCanvasEditingMode.None))
            {
                // Fallback for the text panel when the canvas editing mode is None: edits go to
                // RTB_EMNone instead of a canvas selection.
                ComboBox cmb = sender as ComboBox;
                RichTextBox rtb = RTB_EMNone;
                try
                {
                    rtb.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, cmb.Text);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }
        #endregion

        private void cmbFontFamilyIg_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Chooses its target the same way as the size handler, but applies the selected item
            // itself as the font family; a null selection is ignored.
            if (cmbFontFamilyIg.SelectedIndex >= 0 && ink.GetSelectedElements().Count == 1)
            {
                ComboBox cmb = sender as ComboBox;
                RichTextBox rtb = ink.GetSelectedElements()[0] as RichTextBox;
                if (cmb.SelectedItem != null)
                {
                    rtb.Selection.ApplyPropertyValue(TextElement.FontFamilyProperty, cmb.SelectedItem);
                }
            }
            else if ((RichText_Grid.Visibility == Visibility.Visible) && (ink.EditingMode == InkCanvasEditingMode.None))
            {
                ComboBox cmb = sender as ComboBox;
                RichTextBox rtb = RTB_EMNone;
                if (cmb.SelectedItem != null)
                {
                    rtb.Selection.ApplyPropertyValue(TextElement.FontFamilyProperty, cmb.SelectedItem);
                }
            }
        }

        private void color_pu_Click(object sender, RoutedEventArgs e)
        {
            // Clearing and re-setting ItemsSource makes the list rebuild from the current contents
            // of colors, so entries changed since the last opening appear.
            LB_c.ItemsSource = null;
            LB_c.ItemsSource = colors;

            rtb_color_popup.IsOpen = true;
        }


        private void Table_Btn_Click(object sender, RoutedEventArgs e)
        {
            table_popup.IsOpen = true;
        }

        private void LB_c_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Unlike the font handlers, this checks only the selection count. The list index maps
            // straight into colors, so index 2 uses colors[2].
            if (ink.GetSelectedElements().Count == 1)
            {
                RichTextBox rtb = ink.GetSelectedElements()[0] as RichTextBox;
                if (colors.Count > 0 && LB_c.SelectedIndex >= 0)
                {
                    // Erstelle einen neuen Pinsel mit der ausgewählten Farbe

                    var brush = new SolidColorBrush(colors[LB_c.SelectedIndex].Color);

                    // Wende den Pinsel auf den ausgewählten Text in der RichTextBox an
                    rtb.Selection.ApplyPropertyValue(TextElement.ForegroundProperty, brush);

                    // Closing the popup after applying makes each color pick a single action.
                    rtb_color_popup.IsOpen = false;
                }
            }
            else if ((RichText_Grid.Visibility == Visibility.Visible) && (ink.EditingMode == InkCanvasEditingMode.None))
            {
                // Same fallback as the font handlers: RTB_EMNone takes the color when the text
                // panel is visible and editing mode is None.
                RichTextBox rtb = RTB_EMNone;
                if (colors.Count > 0 && LB_c.SelectedIndex >= 0)
                {
                    var brush = new SolidColorBrush(colors[LB_c.SelectedIndex].Color);
                    rtb.Selection.ApplyPropertyValue(TextElement.ForegroundProperty, brush);
                    rtb_color_popup.IsOpen = false;
                }
            }
        }




        private void TableAdd_Btn_Click(object sender, RoutedEventArgs e)
        {
            // The popup closes first and both boxes are cleared at the end, so after a success or
            // a failed parse the user starts from empty fields.
            table_popup.IsOpen = false;
            // Both counts must parse as integers; any non-numeric text shows the error dialog and
            // adds nothing.
            if (int.TryParse(TB_Rows.Text, out int rows) && int.TryParse(TB_Cols.Text, out int cols))
            {
                AddTableToRichTextBox(rows, cols);
            }
            else
            {
                new TellBox("Only numbers", "Error").ShowDialog();
            }
            TB_Cols.Text = "";
            TB_Rows.Text = "";
        }

        public void AddTableToRichTextBox(int rows, int columns)
        {
            // Starts as a new box that is not on the canvas. It is replaced by the single selected
            // element, or by RTB_EMNone in the text-panel case.
            RichTextBox rtb = new RichTextBox();
            if (ink.GetSelectedElements().Count == 1)
            {
                rtb = ink.GetSelectedElements()[0] as RichTextBox;
            }
            else if ((RichText_Grid.Visibility == Visibility.Visible) && (ink.EditingMode == InkCanvasEditingMode.None))
            {
                rtb = RTB_EMNone;
            }

            // Erstellen Sie ein neues Table-Objekt
            Table table = new Table();

            // Fügen Sie das Table-Objekt dem Document-Element der RichTextBox hinzu
            rtb.Document.Blocks.Add(table);

            // Setzen Sie den Zellenabstand der Tabelle
            table.CellSpacing = 0;

            // Erstellen Sie Spaltenbeschreibungen für die angegebene Anzahl von Spalten
            for (int i = 0; i < columns; i++)
            {
                // One TableColumn is added per column. With rows 2 and columns 3, this adds three
                // columns and then two rows of three cells each. Zero or negative counts skip the
                // loops and leave an empty table in the document.
                table.Columns.Add(new TableColumn());
            }

            // Erstellen Sie die Tabellenzeilen
            TableRowGroup rowGroup = new TableRowGroup();
            // All rows go into one row group, which is attached to the table before the rows are
            // added.
            table.RowGroups.Add(rowGroup);

            for (int i = 0; i < rows; i++)
            {
                TableRow tableRow = new TableRow();
                rowGroup.Rows.Add(tableRow);

                for (int j = 0; j < columns; j++)
                {
                    // Erstellen Sie das Tabellenzellenobjekt
                    TableCell tableCell = new TableCell(new Paragraph());
                    // Setzen Sie die Formatvorlage für die Zelle
                    tableCell.Style = (Style)Resources["TableCell"];

                    // As local values, this one-unit black border overrides any border the
                    // TableCell style sets.
                    tableCell.BorderThickness = new Thickness(1);
                    tableCell.BorderBrush = Brushes.Black;

                    // Fügen Sie die Tabellenzelle der Zeile hinzu
                    tableRow.Cells.Add(tableCell);
                }
            }
        }

        private void AddLink_Btn_Click(object sender, RoutedEventArgs e)
        {
            AddLink();
        }
        private void AddLink()
        {
            // The combo box is refilled before the link panel is shown, so it lists the current
            // notes.
            UpdateCB_Link();
            SetupLink.Visibility = Visibility.Visible;
        }
        private void UpdateCB_Link()
        {
            while (CB_ChooseLinkedNote.Items.Count > 1) CB_ChooseLinkedNote.Items.RemoveAt(1);
            // Everything after the first item is removed. "None" then goes at index 1 and note
            // names follow from index 2 in list order, so note i sits at combo index i + 2. The
            // selection resets to index 0.
            CB_ChooseLinkedNote.Items.Add("None");
            CB_ChooseLinkedNote.SelectedIndex = 0;

            foreach (var item in Utilities.listNotes)
            {
                CB_ChooseLinkedNote.Items.Add(item.Name);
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

        private void SearchFileLink_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Any file type is accepted. The chosen path is only copied into TB_FileLink, and
            // cancelling leaves its previous text.
            OpenFileDialog openFileDialog = new OpenFileDialog();

            // Filter festlegen
            openFileDialog.Filter = "All files|*.*";

            // Dialogfenster anzeigen
            if (openFileDialog.ShowDialog() == true)
            {
                // Hier kommt der Code hin, der ausgeführt wird, wenn der Benutzer Ok klickt
                TB_FileLink.Text = openFileDialog.FileName;
            }
        }

        private void CloseAddNote_Btn_Click(object sender, RoutedEventArgs e)
        {
            AddNoteWindow.Visibility = Visibility.Collapsed;
        }

        private void AddTaskNote_Btn_Click(object sender, RoutedEventArgs e)
        {
            AddNoteWindow.Visibility = Visibility.Collapsed;
            // The new name is the typed name joined by a dash to the value from
            // Utilities.CheckName.
            string name = TB_Name.Text + "-" + Utilities.CheckName();
            // NotePad is read from the current note before Insert runs, so the new note gets the
            // pad of the note being edited.
            Utilities.listNotes.Insert(0,
                new NotesContent
                {
                    Name = name,
                    Date = DateTime.Now,
                    DateString = DateTime.Now.ToShortDateString(),
                    Type = NoteTypes.Tasks,
                    NotePad = Utilities.listNotes[Utilities.currentNotesIndex].NotePad,
                    TypeIcon = "\uf0ae",
                    ImagePath = "pack://application:,,,/PLP-NoTas;component/img/TaskMode.png"
                });
            // The note's storage is created and the list saved before the index shift.
            DataHandler.CreateNoteFolderFile(name, NoteTypes.Tasks);
            DataHandler.Save();
            // Inserting at index 0 moves every existing note down one, so the index is incremented
            // to keep pointing at the note being edited; index 3 becomes 4.
            Utilities.currentNotesIndex++;
            UpdateCB_Link();
            // After the refill, the new note's name is written into the combo box text; it matches
            // the entry at index 2 because the note was inserted first.
            CB_ChooseLinkedNote.Text = name;
        }

        private void AddTextNote_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Same steps as the task note handler; only the type, icon and image differ.
            AddNoteWindow.Visibility = Visibility.Collapsed;
            string name = TB_Name.Text + "-" + Utilities.CheckName();
            Utilities.listNotes.Insert(0,
                new NotesContent
                {
                    Name = name,
                    Date = DateTime.Now,
                    DateString = DateTime.Now.ToShortDateString(),
                    Type = NoteTypes.Text,
                    NotePad = Utilities.listNotes[Utilities.currentNotesIndex].NotePad,
                    TypeIcon = "\uf15c",
                    ImagePath = "pack://application:,,,/PLP-NoTas;component/img/TextMode.png"
                });
            DataHandler.CreateNoteFolderFile(name, NoteTypes.Text);
            DataHandler.Save();
            Utilities.currentNotesIndex++;
            UpdateCB_Link();
            CB_ChooseLinkedNote.Text = name;
        }

        private void AddDrawNote_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Same steps as the task note handler; only the type, icon and image differ.
            AddNoteWindow.Visibility = Visibility.Collapsed;
            string name = TB_Name.Text + "-" + Utilities.CheckName();
            Utilities.listNotes.Insert(0,
                new NotesContent
                {
                    Name = name,
                    Date = DateTime.Now,
                    DateString = DateTime.Now.ToShortDateString(),
                    Type = NoteTypes.Draw,
                    NotePad = Utilities.listNotes[Utilities.currentNotesIndex].NotePad,
                    TypeIcon = "\uf5ae",
                    ImagePath = "pack://application:,,,/PLP-NoTas;component/img/DrawMode.png"
                });
            DataHandler.CreateNoteFolderFile(name, NoteTypes.Draw);
            DataHandler.Save();
            Utilities.currentNotesIndex++;
            UpdateCB_Link();
            CB_ChooseLinkedNote.Text = name;
        }
        //Code for Buttons Apply in apply link Menu
        private void ApplyLink_Btn_Click(object sender, RoutedEventArgs e)
        {
            // The tab index picks the link kind: 0 is a note, 1 a web address, and 2 or 3 a file
            // path.
            if (TC_LinkS.SelectedIndex == 0)
            {
                // Indexes below 2 are the fixed first entry and "None", so only real notes pass.
                if (CB_ChooseLinkedNote.SelectedIndex >= 2)
                {
                    Console.WriteLine(Utilities.listNotes.Count.ToString() + " Items in listNotes");
                    Console.WriteLine((CB_ChooseLinkedNote.SelectedIndex - 2).ToString() + " Index");
                    // The chosen name must differ from TB_Name.Text. The note's icon and type are
                    // then looked up by name through GetNoteIndex. The page picker's index is
                    // passed on, and it is -1 if no page is chosen.
                    if (CB_ChooseLinkedNote.Text != TB_Name.Text)
                    {
                        AddLinktoCanvas(CB_ChooseLinkedNote.Text,
                                        Utilities.listNotes[RaltaRo.Controller.NoteManagement.GetNoteIndex(CB_ChooseLinkedNote.Text)].TypeIcon,
                                        Utilities.listNotes[RaltaRo.Controller.NoteManagement.GetNoteIndex(CB_ChooseLinkedNote.Text)].Type,
                                        CB_ChoosePage.SelectedIndex);
                        SetupLink.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        new TellBox ($"Error while linking \"{TB_Name.Text}\" with \"{CB_ChooseLinkedNote.Text}\"", "Error").ShowDialog();
                    }
                }
                else
                {

                    new TellBox ("please make sure that you have entered valid values.", "Error").ShowDialog();
                }
            }
            else if (TC_LinkS.SelectedIndex == 1)
            {
                if (TB_WebLink.Text.Contains("http://") || TB_WebLink.Text.Contains("https://"))
                {
                    AddLinktoCanvas(TB_WebLink.Text, "\uf1eb", NoteTypes.Website, 0);
                    SetupLink.Visibility = Visibility.Collapsed;
                }
                else
                {
                   new TellBox ("Make sure that you have entered a valid web url, starting with http(s)://.", "Error").ShowDialog();
                }

            }
            else if (TC_LinkS.SelectedIndex == 2 || TC_LinkS.SelectedIndex == 3)
            {
                if (!string.IsNullOrEmpty(TB_FileLink.Text))
                {
                    // Both file tabs create a File link. The path is stored as the button's name
                    // and handed to the shell when clicked.
                    AddLinktoCanvas(TB_FileLink.Text, "\uf56e", NoteTypes.File, 0);
                    SetupLink.Visibility = Visibility.Collapsed;
                }
                else
                {
                    new TellBox ("Make sure that you have specified a valid file path.", "Error").ShowDialog();
                }
            }
        }

        private void AddLinktoCanvas(string name, string iconUC, NoteTypes type, int index)
        {
            //Template Button          
            LinkingButton btn = new LinkingButton
            {
                Width = 110,
                Height = 40,
                Style = (Style)System.Windows.Application.Current.Resources["CustomButton"],
                Tag = "linkButton",
                PageIndex = index,
                Type = type,
                NoteName = name
            };


            // The button's content is a horizontal stack: the name text, capped at 70 units wide,
            // then the icon glyph in the FAsolid font resource.
            StackPanel stackpanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right
            };

            TextBlock text = new TextBlock
            {
                FontSize = 14,
                Tag = "text",
                Text = name,
                MaxWidth = 70
            };

            TextBlock icon = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                FontSize = 16,
                FontFamily = (FontFamily)System.Windows.Application.Current.Resources["FAsolid"],
                Margin = new Thickness(10, 0, 0, 0),
                Tag = "icon",
                Text = iconUC
            };

            stackpanel.Children.Add(text);
            stackpanel.Children.Add(icon);


            btn.Content = stackpanel;
            // The click handler reads the link kind, name and page back from the button itself, so
            // each button carries everything needed to open its target.
            btn.Click += OpenLink;
            ink.Children.Add(btn);
            // The button is added to the canvas and registered with AddRedoUndo, then placed at
            // 245, 80, where every link from this method appears.
            AddRedoUndo(btn);
            InkCanvas.SetLeft(btn, 245);
            InkCanvas.SetTop(btn, 80);
        }

        private void OpenLink(object sender, EventArgs e)
        {
            LinkOpen(sender);
        }

        private void LinkOpen(object sender)
        {
            // The current page, note data and colors are saved first, since opening a note link
            // replaces this page.
            SaveInkCanvas(Utilities.pages[LB_Pages.SelectedIndex].File);
            DataHandler.Save();
            DataHandler.SaveColors(colors);
            if (sender is LinkingButton)
            {
                LinkingButton btn = sender as LinkingButton;
                // Any type other than Website or File is treated as a note link.
                if (btn.Type != NoteTypes.Website && btn.Type != NoteTypes.File)
                {
                    int noteIndex = -1;
                    // Linear search for the first note with the button's name; if none matches,
                    // noteIndex stays -1 and nothing happens.
                    for (int i = 0; i < Utilities.listNotes.Count; i++)
                    {
                        if (btn.NoteName == Utilities.listNotes[i].Name)
                        {
                            noteIndex = i;
                            break;
                        }
                    }
                    if (noteIndex >= 0)
                    {
                        // The current note index and that note's PageIndex are set from the button
                        // before navigation.
                        Utilities.currentNotesIndex = noteIndex;

                        Utilities.listNotes[Utilities.currentNotesIndex].PageIndex = btn.PageIndex;

                        // Only Tasks, Text and Draw notes navigate. Each calls
                        // CreateNoteFolderFile for the note, then sets NavigationService.Content
                        // to a new editor of the matching type.
                        if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Tasks)
                        {
                            DataHandler.CreateNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name,
                                                                Utilities.listNotes[Utilities.currentNotesIndex].Type);
                            NavigationService.Content = new EditTasks();
                        }
                        else if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Text)
                        {
                            DataHandler.CreateNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name,
                                                                Utilities.listNotes[Utilities.currentNotesIndex].Type);
                            NavigationService.Content = new EditText();
                        }
                        else if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Draw)
                        {
                            DataHandler.CreateNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name,
                                                                Utilities.listNotes[Utilities.currentNotesIndex].Type);
                            NavigationService.Content = new EditDrawing();
                        }
                    }
                }
                else
                {
                    if (btn.Type == NoteTypes.Website)
                    {
                        try
                        {
                            // UseShellExecute hands the address or path to the shell, which opens
                            // it with its default handler. Any exception's message is shown in a
                            // dialog.
                            Process.Start(new ProcessStartInfo(btn.NoteName) { UseShellExecute = true });
                        }
                        catch (Exception ex)
                        {
                            new TellBox (ex.Message??"", "Error").ShowDialog();
                        }
                    }
                    else if (btn.Type == NoteTypes.File)
                    {
                        try
                        {
                            Process.Start(new ProcessStartInfo(btn.NoteName) { UseShellExecute = true });
                        }
                        catch (Exception ex)
                        {
                            new TellBox (ex.Message??"", "Error").ShowDialog();
                        }
                    }
                }
            }

        }

        private void CB_ChooseLinkedNote_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            // Combo indexes from 2 up map to notes at index minus 2; index 5 loads the pages of
            // listNotes[3]. Lower indexes hide the page picker.
            if (cb.SelectedIndex >= 2)
            {
                CB_ChoosePage.Items.Clear();
                // Pages are loaded from a folder under DataHandler.path named after the note, and
                // their names fill the page picker in the returned order.
                List<PageData> pages = RaltaRo.Controller.PageController.LoadPages(DataHandler.path + "/Notivity/App/Notes/" + Utilities.listNotes[cb.SelectedIndex - 2].Name + "/");
                foreach (var page in pages)
                {
                    CB_ChoosePage.Items.Add(page.Name);
                }
                CB_ChoosePage.Visibility = Visibility.Visible;
            }
            else
            {
                CB_ChoosePage.Visibility = Visibility.Collapsed;
            }
        }

        private void SaveStrength_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Width and height must both parse and lie between 1 and 500 inclusive.
            if (int.TryParse(TB_Width.Text, out int width) && int.TryParse(TB_Height.Text, out int height) && width > 0 && width < 501 && height > 0 && height < 501)
            {
                strengths.Add(new StrokeStrength() { Width = width, Height = height });
                TB_Width.Text = string.Empty;
                TB_Height.Text = string.Empty;
                NewStrength.Visibility = Visibility.Collapsed;
                // ItemsSource is cleared and re-set so the combo box shows the new entry. The list
                // is then saved, and the new entry is selected as the last item.
                CB_StrokeThickness.ItemsSource = null;
                CB_StrokeThickness.ItemsSource = strengths;
                DataHandler.SaveStrengths(strengths);
                CB_StrokeThickness.SelectedIndex = strengths.Count - 1;
            }
            else
            {
                new TellBox("Only numbers between 1 and 500", "Error").ShowDialog();
            }
        }


        private void CloseStrength_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Closing discards the typed values so the panel opens empty next time.
            TB_Width.Text = string.Empty;
            TB_Height.Text = string.Empty;
            NewStrength.Visibility = Visibility.Collapsed;
        }

        private void AddPage_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Adding and editing share one panel; this path only sets the title.
            TBK_PagesTitle.Text = "Add Page";
            EditPage.Visibility = Visibility.Visible;
        }
        private void EditPageData(object sender, RoutedEventArgs e)
        {
            TBK_PagesTitle.Text = "Edit " + Utilities.pages[LB_Pages.SelectedIndex].Name;
            TB_PageName.Text = Utilities.pages[LB_Pages.SelectedIndex].Name;
            // isEdit marks the panel as editing the page selected in LB_Pages, whose name
            // pre-fills the text box.
            isEdit = true;
            EditPage.Visibility = Visibility.Visible;
        }
    }
}
