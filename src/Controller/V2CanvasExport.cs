/*
 * Writes one note's canvas pages into a zip package as JSON. Export loads each page's saved XAML
 * into an InkCanvas and turns it into a page document through PageJson. It then writes a
 * canvas.json index that lists the page ids in page order. PageJson splits a canvas into a
 * background, encoded strokes and positioned elements, and ElementJson sends each child control to
 * a type-specific builder that ends in the shared Element helper. A single CanvasFiles instance
 * per note copies the referenced images, media and linked files into the archive for all pages.
 * Content that cannot be carried over is left out and recorded in the V2Report instead of stopping
 * the export.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Text.Json;
using System.Text.Json.Nodes;
using NAudio.Wave;
using RaltaRo.Linking;
using RaltaRo.ListContent;
using Path = System.IO.Path;

namespace RaltaRo.Controller;

/// <summary>
/// Serialises one note's canvas pages into a v2 package.
/// </summary>
internal static class V2CanvasExport
{
    /// <summary>
    /// Everything for the note goes under files/canvases/{note id}/: one JSON file per page, a
    /// canvas.json index and the copied files below files/.
    /// </summary>
    public static void Export(NotesContent note, ZipArchive zip, V2Report report)
    {
        string noteFolder = DataHandler.GetNoteFolder(note);
        string prefix = $"files/canvases/{note.Id}/";
        // Shared by all pages of the note, so a file referenced on several pages is stored in the
        // archive only once.
        CanvasFiles files = new(zip, prefix);

        // A note without a folder gets no pages here and falls through to the empty placeholder
        // page below.
        List<PageData> pages = Directory.Exists(noteFolder)
            ? PageController.LoadPages(noteFolder)
            : new List<PageData>();
        JsonArray pageIds = new();

        for (int index = 0; index < pages.Count; index++)
        {
            PageData page = pages[index];
            // Unnamed pages are numbered from one, so the third unnamed page becomes "Page 3".
            string pageName = string.IsNullOrWhiteSpace(page.Name) ? $"Page {index + 1}" : page.Name;

            InkCanvas? canvas = null;
            try
            {
                // A missing or blank page file leaves canvas null; the page is still exported,
                // with a background but no strokes or elements.
                string xaml = File.Exists(page.File) ? File.ReadAllText(page.File) : "";
                if (!string.IsNullOrWhiteSpace(xaml))
                {
                    // The media paths are rewritten against the note folder before parsing; a root
                    // element that is not an InkCanvas also yields null here.
                    canvas = XamlReader.Parse(EditDrawing.RepairMediaPaths(xaml, noteFolder)) as InkCanvas;
                }
            }
            catch (Exception e)
            {
                // A page that fails to parse is reported and skipped; the loop continues with the
                // next page.
                report.Add("Note", note.Name, $"Page \"{pageName}\" could not be read and was left out ({e.Message})");
                continue;
            }

            // The "N" format gives 32 hex digits without dashes, which is also the form
            // DeterministicId produces.
            string pageId = page.Id.ToString("N");
            JsonObject document = PageJson(note, page, pageId, pageName, canvas, files, report);
            Add(zip, prefix + pageId + ".json", document.ToJsonString());
            pageIds.Add(pageId);
        }

        // A canvas always gets at least one page.
        if (pageIds.Count == 0)
        {
            // The seed depends only on the note id, so the placeholder page keeps the same id on
            // every export of the same note.
            string pageId = DeterministicId(note.Id + "/empty");
            JsonObject document = new()
            {
                ["version"] = 1,
                ["id"] = pageId,
                ["name"] = "Page 1",
                ["background"] = new JsonObject { ["kind"] = "none" },
                ["strokes"] = new JsonArray(),
                ["elements"] = new JsonArray()
            };
            Add(zip, prefix + pageId + ".json", document.ToJsonString());
            pageIds.Add(pageId);
        }

        // The order of pageIds follows the order of the pages that were written, which sets the
        // page order in the package.
        JsonObject canvasIndex = new()
        {
            ["version"] = 1,
            ["pages"] = pageIds
        };
        Add(zip, prefix + "canvas.json", canvasIndex.ToJsonString());
    }

    // ------------------------------------------------------------------------------------------
    // Page
    // ------------------------------------------------------------------------------------------

    private static JsonObject PageJson(NotesContent note, PageData page, string pageId, string pageName, InkCanvas? canvas, CanvasFiles files, V2Report report)
    {
        JsonObject document = new()
        {
            ["version"] = 1,
            ["id"] = pageId,
            ["name"] = pageName
        };
        // Width and height are written only when the canvas has an explicit positive size; an auto
        // (NaN) size leaves both keys out.
        if (canvas is not null && !double.IsNaN(canvas.Width) && canvas.Width > 0
                               && !double.IsNaN(canvas.Height) && canvas.Height > 0)
        {
            document["width"] = Round(canvas.Width);
            document["height"] = Round(canvas.Height);
        }
        document["background"] = Background(note, page, pageName, files, report);

        JsonArray strokes = new();
        JsonArray elements = new();
        if (canvas is not null)
        {
            // The loop index goes into each stroke's id, so stroke order affects the ids.
            for (int i = 0; i < canvas.Strokes.Count; i++)
            {
                strokes.Add(StrokeJson(canvas.Strokes[i], pageId, i));
            }

            // The index advances for every child, including unsupported ones that return null, so
            // each element id reflects the child's position on the canvas.
            int index = 0;
            foreach (UIElement element in canvas.Children)
            {
                JsonObject? json = ElementJson(element, pageId, index++, note, pageName, files, report);
                if (json is not null)
                {
                    elements.Add(json);
                }
            }
        }
        document["strokes"] = strokes;
        document["elements"] = elements;
        return document;
    }

    private static JsonObject Background(NotesContent note, PageData page, string pageName, CanvasFiles files, V2Report report)
    {
        JsonObject background = new() { ["kind"] = "none" };

        // BackgroundMode holds either a pattern code ("1" or "2") or an image path; any other
        // one-character value leaves the kind as "none".
        string mode = page.Config?.BackgroundMode ?? "";
        if (mode == "1")
        {
            background["kind"] = "grid";
            background["spacing"] = 20;
        }
        else if (mode == "2")
        {
            background["kind"] = "lines";
            background["spacing"] = 50;
        }
        else if (mode.Length >= 2)
        {
            // Any value of two or more characters is taken as an image location and copied into
            // the package; if the file does not exist, the page is reported and keeps kind "none".
            string? path = files.Add(LocalPath(mode));
            if (path is not null)
            {
                background["kind"] = "image";
                background["file"] = path;
            }
            else
            {
                report.Add("Note", note.Name, $"Background image of page \"{pageName}\" is missing");
            }
        }

        // The color is added regardless of the kind, so a grid or image background can also carry
        // a color.
        if (!string.IsNullOrEmpty(page.Config?.BgColor))
        {
            try
            {
                // The configured color string is converted into an RGBA hex string; a value the
                // converter rejects is only logged and leaves the color key out.
                background["color"] = Hex((Color)ColorConverter.ConvertFromString(page.Config!.BgColor));
            }
            catch (Exception exception) { Console.WriteLine(exception.Message); }
        }

        return background;
    }

    // ------------------------------------------------------------------------------------------
    // Strokes
    // ------------------------------------------------------------------------------------------

    private static JsonObject StrokeJson(Stroke stroke, string pageId, int index)
    {
        DrawingAttributes attributes = stroke.DrawingAttributes;

        Color color = attributes.Color;
        if (attributes.IsHighlighter)
        {
            // WPF paints highlighter strokes semi-transparent.
            color.A = 255;
        }

        // The points string is computed before the id because it is part of the id's seed.
        string points = EncodePoints(stroke.StylusPoints, attributes.IgnorePressure);

        // Width takes the larger of the two tip dimensions, so a 2×6 tip is exported as width 6.
        JsonObject result = new()
        {
            // Deterministic, so the same file hashes to the same ids on every export.
            ["id"] = DeterministicId(pageId + "/stroke/" + index + "/" + points),
            ["tool"] = attributes.IsHighlighter ? "highlighter" : "pen",
            ["color"] = Hex(color),
            ["width"] = Round(Math.Max(attributes.Width, attributes.Height)),
            ["smooth"] = attributes.FitToCurve,
            ["points"] = points
        };
        return result;
    }

    /// <summary>
    /// Encodes a stroke's stylus points in the v2 format (base64 of delta-coded triples).
    /// </summary>
    public static string EncodePoints(StylusPointCollection points, bool ignorePressure)
    {
        using MemoryStream stream = new(points.Count * 5);
        // The deltas start from the origin, so the first point is written as its absolute position
        // in tenths of a pixel.
        int previousX = 0;
        int previousY = 0;
        foreach (StylusPoint point in points)
        {
            // Tenths of a pixel are well below anything visible.
            int x = (int)Math.Round(point.X * 10);
            // A point at (12.34, 5.0) becomes x=123 and y=50; each following point stores only its
            // difference from the previous point.
            int y = (int)Math.Round(point.Y * 10);
            // Negative deltas are zigzag-mapped before varint coding, so small movements in any
            // direction take one or two bytes.
            WriteVarint(stream, Zigzag(x - previousX));
            WriteVarint(stream, Zigzag(y - previousY));

            // Every point ends with one pressure byte; with pressure ignored, 0.5 × 255 = 127.5
            // rounds to 128.
            float pressure = ignorePressure ? 0.5f : point.PressureFactor;
            stream.WriteByte((byte)Math.Clamp((int)Math.Round(pressure * 255), 0, 255));

            previousX = x;
            previousY = y;
        }
        // GetBuffer returns the whole backing array, including unused capacity, so only the first
        // Length bytes are encoded.
        return Convert.ToBase64String(stream.GetBuffer(), 0, (int)stream.Length);
    }

    /// <summary>
    /// Maps signed values to unsigned so small magnitudes stay small: 0→0, -1→1, 1→2, -3→5, 3→6.
    /// The arithmetic shift by 31 gives all ones for negative values.
    /// </summary>
    private static uint Zigzag(int value) => (uint)((value << 1) ^ (value >> 31));

    /// <summary>
    /// Writes seven bits per byte, least significant group first, and sets the high bit on every
    /// byte except the last; 300 becomes the bytes 0xAC 0x02.
    /// </summary>
    private static void WriteVarint(Stream stream, uint value)
    {
        while (value >= 0x80)
        {
            stream.WriteByte((byte)(value | 0x80));
            value >>= 7;
        }
        stream.WriteByte((byte)value);
    }

    // ------------------------------------------------------------------------------------------
    // Elements
    // ------------------------------------------------------------------------------------------

    private static JsonObject? ElementJson(UIElement element, string pageId, int index, NotesContent note, string pageName, CanvasFiles files, V2Report report)
    {
        // Unlike stroke ids, element ids depend only on the page and the child's position, not on
        // the element's content.
        string id = DeterministicId(pageId + "/element/" + index);

        double x = InkCanvas.GetLeft(element);
        double y = InkCanvas.GetTop(element);
        // An element with no Left or Top set is placed at the canvas origin.
        x = double.IsNaN(x) ? 0 : x;
        y = double.IsNaN(y) ? 0 : y;

        double rotation = 0;
        // Only a plain RotateTransform is kept, as its angle; any other non-identity transform is
        // reported and the element is exported without rotation.
        if (element.RenderTransform is RotateTransform rotateTransform)
        {
            rotation = rotateTransform.Angle;
        }
        else if (element.RenderTransform is not null && !element.RenderTransform.Value.IsIdentity)
        {
            report.Add("Note", note.Name, $"A transformation on page \"{pageName}\" was dropped");
        }

        // The width and height read here can be NaN for auto-sized elements; each case below
        // supplies its own fallback.
        FrameworkElement frameworkElement = (FrameworkElement)element;
        double width = frameworkElement.Width;
        double height = frameworkElement.Height;

        switch (element)
        {
            // Formatting that the markdown converter cannot express is collected in unsupported
            // and reported as a single line; the text box is still exported.
            case RichTextBox richText:
                {
                    List<string> unsupported = new();
                    string markdown = FlowDocumentMarkdown.Convert(richText.Document, unsupported);
                    if (unsupported.Count > 0)
                    {
                        report.Add("Note", note.Name, $"Text box on page \"{pageName}\": {string.Join(", ", unsupported)} dropped");
                    }
                    return Element("text", id, x, y, Size(width, 300), Size(height, 160), rotation,
                        ("markdown", (object)markdown),
                        ("transparent", false));
                }

            // The image source URI is turned into a local path before copying; an image whose file
            // is missing is reported and left out.
            case System.Windows.Controls.Image image:
                {
                    string? source = LocalPath(image.Source?.ToString());
                    string? file = files.Add(source);
                    if (file is null)
                    {
                        report.Add("Note", note.Name, $"Image on page \"{pageName}\" is missing ({Path.GetFileName(source ?? "")})");
                        return null;
                    }
                    // An auto dimension falls back to the bitmap's own size in device-independent
                    // units, or to 200 when the source is not a bitmap.
                    if (double.IsNaN(width) || double.IsNaN(height))
                    {
                        width = double.IsNaN(width) ? (image.Source is BitmapSource bitmap ? bitmap.Width : 200) : width;
                        height = double.IsNaN(height) ? (image.Source is BitmapSource bitmap2 ? bitmap2.Height : 200) : height;
                    }
                    return Element("image", id, x, y, width, height, rotation,
                        ("file", (object)file));
                }

            case System.Windows.Shapes.Rectangle or System.Windows.Shapes.Ellipse:
                {
                    Shape shape = (Shape)element;
                    // A missing or non-solid stroke brush becomes opaque black; a fill that is not
                    // solid or is fully transparent is left out, because Element skips null
                    // values.
                    return Element("shape", id, x, y, Size(width, 0), Size(height, 0), rotation,
                        ("kind", (object)(element is System.Windows.Shapes.Ellipse ? "ellipse" : "rectangle")),
                        ("stroke", BrushHex(shape.Stroke) ?? "#000000FF"),
                        ("fill", FillHex(shape.Fill)),
                        ("thickness", Round(shape.StrokeThickness)));
                }

            case System.Windows.Shapes.Line line:
                {
                    // A line's declared rectangle reproduces its slope: a 45° diagonal and its
                    // 135° mirror are distinguished only by the sign of (X2-X1)*(Y2-Y1).
                    double dx = line.X2 - line.X1;
                    double dy = line.Y2 - line.Y1;
                    // For X1=10, Y1=40, X2=50, Y2=0, the box starts at (x+10, y+0) with size
                    // 40×40, and mirrored is true because dx×dy = 40×-40 < 0.
                    return Element("shape", id,
                        x + Math.Min(line.X1, line.X2), y + Math.Min(line.Y1, line.Y2),
                        Math.Abs(dx), Math.Abs(dy), rotation,
                        ("kind", (object)"line"),
                        ("stroke", BrushHex(line.Stroke) ?? "#000000FF"),
                        ("thickness", Round(line.StrokeThickness)),
                        ("mirrored", dx * dy < 0));
                }

            // A Grid counts as media only when it contains a MediaElement; a Grid without one
            // falls through to the unsupported default.
            case Grid grid when grid.Children.OfType<MediaElement>().FirstOrDefault() is { } media:
                return MediaJson(media, grid, id, x, y, width, height, rotation, note, pageName, files, report);

            case LinkingButton link:
                return LinkJson(link, id, x, y, width, height, rotation, note, pageName, files, report);

            default:
                // The report names the element's runtime type, for example "A Border on page ...".
                report.Add("Note", note.Name, $"A {element.GetType().Name} on page \"{pageName}\" is not supported in v2");
                return null;
        }
    }

    /// <summary>
    /// Builds a link element from one of three link kinds. Website links keep their target as the
    /// url, file links copy the file into the package, and note links become an internal note URL.
    /// A link whose target cannot be resolved is reported and left out.
    /// </summary>
    private static JsonObject? LinkJson(LinkingButton link, string id, double x, double y, double width, double height, double rotation, NotesContent note, string pageName, CanvasFiles files, V2Report report)
    {
        string target = link.NoteName ?? "";

        string url;
        string label = target;
        if (link.Type == NoteTypes.Website)
        {
            url = target;
        }
        else if (link.Type == NoteTypes.File)
        {
            // For file links the package path becomes the url, and the label is reduced to the
            // bare file name.
            string? file = files.Add(target);
            if (file is null)
            {
                report.Add("Note", note.Name, $"Linked file on page \"{pageName}\" is missing ({Path.GetFileName(target)})");
                return null;
            }
            url = file;
            label = Path.GetFileName(target);
        }
        else
        {
            // A note link.
            if (!Guid.TryParse(link.LinkedNoteId, out Guid noteId))
            {
                // When the stored note id is missing or invalid, the link falls back to the first
                // note whose name matches the target exactly.
                noteId = Utilities.listNotes.Find(n => n.Name == target)?.Id ?? Guid.Empty;
            }
            // A parsed id must still match a note in the current list, so links to deleted notes
            // are dropped even when their id is valid.
            if (noteId == Guid.Empty || Utilities.listNotes.All(n => n.Id != noteId))
            {
                report.Add("Note", note.Name, $"Link to the note \"{target}\" on page \"{pageName}\" points to a note that no longer exists");
                return null;
            }
            // A negative page index is clamped to 0, so the link opens the first page.
            url = $"notivity://note/{noteId}?page={Math.Max(0, link.PageIndex)}";
        }

        return Element("link", id, x, y, Size(width, 110), Size(height, 40), rotation,
            ("url", url),
            ("label", label));
    }

    private static JsonObject? MediaJson(MediaElement media, Grid grid, string id, double x, double y, double width, double height, double rotation, NotesContent note, string pageName, CanvasFiles files, V2Report report)
    {
        // The MediaElement's URI is turned into a local path before copying; the extension of that
        // path then decides between audio and video.
        string? source = LocalPath(media.Source?.ToString());
        string? file = files.Add(source);
        if (file is null)
        {
            report.Add("Note", note.Name, $"Media file on page \"{pageName}\" is missing ({Path.GetFileName(source ?? "")})");
            return null;
        }

        string extension = Path.GetExtension(source ?? "").ToLowerInvariant();
        // Only .mp3 and .wav count as audio, compared case-insensitively; every other extension is
        // exported as video.
        if (extension is ".mp3" or ".wav")
        {
            return Element("audio", id, x, y, Size(width, 280), Size(height, 64), rotation,
                ("file", (object)file),
                ("label", AudioLabel(grid.ToolTip as string)),
                ("duration", AudioDuration(source)));
        }

        const double videoWidth = 530;
        const double videoHeight = 300;
        return Element("video", id, x, y, Size(width, videoWidth), Size(height, videoHeight), rotation,
            ("file", (object)file));
    }

    private static string AudioLabel(string? name)
    {
        // The tooltip is used as the label unless it is empty or looks like a generated name such
        // as "media3", which becomes "Audio".
        if (string.IsNullOrEmpty(name) || System.Text.RegularExpressions.Regex.IsMatch(name, @"^media\d+$"))
        {
            return "Audio";
        }
        return name.StartsWith("voice_", StringComparison.OrdinalIgnoreCase) ? "Voice recording" : name;
    }

    /// <summary>
    /// Returns the length in seconds rounded to one decimal place; a file the reader cannot open
    /// gives 0 and the audio element is still exported.
    /// </summary>
    private static double AudioDuration(string? path)
    {
        try
        {
            using AudioFileReader reader = new(path!);
            return Math.Round(reader.TotalTime.TotalSeconds, 1);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
            return 0;
        }
    }

    /// <summary>
    /// Writes the shared geometry keys and then the extra fields. Only string, bool and double
    /// values are stored; nulls are skipped, and values of any other type are skipped with no
    /// error.
    /// </summary>
    private static JsonObject Element(string type, string id, double x, double y, double width, double height, double rotation, params (string, object?)[] fields)
    {
        JsonObject result = new()
        {
            ["type"] = type,
            ["id"] = id,
            ["x"] = Round(x),
            ["y"] = Round(y),
            ["w"] = Round(width),
            ["h"] = Round(height),
            ["rotation"] = Round(rotation)
        };
        foreach ((string name, object? value) in fields)
        {
            if (value is null) continue;
            switch (value)
            {
                case string text: result[name] = text; break;
                case bool flag: result[name] = flag; break;
                case double number: result[name] = number; break;
            }
        }
        return result;
    }

    // ------------------------------------------------------------------------------------------
    // Helpers
    // ------------------------------------------------------------------------------------------

    private static double Size(double value, double fallback) => double.IsNaN(value) || value <= 0 ? fallback : value;

    /// <summary>
    /// All coordinates, sizes and angles are limited to two decimal places to keep the JSON
    /// compact.
    /// </summary>
    private static double Round(double value) => Math.Round(value, 2);

    /// <summary>
    /// The channel order is RGBA rather than WPF's ARGB, so opaque red becomes #FF0000FF.
    /// </summary>
    public static string Hex(Color c) => $"#{c.R:X2}{c.G:X2}{c.B:X2}{c.A:X2}";

    private static string? BrushHex(Brush? brush) => brush is SolidColorBrush solid ? Hex(solid.Color) : null;

    /// <summary>
    /// Transparent fills return null, so the fill key is left out rather than written with alpha
    /// 00.
    /// </summary>
    private static string? FillHex(Brush? brush) => brush is SolidColorBrush solid && solid.Color.A > 0 ? Hex(solid.Color) : null;

    /// <summary>
    /// Turns file URIs into plain local paths; anything else is returned unchanged.
    /// </summary>
    private static string? LocalPath(string? value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return null;
        }
        return Uri.TryCreate(value, UriKind.Absolute, out Uri? uri) && uri.IsFile ? uri.LocalPath : value;
    }

    /// <summary>
    /// The first 16 bytes of the SHA-256 hash of the seed become a Guid, so the same seed always
    /// gives the same 32-digit id.
    /// </summary>
    private static string DeterministicId(string seed)
    {
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(seed));
        return new Guid(hash.AsSpan(0, 16)).ToString("N");
    }

    /// <summary>
    /// The content is written as UTF-8 without a byte-order mark, and disposing the writer also
    /// closes the entry stream.
    /// </summary>
    private static void Add(ZipArchive zip, string path, string content)
    {
        var entry = zip.CreateEntry(path, CompressionLevel.Optimal);
        using StreamWriter writer = new(entry.Open(), new UTF8Encoding(false));
        writer.Write(content);
    }

    /// <summary>
    /// Copies files into the archive for a single note and remembers what it has already copied, so
    /// every later lookup of the same file returns the same package-relative path.
    /// </summary>
    private sealed class CanvasFiles
    {
        private readonly ZipArchive zip;
        private readonly string prefix;
        /// <summary>
        /// Keyed by full path, case-insensitively, so different spellings of the same file map to
        /// one stored copy.
        /// </summary>
        private readonly Dictionary<string, string> added = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Holds the file names already used under files/, so that two different files with the
        /// same name do not collide.
        /// </summary>
        private readonly HashSet<string> names = new(StringComparer.OrdinalIgnoreCase);

        public CanvasFiles(ZipArchive zip, string prefix)
        {
            this.zip = zip;
            this.prefix = prefix;
        }

        /// <summary>
        /// Stores a file once and returns the package-relative path, or null if it is missing.
        /// The same file is stored only once however often it is referenced.
        /// </summary>
        public string? Add(string? path)
        {
            // Returns null when the file does not exist, and callers treat that as a missing file
            // to report.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }

            string full = Path.GetFullPath(path);
            if (added.TryGetValue(full, out string? existing))
            {
                return existing;
            }

            string name = Path.GetFileName(full);
            string baseName = Path.GetFileNameWithoutExtension(full);
            string extension = Path.GetExtension(full);
            // A second, different photo.png becomes photo-2.png and a third becomes photo-3.png,
            // because names are checked case-insensitively.
            for (int suffix = 2; !names.Add(name); suffix++)
            {
                name = $"{baseName}-{suffix}{extension}";
            }

            // The returned path is relative to the note's canvas folder, while the archive entry
            // also carries that folder prefix.
            string relative = "files/" + name;
            // Files are stored without compression, which avoids recompressing media that is
            // usually compressed already.
            zip.CreateEntryFromFile(full, prefix + relative, CompressionLevel.NoCompression);
            added[full] = relative;
            return relative;
        }
    }
}
