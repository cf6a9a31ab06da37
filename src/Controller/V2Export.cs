using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using RaltaRo.ListContent;
using RaltaRo.Properties;

namespace RaltaRo.Controller
{
    /// <summary>
    /// Packs the app's workspaces, notes, todos and events as a <c>.notivity</c> package
    /// in the v2 sync format, together with a report of everything the format left out.
    /// </summary>
    public static class V2Export
    {
        /// <summary>
        /// Filter string in the form file dialogs take: a label and a pattern joined by a pipe.
        /// </summary>
        public const string FileFilter = "Notivity package (*.notivity)|*.notivity";

        public static V2ExportResult Export( string targetPath )
        {
            Guid device = DeviceId();
            V2Report report = new V2Report();
            V2ExportResult result = new V2ExportResult();
            List<FolioRecord> folios = Folios( device, report );
            List<NoteRecord> notes = new List<NoteRecord>();
            List<TodoRecord> todos = new List<TodoRecord>();
            List<EventRecord> events = Events( device, report );

            // Writing to a side file first means a failed export leaves any package already at the
            // target untouched; a temp file left over from an earlier run is removed before the
            // archive is created.
            string tempPath = targetPath + ".tmp";
            File.Delete( tempPath );
            try
            {
                WritePackage( tempPath, device, report, folios, notes, todos, events );
                // Moving with overwrite replaces an existing package in one step.
                File.Move( tempPath, targetPath, true );
            }
            catch
            {
                // Cleanup failures are only logged, so the caller sees the original exception
                // rethrown below.
                try { File.Delete( tempPath ); }
                catch ( Exception ex ) { Console.WriteLine( ex.Message ); }
                throw;
            }

            result.Folios = folios.Count;
            result.Notes = notes.Count;
            result.Todos = todos.Count;
            result.Events = events.Count;
            // This counts report entries, which include dropped details such as cover images and
            // priorities as well as notes left out entirely.
            result.Skipped = report.Skipped.Count;
            return result;
        }

        static void WritePackage( string tempPath, Guid device, V2Report report,
            List<FolioRecord> folios, List<NoteRecord> notes, List<TodoRecord> todos,
            List<EventRecord> events )
        {
            using ( ZipArchive zip = ZipFile.Open( tempPath, ZipArchiveMode.Create ) )
            {
                foreach ( NotesContent note in Utilities.listNotes.OrderBy( n => n.Date ).ThenBy( n => n.Id ) )
                {
                    // Null means the note type has no v2 form; the reason is already in the
                    // report.
                    NoteRecord record = Note( note, device, todos, zip, report );
                    if ( record != null )
                        notes.Add( record );
                }

                // The anonymous object's lowercase names become the JSON keys here, while the
                // record classes keep their C# property names because no serializer options are
                // passed. Leading 'v' characters are trimmed from the app version, so "v1.2"
                // becomes "1.2". lastSyncAt is written as null and capabilities as an empty array.
                Write( zip, "manifest.json", new {
                    schema = "notivity-sync", version = 2, root = "Import",
                    device = new { app = "notivity-v1", version = Utilities.Version.TrimStart( 'v' ),
                        id = device, name = Environment.MachineName },
                    exportedAt = DateTime.UtcNow,
                    lastSyncAt = (DateTime?) null,
                    capabilities = new object[0] } );
                Write( zip, "records/folios.json", folios );
                Write( zip, "records/notes.json", notes );
                Write( zip, "records/todos.json", todos );
                Write( zip, "records/events.json", events );
                Write( zip, "tombstones.json", new object[0] );
                Write( zip, "report.json", new { skipped = report.Skipped } );
            }
        }

        static Guid DeviceId()
        {
            Settings settings = Settings.Default;
            Guid id;
            // A missing, unparsable or Guid.Empty stored id is replaced by a new one and saved, so
            // later exports reuse the same id.
            if ( !Guid.TryParse( settings.SyncDeviceId, out id ) || id == Guid.Empty )
            {
                id = Guid.NewGuid();
                settings.SyncDeviceId = id.ToString();
                settings.Save();
            }

            return id;
        }

