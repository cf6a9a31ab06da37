/*
 * Builds the planner dashboard: a greeting based on the time of day, a list of undone tasks marked
 * due or overdue, and a list of upcoming and repeating calendar events. Update clears both backing
 * lists and refills them. Each list is sorted by date, a header row is inserted before the first
 * item of each calendar date, and the ListBox is rebound. Selection handlers index straight into
 * these lists, including header rows. They skip headers, which are recognized by GoToPageIndex -1
 * for tasks and Height 55 for events. Real rows open the linked note's editor, or a linked website
 * or file.
 */
using RaltaRo.Controller;
using RaltaRo.ListContent;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace RaltaRo
{
    public partial class DashboardPage : Page
    {
        /// <summary>
        /// Backing list for lbTasks holding task rows and date header rows interleaved;
        /// lbTasks.SelectedIndex indexes it directly, so its order must match the displayed order.
        /// </summary>
        List<DueTaskContext> tasks = new List<DueTaskContext>();
        /// <summary>
        /// Backing list for lbEvents with the same interleaving of header rows; GetNextEvents
        /// replaces it with a sorted copy.
        /// </summary>
        List<CalendarEventDashboardContext> events = new List<CalendarEventDashboardContext>();

        public DashboardPage()
        {
            InitializeComponent();
            MainWindow.UpdateTitle("Notivity Classic - Planner");
            // Update runs before DayMessage, so the lists are filled before the greeting is
            // chosen.
            Update();
            DayMessage();
        }

        /// <summary>
        /// The first-run flag IsWelcome overrides the time-based greeting. DateTime.Hour is always
        /// on a 24-hour scale; the culture's short time pattern only picks which branch runs.
        /// </summary>
        void DayMessage()
        {
            if (Properties.Settings.Default.IsWelcome == true)
            {
                TB_Welcome.Text = "Welcome to Notivity Classic";
                Console.WriteLine("Welcome");
            }
            else
            {
                int timenow = DateTime.Now.Hour;
                // An "H" in the short time pattern means the culture shows 24-hour time. The hour
                // buckets are 0–6 night, 7–10 morning, 11–16 hello, 17–21 evening and 22–23 night,
                // so 18:00 gives "Good Evening".
                if (System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("H") == true)
                {
                    if (timenow >= 0 && timenow <= 6)
                    {
                        TB_Welcome.Text = "Good Night " + Environment.UserName;
                    }
                    else if (timenow >= 7 && timenow <= 10)
                    {
                        TB_Welcome.Text = "Good Morning " + Environment.UserName;
                    }
                    else if (timenow >= 11 && timenow <= 16)
                    {
                        TB_Welcome.Text = "Hello " + Environment.UserName;
                    }
                    else if (timenow >= 17 && timenow <= 21)
                    {
                        TB_Welcome.Text = "Good Evening " + Environment.UserName;
                    }
                    else if (timenow >= 22 && timenow <= 23)
                    {
                        TB_Welcome.Text = "Good Night " + Environment.UserName;
                    }
                }
                else
                {
                    // The designator comes from the current culture. If it is neither exactly "AM"
                    // nor "PM", neither branch runs and TB_Welcome keeps its previous text.
                    if (DateTime.Now.ToString("tt") == "AM")
                    {
                        Console.WriteLine("AM");

                        if (timenow >= 0 && timenow <= 6)
                        {
                            TB_Welcome.Text = "Good Night " + Environment.UserName;
                        }
                        else if (timenow >= 7 && timenow <= 10)
                        {
                            TB_Welcome.Text = "Good Morning " + Environment.UserName;
                        }
                        else if (timenow >= 11 && timenow <= 12)
                        {
                            TB_Welcome.Text = "Hello " + Environment.UserName;
                        }
                    }
                    else if (DateTime.Now.ToString("tt") == "PM")
                    {
                        Console.WriteLine("PM");

                        // In the PM branch the hour is still 12–23, so 3 PM arrives as 15 and
                        // falls in the "Hello" bucket.
                        if (timenow >= 12 && timenow <= 16)
                        {
                            TB_Welcome.Text = "Hello " + Environment.UserName;
                        }
                        else if (timenow >= 17 && timenow <= 21)
                        {
                            TB_Welcome.Text = "Good Evening " + Environment.UserName;
                        }
                        else if (timenow >= 22 && timenow <= 23)
                        {
                            TB_Welcome.Text = "Good Night " + Environment.UserName;
                        }
                    }
                    Console.WriteLine(timenow.ToString() + " Test");
                }
            }
        }

        /// <summary>
        /// Both lists are cleared first because the fill methods only append, and rbDashboard_Click
        /// calls this again to refresh.
        /// </summary>
        void Update()
        {
            tasks.Clear();
            events.Clear();
            GetDueTasksThisMonth();
            GetNextEvents();
        }


        /// <summary>
        /// Despite the name, no month limit is applied: each undone task with a date is copied into
        /// a new row. Future dates become green "due" rows and past dates become orange-red
        /// "overdue" rows. Tasks without a date give 0 from CheckDateIsInFuture and are left out.
        /// </summary>
        void GetDueTasksThisMonth()
        {
            foreach (DueTaskContext item in CalendarUtilities.GetUndoneTasks())
            {
                if (item.IsDone == false && CheckDateIsInFuture(item.DateTime) == 1)
                {
                    tasks.Add(new DueTaskContext()
                    {
                        Description = item.Description,
                        IsDone = item.IsDone,
                        NoteTypeUC = item.NoteTypeUC,
                        TreeNoteType = item.TreeNoteType,
                        TreeNoteName = item.TreeNoteName,
                        Task = item.Task,
                        Priority = item.Priority,
                        PageIndex = item.PageIndex,
                        DueStatus = "due",
                        NoteName = item.NoteName,
                        StatusBackground = System.Windows.Media.Brushes.SeaGreen,
                        GoToPageIndex = item.GoToPageIndex,
                        Height = 80,
                        Style = (Style)System.Windows.Application.Current.Resources["BdrBackground"],
                        DateTime = item.DateTime,
                        TimeVisible = Visibility.Visible,
                        GridRow = 1,
                        Location = item.Location
                    });
                }
                else
                {
                    // Reached for tasks that are done, undated or in the past; only undone past
                    // tasks pass this check.
                    if (item.IsDone == false && CheckDateIsInFuture(item.DateTime) == 2)
                    {
                        tasks.Add(new DueTaskContext()
                        {
                            Description = item.Description,
                            IsDone = item.IsDone,
                            NoteTypeUC = item.NoteTypeUC,
                            TreeNoteType = item.TreeNoteType,
                            TreeNoteName = item.TreeNoteName,
                            Task = item.Task,
                            Priority = item.Priority,
                            PageIndex = item.PageIndex,
                            DueStatus = "overdue",
                            NoteName = item.NoteName,
                            StatusBackground = System.Windows.Media.Brushes.OrangeRed,
                            GoToPageIndex = item.GoToPageIndex,
                            Height = 80,
                            Style = (Style)System.Windows.Application.Current.Resources["BdrBackground"],
                            DateTime = item.DateTime,
                            TimeVisible = Visibility.Visible,
                            GridRow = 1,
                            Location = item.Location
                        });
                    }
                }
            }

            // Sorting must come before AddDateItemsToTasks, because grouping only starts a new
            // header when the date differs from the previous row.
            tasks = tasks.OrderBy(o => o.DateTime).ToList();
            AddDateItemsToTasks();
            // Setting ItemsSource to null first makes the ListBox drop its old binding; the list
            // was also replaced by OrderBy, so the new instance has to be assigned.
            lbTasks.ItemsSource = null;
            lbTasks.ItemsSource = tasks;
        }

        /// <summary>
        /// Collects stored events whose end day is at or after the current moment, including the
        /// time of day. It then adds repeating events for each of the 31 days from today (offsets 0
        /// to 30), as returned by CalendarUtilities.GetRepeatedEventsOfDay.
        /// </summary>
        void GetNextEvents()
        {
            foreach (CalendarEventContext item in Utilities.calendarEvents)
            {
                if (CheckDateIsInFuture(item.DateDayEnd) == 1)
                {
                    events.Add(new CalendarEventDashboardContext()
                    {
                        EventTitle = item.EventTitle,
                        DateTimeStart = item.DateTimeStart,
                        DateTimeEnd = item.DateTimeEnd,
                        DateDayStart = item.DateDayStart,
                        DateDayEnd = item.DateDayEnd,
                        Description = item.Description,
                        IsTask = item.IsTask,
                        Location = item.Location,
                        OriginalIndex = item.OriginalIndex,
                        Repeat = item.Repeat,
                        LinkedNote = item.LinkedNote,
                        Style = (Style)System.Windows.Application.Current.Resources["BdrBackground"],
                        LocationVisible = Visibility.Visible,
                        Height = 80
                    });
                }
            }

            for (int i = 0; i < 31; i++)
            {
                foreach (var item in CalendarUtilities.GetRepeatedEventsOfDay(DateTime.Now.AddDays(i)))
                {
                    events.Add(new CalendarEventDashboardContext()
                    {
                        EventTitle = item.EventTitle,
                        DateTimeStart = item.DateTimeStart,
                        DateTimeEnd = item.DateTimeEnd,
                        DateDayStart = item.DateDayStart,
                        DateDayEnd = item.DateDayEnd,
                        Description = item.Description,
                        IsTask = item.IsTask,
                        Location = item.Location,
                        OriginalIndex = item.OriginalIndex,
                        Repeat = item.Repeat,
                        LinkedNote = item.LinkedNote,
                        Style = (Style)System.Windows.Application.Current.Resources["BdrBackground"],
                        LocationVisible = Visibility.Visible,
                        Height = 80
                    });
                }
            }

            // OrderBy is stable, so events with the same DateDayStart keep the order they were
            // added in.
            events = events.OrderBy(o => o.DateDayStart).ToList();
            AddDateItemsToEvents();
            lbEvents.ItemsSource = null;
            lbEvents.ItemsSource = events;
        }

        /// <summary>
        /// Dates are compared through ToShortDateString, which ignores the time of day. The first
        /// pass records the index of the first row of each new date, inserting at the front so
        /// indexes end up in descending order. The second pass inserts headers from the highest
        /// index down, so earlier insertions never shift indexes still to be used. For example,
        /// rows dated Mon, Mon, Tue record indexes 2 then 0; inserting at 2 and then at 0 gives
        /// header Mon, Mon, Mon, header Tue, Tue.
        /// </summary>
        void AddDateItemsToTasks()
        {
            List<int> taskIndexes = new List<int>();
            List<DateTime> taskDates = new List<DateTime>();
            // Starts at DateTime's default value, so the first row always opens a group; undated
            // tasks were already filtered out.
            DateTime oldDate = new DateTime();
            DateTime dueDate = DateTime.Now;

            for (int i = 0; i < tasks.Count; i++)
            {
                dueDate = tasks[i].DateTime;
                if (oldDate.ToShortDateString() != dueDate.ToShortDateString())
                {
                    oldDate = dueDate;
                    taskIndexes.Insert(0, i);
                    taskDates.Insert(0, dueDate);
                }
            }

            for (int i = 0; i < taskIndexes.Count; i++)
            {
                // Header rows use Height 55, the Bar style and GridRow 2, with the time hidden.
                // GoToPageIndex -1 is what lbTasks_SelectionChanged checks to ignore a click on a
                // header.
                tasks.Insert(taskIndexes[i],
                    new DueTaskContext()
                    {
                        Height = 55,
                        GoToPageIndex = -1,
                        StatusBackground = System.Windows.Media.Brushes.Transparent,
                        NoteName = "",
                        DueStatus = "",
                        Description = taskDates[i].ToShortDateString(),
                        DateTime = taskDates[i],
                        Style = (Style)System.Windows.Application.Current.Resources["Bar"],
                        TimeVisible = Visibility.Collapsed,
                        GridRow = 2
                    });
            }
        }

        /// <summary>
        /// Same two-pass grouping as AddDateItemsToTasks, keyed on DateDayStart; headers are
        /// inserted from the highest index down.
        /// </summary>
        void AddDateItemsToEvents()
        {
            List<int> eventIndexes = new List<int>();
            List<DateTime> eventDates = new List<DateTime>();
            DateTime oldDate = new DateTime();
            DateTime dayStart = DateTime.Now;

            for (int i = 0; i < events.Count; i++)
            {
                dayStart = events[i].DateDayStart;
                if (oldDate.ToShortDateString() != dayStart.ToShortDateString())
                {
                    oldDate = dayStart;
                    eventIndexes.Insert(0, i);
                    eventDates.Insert(0, dayStart);
                }
            }

            for (int i = 0; i < eventIndexes.Count; i++)
            {
                // Event headers are marked only by Height 55, which lbEvents_SelectionChanged
                // checks, so real event rows must keep a different height (they use 80).
                events.Insert(eventIndexes[i],
                    new CalendarEventDashboardContext()
                    {
                        Description = eventDates[i].ToShortDateString(),
                        Style = (Style)System.Windows.Application.Current.Resources["Bar"],
                        DateDayStart = eventDates[i],
                        DateDayEnd = eventDates[i],
                        DateTimeStart = eventDates[i],
                        DateTimeEnd = eventDates[i],
                        Height = 55,
                        LocationVisible = System.Windows.Visibility.Collapsed,
                        GridRow = 2,
                        FontSize = 16
                    });
            }
        }

        /// <summary>
        /// Returns 0 for the default DateTime, meaning no date set; 1 for a date at or after now; 2
        /// for a date before now. Each call reads DateTime.Now again.
        /// </summary>
        int CheckDateIsInFuture(DateTime taskDate)
        {
            DateTime noDate = new DateTime(1, 1, 1, 0, 0, 0);
            DateTime now = DateTime.Now;
            if (taskDate == noDate)
            {
                return 0;
            }
            if (taskDate >= now)
            {
                return 1;
            }
            if (taskDate < now)
            {
                return 2;
            }
            return 0;
        }

        private void lbTasks_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Header rows have GoToPageIndex -1 and are ignored here. The note is found by name,
            // and a negative index from GetNoteIndex means it was not found.
            if (lbTasks.SelectedIndex >= 0 && tasks[lbTasks.SelectedIndex].GoToPageIndex >= 0)
            {
                int index = NoteManagement.GetNoteIndex(tasks[lbTasks.SelectedIndex].NoteName);

                if (index >= 0)
                {
                    Utilities.currentNotesIndex = index;
                    Utilities.listNotes[Utilities.currentNotesIndex].PageIndex = tasks[lbTasks.SelectedIndex].GoToPageIndex;

                    // Only notes of type Tasks are opened from this list; for other types the
                    // current note index and page are still updated, but the page does not
                    // navigate.
                    if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Tasks)
                    {
                        // The note's folder file is prepared before the editor page is created.
                        DataHandler.CreateNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name, Utilities.listNotes[Utilities.currentNotesIndex].Type);
                        NavigationService.Content = new EditTasks();
                        return;
                    }
                }
            }
        }

        private void rbWorkspaces_Click(object sender, RoutedEventArgs e)
        {
            // Replaces this page's content with the notes page.
            NavigationService.Content = new Notes();
        }

        /// <summary>
        /// Rebuilds both lists from current data without rerunning the greeting.
        /// </summary>
        private void rbDashboard_Click(object sender, RoutedEventArgs e)
        {
            Update();
        }

        private void WhatsNew_Btn_Click(object sender, RoutedEventArgs e)
        {
            // UseShellExecute must be true so the URL goes to the shell's default handler instead
            // of being started as an executable.
            ProcessStartInfo psi = new ProcessStartInfo("https://changelogs.example/changelogs?app=Notivity-Classic")
            {
                UseShellExecute = true
            };
            Process.Start(psi);
        }

        private void lbEvents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbEvents.SelectedIndex >= 0)
            {
                CalendarEventDashboardContext context = events[lbEvents.SelectedIndex];
                // Date header rows have Height 55 and open nothing.
                if (context.Height != 55)
                {
                    // An event counts as linked only when LinkedNote.Name is non-empty; otherwise
                    // an error box is shown.
                    if (string.IsNullOrEmpty(context.LinkedNote.Name) == false)
                    {
                        GoToLink(events[lbEvents.SelectedIndex]);
                    }
                    else
                    {
                        new TellBox("This event has no link to a note!", "Error").ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Three routes: task events use OriginalIndex directly as the index into
        /// Utilities.listNotes; other internal notes are found by name and opened in the editor for
        /// their type (Tasks, Text or Draw); website and file links are handed to the shell by
        /// name.
        /// </summary>
        void GoToLink(CalendarEventContext context)
        {
            if (context.IsTask == true)
            {
                if (context.OriginalIndex >= 0)
                {
                    int index = context.OriginalIndex;
                    if (index >= 0)
                    {
                        // Sets the shared current-note index and page before navigating, since the
                        // editor page reads them when it is created.
                        Utilities.currentNotesIndex = index;
                        Utilities.listNotes[Utilities.currentNotesIndex].PageIndex = context.LinkedNote.PageIndex;

                        if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Tasks)
                        {
                            DataHandler.CreateNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name, Utilities.listNotes[Utilities.currentNotesIndex].Type);
                            NavigationService.Content = new EditTasks();
                            return;
                        }
                    }
                }
            }
            else
            {
                // Website and File links point outside the note list, so they skip the note lookup
                // and go to the shell branch below.
                if (context.LinkedNote.Type != NoteTypes.Website && context.LinkedNote.Type != NoteTypes.File)
                {
                    int index = NoteManagement.GetNoteIndex(context.LinkedNote.Name);

                    if (index >= 0)
                    {
                        Utilities.currentNotesIndex = index;
                        Utilities.listNotes[Utilities.currentNotesIndex].PageIndex = context.LinkedNote.PageIndex;

                        if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Tasks)
                        {
                            DataHandler.CreateNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name, Utilities.listNotes[Utilities.currentNotesIndex].Type);
                            NavigationService.Content = new EditTasks();
                            return;
                        }
                        else if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Text)
                        {
                            DataHandler.CreateNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name, Utilities.listNotes[Utilities.currentNotesIndex].Type);
                            NavigationService.Content = new EditText();
                            return;
                        }
                        else if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Draw)
                        {
                            DataHandler.CreateNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name, Utilities.listNotes[Utilities.currentNotesIndex].Type);
                            NavigationService.Content = new EditDrawing();
                            return;
                        }
                        else
                        {
                            // Notes of any other type are selected but not opened.
                            return;
                        }
                    }
                }
                else
                {
                    if (context.LinkedNote.Type == NoteTypes.Website)
                    {
                        try
                        {
                            // The link's Name is passed to the shell as a URL, which opens it with
                            // the default handler.
                            ProcessStartInfo psi = new ProcessStartInfo(context.LinkedNote.Name)
                            {
                                UseShellExecute = true
                            };
                            Process.Start(psi);
                        }
                        catch (Exception e)
                        {
                            // A failed launch, such as an invalid address, is reported in a dialog
                            // instead of being thrown.
                            new TellBox(e.Message ?? "", "Error").ShowDialog();
                        }
                    }
                    else if (context.LinkedNote.Type == NoteTypes.File)
                    {
                        try
                        {
                            // For file links, the Name is treated as a path and opened with the
                            // application associated with it.
                            ProcessStartInfo psi = new ProcessStartInfo(context.LinkedNote.Name)
                            {
                                UseShellExecute = true
                            };
                            Process.Start(psi);
                        }
                        catch (Exception e)
                        {
                            new TellBox(e.Message ?? "", "Error").ShowDialog();
                        }
                    }
                }
            }
        }
    }
}
