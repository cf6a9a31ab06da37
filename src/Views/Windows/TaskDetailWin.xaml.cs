/*
 * Lets the user add a new task or edit an existing one in the shared Utilities.listTasks, and
 * writes every change back with DataHandler.SaveTasks(pageFile). Both constructors set up the same
 * controls, but the edit one also loads the task at the given index and shows the details panel
 * and delete button; isEdit then tells save_btn_Click which path to take. On save, the selected
 * TC_LinkS tab turns a chosen note, web address or file path into a link name, note type and icon.
 * Side buttons can create a note in Utilities.listNotes named after the task and select it for
 * linking. A native message hook fits the maximized window to the monitor's work area, and the
 * caption buttons work with OnActivated to switch WindowStyle between SingleBorderWindow and None.
 */
using RaltaRo.ListContent;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Controls;

namespace RaltaRo
{
    /// <summary>
    /// Interaction logic for TaskDetailWin.xaml
    /// </summary>
    public partial class TaskDetailWin : Window
    {
        #region Windows Maximizing Fix

        /// <summary>
        /// Fills the MONITORINFO passed in with the monitor's full bounds and its work area;
        /// WmGetMinMaxInfo reads both afterwards.
        /// </summary>
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        /// <summary>
        /// Returns the handle of a monitor for the window; the flag chooses what happens when the
        /// window is on no monitor.
        /// </summary>
        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        /// <summary>
        /// Hook added to the window's HwndSource once the native handle exists; it reacts to one
        /// message only and always returns zero.
        /// </summary>
        private static IntPtr WindowProc(
              IntPtr hwnd,
              int msg,
              IntPtr wParam,
              IntPtr lParam,
              ref bool handled)
        {
            switch (msg)
            {
                // WM_GETMINMAXINFO is sent when the system needs the window's maximized size and
                // position, so this is the moment to change them.
                case 0x0024:
                    WmGetMinMaxInfo(hwnd, lParam);
                    // Leaving handled false lets WPF still process the message after the structure
                    // has been changed.
                    handled = false;
                    break;
            }
            return (IntPtr)0;
        }

        /// <summary>
        /// Reads the MINMAXINFO that lParam points to, sets the maximized position and size from
        /// the nearest monitor's work area, and writes the structure back to the same memory.
        /// </summary>
        private static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            // The structure is copied out of native memory here, so changes to mmi reach the
            // system only through the StructureToPtr call at the end.
            var mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            int MONITOR_DEFAULTTONEAREST = 2;
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);



            // With no monitor found, the structure is written back as it came, so the system
            // defaults stay in place.
            if (monitor != IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                // The position is relative to the monitor, not the desktop: a monitor whose left
                // edge is at 1920 with a 40 pixel bar on its left has work area left 1960, giving
                // x = 40.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                // The size is the work area's own width and height, so a maximized window stops at
                // the edge of any bar the work area excludes; the example above with work right
                // 3840 gives 3840 − 1960 = 1880.
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }

            // Passing true frees the old content at lParam before copying; the structure holds
            // only ints, so this does not touch other memory.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// Native point used inside MINMAXINFO; sequential layout keeps the two ints in the order
        /// the native structure expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 0)]
        public struct POINT
        {
            /// <summary>x coordinate of point.</summary>
            public int x;
            /// <summary>y coordinate of point.</summary>
            public int y;

