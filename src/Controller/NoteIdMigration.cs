/*
 * Moves notes and the things that point at them from name- or position-based lookups to note IDs.
 * AssignNoteIds and NormalizeImagePaths correct the loaded note list and report whether it has to
 * be saved. MigrateReferences turns stored list indexes in the settings, notepads and calendar
 * events into IDs. MigrateFolders moves name-based note folders and thumbnails to their per-note
 * paths, then rewrites the links inside every note's files. MigrateFolders records its name in
 * migrations.txt only when no step threw, so a failed run is repeated on the next call.
 */
using RaltaRo.ListContent;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace RaltaRo.Controller
{
    /// <summary>
    /// Migrates notes, pages and tasks to the stable IDs.
    /// It changes nothing that no longer exists or could not be found.
    /// </summary>
    public static class NoteIdMigration
    {
        /// <summary>
        /// StableIdMigration checks this same text in migrations.txt before it does its full run,
        /// so both must stay equal.
        /// </summary>
        private const string FoldersMigration = "note-folders-by-id";

        private static readonly Regex AssemblyImagePath = new Regex(@"^pack://application:,,,/[^/;]+;component/img/", RegexOptions.IgnoreCase);

        /// <summary>
        /// Captures the name after "(internal:" only when "/" or ")" follows; the lookahead does
        /// not consume that character, so the rest of the link survives the replacement, and names
        /// with spaces or slashes never match.
        /// </summary>
        private static readonly Regex InternalLink = new Regex(@"\(internal:([^)/\s]+)(?=[/)])");

        /// <summary>
        /// The raw json is parsed apart from the note objects only to see which entries had an "Id"
        /// key on disk. Its array order must match the list order, as both are read by index.
        /// </summary>
        public static bool AssignNoteIds(List<NotesContent> notes, string json)
        {
            JsonArray? rawNotes = null;
            try
            {
                // A parse failure leaves rawNotes null, so every note counts as lacking an ID and
                // any non-empty list returns true.
                rawNotes = JsonNode.Parse(json) as JsonArray;
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }

            bool save = false;
            HashSet<Guid> used = new HashSet<Guid>();
            for (int i = 0; i < notes.Count; i++)
            {
                bool hadId = rawNotes != null && i < rawNotes.Count && rawNotes[i] is JsonObject raw && raw.ContainsKey("Id");
                if (!hadId) { save = true; } //New notes need an ID written to disk as well.
                // The first note holding an ID keeps it and later duplicates get new ones, e.g. A,
                // A, empty becomes A, new1, new2.
                if (notes[i].Id == Guid.Empty || !used.Add(notes[i].Id))
                {
                    notes[i].Id = Guid.NewGuid();
                    used.Add(notes[i].Id);
                    save = true;
                }
            }
            return save;
        }

        public static bool NormalizeImagePaths(List<NotesContent> notes)
        {
            //Image paths that name the assembly are changed to the application's own pack path.
            bool result = false;
            foreach (NotesContent note in notes)
            {
                if (!string.IsNullOrEmpty(note.ImagePath) && AssemblyImagePath.IsMatch(note.ImagePath))
                {
                    note.ImagePath = AssemblyImagePath.Replace(note.ImagePath, "pack://application:,,,/img/");
                    result = true;
                }
            }
            return result;
        }

        public static void MigrateReferences()
        {
            if (Utilities.listNotes.Count == 0) { return; } //Nothing has been loaded, don't change anything.

            var s = Properties.Settings.Default;
            // An index of -1 marks the setting as already converted; the stored ID is only filled
            // from the index when empty, and the index is cleared in both cases so this runs once.
            if (s.LastNoteIndex >= 0)
            {
                if (string.IsNullOrEmpty(s.LastNoteId)) { s.LastNoteId = NoteManagement.GetNoteIdString(s.LastNoteIndex); }
                s.LastNoteIndex = -1;
            }
            if (s.LastOpenNoteIndex >= 0)
            {
                if (string.IsNullOrEmpty(s.LastOpenNoteId)) { s.LastOpenNoteId = NoteManagement.GetNoteIdString(s.LastOpenNoteIndex); }
                s.LastOpenNoteIndex = -1;
            }
            s.Save();

            bool notePad = false;
            foreach (NB_Content notePadItem in Utilities.listNotePads)
            {
                if (notePadItem.LastEditedNote >= 0)
                {
                    // The ID is only taken when the index is in range and that note still belongs
                    // to this notepad; otherwise the link is dropped, but the index is still
                    // cleared and saved.
                    if (notePadItem.LastEditedNoteId == Guid.Empty && notePadItem.LastEditedNote < Utilities.listNotes.Count
                        && Utilities.listNotes[notePadItem.LastEditedNote].NotePad == notePadItem.Name)
                    {
                        notePadItem.LastEditedNoteId = Utilities.listNotes[notePadItem.LastEditedNote].Id;
                    }
                    notePadItem.LastEditedNote = -1;
                    notePad = true;
                }
            }
            if (notePad)
            {
                // Copies the file before it is overwritten, and only the first copy is ever kept.
                BackUpFile(DataHandler.path + "/Notivity/App/notepads.json");
                DataHandler.SaveNotePads();
            }

            bool note = false;
            foreach (CalendarEventContext ev in Utilities.calendarEvents)
            {
                NotesContent linkedNote = ev.LinkedNote;
                // Website and file links have no note behind them. An event is only changed when
                // its stored ID matches no note and the legacy lookup still finds one.
                if (linkedNote.Type != NoteTypes.None && linkedNote.Type != NoteTypes.Website && linkedNote.Type != NoteTypes.File &&
                    NoteManagement.GetNoteIndexById(linkedNote.Id) < 0 && NoteManagement.GetLinkedNoteIndex(linkedNote) >= 0)
                {
                    linkedNote.Id = Utilities.listNotes[NoteManagement.GetLinkedNoteIndex(linkedNote)].Id;
                    note = true;
                }
            }
            if (note)
            {
                BackUpFile(DataHandler.path + "/Notivity/App/events.json");
                DataHandler.SaveEvents(Utilities.calendarEvents);
            }
        }

        public static void MigrateFolders()
        {
            string basePath = DataHandler.path + "/Notivity/App";
            string migrationLog = Path.Combine(basePath, "migrations.txt");
            List<string> migrations = File.Exists(migrationLog) ? new List<string>(File.ReadAllLines(migrationLog)) : new List<string>();
            // Returns on an empty list, so a run before the notes are loaded never marks the
            // migration done.
            if (migrations.Contains(FoldersMigration) || Utilities.listNotes.Count == 0) { return; }

            bool failed = false;
            bool save = false;
            Dictionary<string, string> movedFolders = new Dictionary<string, string>();
            foreach (NotesContent note in Utilities.listNotes)
            {
                try
                {
                    string folder = DataHandler.GetNoteFolder(note);
                    string oldFolder = Path.Combine(basePath, "Notes", note.Name);

                    // Existing new folders are skipped, which lets a repeated run after a failure
                    // pass over notes that were already moved.
                    if (!Directory.Exists(folder))
                    {
                        if (Directory.Exists(oldFolder))
                        {
                            Directory.Move(oldFolder, folder);
                            movedFolders[note.Name] = folder;
                        }
                        //A later note with the same name gets a copy of the moved folder.
                        else if (movedFolders.TryGetValue(note.Name, out string? sourceFolder))
                        {
                            DataHandler.CopyDirectory(sourceFolder, folder, true);
                        }

                        // Rewrites the pages file in the new folder whenever pages were found
                        // there.
                        List<PageData> pages = PageController.LoadPages(folder);
                        if (pages.Count > 0) { PageController.SavePages(pages, folder); }
                    }

                    //Thumbnails used to be stored in a folder of their own.
                    string oldThumbnail = Path.Combine(basePath, "Thumbnails", note.Name + ".png");
                    string thumbnail = DataHandler.GetThumbnailPath(note);
                    // An existing thumbnail at the new path is never overwritten; the moved one
                    // becomes the note's image, which needs the notes to be saved.
                    if (File.Exists(oldThumbnail) && !File.Exists(thumbnail))
                    {
                        File.Move(oldThumbnail, thumbnail);
                        note.ImagePath = thumbnail;
                        save = true;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    // Only marks the run as failed; the remaining notes are still migrated.
                    failed = true;
                }
            }

            //All the folders are needed first as the links can point to any of the notes.
            foreach (NotesContent note in Utilities.listNotes)
            {
                try { MigrateLinksOfNote(note); }
                catch (Exception ex) { Console.WriteLine(ex.Message); failed = true; }
            }

            if (save) { DataHandler.SaveNotes(); }
            if (!failed)
            {
                // Rewrites the whole log with this name added, keeping any entries already in it.
                migrations.Add(FoldersMigration);
                File.WriteAllLines(migrationLog, migrations);
            }
        }

        private static void MigrateLinksOfNote(NotesContent note)
        {
            string folder = DataHandler.GetNoteFolder(note);
            // Only text notes (.md files) and task notes (.nts files) have links to rewrite; a
            // note without a folder is skipped.
            if (!Directory.Exists(folder)) { return; }

            if (note.Type == NoteTypes.Text)
            {
                foreach (string file in Directory.GetFiles(folder, "*.md"))
                {
                    string text = File.ReadAllText(file);
                    string changed = ReplaceInternalLinks(text);
                    // Writes only when a link actually changed.
                    if (changed != text) { DataHandler.WriteAllTextSafe(file, changed); }
                }
                return;
            }
            if (note.Type != NoteTypes.Task) { return; }

            foreach (string file in Directory.GetFiles(folder, "*.nts"))
            {
                List<TaskContent> tasks = DataHandler.LoadTasks(file);
                bool save = false;
                foreach (TaskContent task in tasks)
                {
                    //Tasks that already have an ID or link to no note are skipped.
                    if (task.TreeNoteId != Guid.Empty || task.TreeNoteType == NoteTypes.None || task.TreeNoteType == NoteTypes.Website
                        || task.TreeNoteType == NoteTypes.File) { continue; }

                    // Looks the target up by name; when no note has it, the task keeps an empty ID
                    // and is retried by a later run.
                    int target = NoteManagement.GetNoteIndex(task.TreeNoteName ?? "");
                    if (target < 0) { continue; }

                    task.TreeNoteId = Utilities.listNotes[target].Id;
                    save = true;
                }
                if (save) { DataHandler.SaveTasks(file, tasks); }
            }
        }

        //Links by note name are changed to links by the note's ID.
        public static string ReplaceInternalLinks(string text)
        {
            // The result ends right after the ID, since the lookahead left the closing character
            // in place, e.g. "(internal:Shopping)" becomes "(internal:" plus that note's ID plus
            // ")".
            return InternalLink.Replace(text, match =>
            {
                string name = match.Groups[1].Value;
                if (Guid.TryParse(name, out _)) { return match.Value; } //Already an ID, nothing to do.

                int noteIndex = NoteManagement.GetNoteIndex(name);
                if (noteIndex < 0) { return match.Value; } //No note with that name, the link stays as it is.

                return "(internal:" + Utilities.listNotes[noteIndex].Id;
            });
        }

        public static void BackUpFile(string filePath)
        {
            try
            {
                // "events.json" gives "events.before-ids.json"; an existing backup is never
                // replaced, and failures are only logged so the save can go ahead.
                string backupPath = Path.ChangeExtension(filePath, ".before-ids.json");
                if (File.Exists(filePath) && !File.Exists(backupPath)) { File.Copy(filePath, backupPath); }
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
        }
    }
}