        static List<FolioRecord> Folios( Guid device, V2Report report )
        {
            List<FolioRecord> folios = new List<FolioRecord>();
            HashSet<Guid> seen = new HashSet<Guid>();
            foreach ( NB_Content folio in Utilities.listNotePads )
            {
                // Only the first notepad with a given id is exported; later duplicates are dropped
                // without a report entry.
                if ( !seen.Add( folio.Id ) )
                    continue;

                string name = NonEmpty( folio.Name, "Untitled workspace" );
                if ( !string.IsNullOrEmpty( folio.Image ) )
                    report.Add( "Folio", name, "Cover image dropped" );
                // Creation time falls back to the last edit time when Date is unset.
                DateTime created = folio.Date != default( DateTime ) ? folio.Date : folio.LastEditedDate;
                folios.Add( new FolioRecord {
                    Id = folio.Id,
                    UpdatedAt = Utc( Latest( folio.LastEditedDate, folio.Date ) ),
                    UpdatedBy = device,
                    Name = name,
                    CreatedAt = Local( created ) } );
            }

            return folios;
        }

        static NoteRecord Note( NotesContent note, Guid device, List<TodoRecord> todos,
            ZipArchive zip, V2Report report )
        {
            string name = NonEmpty( note.Name, "Untitled note" );
            int type;
            switch ( note.Type )
            {
                // These are the v2 note type codes: tasks 0, text 1, drawing 2. Any other type
                // returns null before the disk is read.
                case NoteTypes.Tasks: type = 0; break;
                case NoteTypes.Text: type = 1; break;
                case NoteTypes.Draw: type = 2; break;
                default:
                    report.Add( "Note", name, note.Type + " notes are not supported in v2" );
                    return null;
            }

            string folder = DataHandler.GetNoteFolder( note );
            // A note with no folder on disk gets no pages from disk.
            List<PageData> pagesOnDisk = Directory.Exists( folder ) ? PageController.LoadPages( folder ) : new List<PageData>();
            List<PageRecord> pages = new List<PageRecord>();
            if ( note.Type == NoteTypes.Text )
                pages = Pages( note, pagesOnDisk, true );
            else if ( note.Type == NoteTypes.Tasks )
            {
                pages = Pages( note, pagesOnDisk, false );
                AddTodos( note, pagesOnDisk, device, todos, report );
            }
            else
                V2CanvasExport.Export( note, zip, report );

            // Takes the newest write time of any file in the note folder or the note's Date,
            // whichever is later; Latest ignores the default value that LastChange returns for a
            // missing or empty folder.
            DateTime updated = Latest( LastChange( folder ), note.Date );
            return new NoteRecord {
                Id = note.Id,
                UpdatedAt = Utc( updated ),
                UpdatedBy = device,
                Name = name,
                FolioId = FolioOf( note ),
                NoteType = type,
                Description = note.Description ?? "",
                Pages = pages,
                TodoSort = 0,
                CreatedAt = Local( note.Date != default( DateTime ) ? note.Date : updated ),
                LastOpened = Local( updated ) };
        }

        static Guid FolioOf( NotesContent note )
        {
            // An id match wins only if that folio still exists. Otherwise the first folio whose
            // Name equals the note's NotePad string is used, compared case-sensitively, and
            // Guid.Empty means no folio.
            if ( note.NotePadId != Guid.Empty && Utilities.listNotePads.Any( p => p.Id == note.NotePadId ) )
                return note.NotePadId;
            NB_Content named = Utilities.listNotePads.Find( p => p.Name == note.NotePad );
            return named != null ? named.Id : Guid.Empty;
        }

        static List<PageRecord> Pages( NotesContent note, List<PageData> pages, bool withText )
        {
            List<PageRecord> result = new List<PageRecord>();
            foreach ( PageData page in pages )
            {
                // Page text is read from the page file's path with its extension swapped for .md.
                // Windows line endings become \n and outer whitespace is trimmed, while a missing
                // file or a task page gives empty content.
                string markdown = Path.ChangeExtension( page.File, ".md" );
                string content = withText && File.Exists( markdown )
                    ? File.ReadAllText( markdown ).Replace( "\r\n", "\n" ).Trim() : "";
                result.Add( new PageRecord { Id = page.Id, Name = page.Name ?? "", Content = content } );
            }

            // Every text or task note gets at least one page; this fallback page reuses the note's
            // id as its page id.
            if ( result.Count == 0 )
                result.Add( new PageRecord { Id = note.Id, Name = "Page 1" } );
            return result;
        }