            /// <summary>
            /// Construct a point of coordinates (x,y).
            /// </summary>
            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// Declared as a class so it is handed to GetMonitorInfo by reference; the native call
        /// fills rcMonitor and rcWork, which WmGetMinMaxInfo reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            /// <summary>
            /// The native function checks this size field, so it is set to the marshaled size of
            /// the whole class before the call.
            /// </summary>
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));

            public RECT rcMonitor = new RECT();

            public RECT rcWork = new RECT();

            public int dwFlags = 0;
        }

        /// <summary>
        /// Native rectangle with edges in pixels, used for the monitor and work-area bounds.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 0)]
        public struct RECT
        {
            /// <summary> Win32 </summary>
            public int left;
            /// <summary> Win32 </summary>
            public int top;
            /// <summary> Win32 </summary>
            public int right;
            /// <summary> Win32 </summary>
            public int bottom;

            /// <summary> Win32 </summary>
            public static readonly RECT Empty = new RECT();

            /// <summary> Win32 </summary>
            public int Width
            {
                get { return Math.Abs(right - left); }  // Abs needed for BIDI OS
            }
            /// <summary> Win32 </summary>
            public int Height
            {
                // Unlike Width, Height is the plain difference, so it is negative when bottom is
                // above top.
                get { return bottom - top; }
            }

            /// <summary> Win32 </summary>
            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }


            /// <summary> Win32 </summary>
            public RECT(RECT rcSrc)
            {
                this.left = rcSrc.left;
                this.top = rcSrc.top;
                this.right = rcSrc.right;
                this.bottom = rcSrc.bottom;
            }

            /// <summary> Win32 </summary>
            public bool IsEmpty
            {
                get
                {
                    // A zero-size rectangle counts as empty as well as an inverted one, e.g. left
                    // 5 and right 5 gives true.
                    return left >= right || top >= bottom;
                }
            }
            /// <summary> Return a user friendly representation of this struct </summary>
            public override string ToString()
            {
                // Empty is the default rectangle with every edge zero, so any all-zero RECT prints
                // as the short form.
                if (this == RECT.Empty) { return "RECT {Empty}"; }
                return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
            }

            /// <summary> Determine if 2 RECT are equal (deep compare) </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is RECT)) { return false; }
                return (this == (RECT)obj);
            }

            /// <summary>Return the HashCode for this struct (not garanteed to be unique)</summary>
            public override int GetHashCode()
            {
                // Adding the four edges gives equal rectangles equal hashes, but different ones
                // can collide: (1,2,3,4) and (4,3,2,1) both give 10.
                return left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();
            }


            /// <summary> Determine if 2 RECT are equal (deep compare)</summary>
            public static bool operator ==(RECT rect1, RECT rect2)
            {
                // Equal only when all four edges match; Equals and != both rely on this operator.
                return (rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom);
            }

            /// <summary> Determine if 2 RECT are different(deep compare)</summary>
            public static bool operator !=(RECT rect1, RECT rect2)
            {
                return !(rect1 == rect2);
            }
        }

        /// <summary>
        /// Field order matches the native MINMAXINFO, which Marshal copies field by field; only
        /// ptMaxSize and ptMaxPosition are changed here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        };

        #endregion

        /// <summary>
        /// Position of the edited task in Utilities.listTasks; set only by the edit constructor and
        /// used by save and delete.
        /// </summary>
        private int index;
        /// <summary>
        /// Chooses in save_btn_Click between inserting a new task and updating the one at index.
        /// </summary>
        private bool isEdit = false;
        /// <summary>
        /// Passed unchanged to DataHandler.SaveTasks after each save or delete.
        /// </summary>
        private string pageFile = "";
        //Create Add Task Window
        public TaskDetailWin(string title, string pageFile)
        {
            InitializeComponent();

            // The native handle exists only once SourceInitialized fires, so the hook cannot be
            // added earlier in the constructor.
            this.SourceInitialized += (s, e) =>
            {
                IntPtr handle = (new WindowInteropHelper(this)).Handle;
                HwndSource srcHwnd = HwndSource.FromHwnd(handle);
                srcHwnd.AddHook(new HwndSourceHook(WindowProc));
            };
            // The style goes back to SingleBorderWindow before minimizing or closing; OnActivated
            // sets it to None again when the window is next activated.
            min_btn.Click += (s, e) =>
            {
                this.WindowStyle = WindowStyle.SingleBorderWindow;
                this.WindowState = WindowState.Minimized;
            };
            close_btn.Click += (s, e) =>
            {
                this.WindowStyle = WindowStyle.SingleBorderWindow;
                this.Close();
            };

            TB_Title.Text = title;
            this.Title = title;

            this.pageFile = pageFile;

            TB_Task.SelectAll();
            TB_Task.Focus();
            // Item 0 is the "None" entry, so combo item i stands for Utilities.listNotes[i − 1];
            // save_btn_Click depends on this offset.
            CB_ChooseLinkedNote.Items.Add("None");
            CB_ChooseLinkedNote.SelectedIndex = 0;
            // Note names are added in list order, so the combo mirrors Utilities.listNotes as it
            // is when the window opens.
            foreach (NotesContent note_content in Utilities.listNotes)
            {
                CB_ChooseLinkedNote.Items.Add(note_content.Name);
            }
        }

        //Create Edit Task Window
        public TaskDetailWin(string title, string pageFile, int index)
        {
            InitializeComponent();

            this.SourceInitialized += (s, e) =>
            {
                IntPtr handle = (new WindowInteropHelper(this)).Handle;
                HwndSource srcHwnd = HwndSource.FromHwnd(handle);
                srcHwnd.AddHook(new HwndSourceHook(WindowProc));
            };
            min_btn.Click += (s, e) =>
            {
                this.WindowStyle = WindowStyle.SingleBorderWindow;
                this.WindowState = WindowState.Minimized;
            };
            close_btn.Click += (s, e) =>
            {
                this.WindowStyle = WindowStyle.SingleBorderWindow;
                this.Close();
            };

            TB_Title.Text = title;
            this.Title = title;

            this.pageFile = pageFile;
            this.index = index;
            isEdit = true;

            CB_ChooseLinkedNote.Items.Add("None");
            CB_ChooseLinkedNote.SelectedIndex = 0;
            foreach (NotesContent note_content in Utilities.listNotes)
            {
                CB_ChooseLinkedNote.Items.Add(note_content.Name);
            }
            // Every field comes from the task at index, so index must be valid in
            // Utilities.listTasks when this window is created.
            TB_Task.Text = Utilities.listTasks[index].Task;
            TB_Des.Text = Utilities.listTasks[index].Description;
            TB_Prio.Text = Utilities.listTasks[index].Priority.ToString();
            DP_Date.Text = Utilities.listTasks[index].Date;
            // An empty Date string means no date was stored, so the time box stays blank instead
            // of showing a time from DateTime.
            TB_Time.Text = Utilities.listTasks[index].Date == "" ? "" : Utilities.listTasks[index].DateTime.ToShortTimeString();
            TB_Location.Text = Utilities.listTasks[index].Location;
            CHB_Done.IsChecked = Utilities.listTasks[index].IsDone;
            // For a note link the combo text shows the linked name; website and file links also
            // set this text before their own tab is chosen.
            if (Utilities.listTasks[index].TreeNoteType != NoteTypes.None)
            {
                CB_ChooseLinkedNote.Text = Utilities.listTasks[index].TreeNoteName;
            }
            // The stored type picks the tab that save_btn_Click will read: 1 for a web link, 2 for
            // a file link, otherwise tab 0 stays selected.
            if (Utilities.listTasks[index].TreeNoteType == NoteTypes.Website)
            {
                TC_LinkS.SelectedIndex = 1;
                TB_WebLink.Text = Utilities.listTasks[index].TreeNoteName;
            }
            else if (Utilities.listTasks[index].TreeNoteType == NoteTypes.File)
            {
                TC_LinkS.SelectedIndex = 2;
                TB_FileLink.Text = Utilities.listTasks[index].TreeNoteName;
            }
            SP_Details.Visibility = Visibility.Visible;
            delete_btn.Visibility = Visibility.Visible;
            TB_Task.Focus();
        }

        //There was a bug which ocurred when swiching focus, such as opening a message box, so this is now here to fix that.
        protected override void OnActivated(EventArgs e)
        {
            // The style is changed only when it is not already None, so activation does not queue
            // extra work.
            base.OnActivated(e);
            if (this.WindowStyle != WindowStyle.None)
            {
                // Queuing at ApplicationIdle makes the style change run after activation and any
                // pending input have been processed.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new System.Windows.Threading.DispatcherOperationCallback(delegate
                {
                    this.WindowStyle = WindowStyle.None;
                    return null;
                }), null);
            }
        }

        private void save_btn_Click(object sender, RoutedEventArgs e)
        {
            // With an empty task name the click does nothing and shows no message.
            if (TB_Task.Text.Length >= 1)
            {
                int prio = 0;

                try
                { 
                    // Text that is not a whole number keeps prio at 0.
                    prio = int.Parse(TB_Prio.Text);
                }
                catch (Exception ex)
                { Console.WriteLine(ex.Message); }

                NoteTypes type = NoteTypes.None;
                string linkName = "Link with...";
                string typeIcon = "plus";
                // Tab 0 links to an existing note, tab 1 to a web address, tab 2 to a file; any
                // other index saves no link.
                if (TC_LinkS.SelectedIndex == 0)
                {
                    if (CB_ChooseLinkedNote.SelectedIndex > 0)
                    {
                        // Notes are compared by name, so choosing the note that is open now shows
                        // an error and saves nothing.
                        if (Utilities.listNotes[CB_ChooseLinkedNote.SelectedIndex - 1].Name != Utilities.listNotes[Utilities.currentNotesIndex].Name)
                        {
                            linkName = CB_ChooseLinkedNote.Text;
                            type = Utilities.listNotes[CB_ChooseLinkedNote.SelectedIndex - 1].Type;
                            typeIcon = Utilities.listNotes[CB_ChooseLinkedNote.SelectedIndex - 1].TypeIcon;
                        }
                        else
                        {
                            TellBox dialog = new($"Error while linking \"{Utilities.listNotes[Utilities.currentNotesIndex].Name}\" with \"{Utilities.listNotes[CB_ChooseLinkedNote.SelectedIndex - 1].Name}\"", "Error");
                            dialog.ShowDialog();
                            return;
                        }
                    }
                    else
                    {
                        linkName = "Link with...";
                        type = NoteTypes.None;
                        typeIcon = "plus";
                    }
                }
                else if (TC_LinkS.SelectedIndex == 1)
                {
                    if (TB_WebLink.Text.Contains("http://") || TB_WebLink.Text.Contains("https://"))
                    {
                        linkName = TB_WebLink.Text;
                        type = NoteTypes.Website;
                        typeIcon = "\xf1eb";
                    }
                    else
                    {
                        linkName = "Link with...";
                        type = NoteTypes.None;
                        typeIcon = "plus";
                        TellBox dialog = new("Make sure that you have entered a valid web url, starting with http(s)://.", "Error");
                        dialog.ShowDialog();
                        return;
                    }
                }
                else if (TC_LinkS.SelectedIndex == 2)
                {
                    // Only an empty path is refused; whether the file exists is not checked.
                    if (!string.IsNullOrEmpty(TB_FileLink.Text))
                    {
                        linkName = TB_FileLink.Text;
                        type = NoteTypes.File;
                        typeIcon = "\xf56e";
                    }
                    else
                    {
                        linkName = "Link with...";
                        type = NoteTypes.None;
                        typeIcon = "plus";
                        TellBox dialog = new("Make sure that you have specified a valid file path.", "Error");
                        dialog.ShowDialog();
                        return;
                    }
                }
                else
                {
                    linkName = "Link with...";
                    type = NoteTypes.None;
                    typeIcon = "plus";
                }

                // New tasks go in at position 0, so listTasks[0] is the task just added in the
                // lines below.
                if (!isEdit)
                {
                    // The stored priority is one more than the typed number: typing 2 stores 3,
                    // and an empty or invalid entry stores 1.
                    Utilities.listTasks.Insert(0, new TaskContent()
                    {
                        Task = TB_Task.Text,
                        Description = TB_Des.Text,
                        IsDone = false,
                        NoteTypeUC = typeIcon,
                        TreeNoteType = type,
                        TreeNoteName = linkName,
                        Priority = prio + 1,
                        Location = TB_Location.Text
                    });

                    try
                    {
                        // A date with an empty time box parses as midnight of that date; both
                        // boxes empty gives " ", which throws and is handled below.
                        DateTime datetime = DateTime.Parse(DP_Date.Text + " " + TB_Time.Text);
                        Utilities.listTasks[0].DateTime = datetime;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        // When both boxes are blank the task is kept without a date; when either
                        // has text the bad value undoes the insert and nothing is saved.
                        if ((DP_Date.Text + TB_Time.Text).Trim() != "")
                        {
                            Utilities.listTasks.RemoveAt(0);
                            TellBox dialog = new("Make sure that you have entered a valid date and time.", "Error");
                            dialog.ShowDialog();
                            return;
                        }
                    }

                    DataHandler.SaveTasks(pageFile);
                    this.Close();
                }
                else
                {
                    // In edit mode the typed priority is stored as is, and a task marked done
                    // always gets 0.
                    if (CHB_Done.IsChecked == true)
                        prio = 0;

                    // The date is checked before any field is changed, so an invalid date leaves
                    // the task as it was; blank boxes keep its earlier DateTime.
                    try
                    {
                        DateTime datetime = DateTime.Parse(DP_Date.Text + " " + TB_Time.Text);
                        Utilities.listTasks[index].DateTime = datetime;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        if ((DP_Date.Text + TB_Time.Text).Trim() != "")
                        {
                            TellBox dialog = new("Make sure that you have entered a valid date and time.", "Error");
                            dialog.ShowDialog();
                            return;
                        }
                    }

                    Utilities.listTasks[index].Task = TB_Task.Text;
                    Utilities.listTasks[index].Description = TB_Des.Text;
                    Utilities.listTasks[index].Priority = prio;
                    // IsChecked is a nullable bool, so it goes through its "True" or "False" text
                    // to become a plain bool.
                    Utilities.listTasks[index].IsDone = bool.Parse(CHB_Done.IsChecked.ToString());
                    Utilities.listTasks[index].TreeNoteName = linkName;
                    Utilities.listTasks[index].TreeNoteType = type;
                    Utilities.listTasks[index].NoteTypeUC = typeIcon;
                    Utilities.listTasks[index].Location = TB_Location.Text;
                    Console.WriteLine(bool.Parse(CHB_Done.IsChecked.ToString()) + $" {index}");
                    Console.WriteLine(Utilities.listTasks[index].IsDone);

                    DataHandler.SaveTasks(pageFile);
                    this.Close();
                }

            }
        }

        /// <summary>
        /// Removes the task at index and saves; the button is made visible only by the edit
        /// constructor, so index is set when this runs.
        /// </summary>
        private void delete_btn_Click(object sender, RoutedEventArgs e)
        {
            Utilities.listTasks.RemoveAt(index);
            DataHandler.SaveTasks(pageFile);
            Console.WriteLine(Utilities.listTasks.Count.ToString() + " CD");
            this.Close();
        }

        private void NewNote_Btn_Click(object sender, RoutedEventArgs e)
        {
            // A task name is needed first because the new note's name is built from it.
            if (TB_Task.Text.Length >= 1)
                AddNoteWindow.Visibility = Visibility.Visible;
            else
            {
                TellBox dialog = new("Please enter a task first!", "Error");
                dialog.ShowDialog();
            }
        }

        private void CloseAddNote_Btn_Click(object sender, RoutedEventArgs e)
        {
            AddNoteWindow.Visibility = Visibility.Collapsed;
        }

        private void AddTaskNote_Btn_Click(object sender, RoutedEventArgs e)
        {
            AddNoteWindow.Visibility = Visibility.Collapsed;

            // Splitting on invalid file name characters and joining the parts drops them, e.g.
            // "a/b" becomes "ab", since the name is also used for the note's folder or file.
            string newNoteName = string.Concat(TB_Task.Text.Split(System.IO.Path.GetInvalidFileNameChars())) + " - " + Utilities.CheckName();
            // NotePad is copied from the current note before the insert, while currentNotesIndex
            // still points to that note.
            Utilities.listNotes.Insert(0, new NotesContent()
            {
                Name = newNoteName,
                Date = DateTime.Now,
                DateString = DateTime.Now.ToShortDateString(),
                Type = NoteTypes.Tasks,
                NotePad = Utilities.listNotes[Utilities.currentNotesIndex].NotePad,
                TypeIcon = "\xf0ae",
                ImagePath = "pack://application:,,,/PLP-NoTas;component/img/TaskMode.png"
            });
            DataHandler.CreateNoteFolderFile(newNoteName, NoteTypes.Tasks);
            DataHandler.Save();
            // The insert at position 0 moves every note down one place, so the index is raised to
            // keep pointing at the same note.
            Utilities.currentNotesIndex += 1;
            UpdateAfterNewNote(newNoteName);
        }

        private void AddTextNote_Btn_Click(object sender, RoutedEventArgs e)
        {
            AddNoteWindow.Visibility = Visibility.Collapsed;

            string newNoteName = string.Concat(TB_Task.Text.Split(System.IO.Path.GetInvalidFileNameChars())) + " - " + Utilities.CheckName();
            Utilities.listNotes.Insert(0, new NotesContent()
            {
                Name = newNoteName,
                Date = DateTime.Now,
                DateString = DateTime.Now.ToShortDateString(),
                Type = NoteTypes.Text,
                NotePad = Utilities.listNotes[Utilities.currentNotesIndex].NotePad,
                TypeIcon = "\xf15c",
                ImagePath = "pack://application:,,,/PLP-NoTas;component/img/TextMode.png"
            });
            DataHandler.CreateNoteFolderFile(newNoteName, NoteTypes.Text);
            DataHandler.Save();
            Utilities.currentNotesIndex += 1;
            UpdateAfterNewNote(newNoteName);
        }

        private void AddDrawNote_Btn_Click(object sender, RoutedEventArgs e)
        {
            AddNoteWindow.Visibility = Visibility.Collapsed;

            string newNoteName = string.Concat(TB_Task.Text.Split(System.IO.Path.GetInvalidFileNameChars())) + " - " + Utilities.CheckName();
            Utilities.listNotes.Insert(0, new NotesContent()
            {
                Name = newNoteName,
                Date = DateTime.Now,
                DateString = DateTime.Now.ToShortDateString(),
                Type = NoteTypes.Draw,
                NotePad = Utilities.listNotes[Utilities.currentNotesIndex].NotePad,
                TypeIcon = "\xf5ae",
                ImagePath = "pack://application:,,,/PLP-NoTas;component/img/DrawMode.png"
            });
            DataHandler.CreateNoteFolderFile(newNoteName, NoteTypes.Draw);
            DataHandler.Save();
            Utilities.currentNotesIndex += 1;
            UpdateAfterNewNote(newNoteName);
        }
        private void UpdateAfterNewNote(string name)
        {
            // Rebuilt from scratch so the combo again matches Utilities.listNotes with "None"
            // first; the new note, inserted at 0, becomes combo item 1.
            CB_ChooseLinkedNote.Items.Clear();
            CB_ChooseLinkedNote.Items.Add("None");
            CB_ChooseLinkedNote.SelectedIndex = 0;
            foreach (NotesContent note_content in Utilities.listNotes)
            {
                CB_ChooseLinkedNote.Items.Add(note_content.Name);
            }
            // Setting the text to the new name shows that note as the combo's choice, ready to be
            // linked on save.
            CB_ChooseLinkedNote.Text = name;
        }

        private void SearchFileLink_Btn_Click(object sender, RoutedEventArgs e)
        {
            // The path is copied into the file link box only when the dialog returns true;
            // cancelling leaves it unchanged.
            Microsoft.Win32.OpenFileDialog dialog = new();
            dialog.Filter = "All files|*.*";
            if (dialog.ShowDialog() == true)
            {
                TB_FileLink.Text = dialog.FileName;
            }
        }

        private void Time_TextChanged(object sender, TextChangedEventArgs e)
        {
            var box = sender as TextBox;

            // Adds a colon after two typed characters, e.g. typing "1" then "4" gives "14:" with
            // the caret after the colon; deleting back to "14" adds nothing, so the colon can be
            // removed.
            if (box.Text.Length == 2 && !box.Text.Contains(':') && e.Changes.Any(c => c.AddedLength > 0))
            {
                box.Text += ":";
                box.CaretIndex = 3;
            }
            else if (box.Text.Contains(':'))
            {
                // Once a colon is present, a caret just before it moves past it and a caret just
                // after it moves back before it.
                if (box.CaretIndex == 2)
                {
                    box.CaretIndex += 1;
                }
                else if (box.CaretIndex == 3)
                {
                    box.CaretIndex -= 1;
                }
            }
        }
    }
}
