/*
 * Inserts pictures, video, audio and text boxes into the ink canvas, and copies dropped or picked
 * media files into the note folder before wrapping them in elements. CreateElementFromFile is the
 * shared factory for the add buttons and drag-and-drop, and each new element is handed to
 * AddRedoUndo. CloneElement rebuilds an element from XAML and then re-attaches the same handlers
 * the factory wires up. MediaEnded, PlayBtnClicked and GetMediaState work together on a Grid that
 * holds a MediaElement and a play/pause Button. The rest saves thumbnails, exports every page to a
 * PDF, and keeps the colour sliders, text boxes and hex preview in step.
 */
using Markdig;
using Markdown.ColorCode;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using Ookii.Dialogs.Wpf;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using RaltaRo.Controller;
using RaltaRo.ListContent;
using System.Data;
using System.IO;
using System.Media;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;
using RichTextBox = System.Windows.Controls.RichTextBox;



namespace RaltaRo
{
    public partial class EditDrawing : Page
    {
        /// <summary>
        /// Deep-copies an element by writing it to a XAML string and parsing it back; returns null
        /// for null input. Event handlers, and the context menu taken from page resources, are not
        /// carried through the XAML round trip, so each recognised kind gets its handlers and
        /// styles attached again here.
        /// </summary>
        public UIElement CloneElement(UIElement orig)
        {
            if (orig == null)
                return null;

            string s = XamlWriter.Save(orig);
            XmlReaderSettings xrs = new XmlReaderSettings();
            XmlReader xmlReader = XmlReader.Create(new StringReader(s), xrs);
            UIElement ret = (UIElement)XamlReader.Load(xmlReader);

            // A cloned text box needs the page's CM_RTB context menu and the selection handler
            // again, the same wiring AddText_Btn_Click gives a new one.
            if (ret is RichTextBox)
            {
                Console.WriteLine("RichTextBox");

                (ret as RichTextBox).ContextMenu = (ContextMenu)Resources["CM_RTB"];
                (ret as RichTextBox).SelectionChanged += RTB_ct_SelectionChanged;
            }
            else if (ret is Grid)
            {
                Console.WriteLine("Grid");
                // Media grids built by CreateElementFromFile hold a MediaElement and a Button;
                // both are re-wired the same way the factory wired them.
                foreach (var item in (ret as Grid).Children)
                {
                    if (item is Button)
                    {
                        Console.WriteLine("Button");

                        (item as Button).Click += PlayBtnClicked;
                        (item as Button).Style = (Style)Application.Current.Resources["CustomButton"];
                       
                    }else if (item is MediaElement) {

                        Console.WriteLine("MediaElement");
                        (item as MediaElement).LoadedBehavior = MediaState.Manual;
                        (item as MediaElement).MediaEnded += MediaEnded;
                        (item as MediaElement).IsMuted = true;
                        // The clone is muted while Play and then Stop run, so this start-and-stop
                        // cycle makes no sound; the volume is restored afterwards.
                        MediaElement media = item as MediaElement;
                        media.Play();
                        media.Stop();
                        media.IsMuted = false;
                        media.Volume = 200;

                    }
                      }
                  
            }
            else if (ret is Button)
            {
                // Only buttons whose content is a StackPanel are treated as link buttons and get
                // OpenLink; any other button is returned without handlers.
                if((ret as Button).Content is StackPanel)
                {
                    (ret as Button).Click += OpenLink;
                    (ret as Button).Style = (Style)Application.Current.Resources["CustomButton"];
                }
            }

            return ret;
        }


