/*
 * Drives a month-view planner page: it builds a 42-cell grid of days starting on Monday, attaches
 * each day's events, tasks and repeated events, and shows the selected day's entries in a side
 * list. Events are created, edited and deleted through an overlay dialog that writes to the shared
 * Utilities.calendarEvents list, saves it through DataHandler.SaveEvents and then rebuilds the
 * grid with UpdateCalendar. An event that spans several days is stored as one entry per covered
 * day, each with its own day window. Each list entry's OriginalIndex is the link back to its
 * stored entry, and edit and delete depend on it. A linked note, web link or file can be attached
 * to an event and later opened with GoToLink.
 */
using System.Windows;
using System.Windows.Controls;
using RaltaRo.ListContent;
using System.Diagnostics;
using RaltaRo.Controller;
using Microsoft.Win32;
namespace RaltaRo
{
    /// <summary>
    /// Interaktionslogik für CalendarPage.xaml
    /// </summary>
    public partial class CalendarPage : Page
    {
        /// <summary>
        /// True while the add dialog is editing an existing event; SaveEventBtn_Click uses it to
        /// choose between adding and replacing, and closing the dialog resets it.
        /// </summary>
        bool isEdit;
        /// <summary>
        /// The 42 cells of the current grid, in display order, so an LBDays index maps straight to
        /// a cell; ShowMonth clears and refills this same list instance.
        /// </summary>
        List<Day> dayList = new();
        /// <summary>
        /// The selected day's entries sorted by day end, bound to lbEvents, so an lbEvents index is
        /// also an index into this list.
        /// </summary>
        List<CalendarEventContext> calendarEvents = new();
        /// <summary>
        /// Month currently on screen; the navigation buttons and UpdateCalendar compute their
        /// targets from it.
        /// </summary>
        Month shownMonth = new(DateTime.Now.Year, DateTime.Now.Month);
        /// <summary>
        /// Position in Utilities.calendarEvents of the entry being edited, or -1 when no edit is
        /// active.
        /// </summary>
        int editIndex = -1;
        /// <summary>
        /// Grid cell of today, or -1 when today is not inside the shown month.
        /// </summary>
        int todayIndex = -1;
        /// <summary>
        /// Whether the events column is expanded; it starts true because the column opens at full
        /// width.
        /// </summary>
        bool isOpen = true;

        /// <summary>
        /// Fills the grid for the current month first, then makes sure the workspace used by the
        /// note-adding buttons exists, registering it in Utilities.listNotePads if
        /// WorkspaceController does not report it.
        /// </summary>
        public CalendarPage()
        {
            InitializeComponent();
            MainWindow.UpdateTitle("Notivity Classic - Planner");

            // Setting LBDays.SelectedIndex inside ShowMonth raises LBDays_SelectionChanged, so
            // today's events are already listed when the page opens.
            ShowMonth(DateTime.Now.Year, DateTime.Now.Month);

            if (!WorkspaceController.TestIfWorkspaceExists("EventNotes"))
            {
                NB_Content nB_Content = new()
                {
                    Name = "EventNotes",
                    Date = DateTime.Now
                };
                Utilities.listNotePads.Add(nB_Content);
            }
        }

