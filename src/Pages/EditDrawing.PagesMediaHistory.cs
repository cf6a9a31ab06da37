/*
 * Manages the pages of the current note folder. New, renamed and deleted pages are checked against
 * files on disk, then recorded in Utilities.pages and the ListBox, and saved with PageController.
 * Switching pages saves the previous page's InkCanvas and loads the new one, using preIndex to
 * track which page is on screen. The same page also sets properties on a selected RichTextBox,
 * records audio through Recorder and controls a MediaElement held in a selected Grid. Undo and
 * redo are two lists of UndoRedoContext entries that move between each other, and copy/paste works
 * through the copyPasteElem list of cloned elements.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mime;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using RaltaRo.Controller;
using RaltaRo.ListContent;
using RaltaRo.Properties;

namespace RaltaRo
{
    /// <summary>
    /// Interaction logic for EditDrawing.xaml
    /// </summary>
    public partial class EditDrawing : Page
    {
        /// <summary>
        /// Either renames the selected page (when isEdit is set) or creates a new one. Both need a
        /// name that passes the character check and matches no existing .nts or .md file in
        /// noteFolderPath. The page list is saved and the edit panel hidden only on success; any
        /// failure shows a TellBox and leaves the panel open.
        /// </summary>
        private void SavePage_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Rejects any name containing a space or one of the characters listed in the error
            // message below. The check runs on the untrimmed text, while the stored Name is
            // trimmed.
            if (!TB_PageName.Text.Contains("\"") && !TB_PageName.Text.Contains(" ") && !TB_PageName.Text.Contains("/") && !TB_PageName.Text.Contains("\\") && !TB_PageName.Text.Contains(":") && !TB_PageName.Text.Contains("*") && !TB_PageName.Text.Contains("?") && !TB_PageName.Text.Contains("<") && !TB_PageName.Text.Contains(">") && !TB_PageName.Text.Contains("|"))
            {
                // A name is taken if a file of either extension exists, so a page cannot share its
                // base name with a .nts or a .md file.
                if (!File.Exists(Path.Combine(noteFolderPath, TB_PageName.Text + ".nts")) && !File.Exists(Path.Combine(noteFolderPath, TB_PageName.Text + ".md")))
                {
                    if (isEdit)
                    {
                        // The old name is kept so PageController.RenamePage can find the existing
                        // file. Its return value becomes the page's new File path.
                        string oldName = Utilities.pages[LB_Pages.SelectedIndex].Name;
                        Utilities.pages[LB_Pages.SelectedIndex].Name = TB_PageName.Text.Trim();
                        Utilities.pages[LB_Pages.SelectedIndex].File = PageController.RenamePage(oldName, TB_PageName.Text, noteFolderPath);


                        // Setting ItemsSource to null and back makes the ListBox re-read the list,
                        // which drops the selection. Restoring the saved index fires
                        // SelectionChanged, but ChangePage ignores it because preIndex already
                        // equals that index.
                        int sel = LB_Pages.SelectedIndex;
                        LB_Pages.ItemsSource = null;
                        LB_Pages.ItemsSource = Utilities.pages;
                        LB_Pages.SelectedIndex = sel;
                        isEdit = false;
                    }
                    else
                    {
                        // CreatePage returns the path stored in the new PageData's File, the same
                        // path ChangePage later loads and saves the canvas from.
                        string filePath = PageController.CreatePage(TB_PageName.Text, noteFolderPath, true);
                        Utilities.pages.Add(new PageData()
                            {
                                Name = TB_PageName.Text.Trim(),
                                Date = DateTime.Now,
                                File = filePath
                            });

                        // Selecting the last entry, the page just added, runs ChangePage through
                        // SelectionChanged. That saves the page shown so far and loads the new
                        // empty page.
                        LB_Pages.ItemsSource = null;
                        LB_Pages.ItemsSource = Utilities.pages;
                        LB_Pages.SelectedIndex = Utilities.pages.Count - 1;
                    }

                    // Persists the whole page list after either branch, so renames and additions
                    // survive a restart.
                    PageController.SavePages(Utilities.pages, noteFolderPath);

                    EditPage.Visibility = Visibility.Collapsed;
                }
                else
                {
                    TellBox t = new TellBox("This name already exists! ", "Error");
                    t.ShowDialog();
                }
            }
            else
            {
                TellBox t = new TellBox("The following characters are not allowed:\r\nSpace \" / \\ : * ? < > |", "Error");
                t.ShowDialog();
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
        /// Switches the canvas to page index. Negative indexes are ignored, which covers the -1
        /// that appears while ItemsSource is being reset. A repeat of the page already shown is
        /// also ignored, so the canvas is not reloaded over unsaved ink.
        /// </summary>
        void ChangePage(int index)
        {
            if ((index >= 0) && (preIndex != index))
            {

                // preIndex is -1 when no page is shown yet or after a delete. The save is then
                // skipped so no canvas is written into another page's file.
                if (preIndex >= 0)
                {
                    SaveInkCanvas(Utilities.pages[preIndex].File);
                }
                // preIndex must be updated before the ListBox selection is set below. Otherwise
                // the SelectionChanged that follows would re-enter this method with an index that
                // still differs.
                preIndex = index;

                LoadInkCanvas(Utilities.pages[index].File);
                LB_Pages.SelectedIndex = index;
                // Stores the shown page on the current note entry in Utilities.listNotes.
                Utilities.listNotes[Utilities.currentNotesIndex].PageIndex = index;
                ReadConfig();
                // Undo and redo entries refer to strokes and elements of the page just left, so
                // both lists are emptied after each switch.
                redo.Clear();
                undo.Clear();
            }
        }

        /// <summary>
        /// Deletes the selected page after confirmation, but never the last remaining one. The file
        /// is removed through PageController, the entry is removed from Utilities.pages, and the
        /// list is saved before the ListBox is rebound.
        /// </summary>
        private void DeletePage_Btn_Click(object sender, RoutedEventArgs e)
        {
            TellBox t = new TellBox("Are you sure you want to delete \"" + Utilities.pages[LB_Pages.SelectedIndex].Name + "\"?\r\nThis cannot be undone.", "Error");
            if (t.ShowDialog() == true)
            {
                if (Utilities.pages.Count > 1)
                {
                    int pageIndex = LB_Pages.SelectedIndex;
                    // Moving the selection to 0 first runs ChangePage. That saves the page on
                    // screen while its index still matches Utilities.pages, before the list
                    // shifts.
                    LB_Pages.SelectedIndex = 0;
                    EditPage.Visibility = Visibility.Collapsed;
                    isEdit = false;

                    PageController.DeletePage(noteFolderPath, Utilities.pages[pageIndex].Name);
                    Utilities.pages.RemoveAt(pageIndex);

                    PageController.SavePages(Utilities.pages, noteFolderPath);

                    // Resetting preIndex makes the final selection of index 0 reload page 0
                    // without saving the canvas. For example, deleting page 0 of three would
                    // otherwise skip the reload, because preIndex would still be 0.
                    preIndex = -1;
                    LB_Pages.ItemsSource = null;
                    LB_Pages.ItemsSource = Utilities.pages;
                    LB_Pages.SelectedIndex = 0;
                }
                else
                {
                    TellBox t2 = new TellBox("You can't delete all Pages!", "Error");
                    t2.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Opens the properties panel and fills the colour ComboBox from colors.
        /// SaveProps_Btn_Click reads that list by the same index.
        /// </summary>
        private void Property_Btn_Click(object sender, RoutedEventArgs e)
        {
            PropsConfig.Visibility = Visibility.Visible;
            ActionBar_PU.IsOpen = false;
            CB_RTBColor.ItemsSource = colors;
        }

        private void SaveProps_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Applies only when exactly one element is selected and it is a RichTextBox. Any other
            // selection just closes the panel.
            if (ink.GetSelectedElements().Count == 1 && ink.GetSelectedElements()[0] is RichTextBox)
            {
                RichTextBox textbox = ink.GetSelectedElements()[0] as RichTextBox;
                // Transparent takes priority over the chosen colour. With neither set, the
                // background stays as it was.
                if (CHB_RTBTransparent.IsChecked == true)
                {
                    textbox.Background = Brushes.Transparent;
                }
                else
                {
                    if (CB_RTBColor.SelectedIndex >= 0)
                    {
                        textbox.Background = new SolidColorBrush(colors[CB_RTBColor.SelectedIndex].Color);
                    }

                }
            }

            PropsConfig.Visibility = Visibility.Collapsed;
        }

        private void CloseActionbar_Btn_Click(object sender, RoutedEventArgs e)
        {
            ActionBar_PU.IsOpen = false;
        }

        private void PropsConfigClose_Btn_Click(object sender, RoutedEventArgs e)
        {
            PropsConfig.Visibility = Visibility.Collapsed;
        }

        private void Recorder_Btn_Click(object sender, RoutedEventArgs e)
        {
            Recording();
        }

        /// <summary>
        /// Starts or stops recording from the toggle's new checked state. Without any audio device
        /// it does nothing, and the toggle keeps its state.
        /// </summary>
        void Recording()
        {
            if (Utilities.audioDevices.Count > 0) //überprüft zunächst ob Mikrofon angeschlossen ist
            {
                if (Recorder_Btn.IsChecked == true)
                {
                    StartRecording();
                }
                else
                {
                    StopRecording();
                }
            }
        }

        /// <summary>
        /// Builds the output path, then starts a Recorder on the device ID stored in the settings.
        /// The path is kept in the filePath field because StopRecording needs it to place the
        /// result on the canvas.
        /// </summary>
        void StartRecording()
        {
            if (Utilities.audioDevices.Count > 0)
            {
                // This is plain concatenation, so noteFolderPath must already end in a separator
                // for the recording to land inside its Files folder.
                string folderPath = noteFolderPath + @"Files/";
                // The name carries the day and the time to the second, so recordings started in
                // different seconds get different files.
                string fileName = $"voice_{DateTime.Now.ToString("ddMMyyyy")}_{DateTime.Now.ToString("HHmmss")}.wav";
                filePath = Path.Combine(folderPath, fileName);
                recorder = new Recorder(RaltaRo.Properties.Settings.Default.SoundInputDeviceID, folderPath, fileName);
                try
                {
                    recorder.StartRecording();
                }
                catch (Exception ex)
                {
                    // If starting fails, the error is shown and the toggle is unchecked, so the
                    // next click starts a new attempt rather than a stop.
                    new TellBox(ex.Message, "Error").ShowDialog();
                    Recorder_Btn.IsChecked = false;
                }
            }
            else
            {
                TellBox t = new TellBox("Please plug in a microphone!", "Error");
                t.ShowDialog();
                Recorder_Btn.IsChecked = false;
            }
        }

        /// <summary>
        /// Stops an active recording and adds the element built from the recorded file at filePath
        /// to the canvas. If nothing is recording, it shows the microphone message and unchecks the
        /// toggle.
        /// </summary>
        void StopRecording()
        {
            if (Utilities.audioDevices.Count > 0 && recorder.isRecording == true)
            {
                recorder.StopRecording();
                
                ink.Children.Add(CreateElementFromFile(filePath));
            }
            else
            {
                TellBox t = new TellBox("Please plug in a microphone!", "Error");
                t.ShowDialog();
                Recorder_Btn.IsChecked = false;
            }

        }

        /// <summary>
        /// Sets the playback speed of the media inside the single selected Grid.
        /// </summary>
        private void MediaSpeed_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (MediaSpeed.SelectedIndex >= 0 && ink.GetSelectedElements().Count == 1 && ink.GetSelectedElements()[0] is Grid)
            {
                // This new MediaElement is a fallback. If the Grid holds no MediaElement, the
                // speed lands on this unattached instance and nothing on the canvas changes. If
                // there are several, the last one found is used. The volume, mute and progress
                // handlers below search the same way.
                MediaElement media = new MediaElement();
                foreach (UIElement e2 in ink.GetSelectedElements())
                {
                    if (e2 is Grid)
                    {
                        foreach (object o in (e2 as Grid).Children)
                        {
                            if (o is MediaElement)
                            {
                                Console.WriteLine("Media");
                                media = o as MediaElement;
                            }


                        }
                    }
                }
                double speed = 1;
                
                // The index maps to (index + 1) × 0.25. For example, index 5 gives 1.5 and index 3
                // gives normal speed. Any other index keeps the default of 1.
                switch (MediaSpeed.SelectedIndex)
                {
                    case 0:
                        speed = 0.25;
                        break;
                    case 1:
                        speed = 0.5;
                        break;
                    case 2:
                        speed = 0.75;
                        break;
                    case 3:
                        speed = 1;
                        break;
                    case 4:
                        speed = 1.25;
                        break;
                    case 5:
                        speed = 1.5;
                        break;
                    case 6:
                        speed = 1.75;
                        break;
                    case 7:
                        speed = 2;
                        break;
                }
                media.SpeedRatio = speed;
            }
        }

        /// <summary>
        /// Changes the volume of the media in the single selected Grid.
        /// </summary>
        private void MediaVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ink.GetSelectedElements().Count == 1 && ink.GetSelectedElements()[0] is Grid)
            {
                MediaElement media = new MediaElement();
                foreach (UIElement e2 in ink.GetSelectedElements())
                {
                    if (e2 is Grid)
                    {
                        foreach (object o in (e2 as Grid).Children)
                        {
                            if (o is MediaElement)
                            {
                                Console.WriteLine("Media");
                                media = o as MediaElement;
                            }


                        }
                    }
                }
                // The slider value is divided by 100 to fit MediaElement.Volume, so a value of 50
                // gives 0.5.
                media.Volume = e.NewValue / 100.0;
            }
        }

        /// <summary>
        /// Toggles mute on the media in the selected Grid and swaps the clicked button's content
        /// between two glyphs that match the new state.
        /// </summary>
        private void MediaMute_Click(object sender, RoutedEventArgs e)
        {
            if (ink.GetSelectedElements().Count == 1 && ink.GetSelectedElements()[0] is Grid)
            {
                Button button = sender as Button;

                MediaElement media = new MediaElement();
                foreach (UIElement e2 in ink.GetSelectedElements())
                {
                    if (e2 is Grid)
                    {
                        foreach (object o in (e2 as Grid).Children)
                        {
                            if (o is MediaElement)
                            {
                                Console.WriteLine("Media");
                                media = o as MediaElement;
                            }


                        }
                    }
                }

                if (media.IsMuted == true)
                {
                    media.IsMuted = false;
                    button.Content = "\uF028";
                }
                else
                {
                    media.IsMuted = true;
                    button.Content = "\uF6A9";
                }
            }

        }

        /// <summary>
        /// Seeks the media in the selected Grid to the slider value, read as seconds.
        /// </summary>
        private void MediaProgress_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Reacts only while the pointer is over the slider. Value changes made while the
            // pointer is elsewhere, such as ones set from code, do not move the position.
            if (ink.GetSelectedElements().Count == 1 && ink.GetSelectedElements()[0] is Grid && MediaProgress.IsMouseOver == true)
            {
                MediaElement media = new MediaElement();
                foreach (UIElement e2 in ink.GetSelectedElements())
                {
                    if (e2 is Grid)
                    {
                        foreach (object o in (e2 as Grid).Children)
                        {
                            if (o is MediaElement)
                            {
                                Console.WriteLine("Media");
                                media = o as MediaElement;
                            }


                        }
                    }
                }

                // The value is split into hours, minutes and seconds with rounding, and negative
                // parts are absorbed by TimeSpan. For example, 90 gives hours 0 and minutes
                // Math.Round(1.5) = 2, which leaves seconds at -30. TimeSpan(0, 2, -30) is then
                // 1:30.
                double progress = e.NewValue;
                int hours = (int)Math.Round(progress / 60 / 60);
                int minutes = (int)Math.Round((progress / 60 / 60 - hours) * 60);
                int seconds = (int)Math.Round(((progress / 60 / 60 - hours) * 60 - minutes) * 60);
                TimeSpan ts = new TimeSpan(hours, minutes, seconds);

                media.Position = ts;
            }
        }

        private void ink_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ink.Width = ink.ActualWidth;
            ink.Height = ink.ActualHeight;
        }

        /// <summary>
        /// Reverses the newest undo entry and pushes its opposite onto redo. IsRemove = true means
        /// the item was added and undo removes it; false means it was removed and undo puts it
        /// back.
        /// </summary>
        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            // Clears any selection before an element or stroke is removed or re-added.
            if (ink.EditingMode == InkCanvasEditingMode.Select)
            {
                ClearInkCanvasSelection();
            }


            if (undo.Count > 0)
            {
                // Entries here were recorded by AddRedoUndo when an item was added. Undoing
                // removes the item, and redo gets an entry that adds it again.
                if (undo[undo.Count - 1].IsRemove == true)
                {
                    if (undo[undo.Count - 1].Type == UndoRedoType.Element)
                    {
                        ink.Children.Remove(undo[undo.Count - 1].UIElement);
                        redo.Add(new UndoRedoContext()
                        {
                            IsRemove = false,
                            Type = UndoRedoType.Element,
                            UIElement = undo[undo.Count - 1].UIElement,
                        });
                        undo.RemoveAt(undo.Count - 1);
                    }
                    else if (undo[undo.Count - 1].Type == UndoRedoType.Stroke)
                    {
                        ink.Strokes.Remove(undo[undo.Count - 1].Stroke);
                        redo.Add(new UndoRedoContext()
                        {
                            IsRemove = false,
                            Type = UndoRedoType.Stroke,
                            Stroke = undo[undo.Count - 1].Stroke
                        });
                        undo.RemoveAt(undo.Count - 1);
                    }
                }
                else
                {
                    if (undo[undo.Count - 1].Type == UndoRedoType.Element)
                    {
                        UIElement element = undo[undo.Count - 1].UIElement;
                        // An element can have only one parent, so it is added only when it is not
                        // already on the canvas.
                        if (!ink.Children.Contains(element))
                        {
                            ink.Children.Add(element);
                        }
                        redo.Add(new UndoRedoContext()
                        {
                            IsRemove = true,
                            Type = UndoRedoType.Element,
                            UIElement = element,
                            Index = ink.Children.Count - 1
                        });
                        undo.RemoveAt(undo.Count - 1);
                    }
                    else if (undo[undo.Count - 1].Type == UndoRedoType.Stroke)
                    {
                        ink.Strokes.Add(undo[undo.Count - 1].Stroke);
                        redo.Add(new UndoRedoContext()
                        {
                            IsRemove = true,
                            Type = UndoRedoType.Stroke,
                            Stroke = undo[undo.Count - 1].Stroke
                        });
                        undo.RemoveAt(undo.Count - 1);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors btnUndo_Click with the lists swapped. The newest redo entry is applied, and an
        /// opposite entry goes back onto undo so the step can be undone again.
        /// </summary>
        private void btnRedo_Click(object sender, RoutedEventArgs e)
        {
            if (redo.Count > 0)
            {
                if (redo[redo.Count - 1].IsRemove == true)
                {
                    if (redo[redo.Count - 1].Type == UndoRedoType.Element)
                    {
                        ink.Children.Remove(redo[redo.Count - 1].UIElement);
                        undo.Add(new UndoRedoContext()
                        {
                            IsRemove = false,
                            Type = UndoRedoType.Element,
                            UIElement = redo[redo.Count - 1].UIElement,
                        });
                        redo.RemoveAt(redo.Count - 1);
                    }
                    else if (redo[redo.Count - 1].Type == UndoRedoType.Stroke)
                    {
                        ink.Strokes.Remove(redo[redo.Count - 1].Stroke);
                        undo.Add(new UndoRedoContext()
                        {
                            IsRemove = false,
                            Type = UndoRedoType.Stroke,
                            Stroke = redo[redo.Count - 1].Stroke
                        });
                        redo.RemoveAt(redo.Count - 1);
                    }
                }
                else
                {
                    if (redo[redo.Count - 1].Type == UndoRedoType.Element)
                    {
                        UIElement element = redo[redo.Count - 1].UIElement;
                        if (!ink.Children.Contains(element))
                        {
                            ink.Children.Add(element);
                        }
                        undo.Add(new UndoRedoContext()
                        {
                            IsRemove = true,
                            Type = UndoRedoType.Element,
                            UIElement = element,
                            Index = ink.Children.Count - 1
                        });
                        redo.RemoveAt(redo.Count - 1);
                    }
                    else if (redo[redo.Count - 1].Type == UndoRedoType.Stroke)
                    {
                        ink.Strokes.Add(redo[redo.Count - 1].Stroke);
                        undo.Add(new UndoRedoContext()
                        {
                            IsRemove = true,
                            Type = UndoRedoType.Stroke,
                            Stroke = redo[redo.Count - 1].Stroke
                        });
                        redo.RemoveAt(redo.Count - 1);
                    }
                }
            }

        }

        /// <summary>
        /// The eraser is about to remove e.Stroke, so it is recorded as removed and undo can add
        /// the same stroke back.
        /// </summary>
        private void ink_StrokeErasing(object sender, InkCanvasStrokeErasingEventArgs e)
        {
            undo.Add(new UndoRedoContext()
            {
                IsRemove = false,
                Stroke = e.Stroke,
                Type = UndoRedoType.Stroke,
            });
        }

        /// <summary>
        /// Records every selected element and stroke as removed, so undo can restore them once the
        /// selection is deleted. Strokes are cloned, so undo re-adds a copy rather than the
        /// original instance.
        /// </summary>
        void DeleteRedoUndo()
        {
            foreach (UIElement e in ink.GetSelectedElements())
            {
                undo.Add(new UndoRedoContext()
                {
                    IsRemove = false,
                    UIElement = e,
                    Type = UndoRedoType.Element
                });

            }
            foreach (Stroke stroke in ink.GetSelectedStrokes())
            {
                undo.Add(new UndoRedoContext()
                {
                    IsRemove = false,
                    Stroke = stroke.Clone(),
                    Type = UndoRedoType.Stroke
                });
            }
        }
        private void DeleteElemBtn_Click(object sender, RoutedEventArgs e)
        {
            DeleteRedoUndo();
        }

        /// <summary>
        /// Records an element as added. Index is the position of the last child, which is correct
        /// only when the element was just appended.
        /// </summary>
        void AddRedoUndo(UIElement element)
        {
            undo.Add(new UndoRedoContext()
            {
                IsRemove = true,
                UIElement = element,
                Type = UndoRedoType.Element,
                Index = ink.Children.Count - 1
            });
        }

        /// <summary>
        /// Records a stroke as added; undo removes this same Stroke instance from ink.Strokes.
        /// </summary>
        void AddRedoUndo(Stroke stroke)
        {
            undo.Add(new UndoRedoContext()
            {
                IsRemove = true,
                Stroke = stroke,
                Type = UndoRedoType.Stroke
            });
        }

        private void ink_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            AddRedoUndo(e.Stroke);
            
        }

        /// <summary>
        /// Delete and Ctrl+X record the selection for undo, Ctrl+X and Ctrl+C copy the selected
        /// elements, and Ctrl+V pastes. Both Ctrl keys are accepted.
        /// </summary>
        private void ink_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Delete)
            {
                DeleteRedoUndo();
            }

            if(Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                if(e.Key == Key.X)
                {
                    CopyUIElement();
                    DeleteRedoUndo();
                }
            }
            if(Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                if(e.Key == Key.C)
                {
                    CopyUIElement();
                }
            }
            if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                if (e.Key == Key.V)
                {
                    PasteUIElement();
                }
            }
        }

        private void btnCut1_Click(object sender, RoutedEventArgs e)
        {
            CopyUIElement();
            DeleteRedoUndo();
        }

        private void btnCopy1_Click(object sender, RoutedEventArgs e)
        {
            CopyUIElement();
        }

        /// <summary>
        /// After pasting elements, also records every currently selected stroke as added, so undo
        /// can remove them.
        /// </summary>
        private void btnPaste1_Click(object sender, RoutedEventArgs e)
        {
            PasteUIElement();
            if (ink.GetSelectedStrokes().Count > 0)
            {
                foreach (Stroke stroke in ink.GetSelectedStrokes())
                {
                    AddRedoUndo(stroke);
                }
            }
        }

        /// <summary>
        /// Pastes by cloning each stored element again, so the same copy can be pasted many times
        /// without one instance going to two parents. Each clone is moved 10 units right and down
        /// from the position it carries and then recorded for undo.
        /// </summary>
        void PasteUIElement()
        {

            if (copyPasteElem.Count > 0)
            {
                foreach (UIElement e2 in copyPasteElem)
                {
                    UIElement element = CloneElement(e2);
                    // Every paste of the same copy lands at the same offset, because the stored
                    // elements are never moved.
                    InkCanvas.SetLeft(element, InkCanvas.GetLeft(element) + 10);
                    InkCanvas.SetTop(element, InkCanvas.GetTop(element) + 10);
                    ink.Children.Add(element);
                    AddRedoUndo(element);
                }

            }
        }

        /// <summary>
        /// Replaces the stored copies with clones of the selected elements. Later edits to the
        /// originals therefore do not change what gets pasted. Strokes are not stored here.
        /// </summary>
        void CopyUIElement()
        {
            copyPasteElem.Clear();
            // The system clipboard is emptied as well, so content copied from other programs is
            // gone after copying here.
            Clipboard.Clear();
            foreach (UIElement elem in ink.GetSelectedElements())
            {
                copyPasteElem.Add(CloneElement(elem));
            }
        }
    }
}