        /// <summary>
        /// Removes every RichTextBox on the canvas whose text is empty or only whitespace, except
        /// boxes that are currently selected, so a box the user is still working in is kept.
        /// </summary>
        private void DeleteEmptyRTB()
        {
            try
            {
                List<int> indicesToRemove = new List<int>();

                // Indices are collected first and removed afterwards, because removing items while
                // walking Children forward would shift the positions still to be visited.
                for (int i = 0; i < ink.Children.Count; i++)
                {
                    if (ink.Children[i] is RichTextBox)
                    {
                        bool isCollectedInSelect = false;
                        RichTextBox richTextBox = ink.Children[i] as RichTextBox;
                        // The TextRange spans the whole document; its Text is trimmed below, so a
                        // box holding only spaces or line breaks counts as empty.
                        TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);

                        foreach (UIElement element in ink.GetSelectedElements())
                        {
                            if (element is RichTextBox && (element as RichTextBox) == richTextBox)
                            {
                                isCollectedInSelect = true;
                            }
                        }

                        if (string.IsNullOrEmpty(textRange.Text.Trim()) && !isCollectedInSelect)
                        {
                            indicesToRemove.Add(i);
                        }
                    }
                }
                if (indicesToRemove.Count > 0)
                {
                    // Removal runs from the highest index down so earlier indices stay valid, e.g.
                    // for indices [1, 4] child 4 goes first, then child 1.
                    for (int i = indicesToRemove.Count - 1; i >= 0; i--)
                    {
                        ink.Children.RemoveAt(indicesToRemove[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                new TellBox(ex.Message, "Error by cleaning up").ShowDialog();
            }
        }


        /// <summary>
        /// When the canvas loses focus, the current page is saved and empty text boxes are pruned.
        /// Then the note thumbnail is refreshed and the colours and data store are written. Any
        /// exception is only logged to the console.
        /// </summary>
        private void ink_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // preIndex picks the page entry whose file receives the canvas contents.
                SaveInkCanvas(Utilities.pages[preIndex].File);

                
                    DeleteEmptyRTB();

                // The thumbnail is named after the current note and written as a PNG under the
                // app's Thumbnails folder.
                TakeCover(DataHandler.path + "/Notivity/App/Thumbnails/" + Utilities.listNotes[Utilities.currentNotesIndex].Name + ".png");
                DataHandler.SaveColors(colors);
                DataHandler.Save();
                Console.WriteLine("Saved Draw");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }



        /// <summary>
        /// Renders CanvasGrid into a PNG at the given path and records that path as the current
        /// note's image. Errors, such as a zero-size canvas or an unwritable path, are logged and
        /// the path is not recorded.
        /// </summary>
        void TakeCover(string path)
        {
            try
            {
                // The bitmap is as wide as the canvas and its height is width / 1.7777, roughly
                // 16:9, e.g. width 1600 gives 900; anything of CanvasGrid below that height falls
                // outside the bitmap.
                var renderBitmapBg = new RenderTargetBitmap((int)ink.ActualWidth, (int)(ink.ActualWidth / 1.7777), 96, 96, PixelFormats.Default);


                renderBitmapBg.Render(CanvasGrid);


                var pngImage = new PngBitmapEncoder();
                pngImage.Frames.Add(BitmapFrame.Create(renderBitmapBg));
                using (Stream fileStream = File.Create(path))
                {
                    pngImage.Save(fileStream);
                }

                Utilities.listNotes[Utilities.currentNotesIndex].ImagePath = path;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }




        /// <summary>
        /// Adds an empty 300×160 styled text box at (50, 50), registers it for undo, and selects it
        /// so it can be typed into or moved straight away.
        /// </summary>
        private void AddText_Btn_Click(object sender, RoutedEventArgs e)
        {
            RichTextBox textBox = new RichTextBox();
            textBox.Width = 300;
            textBox.Height = 160;
            textBox.Style = (Style)Application.Current.Resources["CanvasRTB"];
            // Blocks are cleared so the new box starts with no paragraph at all, which
            // DeleteEmptyRTB treats as empty once it is no longer selected.
            textBox.Document.Blocks.Clear();
            textBox.ContextMenu = (ContextMenu)Resources["CM_RTB"];
            textBox.SelectionChanged += RTB_ct_SelectionChanged;

            ink.Children.Add(textBox);

            InkCanvas.SetLeft(textBox, 50);
            InkCanvas.SetTop(textBox, 50);
            AddRedoUndo(textBox);

            IEnumerable<UIElement> singleElementCollection = new List<UIElement> { textBox };
            ink.Select(singleElementCollection);
        }
        /// <summary>
        /// Lets the user pick an image file; CreateElementFromFile copies it and builds the
        /// element, and a null result, from an unhandled extension, adds nothing.
        /// </summary>
        private void AddImage_Btn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "PNG|*.png|JPG|*.jpg;*.jpeg|GIF|*.gif|Bitmap|*.bmp|WEBP|*.webp|ICO|*.ico|All files|*.*";

            if (dialog.ShowDialog() == true)
            {
                UIElement element = CreateElementFromFile(dialog.FileName);
                if (element == null)
                    return;
                ink.Children.Add(element);


                AddRedoUndo(element);
            }
        }
        /// <summary>
        /// Same flow as the image button but filtered to video files; the element arrives at the
        /// canvas without a position set here.
        /// </summary>
        private void AddVideo_Btn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "MP4|*.mp4|MOV|*.mov|All files|*.*";

            if (dialog.ShowDialog() == true)
            {
                UIElement element = CreateElementFromFile(dialog.FileName);
                if (element == null)
                    return;
                ink.Children.Add(element);

                AddRedoUndo(element);
            }
        }
        /// <summary>
        /// Same flow for audio files; the resulting Grid carries its own MediaElement and
        /// play/pause button.
        /// </summary>
        private void AddAudio_Btn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Wave Audio|*.wav|MP3|*.mp3|All files|*.*";

            if (dialog.ShowDialog() == true)
            {

                UIElement element = CreateElementFromFile(dialog.FileName);
                if (element == null)
                    return;
                ink.Children.Add(element);

                AddRedoUndo(element);
            }
        }




