using RaltaRo.ListContent;
using System.IO.Compression;
using System.Text.Json.Nodes;

namespace RaltaRo.Controller
{
    /// <summary>
    /// Gives every event, page and task its own unchanging ID.
    /// The IDs take the place of holding links by the position in the list, which changes with every added
    /// or removed element.
    /// </summary>
    public static class StableIdMigration
    {
        private const string MigrationName = "stable-ids";
        /// <summary>
        /// Has to match the name NoteIdMigration writes to the same migrations.txt.
        /// </summary>
        private const string FoldersMigration = "note-folders-by-id";

        //Has to run after the notes have been loaded.
        public static void Run()
        {
            string appPath = DataHandler.path + "/Notivity/App";
            string migrationLog = Path.Combine(appPath, "migrations.txt");
            List<string> migrations = File.Exists(migrationLog) ? File.ReadAllLines(migrationLog).ToList() : new List<string>();
            if (migrations.Contains(MigrationName)) { return; }

            // These event IDs are only set in memory here and are not saved.
            if (Utilities.listNotes.Count > 0 && !migrations.Contains(FoldersMigration))
            {
                //Until the folders have been migrated, only the event IDs are assigned.
                AssignEventIds();
                return;
            }
            // The backup is made before anything is written.
            try { BackUp(appPath); }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                //Without a backup only the event IDs are assigned and the rest is left for the next start.
                AssignEventIds();
                return;
            }

            bool failed = false;

            //The notepad, note and event IDs are assigned and saved first.
            try
            {
                HashSet<Guid> used = new HashSet<Guid>();
                foreach (NB_Content notePad in Utilities.listNotePads) { notePad.Id = UniqueId(notePad.Id, used); }
                if (Utilities.listNotePads.Count > 0) { DataHandler.SaveNotePads(); }
                if (Utilities.listNotes.Count > 0) { DataHandler.SaveNotes(); }
                AssignEventIds();
                if (Utilities.calendarEvents.Count > 0) { DataHandler.SaveEvents(Utilities.calendarEvents); }
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); failed = true; }

            // The sets span all notes, so page and task IDs are unique across every note, not just
            // within one.
            HashSet<Guid> usedPages = new HashSet<Guid>();
            HashSet<Guid> usedTasks = new HashSet<Guid>();
            foreach (NotesContent note in Utilities.listNotes)
            {
                try
                {
                    string folder = DataHandler.GetNoteFolder(note);
                    if (!Directory.Exists(folder)) { continue; }

                    List<PageData> pages = PageController.LoadPages(folder);
                    if (pages.Count > 0)
                    {
                        foreach (PageData page in pages) { page.Id = UniqueId(page.Id, usedPages); }
                        PageController.SavePages(pages, folder);
                    }

                    if (note.Type != NoteTypes.Task) { continue; }
                    foreach (string file in Directory.GetFiles(folder, "*.nts"))
                    {
                        try
                        {
                            List<TaskContent> tasks = DataHandler.LoadTasks(file);
                            // Empty task files are not rewritten.
                            if (tasks.Count == 0) { continue; }
                            foreach (TaskContent task in tasks) { task.Id = UniqueId(task.Id, usedTasks); }
                            DataHandler.SaveTasks(file, tasks);
                        }
                        catch (Exception ex) { Console.WriteLine(ex.Message); failed = true; }
                    }
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); failed = true; }
            }

            if (!failed)
            {
                migrations.Add(MigrationName);
                File.WriteAllLines(migrationLog, migrations);
            }
        }

        //An ID that has already been used is replaced by a new one, so no element can keep another's ID.
        private static Guid UniqueId(Guid id, HashSet<Guid> used)
        {
            // The first holder of an ID keeps it. Empty and repeated IDs get a new one.
            if (id == Guid.Empty || !used.Add(id))
            {
                id = Guid.NewGuid();
                used.Add(id);
            }
            return id;
        }

        //The repeated-event IDs belong to the groups they are linked with, not to each single occurrence.
        private static void AssignEventIds()
        {
            // Each group shares the first member's ID. Indexes already handled are skipped, so a
            // group is never given a second ID when a later member is reached.
            HashSet<Guid> used = new HashSet<Guid>();
            HashSet<int> handled = new HashSet<int>();
            for (int i = 0; i < Utilities.calendarEvents.Count; i++)
            {
                if (handled.Contains(i)) { continue; }
                List<int> group = CalendarUtilities.GetLegacyEventGroup(i);
                // An event with no group gets an ID of its own.
                if (group.Count == 0) { group.Add(i); }
                Guid id = UniqueId(Utilities.calendarEvents[group[0]].Id, used);
                foreach (int index in group)
                {
                    Utilities.calendarEvents[index].Id = id;
                    handled.Add(index);
                }
            }
        }

        private static void BackUp(string appPath)
        {
            string backupPath = Path.Combine(appPath, "MigrationBackups");
            string zipFile = Path.Combine(backupPath, "before-stable-ids.zip");
            // An existing archive is kept, so the backup always holds the data from before the
            // first attempt.
            if (File.Exists(zipFile)) { return; } //A backup from an earlier attempt is kept.

            Directory.CreateDirectory(backupPath);
            List<string> files = new List<string>();
            // Files that do not exist are dropped when the archive is written.
            foreach (string jsonFile in new[] { "notepads.json", "notes.json", "events.json" }) { files.Add(Path.Combine(appPath, jsonFile)); }
            string notesPath = Path.Combine(appPath, "Notes");
            if (Directory.Exists(notesPath))
            {
                files.AddRange(Directory.GetFiles(notesPath, "pages.json", SearchOption.AllDirectories));
                files.AddRange(Directory.GetFiles(notesPath, "*.nts", SearchOption.AllDirectories));
            }

            //Written into a file beside the target first, so a half-finished archive can not block the next attempt.
            string tempFile = zipFile + ".tmp";
            if (File.Exists(tempFile)) { File.Delete(tempFile); }
            using (ZipArchive archive = ZipFile.Open(tempFile, ZipArchiveMode.Create))
            {
                foreach (string file in files.Where(File.Exists))
                {
                    // Entry names are relative to the app folder with "/" separators, for example
                    // "Notes/a/pages.json".
                    archive.CreateEntryFromFile(file, Path.GetRelativePath(appPath, file).Replace('\\', '/'));
                }
            }
            File.Move(tempFile, zipFile);
        }

        //Gives the pages and tasks of the note new IDs.
        public static void AssignNewIds(NotesContent note)
        {
            string folder = DataHandler.GetNoteFolder(note);
            if (!Directory.Exists(folder)) { return; }

            List<PageData> pages = PageController.LoadPages(folder);
            if (pages.Count > 0)
            {
                foreach (PageData page in pages) { page.Id = Guid.NewGuid(); }
                PageController.SavePages(pages, folder);
            }
            if (note.Type != NoteTypes.Task) { return; }
            foreach (string file in Directory.GetFiles(folder, "*.nts"))
            {
                try
                {
                    List<TaskContent> tasks = DataHandler.LoadTasks(file);
                    if (tasks.Count == 0) { continue; }
                    foreach (TaskContent task in tasks) { task.Id = Guid.NewGuid(); }
                    DataHandler.SaveTasks(file, tasks);
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); throw; }
            }
        }
    }
}