        static void AddTodos( NotesContent note, List<PageData> pages, Guid device,
            List<TodoRecord> todos, V2Report report )
        {
            HashSet<Guid> ids = new HashSet<Guid>( todos.Select( t => t.Id ) );
            foreach ( PageData page in pages )
            {
                if ( !File.Exists( page.File ) )
                    continue;

                // All tasks on one page share the page file's write and creation times as
                // UpdatedAt and CreatedAt.
                DateTime changed = File.GetLastWriteTime( page.File );
                DateTime created = File.GetCreationTime( page.File );
                foreach ( TaskContent task in DataHandler.LoadTasks( page.File ) )
                {
                    Guid id = task.Id;
                    // A repeated task id is replaced by a hash of the note id and task id, which
                    // gives the same id on each export. If that id is taken too, the task is left
                    // out without a report entry.
                    if ( !ids.Add( id ) )
                    {
                        id = DerivedId( note.Id, task.Id );
                        if ( !ids.Add( id ) )
                            continue;
                    }

                    string name = NonEmpty( task.Task, "Untitled task" );
                    string link = "";
                    if ( task.HasPriority )
                        report.Add( "Todo", name, "Priority " + task.EnteredPriority + " dropped" );
                    // "Link with..." counts as no link. Only website links survive, as LinkUrl;
                    // links to notes or files are reported, and file links are named by file name
                    // only.
                    bool linksNote = !string.IsNullOrWhiteSpace( task.TreeNoteName )
                        && task.TreeNoteName != "Link with...";
                    if ( linksNote && task.TreeNoteType == NoteTypes.Website )
                        link = task.TreeNoteName;
                    else if ( linksNote && ( task.TreeNoteType == NoteTypes.Tasks || task.TreeNoteType == NoteTypes.Text || task.TreeNoteType == NoteTypes.Draw ) )
                        report.Add( "Todo", name, "Link to the note \"" + task.TreeNoteName + "\" dropped" );
                    else if ( linksNote && task.TreeNoteType == NoteTypes.File )
                        report.Add( "Todo", name,
                            "Link to the file \"" + Path.GetFileName( task.TreeNoteName ) + "\" dropped" );

                    todos.Add( new TodoRecord {
                        Id = id,
                        UpdatedAt = Utc( changed ),
                        UpdatedBy = device,
                        Name = name,
                        NoteId = note.Id,
                        PageId = page.Id,
                        Description = task.Description ?? "",
                        Location = task.Location ?? "",
                        LinkUrl = link,
                        DueDate = task.DateTime == default( DateTime ) ? (DateTime?) null : Local( task.DateTime ),
                        IsDone = task.IsDone,
                        CreatedAt = Local( created ) } );
                }
            }
        }