        private void ExportPDF_Btn_Click(object sender, RoutedEventArgs e)
        {
            Export();
        }




        /// <summary>
        /// Exports every page as a PDF. Each page is selected in LB_Pages, CanvasGrid is rendered
        /// to a PNG in the cache folder, and the PNGs are then placed one per PDF page. Nothing
        /// happens if the save dialog is cancelled.
        /// </summary>
        void Export()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = TB_Name.Text;
            dialog.Filter = "Portable Document Format|*.pdf";

            if (dialog.ShowDialog() == true)
            {
              
                    List<DrawPDFExportModel> bitmapList = new List<DrawPDFExportModel>();

                    PdfDocument document = new PdfDocument();


                    for (int i = 0; i < Utilities.pages.Count; i++)
                    {
                        LB_Pages.SelectedIndex = i;
                        // UpdateLayout is called right after changing the selection so that
                        // ActualWidth and ActualHeight are current before rendering.
                        CanvasGrid.UpdateLayout();
                        string filePath = DataHandler.path + "/Notivity/App/Cache/" + Utilities.pages[i].Name + ".png";

                    

                        // Twice the pixels at 192 DPI keeps the bitmap's size in
                        // device-independent units equal to the canvas, e.g. an 800×450 canvas
                        // gives a 1600×900 pixel bitmap whose Width and Height are still 800 and
                        // 450.
                        var renderBitmap = new RenderTargetBitmap((int)(CanvasGrid.ActualWidth * 2), (int)(CanvasGrid.ActualHeight * 2), 192, 192, PixelFormats.Default);
                        renderBitmap.Render(CanvasGrid);


                        PngBitmapEncoder pngImage = new PngBitmapEncoder();
                        pngImage.Frames.Add(BitmapFrame.Create(renderBitmap));

                    
                        using (Stream fileStream = File.Create(filePath))
                        {
                            pngImage.Save(fileStream);
                            

                            // Width and Height recorded here are those DIP sizes, not pixel
                            // counts, so the PDF page matches the on-screen canvas size while the
                            // image carries double resolution.
                            bitmapList.Add(new DrawPDFExportModel() {FilePath=filePath,Width=renderBitmap.Width, Height=renderBitmap.Height });
                        }
                    }


                    for (int i = 0; i < bitmapList.Count; i++)
                    {
                        // Page i in the document lines up with bitmapList[i] because pages are
                        // added in the same order the bitmaps were rendered.
                        document.Pages.Add(new PdfPage()
                        {
                            Width = (XUnit)bitmapList[i].Width,
                            Height = (XUnit)bitmapList[i].Height
                        });


                        XGraphics xgr = XGraphics.FromPdfPage(document.Pages[i]);




                        XImage xImage = XImage.FromFile(bitmapList[i].FilePath);


                        // The image is drawn from the top-left corner to the full page size, so
                        // each PDF page is exactly one rendered canvas.
                        xgr.DrawImage(xImage, 0, 0, bitmapList[i].Width, bitmapList[i].Height);

                    }


                    // Registers the code-pages encoding provider before saving, which PdfSharp on
                    // .NET Core needs for its non-Unicode encodings.
                    Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                    document.Save(dialog.FileName);
                    document.Close();
            }
        }




