using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Windows.Shapes;
using Ookii.Dialogs.Wpf;
using System.IO.Compression;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Ink;
using RaltaRo.Controller;

namespace RaltaRo
{
    /// <summary>
    /// Interaction logic for EditDrawing.xaml
    /// </summary>
    public partial class EditDrawing : Page
    {
        //Other
        private void DeleteMI_Click(object sender, RoutedEventArgs e)
        {
            if(colors.Count > 1 && LB_Colors.SelectedIndex >= 0)
            {
                colors.RemoveAt(LB_Colors.SelectedIndex);
                LB_Colors.ItemsSource = null;
                LB_Colors.ItemsSource = colors;
                CB_ShapeBorder.ItemsSource = null;
                CB_ShapeBorder.ItemsSource = colors;
                CB_ShapeFill.ItemsSource = null;
                CB_ShapeFill.ItemsSource = colors;
                LB_Colors.SelectedIndex = colors.Count - 1;
            }
        }

        private void TB_Hex_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                Color c = (Color)ColorConverter.ConvertFromString(TB_Hex.Text);
                slider_A.Value = c.A; slider_B.Value = c.B; slider_G.Value = c.G; slider_R.Value = c.R;
            }
            catch(Exception exc) { Console.WriteLine(exc.Message); }
        }

        private void SZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double Display = S_Zoom.Value * 100;
            TB_zoom.Text = ((int)Display).ToString() +"%";
        }

        #region Shapes
        private void Shapes_Btn_Click(object sender, RoutedEventArgs e)
        {
            shapes_popup.IsOpen = true;
        }

        private void Rectangle_Btn_Click(object sender, RoutedEventArgs e)
        {
            shapes_popup.IsOpen = false;
            shapeType = "Rectangle";
            icem = ink.EditingMode;
            ink.EditingMode = InkCanvasEditingMode.None;
            allowShapes = true;
        }

        private void Ellipse_Btn_Click(object sender, RoutedEventArgs e)
        {
            shapes_popup.IsOpen = false;
            shapeType = "Ellipse";
            icem = ink.EditingMode;
            ink.EditingMode = InkCanvasEditingMode.None;
            allowShapes = true;
        }

        private void Line_Btn_Click(object sender, RoutedEventArgs e)
        {
            shapes_popup.IsOpen = false;
            shapeType = "Line";
            icem = ink.EditingMode;
            ink.EditingMode = InkCanvasEditingMode.None;
            allowShapes = true;
        }

        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && ink.EditingMode == InkCanvasEditingMode.None && shapeType != "" && allowShapes) 
                {
                    isDragging = true;
                startPoint = e.GetPosition(ink);

                Point current = e.GetPosition(ink);
                Console.WriteLine($"X: {current.X}, Y: {current.Y}");

                Color border, fill;
                try { border = colors[CB_ShapeBorder.SelectedIndex].Color;
                     fill = colors[CB_ShapeFill.SelectedIndex].Color;
                    }
                catch(Exception exc) { Console.WriteLine(exc.Message);
                                       border = Colors.Black;
                                       fill = Colors.Transparent;
                                     }

                if (shapeType == "Rectangle")
                    {
                        shape = new Rectangle
                        {
                            Stroke = new SolidColorBrush(border),
                            StrokeThickness = Math.Min(da.Height, da.Width),
                            Fill = new SolidColorBrush(fill)
                        };
                    }
                    else if (shapeType == "Ellipse")
                    {
                        shape = new Ellipse
                        {
                            Stroke = new SolidColorBrush(border),
                            StrokeThickness = Math.Min(da.Height, da.Width),
                            Fill = new SolidColorBrush(fill)
                        };
                    }
                    else if (shapeType == "Line")
                    {
                        shape = new System.Windows.Shapes.Line
                        {
                            Stroke = new SolidColorBrush(border),
                            StrokeThickness = Math.Min(da.Height, da.Width),
                        X1 = 0,
                        Y1 = 0,
                        X2 = 0,
                        Y2 = 0
                        };
                    }

                if (shapeType == "Line")
                {
                    ink.Children.Add(shape);
                    InkCanvas.SetLeft(shape, current.X);
                    InkCanvas.SetTop(shape, current.Y);
                }
                else
                {
                    ink.Children.Add(shape);
                    InkCanvas.SetLeft(shape, current.X);
                    InkCanvas.SetTop(shape, current.Y);
                    Console.WriteLine($"X: {current.X}, Y: {current.Y}");
                }
            }
        }

        private void Canvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (isDragging && ink.EditingMode == InkCanvasEditingMode.None)
            {
                Point current = e.GetPosition(ink);
                double newX = Math.Abs(current.X - startPoint.X);
                double newY = Math.Abs(current.Y - startPoint.Y);
                double x = Math.Min(startPoint.X, current.X);
                double y = Math.Min(startPoint.Y, current.Y);

                if (shapeType == "Line")
                {
                    double lastPointX = current.X - startPoint.X;
                    double lastPointY = current.Y - startPoint.Y;

                    ((Line)shape).X2 = lastPointX;
                    ((Line)shape).Y2 = lastPointY;
                    return;
                }
                else
                {
                    shape.Width = newX;
                    shape.Height = newY;
                    InkCanvas.SetLeft(shape, x);
                    InkCanvas.SetTop(shape, y);
                }
            }
        }

        private void Canvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released && ink.EditingMode == InkCanvasEditingMode.None && allowShapes)
            {
                isDragging = false;
                allowShapes = false;
                ink.EditingMode = icem;
            }
        }
        #endregion Shapes

        #region Canvas Controls
        private void Clear_Btn_Click(object sender, RoutedEventArgs e)
        {
            Clear();
        }

        private void Clear()
        {
            if (new TellBox("Do you want to clear the canvas?", "Clear Canvas", Visibility.Visible, 0).ShowDialog() == true)
            {
                ink.Children.Clear();
                ink.Strokes.Clear();
            }
        }

        private void Clear_Btn_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ink.Children.Clear();
            ink.Strokes.Clear();
        }

        #endregion Canvas Controls

        #region RichTextBox Functionality
        private void RTB_ct_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (sender is RichTextBox richTextBox)
            {
                StackPanel? stackPanelStyle = ((richTextBox.ContextMenu.Items[0] as StackPanel).Children[0] as StackPanel);
                StackPanel? stackPanelContstyle = (richTextBox.ContextMenu.Items[1] as StackPanel);

                ComboBox? comboBoxFonts = stackPanelStyle.Children[0] as ComboBox,
                            comboBoxSize = stackPanelStyle.Children[1] as ComboBox;

                ToggleButton? toggleButtonBold = stackPanelContstyle.Children[0] as ToggleButton,
                                toggleButtonItalic = stackPanelContstyle.Children[1] as ToggleButton,
                                toggleButtonUnderline = stackPanelContstyle.Children[2] as ToggleButton;

                object temp = richTextBox.Selection.GetPropertyValue(TextElement.FontWeightProperty);
                toggleButtonBold.IsChecked = (temp != DependencyProperty.UnsetValue) && (temp.Equals(FontWeights.Bold));
                Bold_Btn.IsChecked = (temp != DependencyProperty.UnsetValue) && (temp.Equals(FontWeights.Bold));

                temp = richTextBox.Selection.GetPropertyValue(TextElement.FontStyleProperty);
                toggleButtonItalic.IsChecked = (temp != DependencyProperty.UnsetValue) && (temp.Equals(FontStyles.Italic));
                Italic_Btn.IsChecked = (temp != DependencyProperty.UnsetValue) && (temp.Equals(FontStyles.Italic));

                temp = richTextBox.Selection.GetPropertyValue(Inline.TextDecorationsProperty);
                toggleButtonUnderline.IsChecked = (temp != DependencyProperty.UnsetValue) && (temp.Equals(TextDecorations.Underline));
                Underline_Btn.IsChecked = (temp != DependencyProperty.UnsetValue) && (temp.Equals(TextDecorations.Underline));

                temp = richTextBox.Selection.GetPropertyValue(TextElement.FontFamilyProperty);
                comboBoxFonts.SelectedItem = temp;
                cmbFontFamilyIg.SelectedItem = temp;

                temp = richTextBox.Selection.GetPropertyValue(TextElement.FontSizeProperty);
                comboBoxSize.Text = temp.ToString();
                cmbFontSizeIg.Text = temp.ToString();
            }
        }

        private void cmbFontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBoxFonts = (sender as ComboBox);
            if (comboBoxFonts.SelectedItem != null)
            {
                RichTextBox rtbSelectedElement = new RichTextBox();
                foreach (UIElement control in ink.GetSelectedElements())
                {
                    if (control is RichTextBox)
                    {
                        rtbSelectedElement = (control as RichTextBox);
                        break;
                    }
                }

                rtbSelectedElement.Selection.ApplyPropertyValue(TextElement.FontFamilyProperty, comboBoxFonts.SelectedItem);
                Console.WriteLine("Output1");
            }
        }

        private void cmbFontSize_TextChanged(object sender, TextChangedEventArgs e)
        {
            ComboBox comboBoxSize = (sender as ComboBox);
            try
            {
                RichTextBox rtbSelectedElement = new RichTextBox();
                foreach (UIElement control in ink.GetSelectedElements())
                {
                    if (control is RichTextBox)
                    {
                        rtbSelectedElement = (control as RichTextBox);
                    }
                }

                rtbSelectedElement.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, comboBoxSize.Text);
                Console.WriteLine("Output2");
            }catch(Exception exc) { Console.WriteLine(exc.Message); }
        }

        private void cmbFontFamilyMI_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as ComboBox).ItemsSource = Fonts.SystemFontFamilies.OrderBy(f => f.Source);
        }

        private void cmbFontSizeMI_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as ComboBox).ItemsSource = Size;
        }
        #endregion

        #region Background

        private void cBackground_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetBackground();
            Console.WriteLine("Test SizeChanged");
        }

        private void SetBackground()
        {
            if(cBackground != null)
            {
                cBackground.Children.Clear();
                cBackground.Background = Brushes.White;
                TB_ImagePath.Text = "";
                Brush color = Brushes.DarkGray;
                if (!string.IsNullOrEmpty(bgColor))
                {
                    Color cw = (Color)ColorConverter.ConvertFromString(bgColor);
                    cBackground.Background = new SolidColorBrush(cw);
                    if ((cw.R + cw.G + cw.B) < 383)
                        color = new SolidColorBrush(Color.FromRgb(185, 185, 185));

                    for (int i = 0; i < colors.Count; i++)
                    { if (colors[i].Color == cw) { CB_BGColor.SelectedIndex = i; break; }}
                }

                if (backgroundMode == "0")
                { CB_Background.SelectedIndex = 0; return; }
                
                else if (backgroundMode == "1")
                {
                    for (int i = 20; i < cBackground.ActualHeight; i += 20)
                    {
                        Line l = new Line();
                        l.X1 = 0;
                        l.X2 = cBackground.ActualWidth;
                        l.Stroke = color;
                        l.StrokeThickness = 2;
                        cBackground.Children.Add(l);
                        Canvas.SetTop(l, i);
                        Console.WriteLine($"vertical {i}");
                    }

                    for (int i = 20; i < cBackground.ActualWidth; i += 20)
                    {
                        Line l = new Line();
                        l.Y1 = 0;
                        l.Y2 = cBackground.ActualHeight;
                        l.Stroke = color;
                        l.StrokeThickness = 2;
                        cBackground.Children.Add(l);
                        Canvas.SetLeft(l, i);
                        Console.WriteLine($"horizontal {i}");
                    }
                    CB_Background.SelectedIndex = 1;
                    return;

                }else if (backgroundMode == "2")
                {
                    for (int i = 50; i < cBackground.ActualHeight; i += 50)
                    {
                        Line l = new Line();
                        l.X1 = 20;
                        l.X2 = cBackground.ActualWidth - 20;
                        l.Stroke = color;
                        l.StrokeThickness = 2;
                        cBackground.Children.Add(l);
                        Canvas.SetTop(l, i);
                        Console.WriteLine($"vertical {i}");
                    }
                    CB_Background.SelectedIndex = 2;
                    return;

                }else if (backgroundMode.Length >= 2)
                {
                    try
                    {
                        ImageBrush wallpaper = new ImageBrush(new BitmapImage(new Uri(backgroundMode, UriKind.RelativeOrAbsolute)));
                        wallpaper.Stretch = Stretch.UniformToFill;
                        wallpaper.AlignmentX = AlignmentX.Center;
                        wallpaper.AlignmentY = AlignmentY.Center;
                        cBackground.Background = wallpaper;
                        CB_Background.SelectedIndex = 3;
                        TB_ImagePath.Text = backgroundMode;
                    }catch(Exception exc) { Console.WriteLine(exc.Message); }
                }
            }
        }

        private void WriteConfig()
        {
            try
            {
                Utilities.pages[LB_Pages.SelectedIndex].Config.BackgroundMode = backgroundMode;
                Utilities.pages[LB_Pages.SelectedIndex].Config.BgColor = bgColor;
                PageController.SavePages(Utilities.pages, noteFolderPath);
            }
            catch(Exception e) { Console.WriteLine(e.Message); }
        }

        private void ReadConfig()
        {
            try
            {
                backgroundMode = Utilities.pages[LB_Pages.SelectedIndex].Config.BackgroundMode;
                bgColor = Utilities.pages[LB_Pages.SelectedIndex].Config.BgColor;
                SetBackground();
            }
            catch (Exception e) { Console.WriteLine(e.Message); }
        }

        #endregion Background

        #region Config

        private void Config_Btn_Click(object sender, RoutedEventArgs e)
        {
            OpenConfig();
        }

        private void OpenConfig()
        {
            if (ConfigPopUp.ActualWidth <= 0)
            {
                CB_BGColor.ItemsSource = null;
                CB_BGColor.ItemsSource = colors;
                (FindResource("MenuT300") as BeginStoryboard).Storyboard.Begin();
            }
        }

        private void CB_Background_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CB_Background.SelectedIndex == 0)
            {
                backgroundMode = "0"; WriteConfig(); SetBackground();
                SP_Image.Visibility = Visibility.Collapsed;
            }
            else if (CB_Background.SelectedIndex == 1)
            {
                backgroundMode = "1"; WriteConfig(); SetBackground();
                SP_Image.Visibility = Visibility.Collapsed;
            }
            else if (CB_Background.SelectedIndex == 2)
            {
                backgroundMode = "2"; WriteConfig(); SetBackground();
                SP_Image.Visibility = Visibility.Collapsed;
            }
            else if (CB_Background.SelectedIndex == 3)
            {
                SP_Image.Visibility = Visibility.Visible;
            }
        }

        private void BrowseImage_Btn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "PNG|*.png|JPG|*.jpg;*.jpeg|GIF|*.gif|Bitmap|*.bmp|WEBP|*.webp|ICO|*.ico|All files|*.*";
            if (fileDialog.ShowDialog() == true)
            {
                TB_ImagePath.Text = fileDialog.FileName;
                backgroundMode = TB_ImagePath.Text;
                WriteConfig();
                SetBackground();
            }
        }

        private void CB_BGColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CB_BGColor.SelectedIndex >= 0)
            {
                bgColor = Themes.ToHex(colors[CB_BGColor.SelectedIndex].Color);
                WriteConfig();
                SetBackground();
            }
        }

        private void ink_GotFocus(object sender, RoutedEventArgs e)
        {
            if (ConfigPopUp.ActualWidth > 0)
            {
                (FindResource("MenuT0") as BeginStoryboard).Storyboard.Begin();
            }
        }
        #endregion Config

        //Misc
        private void SendLinks()
        {
            Utilities.linksInThisNote.Clear();
            try
            {
                foreach (var obj in ink.Children)
                {
                    if (obj is Button)
                    {
                        Button btn = obj as Button;
                        if (btn != null && btn.Content is StackPanel)
                        {
                            StackPanel stackPanel = btn.Content as StackPanel;
                            TextBlock textBlockTitle = stackPanel.Children[0] as TextBlock;
                            TextBlock textBlockIcon = stackPanel.Children[1] as TextBlock;

                            Utilities.linksInThisNote.Add(new ListContent.LinkSidebarContext()
                            {
                                IconUC = textBlockIcon.Text,
                                Name = textBlockTitle.Text,
                                Type = (btn as Linking.LinkingButton).Type,
                                Path = textBlockTitle.Text
                            });
                        }
                    }
                }
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
        }

        private void Timer() {
            int count = 501;
            System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(10);
            timer.Tick += (s, a) => {
                count--;

                #region Check if goToPageIndex can be applied
                if (Utilities.currentPage == this && Utilities.goToPageIndex >= 0)
                {
                    if (Utilities.goToPageIndex < Utilities.pages.Count)
                    {
                        ChangePage(Utilities.goToPageIndex);
                    }
                    Utilities.goToPageIndex = -1;
                }
                #endregion

                #region If there was a new strength
                if (Utilities.newStrength)
                { NewStrength.Visibility = Visibility.Visible; Utilities.newStrength = false; }
                #endregion

                if (Utilities.ApplicationIsActivated())
                {
                    #region Keys
                    Keys();
                    #endregion

                    #region Send Links
                    if (count % 100 == 0)
                    {
                        SendLinks();
                        SetPad_btn.Content = NoteManagement.GetWorkspaceOfNote(Utilities.currentNotesIndex);
                    }
                    #endregion
                }

                #region Autosave
                Autosave();
                #endregion

                #region If User goes in another page
                if (Utilities.currentPage != this)
                {
                    if(count <= 0)
                    {
                        timer.Stop();
                    }
                }
                #endregion

                #region Rotation availability
                if (ink.GetSelectedElements().Count == 1 && !ink.GetSelectedElements()[0].IsFocused )
                {
                    if (ink.GetSelectedElements()[0] is RichTextBox || ink.GetSelectedElements()[0] is Image ||
                        ink.GetSelectedElements()[0] is System.Windows.Shapes.Rectangle || ink.GetSelectedElements()[0] is System.Windows.Shapes.Ellipse)
                    {
                        RotateLeft_Btn.IsEnabled = true;
                        RotateRight_Btn.IsEnabled = true;
                        RotateLeft2_Btn.IsEnabled = true;
                        RotateRight2_Btn.IsEnabled = true;
                    }
                    else
                    {
                        RotateLeft_Btn.IsEnabled = false;
                        RotateRight_Btn.IsEnabled = false;
                        RotateLeft2_Btn.IsEnabled = false;
                        RotateRight2_Btn.IsEnabled = false;
                    }
                }
                else
                {
                    RotateLeft_Btn.IsEnabled = false;
                    RotateRight_Btn.IsEnabled = false;
                    RotateLeft2_Btn.IsEnabled = false;
                    RotateRight2_Btn.IsEnabled = false;
                }
                #endregion

                #region Button availability
                if (ink.GetSelectedElements().Count >= 1 || ink.GetSelectedStrokes().Count >= 1)
                {
                    ClearSelection_Btn.IsEnabled = true;
                    ClearSelection2_Btn.IsEnabled = true;
                }
                else
                {
                    ClearSelection_Btn.IsEnabled = false;
                    ClearSelection2_Btn.IsEnabled = false;
                }

                if (ink.GetSelectedElements().Count == 1 && ink.GetSelectedElements()[0] is RichTextBox)
                {
                    Property_Btn.IsEnabled = true;
                }else { Property_Btn.IsEnabled = false; }
                #endregion
                
                #region Media Progress Availability
                if (ink.GetSelectedElements().Count == 1 && ink.GetSelectedElements()[0] is Grid && !MediaProgress.IsMouseOver)
                {
                    MediaElement temp = new MediaElement();
                    foreach (var obj in ink.GetSelectedElements())
                    {
                        if (obj is Grid)
                        {
                            foreach (var obj2 in (obj as Grid).Children)
                            {
                                if (obj2 is MediaElement)
                                {
                                    Console.WriteLine("Media");
                                    temp = obj2 as MediaElement;
                                }
                            }
                        }
                    }
                    MediaProgress.Value = temp.Position.TotalSeconds;
                }
                #endregion

                #region Volume Availability
                if (MediaMute.IsMouseOver || VolumePopUp.IsMouseOver) { VolumePopUp.Visibility = Visibility.Visible; }
                else { VolumePopUp.Visibility = Visibility.Collapsed; }
                #endregion

                #region Undo/Redo Availability
                if (undo.Count <= 0)
                {
                    btnUndo.IsEnabled = false;
                }
                else
                {
                    btnUndo.IsEnabled = true;
                }
                if (redo.Count <= 0)
                {
                    btnRedo.IsEnabled = false;
                }
                else
                {
                    btnRedo.IsEnabled = true;
                }
                #endregion
            };
            timer.Start();
        }

        private void Autosave()
        {
            asCount--;
            if (asCount == 0)
            {
                asCount = 30000;
                SaveInkCanvas(Utilities.pages[LB_Pages.SelectedIndex].File);
                DataHandler.Save();
                DataHandler.SaveColors(colors);
                Console.WriteLine("Autosave Draw");
            }
        }
    }
}