        static List<EventRecord> Events( Guid device, V2Report report )
        {
            // The write and creation times of events.json become UpdatedAt and CreatedAt for every
            // event; without the file, both are the current time.
            string path = Path.Combine( DataHandler.path, "Notivity", "App", "events.json" );
            DateTime changed = File.Exists( path ) ? File.GetLastWriteTime( path ) : DateTime.Now;
            DateTime created = File.Exists( path ) ? File.GetCreationTime( path ) : DateTime.Now;
            List<EventRecord> result = new List<EventRecord>();
            HashSet<Guid> ids = new HashSet<Guid>();
            foreach ( CalendarEventContext calendarEvent in Utilities.calendarEvents )
            {
                // Calendar entries flagged as tasks are skipped, as is any repeat of an id already
                // taken; neither gets a report entry.
                if ( calendarEvent.IsTask || !ids.Add( calendarEvent.Id ) )
                    continue;

                string name = NonEmpty( calendarEvent.EventTitle, "Untitled event" );
                Guid folio = Guid.Empty;
                // A null linked note is replaced by a fresh NotesContent, so the type checks below
                // need no null test.
                NotesContent linked = calendarEvent.LinkedNote ?? new NotesContent();
                if ( linked.Type == NoteTypes.Tasks || linked.Type == NoteTypes.Text || linked.Type == NoteTypes.Draw )
                {
                    // The note link is dropped, but the event takes the folio of the linked note
                    // when that note is still in the list. If it is not, FolioId stays Guid.Empty
                    // and the report entry is still added.
                    NotesContent owner = Utilities.listNotes.Find( n => n.Id == linked.Id );
                    if ( owner != null )
                        folio = FolioOf( owner );
                    report.Add( "Event", name,
                        "Link to the note \"" + linked.Name + "\" dropped, the event is in its workspace instead" );
                }
                else if ( linked.Type == NoteTypes.Website || linked.Type == NoteTypes.File )
                    report.Add( "Event", name, "Link to \"" + linked.Name + "\" dropped" );

                DateTime start = calendarEvent.DateTimeStart;
                // An end before the start is clamped to the start.
                DateTime end = calendarEvent.DateTimeEnd < start ? start : calendarEvent.DateTimeEnd;
                int unit;
                switch ( calendarEvent.EffectiveFrequency )
                {
                    // Repeat unit codes are none 0, daily 1, weekly 2, monthly 3 and yearly 4; any
                    // other frequency string exports as not repeating.
                    case "Daily": unit = 1; break;
                    case "Weekly": unit = 2; break;
                    case "Monthly": unit = 3; break;
                    case "Yearly": unit = 4; break;
                    default: unit = 0; break;
                }
                // Repeat end codes are 1 for a count, 2 for an until date and 0 for never, and a
                // positive count wins over an until date. A non-repeating event has this forced to
                // 0 below.
                int repeatEnd = calendarEvent.RepeatCount > 0 ? 1
                    : ( calendarEvent.RepeatUntil.HasValue ? 2 : 0 );

                result.Add( new EventRecord {
                    Id = calendarEvent.Id,
                    UpdatedAt = Utc( changed ),
                    UpdatedBy = device,
                    Title = name,
                    FolioId = folio,
                    Description = calendarEvent.Description ?? "",
                    Location = calendarEvent.Location ?? "",
                    LinkUrl = "",
                    Start = Local( start ),
                    End = Local( end ),
                    IsAllDay = false,
                    RepeatUnit = unit,
                    RepeatInterval = Math.Max( 1, calendarEvent.RepeatInterval ),
                    RepeatDays = unit == 2 ? DayFlags( calendarEvent.RepeatDays ) : 0,
                    RepeatEnd = unit == 0 ? 0 : repeatEnd,
                    RepeatCount = Math.Max( 1, calendarEvent.RepeatCount ),
                    RepeatUntil = Local( calendarEvent.RepeatUntil.HasValue ? calendarEvent.RepeatUntil.Value : start.Date ),
                    Overrides = unit == 0 ? new List<OverrideRecord>()
                        : ( calendarEvent.ExcludedDates ?? new List<DateTime>() ).Select( d => d.Date ).Distinct()
                            .Select( d => new OverrideRecord { SeriesDate = Local( d ), IsRemoved = true } ).ToList(),
                    CreatedAt = Local( created ) } );
            }

            return result;
        }

        static int DayFlags( List<DayOfWeek> days )
        {
            int flags = 0;
            foreach ( DayOfWeek day in days ?? new List<DayOfWeek>() )
                flags |= 1 << ( ( (int) day + 6 ) % 7 );
            return flags;
        }

        static DateTime LastChange( string folder )
        {
            if ( !Directory.Exists( folder ) )
                return default( DateTime );

            DateTime result = default( DateTime );
            // Searches subfolders too and skips .tmp files; the result stays default when the
            // folder has no other files.
            foreach ( string file in Directory.EnumerateFiles( folder, "*", SearchOption.AllDirectories ) )
            {
                if ( file.EndsWith( ".tmp", StringComparison.OrdinalIgnoreCase ) )
                    continue;
                DateTime changed = File.GetLastWriteTime( file );
                if ( changed > result )
                    result = changed;
            }

            return result;
        }

        static Guid DerivedId( Guid owner, Guid id )
        {
            // Takes the SHA-256 of the text "owner/id" and uses its first 16 bytes as a Guid, so
            // the same inputs always give the same id.
            byte[] hash = System.Security.Cryptography.SHA256.HashData( System.Text.Encoding.UTF8.GetBytes( owner + "/" + id ) );
            return new Guid( hash.AsSpan( 0, 16 ) );
        }

        static DateTime Latest( params DateTime[] values )
        {
            // Unset values are dropped and the rest made local before the maximum is taken; with
            // none left, the current time is returned.
            return values.Where( v => v != default( DateTime ) ).Select( Local ).DefaultIfEmpty( DateTime.Now ).Max();
        }

        static DateTime Local( DateTime value )
        {
            // UTC values are converted, while Local and Unspecified values are relabeled as Local
            // with the clock time unchanged.
            return value.Kind == DateTimeKind.Utc ? value.ToLocalTime() : DateTime.SpecifyKind( value, DateTimeKind.Local );
        }

        static DateTime Utc( DateTime value )
        {
            // Non-UTC values are read as local time, so 10:00 Unspecified on a machine at UTC+2
            // becomes 08:00 UTC.
            return value.Kind == DateTimeKind.Utc ? value : DateTime.SpecifyKind( value, DateTimeKind.Local ).ToUniversalTime();
        }

