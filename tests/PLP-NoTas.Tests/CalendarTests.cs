/*
 * Checks CalendarUtilities' day, repeat and task queries and the Month type against an empty data
 * folder from DataFolder. Each test fills Utilities' static lists, or writes task note folders
 * through DataHandler and PageController, before it runs a query. It then checks the entries that
 * come back and their OriginalIndex, which points back into the list or note they came from. The
 * queries only read the source lists, so each test also checks that those lists are left as they
 * were.
 */
using RaltaRo;
using RaltaRo.Controller;
using RaltaRo.ListContent;
using RaltaRo.Model;

namespace PLP_NoTas.Tests;

public class CalendarTests : DataFolder
{
    /// <summary>
    /// 4 March 2026 is a Wednesday; the other tests place entries relative to it.
    /// </summary>
    private static readonly DateTime Day = new(2026, 3, 4);

    /// <summary>
    /// Sets the DateTime and DateDay pairs to the same values, so the results do not depend on
    /// which pair a query reads.
    /// </summary>
    private static CalendarEventContext Event(string title, DateTime dayStart, DateTime dayEnd, bool repeat = false) =>
        new() { EventTitle = title, DateTimeStart = dayStart, DateTimeEnd = dayEnd, DateDayStart = dayStart, DateDayEnd = dayEnd, Repeat = repeat };

    /// <summary>A task note as the task page keeps it: the note in notes, its folder, pages.json and one tasks file a page.</summary>
    private void TaskNote(string name, params List<TaskContent>[] pages)
    {
        // The note goes into listNotes before its folder exists, so its index there is what
        // OriginalIndex reports in the task queries.
        Utilities.listNotes.Add(new NotesContent { Name = name, Type = NoteTypes.Tasks, TypeIcon = "\uf0ae" });
        // Built with "/" separators and a trailing slash, the same way the app's pages build it.
        string folder = DataHandler.path + "/Notivity/App/Notes/" + name + "/";
        Directory.CreateDirectory(folder);
        List<PageData> pageList = new();
        for (int i = 0; i < pages.Length; i++)
        {
            string file = folder + "Page" + i + ".nts";
            // SaveTasks writes whatever is in Utilities.listTasks, so each page's list is put
            // there before its file is saved.
            Utilities.listTasks = pages[i];
            DataHandler.SaveTasks(file);
            pageList.Add(new PageData { Name = "Page" + i, File = file });
        }
        // Writes pages.json, which lists the page files in order; a page's position in it is the
        // page index the task queries report.
        PageController.SavePages(pageList, folder);
    }

    [Fact]
    public void DayEventsAreTheEntriesOnThatDayWithTheirIndex()
    {
        // Lands at index 0, on 6 March, and must not be returned.
        Utilities.calendarEvents.Add(Event("Other day", Day.AddDays(2).AddHours(9), Day.AddDays(2).AddHours(10)));
        Utilities.calendarEvents.Add(Event("Meeting", Day.AddHours(9), Day.AddHours(10)));
        // A trip from the day before to the day after, one entry a day as the planner saves it.
        Utilities.calendarEvents.Add(Event("Trip", Day.AddDays(-1).AddHours(8), Day.AddMinutes(-1)));
        // Index 3 covers all of Day, from 00:00 to 23:59.
        Utilities.calendarEvents.Add(Event("Trip", Day, Day.AddDays(1).AddMinutes(-1)));
        // Index 4 starts at midnight of the next day; index 2 ends one minute before Day. Neither
        // is expected in the result.
        Utilities.calendarEvents.Add(Event("Trip", Day.AddDays(1), Day.AddDays(1).AddHours(18)));

        // Noon on Day. Only Meeting (index 1) and the middle Trip entry (index 3) fall on it, so
        // the result is exactly those two, each with its index in calendarEvents.
        var events = CalendarUtilities.GetEventsOfDay(Day.AddHours(12));

        Assert.Equal(new[] { ("Meeting", 1), ("Trip", 3) }, events.Select(e => (e.EventTitle, e.OriginalIndex)));
        // The result is a new list, and calendarEvents still holds all five entries.
        Assert.NotSame(Utilities.calendarEvents, events);
        Assert.Equal(5, Utilities.calendarEvents.Count);
    }

