using RaltaRo.ListContent;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace RaltaRo.Controller
{
    /// <summary>
    /// A class for anything concerning the page data.
    /// </summary>
    public class PageController
    {
        /// <summary>
        /// Returns a default page's information.
        /// </summary>
        /// <param name="path">the path to the notes that ought to store the page with .nts extensions.</param>
        /// <returns>A PageData containing Name, Date and File.</returns>
        public static PageData GetFirstPage(string path)
        {
            // Searches subfolders as well. Utilities.currentNotesIndex must be a valid index into
            // listNotes. The first .nts whose file name equals that note's name wins, and with no
            // match an empty PageData is returned, not null.
            string[] paths = Directory.GetFiles(path, "*.nts", SearchOption.AllDirectories);
            foreach (string item in paths)
            {
                //if the file's name equals the note's name
                if (Path.GetFileNameWithoutExtension(item) == Utilities.listNotes[Utilities.currentNotesIndex].Name)
                {
                    //return PageData
                    return new()
                    {
                        Name = Path.GetFileNameWithoutExtension(item),
                        Date = File.GetCreationTime(item),
                        File = item
                    };
                }
            }
            //else return new PageData
            return new();
        }

        /// <summary>
        /// Saves the pages list.
        /// </summary>
        /// <param name="pages">the list of pages.</param>
        /// <param name="basisPath">the full path to the notes.</param>
        public static void SavePages(List<PageData> pages, string basisPath)
        {
            string fileName = "pages.json";
            string path = Path.Combine(basisPath, fileName);

            if (pages.Count >= 0)
            {
                // Overwrites pages.json in full, including when the list is empty.
                string jsonString = JsonSerializer.Serialize(pages);
                File.WriteAllText(path, jsonString);
            }
            Console.WriteLine("Save SC");
        }

        /// <summary>
        /// Loads the pages list.
        /// </summary>
        /// <param name="basisPath">the full path to the notes.</param>
        /// <returns>Returns the page list or a new one.</returns>
        public static List<PageData> LoadPages(string basisPath)
        {
            string fileName = "pages.json";
            string path = Path.Combine(basisPath, fileName);

            if (!File.Exists(path))
            {
                // A missing file is created empty and then read as an empty list.
                File.Create(path).Dispose();
            }

            var jsonString = File.ReadAllText(path);

            // Any non-empty content must be a JSON array of PageData, or deserializing throws. The
            // JSON text null yields null.
            if (jsonString.Length >= 1)
            {
                Console.WriteLine("Erfolg bei LC");
                return JsonSerializer.Deserialize<List<PageData>>(jsonString);
            }
            else
            {
                Console.WriteLine("Kein Erfolg bei LC");
                return new List<PageData>();
            }
        }

        /// <summary>
        /// Renames the files of a text page.
        /// </summary>
        /// <param name="oldName">the old page's name.</param>
        /// <param name="newName">the new name to rename to.</param>
        /// <param name="path">the folder's full path to the notes.</param>
        /// <returns>the current page's path.</returns>
        public static string RenamePageText(string oldName, string newName, string path)
        {
            string oldpath = Path.Combine(path, oldName);
            string newpath = Path.Combine(path, newName);

            try
            {
                // Both files must exist. If either is missing, nothing moves but the new path is
                // still returned.
                if (File.Exists(oldpath + ".md") && File.Exists(oldpath + ".nts"))
                {
                    // File.Move throws when a file with the new name exists, and that lands in the
                    // catch.
                    File.Move(oldpath + ".nts", newpath + ".nts");
                    File.Move(oldpath + ".md", newpath + ".md");
                }
                return newpath + ".nts";
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // If the .md move failed after the .nts had moved, the .nts is moved back so both
                // keep the old name.
                if (File.Exists(newpath + ".nts") && !File.Exists(oldpath + ".nts"))
                {
                    File.Move(newpath + ".nts", oldpath + ".nts");
                }
                return oldpath + ".nts";
            }
        }

        /// <summary>
        /// Creates a text page of a note and returns its path.
        /// </summary>
        /// <param name="name">the name the file ought to have.</param>
        /// <param name="path">the folder's path to the notes.</param>
        /// <returns>the path of the page's .nts file.</returns>
        public static string CreatePageText(string name, string path)
        {
            string extensionPath = name + ".nts";
            string fullPath = Path.Combine(path, extensionPath);

            // Existing files are kept, so creating a page that already exists leaves its content
            // alone.
            if (!File.Exists(fullPath))
                File.Create(fullPath).Dispose();

            string extensionPathMD = name + ".md";
            string fullPathMD = Path.Combine(path, extensionPathMD);

            if (!File.Exists(fullPathMD))
                File.Create(fullPathMD).Dispose();

            return fullPath;
        }

        /// <summary>
        /// DELETES THE TEXT PAGE!! (does not affect the pages list)
        /// </summary>
        /// <param name="path">the pages folder path to the notes.</param>
        /// <param name="name">the text page's name.</param>
        public static void DeletePageText(string path, string name)
        {
            string actualPathMD = Path.Combine(path, name + ".md");
            string actualPathNTS = Path.Combine(path, name + ".nts");
            // File.Delete does not throw for a missing file. Other failures are only logged, and
            // one on the .md leaves the .nts in place.
            try
            {
                File.Delete(actualPathMD);
                File.Delete(actualPathNTS);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message ?? "");
            }
        }

        /// <summary>
        /// Reads the Markdown of a text page (its .md beside the page's .nts).
        /// </summary>
        /// <param name="file">the page's file (PageData.File).</param>
        /// <returns>the page's Markdown, or "" when it has no .md yet.</returns>
        public static string LoadPageText(string file)
        {
            // The .md shares the .nts path except for its extension.
            string pathMD = Path.ChangeExtension(file, ".md");
            return File.Exists(pathMD) ? File.ReadAllText(pathMD) : "";
        }

        /// <summary>
        /// Saves the Markdown of a text page to its .md.
        /// </summary>
        /// <param name="file">the page's file (PageData.File).</param>
        /// <param name="text">the page's Markdown.</param>
        public static void SavePageText(string file, string text)
        {
            File.WriteAllText(Path.ChangeExtension(file, ".md"), text);
        }

        /// <summary>
        /// Renames an ink page, returns the current page's path.
        /// </summary>
        /// <param name="oldName">the old page's name.</param>
        /// <param name="newName">the new name to be renamed to.</param>
        /// <param name="path">the folder's full path to the notes.</param>
        /// <returns>the current page's path.</returns>
        public static string RenamePage(string oldName, string newName, string path)
        {
            string oldpath = Path.Combine(path, oldName);
            string newpath = Path.Combine(path, newName);

            try
            {
                // A missing old file moves nothing but still reports the new path.
                if (File.Exists(oldpath + ".nts"))
                {
                    File.Move(oldpath + ".nts", newpath + ".nts");
                }
                return newpath + ".nts";
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return oldpath + ".nts";
            }
        }

        /// <summary>
        /// DELETES INK PAGE!! (does not affect the pages list)
        /// </summary>
        /// <param name="path">the pages folder path to the notes.</param>
        /// <param name="name">the ink page's name.</param>
        public static void DeletePage(string path, string name)
        {
            string actualPathNTS = Path.Combine(path, name + ".nts");
            try
            {
                File.Delete(actualPathNTS);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message ?? "");
            }
        }

        /// <summary>
        /// Creates an ink page of a note and returns its path.
        /// </summary>
        /// <param name="name">the page's name.</param>
        /// <param name="path">the folder's path to the notes.</param>
        /// <param name="isDraw">states if wheter the creation action was made in the Draw-Mode (then it should be avoided to be setup with empty parts).</param>
        /// <returns>the path of the page's .nts file.</returns>
        public static string CreatePage(string name, string path, bool isDraw)
        {
            string extensionPath = name + ".nts";
            string fullPath = Path.Combine(path, extensionPath);

            if (!File.Exists(fullPath))
            {
                // Only a newly created file is written to. An existing page keeps its content.
                File.Create(fullPath).Dispose();

                if (isDraw)
                {
                    // A draw page starts as an empty InkCanvas in XAML, so it can be loaded as a
                    // canvas instead of being an empty file.
                    string xmlContent = """
                            <InkCanvas xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                                       xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml"
                            ></InkCanvas>
                            """;

                    File.WriteAllText(fullPath, xmlContent);
                }
            }

            return fullPath;
        }

        /// <summary>
        /// A function for getting the index of a name in the pages list.
        /// </summary>
        /// <param name="pages">the list of pages.</param>
        /// <param name="pageName">the name of the page to be searched for.</param>
        /// <returns>returns the 'index' of the page or -1.</returns>
        public static int GetPageIndex(List<PageData> pages, string pageName)
        {
            // Names are compared exactly. With duplicates, the first match wins.
            for (int i = 0; i < pages.Count; i++)
            {
                if (pages[i].Name == pageName)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