        /// <summary>
        /// Rebuilds the whole grid for one month: it computes the Monday-first offset, fills the
        /// weekday headers, and creates 42 Day cells covering six full weeks, with days outside the
        /// month greyed and disabled.
        /// </summary>
        private void ShowMonth(int year, int month)
        {
            shownMonth = new(year, month);

            //Current YearMonth
            TB_YearMonth.Text = shownMonth.ToString();
            // The first element of shownMonth.Days anchors every cell date as first.AddDays(i).
            IEnumerable<DateTime> allinmonth = shownMonth.Days;

            DateTime first = allinmonth.First();
            // Converts .NET's Sunday=0 numbering to a Monday-first column: Sunday gives (0+6)%7 =
            // 6 and Monday gives 0. For example, a month starting on a Wednesday (3) gives offset
            // 2, so the grid opens with that week's Monday and Tuesday from the previous month.
            int offset = ((int)first.DayOfWeek + 6) % 7;
            string[] DoW = System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.DayNames;
            // DayNames starts with Sunday, so the first name is moved to the end to match the
            // Monday-first columns.
            DoW = DoW.Skip(1).Concat(DoW.Take(1)).ToArray();
            dayName0.Text = DoW[0];
            dayName1.Text = DoW[1];
            dayName2.Text = DoW[2];
            dayName3.Text = DoW[3];
            dayName4.Text = DoW[4];
            dayName5.Text = DoW[5];
            dayName6.Text = DoW[6];
            // Starts at -1 and is incremented before use, so it equals the zero-based cell
            // position that todayIndex records.
            int dayIndex = -1;
            todayIndex = -1;
            dayList.Clear();
            CalendarThemeColors calendarThemeColors = Themes.GetCalendarThemeColors();
            // The loop always runs exactly 42 times; with offset 2, i goes from -2 to 39, and the
            // six rows fit any month length.
            for (int i = -offset; i < 42 - offset; i++)
            {
                dayIndex++;
                // Merges the three sources of a day's entries, plain events, task entries and
                // repeated events, into one list.
                List<CalendarEventContext> events = CalendarUtilities.GetEventsOfDay(first.AddDays(i));
                foreach (CalendarEventContext item in CalendarUtilities.GetTaskOfDay(first.AddDays(i)))
                {
                    events.Add(item);
                }
                foreach (CalendarEventContext item in CalendarUtilities.GetRepeatedEventsOfDay(first.AddDays(i)))
                {
                    events.Add(item);
                }
                // Sorting by DateDayEnd gives the order within each day cell.
                events = [.. events.OrderBy(o => o.DateDayEnd)];
                // Only days inside the shown month are enabled; leading and trailing days of
                // neighbouring months still carry their events but use the disabled colours.
                if (first.AddDays(i).Date.Month == shownMonth.MonthOfYear)
                {
                    // Today is found by comparing short date strings in the current culture, which
                    // ignores the time of day.
                    if (first.AddDays(i).Date.ToShortDateString() == DateTime.Now.ToShortDateString())
                    {

                        dayList.Add(new Day()
                        {
                            DayInMonth = first.AddDays(i).Day,
                            DayOfWeek = first.AddDays(i).DayOfWeek.ToString(),
                            BgBrush = calendarThemeColors.TodayColor,
                            FgBrush = calendarThemeColors.Foreground,
                            IsEnabled = true,
                            DateTime = first.AddDays(i).Date,
                            CalendarEvents = events
                        });
                        // Recorded only for in-month cells, so today shown as a neighbouring-month
                        // day leaves todayIndex at -1.
                        todayIndex = dayIndex;
                    }
                    else
                    {
                        dayList.Add(new Day()
                        {
                            DayInMonth = first.AddDays(i).Day,
                            DayOfWeek = first.AddDays(i).DayOfWeek.ToString(),
                            BgBrush = calendarThemeColors.ActiveColor,
                            FgBrush = calendarThemeColors.Foreground,
                            IsEnabled = true,
                            DateTime = first.AddDays(i).Date,
                            CalendarEvents = events
                        });
                    }
                }
                else
                {
                    dayList.Add(new Day()
                    {
                        DayInMonth = first.AddDays(i).Day,
                        DayOfWeek = first.AddDays(i).DayOfWeek.ToString(),
                        BgBrush = calendarThemeColors.DisabledColor,
                        FgBrush = calendarThemeColors.DisabledForeground,
                        IsEnabled = false,
                        DateTime = first.AddDays(i).Date,
                        CalendarEvents = events
                    });
                }
            }
            // dayList is the same instance each time, so the binding is cleared first to make the
            // ListBox pick up the refilled contents.
            LBDays.ItemsSource = null;
            LBDays.ItemsSource = dayList;
            // Selects today when it is on screen; -1 clears the selection instead.
            LBDays.SelectedIndex = todayIndex;
        }