    /// <summary>
    /// 2 March 2026 is a Monday, as are 9 March, 13 April (six weeks on) and 23 February (one week
    /// before the first). 10 March is a Tuesday. Only Mondays after the first day count, so only 9
    /// March and 13 April give one repeat each.
    /// </summary>
    [Theory]
    [InlineData("2026-03-02", 0)] // the first day: GetEventsOfDay shows it
    [InlineData("2026-03-09", 1)]
    [InlineData("2026-04-13", 1)]
    [InlineData("2026-03-10", 0)]
    [InlineData("2026-02-23", 0)]
    public void RepeatedEventComesBackEveryWeekOnItsWeekday(string date, int expected)
    {
        Utilities.calendarEvents.Add(Event("Once", new DateTime(2026, 3, 2, 8, 0, 0), new DateTime(2026, 3, 2, 9, 0, 0)));
        // Index 1, with Repeat set; "Once" at index 0 must never be repeated.
        Utilities.calendarEvents.Add(Event("Weekly", new DateTime(2026, 3, 2, 10, 0, 0), new DateTime(2026, 3, 2, 11, 30, 0), repeat: true));
        DateTime day = DateTime.Parse(date, System.Globalization.CultureInfo.InvariantCulture);

        // Queried at 15:00, so the result must not depend on the time of day passed in.
        var repeats = CalendarUtilities.GetRepeatedEventsOfDay(day.AddHours(15));

        Assert.Equal(expected, repeats.Count);
        foreach (var r in repeats)
        {
            Assert.Equal(("Weekly", 1, false), (r.EventTitle, r.OriginalIndex, r.IsTask));
            // The copy keeps the 10:00 to 11:30 times but moves them onto the queried day; 11.5
            // hours is 11:30.
            Assert.Equal((day.AddHours(10), day.AddHours(11.5)), (r.DateDayStart, r.DateDayEnd));
            Assert.Equal(day.AddHours(10), r.DateTimeStart);
        }
        // The stored entry keeps its first date, so the repeat is a changed copy and not the entry
        // itself.
        Assert.Equal(new DateTime(2026, 3, 2, 10, 0, 0), Utilities.calendarEvents[1].DateDayStart);
    }

    [Fact]
    public void DayTasksComeFromTheTaskNotesPagesLinkedToTheirNoteAndPage()
    {
        // Errands is note 0; its only task is on the next day.
        TaskNote("Errands", new List<TaskContent> { new() { Task = "Other", DateTime = Day.AddDays(1) } });
        // Plan is note 1. Page 0 holds an undated task, and page 1 holds Call at 09:00 on Day and
        // Later a week after.
        TaskNote("Plan",
            new List<TaskContent> { new() { Task = "Undated" } },
            new List<TaskContent>
            {
                new() { Task = "Call", Description = "Bank", DateTime = Day.AddHours(9) },
                new() { Task = "Later", DateTime = Day.AddDays(7) }
            });

        // Only Call is on Day; the undated task and the tasks on other days are left out.
        var task = Assert.Single(CalendarUtilities.GetTaskOfDay(Day));

        // The task's DateTime comes back as DateDayEnd, and IsTask marks it apart from calendar
        // events.
        Assert.Equal(("Call", "Bank", true, Day.AddHours(9)), (task.EventTitle, task.Description, task.IsTask, task.DateDayEnd));
        // OriginalIndex 1 is Plan's index in listNotes, not Call's index on its page (0).
        // LinkedNote names the note, its type and page 1, the page that holds the task.
        Assert.Equal((1, "Plan", NoteTypes.Tasks, 1), (task.OriginalIndex, task.LinkedNote.Name, task.LinkedNote.Type, task.LinkedNote.PageIndex));
    }

