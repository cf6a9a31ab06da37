using RaltaRo.ListContent;
using System;
using System.Collections.Generic;
using System.IO;

namespace RaltaRo.Controller
{
    /// <summary>
    /// Gathers what the planner and the dashboard show for a day: the events, the dated tasks of the task notes and
    /// the weekly repeats of the events whose Repeat is set.
    /// </summary>
    public static class CalendarUtilities
    {
        /// <summary>
        /// A function returning the events that cover a day.
        /// </summary>
        /// <param name="day">the day.</param>
        /// <returns>a new list of the day's events (no tasks), each with its index in Utilities.calendarEvents.</returns>
        public static List<CalendarEventContext> GetEventsOfDay(DateTime day)
        {
            List<CalendarEventContext> events = new();
            for (int i = 0; i < Utilities.calendarEvents.Count; i++)
            {
                CalendarEventContext item = Utilities.calendarEvents[i];
                if (!item.IsTask && item.DateDayStart.Date <= day.Date && item.DateDayEnd.Date >= day.Date)
                {
                    item.OriginalIndex = i;
                    events.Add(item);
                }
            }
            return events;
        }

        /// <summary>
        /// A function returning the tasks of every task note that are dated on a day.
        /// </summary>
        /// <param name="day">the day.</param>
        /// <returns>the tasks as entries with IsTask set, OriginalIndex the note's index in Utilities.listNotes
        /// and LinkedNote the note at the task's page.</returns>
        public static List<CalendarEventContext> GetTaskOfDay(DateTime day)
        {
            List<CalendarEventContext> tasks = new();
            foreach (var (i, p, task) in GetAllTasks())
            {
                if (task.DateTime != default && task.DateTime.Date == day.Date)
                {
                    NotesContent note = Utilities.listNotes[i];
                    tasks.Add(new CalendarEventContext()
                    {
                        EventTitle = task.Task,
                        Description = task.Description,
                        Location = task.Location,
                        DateTimeStart = task.DateTime,
                        DateTimeEnd = task.DateTime,
                        DateDayStart = task.DateTime,
                        DateDayEnd = task.DateTime,
                        IsTask = true,
                        OriginalIndex = i,
                        LinkedNote = new NotesContent()
                        {
                            Name = note.Name,
                            Type = note.Type,
                            TypeIcon = note.TypeIcon,
                            NotePad = note.NotePad,
                            PageIndex = p
                        }
                    });
                }
            }
            return tasks;
        }

        /// <summary>
        /// A function returning every task of every task note that is not done.
        /// </summary>
        /// <returns>the tasks, each with its note's name and the index of its page.</returns>
        public static List<DueTaskContext> GetUndoneTasks()
        {
            List<DueTaskContext> tasks = new();
            foreach (var (i, p, task) in GetAllTasks())
            {
                if (!task.IsDone)
                {
                    tasks.Add(new DueTaskContext()
                    {
                        Task = task.Task,
                        Description = task.Description,
                        IsDone = task.IsDone,
                        Priority = task.Priority,
                        DateTime = task.DateTime,
                        Location = task.Location,
                        NoteTypeUC = task.NoteTypeUC,
                        TreeNoteType = task.TreeNoteType,
                        TreeNoteName = task.TreeNoteName,
                        PageIndex = task.PageIndex,
                        NoteName = Utilities.listNotes[i].Name,
                        GoToPageIndex = p
                    });
                }
            }
            return tasks;
        }

        /// <summary>
        /// A function returning the repeats on a day of the events whose Repeat is set.
        /// An event repeats every week on its weekday, with its times, from the week after its first day.
        /// </summary>
        /// <param name="day">the day.</param>
        /// <returns>new entries, each with the index of its event in Utilities.calendarEvents.</returns>
        public static List<CalendarEventContext> GetRepeatedEventsOfDay(DateTime day)
        {
            List<CalendarEventContext> events = new();
            for (int i = 0; i < Utilities.calendarEvents.Count; i++)
            {
                CalendarEventContext item = Utilities.calendarEvents[i];
                int days = (day.Date - item.DateDayStart.Date).Days;
                if (item.Repeat && !item.IsTask && days > 0 && days % 7 == 0)
                {
                    events.Add(new CalendarEventContext()
                    {
                        EventTitle = item.EventTitle,
                        Description = item.Description,
                        Location = item.Location,
                        DateTimeStart = item.DateTimeStart.AddDays(days),
                        DateTimeEnd = item.DateTimeEnd.AddDays(days),
                        DateDayStart = item.DateDayStart.AddDays(days),
                        DateDayEnd = item.DateDayEnd.AddDays(days),
                        IsTask = false,
                        Repeat = true,
                        LinkedNote = item.LinkedNote,
                        OriginalIndex = i
                    });
                }
            }
            return events;
        }

        /// <summary>
        /// A function returning every task of every task note, read from the pages the task page keeps in the note's
        /// pages.json. Notes that are no task notes, and task notes whose folder does not exist, are skipped.
        /// </summary>
        /// <returns>each task with the index of its note in Utilities.listNotes and the index of its page.</returns>
        private static IEnumerable<(int note, int page, TaskContent task)> GetAllTasks()
        {
            for (int i = 0; i < Utilities.listNotes.Count; i++)
            {
                string noteFolderPath = DataHandler.path + "/Notivity/App/Notes/" + Utilities.listNotes[i].Name + "/";
                if (Utilities.listNotes[i].Type != NoteTypes.Tasks || !Directory.Exists(noteFolderPath))
                {
                    continue;
                }
                List<PageData> pages = PageController.LoadPages(noteFolderPath);
                for (int p = 0; p < pages.Count; p++)
                {
                    foreach (TaskContent task in DataHandler.LoadTasks(pages[p].File))
                    {
                        yield return (i, p, task);
                    }
                }
            }
        }
    }
}