        #region DragDrop

        /// <summary>
        /// Shows the copy cursor only when exactly one file of a supported type is dragged;
        /// anything else shows no drop effect.
        /// </summary>
        private void inkCanvas_DragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] filePaths = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (filePaths.Length == 1 && IsFileSupported(filePaths[0]))
                {
                    e.Effects = DragDropEffects.Copy;
                }
            }
        }



        private void inkCanvas_DragOver(object sender, DragEventArgs e)
        {
            // Marking DragOver handled stops further handlers from resetting the effect chosen in
            // DragEnter.
            e.Handled = true;
        }

        /// <summary>
        /// Every dropped file is turned into an element, not only the first. Each one is placed
        /// with its top-left corner at the drop point, so several files land on top of each other.
        /// </summary>
        private void inkCanvas_Drop(object sender, DragEventArgs e)
        {
            string[] filePaths = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (filePaths != null && filePaths.Length >= 1)
            {
                foreach (string filePath in filePaths)
                {
                    UIElement element = CreateElementFromFile(filePath);
                    if (element != null)
                    {
                        Point dropPoint = e.GetPosition(ink);
                        InkCanvas.SetLeft(element, dropPoint.X);
                        InkCanvas.SetTop(element, dropPoint.Y);
                        ink.Children.Add(element);

                        AddRedoUndo(element);
                    }
                }
            }
        }

        /// <summary>
        /// The accepted extensions match the cases in CreateElementFromFile's switch, compared in
        /// lower case, so ".PNG" is accepted as well.
        /// </summary>
        private bool IsFileSupported(string filePath)
{
    string extension = System.IO.Path.GetExtension(filePath).ToLower();
    return extension == ".jpg" || extension == ".jpeg" || extension == ".png" || extension == ".gif" || extension == ".bmp" || extension == ".webp" || extension == ".ico" || extension == ".avi" || extension == ".mov" || extension == ".mp4" || extension == ".mp3" || extension == ".wav";
}

        #endregion
        /// <summary>
        /// Reads MediaElement's non-public _helper field and its _currentState field through
        /// reflection, because MediaElement exposes no public playback state.
        /// </summary>
        MediaState GetMediaState(MediaElement myMedia)
        {
            object helperObject = typeof(MediaElement).GetField("_helper", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(myMedia);
            FieldInfo stateField = helperObject.GetType().GetField("_currentState", BindingFlags.NonPublic | BindingFlags.Instance);
            return (MediaState)stateField.GetValue(helperObject);
        }
        /// <summary>
        /// Copies the file into the note's Files folder under a timestamped name and returns an
        /// Image, a video Grid or an audio Grid chosen by extension, or null for any other
        /// extension.
        /// </summary>
        private UIElement CreateElementFromFile(string filePath)
        {

            //Generate new file

           


            string newName = $"{noteFolderPath}Files/media{System.DateTime.Now.ToString("ddMMyyyy")}{System.DateTime.Now.ToString("HHmmssfffffff")}{System.IO.Path.GetExtension(filePath)}";

            // If the copy fails, filePath stays the original location, so the element then refers
            // to the source file rather than a copy.
            if (FileManagement.CopyFile(filePath, newName))
            {
                filePath = newName;
            }


            switch (Path.GetExtension(filePath).ToLower())
            {
                case ".jpg":
                case ".png":
                case ".gif":
                case ".bmp":
                case ".ico":
                case ".jpeg":
                case ".webp":

                
        // The image is sized to a quarter of the bitmap's DIP size, e.g. a 1200×800 image shows as
        // 300×200.
        BitmapImage bitmap = new BitmapImage(new Uri(filePath));
                    Image image = new Image
                    {
                        Source = bitmap,
                        Width = bitmap.Width /4,
                        Height = bitmap.Height /4
                    };

                    return image;


                case ".avi":
                case ".mov":
                case ".mp4":

                    // Video layout: a 530×300 Grid holding the MediaElement with a play/pause
                    // button overlaid at the bottom-left; MediaEnded and PlayBtnClicked find both
                    // children by searching this Grid.
                    Grid grid = new Grid();
                    grid.ToolTip = System.IO.Path.GetFileNameWithoutExtension(filePath);
                    grid.Width = 530;
                    grid.Height = 300;

                    MediaElement media = new MediaElement { Source = new Uri(filePath) , MinWidth=100, MinHeight = 60 };
                    media.UnloadedBehavior = MediaState.Stop;

                    // The button starts with the glyph that PlayBtnClicked and MediaEnded use for
                    // the playing state, matching the Play call below.
                    Button videoPlayBtn = new Button()
                    {
                        Content = "\uF04C",
                        FontFamily = (FontFamily)Application.Current.Resources["FAsolid"],
                        Style = (Style)Application.Current.Resources["CustomButton"],
                        Width=40,
                        Height=40,
                        Margin = new Thickness(10),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Bottom
                    };

                    media.MediaOpened += MediaOpened;
                    media.MediaEnded += MediaEnded;
                    media.Volume = 200;
                    // Manual LoadedBehavior is required for the Play, Pause and Stop calls to take
                    // effect; video starts playing as soon as it is created.
                    media.LoadedBehavior = MediaState.Manual;
                    media.Play();
                    videoPlayBtn.Click += PlayBtnClicked;
                    grid.Children.Add(media);
                    grid.Children.Add(videoPlayBtn);
                    return grid;

                case ".mp3":
                case ".wav":

                    //Audio Element

                    Grid audioGrid = new Grid();
                    audioGrid.ToolTip = System.IO.Path.GetFileNameWithoutExtension(filePath);

                    MediaElement aMedia = new MediaElement()
                    {
                        Source = new Uri(filePath),
                        MinWidth = 150,
                        MinHeight = 60,
                        LoadedBehavior = MediaState.Manual,
                        UnloadedBehavior = MediaState.Stop,
                    };

                    Button audioPlayBtn = new Button()
                    {
                        Content = "\uF04C",
                        FontFamily = (FontFamily)Application.Current.Resources["FAsolid"],
                        Style = (Style)Application.Current.Resources["CustomButton"],
                        IsHitTestVisible = true,
                        Width = 40,
                        Height = 40,
                        Margin = new Thickness(10),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Bottom

                    };

                    aMedia.MediaOpened += MediaOpened;
                    aMedia.MediaEnded += MediaEnded;
                    aMedia.Volume = 200;
                    aMedia.LoadedBehavior = MediaState.Manual;
                    // Play followed at once by Stop leaves the audio stopped; MediaOpened still
                    // calls Play when the media finishes opening.
                    aMedia.Play();
                    aMedia.Stop();
                    audioPlayBtn.Click += PlayBtnClicked;

                    TextBlock noteLabel = new TextBlock()
                    {
                        Text = "\uF028",
                        FontFamily = (FontFamily)Application.Current.Resources["FAsolid"],
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        FontSize = 24,
                        Foreground = Brushes.Black,                        
                    };


                    // Child order matters: the button is added last, so it sits on top of the
                    // label and the media and receives clicks.
                    audioGrid.Children.Add(aMedia);
                    audioGrid.Children.Add(noteLabel);
                    audioGrid.Children.Add(audioPlayBtn);

                    return audioGrid;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Starts playback whenever a media element finishes opening; both factory layouts hook
        /// this handler.
        /// </summary>
        private void MediaOpened(object sender, RoutedEventArgs e)
        {

            (sender as MediaElement).Play();
        }

        /// <summary>
        /// On end of media, the element is stopped and the button in its parent Grid is reset.
        /// Playback restarts only when the LoopMedia setting is on.
        /// </summary>
        private void MediaEnded(object sender, RoutedEventArgs e)
        {
            MediaElement mediaElement = sender as MediaElement;

            mediaElement.LoadedBehavior = MediaState.Manual;
            // If the parent is not a Grid, playBtn stays this detached placeholder, so the content
            // change below is not visible anywhere.
            Button playBtn = new Button();
            foreach (UIElement item in new UIElement[] { mediaElement.Parent as UIElement })
            {
                if (item is Grid)
                {
                    foreach (var obj in (item as Grid).Children)
                    {
                        // The last Button found in the Grid is the one updated; factory-built
                        // grids contain exactly one.
                        if (obj is Button)
                        {
                            Console.WriteLine("Button");

                            playBtn = (obj as Button);
                            
                        }
                      
                    }
                }
            }


            mediaElement.Stop();
          
            playBtn.Content = "\uF04C";
            Console.WriteLine( GetMediaState(mediaElement));
            if (Properties.Settings.Default.LoopMedia)
            {
                mediaElement.Play();
            }
          
        }
        /// <summary>
        /// Toggles playback for the media Grid that owns the clicked button. When the sender's
        /// parent is not a Grid, it searches the canvas's selected elements instead. The last
        /// MediaElement and Button found win, and the page-level MediaPlayPause button shows the
        /// same glyph.
        /// </summary>
        private void PlayBtnClicked(object sender, RoutedEventArgs e)
        {
            Button pausePlayBtn = new Button();
            MediaElement mediaElement = new MediaElement();
            // The pattern match binds the parent Grid as clicked only when it really is a Grid;
            // otherwise the current ink selection is searched.
            IEnumerable<UIElement> grids = (sender as Button).Parent is Grid clicked ? new UIElement[] { clicked } : ink.GetSelectedElements();

            foreach (UIElement item in grids)
            {
                if (item is Grid)
                {
                    foreach (var obj in (item as Grid).Children)
                    {
                        if (obj is MediaElement)
                        {

                            Console.WriteLine("Media");
                            mediaElement = (obj as MediaElement);

                        }else if (obj is Button)
                        {

                            pausePlayBtn = (obj as Button);

                        }
                    }
                }
            }

            try
            {

          
                // The state is read through GetMediaState; if no grid was found, mediaElement is
                // the new unattached placeholder, and any exception from this block is logged.
                if (GetMediaState(mediaElement) == MediaState.Play)
                {
                    mediaElement.Pause();
                    pausePlayBtn.Content = "\uF04B";
                    MediaPlayPause.Content = "\uF04B";
                }
                else
                {
                    mediaElement.Play();
                    pausePlayBtn.Content = "\uF04C";
                    MediaPlayPause.Content = "\uF04C";
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.ToString());
            }
        }

     
        /// <summary>
        /// Builds a colour from the four sliders and appends it to colors. It then rebinds the
        /// colour list and both shape combo boxes, and selects the new entry.
        /// </summary>
        private void SaveColor_Btn_Click(object sender, RoutedEventArgs e)
        {
            Color newColor = Color.FromArgb((byte)slider_A.Value, (byte)slider_R.Value, (byte)slider_G.Value, (byte)slider_B.Value);

            colors.Add(new ColorListProps { Color = newColor, Text = $"R: {slider_R.Value}; G: {slider_G.Value}; B: {slider_B.Value}; A: {slider_A.Value}" });
            LB_Colors.SelectedIndex = 0;
            // Setting ItemsSource to null and back to the same list forces each control to rebuild
            // its items from colors.
            LB_Colors.ItemsSource = null;
            LB_Colors.ItemsSource = colors;

            CB_ShapeFill.ItemsSource = null;
            CB_ShapeFill.ItemsSource = colors;
            CB_ShapeBorder.ItemsSource = null;
            CB_ShapeBorder.ItemsSource = colors;
            // After the rebinding, the last index is the colour just added.
            LB_Colors.SelectedIndex = colors.Count - 1;
            color_popup.IsOpen = false;
        }
        /// <summary>
        /// Applies the slider colour to the preview background and writes it as #AARRGGBB, e.g.
        /// A=255, R=16, G=0, B=255 gives "#FF1000FF".
        /// </summary>
        private void UpdateLiveColorPreview()
        {
            // The (byte) casts truncate fractional slider values, e.g. 127.6 becomes 127.
            Color newColor = Color.FromArgb((byte)slider_A.Value, (byte)slider_R.Value, (byte)slider_G.Value, (byte)slider_B.Value);
            SolidColorBrush brush = new SolidColorBrush(newColor);
            colorPicker.Background = brush;

            string colorHex = "#" + newColor.A.ToString("X2") + newColor.R.ToString("X2") + newColor.G.ToString("X2") + newColor.B.ToString("X2");

            TB_Hex.Text = colorHex;
        }

        /// <summary>
        /// Writes the rounded slider value into the box, whose TextChanged handler then sets the
        /// slider to that integer, e.g. 127.6 shows as 128 and the slider snaps to 128.
        /// </summary>
        private void slider_R_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            try
            {
                box_R.Text = Math.Round(slider_R.Value).ToString();
                UpdateLiveColorPreview();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Parses the box into the slider. Text above 255 is replaced with "255", which raises this
        /// handler again with the clamped text. Empty or non-numeric text makes int.Parse throw,
        /// and the exception is only logged.
        /// </summary>
        private void box_R_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (int.Parse(box_R.Text) <= 255)
                {
                    slider_R.Value = int.Parse(box_R.Text);
                }
                else
                {
                    box_R.Text = "255";

                    slider_R.Value = int.Parse(box_R.Text);
                }
                UpdateLiveColorPreview();

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);

            }
        }

        /// <summary>
        /// Green counterpart of slider_R_ValueChanged.
        /// </summary>
        private void slider_G_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                box_G.Text = Math.Round(slider_G.Value).ToString();
                UpdateLiveColorPreview();

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Green counterpart of box_R_TextChanged, with the same clamp to 255 and the same logging
        /// of parse errors.
        /// </summary>
        private void box_G_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (int.Parse(box_G.Text) <= 255)
                {
                    slider_G.Value = int.Parse(box_G.Text);
                }
                else
                {
                    box_G.Text = "255";

                    slider_G.Value = int.Parse(box_G.Text);
                }
                UpdateLiveColorPreview();

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);

            }
        }

        /// <summary>
        /// Blue counterpart of slider_R_ValueChanged.
        /// </summary>
        private void slider_B_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                box_B.Text = Math.Round(slider_B.Value).ToString();
                UpdateLiveColorPreview();

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Blue counterpart of box_R_TextChanged, with the same clamp to 255 and the same logging
        /// of parse errors.
        /// </summary>
        private void box_B_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (int.Parse(box_B.Text) <= 255)
                {
                    slider_B.Value = int.Parse(box_B.Text);
                }
                else
                {
                    box_B.Text = "255";

                    slider_B.Value = int.Parse(box_B.Text);
                }
                UpdateLiveColorPreview();

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);

            }
        }

        /// <summary>
        /// Alpha counterpart of slider_R_ValueChanged; alpha feeds both the preview brush and the
        /// first hex pair.
        /// </summary>
        private void slider_A_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                box_A.Text = Math.Round(slider_A.Value).ToString();
                UpdateLiveColorPreview();

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Alpha counterpart of box_R_TextChanged, with the same clamp to 255 and the same logging
        /// of parse errors.
        /// </summary>
        private void box_A_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (int.Parse(box_A.Text) <= 255)
                {
                    slider_A.Value = int.Parse(box_A.Text);
                }
                else
                {
                    box_A.Text = "255";

                    slider_A.Value = int.Parse(box_A.Text);
                }
                UpdateLiveColorPreview();

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);

            }
        }
    }
}