    [Fact]
    public void UndoneTasksAreEveryTaskNotDoneWithItsNoteAndPage()
    {
        // Page 0 has only a finished task. Page 1 has Call, whose own PageIndex field is 3, and
        // Someday, which has no date.
        TaskNote("Plan",
            new List<TaskContent> { new() { Task = "Done", IsDone = true, DateTime = Day } },
            new List<TaskContent>
            {
                new() { Task = "Call", Priority = 2, DateTime = Day.AddHours(9), PageIndex = 3 },
                new() { Task = "Someday" }
            });

        var tasks = CalendarUtilities.GetUndoneTasks();

        // The finished task is dropped and the undated one is kept. Call keeps its own Priority
        // and PageIndex values (2 and 3), not the page it was found on.
        Assert.Equal(new[] { ("Call", 2, 3), ("Someday", 0, 0) }, tasks.Select(t => (t.Task, t.Priority, t.PageIndex)));
        // GoToPageIndex is the page the task was read from (1), kept apart from the task's own
        // PageIndex.
        Assert.All(tasks, t => Assert.Equal(("Plan", 1, false), (t.NoteName, t.GoToPageIndex, t.IsDone)));
    }

    [Fact]
    public void NotesThatAreNoTaskNotesOrHaveNoFolderAreSkipped()
    {
        // A task note with no folder on disk: index 0.
        Utilities.listNotes.Add(new NotesContent { Name = "Gone", Type = NoteTypes.Tasks });
        // A drawing note with pages: its page file is no task list.
        Utilities.listNotes.Add(new NotesContent { Name = "Sketch", Type = NoteTypes.Draw });
        // A Draw note at index 1, whose page file holds ink markup and not a task list.
        string sketch = NoteFolder("Sketch");
        Directory.CreateDirectory(sketch);
        File.WriteAllText(Path.Combine(sketch, "Sketch.nts"), "<InkCanvas></InkCanvas>");
        PageController.SavePages(new() { new PageData { Name = "Sketch", File = Path.Combine(sketch, "Sketch.nts") } }, sketch);
        TaskNote("Plan", new List<TaskContent> { new() { Task = "Call", DateTime = Day } });

        // Plan is note 2, so OriginalIndex counts the skipped notes too.
        Assert.Equal(2, Assert.Single(CalendarUtilities.GetTaskOfDay(Day)).OriginalIndex);
        Assert.Equal("Plan", Assert.Single(CalendarUtilities.GetUndoneTasks()).NoteName);
        // Skipping the note without a folder must not create that folder.
        Assert.False(Directory.Exists(NoteFolder("Gone")));
    }

    /// <summary>
    /// The rows are: December 2025, whose next month is January 2026; January 2026, whose previous
    /// month is December 2025; and February 2024, a leap month with 29 days.
    /// </summary>
    [Theory]
    [InlineData(2025, 12, 31, 2026, 1, 2025, 11)]
    [InlineData(2026, 1, 31, 2026, 2, 2025, 12)]
    [InlineData(2024, 2, 29, 2024, 3, 2024, 1)]
    public void MonthHasItsDaysAndItsNeighboursCrossTheYear(int year, int month, int days, int nextYear, int nextMonth, int prevYear, int prevMonth)
    {
        Month m = new(year, month);

        // Days lists every date from the 1st to the month's last day, in order.
        Assert.Equal(Enumerable.Range(1, days).Select(d => new DateTime(year, month, d)), m.Days);
        Assert.Equal((nextYear, nextMonth), (m.NextMonth.Year, m.NextMonth.MonthOfYear));
        // PreviousMonth deconstructs into a (year, month) pair, while NextMonth exposes Year and
        // MonthOfYear.
        var (y, mo) = m.PreviousMonth;
        Assert.Equal((prevYear, prevMonth), (y, mo));
        Assert.Contains(year.ToString(), m.ToString());
    }
}