        static string NonEmpty( string value, string fallback )
        {
            // Null or whitespace-only input gives the fallback; anything else is trimmed.
            return string.IsNullOrWhiteSpace( value ) ? fallback : value.Trim();
        }

        static void Write<T>( ZipArchive zip, string path, T value )
        {
            // Each entry stream is disposed before the next CreateEntry call, which a zip in
            // Create mode needs because it writes one entry at a time.
            using ( Stream stream = zip.CreateEntry( path, CompressionLevel.Optimal ).Open() )
                JsonSerializer.Serialize( stream, value );
        }

        sealed class FolioRecord
        {
            public Guid Id { get; set; }
            public string Name { get; set; } = "";
            public DateTime UpdatedAt { get; set; }
            public Guid UpdatedBy { get; set; }
            public DateTime CreatedAt { get; set; }
        }

        sealed class NoteRecord
        {
            public Guid Id { get; set; }
            public DateTime UpdatedAt { get; set; }
            public Guid UpdatedBy { get; set; }
            public string Name { get; set; } = "";
            public Guid FolioId { get; set; }
            public int NoteType { get; set; }
            public string Description { get; set; } = "";
            public List<PageRecord> Pages { get; set; } = new List<PageRecord>();
            /// <summary>
            /// Note always writes 0 here.
            /// </summary>
            public int TodoSort { get; set; }
            public DateTime CreatedAt { get; set; }
            public DateTime LastOpened { get; set; }
        }

        sealed class PageRecord
        {
            public Guid Id { get; set; }
            public string Name { get; set; } = "";
            public string Content { get; set; } = "";
        }

        sealed class TodoRecord
        {
            public Guid Id { get; set; }
            public DateTime UpdatedAt { get; set; }
            public Guid UpdatedBy { get; set; }
            public string Name { get; set; } = "";
            public Guid NoteId { get; set; }
            public Guid PageId { get; set; }
            public string Description { get; set; } = "";
            public string Location { get; set; } = "";
            public string LinkUrl { get; set; } = "";
            public DateTime? DueDate { get; set; }
            public bool IsDone { get; set; }
            public DateTime CreatedAt { get; set; }
        }

        sealed class EventRecord
        {
            public Guid Id { get; set; }
            public DateTime UpdatedAt { get; set; }
            public Guid UpdatedBy { get; set; }
            public string Title { get; set; } = "";
            public Guid FolioId { get; set; }
            public string Description { get; set; } = "";
            public string Location { get; set; } = "";
            public string LinkUrl { get; set; } = "";
            public DateTime Start { get; set; }
            public DateTime End { get; set; }
            /// <summary>
            /// Events are always exported as not all-day.
            /// </summary>
            public bool IsAllDay { get; set; }
            public int RepeatUnit { get; set; }
            public int RepeatInterval { get; set; }
            /// <summary>
            /// Bit mask from DayFlags, with Monday as the lowest bit.
            /// </summary>
            public int RepeatDays { get; set; }
            public int RepeatEnd { get; set; }
            public int RepeatCount { get; set; }
            public DateTime RepeatUntil { get; set; }
            public List<OverrideRecord> Overrides { get; set; } = new List<OverrideRecord>();
            public DateTime CreatedAt { get; set; }
        }

        sealed class OverrideRecord
        {
            public DateTime SeriesDate { get; set; }
            public bool IsRemoved { get; set; }
        }
    }

    /// <summary>
    /// Counts returned to the caller after a successful export. Skipped counts report entries, and
    /// one note, task or event can add several.
    /// </summary>
    public sealed class V2ExportResult
    {
        public int Folios { get; set; }
        public int Notes { get; set; }
        public int Todos { get; set; }
        public int Events { get; set; }
        public int Skipped { get; set; }
    }

    /// <summary>
    /// Collects, in the order added, everything the export had to drop; it is written to
    /// report.json under "skipped" and counted in V2ExportResult.Skipped.
    /// </summary>
    internal sealed class V2Report
    {
        public List<V2ReportEntry> Skipped { get; } = new List<V2ReportEntry>();

        public void Add( string kind, string name, string reason )
        {
            Skipped.Add( new V2ReportEntry { Kind = kind, Name = name, Reason = reason } );
        }
    }

    internal sealed class V2ReportEntry
    {
        public string Kind { get; set; } = "";
        public string Name { get; set; } = "";
        public string Reason { get; set; } = "";
    }
}
