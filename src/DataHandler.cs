/*
 * Keeps the app's data as files under the user's Documents folder, with every path built from the
 * static path field. Create builds the folder tree and writes default JSON files. Save and Load
 * move the shared note-pad and note lists in Utilities to and from JSON, and per-note folders are
 * created, renamed and deleted by note name. Tasks, colours, stroke strengths and calendar events
 * each have a save/load pair that turns empty files into empty lists. Import sorts an outside
 * folder's files into a note type, adds a list entry and copies the folder in, while CreateBackUp
 * and ImportOlderFiles copy whole trees with the recursive CopyDirectory. LoadColors and
 * LoadStrengths read their files without checking they exist, so Create must run before them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using System.Xml;
using RaltaRo.Properties;

namespace RaltaRo
{
    /// <summary>
    /// Holds only static members, so all callers share one path field and work through the list
    /// fields on Utilities rather than on an instance.
    /// </summary>
    internal class DataHandler
    {
        /// <summary>
        /// The user's Documents folder is the root of every path below. Changing this public field
        /// at runtime sends all later reads and writes to the new location.
        /// </summary>
        public static string path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);


        /// <summary>
        /// Each folder and file is checked before it is made, so calling Create again on an
        /// existing tree changes nothing and keeps the user's data.
        /// </summary>
        public static void Create()
        {
            // The top folder is made first, then App and its subfolders, then BackUps beside App,
            // so each parent is in place before its children.
            string folderPathNotivity = Path.Combine(path, "Notivity");
            if (!Directory.Exists(folderPathNotivity))
            {
                Directory.CreateDirectory(folderPathNotivity);
            }

            string folderPathNotivityApp = Path.Combine(Path.Combine(path, "Notivity"), "App");
            if (!Directory.Exists(folderPathNotivityApp))
            {
                Directory.CreateDirectory(folderPathNotivityApp);
            }

            // Notes gets one subfolder per note, named after the note, which CreateNoteFolderFile,
            // RenameNotes, DeleteNoteFolderFile and Import all rely on.
            string folderPathNotivityAppNotes = Path.Combine(Path.Combine(Path.Combine(path, "Notivity"), "App"), "Notes");
            if (!Directory.Exists(folderPathNotivityAppNotes))
            {
                Directory.CreateDirectory(folderPathNotivityAppNotes);
            }

            string folderPathNotivityAppCache = Path.Combine(Path.Combine(Path.Combine(path, "Notivity"), "App"), "Cache");
            if (!Directory.Exists(folderPathNotivityAppCache))
            {
                Directory.CreateDirectory(folderPathNotivityAppCache);
            }

            string folderPathNotivityAppThumbnails = Path.Combine(Path.Combine(Path.Combine(path, "Notivity"), "App"), "Thumbnails");
            if (!Directory.Exists(folderPathNotivityAppThumbnails))
            {
                Directory.CreateDirectory(folderPathNotivityAppThumbnails);
            }

            string folderPathNotivityBackUps = Path.Combine(Path.Combine(path, "Notivity"), "BackUps");
            if (!Directory.Exists(folderPathNotivityBackUps))
            {
                Directory.CreateDirectory(folderPathNotivityBackUps);
            }

            #region files

            // The note-pad file starts at zero length. Load's try block catches the error JSON
            // parsing raises on empty text, so a first run leaves the list as it was.
            string fileName = "notepads.json";
            string filePath = Path.Combine(Path.Combine(Path.Combine(path, "Notivity"), "App"), fileName);

            if (!File.Exists(filePath))
            {
                File.Create(filePath).Dispose();
            }

            string notesFileName = "notes.json";
            string notesFilePath = Path.Combine(Path.Combine(Path.Combine(path, "Notivity"), "App"), notesFileName);

            if (!File.Exists(notesFilePath))
            {
                File.Create(notesFilePath).Dispose();
            }

            string filePathTask = Path.Combine(Path.Combine(Path.Combine(path, "Notivity"), "App"), notesFileName);

            if (!File.Exists(filePathTask))
            {
                File.Create(filePathTask).Dispose();
            }

            string colorsFileName = "colors.json";
            string colorsFilePath = Path.Combine(Path.Combine(Path.Combine(path, "Notivity"), "App"), colorsFileName);

            // Defaults are written only when the file is missing, so a palette the user saved
            // through SaveColors is never replaced here.
            if (!File.Exists(colorsFilePath))
            {
                // Thirteen entries are seeded, white first and black last. The list order is kept
                // as the palette order when it is serialized and read back by LoadColors.
                List<ListContent.ColorListProps> colors = new List<ListContent.ColorListProps>();
                colors.Add(new ListContent.ColorListProps { Color = Colors.White });
                colors.Add(new ListContent.ColorListProps { Color = Color.FromRgb(244, 67, 54) });
                colors.Add(new ListContent.ColorListProps { Color = Color.FromRgb(255, 152, 0) });
                colors.Add(new ListContent.ColorListProps { Color = Color.FromRgb(255, 235, 59) });
                colors.Add(new ListContent.ColorListProps { Color = Color.FromRgb(76, 175, 80) });
                colors.Add(new ListContent.ColorListProps { Color = Color.FromRgb(0, 150, 136) });
                colors.Add(new ListContent.ColorListProps { Color = Color.FromRgb(33, 150, 243) });
                colors.Add(new ListContent.ColorListProps { Color = Color.FromRgb(63, 81, 181) });
                colors.Add(new ListContent.ColorListProps { Color = Color.FromRgb(156, 39, 176) });
                colors.Add(new ListContent.ColorListProps { Color = Color.FromRgb(96, 125, 139) });
                colors.Add(new ListContent.ColorListProps { Color = Color.FromRgb(158, 158, 158) });
                colors.Add(new ListContent.ColorListProps { Color = Color.FromRgb(70, 70, 70) });
                colors.Add(new ListContent.ColorListProps { Color = Colors.Black });
                File.Create(colorsFilePath).Dispose();
                string jsonString = JsonSerializer.Serialize(colors);
                File.WriteAllText(colorsFilePath, jsonString);
            }

            string strengthsFile = "customStrengths.json";
            string strengthsPath = Path.Combine(Path.Combine(Path.Combine(path, "Notivity"), "App"), strengthsFile);
            if (!File.Exists(strengthsPath))
            {
                // Seven width/height presets are seeded, some square and some wider than tall, for
                // example 10 by 5. They are read back in this order by LoadStrengths.
                List<ListContent.StrokeStrength> strengths = new List<ListContent.StrokeStrength>();
                strengths.Add(new ListContent.StrokeStrength { Width = 5, Height = 5 });
                strengths.Add(new ListContent.StrokeStrength { Width = 10, Height = 5 });
                strengths.Add(new ListContent.StrokeStrength { Width = 10, Height = 10 });
                strengths.Add(new ListContent.StrokeStrength { Width = 20, Height = 10 });
                strengths.Add(new ListContent.StrokeStrength { Width = 20, Height = 20 });
                strengths.Add(new ListContent.StrokeStrength { Width = 32, Height = 32 });
                strengths.Add(new ListContent.StrokeStrength { Width = 64, Height = 64 });
                File.Create(strengthsPath).Dispose();
                string jsonString = JsonSerializer.Serialize(strengths);
                File.WriteAllText(strengthsPath, jsonString);
            }
            #endregion
        }
        /// <summary>
        /// Both files are fully overwritten from the current static lists, so anything not yet put
        /// in Utilities.listNotePads or Utilities.listNotes is not written.
        /// </summary>
        public static void Save()
        {
            // The path is built by string concatenation with forward slashes, which Windows file
            // APIs accept alongside backslashes, and it points to the same files Create makes.
            File.WriteAllText(path+@"/Notivity/App/notepads.json" , JsonSerializer.Serialize(Utilities.listNotePads));
            File.WriteAllText(path + @"/Notivity/App/notes.json", JsonSerializer.Serialize(Utilities.listNotes));
        }
        /// <summary>
        /// Each file is read in its own try block, so a missing or malformed notes file does not
        /// stop the note pads from loading. A JSON literal null becomes an empty list through the
        /// null-coalescing fallback.
        /// </summary>
        public static void Load()
        {
            try
            {
                // On an exception the assignment never happens, so Utilities.listNotePads keeps
                // whatever value it had before this call.
                Utilities.listNotePads = JsonSerializer.Deserialize<List<ListContent.NB_Content>>(File.ReadAllText(path + @"/Notivity/App/notepads.json")) ?? new List<ListContent.NB_Content>();
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
            try
            {
                Utilities.listNotes = JsonSerializer.Deserialize<List<ListContent.NotesContent>>(File.ReadAllText(path + @"/Notivity/App/notes.json")) ?? new List<ListContent.NotesContent>();
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
        }
        /// <summary>
        /// Only the folder is moved; the .nts and .md files inside keep their old names. A missing
        /// old folder is a silent no-op.
        /// </summary>
        public static void RenameNotes(string oldName, string newName)
        {
            string notesFolder = path + @"/Notivity/App/Notes";
            string folderName = Path.Combine(notesFolder, oldName);

            try
            {
                if (Directory.Exists(folderName))
                {
                    string newFolderPath = Path.Combine(notesFolder, newName);
                    // Directory.Move throws if the target name already exists, and the catch below
                    // only logs it, so the old folder stays as it was.
                    Directory.Move(folderName, newFolderPath);
                }
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
        }
        /// <summary>
        /// Makes the note's folder and its files for the chosen type. Files that already exist are
        /// left untouched, and a type not named in the switch creates nothing.
        /// </summary>
        public static void CreateNoteFolderFile(string name, NoteTypes type)
        {
            string notesFolder = path + @"/Notivity/App/Notes";
            switch (type)
            {
                case NoteTypes.Text:
                    {
                        string folderName = Path.Combine(notesFolder, name);
                        if (!Directory.Exists(folderName))
                        {
                            Directory.CreateDirectory(folderName);
                        }

                        // A text note gets two files with the same base name as its folder, one
                        // .nts and one .md.
                        string fileNameTxt = name + ".nts";
                        string fileNameMd = name + ".md";
                        string filePathTxt = Path.Combine(folderName, fileNameTxt);
                        string filePathMd = Path.Combine(folderName, fileNameMd);

                        if (!File.Exists(filePathTxt))
                        {
                            File.Create(filePathTxt).Dispose();
                        }

                        if (!File.Exists(filePathMd))
                        {
                            File.Create(filePathMd).Dispose();
                        }

                        break;
                    }
                // A task note gets only an empty .nts file, which LoadTasks turns into an empty
                // list because it has zero length.
                case NoteTypes.Tasks:
                    {
                        string folderName = Path.Combine(notesFolder, name);
                        if (!Directory.Exists(folderName))
                        {
                            Directory.CreateDirectory(folderName);
                        }

                        string fileName = name + ".nts";
                        string filePath = Path.Combine(folderName, fileName);

                        if (!File.Exists(filePath))
                        {
                            File.Create(filePath).Dispose();
                        }

                        break;
                    }
                // A drawing note's .nts file is filled with XAML only when first made, so an
                // existing drawing is never reset.
                case NoteTypes.Draw:
                {
                    string folderName = Path.Combine(notesFolder, name);
                    if (!Directory.Exists(folderName))
                    {
                        Directory.CreateDirectory(folderName);
                    }

                    string fileName = name + ".nts";
                    string filePath = Path.Combine(folderName, fileName);

                    if (!File.Exists(filePath))
                    {
                        File.Create(filePath).Dispose();
                        // The root is an InkCanvas element in the WPF presentation namespace. This
                        // is exactly what IsInkCanvasDocument checks, so Import can recognise
                        // drawing notes by their root element.
                        string xamlContent = @"<InkCanvas xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
           xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""
></InkCanvas>";

                        File.WriteAllText(filePath, xamlContent);
                    }

                    break;
                }
            }

           
        }
        /// <summary>
        /// Deletes the note's folder and everything in it. A missing folder does nothing, and a
        /// failure such as a locked file is only logged.
        /// </summary>
        public static void DeleteNoteFolderFile(string name)
        {
            string notesFolder = path + @"/Notivity/App/Notes";
            string folderName = Path.Combine(notesFolder, name);
            if (Directory.Exists(folderName))
            {
                try
                {
                    Directory.Delete(folderName, true);
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
            }
        }
        /// <summary>
        /// fileName is a full file path chosen by the caller, not a note name. The whole of
        /// Utilities.listTasks replaces the file's content.
        /// </summary>
        public static void SaveTasks(string fileName)
        {

            if (Utilities.listTasks.Count >= 0)
            {
                if (!File.Exists(fileName))
                {
                    File.Create(fileName).Dispose();
                }
                File.WriteAllText(fileName,JsonSerializer.Serialize(Utilities.listTasks));
                Console.WriteLine("ST " + Utilities.listTasks.Count.ToString());
                Console.WriteLine("Erfolg bei ST");
            }
        }
        /// <summary>
        /// A missing or zero-length file gives an empty list. Any other text goes to the
        /// deserializer, and since there is no try block here, invalid JSON throws to the caller.
        /// </summary>
        public static List<ListContent.TaskContent> LoadTasks(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return new List<ListContent.TaskContent>();
            }
            else
            {
                string json = File.ReadAllText(fileName);
                if (json.Length >= 1)
                {
                    Console.WriteLine("Erfolg bei LT");
                    return JsonSerializer.Deserialize<List<ListContent.TaskContent>>(json) ?? new List<ListContent.TaskContent>();
                }
                else { Console.WriteLine("Kein Erfolg bei LT"); return new List<ListContent.TaskContent>(); }
                
            }
            
        }
        /// <summary>
        /// The palette file under App is overwritten with the given list in its current order.
        /// </summary>
        public static void SaveColors(List<ListContent.ColorListProps> colors)
        {
            string fileName = "colors.json";
            string filePath = Path.Combine(Path.Combine(Path.Combine(path, "Notivity"), "App"), fileName);
            if (colors.Count >= 0)
            {
                string jsonString = JsonSerializer.Serialize(colors);
                File.WriteAllText(filePath, jsonString);
            }
        }
        /// <summary>
        /// The file is read without an existence check, so it relies on Create having written it.
        /// Zero-length content gives an empty list.
        /// </summary>
        public static List<ListContent.ColorListProps> LoadColors()
        {
            string fileName = "colors.json";
            string filePath = Path.Combine(Path.Combine(Path.Combine(path, "Notivity"), "App"), fileName);

                string json = File.ReadAllText(filePath);
            if (json.Length >= 1)
            {
                Console.WriteLine("Erfolg bei LC");
                return JsonSerializer.Deserialize<List<ListContent.ColorListProps>>(json) ?? new List<ListContent.ColorListProps>();
            }
            else { Console.WriteLine("Kein Erfolg bei LC"); return new List<ListContent.ColorListProps>(); }
        }
        /// <summary>
        /// The stroke-strength file under App is overwritten with the given list.
        /// </summary>
        public static void SaveStrengths(List<ListContent.StrokeStrength> strengths)
        {
            string fileName = "customStrengths.json";
            string filePath = Path.Combine(Path.Combine(Path.Combine(path, "Notivity"), "App"), fileName);
            if (strengths.Count >= 0)
            {
                string jsonString = JsonSerializer.Serialize(strengths);
                File.WriteAllText(filePath, jsonString);
            }
        }
        /// <summary>
        /// Works like LoadColors on customStrengths.json and also expects Create to have made the
        /// file first.
        /// </summary>
        public static List<ListContent.StrokeStrength> LoadStrengths()
        {
            string fileName = "customStrengths.json";
            string filePath = Path.Combine(Path.Combine(Path.Combine(path, "Notivity"), "App"), fileName);

            string json = File.ReadAllText(filePath);
            if (json.Length >= 1)
            {
                Console.WriteLine("Erfolg bei LC");
                return JsonSerializer.Deserialize<List<ListContent.StrokeStrength>>(json) ?? new List<ListContent.StrokeStrength>();
            }
            else { Console.WriteLine("Kein Erfolg bei LC"); return new List<ListContent.StrokeStrength>(); }

        }

        /// <summary>
        /// Copies the App folder into a new timestamped folder under the user-set
        /// Settings.Default.BackUpPath, not into the BackUps folder Create makes. Any error is
        /// logged, not thrown.
        /// </summary>
        public static void CreateBackUp()
        {
            try
            {
                // The stamp is the culture's short date plus hour, minute and second without zero
                // padding, so 14:05:09 adds "_14_5_9".
                string today = DateTime.Now.ToShortDateString()+"_"+DateTime.Now.Hour.ToString()+"_"+DateTime.Now.Minute.ToString()+"_"+DateTime.Now.Second.ToString();

                string backUpPath = Settings.Default.BackUpPath;
                backUpPath = Path.Combine(backUpPath, today);
                // The copy lands in <BackUpPath>/<stamp>/App, mirroring the App folder's own name.
                backUpPath = Path.Combine(backUpPath, "App");
                if (!Directory.Exists(backUpPath))
                {
                    Directory.CreateDirectory(backUpPath);

                    Console.WriteLine($"Ordner {backUpPath} erstellt");
                }
                else
                {
                    Console.WriteLine($"Ordner {backUpPath} existiert bereits");
                }

                // CopyDirectory does not overwrite, so if a backup with the same stamp already
                // exists, files already there are kept and each clash is only logged.
                CopyDirectory(path + "/Notivity/App", backUpPath, true);
            }

            catch (Exception e) { Console.WriteLine(e.Message); }
        }
        /// <summary>
        /// Takes an outside folder as one note. Nothing happens unless at least one file has the
        /// .nts extension. The first file that can be sorted into a type decides the note and ends
        /// the scan.
        /// </summary>
        public static void Import(string sourcePath)
        {
            bool containsNote = false;
            string[] files = Directory.GetFiles(sourcePath);
            foreach (string file in files)
            {
                if (Path.GetExtension(file) == ".nts")
                {
                    containsNote = true;
                    break;
                }
            }

            // files was read once above and is reused here, so files added to the source during
            // the scan are not considered.
            if (containsNote)
            {
                string name = "";
                string oldName = "";
                bool imported = false;
                foreach (string file in files)
                {
                    // The file's own base name is kept if no note has it yet. Otherwise CheckName
                    // makes a numbered "Import" name.
                    if (CheckNameAvailable(Path.GetFileNameWithoutExtension(file)))
                    {
                        name = Path.GetFileNameWithoutExtension(file);
                    }
                    else
                    {
                        name = CheckName();
                    }
                    // The original base name is kept so the copied files can be renamed to the new
                    // note name later.
                    oldName = Path.GetFileNameWithoutExtension(file);

                    // A .md file marks a text note. The new entry is inserted at index 0 and takes
                    // its NotePad from the note at Utilities.currentNotesIndex, so that index must
                    // be valid.
                    if (Path.GetExtension(file) == ".md")
                    {
                        Utilities.listNotes.Insert(0, new ListContent.NotesContent
                        {
                            Date = File.GetCreationTime(file),
                            DateString = File.GetCreationTime(file).ToShortDateString(),
                            Name = name,
                            Type = NoteTypes.Text,
                            TypeIcon = "\uF15C",
                            ImagePath = "pack://application:,,,/PLP-NoTas;component/img/TextMode.png",
                            NotePad = Utilities.listNotes[Utilities.currentNotesIndex].NotePad
                        });
                        imported = true;
                        break;
                    }

                    if (Path.GetExtension(file) == ".nts")
                    {
                        try
                        {
                            // A .nts file that parses as a task list with at least one entry
                            // becomes a task note. An empty list or a parse error falls through to
                            // the drawing check.
                            if (JsonSerializer.Deserialize<List<ListContent.TaskContent>>(File.ReadAllText(file)).Count > 0)
                            {
                                Utilities.listNotes.Insert(0, new ListContent.NotesContent
                                {
                                    Date = File.GetCreationTime(file),
                                    DateString = File.GetCreationTime(file).ToShortDateString(),
                                    Name = name,
                                    Type = NoteTypes.Tasks,
                                    TypeIcon = "\uF0AE",
                                    ImagePath = "pack://application:,,,/PLP-NoTas;component/img/TaskMode.png",
                                    NotePad = Utilities.listNotes[Utilities.currentNotesIndex].NotePad
                                });
                                imported = true;
                                break;
                            }
                        }
                        catch (Exception ex) { Console.WriteLine(ex.Message); }

                        try
                        {
                            // A .nts file whose root element is the InkCanvas written by
                            // CreateNoteFolderFile becomes a drawing note. Non-XML content throws
                            // and is logged by the catch.
                            if (IsInkCanvasDocument(file))
                            {
                                Utilities.listNotes.Insert(0, new ListContent.NotesContent
                                {
                                    Date = File.GetCreationTime(file),
                                    DateString = File.GetCreationTime(file).ToShortDateString(),
                                    Name = name,
                                    Type = NoteTypes.Draw,
                                    TypeIcon = "\uF5AE",
                                    ImagePath = "pack://application:,,,/PLP-NoTas;component/img/DrawMode.png",
                                    NotePad = Utilities.listNotes[Utilities.currentNotesIndex].NotePad
                                });
                                imported = true;
                                break;
                            }
                        }
                        catch (Exception ex) { Console.WriteLine(ex.Message); }
                    }
                }

                // The whole source folder is copied into Notes/<name>. Then the .nts and .md files
                // are renamed from the old base name to the note name, the layout
                // CreateNoteFolderFile uses. For example, Shopping.nts becomes Import3.nts when
                // "Shopping" is already taken.
                if (imported)
                {
                    CopyDirectory(sourcePath, Path.Combine(path + "/Notivity/App/Notes", name), true);

                    string noteFolder = Path.Combine(path + "/Notivity/App/Notes", name);
                    if (File.Exists(Path.Combine(noteFolder, oldName + ".nts")))
                    {
                        File.Move(Path.Combine(noteFolder, oldName + ".nts"), Path.Combine(noteFolder, name + ".nts"));
                    }
                    if (File.Exists(Path.Combine(noteFolder, oldName + ".md")))
                    {
                        File.Move(Path.Combine(noteFolder, oldName + ".md"), Path.Combine(noteFolder, name + ".md"));
                    }

                    // Writes the new list entry to notes.json so it is kept after the app closes.
                    Save();
                    // Inserting at index 0 moved every existing note up by one, so the index is
                    // raised to point at the same note as before.
                    Utilities.currentNotesIndex++;
                }
            }
        }
        /// <summary>
        /// Reads only up to the first content node and checks its name and namespace. DTDs are
        /// ignored and no resolver is set, so no outside entity or DTD is fetched while parsing.
        /// </summary>
        private static bool IsInkCanvasDocument(string file)
        {
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(file, settings))
            {
                reader.MoveToContent();
                return reader.NodeType == XmlNodeType.Element
                    && reader.LocalName == "InkCanvas"
                    && reader.NamespaceURI == "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
            }
        }
        public static void CopyDirectory(string sourceDir, string destinationDir, bool recursive)
        {
            // Get information about the source directory
            var dir = new DirectoryInfo(sourceDir);

            // Check if the source directory exists
            if (!dir.Exists)
                throw new DirectoryNotFoundException($"Source directory not found: {dir.FullName}");

            // Cache directories before we start copying
            DirectoryInfo[] dirs = dir.GetDirectories();

            // Create the destination directory
            Directory.CreateDirectory(destinationDir);

            // Get the files in the source directory and copy to the destination directory
            foreach (FileInfo file in dir.GetFiles())
            {
                // CopyTo without overwrite throws when the target file exists. The catch logs it
                // and goes on, so one clash or locked file does not stop the rest of the copy.
                try
                {
                    string targetFilePath = Path.Combine(destinationDir, file.Name);
                    file.CopyTo(targetFilePath);

                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
            }

            // If recursive and copying subdirectories, recursively call this method
            if (recursive)
            {
                // Each subfolder is copied by the same method with recursive set, so the whole
                // tree below sourceDir is mirrored under destinationDir.
                foreach (DirectoryInfo subDir in dirs)
                {
                    string newDestinationDir = Path.Combine(destinationDir, subDir.Name);
                    CopyDirectory(subDir.FullName, newDestinationDir, true);
                }
            }
        }
        /// <summary>
        /// Returns "Import" followed by one more than the highest number already used after that
        /// prefix. For example, with Import1 and Import4 present, number goes 1 to 2 to 5 and the
        /// result is Import5. A bare "Import" does not parse as a number and is skipped.
        /// </summary>
        public static string CheckName()
        {
            string basicImportName = "Import";
            string name = "";

            int number = 1;
            foreach (var item in Utilities.listNotes)
            {
                if (item.Name.StartsWith(basicImportName) && int.TryParse(item.Name.Substring(basicImportName.Length), out int taken) && taken >= number)
                {
                    number = taken;
                    number++;
                }
            }
            // The assignment changes basicImportName as well, so the fallback below adds its
            // number after the already-numbered name.
            name = basicImportName = basicImportName + number.ToString();

            if (CheckNameAvailable(name)==true)
            {
                return name;
            }
            else
            {
            return basicImportName + (Utilities.listNotes.Count + 1).ToString();
            }
        }
        /// <summary>
        /// Exact, case-sensitive match against every note name. An empty list means any name is
        /// free.
        /// </summary>
        public static bool CheckNameAvailable(string name)
        {
            foreach (var note in Utilities.listNotes)
            {
                if (note.Name ==name)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// The whole event list replaces events.json under App. The file is made first if it is
        /// missing.
        /// </summary>
        public static void SaveEvents(List<ListContent.CalendarEventContext> events)
        {

            if (events.Count >= 0)
            {
                string fileName = "events.json";
                string filePath = Path.Combine(Path.Combine(Path.Combine(path, "Notivity"), "App"), fileName);
                if (!File.Exists(filePath))
                {
                    File.Create(filePath).Dispose();
                }
                File.WriteAllText(filePath, JsonSerializer.Serialize(events));
                Console.WriteLine("ST " + events.Count.ToString());
                Console.WriteLine("Erfolg bei SE");
            }
        }
        /// <summary>
        /// Missing or zero-length events.json gives an empty list. Other text is deserialized
        /// without a try block, so invalid JSON throws to the caller.
        /// </summary>
        public static List<ListContent.CalendarEventContext> LoadEvents()
        {
            string fileName = "events.json";
            string filePath = Path.Combine(Path.Combine(Path.Combine(path, "Notivity"), "App"), fileName);
            if (!File.Exists(filePath))
            {
                return new List<ListContent.CalendarEventContext>();
            }
            else
            {

                string json = File.ReadAllText(filePath);
                if (json.Length >= 1)
                {
                    Console.WriteLine("Erfolg bei LE");
                    return JsonSerializer.Deserialize<List<ListContent.CalendarEventContext>>(json) ?? new List<ListContent.CalendarEventContext>();
                }
                else { Console.WriteLine("Kein Erfolg bei LE"); return new List<ListContent.CalendarEventContext>(); }
            }
        }
        /// <summary>
        /// Replaces the current data with a copied folder tree. The existing App and BackUps
        /// folders are deleted first because CopyDirectory never overwrites files. A missing source
        /// throws before anything is deleted, and any error is shown to the user in a TellBox
        /// dialog.
        /// </summary>
        public static void ImportOlderFiles(string sourceDir, string destDir)
        {
            try
            {
                if (!Directory.Exists(sourceDir))
                    throw new DirectoryNotFoundException($"Source directory not found: {sourceDir}");
                if (Directory.Exists(destDir+"\\App"))
                {
                    Directory.Delete(destDir+"\\App", true);
                }
                if (Directory.Exists(destDir + "\\BackUps"))
                {
                    Directory.Delete(destDir + "\\BackUps", true);
                }
                // destDir receives sourceDir's contents directly, so sourceDir should hold App and
                // BackUps at its top level for the deleted folders to be replaced.
                CopyDirectory(sourceDir, destDir, true);
                Utilities.Restart();
            }
            catch (Exception ex)
            {
                new TellBox(ex.Message, "Error").ShowDialog();
            }
        }
        
    }
}