        /// <summary>
        /// Moves to the month before the shown one; any exception from the month calculation is
        /// shown in a dialog.
        /// </summary>
        private void previosMonthBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowMonth(shownMonth.PreviousMonth.Year, shownMonth.PreviousMonth.MonthOfYear);
            }
            catch (Exception ex)
            {
                _ = new TellBox(ex.Message, "Error").ShowDialog();
            }
        }

        /// <summary>
        /// Moves to the month after the shown one, with the same error dialog as the previous-month
        /// handler.
        /// </summary>
        private void nextMonthBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowMonth(shownMonth.NextMonth.Year, shownMonth.NextMonth.MonthOfYear);
            }
            catch (Exception ex)
            {
                _ = new TellBox(ex.Message, "Error").ShowDialog();
            }
        }

        private void currentMonthBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowMonth(DateTime.Now.Year, DateTime.Now.Month);
        }

        private void jumpToMonthBtn_Click(object sender, RoutedEventArgs e)
        {
            jumpToDialog.Visibility = Visibility.Visible;
        }

        private void closeJumpToDialog_Click(object sender, RoutedEventArgs e)
        {
            jumpToDialog.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Parses the month and year typed into the jump dialog; non-numeric input throws, and the
        /// exception message is shown in a dialog.
        /// </summary>
        private void JumpToBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int month = Convert.ToInt32(TBMonth.Text);
                int year = Convert.ToInt32(TBYear.Text);
                // Accepts months 1 to 12 and any positive year; only a valid entry closes the
                // dialog and clears both boxes, so wrong input stays visible for correction.
                if (year > 0 && month > 0 && month <= 12)
                {
                    ShowMonth(year, month);
                    jumpToDialog.Visibility = Visibility.Collapsed;
                    TBMonth.Text = string.Empty;
                    TBYear.Text = string.Empty;
                }
                else
                {
                    _ = new TellBox("You made an incorrect entry.", "Error").ShowDialog();
                }
            }
            catch (Exception ex)
            {
                _ = new TellBox(ex.Message, "Error").ShowDialog();
            }
        }

        /// <summary>
        /// Shows the selected cell's distance from today, its date and its sorted entries, and
        /// widens the events column if it was collapsed.
        /// </summary>
        private void LBDays_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LBDays.SelectedIndex >= 0)
            {
                // Today at midnight, so the difference counts whole days; a cell three days before
                // today shows "-3 Days".
                DateTime currentDay = new(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                TimeSpan ts = dayList[LBDays.SelectedIndex].DateTime - currentDay;
                TB_DaysToDate.Text = $"{ts.Days} Days";
                TB_CurrentDay.Text = dayList[LBDays.SelectedIndex].DateTime.ToShortDateString();
                // The sorted copy becomes calendarEvents, which keeps the lbEvents indices and the
                // indices used by the event buttons in step.
                calendarEvents = dayList[LBDays.SelectedIndex].CalendarEvents.OrderBy(o=> o.DateDayEnd).ToList();
                // Cleared before reassigning so the list always rebinds to the new copy.
                lbEvents.ItemsSource = null;
                lbEvents.ItemsSource = calendarEvents;
                if (ColumnEvents.Width != new GridLength(350))
                {
                    ColumnEvents.Width = new GridLength(350);
                }
            }
        }

        /// <summary>
        /// Toggles the events column between 350 and 45 pixels wide; selecting a day reopens it to
        /// 350 without changing isOpen.
        /// </summary>
        private void eventsBtn_Click(object sender, RoutedEventArgs e)
        {
            isOpen = !isOpen;
            if (isOpen)
            {
                ColumnEvents.Width = new GridLength(350);
            }
            else
            {
                ColumnEvents.Width = new GridLength(45);
            }
        }

        /// <summary>
        /// Opens the detail view for the clicked entry, looked up at the same index in
        /// calendarEvents.
        /// </summary>
        private void lbEvents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbEvents.SelectedIndex >= 0)
            {
                ShowEventInfos(calendarEvents[lbEvents.SelectedIndex]);
            }
        }

        /// <summary>
        /// Opens the dialog in add mode and points both date pickers at the 15th of the shown
        /// month, so the picker calendars open on the month being viewed.
        /// </summary>
        private void addEventBtn_Click(object sender, RoutedEventArgs e)
        {
            addEventDialog.Visibility = Visibility.Visible;
            EventAddText.Text = "Add Event";
            // Month is deconstructed into its year and month number.
            var (year, month) = shownMonth;
            DateTime defaultDay = new(year, month, 15);
            VonDate.DisplayDate = defaultDay;
            BisDate.DisplayDate = defaultDay;
            UpdateChooseComboBox();
        }

        /// <summary>
        /// Rebuilds the linked-note choices while keeping item 0, so a combo index n of 1 or more
        /// maps to Utilities.listNotes[n - 1]; GetLinkedNote and
        /// CB_ChooseLinkedNote_SelectionChanged both rely on this offset.
        /// </summary>
        private void UpdateChooseComboBox()
        {
            // Item 0 is selected before the others are removed.
            CB_ChooseLinkedNote.SelectedIndex = 0;
            while (CB_ChooseLinkedNote.Items.Count > 1)
            {
                CB_ChooseLinkedNote.Items.RemoveAt(1);
            }
            foreach (NotesContent item in Utilities.listNotes)
            {
                CB_ChooseLinkedNote.Items.Add(item.Name);
            }
        }

        /// <summary>
        /// Hides the dialog and leaves edit mode, so the next save adds a new event.
        /// </summary>
        private void closeAddEventDialog_Click(object sender, RoutedEventArgs e)
        {
            addEventDialog.Visibility = Visibility.Collapsed;
            isEdit = false;
            editIndex = -1;
        }

        /// <summary>
        /// Validates the dialog, builds one or more CalendarEventContext entries, stores them in
        /// Utilities.calendarEvents, saves the list, clears the form and rebuilds the grid.
        /// </summary>
        private void SaveEventBtn_Click(object sender, RoutedEventArgs e)
        {
            // Title, start date and end date are mandatory; otherwise only the fill-in message is
            // shown.
            if (!string.IsNullOrEmpty(EventTitleTB.Text)
                && !string.IsNullOrEmpty(VonDate.Text)
                 && !string.IsNullOrEmpty(BisDate.Text))
            {
                bool isParsed = true;
                DateTime startTime = new();
                DateTime endTime = new();
                try
                {
                    // Date and time text are joined and parsed in the current culture; a parse
                    // failure sets isParsed to false, which ends in the error-message branch
                    // below.
                    startTime = DateTime.Parse(VonDate.Text + " " + VonTime.Text);
                    endTime = DateTime.Parse(BisDate.Text + " " + BisTime.Text);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    isParsed = false;
                }

                // isSuccess is false only when the link tab index is outside 0 to 3; the edit
                // branch requires it, the add branch does not.
                NotesContent notesContent = GetLinkedNote(out bool isSuccess);

                // Add mode: the end must not be before the start.
                if (endTime >= startTime && isParsed && !isEdit)
                {
                    // Start and end on the same calendar day give a single entry whose day window
                    // equals the event's own times.
                    if (startTime.ToShortDateString() == endTime.ToShortDateString())
                    {
                        Utilities.calendarEvents.Add(new CalendarEventContext()
                        {
                            DateTimeStart = startTime,
                            DateTimeEnd = endTime,
                            DateDayStart = startTime,
                            DateDayEnd = endTime,
                            Description = DescriptionTB.Text,
                            EventTitle = EventTitleTB.Text,
                            IsTask = false,
                            Location = LocationTB.Text,
                            Repeat = CHB_Repeat.IsChecked.Value,
                            LinkedNote = notesContent
                        });
                    }
                    else
                    {
                        //Calculate the Days because the overlapping
                        TimeSpan ts = endTime.Date - startTime.Date;
                        // Whole calendar days between the two dates; the loop makes days + 1
                        // entries, so an event from one day to two days later is stored as three
                        // entries, each with the full start and end in DateTimeStart and
                        // DateTimeEnd.
                        int days = ts.Days;
                        for (int i = 0; i < days + 1; i++)
                        {
                            if (i == 0)
                            {
                                // Subtracting the start time plus one minute and adding a day
                                // gives 23:59 of the start day. For a start at 14:30:00, 14:30
                                // minus 14:31 lands on 23:59 of the previous day, and one more day
                                // gives 23:59 of the start day, so the first entry runs from 14:30
                                // to 23:59.
                                TimeSpan sDays = new(startTime.Hour, startTime.Minute + 1, startTime.Second);
                                Utilities.calendarEvents.Add(new CalendarEventContext()
                                {
                                    DateTimeStart = startTime,
                                    DateTimeEnd = endTime,
                                    DateDayStart = startTime,
                                    DateDayEnd = startTime.Subtract(sDays).AddDays(1),
                                    Description = DescriptionTB.Text,
                                    EventTitle = EventTitleTB.Text,
                                    IsTask = false,
                                    Location = LocationTB.Text,
                                    Repeat = CHB_Repeat.IsChecked.Value,
                                    LinkedNote = notesContent
                                });
                            }
                            else if (i == days)
                            {
                                // Subtracting the end's own time of day gives midnight of the end
                                // day, so the last entry runs from 00:00 to the real end time.
                                TimeSpan sDays = new(endTime.Hour, endTime.Minute, endTime.Second);
                                Utilities.calendarEvents.Add(new CalendarEventContext()
                                {
                                    DateTimeStart = startTime,
                                    DateTimeEnd = endTime,
                                    DateDayStart = endTime.Subtract(sDays),
                                    DateDayEnd = endTime,
                                    Description = DescriptionTB.Text,
                                    EventTitle = EventTitleTB.Text,
                                    IsTask = false,
                                    Location = LocationTB.Text,
                                    Repeat = CHB_Repeat.IsChecked.Value,
                                    LinkedNote = notesContent
                                });
                            }
                            else
                            {
                                // For a middle day i, start minus its time of day is midnight of
                                // the start day, and adding i gives that day's 00:00. The end uses
                                // one extra minute and i + 1, which gives 23:59 of the same day.
                                // For example, with a start at 14:30, i = 1 covers the second day
                                // from 00:00 to 23:59.
                                TimeSpan sDays = new(startTime.Hour, startTime.Minute, startTime.Second);
                                TimeSpan eDays = new(startTime.Hour, startTime.Minute + 1, startTime.Second);
                                Utilities.calendarEvents.Add(new CalendarEventContext()
                                {
                                    DateTimeStart = startTime,
                                    DateTimeEnd = endTime,
                                    DateDayStart = startTime.Subtract(sDays).AddDays(i),
                                    DateDayEnd = startTime.Subtract(eDays).AddDays(i + 1),
                                    Description = DescriptionTB.Text,
                                    EventTitle = EventTitleTB.Text,
                                    IsTask = false,
                                    Location = LocationTB.Text,
                                    Repeat = CHB_Repeat.IsChecked.Value,
                                    LinkedNote = notesContent
                                });
                            }
                        }
                    }
                    // The form is cleared only after a successful add, so a rejected entry keeps
                    // the user's input.
                    EventTitleTB.Text = "";
                    DescriptionTB.Text = "";
                    LocationTB.Text = "";
                    VonDate.Text = "";
                    BisDate.Text = "";
                    TB_WebLink.Text = "";
                    TB_FileLink.Text = "";
                    CHB_Repeat.IsChecked = false;
                    // The whole list is saved before the grid is rebuilt from it.
                    DataHandler.SaveEvents(Utilities.calendarEvents);
                    addEventDialog.Visibility = Visibility.Collapsed;
                    UpdateCalendar();
                }
                else if (endTime >= startTime && isParsed && isEdit && editIndex >= 0 && isSuccess)
                {
                    try
                    {
                        endTime = DateTime.Parse(BisDate.Text + " " + BisTime.Text);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                    // An edit is saved as a single entry whose day window equals the full start
                    // and end, even when they fall on different days.
                    CalendarEventContext calendarEvent = new()
                    {
                        DateTimeStart = startTime,
                        DateTimeEnd = endTime,
                        DateDayStart = startTime,
                        DateDayEnd = endTime,
                        Description = DescriptionTB.Text,
                        EventTitle = EventTitleTB.Text,
                        IsTask = false,
                        Location = LocationTB.Text,
                        Repeat = CHB_Repeat.IsChecked.Value,
                        LinkedNote = notesContent
                    };
                    // Replaces the entry in place, so the positions of all other entries are
                    // unchanged.
                    Utilities.calendarEvents[editIndex] = calendarEvent;
                    EventTitleTB.Text = "";
                    DescriptionTB.Text = "";
                    LocationTB.Text = "";
                    VonDate.Text = "";
                    BisDate.Text = "";
                    TB_WebLink.Text = "";
                    TB_FileLink.Text = "";
                    CHB_Repeat.IsChecked = false;
                    DataHandler.SaveEvents(Utilities.calendarEvents);
                    addEventDialog.Visibility = Visibility.Collapsed;
                    UpdateCalendar();
                    // Leaves edit mode only after the save has gone through; a rejected edit stays
                    // in edit mode.
                    isEdit = false;
                    editIndex = -1;
                }
                else
                {
                    TellBox tellBox = new("The end date must be greater than the start date.", "Error!");
                    _ = tellBox.ShowDialog();
                }
            }
            else
            {
                TellBox tellBox = new("Make sure that you have filled in all mandatory fields.", "Error!");
                _ = tellBox.ShowDialog();
            }
        }

        /// <summary>
        /// Builds the link for an event from the active link tab: 0 is a note from the combo box, 1
        /// a web link, and 2 or 3 a file path. When the tab has no usable input, an empty
        /// NotesContent is returned and success is still true.
        /// </summary>
        private NotesContent GetLinkedNote(out bool success)
        {
            NotesContent notesContent = new();
            success = false;
            if (TC_LinkS.SelectedIndex == 0)
            {
                if (CB_ChooseLinkedNote.SelectedIndex >= 1)
                {
                    notesContent.Name = CB_ChooseLinkedNote.Text;
                    // Subtracting one skips the combo box's fixed first item kept by
                    // UpdateChooseComboBox.
                    notesContent.Type = Utilities.listNotes[CB_ChooseLinkedNote.SelectedIndex - 1].Type;
                    notesContent.TypeIcon = Utilities.listNotes[CB_ChooseLinkedNote.SelectedIndex - 1].TypeIcon;
                    // The chosen page of the note is stored so GoToLink can reopen that page.
                    notesContent.PageIndex = CB_ChoosePage.SelectedIndex;
                    success = true;
                }
                else
                {
                    success = true;
                }
            }
            else if (TC_LinkS.SelectedIndex == 1)
            {
                if (TB_WebLink.Text.Contains("http://") || TB_WebLink.Text.Contains("https://"))
                {
                    notesContent.Name = TB_WebLink.Text;
                    notesContent.Type = NoteTypes.Website;
                    notesContent.TypeIcon = "\uf1eb";
                    success = true;
                }
                else
                {
                    success = true;
                }
            }
            else if (TC_LinkS.SelectedIndex == 2 || TC_LinkS.SelectedIndex == 3)
            {
                if (!string.IsNullOrEmpty(TB_FileLink.Text))
                {
                    notesContent.Name = TB_FileLink.Text;
                    notesContent.Type = NoteTypes.File;
                    notesContent.TypeIcon = "\uf56e";
                    success = true;
                }
                else
                {
                    success = true;
                }
            }
            return notesContent;
        }

        private void eventViewClose_Click(object sender, RoutedEventArgs e)
        {
            EventView.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Switches the dialog to edit mode for the selected entry, copying its fields into the
        /// form and choosing the link tab that matches its link type.
        /// </summary>
        private void editEventBtn_Click(object sender, RoutedEventArgs e)
        {
            if (lbEvents.SelectedIndex < 0)
            {
                return;
            }
            addEventDialog.Visibility = Visibility.Visible;
            isEdit = true;
            // OriginalIndex points into Utilities.calendarEvents, which SaveEventBtn_Click later
            // overwrites at this index.
            editIndex = calendarEvents[lbEvents.SelectedIndex].OriginalIndex;
            EventAddText.Text = "Edit " + calendarEvents[lbEvents.SelectedIndex].EventTitle;
            EventView.Visibility = Visibility.Collapsed;
            // The entry is read before the list selection is cleared at the end of this method,
            // since clearing it resets SelectedIndex to -1.
            CalendarEventContext context = calendarEvents[lbEvents.SelectedIndex];
            EventTitleTB.Text = context.EventTitle;
            DescriptionTB.Text = context.Description;
            LocationTB.Text = context.Location;
            VonDate.Text = context.DayStartDateString;
            VonTime.Text = context.DayStartTimeString;
            BisDate.Text = context.DayEndDateString;
            BisTime.Text = context.DayEndTimeString;
            CHB_Repeat.IsChecked = context.Repeat;
            // Same rebuild as UpdateChooseComboBox, so the note names are current before the
            // linked note name is written into the combo box.
            CB_ChooseLinkedNote.SelectedIndex = 0;
            while (CB_ChooseLinkedNote.Items.Count > 1)
            {
                CB_ChooseLinkedNote.Items.RemoveAt(1);
            }
            foreach (NotesContent item in Utilities.listNotes)
            {
                CB_ChooseLinkedNote.Items.Add(item.Name);
            }
            // Website and file links fill their text boxes; links to task, text or drawing notes
            // are selected in the combo box by name.
            if (context.LinkedNote.Type == NoteTypes.File)
            {
                TB_FileLink.Text = context.LinkedNote.Name;
                TC_LinkS.SelectedIndex = 2;
            }
            else if (context.LinkedNote.Type == NoteTypes.Website)
            {
                TB_WebLink.Text = context.LinkedNote.Name;
                TC_LinkS.SelectedIndex = 1;
            }
            else if (context.LinkedNote.Type == NoteTypes.Tasks
                || context.LinkedNote.Type == NoteTypes.Text
                || context.LinkedNote.Type == NoteTypes.Draw)
            {
                CB_ChooseLinkedNote.Text = context.LinkedNote.Name;
                TC_LinkS.SelectedIndex = 0;
            }
            lbEvents.UnselectAll();
        }

        /// <summary>
        /// Removes the stored entry behind the selected list item by its OriginalIndex, rebuilds
        /// the grid and saves the list.
        /// </summary>
        private void deleteEventBtn_Click(object sender, RoutedEventArgs e)
        {
            if (lbEvents.SelectedIndex >= 0)
            {
                // Only the one stored entry at that index is removed; for a multi-day event, the
                // entries for its other days are separate list items.
                Utilities.calendarEvents.RemoveAt(calendarEvents[lbEvents.SelectedIndex].OriginalIndex);
                UpdateCalendar();
                lbEvents.UnselectAll();
                DataHandler.SaveEvents(Utilities.calendarEvents);
                EventView.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Fills the detail view. Task entries are read-only here, so edit and delete are disabled,
        /// while events enable both and hide the link panel when they carry no complete link.
        /// </summary>
        private void ShowEventInfos(CalendarEventContext context)
        {
            EventView.Visibility = Visibility.Visible;
            linkSP.Visibility = Visibility.Visible;
            tbEventTitle.Text = context.EventTitle;
            tbEventDescription.Text = context.Description;
            tbEventLocation.Text = context.Location;
            tbEventStart.Text = context.DateTimeStart.ToString();
            tbEventEnd.Text = context.DateTimeEnd.ToString();
            if (context.IsTask)
            {
                tbEventType.Text = "Task";
                editEventBtn.IsEnabled = false;
                deleteEventBtn.IsEnabled = false;
                viewLinkName.Text = context.LinkedNote.Name;
                viewLinkType.Text = context.LinkedNote.Type.ToString();
                viewLinkIcon.Text = context.LinkedNote.TypeIcon;
            }
            else
            {
                tbEventType.Text = "Event";
                editEventBtn.IsEnabled = true;
                deleteEventBtn.IsEnabled = true;
                // A link needs a type other than None plus a name and an icon; if any of these is
                // missing, the panel is collapsed and the method returns early.
                if (context.LinkedNote.Type == NoteTypes.None
                    || string.IsNullOrEmpty(context.LinkedNote.Name)
                    || string.IsNullOrEmpty(context.LinkedNote.TypeIcon))
                {
                    linkSP.Visibility = Visibility.Collapsed;
                    return;
                }
                viewLinkName.Text = context.LinkedNote.Name;
                viewLinkType.Text = context.LinkedNote.Type.ToString();
                viewLinkIcon.Text = context.LinkedNote.TypeIcon;
            }
        }

        /// <summary>
        /// Redraws the current month so changes in Utilities.calendarEvents appear in the grid.
        /// </summary>
        private void UpdateCalendar()
        {
            ShowMonth(shownMonth.Year, shownMonth.MonthOfYear);
        }

        private void goToBtn_Click(object sender, RoutedEventArgs e)
        {
            if (lbEvents.SelectedIndex >= 0)
            {
                GoToLink(calendarEvents[lbEvents.SelectedIndex]);
            }
        }

        /// <summary>
        /// Follows an entry's link: notes are opened in their editor page, and web links and files
        /// are handed to the operating system's shell.
        /// </summary>
        private void GoToLink(CalendarEventContext context)
        {
            if (context.IsTask)
            {
                // For task entries, OriginalIndex is used directly as the position in
                // Utilities.listNotes, and only a task note is opened this way.
                if (context.OriginalIndex >= 0)
                {
                    int index = context.OriginalIndex;
                    if (index >= 0)
                    {
                        Utilities.currentNotesIndex = index;
                        // The stored page index is copied to the note before navigating, so the
                        // editor opens at the linked page.
                        Utilities.listNotes[Utilities.currentNotesIndex].PageIndex = context.LinkedNote.PageIndex;
                        if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Tasks)
                        {
                            // The note's folder and file are created before the editor page opens
                            // it.
                            DataHandler.CreateNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name
                                , Utilities.listNotes[Utilities.currentNotesIndex].Type);

                            NavigationService.Content = new EditTasks();
                            return;

                        }
                    }
                }
            }
            else
            {
                if (context.LinkedNote.Type != NoteTypes.Website && context.LinkedNote.Type != NoteTypes.File)
                {
                    // Other notes are found by their stored name, and GetNoteIndex returning a
                    // negative value leaves the page unchanged; the note's type then selects the
                    // tasks, text or drawing editor.
                    int index = NoteManagement.GetNoteIndex(context.LinkedNote.Name);
                    if (index >= 0)
                    {
                        Utilities.currentNotesIndex = index;
                        Utilities.listNotes[Utilities.currentNotesIndex].PageIndex = context.LinkedNote.PageIndex;
                        if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Tasks)
                        {
                            DataHandler.CreateNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name
                                , Utilities.listNotes[Utilities.currentNotesIndex].Type);

                            NavigationService.Content = new EditTasks();
                            return;
                        }
                        else if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Text)
                        {
                            DataHandler.CreateNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name
                                , Utilities.listNotes[Utilities.currentNotesIndex].Type);

                            NavigationService.Content = new EditText();
                            return;
                        }
                        else if (Utilities.listNotes[Utilities.currentNotesIndex].Type == NoteTypes.Draw)
                        {
                            DataHandler.CreateNoteFolderFile(Utilities.listNotes[Utilities.currentNotesIndex].Name
                                , Utilities.listNotes[Utilities.currentNotesIndex].Type);

                            NavigationService.Content = new EditDrawing();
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
                            // UseShellExecute lets the system open the link with its default
                            // handler; failures are shown in a dialog.
                            _ = Process.Start(new ProcessStartInfo(context.LinkedNote.Name) { UseShellExecute = true });
                        }
                        catch (Exception ex)
                        { _ = new TellBox(ex.Message ?? "", "Error").ShowDialog(); }
                    }
                    else if (context.LinkedNote.Type == NoteTypes.File)
                    {
                        try
                        {
                            // The file path is opened through the shell with its associated
                            // program.
                            _ = Process.Start(new ProcessStartInfo(context.LinkedNote.Name) { UseShellExecute = true });
                        }
                        catch (Exception ex)
                        { _ = new TellBox(ex.Message ?? "", "Error").ShowDialog(); }
                        
                    }
                }
            }
        }

        /// <summary>
        /// When a real note is chosen, its page names are loaded from that note's folder under
        /// DataHandler.path and the page selector is shown; item 0 hides the selector.
        /// </summary>
        private void CB_ChooseLinkedNote_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox combo)
            {
                if (combo.SelectedIndex >= 1)
                {
                    CB_ChoosePage.Items.Clear();
                    // combo.SelectedIndex - 1 applies the same offset past the fixed first combo
                    // item.
                    List<PageData> pages = PageController.LoadPages(DataHandler.path
                    + "/Notivity/App/Notes/"
                    + Utilities.listNotes[combo.SelectedIndex - 1].Name + "/");
                    foreach (var item in pages)
                    {
                        CB_ChoosePage.Items.Add(item.Name);
                    }
                    CB_ChoosePage.Visibility = Visibility.Visible;
                }
                else
                {
                    CB_ChoosePage.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void SearchFileLink_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Any file can be picked; only a confirmed dialog writes the path into the file link
            // box.
            OpenFileDialog dialog = new()
            {
                Filter = "All files|*.*"
            };
            if (dialog.ShowDialog() == true)
            {
                TB_FileLink.Text = dialog.FileName;
            }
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
        /// Creates a task note in the event notes workspace, refreshes the choices and selects the
        /// new note by name so it becomes the event's link.
        /// </summary>
        private void AddTaskNote_Btn_Click(object sender, RoutedEventArgs e)
        {
            AddNoteWindow.Visibility = Visibility.Collapsed;
            NotesContent content = NoteManagement.AddTaskNote("EventTaskLink", "EventNotes", false);
            UpdateChooseComboBox();
            CB_ChooseLinkedNote.Text = content.Name;
        }

        private void AddTextNote_Btn_Click(object sender, RoutedEventArgs e)
        {
            AddNoteWindow.Visibility = Visibility.Collapsed;
            // Same flow as the task note button, creating a text note instead.
            NotesContent content = NoteManagement.AddTextNote("EventTextLink", "EventNotes", false);
            UpdateChooseComboBox();
            CB_ChooseLinkedNote.Text = content.Name;
        }

        private void AddDrawNote_Btn_Click(object sender, RoutedEventArgs e)
        {
            AddNoteWindow.Visibility = Visibility.Collapsed;
            // Same flow again, creating a drawing note.
            NotesContent content = NoteManagement.AddDrawNote("EventDrawLink", "EventNotes", false);
            UpdateChooseComboBox();
            CB_ChooseLinkedNote.Text = content.Name;
        }

        /// <summary>
        /// Helps time entry in the time boxes: after two typed characters with no colon, a colon is
        /// appended and the caret is placed after it, so typing 14 gives "14:" ready for the
        /// minutes.
        /// </summary>
        private void Time_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // The AddedLength check restricts this to insertions, so deleting back to two
                // characters does not add the colon again.
                if (textBox.Text.Length == 2 && !textBox.Text.Contains(':') && e.Changes.Any(c => c.AddedLength > 0))
                {
                    textBox.Text += ":";
                    textBox.CaretIndex = 3;
                }
                else if (textBox.Text.Contains(':'))
                {
                    // Once a colon exists, a caret at position 2 is moved to 3 and a caret at 3 is
                    // moved back to 2.
                    if(textBox.CaretIndex == 2)
                    {
                        textBox.CaretIndex = textBox.CaretIndex+1;
                    }
                    else if(textBox.CaretIndex == 3)
                    {
                        textBox.CaretIndex = textBox.CaretIndex-1;
                    }
                    
                }
            }
        }
    }
}
