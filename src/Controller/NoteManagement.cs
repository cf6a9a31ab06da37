using RaltaRo.ListContent;
using System;

namespace RaltaRo.Controller
{
    /// <summary>
    /// A class containing anything regarding the workspace of notes.
    /// </summary>
    public class NoteManagement
    {
        /// <summary>
        /// A function for counting the notes in a workspace.
        /// </summary>
        /// <param name="workspaceName">the workspace's name where should be counted.</param>
        /// <returns>The amount of notes in the workspace.</returns>
        public static int GetCountofCurrentWorkspace(string workspaceName)
        {
            int count = 0;
            // This is an exact, case-sensitive comparison. Passing "" counts the notes whose
            // NotePad is empty, and an empty list gives 0.
            foreach (NotesContent item in Utilities.listNotes)
            {
                //if the note is in the workspace, +1
                if (item.NotePad == workspaceName)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// A function for creating a folder for the workspace, if it has been changed.
        /// </summary>
        /// <param name="path">the general path for the workspace.</param>
        /// <param name="name">the current workspace folder name.</param>
        public static void CreateWorkspaceFolders(string path, string name)
        {
            // If name is an absolute path, Path.Combine ignores path and uses name alone.
            string newPath = System.IO.Path.Combine(path, name);
            if (!System.IO.Directory.Exists(newPath)) System.IO.Directory.CreateDirectory(newPath);
        }

        /// <summary>
        /// A function for getting the workspace name of the note.
        /// </summary>
        /// <param name="noteIndex">the note's current index.</param>
        /// <returns>The workspace's name of the note.</returns>
        public static string GetWorkspaceOfNote(int noteIndex)
        {
            // A negative index, such as the -1 from GetNoteIndex, falls through to the
            // placeholder. An index at or past the list's Count throws. An empty NotePad also maps
            // to the placeholder, but a null NotePad is returned as null.
            if (noteIndex >= 0)
                if (Utilities.listNotes[noteIndex].NotePad == "")
                {
                    return "Set Workspace";
                }
                else
                {
                    return Utilities.listNotes[noteIndex].NotePad;
                }

            return "Set Workspace";
        }

        /// <summary>
        /// Returns the note's index based on the given value.
        /// </summary>
        /// <param name="name">the value that's going to be checked.</param>
        /// <returns>The note's index in the note list or -1.</returns>
        public static int GetNoteIndex(string name)
        {
            // Only the first exact, case-sensitive match is returned, so duplicate names resolve
            // to the lowest index.
            for (int i = 0; i < Utilities.listNotes.Count; i++)
            {
                //if the name is equal to the current name
                if (name == Utilities.listNotes[i].Name)
                {
                    //return i
                    return i;
                }
            }
            //else
            return -1;
        }

        /// <summary>
        /// Returns a filtered string that doesn't contain any letters, not containing in a path.
        /// </summary>
        /// <param name="name">the string that's going to be filtered.</param>
        /// <returns>the string without characters that could possibly problems be in case of being a path.</returns>
        public static string FilterName(string name)
        {
            // Spaces become hyphens while the other characters are dropped. For example, "My:
            // note?" becomes "My-note". Input made only of dropped characters yields an empty
            // string, and a null name throws.
            return name.Replace(" ", "-")
                           .Replace("\"", "")
                           .Replace("/", "")
                           .Replace("\\", "")
                           .Replace(":", "")
                           .Replace("*", "")
                           .Replace("?", "")
                           .Replace("<", "")
                           .Replace(">", "")
                           .Replace("|", "");
        }

        /// <summary>
        /// Creates a note with type 'Tasks' and returns it with all information handled.
        /// </summary>
        /// <param name="objectName">the name the file should have.</param>
        /// <param name="notePad">the NotePad (workspace name) of the note.</param>
        /// <param name="wasCreatedInNote">a boolean stating wheter the note was made inside a note (true) or outside (false).</param>
        /// <returns>A NotesContent with the following information: Name, Date, DateString, Type, NotePad, TypeIcon, ImagePath</returns>
        public static NotesContent AddTaskNote(string objectName, string notePad, bool wasCreatedInNote)
        {
            // The note's Name is the filtered input, a hyphen, then the value from
            // Utilities.CheckName. This same string is the folder name passed to
            // CreateNoteFolderFile and the key GetNoteIndex matches on.
            string name = FilterName(objectName) + "-" + Utilities.CheckName();

            NotesContent item = new()
            {
                Name = name,
                Date = DateTime.Now,
                DateString = DateTime.Now.ToShortDateString(),
                Type = NoteTypes.Tasks,
                NotePad = notePad,
                TypeIcon = "\uf0ae",
                ImagePath = "pack://application:,,,/PLP-NoTas;component/img/TaskMode.png"
            };
            // Inserting at the front shifts every existing note's index up by one. GetNoteIndex
            // therefore finds the newest note first when names repeat.
            Utilities.listNotes.Insert(0, item);

            DataHandler.CreateNoteFolderFile(name, NoteTypes.Tasks);

            // Save runs after the insert, so the list already holds the new note when it is
            // called.
            DataHandler.Save();

            // The open note's index moved up one when the new item was inserted at 0. Incrementing
            // currentNotesIndex keeps it pointing at the same note.
            if (wasCreatedInNote) Utilities.currentNotesIndex++;

            return item;
        }

        /// <summary>
        /// Creates a note with type 'Text' and returns it with all information handled.
        /// </summary>
        /// <param name="objectName">the name the file should have.</param>
        /// <param name="notePad">the NotePad (workspace name) of the note.</param>
        /// <param name="wasCreatedInNote">a boolean stating wheter the note was made inside a note (true) or outside (false).</param>
        /// <returns>A NotesContent with the following information: Name, Date, DateString, Type, NotePad, TypeIcon, ImagePath</returns>
        public static NotesContent AddTextNote(string objectName, string notePad, bool wasCreatedInNote)
        {
            // Same sequence as AddTaskNote; only the type, icon and image differ. The increment
            // below must stay after the front insert.
            string name = FilterName(objectName) + "-" + Utilities.CheckName();

            NotesContent item = new()
            {
                Name = name,
                Date = DateTime.Now,
                DateString = DateTime.Now.ToShortDateString(),
                Type = NoteTypes.Text,
                NotePad = notePad,
                TypeIcon = "\uf15c",
                ImagePath = "pack://application:,,,/PLP-NoTas;component/img/TextMode.png"
            };
            Utilities.listNotes.Insert(0, item);

            DataHandler.CreateNoteFolderFile(name, NoteTypes.Text);

            DataHandler.Save();

            if (wasCreatedInNote) Utilities.currentNotesIndex++;

            return item;
        }

        /// <summary>
        /// Creates a note with type 'Draw' and returns it with all information handled.
        /// </summary>
        /// <param name="objectName">the name the file should have.</param>
        /// <param name="notePad">the NotePad (workspace name) of the note.</param>
        /// <param name="wasCreatedInNote">a boolean stating wheter the note was made inside a note (true) or outside (false).</param>
        /// <returns>A NotesContent with the following information: Name, Date, DateString, Type, NotePad, TypeIcon, ImagePath</returns>
        public static NotesContent AddDrawNote(string objectName, string notePad, bool wasCreatedInNote)
        {
            // Same sequence as AddTaskNote; only the type, icon and image differ. The increment
            // below must stay after the front insert.
            string name = FilterName(objectName) + "-" + Utilities.CheckName();

            NotesContent item = new()
            {
                Name = name,
                Date = DateTime.Now,
                DateString = DateTime.Now.ToShortDateString(),
                Type = NoteTypes.Draw,
                NotePad = notePad,
                TypeIcon = "\uf5ae",
                ImagePath = "pack://application:,,,/PLP-NoTas;component/img/DrawMode.png"
            };
            Utilities.listNotes.Insert(0, item);

            DataHandler.CreateNoteFolderFile(name, NoteTypes.Draw);

            DataHandler.Save();

            if (wasCreatedInNote) Utilities.currentNotesIndex++;

            return item;
        }
    }
}
